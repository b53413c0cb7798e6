/*
 * Declares connection state, API token and SSO token access, and data sync for an external
 * integration.
 */
namespace JaltaLio.DataAccess
{
    public interface ISwellIntegration : IDataAccessObject
    {
        bool IsConnected();
        bool Connect(string ApiToken);
        void SetConnected(bool Connected);
        string GetApiToken();
        void SyncData();
        string GetSSOToken();
    }
}
