/*
 * Manages photo procedure records through Client. Get reads the set named "PhotoProcedures",
 * Insert POSTs a name and a disabled flag, and two PUT methods change either the name or the
 * disabled flag. Every write clears the cache entry under that same name after its Execute call
 * returns.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PhotoProcedures : DataAccessObject, IPhotoProcedures
    {
        public DataSet Get() {
            return Client.GetDataSetByName("PhotoProcedures");
        }
        public int Insert(string strName, bool bDisabled)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "strName", strName }, 
                        { "bDisabled", bDisabled }, 
                    };
            var result = Client.Execute<int>("PhotoProcedures", "POST", param);
            Client.CacheClient?.ClearCache("PhotoProcedures");
            return result;
        }

        /// <summary>
        /// Update sends only the id and the name, leaving the disabled flag to UpdateDisabled,
        /// which targets its own sub-route.
        /// </summary>
        public void Update(int nPhotoProcedureId, string strName)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPhotoProcedureId", nPhotoProcedureId }, 
                        { "strName", strName }, 
                    };
            Client.Execute("PhotoProcedures", "PUT", param);
            Client.CacheClient?.ClearCache("PhotoProcedures");
        }

        public void UpdateDisabled(int nPhotoProcedureId, bool bDisabled)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPhotoProcedureId", nPhotoProcedureId }, 
                        { "bDisabled", bDisabled }, 
                    };
            // The route here differs from Update's, yet the cache key cleared is still the base
            // name that Get reads by.
            Client.Execute("PhotoProcedures/UpdateDisabled", "PUT", param);
            Client.CacheClient?.ClearCache("PhotoProcedures");
        }
    }
}
