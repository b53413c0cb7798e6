/*
 * Wraps image record calls on the inherited Client. Get reads the "Images" data set,
 * GetStorageIdById returns one image's storage id, and Insert, InsertFromList, Update and
 * UpdateNotResize write through POST or PUT. Every method except Get clears the client's "Images"
 * cache after its call whenever a CacheClient is present.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Images : DataAccessObject, IImages
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Images");
        }

        /// <summary>
        /// Sends the image id by GET and returns the int that Execute&lt;int&gt; yields.
        /// </summary>
        public int GetStorageIdById(int nImageId)
        {
            var parameters = new Dictionary<string, dynamic>
            {
                {"nImageId", nImageId}
            };
            int retVal = Client.Execute<int>("Images/GetStorageIdById", "GET", parameters);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("Images");

            return retVal;
        }

        public System.Int32 Insert(
          System.String strImageName,
          System.Int32 nDefaultMarkupTool,
          System.Int32 nImageCategoryId,
          System.Boolean bDisabled
        )
        {
            // The category is identified here by the numeric nImageCategoryId, unlike
            // InsertFromList, which passes categories as strings.
            var parameters = new Dictionary<string, dynamic>
      {          {"strImageName", strImageName},
          {"nDefaultMarkupTool", nDefaultMarkupTool},
          {"nImageCategoryId", nImageCategoryId},
          {"bDisabled", bDisabled}
      };
            var retVal = Client.Execute<Int32>("Images", "POST", parameters);
            if (null != Client.CacheClient)
                Client.CacheClient.ClearCache("Images");

            return retVal;
        }
        /// <summary>
        /// Sends the practice name and three lists in one POST. Nothing here checks that
        /// listImagesNames, listCategories and listImages are non-null or of equal length; they are
        /// passed as given.
        /// </summary>
        public void InsertFromList(
          System.String strPractice,
          System.Collections.Generic.List<System.String> listImagesNames,
          System.Collections.Generic.List<System.String> listCategories,
          System.Collections.Generic.List<System.Byte[]> listImages
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"strPractice", strPractice},
          {"listImagesNames", listImagesNames},
          {"listCategories", listCategories},
          {"listImages", listImages}
      };
            Client.Execute("Images/InsertFromList", "POST", parameters);
            if (null != Client.CacheClient)
                Client.CacheClient.ClearCache("Images");
        }
        /// <summary>
        /// Sends the name, default markup tool, category and disabled flag for one image; all four
        /// go with every call.
        /// </summary>
        public void Update(
          System.Int32 nImageId,
          System.String strImageName,
          System.Int32 nDefaultMarkupTool,
          System.Int32 nImageCategoryId,
          System.Boolean bDisabled
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"nImageId", nImageId},
          {"strImageName", strImageName},
          {"nDefaultMarkupTool", nDefaultMarkupTool},
          {"nImageCategoryId", nImageCategoryId},
          {"bDisabled", bDisabled}
      };
            Client.Execute("Images", "PUT", parameters);
            if (null != Client.CacheClient)
                Client.CacheClient.ClearCache("Images");
        }

        /// <summary>
        /// Sends only the image id to the UpdateNotResize path. There is no argument to choose a
        /// value, so each call sends the same request for a given id.
        /// </summary>
        public void UpdateNotResize(
          System.Int32 nImageId
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"nImageId", nImageId}
      };
            Client.Execute("Images/UpdateNotResize", "PUT", parameters);
            if (null != Client.CacheClient)
                Client.CacheClient.ClearCache("Images");
        }
    }
}
