/*
 * Extension methods over IImmunizations that read cached immunization rows for a combo box and for
 * lookups by name or id. One method also joins them with cached vaccine rows to fill a set of ref
 * parameters. Lookups return 0, an empty string or null when nothing matches.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Immunizations
    {
        /// <summary>
        /// Returns enabled rows only, in cache order.
        /// </summary>
        public static DataSet GetForComboBox(this IImmunizations obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"]))
                .Select(row => new 
                {
                    ImmunizationID = Convert.ToInt32(row["immunizationid"]),
                    Immunization = Convert.ToString(row["immunization"])
                }).ToDataSet();
        }

        /// <summary>
        /// Uses an exact, case-sensitive match on the name over all rows, disabled ones included.
        /// Returns 0 when no row matches.
        /// </summary>
        public static int GetIdByName(this IImmunizations obj, string strImmunization)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToString(row["Immunization"]) == strImmunization)
                .Select(row => Convert.ToInt32(row["immunizationid"])).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the cached table is missing or empty, or when Find matches no primary
        /// key.
        /// </summary>
        public static DataRow GetById(this IImmunizations obj, int nId)
        {
            DataTable dtResult = DataAccessCacheObject.GetCacheDataTable(obj);

            if (dtResult != null && dtResult.Rows.Count > 0)
                return dtResult.Rows.Find(nId);

            return null;
        }

        /// <summary>
        /// Returns an empty string when the id is not cached.
        /// </summary>
        public static string GetImmunizationById(this IImmunizations obj, int nId)
        {
            DataRow dr = GetById(obj, nId);

            if(dr != null)
                return Convert.ToString(dr["immunization"]);

            return string.Empty;
        }

        /// <summary>
        /// This is a left outer join: GroupJoin with DefaultIfEmpty keeps an immunization whose
        /// VaccineId has no vaccine row. In that case CVXCode, Description and Name come back
        /// empty, while VaccineId still comes from the immunization row. The whole join is built
        /// before the id filter is applied.
        /// </summary>
        public static void GetByIdWithRefParams(this IImmunizations obj,
                                    int nImmunizationId,
                                    ref int nVaccineId,
                                    ref string sCVXCode,
                                    ref string sDescription,
                                    ref bool bActive,
                                    ref string sName)
        {

            var result = DataAccessCacheObject.GetCacheDataRows(obj)
                .GroupJoin(DataAccessCacheObject.GetCacheDataRows(obj.Client.Vaccines),
                    immunizations => Convert.ToInt32(immunizations["VaccineId"]),
                    vaccines => Convert.ToInt32(vaccines["VaccineId"]),
                    (immunizations, vaccinesJoin) => new { immunizations, vaccinesJoin })
                .SelectMany(
                    a => a.vaccinesJoin.DefaultIfEmpty(),
                    (a, vaccines) => new { a, vaccines })
                .Where(a => Convert.ToInt32(a.a.immunizations["Immunizationid"]) == nImmunizationId)
               .Select(a => new
               {
                    VaccineId = Convert.ToInt32(a.a.immunizations["vaccineid"]),
                    CVXCode = (a.vaccines == null) ? "" : System.Convert.ToString(a.vaccines["CVXCode"]),
                    Description = (a.vaccines == null) ? "" : Convert.ToString(a.vaccines["Description"]),
                    Active = Convert.ToBoolean(a.a.immunizations["active"]),
                    Name = (a.vaccines == null) ? "" : Convert.ToString(a.vaccines["VaccineName"])
                })
                .FirstOrDefault();

            // When no immunization has the id, every ref parameter keeps the value the caller
            // passed in.
            if (result != null)
            {
                nVaccineId = result.VaccineId;
                sCVXCode = result.CVXCode;
                sDescription = result.Description;
                bActive = result.Active;
                sName = result.Name;
            }
        }
    }
}
