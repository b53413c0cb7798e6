/*
 * Reads and writes commission records through Client, calling ClearCache on named entries after
 * each write when a cache client is set. Insert and Update build the same argument set, and Update
 * adds the record id first. Both clear five names: the commission list and the lists for
 * facilities, invoice types, procedures and products, which match the four id lists they send.
 * EnableById and DisableById send only the id and clear just the commission list name.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class UserCommissions : DataAccessObject, IUserCommissions
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("UserCommissions");
        }

        /// <summary>
        /// Returns the int from the POST. The four bAll flags and the four id lists are both sent
        /// whatever their values, so a caller passing a true flag still has to supply something for
        /// the matching list, even an empty one.
        /// </summary>
        public int Insert(int nUserId, int nTypeId, bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts, int nFrom, int nCalc, Double dPercent, DateTime dtStart, bool bHasDateEnd, DateTime dtEnd, bool bDisabled, List<int> listInvoiceTypes, List<int> listFacilities, List<int> listProcedures, List<int> listProducts)
        {
            // dtEnd is always sent, even when bHasDateEnd is false, so callers must still pass
            // some DateTime. The products key is spelled ListProducts here and in Update, so
            // renaming it means changing both.
            Dictionary<string, object> args = new Dictionary<string, object>()
            {
                { "nUserId", nUserId },
                { "nTypeId", nTypeId },
                { "bAllInvoiceTypes", bAllInvoiceTypes },
                { "bAllFacilities", bAllFacilities },
                { "bAllProcedures", bAllProcedures },
                { "bAllProducts", bAllProducts },
                { "nFrom", nFrom },
                { "nCalc", nCalc },
                { "dPercent", dPercent },
                { "dtStart", dtStart },
                { "bHasDateEnd", bHasDateEnd },
                { "dtEnd", dtEnd },
                { "bDisabled", bDisabled },
                { "listInvoiceTypes", listInvoiceTypes },
                { "listFacilities", listFacilities },
                { "listProcedures", listProcedures },
                { "ListProducts", listProducts }
            };

            // The result is held so the cache clears can run before it is returned. If Execute
            // throws, none of the clears happen.
            var _result = this.Client.Execute<int>("UserCommissions", "POST", args);

            // The ?. skips each clear when no cache client is set. Five names are cleared because
            // one write carries the record and all four id lists.
            this.Client.CacheClient?.ClearCache("UserCommissions");
            this.Client.CacheClient?.ClearCache("UserCommissionFacilities");
            this.Client.CacheClient?.ClearCache("UserCommissionInvoiceTypes");
            this.Client.CacheClient?.ClearCache("UserCommissionProcedures");
            this.Client.CacheClient?.ClearCache("UserCommissionProducts");

            return _result;
        }

        public void Update(int nUserCommissionId, int nUserId, int nTypeId, bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts, int nFrom, int nCalc, Double dPercent, DateTime dtStart, bool bHasDateEnd, DateTime dtEnd, bool bDisabled, List<int> listInvoiceTypes, List<int> listFacilities, List<int> listProcedures, List<int> listProducts)
        {
            // Same keys and order as Insert, with nUserCommissionId added first to name the record
            // being changed.
            Dictionary<string, object> args = new Dictionary<string, object>()
            {
                { "nUserCommissionId", nUserCommissionId },
                { "nUserId", nUserId },
                { "nTypeId", nTypeId },
                { "bAllInvoiceTypes", bAllInvoiceTypes },
                { "bAllFacilities", bAllFacilities },
                { "bAllProcedures", bAllProcedures },
                { "bAllProducts", bAllProducts },
                { "nFrom", nFrom },
                { "nCalc", nCalc },
                { "dPercent", dPercent },
                { "dtStart", dtStart },
                { "bHasDateEnd", bHasDateEnd },
                { "dtEnd", dtEnd },
                { "bDisabled", bDisabled },
                { "listInvoiceTypes", listInvoiceTypes },
                { "listFacilities", listFacilities },
                { "listProcedures", listProcedures },
                { "ListProducts", listProducts }
            };
            
               this.Client.Execute("UserCommissions", "PUT", args);

            // As in Insert, the clears run only after the PUT returns without throwing.
            this.Client.CacheClient?.ClearCache("UserCommissions");
            this.Client.CacheClient?.ClearCache("UserCommissionFacilities");
            this.Client.CacheClient?.ClearCache("UserCommissionInvoiceTypes");
            this.Client.CacheClient?.ClearCache("UserCommissionProcedures");
            this.Client.CacheClient?.ClearCache("UserCommissionProducts");
        }

        /// <summary>
        /// Sends only the id, on the EnableById route. DisableById mirrors it on its own route.
        /// </summary>
        public void EnableById(int nUserCommissionId)
        {
            Dictionary<string, object> args = new Dictionary<string, object>()
            {
                { "nUserCommissionId", nUserCommissionId }
            };
            this.Client.Execute("UserCommissions/EnableById", "PUT", args);

            // Only the commission list name is cleared, since this call sends none of the four id
            // lists.
            this.Client.CacheClient?.ClearCache("UserCommissions");
        }

        public void DisableById(int nUserCommissionId)
        {
            Dictionary<string, object> args = new Dictionary<string, object>()
            {
                { "nUserCommissionId", nUserCommissionId }
            };
            this.Client.Execute("UserCommissions/DisableById", "PUT", args);

            this.Client.CacheClient?.ClearCache("UserCommissions");
        }
    }
}
