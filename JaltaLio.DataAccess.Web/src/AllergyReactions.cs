/*
 * Reads the "AllergyReactions" data set by name through the shared Client and returns the DataSet
 * unchanged.
 */
using System.Data;
using System.ServiceModel;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class AllergyReactions : DataAccessObject, IAllergyReactions
    {
        #region Methods (1) 

        // Public Methods (1) 

        public DataSet Get()
        {
            return Client.GetDataSetByName("AllergyReactions");
        }
        #endregion Methods

    }
}
