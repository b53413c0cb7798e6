/*
 * Answers sales package lookups from cached package rows, mostly as anonymous-typed projections
 * handed to ToDataSet for list views, combo boxes and price lists. Several queries join these rows
 * with cached service facility, package type or membership plan rows reached through obj.Client.
 * In those joins, type code 6 marks a membership package. GetById is the keyed lookup that
 * GetNameById, GetTotalCost and UpdateIfNeeded build on. UpdateIfNeeded compares the cached row
 * with new values and calls the client's Update only when something differs.
 */
using System;
using System.Linq;
using System.Data;
namespace JaltaLio.DataAccess.Cache
{
    public static class SalesPackages
    {
        /// <summary>
        /// Builds the package grid sorted by name, with disabled packages only when bShowDisabled
        /// is set and membership packages only when bIsMembershipEnabled is set.
        /// </summary>
        public static DataSet GetForListView(this ISalesPackages obj, bool bShowDisabled, bool bIsMembershipEnabled)
        {
            // The left join on IncomeFacilityId keeps packages whose facility is absent from the
            // cache; their facility row is null and IncomeFacilityName becomes empty. The
            // membership test selects true for any linked type row with code 6, and FirstOrDefault
            // yields false when there is none.
            return (from rowSalesPackages in DataAccessCacheObject.GetCacheDataRows(obj)
                    join rowServiceFacilities in DataAccessCacheObject.GetCacheDataRows(obj.Client.ServiceFacilities) on Convert.ToInt32(rowSalesPackages["IncomeFacilityId"]) equals Convert.ToInt32(rowServiceFacilities["ServiceFacilityId"]) into rowServiceFacilitiesJoin
                    from rowServiceFacilities in rowServiceFacilitiesJoin.DefaultIfEmpty()
                    where (bShowDisabled || !Convert.ToBoolean(rowSalesPackages["Disabled"])) && (bIsMembershipEnabled || !(from rowSalesPackagesTypes in DataAccessCacheObject.GetCacheDataRows(obj.Client.SalesPackagesTypes).Where((rowSalesPackagesTypes) => { return Convert.ToInt32(rowSalesPackagesTypes["salespackagesid"]) == Convert.ToInt32(rowSalesPackages["SalesPackageId"]) && Convert.ToInt32(rowSalesPackagesTypes["Type"]) == 6; })
                                      select true).FirstOrDefault())
                    orderby rowSalesPackages["SalesPackageName"]
                    select new
                    {
                        // Type lists each distinct label once, in the order labels first appear;
                        // for type rows 0, 1, 0 it gives "Immediate Sale, Prepaid Packages". Codes
                        // other than 0, 1, 2 and 6 map to an empty label that still takes a slot
                        // in the join. TotalCost and Disabled are display strings, the cost with
                        // two decimals in the current culture.
                        SalesPackageId = Convert.ToInt32(rowSalesPackages["SalesPackageId"]),
                        SalesPackageName = Convert.ToString(rowSalesPackages["SalesPackageName"]),
                        Type = String.Join(", ", (from rowSalesPackagesTypes in DataAccessCacheObject.GetCacheDataRows(obj.Client.SalesPackagesTypes).Where((rowSalesPackagesTypes) => { return Convert.ToInt32(rowSalesPackagesTypes["salespackagesid"]) == Convert.ToInt32(rowSalesPackages["SalesPackageId"]); })
                                                  group rowSalesPackagesTypes by new { Id = Convert.ToInt32(rowSalesPackagesTypes["salespackagesid"]), Type = Convert.ToInt32(rowSalesPackagesTypes["Type"]) == 0 ? "Immediate Sale" : (Convert.ToInt32(rowSalesPackagesTypes["Type"]) == 1 ? "Prepaid Packages" : (Convert.ToInt32(rowSalesPackagesTypes["Type"]) == 2 ? "Surgery" : (Convert.ToInt32(rowSalesPackagesTypes["Type"]) == 6 ? "Membership" : ""))) }).Select(rowSalesPackagesTypesGroup => rowSalesPackagesTypesGroup.Key.Type)),
                        TotalCost = String.Format("{0:0.00}", Convert.ToDouble(rowSalesPackages["TotalCost"])),
                        IncomeFacilityName = rowServiceFacilities == null ? "" : Convert.ToString(rowServiceFacilities["Name"]),
                        Disabled = Convert.ToBoolean(rowSalesPackages["Disabled"]) ? "yes" : "no"
                    }).ToDataSet();
        }

        /// <summary>
        /// Enabled packages as id and name pairs, sorted by name.
        /// </summary>
        public static DataSet GetEnabledForListView(this ISalesPackages obj)
        {
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj).Where((row) => { return !Convert.ToBoolean(row["Disabled"]); })
                    orderby row["SalesPackageName"]
                    select new
                    {
                        SalesPackageId = Convert.ToInt32(row["SalesPackageId"]),
                        SalesPackageName = Convert.ToString(row["SalesPackageName"])
                    }).ToDataSet();
        }

        /// <summary>
        /// Unlike the list views, TotalCost stays numeric and no sort is applied, so rows follow
        /// the cached order.
        /// </summary>
        public static DataSet GetForPriceList(this ISalesPackages obj)
        {
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj).Where((row) => { return !Convert.ToBoolean(row["Disabled"]); })
                    select new
                    {
                        SalesPackageId = Convert.ToInt32(row["SalesPackageId"]),
                        SalesPackageName = Convert.ToString(row["SalesPackageName"]),
                        TotalCost = Convert.ToDouble(row["TotalCost"])
                    }).ToDataSet();
        }

        public static DataSet GetMembershipEnabledForListView(this ISalesPackages obj)
        {
            // Inner join with the type rows: a package appears once per linked type row with code
            // 6, and packages without one are dropped.
            return (from rowSalesPackages in DataAccessCacheObject.GetCacheDataRows(obj)
                    join rowSalesPackagesTypes in DataAccessCacheObject.GetCacheDataRows(obj.Client.SalesPackagesTypes) on Convert.ToInt32(rowSalesPackages["SalesPackageId"]) equals Convert.ToInt32(rowSalesPackagesTypes["SalesPackagesId"])
                    where !Convert.ToBoolean(rowSalesPackages["Disabled"]) && Convert.ToInt32(rowSalesPackagesTypes["Type"]) == 6
                    orderby rowSalesPackages["SalesPackageName"]
                    select new
                    {
                        SalesPackageId = Convert.ToInt32(rowSalesPackages["SalesPackageId"]),
                        SalesPackageName = Convert.ToString(rowSalesPackages["SalesPackageName"])
                    }).ToDataSet();
        }

        /// <summary>
        /// A disabled package still passes when its id equals nSalesPackageId, and an
        /// nSalesPackageType of -1 turns the type filter off.
        /// </summary>
        public static DataSet GetForComboBox(this ISalesPackages obj, int nSalesPackageId, int nSalesPackageType)
        {
            // Today's date comes from the client's clock, and the row dates are compared with it
            // by their date part.
            DateTime dtToday = obj.Client.JaltaLioClock.GetDate();
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj).Where((row) =>
            {
                // A null StartDate or EndDate becomes a year 1900 placeholder, and any date in
                // year 1900 or earlier counts as unset. A package is offered from its start date
                // up to the day before its end date, so an EndDate equal to today already excludes
                // it. The type filter rebuilds its id list for every row it tests.
                return ((!Convert.ToBoolean(row["Disabled"]) || Convert.ToInt32(row["Salespackageid"]) == nSalesPackageId) &&
                      ((row["StartDate"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(row["StartDate"])).Year <= 1900 ||
                      (row["StartDate"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(row["StartDate"])).Date <= dtToday) &&
                      ((row["EndDate"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(row["EndDate"])).Year <= 1900 ||
                      (row["EndDate"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(row["EndDate"])).Date > dtToday) &&
                      (nSalesPackageType == -1 || SalesPackagesTypes.GetSalesPackagesIdsBySalesPackageType(obj.Client.SalesPackagesTypes, nSalesPackageType).Contains(Convert.ToInt32(row["SalesPackageId"]))));
            })
                    orderby row["SalesPackageName"]
                    select new
                    {
                        SalesPackageId = Convert.ToInt32(row["SalesPackageId"]),
                        SalesPackageName = Convert.ToString(row["SalesPackageName"])
                    }).ToDataSet();
        }

        /// <summary>
        /// Returns enabled packages linked to the membership plan whose validity range contains the
        /// given date. Unlike GetForComboBox, both ends are inclusive here.
        /// </summary>
        public static DataSet GetForMembershipPlan(this ISalesPackages obj, int nMembershipPlanId, DateTime dtPatientMembershipPlanNextDateToAddSalesPackages)
        {
            // A null StartDate or EndDate leaves that end open through DateTime.MinValue or the
            // last day of year 9999. Only the parameter is cut to its date; the row dates keep
            // their time of day.
            return (from rowSalesPackages in DataAccessCacheObject.GetCacheDataRows(obj)
                    join rowMembershipPlanSalesPackage in DataAccessCacheObject.GetCacheDataRows(obj.Client.MembershipPlanSalesPackage) on Convert.ToInt32(rowSalesPackages["SalesPackageId"]) equals Convert.ToInt32(rowMembershipPlanSalesPackage["SalesPackageId"])
                    where (Convert.ToInt32(rowMembershipPlanSalesPackage["MembershipPlanId"]) == nMembershipPlanId &&
                          !Convert.ToBoolean(rowSalesPackages["Disabled"]) &&
                          dtPatientMembershipPlanNextDateToAddSalesPackages.Date >= (rowSalesPackages["StartDate"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(rowSalesPackages["StartDate"])) &&
                          dtPatientMembershipPlanNextDateToAddSalesPackages.Date <= (rowSalesPackages["EndDate"] == DBNull.Value ? new DateTime(9999, 12, 31) : Convert.ToDateTime(rowSalesPackages["EndDate"])))
                    select new
                    {
                        SalesPackageId = Convert.ToInt32(rowSalesPackages["SalesPackageId"]),
                        SalesPackageName = Convert.ToString(rowSalesPackages["SalesPackageName"])
                    }).ToDataSet();
        }

        /// <summary>
        /// DataRowCollection.Find searches by the cached table's primary key. The method returns
        /// null when the table is missing or empty, or when no row has that key.
        /// </summary>
        public static DataRow GetById(this ISalesPackages obj, int id)
        {
            DataTable dtCached = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dtCached != null && dtCached.Rows.Count > 0)
                return dtCached.Rows.Find(id);
            return null;
        }

        /// <summary>
        /// Returns an empty string when the package is not found.
        /// </summary>
        public static string GetNameById(this ISalesPackages obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
                return Convert.ToString(row["salespackagename"]);
            return "";
        }
        
        public static string[] GetNames(this ISalesPackages obj)
        {
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj).Where((row) => { return !Convert.ToBoolean(row["Disabled"]); })
                    orderby row["salespackagename"]
                    select Convert.ToString(row["salespackagename"])).ToList().ToArray();
        }

        public static double GetTotalRevenueBySalesPackageName(this ISalesPackages obj, DateTime dtStart, DateTime dtEnd, string strSalesPackage)
        {
            // Matches the name exactly, case included, and takes the first id in cached order if
            // names repeat. With no match, FirstOrDefault gives 0 and the nId > 0 check returns 0
            // without querying bills.
            int nId = (from row in DataAccessCacheObject.GetCacheDataRows(obj).Where((row) => { return Convert.ToString(row["salespackagename"]) == strSalesPackage;})
                       select Convert.ToInt32(row["salespackageid"])).FirstOrDefault();
            if (nId > 0)
                return obj.Client.PatientBills.GetTotalRevenueBySalesPackageId(dtStart, dtEnd, nId);
            return 0;
        }

        /// <summary>
        /// Nothing is written when the package is not in the cache, so this method never inserts.
        /// </summary>
        public static void UpdateIfNeeded(this ISalesPackages obj, int nSalesPackageId, string strPackageName, string strComments, int nProviderProcedureId, int nProductLocationId, int nORLocationId, int nAnesthesiologistId, int nRecoveryLocationId, int nAssistantId, int nRecoveryFacilityNights, int nIncomeFacilityId, DateTime? dtStartDate, DateTime? dtEndDate, bool bAllowTrades, bool bDisabled)
        {
            DataRow row = obj.GetById(nSalesPackageId);
            Boolean bChanged = false;
            if (row != null)
            {
                // Pairings to keep in mind: nProviderProcedureId goes with providerid,
                // nORLocationId with procfacilityid, nProductLocationId with productfacilityid,
                // and nAssistantId with nurseid. A DBNull comments value converts to an empty
                // string, so it equals an empty strComments. Null dates become null DateTime?
                // values, so two nulls are equal, while a null against a date counts as a change.
                if (Convert.ToString(row["salespackagename"]) != strPackageName ||
                    Convert.ToString(row["comments"]) != strComments ||
                    Convert.ToInt32(row["providerid"]) != nProviderProcedureId ||
                    Convert.ToInt32(row["procfacilityid"]) != nORLocationId ||
                    Convert.ToInt32(row["productfacilityid"]) != nProductLocationId ||
                    Convert.ToInt32(row["anesthesiologistid"]) != nAnesthesiologistId ||
                    Convert.ToInt32(row["recoveryfacilityid"]) != nRecoveryLocationId ||
                    Convert.ToInt32(row["nurseid"]) != nAssistantId ||
                    Convert.ToInt32(row["recoveryfacilitynights"]) != nRecoveryFacilityNights ||
                    Convert.ToInt32(row["IncomeFacilityId"]) != nIncomeFacilityId ||
                    Convert.ToBoolean(row["Disabled"]) != bDisabled ||
                    (row["StartDate"] == DBNull.Value ? new DateTime?() : Convert.ToDateTime(row["StartDate"])) != dtStartDate ||
                    (row["EndDate"] == DBNull.Value ? new DateTime?() : Convert.ToDateTime(row["EndDate"])) != dtEndDate ||
                    Convert.ToBoolean(row["AllowTrades"]) != bAllowTrades)
                    bChanged = true;
            }
            // Passes the new values, not the cached ones, to the client's Update.
            if (bChanged == true)
                obj.Client.SalesPackages.Update(nSalesPackageId, strPackageName, strComments, nProviderProcedureId, nProductLocationId, nORLocationId, nAnesthesiologistId, nRecoveryLocationId, nAssistantId, nRecoveryFacilityNights, nIncomeFacilityId, dtStartDate, dtEndDate, bAllowTrades, bDisabled);
        }

        /// <summary>
        /// Returns 0 when the package is not found, which callers cannot tell apart from a zero
        /// cost.
        /// </summary>
        public static double GetTotalCost(this ISalesPackages obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
                return Convert.ToDouble(row["totalcost"]);
            return 0;
        }
    }
}
