/*
 * Declares inserting a lead file for one clinical document page and updating a record's lead-file
 * id.
 */
namespace JaltaLio.DataAccess
{
    public interface INewLookNowLeadFiles : IDataAccessObject
    {
        int Insert(int nPnNewLookNowLeadId, int nClinicalDocumentId, int nPageNumber);
        void Update(int nId, int nNewLookNowLeadFileId);
    }
}
