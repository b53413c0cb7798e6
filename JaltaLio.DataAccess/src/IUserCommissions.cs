/*
 * Declares user commission insert and update, plus enabling and disabling by id.
 */
namespace JaltaLio.DataAccess
{
    using System;
    using System.Data.SqlClient;
    using System.Collections.Generic;
    using JaltaLio.Tracing;

    public interface IUserCommissions : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// The four bAll flags and the four lists follow the same order: invoice types, facilities,
        /// procedures, products. bHasDateEnd sits beside dtEnd because a DateTime value cannot be
        /// null.
        /// </summary>
        int Insert(int nUserId, int nTypeId, bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts, int nFrom, int nCalc, double dPercent, DateTime dtStart, bool bHasDateEnd, DateTime dtEnd, bool bDisabled, List<int> listInvoiceTypes, List<int> listFacilities, List<int> listProcedures, List<int> listProducts);
        void Update(int nUserCommissionId, int nUserId, int nTypeId, bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts, int nFrom, int nCalc, double dPercent, DateTime dtStart, bool bHasDateEnd, DateTime dtEnd, bool bDisabled, List<int> listInvoiceTypes, List<int> listFacilities, List<int> listProcedures, List<int> listProducts);
        void EnableById(int nUserCommissionId);
        void DisableById(int nUserCommissionId);
    }
}
