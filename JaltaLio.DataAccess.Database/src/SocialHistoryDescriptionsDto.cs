/*
 * Holds one joined social history row, with its smoking status columns set to 0 or empty strings
 * when no status matched.
 */
namespace JaltaLio.DataAccess.Database
{
    public class SocialHistoryDescriptionsDto
    {
        public int SocialHistoryDescriptionId { get; set; }
        public string Label { get; set; }
        public string Comments { get; set; }
        public int SmokingStatusId { get; set; }
        public string SmokingStatusLabel { get; set; }
        public string Recode { get; set; }
    }
}
