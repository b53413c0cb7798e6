/*
 * Manages photo tag records through Client. Get reads the set named "PhotoTags", Insert POSTs a
 * name, disabled flag and description, Update rewrites all three by id with PUT, and
 * UpdateDisabled changes only the flag on its own sub-route. Each write clears the cache entry
 * under "PhotoTags" once Execute returns.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PhotoTags : DataAccessObject, IPhotoTags
    {
        public DataSet Get() {
            return Client.GetDataSetByName("PhotoTags");
        }
        public int Insert(string strName, bool bDisabled, string strDescription)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "strName", strName }, 
                        { "bDisabled", bDisabled }, 
                        { "strDescription", strDescription }, 
                    };
            var result = Client.Execute<int>("PhotoTags", "POST", param);
            Client.CacheClient?.ClearCache("PhotoTags");
            return result;
        }

        /// <summary>
        /// Update also sends bDisabled, so the flag can change through either this method or
        /// UpdateDisabled. This differs from the photo procedure accessor, whose Update omits the
        /// flag.
        /// </summary>
        public void Update(int nPhotoTagId, string strName, bool bDisabled, string strDescription)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPhotoTagId", nPhotoTagId }, 
                        { "strName", strName }, 
                        { "bDisabled", bDisabled }, 
                        { "strDescription", strDescription }, 
                    };
            Client.Execute("PhotoTags", "PUT", param);
            Client.CacheClient?.ClearCache("PhotoTags");
        }

        public void UpdateDisabled(int nPhotoTagId, bool bDisabled)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPhotoTagId", nPhotoTagId }, 
                        { "bDisabled", bDisabled }, 
                    };
            Client.Execute("PhotoTags/UpdateDisabled", "PUT", param);
            Client.CacheClient?.ClearCache("PhotoTags");
        }
    }
}
