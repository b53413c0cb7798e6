/*
 * Fetches the phone tree days set from Client by name and offers no writes.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PhoneTreeDays : DataAccessObject, IPhoneTreeDays
    {
        public DataSet Get() {
            return Client.GetDataSetByName("PhoneTreeDays");
        }
    }
}
