/*
 * Extension methods that look up procedure fees in the cached ProcedureFeesByLocation rows and
 * build DataSets for display. The fee and hours getters resolve one row through GetByProcedureId
 * or GetByLocation and return 0 when nothing matches. GetByLocation treats a provider or service
 * facility id of 0 or -1 as applying to any location and prefers the most specific row. The two
 * DataSet builders left-join each fee row to the cached Providers and ServiceFacilities rows
 * reached through Client, so a fee row without a matching provider or facility still appears, with
 * an empty name.
 */
using JaltaLio.DataAccess.Cache;
using JaltaLio.DataAccess.Web;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ProcedureFeesByLocation
    {
        /// <summary>
        /// Ignores provider and facility and returns the FeeToPatient of whichever row
        /// GetByProcedureId finds first, or 0 when the procedure has no row.
        /// </summary>
        public static double GetFeeToPatientByProcedureId(this IProcedureFeesByLocation obj, int nProcedureId)
        {
            var row = obj.GetByProcedureId(nProcedureId);
            if (row != null)
            {
                return Convert.ToDouble(row["FeeToPatient"]);
            }
            return 0;
        }

        public static DataRow GetByProcedureId(this IProcedureFeesByLocation obj, int nProcedureId)
        {
            // Takes the first cached row, in cache order, whose ProcedureId matches; with several
            // location rows for one procedure, that order decides which comes back. Returns null
            // when none match.
            return (from row in obj.GetCacheDataRows() where Convert.ToInt32(row["ProcedureId"]) == nProcedureId select row).FirstOrDefault();
        }

        /// <summary>
        /// GetByLocation only returns rows whose fee is above 0, so a result of 0 here means no row
        /// applied.
        /// </summary>
        public static double GetFeeToPatientByLocation(this IProcedureFeesByLocation obj, int nProcedureId, int nProviderId, int nServiceFaciliyId)
        {
            var row = obj.GetByLocation(nProcedureId, nProviderId, nServiceFaciliyId);
            if (row != null)
            {
                return Convert.ToDouble(row["FeeToPatient"]);
            }
            return 0;
        }

        /// <summary>
        /// Shares the row choice of GetFeeToPatientByLocation, so a location with hours but a fee
        /// of 0 yields 0 hours.
        /// </summary>
        public static double GetHoursByLocation(this IProcedureFeesByLocation obj, int nProcedureId, int nProviderId, int nServiceFaciliyId)
        {
            var row = obj.GetByLocation(nProcedureId, nProviderId, nServiceFaciliyId);
            if (row != null)
            {
                return Convert.ToDouble(row["Hours"]);
            }
            return 0;
        }

        /// <summary>
        /// Keeps rows for the procedure whose provider equals the given one or is 0 or -1, whose
        /// facility likewise matches or is 0 or -1, and whose fee is above 0. It then sorts by
        /// ProviderID and then ServiceFacilityID, both descending, and takes the first.
        /// </summary>
        public static DataRow GetByLocation(this IProcedureFeesByLocation obj, int nProcedureId, int nProviderId, int nServiceFaciliyId)
        {
            // With positive ids, an exact id sorts ahead of 0, which sorts ahead of -1. Example:
            // for provider 7 and facility 3, rows (7,-1), (0,3) and (-1,-1) all pass; (7,-1) wins
            // because provider is compared first, so a provider match outranks a facility match.
            // Returns null when no row passes.
            return (from a in
                        (from a in obj.GetCacheDataRows().Select(row => new { row, procedureId = Convert.ToInt32(row["ProcedureId"]) })
                         select new { a, providerID = Convert.ToInt32(a.row["ProviderID"]) }
                        ).Select(a => new { a, serviceFacilityID = Convert.ToInt32(a.a.row["ServiceFacilityID"]) }
                        ).Select(a => new { a, feeToPatient = Convert.ToDouble(a.a.a.row["FeeToPatient"]) }
                        ).Where(a => a.a.a.a.procedureId == nProcedureId
                                     && (a.a.a.providerID == nProviderId || a.a.a.providerID == -1 || a.a.a.providerID == 0)
                                     && (a.a.serviceFacilityID == nServiceFaciliyId || a.a.serviceFacilityID == -1 || a.a.serviceFacilityID == 0) && a.feeToPatient > 0
                        )
                   orderby a.a.a.a.row["ProviderID"] descending, a.a.a.a.row["ServiceFacilityID"] descending
                   select a.a.a.a.row
                   ).FirstOrDefault();
        }

        /// <summary>
        /// Yields one record per fee row of the procedure. Its id array holds provider id, facility
        /// id, tax and disabled, with a DBNull tax or disabled read as 0. Fee and hours get two
        /// decimals and group separators, so 1234.5 becomes "1,234.50" with the current culture's
        /// separators.
        /// </summary>
        public static DataSet GetForListView(this IProcedureFeesByLocation obj, int nProcedureID)
        {
            return (from procedureFeesByLocation in obj.Client.ProcedureFeesByLocation.GetCacheDataRows()
                    from rowProviders in obj.Client.Providers.GetCacheDataRows().Where(rowProviders => Convert.ToInt32(procedureFeesByLocation["providerid"]) == Convert.ToInt32(rowProviders["providerid"])).DefaultIfEmpty()
                    select new { procedureFeesByLocation, providers = rowProviders }
                   ).SelectMany(a => obj.Client.ServiceFacilities.GetCacheDataRows().Where(rowServiceFacilities => Convert.ToInt32(a.procedureFeesByLocation["servicefacilityid"]) == Convert.ToInt32(rowServiceFacilities["servicefacilityid"])).DefaultIfEmpty(), (a, serviceFacilities) => new { a, serviceFacilities }
                   ).Where(a => Convert.ToInt32(a.a.procedureFeesByLocation["procedureid"]) == nProcedureID
                   ).Select(a =>
                        new
                        {
                            id = new int[] { a.a.procedureFeesByLocation["providerid"] == null ? -1 : Convert.ToInt32(a.a.procedureFeesByLocation["providerid"]),
                                             a.a.procedureFeesByLocation["servicefacilityid"] == null ? -1 : Convert.ToInt32(a.a.procedureFeesByLocation["servicefacilityid"]),
                                             a.a.procedureFeesByLocation["tax"] == DBNull.Value ? 0 : Convert.ToInt32(a.a.procedureFeesByLocation["tax"]),
                                             a.a.procedureFeesByLocation["disabled"] == DBNull.Value ? 0 : Convert.ToInt32(a.a.procedureFeesByLocation["disabled"])},
                            provider = a.a.providers == null ? "" : Convert.ToString(a.a.providers["provider"]),
                            serviceFacilityId = a.serviceFacilities == null ? "" : Convert.ToString(a.serviceFacilities["name"]),
                            feeToPatient = Convert.ToDouble(a.a.procedureFeesByLocation["feetopatient"]).ToString("#,##0.00;-#,##0.00"),
                            timeToPerform = Convert.ToDouble(a.a.procedureFeesByLocation["Hours"]).ToString("#,##0.00;-#,##0.00")
                        }
                   ).ToDataSet();
        }

        /// <summary>
        /// Lists fee rows of all procedures ordered by ProcedureId, with names from the same left
        /// joins and the fee as an unformatted number. It carries no provider or facility ids and
        /// no hours.
        /// </summary>
        public static DataSet GetForPriceList(this IProcedureFeesByLocation obj)
        {
            return (from procedureFeesByLocation in obj.Client.ProcedureFeesByLocation.GetCacheDataRows()
                    from rowProviders in obj.Client.Providers.GetCacheDataRows().Where(rowProviders => Convert.ToInt32(procedureFeesByLocation["ProviderId"]) == Convert.ToInt32(rowProviders["ProviderId"])).DefaultIfEmpty()
                    select new { procedureFeesByLocation, providers = rowProviders }
                   ).SelectMany(a => obj.Client.ServiceFacilities.GetCacheDataRows().Where(rowServiceFacilities => Convert.ToInt32(a.procedureFeesByLocation["ServiceFacilityId"]) == Convert.ToInt32(rowServiceFacilities["ServiceFacilityId"])).DefaultIfEmpty(), (a, serviceFacilities) => new { a, serviceFacilities }
                   ).OrderBy(a => a.a.procedureFeesByLocation["ProcedureId"]
                   ).Select(a => new
                        {
                            ID = Convert.ToInt32(a.a.procedureFeesByLocation["ProcedureId"]),
                            Provider = a.a.providers == null ? "" : Convert.ToString(a.a.providers["Provider"]),
                            ServiceFacilityId = a.serviceFacilities == null ? "" : Convert.ToString(a.serviceFacilities["Name"]),
                            FeeToPatient = Convert.ToDouble(a.a.procedureFeesByLocation["FeeToPatient"])
                        }
                   ).ToDataSet();
        }
    }
}
