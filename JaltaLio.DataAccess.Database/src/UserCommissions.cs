/*
 * Manages commission rules per user and keeps a history of each rule. Before any change to a live
 * row, InsertHistory copies it, with its invoice-type, facility, procedure and product lists, into
 * a new row whose Deleted flag is true and whose OriginalUserCommissionId points back at it. The
 * live row is then updated in place, and its child lists are deleted and reinserted. Get runs SQL
 * directly rather than looking up a dataset by name, and returns only rows whose Version column is
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class UserCommissions : DataAccessObject, IUserCommissions
    {
        public DataSet Get()
        {
            string sql =
                @"SELECT * FROM UserCommissions WHERE Version = 0";

            return Client.GetDataSet(sql);
        }

        /// <summary>
        /// The four All* flags are stored on the rule alongside the four id lists; this code writes
        /// both and does not check them against each other. CreateUserId is the logged-in user, and
        /// CreateDateTime is set by NOW() in the database.
        /// </summary>
        public int Insert(int nUserId, int nTypeId, bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts,
            int nFrom, int nCalc, double dPercent, DateTime dtStart, bool bHasDateEnd, DateTime dtEnd, bool bDisabled, 
            List<int> listInvoiceTypes, List<int> listFacilities, List<int> listProcedures, List<int> listProducts)
        {
            string sql =
                @"
                    INSERT INTO UserCommissions
                        (UserId, CommissionTypeId, AllInvoiceTypes, AllFacilities, AllProcedures, AllProducts, `From`, Calc, Percent, DateStart, HasDateEnd, DateEnd, CreateDateTime, CreateUserId, Disabled) 
                    VALUES 
                        (?UserId, ?CommissionTypeId, ?AllInvoiceTypes, ?AllFacilities, ?AllProcedures, ?AllProducts, ?From, ?Calc, ?Percent, ?DateStart, ?HasDateEnd, ?DateEnd, NOW(), ?CreateUserId, ?Disabled);";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserID", nUserId);
            parameters.Add("?CommissionTypeId", nTypeId);
            parameters.Add("?AllInvoiceTypes", bAllInvoiceTypes);
            parameters.Add("?AllFacilities", bAllFacilities);
            parameters.Add("?AllProcedures", bAllProcedures);
            parameters.Add("?AllProducts", bAllProducts);
            parameters.Add("?From", nFrom);
            parameters.Add("?Calc", nCalc);
            parameters.Add("?Percent", dPercent);
            parameters.Add("?DateStart", dtStart);
            parameters.Add("?HasDateEnd", bHasDateEnd);
            parameters.Add("?DateEnd", dtEnd);
            parameters.Add("?CreateUserId", Client.LoggedUserId);
            parameters.Add("?Disabled", bDisabled);

            // Execute's return is treated as the new rule's key. Child lists are written only when
            // it is above zero, so nothing is attached to a failed insert, but the cache is
            // refreshed either way. Each list must be non-null, since every child Insert iterates
            // over its list.
            int nKey = Client.Execute(sql, parameters);
            if (nKey > 0)
            {
                Client.UserCommissionInvoiceTypes.Insert(nKey, listInvoiceTypes);
                Client.UserCommissionFacilities.Insert(nKey, listFacilities);
                Client.UserCommissionProcedures.Insert(nKey, listProcedures);
                Client.UserCommissionProducts.Insert(nKey, listProducts);
            }

            Client.DataSetCaching.Update("UserCommissions");
            Client.CacheClient?.ClearCache("UserCommissions");

            return nKey;
        }

        public int InsertHistory(int nUserCommissionId)
        {
            // Copies the row's values unchanged, including CreateDateTime and CreateUserId, so the
            // copy records who wrote the old version and when; Deleted is forced to true and
            // OriginalUserCommissionId takes the source id.
            string sql =
                @"
                INSERT INTO UserCommissions 
                    (UserId, CommissionTypeId, AllInvoiceTypes, AllFacilities, AllProcedures, AllProducts, `From`, Calc, Percent, DateStart, HasDateEnd, DateEnd, CreateDateTime, CreateUserId, Disabled, Deleted, OriginalUserCommissionId)
                SELECT 
                    UserId, CommissionTypeId, AllInvoiceTypes, AllFacilities, AllProcedures, AllProducts, `From`, Calc, Percent, DateStart, HasDateEnd, DateEnd, CreateDateTime, CreateUserId, Disabled, ?Deleted, UserCommissionId
                FROM UserCommissions
                WHERE UserCommissionID = ?UserCommissionId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?Deleted", true);
            parameters.Add("?UserCommissionId", nUserCommissionId);
            int nKey = Client.Execute(sql, parameters);

            // Child lists are copied from the source id to the new key, so source 12 with
            // facilities [3, 7] gives history key 40 with facilities [3, 7].
            if (nKey > 0)
            {
                Client.UserCommissionInvoiceTypes.InsertHistory(nUserCommissionId, nKey);
                Client.UserCommissionFacilities.InsertHistory(nUserCommissionId, nKey);
                Client.UserCommissionProcedures.InsertHistory(nUserCommissionId, nKey);
                Client.UserCommissionProducts.InsertHistory(nUserCommissionId, nKey);
            }

            Client.DataSetCaching.Update("UserCommissions");
            Client.CacheClient?.ClearCache("UserCommissions");

            return nKey;
        }

        public void Update(int nUserCommissionId, int nUserId, int nTypeId, bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts,
            int nFrom, int nCalc, double dPercent, DateTime dtStart, bool bHasDateEnd, DateTime dtEnd, bool bDisabled,
            List<int> listInvoiceTypes, List<int> listFacilities, List<int> listProcedures, List<int> listProducts)
        {
            // The snapshot must come before the UPDATE and before the child deletes below;
            // otherwise the history row would hold the new values and empty child lists.
            Client.UserCommissions.InsertHistory(nUserCommissionId);

            // The live row keeps its UserCommissionId. CreateUserId and CreateDateTime are reset
            // to the current user and time, which marks who wrote this version.
            string sql =
                @"
                UPDATE UserCommissions SET
                    UserId = ?UserId, 
                    CommissionTypeId = ?CommissionTypeId, 
                    AllInvoiceTypes = ?AllInvoiceTypes, 
                    AllFacilities = ?AllFacilities, 
                    AllProcedures = ?AllProcedures, 
                    AllProducts = ?AllProducts, 
                    `From` = ?From, 
                    Calc = ?Calc, 
                    Percent = ?Percent, 
                    DateStart = ?DateStart, 
                    HasDateEnd = ?HasDateEnd, 
                    DateEnd = ?DateEnd, 
                    CreateUserId = ?CreateUserId, 
                    CreateDateTime = NOW(), 
                    Disabled = ?Disabled
                WHERE UserCommissionID = ?UserCommissionId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserID", nUserId);
            parameters.Add("?CommissionTypeId", nTypeId);
            parameters.Add("?AllInvoiceTypes", bAllInvoiceTypes);
            parameters.Add("?AllFacilities", bAllFacilities);
            parameters.Add("?AllProcedures", bAllProcedures);
            parameters.Add("?AllProducts", bAllProducts);
            parameters.Add("?From", nFrom);
            parameters.Add("?Calc", nCalc);
            parameters.Add("?Percent", dPercent);
            parameters.Add("?DateStart", dtStart);
            parameters.Add("?HasDateEnd", bHasDateEnd);
            parameters.Add("?DateEnd", dtEnd);
            parameters.Add("?CreateUserId", Client.LoggedUserId);
            parameters.Add("?Disabled", bDisabled);
            parameters.Add("?UserCommissionId", nUserCommissionId);

            Client.Execute(sql, parameters);

            // Child lists are replaced, not merged: all four are cleared, then refilled from the
            // given lists, which may be empty.
            Client.UserCommissionInvoiceTypes.Delete(nUserCommissionId);
            Client.UserCommissionFacilities.Delete(nUserCommissionId);
            Client.UserCommissionProcedures.Delete(nUserCommissionId);
            Client.UserCommissionProducts.Delete(nUserCommissionId);

            Client.UserCommissionInvoiceTypes.Insert(nUserCommissionId, listInvoiceTypes);
            Client.UserCommissionFacilities.Insert(nUserCommissionId, listFacilities);
            Client.UserCommissionProcedures.Insert(nUserCommissionId, listProcedures);
            Client.UserCommissionProducts.Insert(nUserCommissionId, listProducts);

            Client.DataSetCaching.Update("UserCommissions");
            Client.CacheClient?.ClearCache("UserCommissions");
        }

        /// <summary>
        /// Takes the same snapshot as Update, then changes only Disabled and the create fields,
        /// leaving the child lists untouched.
        /// </summary>
        public void EnableById(int nUserCommissionId)
        {
            Client.UserCommissions.InsertHistory(nUserCommissionId);

            string sql = "UPDATE UserCommissions SET Disabled = 0, CreateUserId = ?CreateUserId, CreateDateTime = NOW() WHERE UserCommissionID = ?UserCommissionId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?CreateUserId", Client.LoggedUserId);
            parameters.Add("?UserCommissionId", nUserCommissionId);

            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserCommissions");
            Client.CacheClient?.ClearCache("UserCommissions");
        }

        /// <summary>
        /// Mirrors EnableById with Disabled = 1; calling it on a rule that is already disabled
        /// still adds a history row.
        /// </summary>
        public void DisableById(int nUserCommissionId)
        {
            Client.UserCommissions.InsertHistory(nUserCommissionId);

            string sql = "UPDATE UserCommissions SET Disabled = 1, CreateUserId = ?CreateUserId, CreateDateTime = NOW() WHERE UserCommissionID = ?UserCommissionId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?CreateUserId", Client.LoggedUserId);
            parameters.Add("?UserCommissionId", nUserCommissionId);

            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserCommissions");
            Client.CacheClient?.ClearCache("UserCommissions");
        }
    }
}
