/*
 * Keeps the ordered Loinc entries of each order template category, with OrderNum positions counted
 * per CategoryId. Reads go through the named data set "OrderTemplate_Loincs". Each write runs one
 * or two parameterised statements through Client, then refreshes that data set and clears the
 * cache entry of the same name. Removing an entry leaves a gap that Update closes, and the move
 * methods swap an entry with its neighbour in a fixed two-step order. DeleteDeleteByCategoryId
 * drops all entries of one category at once, which pairs with removing that category in
 * OrderTemplate_Loinc_Categories.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class OrderTemplate_Loincs : DataAccessObject, IOrderTemplate_Loincs
    {
        #region IOrderTemplate_Loincs Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("OrderTemplate_Loincs");
        }

        /// <summary>
        /// Adds a Loinc to a category at the position the caller supplies. Nothing here checks that
        /// the position is free or that the Loinc is not already in the category.
        /// </summary>
        public int Insert(int nCategoryID, int nLoincId, int nOrderNum)
        {
            string sQuery = "INSERT INTO OrderTemplate_Loincs (CategoryId, LoincId, OrderNum) VALUES (?Id,?LoincId,?OrderNum)";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?Id",nCategoryID},
                {"?LoincId",nLoincId},
                {"?OrderNum", nOrderNum}

            };

            int nResult = Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("OrderTemplate_Loincs");
            Client.CacheClient?.ClearCache("OrderTemplate_Loincs");
            return nResult;
        }

        /// <summary>
        /// Shifts every entry of the category positioned after nOrderNum down by one, closing the
        /// gap a Delete leaves. Example: with entries at 1, 2, 3 and the one at 1 removed,
        /// Update(cat, 1) renumbers the rest to 1 and 2.
        /// </summary>
        public void Update(int nCategoryID, int nOrderNum)
        {
            string sQuery = "UPDATE OrderTemplate_Loincs SET OrderNum = OrderNum - 1 WHERE OrderNum > ?OrderNum AND CategoryId = ?CategoryId";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?OrderNum",nOrderNum},
                {"?CategoryId",nCategoryID}

            };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("OrderTemplate_Loincs");
            Client.CacheClient?.ClearCache("OrderTemplate_Loincs");
        }

        /// <summary>
        /// Moves the entry up one place. The entry at nOrderNum - 1 is first moved down to
        /// nOrderNum, and only then is the entry matched by LoincId set to nOrderNum - 1. In the
        /// reverse order, the first statement would also catch the entry that had just moved. If a
        /// LoincId appears twice in the category, every copy is moved.
        /// </summary>
        public void UpdateMoveUp(int nCategoryID, int nLoincId, int nOrderNum)
        {
            string sQuery = "UPDATE OrderTemplate_Loincs SET OrderNum = ?OrderNum WHERE OrderNum = ?OldOrderNum AND CategoryId = ?CategoryId";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?OrderNum",nOrderNum},
                {"?OldOrderNum", nOrderNum - 1},
                {"?CategoryId",nCategoryID}

            };

            Client.Execute(sQuery, aParams);

            // The entry is matched by LoincId rather than by position because, after the first
            // statement, two rows hold nOrderNum.
            sQuery = "UPDATE OrderTemplate_Loincs SET OrderNum = ?OrderNum WHERE LoincId = ?LoincId AND CategoryId = ?CategoryId";

            aParams = new Dictionary<string, object>()
            {
                {"?OrderNum", nOrderNum-1},
                {"?LoincId",nLoincId},
                {"?CategoryId",nCategoryID}

            };

            Client.Execute(sQuery, aParams);


            Client.DataSetCaching.Update("OrderTemplate_Loincs");
            Client.CacheClient?.ClearCache("OrderTemplate_Loincs");
        }

        /// <summary>
        /// Moves the entry down one place: the neighbour at nOrderNum + 1 takes nOrderNum, then the
        /// entry takes nOrderNum + 1. Example: with X at 3 and Y at 4, moving X (nOrderNum 3) gives
        /// Y position 3 and X position 4. For the last entry, nothing matches the first statement
        /// and the entry moves one past the end.
        /// </summary>
        public void UpdateMoveDown(int nCategoryID, int nLoincId, int nOrderNum)
        {
            string sQuery = "UPDATE OrderTemplate_Loincs SET OrderNum = ?OrderNum WHERE OrderNum = ?OldOrderNum AND CategoryId = ?CategoryId";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?OrderNum",nOrderNum},
                {"?OldOrderNum", nOrderNum + 1},
                {"?CategoryId",nCategoryID}

            };

            Client.Execute(sQuery, aParams);

            sQuery = "UPDATE OrderTemplate_Loincs SET OrderNum = ?OrderNum WHERE LoincId = ?LoincId AND CategoryId = ?CategoryId";

            aParams = new Dictionary<string, object>()
            {
                {"?OrderNum", nOrderNum+1},
                {"?LoincId",nLoincId},
                {"?CategoryId",nCategoryID}

            };

            Client.Execute(sQuery, aParams);

            Client.DataSetCaching.Update("OrderTemplate_Loincs");
            Client.CacheClient?.ClearCache("OrderTemplate_Loincs");
        }

        /// <summary>
        /// Removes the Loinc from this category only. The positions of later entries are not
        /// changed here.
        /// </summary>
        public void Delete(int nCategoryID, int nLoincId)
        {
            string sQuery = "DELETE FROM OrderTemplate_Loincs WHERE LoincId = ?LoincId AND CategoryId = ?CategoryId";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?LoincId",nLoincId},
                {"?CategoryId",nCategoryID}

            };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("OrderTemplate_Loincs");
            Client.CacheClient?.ClearCache("OrderTemplate_Loincs");
        }

        /// <summary>
        /// Deletes every entry of the category regardless of LoincId. No gap needs closing
        /// afterwards, because the whole ordering for that category goes.
        /// </summary>
        public void DeleteDeleteByCategoryId(int nCategoryID)
        {
            string sQuery = "DELETE FROM Ordertemplate_Loincs WHERE CategoryID = ?categoryid";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?categoryid",nCategoryID}

            };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("OrderTemplate_Loincs");
            Client.CacheClient?.ClearCache("OrderTemplate_Loincs");
        }

        #endregion
    }
}
