/*
 * Reads the images attached to a received SMS. GetForListView lists them for one nSmsReceivedId,
 * and GetContentStorageIdById returns one image's storage id as an int through Execute<int>. Both
 * are GET calls with no caching involved.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// SmsReceivedImages Object
    /// </summary>
    public class SmsReceivedImages : DataAccessObject, ISmsReceivedImages
    {
        /// <summary>
        /// Gets the SmsReceivedImages of a received SMS.
        /// </summary>
        /// <returns></returns>
        public DataSet GetForListView(int nSmsReceivedId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
            {
                {"nSmsReceivedId", nSmsReceivedId }
            };
            return this.Client.GetDataSet("SmsReceivedImages/GetForListView", "GET", param);
        }

        public int GetContentStorageIdById(int nId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
            {
                {"nId", nId }
            };
            return this.Client.Execute<int>("SmsReceivedImages/GetContentStorageIdById", "GET", param);
        }
    }
}
