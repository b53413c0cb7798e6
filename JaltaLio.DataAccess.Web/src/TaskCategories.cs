/*
 * Wraps the TaskCategories resource. Get reads the table by name, Insert posts a category name and
 * disabled flag, and Update puts them with nTaskCategoryID. Each write clears the "TaskCategories"
 * cache entry after Execute returns, using the same name Get reads by.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class TaskCategories : DataAccessObject, ITaskCategories, IDataAccessCacheObject
    {
        /// <summary>
        /// Gets TaskCategory.
        /// </summary>
        /// <returns></returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("TaskCategories");
        }

        /// <summary>
        /// Creates a new TaskCategory.
        /// </summary>
        /// <param name="strCategoryName"></param>
        /// <param name="bDisabled"></param>
        /// <returns></returns>
        public int Insert(string strCategoryName, bool bDisabled)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"strCategoryName", strCategoryName},
                    {"bDisabled", bDisabled}
                };
            // The int reply is held so it can be returned after the cache clear; a throw from
            // Execute skips the clear.
            int result = this.Client.Execute<int>("TaskCategories", "POST", param);
            this.Client.CacheClient?.ClearCache("TaskCategories");
            return result;
        }

        /// <summary>
        /// Updates an existing TaskCategory.
        /// </summary>
        /// <param name="nTaskCategoryID"></param>
        /// <param name="strCategoryName"></param>
        /// <param name="bDisabled"></param>
        public void Update(int nTaskCategoryID, string strCategoryName, bool bDisabled)
        {
            // The name and the disabled flag are always sent together with the id; there is no way
            // to send only one of them.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nTaskCategoryID", nTaskCategoryID},
                    {"strCategoryName", strCategoryName},
                    {"bDisabled", bDisabled}
                };
            this.Client.Execute("TaskCategories", "PUT", param);
            this.Client.CacheClient?.ClearCache("TaskCategories");
        }
    }
}
