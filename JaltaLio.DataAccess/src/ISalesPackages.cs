/*
 * Declares sales package writes. Insert takes a name and an income facility, and
 * InsertFromSalesPackage takes a name and a source package id. Update sets every package field at
 * once, and its start and end dates are nullable.
 */
using System;
using System.Data;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface ISalesPackages : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strPackageName, int nIncomeFacilityId);
        int InsertFromSalesPackage(string strPackageName, int nSalesPackageId);
        void Update(int nSalesPackageId, string strPackageName, string strComments, int nProviderProcedureId,
            int nProductLocationId, int nORLocationId, int nAnesthesiologistId, int nRecoveryLocationId, int nAssistantId,
            int nRecoveryFacilityNights, int nIncomeFacilityId, DateTime? dtStartDate, DateTime? dtEndDate,
            bool bAllowTrades, bool bDisabled);

        void UpdateTotals(int nSalesPackageId);

        /// <summary>
        /// Takes one procedure or product id with cost and price, plus the six charge type ids also
        /// passed to ISalesPackageDetails.UpdateTaxes.
        /// </summary>
        void UpdateTotalsWithProcedureProduct(int nChargeType, int nProcedureProductId, double dCost, double dPrice,
        int nChargeTypeProcedure, int nChargeTypeProduct, int nChargeTypeORFee,
        int nChargeTypeAnesthesia, int nChargeTypeAssistant, int nChargeTypeRecovery);

        /// <summary>
        /// Unlike the other writes, Delete returns a DataRow.
        /// </summary>
        DataRow Delete(int nSalesPackageId);
    }
}
