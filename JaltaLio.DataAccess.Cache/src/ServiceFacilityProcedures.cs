/*
 * Builds read-only views of service-facility procedure rows from cached tables. Each method first
 * joins procedures to their categories on ProcedureCategoryId. It then joins that pair to
 * service-facility procedure rows, matching the procedure's ProcedureID to the row's
 * ProcedureSubID. Both methods filter the joined rows, sort them by category name and then
 * procedure name, and turn the three cost columns into formatted strings. One method returns every
 * match for a facility as a DataSet, and the other returns a single row for one service-facility
 * procedure id, or null.
 */
#region using...

using System.Linq;
using System.Data;
using System;

#endregion using...

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Contains all extensions related to the ServiceFacilityProcedures object
    /// </summary>
    public static class ServiceFacilityProcedures
    {
        #region Get...

        public static DataSet GetForListViewFacilities
        (
            this IServiceFacilityProcedures obj,
            int nServiceFacilityId
        )
        {
            // This is an inner join, so a procedure whose ProcedureCategoryId has no category row
            // drops out of every result. Convert.ToInt32 throws on a value it cannot convert, such
            // as DBNull.
            var q = from procedures in obj.Client.Procedures.GetCacheDataRows()
                    join procedureCategories in obj.Client.ProcedureCategories.GetCacheDataRows()
                    on Convert.ToInt32(procedures["ProcedureCategoryId"])
                    equals Convert.ToInt32(procedureCategories["ProcedureCategoryId"])
                    select new
                    {
                        procedures = procedures,
                        procedureCategories = procedureCategories
                    };

            // The joins, filter and ordering are deferred and only run when q1 is enumerated. The
            // join is built over every cached service-facility procedure row before the where
            // clause narrows it to one facility.
            var q1 = (from a in q
                      join serviceFacilityProcedures in obj.Client.ServiceFacilityProcedures.GetCacheDataRows()
                      on Convert.ToInt32(a.procedures["ProcedureID"])
                      equals Convert.ToInt32(serviceFacilityProcedures["ProcedureSubID"])
                      select new
                      {
                          a = a,
                          serviceFacilityProcedures = serviceFacilityProcedures
                      }
                      into r
                      where Convert.ToInt32(r.serviceFacilityProcedures["ServiceFacilityID"]) == nServiceFacilityId
                      orderby r.a.procedureCategories["Name"], r.a.procedures["Name"]
                      select new
                      {
                          ServiceFacilityProcedureID = Convert.ToInt32(r.serviceFacilityProcedures["ServiceFacilityProcedureID"]),
                          Category = Convert.ToString(r.a.procedureCategories["Name"]),
                          Procedure = Convert.ToString(r.a.procedures["Name"]),
                          ORCost = Convert.ToDouble(r.serviceFacilityProcedures["ORCost"]).ToString("#,##0.00;-#,##0.00"),
                          AnesthesiaCost = Convert.ToDouble(r.serviceFacilityProcedures["AnesthesiaCost"]).ToString("#,##0.00;-#,##0.00"),
                          AssistantCost = Convert.ToDouble(r.serviceFacilityProcedures["AssistantCost"]).ToString("#,##0.00;-#,##0.00")
                      });

            return q1.ToDataSet();
        }

        /// <summary>
        /// Retrieve a specific ServiceFacilityProcedure using:
        /// ServiceFacilityProcedureId
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="nServiceFacilityProcedureID"></param>
        /// <returns></returns>
        public static DataRow GetServiceFacilityProcedure
        (
            this IServiceFacilityProcedures obj,
            int nServiceFacilityProcedureID
        )
        {
            var q = from procedures in obj.Client.Procedures.GetCacheDataRows()
                    join procedureCategories in obj.Client.ProcedureCategories.GetCacheDataRows()
                    on Convert.ToInt32(procedures["ProcedureCategoryId"])
                    equals Convert.ToInt32(procedureCategories["ProcedureCategoryId"])
                    select new
                    {
                        procedures = procedures,
                        procedureCategories = procedureCategories
                    };

            var q1 = (from a in q
                      join serviceFacilityProcedures in obj.Client.ServiceFacilityProcedures.GetCacheDataRows()
                      on Convert.ToInt32(a.procedures["ProcedureID"])
                      equals Convert.ToInt32(serviceFacilityProcedures["ProcedureSubID"])
                      select new
                      {
                          a = a,
                          serviceFacilityProcedures = serviceFacilityProcedures
                      }
                      into r
                      where Convert.ToInt32(r.serviceFacilityProcedures["ServiceFacilityProcedureID"]) == nServiceFacilityProcedureID
                      orderby r.a.procedureCategories["Name"], r.a.procedures["Name"]
                      select new
                      {
                          ServiceFacilityProcedureID = Convert.ToInt32(r.serviceFacilityProcedures["ServiceFacilityProcedureID"]),
                          ProcedureCategoryId = Convert.ToInt32(r.a.procedureCategories["ProcedureCategoryId"]),
                          ProcedureId = Convert.ToInt32(r.a.procedures["ProcedureId"]),
                          ORCost = Convert.ToDouble(r.serviceFacilityProcedures["ORCost"]).ToString("#,##0.00;-#,##0.00"),
                          AnesthesiaCost = Convert.ToDouble(r.serviceFacilityProcedures["AnesthesiaCost"]).ToString("#,##0.00;-#,##0.00"),
                          AssistantCost = Convert.ToDouble(r.serviceFacilityProcedures["AssistantCost"]).ToString("#,##0.00;-#,##0.00")
                      });

            DataTable dt = q1.ToDataTable();
            // No match yields null rather than an empty row, so callers must check the result
            // before reading columns.
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows[0];
            else
                return null;
        }

        #endregion Get...
    };
};
