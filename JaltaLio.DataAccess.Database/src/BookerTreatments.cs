/*
 * Keeps the BookerTreatments table in step with a treatment list. Each incoming row is matched by
 * its TreatmentId, updated if found or inserted if not, and then every touched row is tagged with
 * one ApptTypeId. The batch Insert reads the "ID", "CategoryName", "SubCategoryName" and "Name"
 * columns and works through GetIdByTreatmentId, the single-row Update or Insert, and UpdateDetails
 * via Client.BookerTreatments. UpdateDetails, Delete and the batch Insert refresh the
 * "BookerTreatments" data set and clear its cache entry; the single-row Insert and Update leave
 * the cache as it is.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class BookerTreatments : DataAccessObject, IBookerTreatments
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("BookerTreatments");
        }

        public int Insert(int nTreatmentId, string strTreatmentCategoryName, string strTreatmentSubCategoryName,
            string strTreatmentName)
        {
            string strSql =
                @"INSERT INTO BookerTreatments (TreatmentId, TreatmentCategoryName, TreatmentSubCategoryName, TreatmentName) VALUES (?nTreatmentId, ?strTreatmentCategoryName, ?strTreatmentSubCategoryName, ?strTreatmentName)";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?nTreatmentId", nTreatmentId},
                {"?strTreatmentCategoryName", strTreatmentCategoryName},
                {"?strTreatmentSubCategoryName", strTreatmentSubCategoryName},
                {"?strTreatmentName", strTreatmentName}
            };

            // The batch Insert below takes this return value as the new row's Id.
            return Client.Execute(strSql, dictionaryParams);
        }

        public void Update(int nId, int nTreatmentId, string strTreatmentCategoryName,
            string strTreatmentSubCategoryName, string strTreatmentName)
        {
            string strSql =
                @"UPDATE BookerTreatments SET TreatmentId = ?nTreatmentId, TreatmentCategoryName = ?strTreatmentCategoryName, TreatmentSubCategoryName = ?strTreatmentSubCategoryName, TreatmentName = ?strTreatmentName WHERE Id = ?nId";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?nTreatmentId", nTreatmentId},
                {"?strTreatmentCategoryName", strTreatmentCategoryName},
                {"?strTreatmentSubCategoryName", strTreatmentSubCategoryName},
                {"?strTreatmentName", strTreatmentName},
                {"?nId", nId},
            };

            Client.Execute(strSql, dictionaryParams);
        }

        public void UpdateDetails(List<int> nIds, int nApptTypeId)
        {
            // The "??nId" key carries the whole id list for the IN (...) clause, so one statement
            // sets ApptTypeId on all listed rows.
            string strSql = @"UPDATE BookerTreatments SET ApptTypeId = ?nApptTypeId WHERE Id in (??nId)";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?nApptTypeId", nApptTypeId},
                {"??nId", nIds}
            };

            Client.Execute(strSql, dictionaryParams);
            Client.DataSetCaching.Update("BookerTreatments");
            Client.CacheClient?.ClearCache("BookerTreatments");
        }

        public void Delete(List<int> nIds)
        {
            string strSql = @"DELETE FROM BookerTreatments WHERE Id in (??nId)";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"??nId", nIds}
            };

            Client.Execute(strSql, dictionaryParams);
            Client.DataSetCaching.Update("BookerTreatments");
            Client.CacheClient?.ClearCache("BookerTreatments");
        }

        public int GetApptTypeIdByBookerId(int bookerId)
        {
            // The bookerId argument is compared against TreatmentId, so the caller must pass the
            // treatment's external id, not the table's Id.
            string strSql = @"SELECT ApptTypeId FROM BookerTreatments WHERE TreatmentId = ?bookerId";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?bookerId", bookerId},
            };

            return Client.GetValue<int>(strSql, dictionaryParams);
        }

        public int GetIdByTreatmentId(int nTreatmentId)
        {
            string strSql = @"SELECT Id FROM BookerTreatments WHERE TreatmentId = ?TreatmentId";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?TreatmentId", nTreatmentId}
            };

            return Client.GetValue<int>(strSql, dictionaryParams);
        }

        /// <summary>
        /// Returns the Id of the last row handled, or 0 for an empty table. Example: a row with ID
        /// 5 already stored as Id 2 and a row with ID 8 inserted as Id 10 give nIds [2, 10]; both
        /// get nApptTypeId, and 10 is returned.
        /// </summary>
        public int Insert(int nApptTypeId, DataTable dataTable)
        {
            int nId = 0;
            List<int> nIds = new List<int>();

            foreach (DataRow row in dataTable.Rows)
            {
                // A DBNull "ID" cell makes Convert.ToInt32 throw, ending the loop before the
                // ApptTypeId tagging and cache refresh.
                nId = Client.BookerTreatments.GetIdByTreatmentId(Convert.ToInt32(row["ID"]));
                // An Id above zero means the treatment is already stored; any other value leads to
                // an insert.
                if (nId > 0)
                {
                    Client.BookerTreatments.Update(nId, Convert.ToInt32(row["ID"]), Convert.ToString(row["CategoryName"]),
                        Convert.ToString(row["SubCategoryName"]), Convert.ToString(row["Name"]));
                }
                else
                {
                    nId = Client.BookerTreatments.Insert(Convert.ToInt32(row["ID"]),
                        Convert.ToString(row["CategoryName"]),
                        Convert.ToString(row["SubCategoryName"]), Convert.ToString(row["Name"]));
                }

                nIds.Add(nId);
            }

            // Skipping the call on an empty list keeps an empty id list out of the IN (...)
            // clause.
            if (nIds.Count > 0)
            {
                Client.BookerTreatments.UpdateDetails(nIds, nApptTypeId);
            }

            // Runs whether or not any rows were processed.
            Client.DataSetCaching.Update("BookerTreatments");
            Client.CacheClient?.ClearCache("BookerTreatments");

            return nId;
        }
    }
}
