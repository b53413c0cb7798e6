/*
 * Maintains the TaskCategories table, with an insert-or-update keyed by category name.
 * InsertOrUpdate looks up the id by name and inserts an enabled row when the lookup yields 0.
 * Otherwise it rewrites the found row with Disabled set to false. Both write paths refresh the
 * "TaskCategories" named data set and clear its CacheClient entry.
 */
using NodaTime;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class TaskCategories : DataAccessObject, ITaskCategories
    {
        #region Get Methods

        public DataSet Get()
        {
            return Client.GetDataSetByName("TaskCategories");
        }

        /// <summary>
        /// Used only by InsertOrUpdate, which reads a result of 0 as no matching name.
        /// </summary>
        private int GetIdByName(string strName)
        {
            string strQuery = "SELECT TaskCategoryId " +
                            "FROM TaskCategories " +
                            "WHERE CategoryName=?strName";

            var values = new Dictionary<string, object>() { { "?strName", strName } };

            return Client.GetValue<int>(strQuery, values);
        }

        #endregion

        #region Insert / Update Methods

        public int InsertOrUpdate(string strCategoryName)
        {
            int nId = GetIdByName(strCategoryName);
            // On the update path the name written is the same one the row was found by, so the
            // practical effect is re-enabling a disabled category.
            if (nId == 0)
            {
                // nId takes whatever Insert returns, which is Client.Execute's result.
                nId = Insert(strCategoryName, false);
            }
            else
            {
                Update(nId, strCategoryName, false);
            }
            return nId;
        }

        public int Insert(string strCategoryName, bool bDisabled)
        {
            string strQuery = "INSERT INTO TaskCategories (CategoryName, Disabled) VALUES (?categoryname,?disabled)";

            var values = new Dictionary<string, object>()
            {
                { "?categoryname", strCategoryName },
                { "?disabled", bDisabled }
            };

            int nRetVal = Client.Execute(strQuery, values);

            Client.DataSetCaching.Update("TaskCategories");
            Client.CacheClient?.ClearCache("TaskCategories");
            return nRetVal;
        }

        public void Update
        (
            int nTaskCategoryID,
            string strCategoryName,
            bool bDisabled
        )
        {
            // Writes name and Disabled together for the row whose id matches, then refreshes both
            // caches.
            string strQuery = "UPDATE TaskCategories SET CategoryName=?categoryname, Disabled=?disabled WHERE TaskCategoryID=?taskcategoryid";

            var values = new Dictionary<string, object>()
            {
                { "?categoryname", strCategoryName },
                { "?disabled", bDisabled },
                { "?taskcategoryid", nTaskCategoryID }
            };

            Client.Execute(strQuery, values);

            Client.DataSetCaching.Update("TaskCategories");
            Client.CacheClient?.ClearCache("TaskCategories");
        }

        #endregion
    }
}
