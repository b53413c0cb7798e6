/*
 * Reads, adds and edits image categories through the inherited Client. Get pulls the whole
 * "ImageCategories" data set. Insert POSTs a name and disabled flag and returns the Int32 result,
 * and Update PUTs the same fields with the category id. Both writes clear the client's
 * "ImageCategories" cache afterwards whenever a CacheClient exists.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ImageCategories : DataAccessObject, IImageCategories
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ImageCategories");
        }

        public System.Int32 Insert(
          System.String strName,
          System.Boolean bDisabled
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"strName", strName},
          {"bDisabled", bDisabled}
      };
            // The cache clear waits for the POST to return; an exception from Execute skips it.
            var retVal = Client.Execute<Int32>("ImageCategories", "POST", parameters);
            if (null != Client.CacheClient)
                Client.CacheClient.ClearCache("ImageCategories");

            return retVal;
        }

        public void Update(
          System.Int32 nImageCategoryId,
          System.String strName,
          System.Boolean bDisabled
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"nImageCategoryId", nImageCategoryId},
          {"strName", strName},
          {"bDisabled", bDisabled}
      };
            // Both fields are always sent, so a rename also resends the current bDisabled value
            // and vice versa.
            Client.Execute("ImageCategories", "PUT", parameters);
            if (null != Client.CacheClient)
                Client.CacheClient.ClearCache("ImageCategories");
        }
    }
}
