/*
 * Extension methods that read cached procedure rows behind IProcedures and shape them into
 * DataSets, single values or id lists. Most single-value getters go through GetById, a primary-key
 * lookup, and each picks its own fallback (0, -1, false or "") when no row is found. The
 * bShowDisabled list view and the price list left-join procedures to the cached procedure
 * categories. UpdateAssociatedWithCoverWellIfNeeded calls UpdateAssociatedWithCoverWell, and only
 * for ids whose cached flag differs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Procedures
    {
        /// <summary>
        /// Returns 0 both when the id is not cached and when bShowDisabled is false and the row is
        /// disabled, so callers cannot tell these from a stored category id of 0. With the default
        /// true, disabled procedures still report their category.
        /// </summary>
        public static int GetCategoryIdById(this IProcedures obj, int id, bool bShowDisabled = true)
        {
            DataRow row = obj.GetById(id);

            if (row == null)
                return 0;

            if (!bShowDisabled && Convert.ToBoolean(row["Disabled"]))
                return 0;

            return Convert.ToInt32(row["procedurecategoryid"]);
        }

        /// <summary>
        /// DataRowCollection.Find searches by the table's primary key and throws if none is
        /// defined. A null or empty table returns null without calling Find, as does an id with no
        /// row.
        /// </summary>
        public static DataRow GetById(this IProcedures obj, int id)
        {
            var dt = obj.GetCacheDataTable();

            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);

            return null;
        }

        /// <summary>
        /// Matches Name by exact, case-sensitive string equality and returns the first match in
        /// cache order, or null. A DBNull name converts to an empty string, so a null argument
        /// never matches.
        /// </summary>
        public static DataRow GetByName(this IProcedures obj, string name)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Name"]) == name).FirstOrDefault();
        }

        /// <summary>
        /// Returns 0 when no row has this ExternalId2, unlike GetIdByName and GetIdById, which
        /// return -1 for a miss.
        /// </summary>
        public static int GetIdByExternalId2(this IProcedures obj, string strExternalId)
        {
            DataRow row = obj.GetByExternalId2(strExternalId);

            if (row == null)
                return 0;

            return Convert.ToInt32(row["procedureid"]);
        }

        public static DataRow GetByExternalId2(this IProcedures obj, string strExternalId)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["ExternalId2"]) == strExternalId).FirstOrDefault();
        }

        /// <summary>
        /// Left-joins each procedure to its category, so a procedure without a matching category
        /// still appears with an empty category Name. Several category rows sharing one id would
        /// repeat the procedure once per match.
        /// </summary>
        public static DataSet GetForListView(this IProcedures obj, bool bShowDisabled, bool bSortByProcedures = false)
        {
            var procedureRows = obj.GetCacheDataRows();
            var procedureCategoryRows = obj.Client.ProcedureCategories.GetCacheDataRows();

            // ProcedureCode pads the id to six digits behind a Q. For example, id 42 gives
            // Q000042, and a seven-digit id such as 1234567 gives Q1234567 without truncation.
            var result = procedureRows.
                         GroupJoin(procedureCategoryRows, procedures => Convert.ToInt32(procedures["ProcedureCategoryId"]), procedureCategories => Convert.ToInt32(procedureCategories["ProcedureCategoryId"]), (procedures, procedureCategoriesJoin) => new { procedures, procedureCategoriesJoin }).
                         SelectMany(a => a.procedureCategoriesJoin.DefaultIfEmpty(), (a, procedureCategories) => new { a, procedureCategories }).
                         Where(a => bShowDisabled || Convert.ToBoolean(a.a.procedures["Disabled"]) == false).
                         Select(a => new { ProcedureId = Convert.ToInt32(a.a.procedures["ProcedureId"]), Name = a.procedureCategories == null ? "" : Convert.ToString(a.procedureCategories["Name"]), ProcedureName = Convert.ToString(a.a.procedures["Name"]), ProcedureCode = String.Format("Q{0}", Convert.ToInt32(a.a.procedures["ProcedureId"]).ToString("000000")), Disabled = Convert.ToBoolean(a.a.procedures["Disabled"])});

            // Sorts by procedure name then category name, or by default by category name then
            // procedure name. Under the default, procedures without a category sort first under
            // the empty name.
            if (bSortByProcedures)
                result = result.OrderBy(o => o.ProcedureName).ThenBy(o => o.Name);
            else
                result = result.OrderBy(o => o.Name).ThenBy(o => o.ProcedureName);

            return result.ToDataSet();
        }

        /// <summary>
        /// Drops disabled procedures and orders by ProcedureId before the join, and GroupJoin keeps
        /// that outer order. A procedure with no matching category keeps its own
        /// ProcedureCategoryId but gets an empty ProcedureCategoryName.
        /// </summary>
        public static DataSet GetForPriceList(this IProcedures obj)
        {
            var procedureRows = obj.GetCacheDataRows().Where((procedures) => Convert.ToBoolean(procedures["Disabled"]) == false).OrderBy(procedures => procedures["ProcedureId"]);
            var procedureCategoryRows = obj.Client.ProcedureCategories.GetCacheDataRows();

            var result = procedureRows.
                         GroupJoin(procedureCategoryRows, procedures => Convert.ToInt32(procedures["ProcedureCategoryId"]), procedureCategories => Convert.ToInt32(procedureCategories["ProcedureCategoryId"]), (procedures, procedureCategoriesJoin) => new { procedures, procedureCategoriesJoin }).
                         SelectMany(a => a.procedureCategoriesJoin.DefaultIfEmpty(), (a, procedureCategories) => new { ProcedureId = Convert.ToInt32(a.procedures["ProcedureId"]), Name = Convert.ToString(a.procedures["Name"]), ProcedureCategoryId = Convert.ToInt32(a.procedures["ProcedureCategoryId"]), ProcedureCategoryName = procedureCategories == null ? "" : Convert.ToString(procedureCategories["Name"]), FeeToPatient = Convert.ToDouble(a.procedures["FeeToPatient"]) });

            return result.ToDataSet();
        }

        /// <summary>
        /// strProcedureCategoryId is a comma-separated id list; for example, "3,7" gives active
        /// procedures in category 3 or 7. An empty string keeps every active procedure with
        /// ProcedureID above 0. The argument must not be null, and a part int.Parse rejects, such
        /// as the empty one in "3,,7", throws FormatException.
        /// </summary>
        public static DataSet GetForListView(this IProcedures obj, string strProcedureCategoryId)
        {
            List<int> listProcedureCategoryIds = null;

            if (strProcedureCategoryId.Length > 0)
                listProcedureCategoryIds = strProcedureCategoryId.Split(',').Select(int.Parse).ToList();

            return obj.GetCacheDataRows().
                   Where(row => Convert.ToBoolean(row["Disabled"]) == false && (strProcedureCategoryId.Length > 0 ? listProcedureCategoryIds.Contains(Convert.ToInt32(row["ProcedureCategoryId"])) : Convert.ToInt32(row["ProcedureID"]) > 0)). // Disabled = false - solo ver los procedimientos activos
                   OrderBy(row => row["Name"]).
                   Select(row => new { ProcedureId = Convert.ToInt32(row["ProcedureId"]), Name = Convert.ToString(row["Name"]) }).
                   ToDataSet();
        }

        public static DataSet GetForComboBox(this IProcedures obj)
        {
            return obj.GetCacheDataRows().
                   Where(row => Convert.ToBoolean(row["Disabled"]) == false). // Disabled = false - solo ver los procedimientos activos
                   OrderBy(row => row["Name"]).
                   Select(row => new { procedureid = Convert.ToInt32(row["procedureid"]), name = Convert.ToString(row["name"]) }).
                   ToDataSet();
        }

        /// <summary>
        /// Any nProcedureCategoryId below 1, such as 0 or -1, turns off the category filter and
        /// lists every active procedure.
        /// </summary>
        public static DataSet GetForComboBox(this IProcedures obj, int nProcedureCategoryId)
        {
            return obj.GetCacheDataRows().
                   Where(row => Convert.ToBoolean(row["Disabled"]) == false && (nProcedureCategoryId < 1 || Convert.ToInt32(row["ProcedureCategoryId"]) == nProcedureCategoryId)). // Disabled = false - solo ver los procedimientos activos
                   OrderBy(row => row["Name"]).
                   Select(row => new { procedureid = Convert.ToInt32(row["procedureid"]), name = Convert.ToString(row["name"]) }).
                   ToDataSet();
        }

        public static bool GetAllowManualDescriptionById(this IProcedures obj, int id)
        {
            DataRow row = obj.GetById(id);

            if (row != null)
                return Convert.ToBoolean(row["AllowManualDescription"]);

            return false;
        }

        /// <summary>
        /// Returns 0 for a missing id, which reads the same as a stored fee of 0.
        /// </summary>
        public static double GetFeeToPatientById(this IProcedures obj, int id)
        {
            DataRow row = obj.GetById(id);

            if (row != null)
                return Convert.ToDouble(row["FeeToPatient"]);

            return 0;
        }

        public static DataSet GetForListViewSubs(this IProcedures obj)
        {
            return obj.GetCacheDataRows().
                   Where(row => Convert.ToBoolean(row["Disabled"]) == false). // Disabled = false - solo ver los procedimientos activos
                   OrderBy(row => row["Name"]).
                   Select(row => new { Id = Convert.ToInt32(row["ProcedureId"]), Name = Convert.ToString(row["Name"]), ProcedureName = Convert.ToString(row["Name"]) }).
                   ToDataSet();
        }

        /// <summary>
        /// Yields only the rows for this one procedure id, so the result is empty when the id is
        /// unknown or the procedure is disabled.
        /// </summary>
        public static DataSet GetForComboBoxSubs(this IProcedures obj, int nProcedureId)
        {
            return obj.GetCacheDataRows().
                   Where(row => Convert.ToBoolean(row["Disabled"]) == false && Convert.ToInt32(row["procedureid"]) == nProcedureId). // Disabled = false - solo ver los procedimientos activos
                   OrderBy(row => row["Name"]).
                   Select(row => new { procedureid = Convert.ToInt32(row["procedureid"]), name = Convert.ToString(row["name"]) }).
                   ToDataSet();
        }

        public static int GetIdById(this IProcedures obj, int id)
        {
            DataRow row = obj.GetById(id);

            if (row != null)
                return Convert.ToInt32(row["ProcedureId"]);

            return -1;
        }

        /// <summary>
        /// Reads only the tax flag; tax2 is read separately by GetTax2ById. A missing id gives
        /// false.
        /// </summary>
        public static bool GetTaxById(this IProcedures obj, int id)
        {
            DataRow row = obj.GetById(id);

            if (row != null)
                return Convert.ToBoolean(row["tax"]);

            return false;
        }

        public static bool GetTax2ById(this IProcedures obj, int id)
        {
            DataRow row = obj.GetById(id);

            if (row != null)
                return Convert.ToBoolean(row["tax2"]);

            return false;
        }

        public static double GetExpNumHoursById(this IProcedures obj, int id)
        {
            DataRow row = obj.GetById(id);

            if (row != null)
                return Convert.ToDouble(row["Expnumhours"]);

            return 0;
        }

        /// <summary>
        /// A missing id gives an empty string, and a DBNull name also converts to an empty string.
        /// </summary>
        public static string GetNameById(this IProcedures obj, int id)
        {
            DataRow row = obj.GetById(id);

            if (row != null)
                return Convert.ToString(row["name"]);

            return "";
        }

        /// <summary>
        /// Delegates to GetByName, so the match is exact and the first match wins. -1 signals no
        /// match.
        /// </summary>
        public static int GetIdByName(this IProcedures obj, string name)
        {
            DataRow row = obj.GetByName(name);

            if (row != null)
                return Convert.ToInt32(row["ProcedureId"]);

            return -1;
        }

        /// <summary>
        /// Keeps only active procedures whose id is in nIds. Unknown ids are skipped, and
        /// duplicates in nIds do not duplicate rows. ProcedureId comes out as a string here, unlike
        /// the integer column of the other views.
        /// </summary>
        public static DataSet GetByIds(this IProcedures obj, List<int> nIds)
        {
            return obj.GetCacheDataRows().
                   Where(row => Convert.ToBoolean(row["Disabled"]) == false && nIds.Contains(Convert.ToInt32(row["ProcedureId"]))).
                   OrderBy(row => row["Name"]).
                   Select(row => new { ProcedureId = Convert.ToString(row["ProcedureId"]), Name = Convert.ToString(row["Name"]) }).
                   ToDataSet();
        }

        /// <summary>
        /// Returns the ids of active procedures with AssociatedWithCoverWell set, in ascending id
        /// order.
        /// </summary>
        public static List<int> GetAssociatedWithCoverWell(this IProcedures obj)
        {
            return obj.GetCacheDataRows().
                   Where(row => Convert.ToBoolean(row["Disabled"]) == false && Convert.ToBoolean(row["AssociatedWithCoverWell"]) == true). // Disabled = false - solo ver los procedimientos activos
                   OrderBy(row => row["procedureid"]).
                   Select(row => Convert.ToInt32(row["procedureid"])).ToList();
        }

        public static bool GetAssociatedWithCoverWellById(this IProcedures obj, int nProductID)
        {
            DataRow row = obj.GetById(nProductID);

            if (row != null)
                return Convert.ToBoolean(row["AssociatedWithCoverWell"]);

            return false;
        }

        /// <summary>
        /// Only ids whose cached flag differs from value are passed on, and the update call is
        /// skipped when none differ. For example, ids [5, 9] with value true, where 5 is already
        /// true, pass [9]. Unknown ids read as false, so they are sent only when value is true, and
        /// a repeated id is sent twice.
        /// </summary>
        public static void UpdateAssociatedWithCoverWellIfNeeded(this IProcedures obj, List<int> listProcedures, bool value)
        {
            List<int> listProceduresToUpdate = new List<int>();

            foreach (int nProductID in listProcedures)
            {
                bool bNewStatus = obj.GetAssociatedWithCoverWellById(nProductID);

                if (bNewStatus != value)
                {
                    listProceduresToUpdate.Add(nProductID);
                }
            }

            if (listProceduresToUpdate.Count > 0)
                obj.UpdateAssociatedWithCoverWell(listProceduresToUpdate, value);
        }
    }
}
