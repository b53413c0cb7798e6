/*
 * Reads and writes laser treatment type rows through the inherited Client, passing the arguments
 * as a name-to-value dictionary. Get fetches the whole set by name. Insert (POST) and Update (PUT)
 * use the same "LaserTreatmentType" resource and afterwards clear the cache under that name when
 * CacheClient is not null.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class LaserTreatmentType : DataAccessObject, ILaserTreatmentType
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("LaserTreatmentType");
        }

        public Int32 Insert(String strLabel, Int32 nImageId, Boolean bDisabled)
        {
            var parameters = new Dictionary<String, object> {
                {"strLabel", strLabel},
				{"nImageId", nImageId},
				{"bDisabled", bDisabled}
            };

            var nResult = Client.Execute<Int32>("LaserTreatmentType", "POST", parameters);

            // This runs only after Execute returns, so if the write throws, the cache is left
            // untouched.
            Client.CacheClient?.ClearCache("LaserTreatmentType");

            return nResult;
        }

        public void Update(Int32 nLaserTreatmentTypeId, String strLabel, Int32 nImageId, Boolean bDisabled)
        {
            var parameters = new Dictionary<String, object> {
                {"nLaserTreatmentTypeId", nLaserTreatmentTypeId},
				{"strLabel", strLabel},
				{"nImageId", nImageId},
				{"bDisabled", bDisabled}
            };

            Client.Execute("LaserTreatmentType", "PUT", parameters);

            Client.CacheClient?.ClearCache("LaserTreatmentType");
        }
    }
}
