/*
 * Reads and writes the line items of a sales package: procedures, products, OR, anesthesia,
 * assistant and recovery cost lines, and facility cost and income lines. Every method builds a
 * name-keyed parameter dictionary and makes one Client call. Lookups use GetDataSet or GetDataRow,
 * scalar results such as hours, counts or new ids use Execute<T>, and writes that return nothing
 * use plain Execute. Unlike the role and discount classes in this namespace, no method here clears
 * a cache. Charge types arrive as int codes from the caller and are forwarded untouched; none is
 * checked or mapped here.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class SalesPackageDetails : DataAccessObject, ISalesPackageDetails
    {
        public DataSet GetBySalesPackageForListView(int nSalesPackageId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageId", nSalesPackageId }
            };

            // Returns the DataSet the client builds for the package's list view, without adding
            // anything to it.
            DataSet result = Client.GetDataSet("SalesPackageDetails/GetBySalesPackageForListView", "GET", parameters);
            return result;
        }

        public DataSet GetBySalesPackageIdAndChargeType(int nSalesPackageId, int nChargeType, bool bNotUserEntry = false)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageId", nSalesPackageId },
                { "nChargeType", nChargeType },
                { "bNotUserEntry", bNotUserEntry }
            };

            // bNotUserEntry is always in the dictionary. For example, calling
            // GetBySalesPackageIdAndChargeType(5, 2) sends bNotUserEntry false along with
            // nSalesPackageId 5 and nChargeType 2. The route's last segment reads
            // GetBySalesPackageIdAndnChargeType, and editing that text changes the route sent.
            DataSet result = Client.GetDataSet("SalesPackageDetails/GetBySalesPackageIdAndnChargeType", "GET", parameters);
            return result;
        }

        public DataSet GetBySalesPackageForORCost(int nSalesPackageId, int nFacilityId, int nChargeTypeId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageId", nSalesPackageId },
                { "nFacilityId", nFacilityId },
                { "nChargeTypeId", nChargeTypeId }
            };

            // Facility and charge type are sent alongside the package id, and all three go out
            // even when zero.
            DataSet result = Client.GetDataSet("SalesPackageDetails/GetBySalesPackageForORCost", "GET", parameters);
            return result;
        }

        public DataRow GetById(int nSalesPackageDetailId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageDetailId", nSalesPackageDetailId }
            };

            // GetById uses the bare SalesPackageDetails route with GET and yields a single DataRow
            // rather than a DataSet.
            DataRow result = Client.GetDataRow("SalesPackageDetails", "GET", parameters);
            return result;
        }

        public double GetHoursBySalesPackagesId(int nSalesPackageId, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageId", nSalesPackageId },
                { "nChargeType", nChargeType }
            };

            // Execute<double> supplies the hours, and the method does no rounding or summing of
            // its own.
            double result = Client.Execute<double>("SalesPackageDetails/GetHoursBySalesPackagesId", "GET", parameters);
            return result;
        }

        public double GetAssistanCostBySalesPackagesId(int nSalesPackageId, int nFacilityId, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageId", nSalesPackageId },
                { "nFacilityId", nFacilityId },
                { "nChargeType", nChargeType }
            };

            // Same shape as GetHoursBySalesPackagesId with a facility id added. The route text
            // reads GetAssistanCostBySalesPackagesId, and editing it changes the route sent.
            double result = Client.Execute<double>("SalesPackageDetails/GetAssistanCostBySalesPackagesId", "GET", parameters);
            return result;
        }

        public int GetCountBySalesPackagesId(int nSalesPackagesID, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackagesID", nSalesPackagesID },
                { "nChargeType", nChargeType }
            };

            // The key is nSalesPackagesID here, whereas the neighbouring methods send
            // nSalesPackageId. Because keys are literal strings, this is the name sent whatever
            // the parameter is called.
            int result = Client.Execute<int>("SalesPackageDetails/GetCountBySalesPackagesId", "GET", parameters);
            return result;
        }

        public bool IsProcedureProductOnSalesPackages(int nChargeType, int nProcedureProductId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nProcedureProductId", nProcedureProductId },
                { "nChargeType", nChargeType }
            };

            // The parameters arrive as charge type then product id, but the dictionary lists the
            // product id first. The Boolean from Execute<bool> is returned as is.
            bool result = Client.Execute<bool>("SalesPackageDetails/IsProcedureProductOnSalesPackages", "GET", parameters);
            return result;
        }

        public void InsertFromSalesPackageDetail(int nSalesPackageDetail, int nCopies)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageDetail", nSalesPackageDetail },
                { "nCopies", nCopies }
            };

            // Sends a source detail id and a copy count. Nothing is returned, so the caller gets
            // no ids back from this call.
            Client.Execute("SalesPackageDetails/InsertFromSalesPackageDetail", "POST", parameters);
        }

        public int InsertProcedure(int nSalesPackageID, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, string strDescription, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageID", nSalesPackageID },
                { "nProcedureId", nProcedureId },
                { "nChargeType", nChargeType },
                { "dQuantity", dQuantity },
                { "dExpNumHours", dExpNumHours },
                { "dPriceEach", dPriceEach },
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalFee", dTotalFee },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 },
                { "strDescription", strDescription }
            };

            // All twelve values are sent exactly as the caller computed them, including quantity,
            // hours, price each, total, discount and fee, because this method does no arithmetic.
            // The int the client returns is handed back.
            int result = Client.Execute<int>("SalesPackageDetails/InsertProcedure", "POST", parameters);
            return result;
        }

        public int InsertProduct(int nSalesPackageID, int nProductID, double dQuantity, double dPriceEach, double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageID", nSalesPackageID },
                { "nProductID", nProductID },
                { "dQuantity", dQuantity },
                { "dPriceEach", dPriceEach },
                { "dCost", dCost },
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalFee", dTotalFee },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 },
                { "nChargeType", nChargeType }
            };

            // Differs from InsertProcedure by sending a product id and a dCost, with no hours or
            // description. The two tax flags go as separate Booleans.
            int result = Client.Execute<int>("SalesPackageDetails/InsertProduct", "POST", parameters);
            return result;
        }

        public int InsertORCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageID", nSalesPackageID },
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalFee", dTotalFee },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 },
                { "nChargeType", nChargeType }
            };

            // The OR, anesthesia, assistant and recovery insert methods take the same seven values
            // and differ only in route. Each returns the int from Execute<int>.
            int result = Client.Execute<int>("SalesPackageDetails/InsertORCost", "POST", parameters);
            return result;
        }

        public int InsertAnesthesiaCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageID", nSalesPackageID },
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalFee", dTotalFee },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 },
                { "nChargeType", nChargeType }
            };

            // Same seven keys as InsertORCost, sent to the anesthesia route.
            int result = Client.Execute<int>("SalesPackageDetails/InsertAnesthesiaCost", "POST", parameters);
            return result;
        }

        public int InsertAssistantCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageID", nSalesPackageID },
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalFee", dTotalFee },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 },
                { "nChargeType", nChargeType }
            };

            int result = Client.Execute<int>("SalesPackageDetails/InsertAssistantCost", "POST", parameters);
            return result;
        }

        public int InsertRecoveryCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageID", nSalesPackageID },
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalFee", dTotalFee },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 },
                { "nChargeType", nChargeType }
            };

            // Recovery follows the same seven-value pattern as the OR cost insert.
            int result = Client.Execute<int>("SalesPackageDetails/InsertRecoveryCost", "POST", parameters);
            return result;
        }

        public int InsertCostAndIncomeFacility(int nSalesPackageId, int nProviderId, int nFacilityId, double dQuantity, double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalAmount, bool bTax1, bool bTax2, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageId", nSalesPackageId },
                { "dQuantity", dQuantity },
                { "dPriceEach", dPriceEach },
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalAmount", dTotalAmount },
                { "nProviderId", nProviderId },
                { "nFacilityId", nFacilityId },
                { "nChargeType", nChargeType },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 }
            };

            // This facility line carries provider and facility ids and a dTotalAmount in place of
            // dTotalFee, eleven keys in all.
            int result = Client.Execute<int>("SalesPackageDetails/InsertCostAndIncomeFacility", "POST", parameters);
            return result;
        }

        public void UpdateDontPrint(int nSalesPackageId, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageId", nSalesPackageId },
                { "nChargeType", nChargeType }
            };

            // Sends only a package id and a charge type, with no detail id.
            Client.Execute("SalesPackageDetails/UpdateDontPrint", "PUT", parameters);
        }

        public void UpdateORCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalFee", dTotalFee },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 },
                { "nSalesPackageDetailId", nSalesPackageDetailId }
            };

            // Unlike InsertORCost, this targets one detail by nSalesPackageDetailId and sends no
            // charge type.
            Client.Execute("SalesPackageDetails/UpdateORCost", "PUT", parameters);
        }

        public void UpdateCostBySalesPackageDetailId(int nSalesPackageDetailId, int nProviderId, int nFacilityId, double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalAmount, bool bTax1, bool bTax2)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageDetailId", nSalesPackageDetailId },
                { "nProviderId", nProviderId },
                { "nFacilityId", nFacilityId },
                { "dPriceEach", dPriceEach },
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalAmount", dTotalAmount },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 },
            };

            // Updates by detail id with provider and facility. Unlike InsertCostAndIncomeFacility,
            // it sends no quantity or charge type.
            Client.Execute("SalesPackageDetails/UpdateCostBySalesPackageDetailId", "PUT", parameters);
        }

        public void UpdateORCostAndORDiscount(int nSalesPackageDetailId, double dOrCost, double dOrDiscount)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageDetailId", nSalesPackageDetailId },
                { "dOrCost", dOrCost },
                { "dOrDiscount", dOrDiscount }
            };

            // Sends only a cost and a discount, under dOrCost and dOrDiscount, with no tax flags
            // or totals.
            Client.Execute("SalesPackageDetails/UpdateORCostAndORDiscount", "PUT", parameters);
        }

        public void UpdateAnesthesiaCostAndDiscount(int nSalesPackageDetailId, double dCost, double dDiscount)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageDetailId", nSalesPackageDetailId },
                { "dCost", dCost },
                { "dDiscount", dDiscount }
            };

            // Same three-value shape as UpdateORCostAndORDiscount, but the keys are dCost and
            // dDiscount.
            Client.Execute("SalesPackageDetails/UpdateAnesthesiaCostAndDiscount", "PUT", parameters);
        }

        public void UpdateAnesthesiaCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalFee", dTotalFee },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 },
                { "nSalesPackageDetailId", nSalesPackageDetailId }
            };

            // Six keys, matching UpdateORCost in shape; only the route differs.
            Client.Execute("SalesPackageDetails/UpdateAnesthesiaCost", "PUT", parameters);
        }

        public void UpdateAssistantCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalFee", dTotalFee },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 },
                { "nSalesPackageDetailId", nSalesPackageDetailId }
            };

            // The assistant update repeats the same six keys on its own route.
            Client.Execute("SalesPackageDetails/UpdateAssistantCost", "PUT", parameters);
        }

        public void UpdateTaxes(int nSalesPackageId, bool resetProcedureTaxes, bool resetProductTaxes, bool resetOrTaxes, bool resetRecoveryTaxes, int nChargeTypeProcedure, int nChargeTypeProduct, int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeAssistant, int nChargeTypeRecovery)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageId", nSalesPackageId },
                { "resetProcedureTaxes", resetProcedureTaxes },
                { "resetProductTaxes", resetProductTaxes },
                { "resetOrTaxes", resetOrTaxes },
                { "resetRecoveryTaxes", resetRecoveryTaxes },
                { "nChargeTypeProcedure", nChargeTypeProcedure },
                { "nChargeTypeProduct", nChargeTypeProduct },
                { "nChargeTypeORFee", nChargeTypeORFee },
                { "nChargeTypeAnesthesia", nChargeTypeAnesthesia },
                { "nChargeTypeAssistant", nChargeTypeAssistant },
                { "nChargeTypeRecovery", nChargeTypeRecovery }
            };

            // Four reset flags and six charge type codes travel together. Procedure, product, OR
            // and recovery each have a reset flag, while anesthesia and assistant have only a
            // charge type in this call.
            Client.Execute("SalesPackageDetails/UpdateTaxes", "PUT", parameters);
        }

        public void UpdateRecoveryCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "dTotalPrice", dTotalPrice },
                { "dTotalDiscount", dTotalDiscount },
                { "dTotalFee", dTotalFee },
                { "bTax1", bTax1 },
                { "bTax2", bTax2 },
                { "nSalesPackageDetailId", nSalesPackageDetailId }
            };

            // Recovery update uses the same six keys as UpdateORCost.
            Client.Execute("SalesPackageDetails/UpdateRecoveryCost", "PUT", parameters);
        }

        public void UpdatePrice(int nSalesPackageId, int nProviderId, int nFacilityId, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageId", nSalesPackageId },
                { "nProviderId", nProviderId },
                { "nFacilityId", nFacilityId },
                { "nChargeType", nChargeType }
            };

            // Sends package, provider, facility and charge type. No price value is passed from
            // here.
            Client.Execute("SalesPackageDetails/UpdatePrice", "PUT", parameters);
        }

        public void UpdateCosts(int nSalesPackageDetailId, int nSalesPackageId, bool bUserEntry, bool isOrFee, bool isAnesthesia, double dNewCost, double dNewDiscount, double dOldCost, double dOldDiscount, int nChargeTypeProcedure)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageDetailId", nSalesPackageDetailId },
                { "nSalesPackageId", nSalesPackageId },
                { "bUserEntry", bUserEntry },
                { "isOrFee", isOrFee },
                { "isAnesthesia", isAnesthesia },
                { "dNewCost", dNewCost },
                { "dNewDiscount", dNewDiscount },
                { "dOldCost", dOldCost },
                { "dOldDiscount", dOldDiscount },
                { "nChargeTypeProcedure", nChargeTypeProcedure }
            };

            // Both old and new cost and discount are sent, along with the isOrFee and isAnesthesia
            // flags. All ten values are forwarded unchanged, and no combination of the two flags
            // is checked here.
            Client.Execute("SalesPackageDetails/UpdateCosts", "PUT", parameters);
        }

        public void Delete(int nSalesPackageDetailId, int nChargeTypeFee, int nChargeTypeAnesthesia, int nChargeTypeProcedure)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nChargeTypeFee", nChargeTypeFee },
                { "nChargeTypeAnesthesia", nChargeTypeAnesthesia },
                { "nChargeTypeProcedure", nChargeTypeProcedure },
                { "nSalesPackageDetailId", nSalesPackageDetailId }

            };

            // Takes the detail id first but lists it last in the dictionary. It sends three charge
            // type codes on the bare route with DELETE.
            Client.Execute("SalesPackageDetails", "DELETE", parameters);
        }

        public void DeleteDuplicateCost(int nSalesPackageId, int nSalesPackageDetailId, int nChargeType)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageId", nSalesPackageId },
                { "nSalesPackageDetailId", nSalesPackageDetailId },
                { "nChargeType", nChargeType }
            };

            // Identifies the line by both package id and detail id, plus a charge type, on its own
            // DeleteDuplicateCost route.
            Client.Execute("SalesPackageDetails/DeleteDuplicateCost", "DELETE", parameters);
        }
    }
}
