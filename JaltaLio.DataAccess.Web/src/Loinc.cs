/*
 * Looks up LOINC rows for list views by number prefix, by common-name prefix or by category, and
 * maps a LOINC id to its number. Each lookup is a GET to a "Loinc/..." route, with its single
 * argument sent as a one-entry dictionary. None of these reads clears or touches the cache.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class Loinc : DataAccessObject, ILoinc
    {
        /// <summary>
        /// The prefix is passed on as given, with no trimming or null check here.
        /// </summary>
        public DataSet GetByNumForListView(String strLoincNumberStartsWith)
        {
            var parameters = new Dictionary<String, object> {
                {"strLoincNumberStartsWith", strLoincNumberStartsWith}
            };

            return Client.GetDataSet("Loinc/GetByNumForListView", "GET", parameters);
        }

        public DataSet GetByNameForListView(String strCommonNameStartsWith)
        {
            var parameters = new Dictionary<String, object> {
                {"strCommonNameStartsWith", strCommonNameStartsWith}
            };

            return Client.GetDataSet("Loinc/GetByNameForListView", "GET", parameters);
        }

        public DataSet GetByCategoryForListView(Int32 nCategoryID)
        {
            var parameters = new Dictionary<String, object> {
                {"nCategoryID", nCategoryID}
            };

            return Client.GetDataSet("Loinc/GetByCategoryForListView", "GET", parameters);
        }

        /// <summary>
        /// The string the GET yields is returned directly, with no conversion or fallback.
        /// </summary>
        public String GetNumById(int nLoincId)
        {
            var parameters = new Dictionary<String, object> {
				{"nLoincId", nLoincId}
            };

            return Client.Execute<String>("Loinc/GetNumById", "GET", parameters);
        }
    }
}
