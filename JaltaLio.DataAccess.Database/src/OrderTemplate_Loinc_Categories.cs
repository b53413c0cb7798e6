/*
 * Keeps the ordered list of Loinc categories under each order template, with OrderNum positions
 * counted separately for each OrderTemplateID. Get reads the whole table through the named data
 * set "OrderTemplate_Loinc_Categories". Every write method runs its SQL through Client, then
 * refreshes that same named data set and clears the cache entry of the same name. Delete removes
 * one row without renumbering, and Update then closes the gap. UpdateMoveUp and UpdateMoveDown
 * swap a category with its neighbour using two statements whose order matters.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class OrderTemplate_Loinc_Categories : DataAccessObject, IOrderTemplate_Loinc_Categories
    {
        #region IOrderTemplate_Loinc_Categories Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("OrderTemplate_Loinc_Categories");
        }

        /// <summary>
        /// Adds a category at the position the caller passes in nOrderNum. No position is computed
        /// or checked here, so keeping positions unique within the template is up to the caller.
        /// Returns whatever Client.Execute reports.
        /// </summary>
        public int Insert(int nOrderTemplateID, string strCategoryName, int nOrderNum)
        {
            string sQuery = "INSERT INTO OrderTemplate_Loinc_Categories (OrderTemplateID, Name, OrderNum) VALUES (?id,?name,?ordernum)";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?id",nOrderTemplateID},
                {"?name",strCategoryName},
                {"?ordernum", nOrderNum}

            };

            int nResult = Client.Execute(sQuery, aParams);
            // Get reads through this same name, so refreshing it here keeps Get in step with the
            // insert. CacheClient may be null, which is why the clear uses a null-conditional
            // call.
            Client.DataSetCaching.Update("OrderTemplate_Loinc_Categories");
            Client.CacheClient?.ClearCache("OrderTemplate_Loinc_Categories");
            return nResult;
        }

        /// <summary>
        /// Closes the gap left after the category at position nOrderNum is removed: every category
        /// of the template with a higher position moves down by one. Example: with positions 1, 2,
        /// 3, 4 and the one at 2 deleted, Update(id, 2) turns 3 into 2 and 4 into 3. Rows at or
        /// below nOrderNum are untouched.
        /// </summary>
        public void Update(int nOrderTemplateID, int nOrderNum)
        {
            string sQuery = "UPDATE Ordertemplate_Loinc_Categories SET OrderNum = OrderNum - 1 WHERE OrderNum > ?ordernum AND OrderTemplateID = ?ordertemplateid";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?ordernum", nOrderNum},
                {"?ordertemplateid", nOrderTemplateID}

            };

            Client.Execute(sQuery, aParams);

            Client.DataSetCaching.Update("OrderTemplate_Loinc_Categories");
            Client.CacheClient?.ClearCache("OrderTemplate_Loinc_Categories");
        }

        /// <summary>
        /// Swaps the category with the one just above it. nOrderNum must be the category's current
        /// position. The neighbour is found by its position, nOrderNum - 1, and the category itself
        /// is found by CategoryId.
        /// </summary>
        public void UpdateMoveUp(int nOrderTemplateID, int nCategoryID, int nOrderNum)
        {


            //Move Down
            string sQuery = "UPDATE Ordertemplate_Loinc_Categories SET OrderNum = ?ordernum WHERE OrderNum = ?oldordernum AND OrderTemplateID = ?ordertemplateid";

            // The neighbour moves first. Example with A at 1 and B at 2, moving B (nOrderNum 2): A
            // goes from 1 to 2, then B goes to 1. If the two statements were swapped, B would
            // reach 1 first, and this statement, which matches OrderNum = 1, would then push both
            // A and B to 2.
            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?ordernum",nOrderNum},
                {"?oldordernum", nOrderNum - 1},
                {"?ordertemplateid", nOrderTemplateID}

            };

            Client.Execute(sQuery, aParams);


            //Move up
            sQuery = "UPDATE Ordertemplate_Loinc_Categories SET OrderNum = ?ordernum WHERE CategoryId = ?categoryid AND OrderTemplateID = ?ordertemplateid";

            // When nOrderNum is 1 there is no neighbour, so the first statement changes nothing
            // and the category is still set to 0.
            aParams = new Dictionary<string, object>()
            {
                {"?ordernum", nOrderNum-1},
                {"?categoryid",nCategoryID},
                {"?ordertemplateid", nOrderTemplateID}

            };

            Client.Execute(sQuery, aParams);

            Client.DataSetCaching.Update("OrderTemplate_Loinc_Categories");
            Client.CacheClient?.ClearCache("OrderTemplate_Loinc_Categories");
        }

        /// <summary>
        /// Mirror of UpdateMoveUp. The neighbour at nOrderNum + 1 takes nOrderNum first, then the
        /// category, found by CategoryId, takes nOrderNum + 1, and the same ordering argument
        /// applies. For the last category no neighbour matches, and the category moves one past the
        /// end.
        /// </summary>
        public void UpdateMoveDown(int nOrderTemplateID, int nCategoryID, int nOrderNum)
        {


            //Move Up
            string sQuery = "UPDATE Ordertemplate_Loinc_Categories SET OrderNum = ?ordernum WHERE OrderNum = ?oldordernum AND OrderTemplateID = ?ordertemplateid";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?ordernum",nOrderNum},
                {"?oldordernum", nOrderNum + 1},
                {"?ordertemplateid", nOrderTemplateID}

            };

            Client.Execute(sQuery, aParams);


            //Move down
            sQuery = "UPDATE Ordertemplate_Loinc_Categories SET OrderNum = ?ordernum WHERE CategoryId = ?categoryid AND OrderTemplateID = ?ordertemplateid";

            aParams = new Dictionary<string, object>()
            {
                {"?ordernum", nOrderNum+1},
                {"?categoryid",nCategoryID},
                {"?ordertemplateid", nOrderTemplateID}

            };

            Client.Execute(sQuery, aParams);

            Client.DataSetCaching.Update("OrderTemplate_Loinc_Categories");
            Client.CacheClient?.ClearCache("OrderTemplate_Loinc_Categories");
        }

        /// <summary>
        /// Removes only this category row. The Loinc rows under it are removed separately by
        /// OrderTemplate_Loincs.DeleteDeleteByCategoryId. The positions after it stay as they are
        /// until Update is called with the removed position.
        /// </summary>
        public void Delete(int nOrderTemplateID, int nCategoryID)
        {
            string sQuery = "DELETE FROM Ordertemplate_Loinc_Categories WHERE CategoryID = ?categoryid AND OrderTemplateID = ?ordertemplateid";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?categoryid",nCategoryID},
                {"?ordertemplateid", nOrderTemplateID}

            };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("OrderTemplate_Loinc_Categories");
            Client.CacheClient?.ClearCache("OrderTemplate_Loinc_Categories");

        }

        #endregion
    }
}
