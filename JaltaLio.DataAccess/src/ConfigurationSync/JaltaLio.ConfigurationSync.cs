/*
 * Holds the practice membership user name, user and table name for one configuration sync request.
 */
namespace JaltaLio.DataAccess.ConfigurationSync
{

    public class ConfigurationSyncInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string User { get; set; } = "";
        public string Table { get; set; } = "";
    }
}
