/*
 * Stores and reads favorite ids through Client. Insert sends the whole id list under one key as a
 * POST, and neither method clears a cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;



namespace JaltaLio.DataAccess.Web
{
    public class UserFavorites : DataAccessObject, IUserFavorites
    {
        public void Insert(List<Int32> nFavoriteIds)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nFavoriteIds", nFavoriteIds);
            this.Client.Execute("UserFavorites", "POST", args);
        }

        /// <summary>
        /// No user id is passed, and the dictionary is sent empty.
        /// </summary>
        public DataSet GetFavoriteIdByUserId()
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
           return this.Client.GetDataSet("UserFavorites/GetFavoriteIdByUserId", "GET", args);
        }

   
    }
}
