/*
 * Asks the "AllergiesFromPrescribeService/GetIdsById" route for an int array with one GET call.
 */
using JaltaLio.DataAccess;
using System.ServiceModel;
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class AllergiesFromPrescribeService : DataAccessObject, IAllergiesFromPrescribeService
    {
        #region Methods (1) 

        // Public Methods (1) 

        public int[] GetIdsById(int nLastAllergyId, int maxItems)
        {
            // Both values are sent as given. No check is made on a negative or zero maxItems.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nLastAllergyId", nLastAllergyId},
                {"maxItems", maxItems}
            };
            return Client.Execute<int[]>("AllergiesFromPrescribeService/GetIdsById", "GET", data, WebExecuteType.NoFaultException);
        }
        #endregion Methods

    }
}
