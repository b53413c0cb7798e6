/*
 * Declares reading the fax configuration and API credentials, updating the configuration, and
 * marking an account inactive.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IEFax : IDataAccessObject
    {
        DataRow GetConfiguration();
        DataRow GetApiCredentials();
        /// <summary>
        /// One call updates the settings of both fax accounts, and each account has its own enabled
        /// flag.
        /// </summary>
        void UpdateConfiguration(
            string strEFaxUserId,
            string strEFaxNumber,
            bool bEFaxEnabled,
            string strMyFaxUser,
            string strMyFaxPassword,
            bool bMyFaxEnabled
        );
        void UpdateMyFaxInactiveAccount();
    }
}
