/*
 * Holds a patient search request: the practice and user names, the search words, a page number,
 * and a page size that can be left unset.
 */
namespace JaltaLio.DataAccess.Patients.Search
{
    public class SearchRequest
    {
        public string PracticeMembershipUserName { get; set; }
        public string User { get; set; }
        public string[] WordSearch { get; set; }
        public int Page { get; set; }
        public int? PageSize { get; set; }
    }
}
