/*
 * Reads a user's commission records from cached data tables and shapes them for display. GetById
 * looks a row up by primary key. GetByUserId first collects the ids of the user's non-deleted
 * commissions, then fetches the linked invoice type, facility, procedure and product rows for
 * those ids. It then re-filters the commissions, left-joins each one to its commission type label
 * in the client's system list, and turns each link set into a comma-separated name string. Both
 * methods return null rather than an empty result when nothing is found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserCommissions
    {
        /// <summary>
        /// Rows.Find searches on the cached table's primary key, so that key must be set. The
        /// method returns null when the table is missing or empty, or when no row has the id.
        /// </summary>
        public static DataRow GetById(this IUserCommissions obj, int id)
        {
            DataTable dtblCache = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dtblCache != null && dtblCache.Rows.Count > 0)
            {
                return dtblCache.Rows.Find(id);
            }

            return null;
        }

        /// <summary>
        /// Deleted rows are always excluded, and disabled rows are kept only when bShowDisabled is
        /// true.
        /// </summary>
        public static DataSet GetByUserId(this IUserCommissions obj, int nUserId, bool bShowDisabled)
        {
            // This first pass only gathers distinct commission ids, so the child-table lookups
            // below fetch just this user's links. The same filter is applied again when the output
            // rows are built.
            List<int> userCommissionIds = DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(
                    row =>
                        (bShowDisabled
                        ||
                        !Convert.ToBoolean(row["disabled"]))
                        && Convert.ToInt32(row["UserId"]) == nUserId
                        && !Convert.ToBoolean(row["Deleted"])
                    ).Select(row => Convert.ToInt32(row["UserCommissionId"])).Distinct().ToList();

            // Make sure we found some results
            if (userCommissionIds != null && userCommissionIds.Count > 0)
            {
                // Grab data from other tables
                var userCommissionInvoiceTypes = UserCommissionInvoiceTypes.GetInvoiceTypeIdsByUserCommissionIds(obj.Client.UserCommissionInvoiceTypes, userCommissionIds).AsEnumerable();
                // These row sets are scanned again for each commission inside the projection.
                // Invoice types and facilities are cross-joined with their lookup tables and kept
                // only where both the commission id and the type or facility id match. A linked id
                // with no lookup row is therefore dropped, and a commission with no links gets an
                // empty string instead of a placeholder.
                var userCommissionFacilities = UserCommissionFacilities.GetFacilityIdsByUserCommissionIds(obj.Client.UserCommissionFacilities, userCommissionIds).AsEnumerable();
                // Procedures and products are left-joined from the link rows instead. A commission
                // with no link rows, or a link id that is missing from the lookup table, shows "No
                // Procedures" or "No Products", and each list stops at 100 names. For example,
                // links to ids 5 and 7 where only 5 exists give "<name of 5>, No Procedures".
                var userCommissionProcedures = UserCommissionProcedures.GetProcedureIdsByUserCommissionIds(obj.Client.UserCommissionProcedures, userCommissionIds).AsEnumerable();
                var userCommissionProducts = UserCommissionProducts.GetProductIdsByUserCommissionIds(obj.Client.UserCommissionProducts, userCommissionIds).AsEnumerable();

                // The GroupJoin key is an anonymous type, which compares member by member. A
                // system list row therefore matches only when its Systemlistid equals
                // CommissionTypeId and its Systemlistgroupid is 9. DefaultIfEmpty keeps unmatched
                // commissions with an empty type name, and a commission that matches several
                // system list rows appears once per match. Percent shows the stored value only
                // when Calc is 1 and shows "Sliding" otherwise. DateEnd stays blank unless
                // HasDateEnd is set.
                var outputList = DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(
                        row =>
                            (bShowDisabled || !Convert.ToBoolean(row["disabled"]))
                            && Convert.ToInt32(row["UserId"]) == nUserId
                            && !Convert.ToBoolean(row["Deleted"])
                        ).GroupJoin(
                            DataAccessCacheObject.GetCacheDataRows(obj.Client.SystemList),
                            row => { return new { CommissionTypeId = Convert.ToInt32(row["CommissionTypeId"]), groupId = 9 }; }, // groupid=9 for commissionTypeIds from the system list
                            rowSystemList => { return new { CommissionTypeId = Convert.ToInt32(rowSystemList["Systemlistid"]), groupId = Convert.ToInt32(rowSystemList["Systemlistgroupid"]) }; },
                            (row, systemListJoin) => { return new { row, systemListJoin }; })
                            .SelectMany(a => a.systemListJoin.DefaultIfEmpty(), (a, rowSystemList) => new
                            {
                                UserCommissionId = Convert.ToInt32(a.row["UserCommissionId"]),
                                CommissionTypeName = rowSystemList == null ? "" : Convert.ToString(rowSystemList["Systemlistlabel"]),
                                InvoiceTypes = Convert.ToBoolean(a.row["AllInvoiceTypes"]) ? "All Types" : String.Join(", ", DataAccessCacheObject.GetCacheDataRows(obj.Client.InvoiceTypes)
                                    .SelectMany(rowInvoiceTypes => userCommissionInvoiceTypes, (rowInvoiceTypes, rowUserCommissionInvoiceTypes) => new { rowInvoiceTypes, rowUserCommissionInvoiceTypes })
                                    .Where(pair => Convert.ToInt32(pair.rowUserCommissionInvoiceTypes["UserCommissionId"]) == Convert.ToInt32(a.row["UserCommissionId"])
                                    && Convert.ToInt32(pair.rowUserCommissionInvoiceTypes["InvoiceTypeId"]) == Convert.ToInt32(pair.rowInvoiceTypes["InvoiceTypeId"])).Select(o => o.rowInvoiceTypes == null ? "No Types" : Convert.ToString(o.rowInvoiceTypes["Name"]))),
                                Facilities = Convert.ToBoolean(a.row["AllFacilities"]) ? "All Facilities" : String.Join(", ", DataAccessCacheObject.GetCacheDataRows(obj.Client.ServiceFacilities) 
                                    .SelectMany(rowServiceFacilities => userCommissionFacilities, (rowServiceFacilities, rowUserCommissionFacilities) => new { rowServiceFacilities, rowUserCommissionFacilities })
                                    .Where(pair => Convert.ToInt32(pair.rowUserCommissionFacilities["UserCommissionId"]) == Convert.ToInt32(a.row["UserCommissionId"])
                                    && Convert.ToInt32(pair.rowUserCommissionFacilities["FacilityId"]) == Convert.ToInt32(pair.rowServiceFacilities["ServiceFacilityId"])).Select(p => p.rowServiceFacilities == null ? "No Facilities" : Convert.ToString(p.rowServiceFacilities["Name"]))),
                                Procedures = Convert.ToBoolean(a.row["AllProcedures"]) ? "All Procedures" : string.Join(", ", userCommissionProcedures.Where(r => Convert.ToInt32(r["UserCommissionId"]) == Convert.ToInt32(a.row["UserCommissionId"])).DefaultIfEmpty()
                                    .SelectMany(rowUserCommissionProcedures => DataAccessCacheObject.GetCacheDataRows(obj.Client.Procedures).Where(r => rowUserCommissionProcedures != null && Convert.ToInt32(r["ProcedureId"]) == Convert.ToInt32(rowUserCommissionProcedures["ProcedureId"])
                                    ).DefaultIfEmpty(), (rowUserCommissionProcedures, rowProcedures) => rowProcedures == null ? "No Procedures" : Convert.ToString(rowProcedures["Name"])).Take(100)),  // Limit procedures to 100
                                Products = Convert.ToBoolean(a.row["AllProducts"]) ? "All Products" : string.Join(", ", userCommissionProducts.Where(r => Convert.ToInt32(r["UserCommissionId"]) == Convert.ToInt32(a.row["UserCommissionId"])).DefaultIfEmpty()
                                    .SelectMany(rowUserCommissionProducts => DataAccessCacheObject.GetCacheDataRows(obj.Client.Products).Where(r => rowUserCommissionProducts != null && Convert.ToInt32(r["ProductId"]) == Convert.ToInt32(rowUserCommissionProducts["ProductId"])
                                    ).DefaultIfEmpty(), (rowUserCommissionProducts, rowProducts) => rowProducts == null ? "No Products" : Convert.ToString(rowProducts["ProductName"])).Take(100)),  // Limit products to 100
                                Percent = Convert.ToInt32(a.row["Calc"]) == 1 ? Convert.ToString(a.row["Percent"]) : "Sliding",
                                DateStart = Convert.ToDateTime(a.row["DateStart"]),
                                DateEnd = Convert.ToBoolean(a.row["HasDateEnd"]) ? Convert.ToDateTime(a.row["DateEnd"]).ToShortDateString() : "",
                                Disabled = Convert.ToBoolean(a.row["Disabled"]) ? "Yes" : "No" // We have to do yes and no, as the ClickableTable doesn't display false's
                            });

                // The query above is deferred, so the joins and the per-commission lookups run
                // only when it is enumerated during this conversion.
                return outputList.ToDataSet();
            }

            // Callers must check for null here, because no empty DataSet is returned.
            return null;
        }
    }
}
