/*
 * Declares reads and writes for the line items of a sales package. Most members are keyed either
 * by the package id or by a single detail id, and charge types are passed as ints. Money and
 * quantities are doubles, and results come back as DataSet, a single DataRow, or scalars. It
 * extends IDataAccessObject only.
 */
using System.Data;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface ISalesPackageDetails : IDataAccessObject
    {
        DataSet GetBySalesPackageForListView(int nSalesPackageId);
        /// <summary>
        /// The second parameter is an int named nChargeTypebool. Callers that omit bNotUserEntry
        /// get false.
        /// </summary>
        DataSet GetBySalesPackageIdAndChargeType(int nSalesPackageId, int nChargeTypebool, bool bNotUserEntry = false);
        DataSet GetBySalesPackageForORCost(int nSalesPackageId, int nFacilityId, int nChargeTypeId);
        /// <summary>
        /// Returns one DataRow rather than a DataSet.
        /// </summary>
        DataRow GetById(int nSalesPackageDetailId);
        /// <summary>
        /// These scalar reads return hours and assistant cost as double, a count as int, and a
        /// yes/no for a procedure or product id under a charge type.
        /// </summary>
        double GetHoursBySalesPackagesId(int nSalesPackageId, int nChargeType);
        double GetAssistanCostBySalesPackagesId(int nSalesPackageId, int nFacilityId, int nChargeType);
        int GetCountBySalesPackagesId(int nSalesPackagesID, int nChargeType);
        bool IsProcedureProductOnSalesPackages(int nChargeType, int nProcedureProductId);

        /// <summary>
        /// Takes a source detail id and a copy count, and returns nothing.
        /// </summary>
        void InsertFromSalesPackageDetail(int nSalesPackageDetail, int nCopies);
        /// <summary>
        /// The typed inserts share the package id, price, discount and fee doubles, two tax flags
        /// and nChargeType, and each returns an int. InsertProcedure adds expected hours and a
        /// description, InsertProduct adds a cost, and InsertCostAndIncomeFacility adds provider,
        /// facility and quantity.
        /// </summary>
        int InsertProcedure(int nSalesPackageID, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach,
            double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, string strDescription, int nChargeType);
        int InsertProduct(int nSalesPackageID, int nProductID, double dQuantity, double dPriceEach, double dCost, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nChargeType);
        int InsertORCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount, double dTotalFee,
            bool bTax1, bool bTax2, int nChargeType);
        int InsertAnesthesiaCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount,
            double dTotalFee, bool bTax1, bool bTax2, int nChargeType);
        int InsertAssistantCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount,
            double dTotalFee, bool bTax1, bool bTax2, int nChargeType);
        int InsertRecoveryCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount,
            double dTotalFee, bool bTax1, bool bTax2, int nChargeType);
        int InsertCostAndIncomeFacility(int nSalesPackageId, int nProviderId, int nFacilityId, double dQuantity,
                    double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalAmount, bool bTax1,
                    bool bTax2, int nChargeType);

        /// <summary>
        /// UpdateDontPrint, UpdatePrice and UpdateTaxes take a package id; the other updates take a
        /// single detail id.
        /// </summary>
        void UpdateDontPrint(int nSalesPackageId, int nChargeType);

        void UpdateORCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2);
        void UpdateCostBySalesPackageDetailId(int nSalesPackageDetailId, int nProviderId, int nFacilityId,
            double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalAmount, bool bTax1, bool bTax2);
        void UpdateORCostAndORDiscount(int nSalesPackageDetailId, double dOrCost, double dOrDiscount);
        void UpdateAnesthesiaCostAndDiscount(int nSalesPackageDetailId, double dCost, double dDiscount);
        void UpdateAnesthesiaCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount,
            double dTotalFee, bool bTax1, bool bTax2);
        void UpdateAssistantCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount,
            double dTotalFee, bool bTax1, bool bTax2);
        /// <summary>
        /// Takes four reset flags and six charge type ids, in the same order as the six in
        /// ISalesPackages.UpdateTotalsWithProcedureProduct. Since they are all ints and bools, a
        /// misordered call still compiles.
        /// </summary>
        void UpdateTaxes(int nSalesPackageId, bool resetProcedureTaxes, bool resetProductTaxes,
            bool resetOrTaxes, bool resetRecoveryTaxes, int nChargeTypeProcedure, int nChargeTypeProduct,
            int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeAssistant, int nChargeTypeRecovery);
        void UpdateRecoveryCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2);
        void UpdatePrice(int nSalesPackageId, int nProviderId, int nFacilityId, int nChargeType);
        /// <summary>
        /// Takes the new cost and discount together with the old ones, plus flags that mark a user
        /// entry, an OR fee or anesthesia.
        /// </summary>
        void UpdateCosts(int nSalesPackageDetailId, int nSalesPackageId, bool bUserEntry, bool isOrFee, bool isAnesthesia,
            double dNewCost, double dNewDiscount, double dOldCost, double dOldDiscount, int nChargeTypeProcedure);

        /// <summary>
        /// Besides the detail id it needs three charge type ids, for fee, anesthesia and procedure.
        /// </summary>
        void Delete(int nSalesPackageDetailId, int nChargeTypeFee, int nChargeTypeAnesthesia, int nChargeTypeProcedure);

        /// <summary>
        /// Takes both the package id and a detail id, along with a charge type.
        /// </summary>
        void DeleteDuplicateCost(int nSalesPackageId, int nSalesPackageDetailId, int nChargeType);
    }
}
