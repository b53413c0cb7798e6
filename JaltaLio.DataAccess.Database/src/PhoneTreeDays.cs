/*
 * Reads PhoneTreeDays: Get loads the whole table by name, and GetPhoneTreeDays returns only
 * Dayweek and Beforeday from rows whose deleteduserid is 0.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PhoneTreeDays : DataAccessObject, IPhoneTreeDays
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("PhoneTreeDays");
        }
        public DataSet GetPhoneTreeDays()
        {
            const string cQuery =
                @"SELECT 
                                Dayweek,
			                    Beforeday
                            FROM PhoneTreeDays
                            WHERE deleteduserid = 0";

            return Client.GetDataSet(cQuery);
        }
    }
}
