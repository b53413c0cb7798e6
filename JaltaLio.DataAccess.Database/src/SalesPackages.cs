/*
 * Manages sales package header rows and drives the dependent tables when a package is copied,
 * deleted or repriced. A copy clones the header, then its types and totals, then each detail line
 * along with that line's discounts, all through the other data-access objects reached via Client.
 * Repricing runs a fixed chain for each package: detail taxes, then
 * SalesPackageTotals.UpdateSalesPackageChargeTotals, then UpdateTotals, which also pushes the new
 * cost to membership plans. Delete refuses a package of type 6 while membership plans still
 * reference it. Writes refresh the SalesPackages data set and clear the cache key afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class SalesPackages : DataAccessObject, ISalesPackages
    {
        public DataSet Get()
        {
            // Whole-table read through the named data set that the write methods here refresh.
            return Client.GetDataSetByName("SalesPackages");
        }
        public int Insert(string strPackageName, int nIncomeFacilityId)
        {
            const string SQL = @"INSERT INTO SalesPackages (SalesPackageName, IncomeFacilityId) VALUES (?packagename, ?nIncomeFacilityId)";
            var Params = new Dictionary<string, object>
            {
                { "?packagename", strPackageName },
                { "?nIncomeFacilityId", nIncomeFacilityId }
            };
            // Keeps the value Client.Execute returns for the insert and hands it back;
            // InsertFromSalesPackage treats the same return as the new package id.
            var nReturn = Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("SalesPackages");
            Client.CacheClient?.ClearCache("SalesPackages");
            return nReturn;
        }
        public int InsertFromSalesPackage(string strPackageName, int nSalesPackageId)
        {
            // Clones every header column of the source except two: the key, which takes a new
            // value from NULL, and the name, which comes from strPackageName.
            const string SQL = @"INSERT INTO salespackages(
                                salespackageid, salespackagename, salespackagetype, procfacilityid, recoveryfacilityid,
                                recoveryfacilitynights, procedurecost, procdiscountschemeid,
                                procdiscountpctid, orcost, ortax, ordiscountschemeid, ordiscountpctid, anesthesiacost,
                                anesthesiatax, anesthesiadiscountschemeid, anesthesiadiscountpctid, productcost, producttax,
                                productdiscountschemeid, productdiscountpctid, totaltax, totalcost, recoverycost, recoverytax,
                                recoverydiscountschemeid, recoverydiscountpctid, nurseid, insurance, assistantcost, assistanttax,
                                assistantdiscountschemeid, assistantdiscountpctid, providerid, anesthesiologistid, comments, 
                                totalprocedurecost, totalproductcost, totalorcost, totalanesthesiacost, totalrecoverycost,
                                totalassistantcost, TotalTax1, TotalTax2, productfacilityid, IncomeFacilityId, startdate, enddate, allowtrades)
                            SELECT
                                NULL, ?packagename, salespackagetype, procfacilityid, recoveryfacilityid,
                                recoveryfacilitynights, procedurecost, procdiscountschemeid,
                                procdiscountpctid, orcost, ortax, ordiscountschemeid, ordiscountpctid, anesthesiacost,
                                anesthesiatax, anesthesiadiscountschemeid, anesthesiadiscountpctid, productcost, producttax,
                                productdiscountschemeid, productdiscountpctid, totaltax, totalcost, recoverycost, recoverytax,
                                recoverydiscountschemeid, recoverydiscountpctid, nurseid, insurance, assistantcost, assistanttax,
                                assistantdiscountschemeid, assistantdiscountpctid, providerid, anesthesiologistid, comments, 
                                totalprocedurecost, totalproductcost, totalorcost, totalanesthesiacost, totalrecoverycost,
                                totalassistantcost, TotalTax1, TotalTax2, productfacilityid, IncomeFacilityId, startdate, enddate, allowtrades
                            FROM salespackages
                            WHERE salespackageid = ?salespackageid";

            var Params = new Dictionary<string, object>
            {
                { "?packagename", strPackageName },
                {"?salespackageid", nSalesPackageId }
            };
            // The dependents are copied after the header because each one needs the new package
            // id. Types and totals are cloned in bulk by a single statement each.
            var nSalesPackageIdCopy = Client.Execute(SQL, Params);
            Client.SalesPackagesTypes.Insert(nSalesPackageId, nSalesPackageIdCopy);
            Client.SalesPackageTotals.Insert(nSalesPackageId, nSalesPackageIdCopy);
            // Detail lines are copied one at a time because each copy gets its own new detail id,
            // and the source line's discounts must be re-attached to that new id. For example,
            // source detail 10 copied as detail 25 has its discounts inserted again under 25.
            foreach (var nSalesPackageDetailId in Client.SalesPackageDetails.GetIdsBySalesPackageId(nSalesPackageId))
            {
                var nSalesPackageDetailIdNew = Client.SalesPackageDetails.Insert(nSalesPackageDetailId, nSalesPackageIdCopy);
                Client.SalesPackageDiscounts.InsertSalesPackageDetailId(nSalesPackageDetailId, nSalesPackageDetailIdNew);
            }
            Client.DataSetCaching.Update("SalesPackages");
            Client.CacheClient?.ClearCache("SalesPackages");

            GetTotalCost(nSalesPackageIdCopy);
            GetDisabled(nSalesPackageIdCopy);
            return nSalesPackageIdCopy;
        }
        public void Update(int nSalesPackageId, string strPackageName, string strComments, int nProviderProcedureId,
            int nProductLocationId, int nORLocationId, int nAnesthesiologistId, int nRecoveryLocationId, int nAssistantId,
            int nRecoveryFacilityNights, int nIncomeFacilityId, DateTime? dtStartDate, DateTime? dtEndDate, bool bAllowTrades, bool bDisabled)
        {
            // Some parameters reach columns under other names: nORLocationId sets procfacilityid,
            // nProductLocationId sets productfacilityid, nProviderProcedureId sets providerid and
            // nAssistantId sets nurseid. Totals and types are not touched here.
            const string SQL = @"UPDATE salespackages SET
                                salespackagename = ?packagename,
                                comments = ?comments,
                                providerid = ?providerid,
                                procfacilityid = ?procfacilityid,
                                productfacilityid = ?productfacilityid,
                                anesthesiologistid = ?anesthesiologistid,
                                recoveryfacilityid = ?recoveryfacilityid,
                                nurseid = ?nurseid,
                                recoveryfacilitynights = ?recoveryfacilitynights,
                                IncomeFacilityId = ?nIncomeFacilityId,
                                Disabled = ?Disabled,
                                StartDate = ?StartDate,
                                EndDate = ?EndDate,
                                AllowTrades=?AllowTrades
                            WHERE salespackageid=?salespackageid";
            var Params = new Dictionary<string, object>
            {
                { "?packagename", strPackageName },
                { "?comments", strComments },
                { "?providerid", nProviderProcedureId },
                { "?procfacilityid", nORLocationId },
                { "?productfacilityid", nProductLocationId },
                { "?anesthesiologistid", nAnesthesiologistId },
                { "?recoveryfacilityid", nRecoveryLocationId },
                { "?nurseid", nAssistantId },
                { "?recoveryfacilitynights", nRecoveryFacilityNights },
                { "?nIncomeFacilityId", nIncomeFacilityId },
                { "?Disabled", bDisabled },
                { "?StartDate", dtStartDate },
                { "?EndDate", dtEndDate },
                { "?AllowTrades", bAllowTrades },
                {"?salespackageid", nSalesPackageId}
            };
            Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("SalesPackages");
            Client.CacheClient?.ClearCache("SalesPackages");
        }
        public void UpdateTotals(int nSalesPackageId)
        {
            // Both values start at zero, so a null result from GetTotalBySalesPackageId writes
            // TotalTax and TotalCost as 0 instead of failing.
            var dTaxes = 0.0;
            var dTotalCost = 0.0;
            // The totals come from the detail lines, so they reflect whatever the detail tax and
            // price updates have already written.
            var details = Client.SalesPackageDetails.GetTotalBySalesPackageId(nSalesPackageId);
            if (details != null)
            {
                dTaxes = Convert.ToDouble(details["taxamount"]);
                dTotalCost = Convert.ToDouble(details["totalcost"]);
            }
            const string SQL = @"UPDATE salespackages SET TotalTax = ?totaltax, TotalCost = ?totalcost WHERE salespackageid=?salespackageid";
            var Params = new Dictionary<string, object>
            {
                { "?totaltax", dTaxes },
                { "?totalcost", dTotalCost },
                {"?salespackageid", nSalesPackageId}
            };
            Client.Execute(SQL, Params);
            // Linked membership plans get their cost updated only after the new package total is
            // saved.
            Client.MembershipPlans.UpdateCostBySalesPackageId(nSalesPackageId);
            Client.DataSetCaching.Update("SalesPackages");
            Client.CacheClient?.ClearCache("SalesPackages");
        }

        /// <summary>
        /// Reprices every package that contains the given procedure or product under nChargeType.
        /// For each such package, each matching detail row gets the new price together with its own
        /// quantity, and also the new cost when nChargeType equals nChargeTypeProduct. After that,
        /// taxes, per-charge-type totals and package totals are recomputed in that order; the
        /// charge totals sum the detail tax and amount columns.
        /// </summary>
        public void UpdateTotalsWithProcedureProduct(int nChargeType, int nProcedureProductId, double dCost, double dPrice, int nChargeTypeProcedure, int nChargeTypeProduct, int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeAssistant, int nChargeTypeRecovery)
        {
            var listIds = Client.SalesPackageDetails.GetIdsByProcedureProductId(nChargeType, nProcedureProductId);
            // With no matching packages nothing is written and the caches are left as they are.
            if (listIds.Count > 0)
            {
                foreach (var nSalesPackageId in listIds)
                {
                    var dtSalesPackageDetails = Client.SalesPackageDetails.GetBySalesPackageIdAndnChargeTypeAndProcedureProductId(nSalesPackageId, nChargeType, nProcedureProductId);
                    if (dtSalesPackageDetails != null && dtSalesPackageDetails.Tables.Count > 0)
                    {
                        foreach (DataRow dr in dtSalesPackageDetails.Tables[0].Rows)
                        {
                            // Each detail row needs both its id and its quantity, because the
                            // price update is done per row.
                            var nSalesPackageDetailId = Convert.ToInt32(dr["SalesPackageDetailId"]);
                            var dQuantity = Convert.ToDouble(dr["Quantity"]);
                            // Only product lines store a new cost here; lines of any other charge
                            // type change only in price.
                            if (nChargeType == nChargeTypeProduct)
                            {
                                Client.SalesPackageDetails.UpdateCost(nSalesPackageDetailId, dCost);
                            }
                            Client.SalesPackageDetails.UpdateNewPrice(nSalesPackageDetailId, dQuantity, dPrice);
                        }
                    }
                    // The four false flags are passed the same way here and in
                    // UpdateTaxesByServiceFacilityId.
                    Client.SalesPackageDetails.UpdateTaxes(nSalesPackageId, false, false, false, false, nChargeTypeProcedure, nChargeTypeProduct, nChargeTypeORFee, nChargeTypeAnesthesia, nChargeTypeAssistant, nChargeTypeRecovery);
                    Client.SalesPackageTotals.UpdateSalesPackageChargeTotals(nSalesPackageId);
                    Client.SalesPackages.UpdateTotals(nSalesPackageId);
                }
                Client.DataSetCaching.Update("SalesPackages");
                Client.CacheClient?.ClearCache("SalesPackages");
            }
        }
        public DataRow Delete(int nSalesPackageId)
        {
            var Result = true;
            var strCauseMessage = "";
            // Only a package that carries type 6 is checked for membership plan links.
            // strMemberShipPlans receives the text that is placed into the refusal message.
            var listTypes = Client.SalesPackagesTypes.GetTypesBySalesPackagesId(nSalesPackageId);
            if (listTypes.Contains(6))
            {
                var strMemberShipPlans = "";
                if (Client.MembershipPlanSalesPackage.ExistsBySalesPackageId(nSalesPackageId, out strMemberShipPlans))
                {
                    Result = false;
                    strCauseMessage = string.Format("This Sales Package is currently associated to the {0} Membership Plan(s) and cannot be deleted.", strMemberShipPlans);
                }
            }
            // Deletion runs in this order: details, totals, the header row, then types. When
            // deletion is blocked, nothing is removed and the returned row holds Result false with
            // the cause message. Otherwise it holds Result true and an empty message.
            if (Result)
            {
                Client.SalesPackageDetails.DeleteBySalesPackageId(nSalesPackageId);
                Client.SalesPackageTotals.Delete(nSalesPackageId);
                delete(nSalesPackageId);
                Client.SalesPackagesTypes.Delete(nSalesPackageId);
                Client.DataSetCaching.Update("SalesPackages");
                Client.CacheClient?.ClearCache("SalesPackages");
            }
            // Packs Result and CauseMessage into a single DataRow so the caller can read both the
            // outcome and the reason.
            return new { Result, CauseMessage = strCauseMessage }.ToDataRow("Result");
        }
        /// <summary>
        /// Removes only the header row and does no cache refresh; Delete, which calls it, does the
        /// refresh afterwards.
        /// </summary>
        void delete(int nSalesPackageId)
        {
            const string SQL = "DELETE FROM SalesPackages WHERE SalesPackageId=?salespackageid";
            var Params = new Dictionary<string, object>
            {
                {"?salespackageid", nSalesPackageId }
            };
            Client.Execute(SQL, Params);
        }
        /// <summary>
        /// A package is affected when the facility is its income, product, procedure or recovery
        /// facility. Each affected package is recomputed through the same chain of taxes, charge
        /// totals and package totals that UpdateTotalsWithProcedureProduct uses.
        /// </summary>
        public void UpdateTaxesByServiceFacilityId(int nServiceFacilityId, int nChargeTypeProcedure, int nChargeTypeProduct, int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeAssistant, int nChargeTypeRecovery)
        {
            var listIds = GetByServiceFacilityId(nServiceFacilityId);

            foreach (var nSalesPackageId in listIds)
            {
                Client.SalesPackageDetails.UpdateTaxes(nSalesPackageId, false, false, false, false, nChargeTypeProcedure, nChargeTypeProduct, nChargeTypeORFee, nChargeTypeAnesthesia, nChargeTypeAssistant, nChargeTypeRecovery);
                Client.SalesPackageTotals.UpdateSalesPackageChargeTotals(nSalesPackageId);
                Client.SalesPackages.UpdateTotals(nSalesPackageId);
            }

            // This refresh also runs when no package matched.
            Client.DataSetCaching.Update("SalesPackages");
            Client.CacheClient?.ClearCache("SalesPackages");
        }
        List<int> GetByServiceFacilityId(int nServiceFacilityId)
        {
            // A package that names the facility in several of these columns still appears once,
            // since each row is one package.
            const string SQL = @"SELECT SalesPackageId FROM SalesPackages WHERE 
                            IncomeFacilityId = ?nServiceFacilityId OR 
                            productfacilityid = ?nServiceFacilityId OR 
                            procfacilityid = ?nServiceFacilityId OR 
                            recoveryfacilityid = ?nServiceFacilityId";
            var Params = new Dictionary<string, object>
            {
                { "?nServiceFacilityId", nServiceFacilityId }
            };
            return Client.GetList<int>(SQL, Params);
        }

        public double GetTotalCost(int nSalesPackageId)
        {
            const string SQL = @"SELECT totalcost FROM SalesPackages WHERE SalesPackageId = ?nSalesPackageId";
            var Params = new Dictionary<string, object>
            {
                { "?nSalesPackageId", nSalesPackageId }
            };
            // Reads the stored totalcost column of a single package.
            return Client.GetValue<double>(SQL, Params);
        }
        public bool GetDisabled(int nSalesPackageId)
        {
            const string SQL = @"SELECT disabled FROM SalesPackages WHERE SalesPackageId = ?nSalesPackageId";
            var Params = new Dictionary<string, object>
            {
                { "?nSalesPackageId", nSalesPackageId }
            };
            // Reads the stored disabled flag of a single package.
            return Client.GetValue<bool>(SQL, Params);
        }
        public bool ExistsById(int nSalesPackageId)
        {
            const string SQL = @"SELECT SalesPackageId FROM SalesPackages WHERE SalesPackageId = ?nSalesPackageId";
            var Params = new Dictionary<string, object>
            {
                { "?nSalesPackageId", nSalesPackageId }
            };
            // A package counts as existing only when the returned id is above zero.
            return Client.GetValue<int>(SQL, Params) > 0;
        }
    }
}
