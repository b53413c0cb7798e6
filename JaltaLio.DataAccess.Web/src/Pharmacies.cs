/*
 * Loads pharmacy records by the name "Pharmacies" and updates one of them by id with PUT. The
 * cache entry under that same name is cleared once the update call returns.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Pharmacies : DataAccessObject, IPharmacies
    {
        public DataSet Get() {
            return Client.GetDataSetByName("Pharmacies");
        }
        public void Update(int nPharmacyId, string strName, string strCity, string strAddress, string strPhone, string strFax)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPharmacyId", nPharmacyId }, 
                        { "strName", strName }, 
                        { "strCity", strCity }, 
                        { "strAddress", strAddress }, 
                        { "strPhone", strPhone }, 
                        { "strFax", strFax }, 
                    };
            // Phone and fax go as plain strings, with no formatting or checking before the values
            // are sent.
            Client.Execute("Pharmacies", "PUT", param);
            Client.CacheClient?.ClearCache("Pharmacies");
        }
    }
}
