/*
 * Reads and writes treatment stage definitions: each row carries a label, a name, plan-status and
 * cancel settings, and the Disabled, MarkAsSkipped and Inquiry flags. A full row can be fetched by
 * id, and an id can be resolved from a label. ExistsById and GetIdByLabel skip rows marked
 * Disabled, while GetById does not filter on it. Insert and Update write all seven data columns in
 * one statement, then refresh the named data set and clear the TreatmentStage cache entry in that
 * order.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access object class for the TreatmentStage table.
    /// </summary>
    public class TreatmentStage : DataAccessObject, ITreatmentStage
    {
        /// <summary>
        /// Returns TreatmentStage DataSet.
        /// </summary>
        /// <returns>Data set</returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("TreatmentStage");
        }

        /// <summary>
        /// Return DataRow which match with the Treatment Stage Id.
        /// </summary>
        /// <returns>Data rows.</returns>
		public DataRow GetById(int nTreatmentStageId)
        {
            // Has no Disabled filter, so a disabled stage is still returned here, unlike in
            // ExistsById and GetIdByLabel.
            const string SQL = @"SELECT * FROM TreatmentStage WHERE TreatmentStageId = ?TreatmentStageId";
            var Params = new Dictionary<string, object> {{"?TreatmentStageId",nTreatmentStageId}};

            return this.Client.GetDataRow(SQL, Params);
        }

        /// <summary>
        /// Check if any enabled record exists by ID.
        /// </summary>
        /// <returns>True if found.</returns>
		public bool ExistsById(int nTreatmentStageId)
        {
            // Only enabled stages count. The check is GetValue<int> on the selected id compared
            // with zero, so a match is reported only when its TreatmentStageId is positive.
            const string SQL = @"
                SELECT TreatmentStageId 
                FROM TreatmentStage 
                WHERE NOT Disabled 
                    AND TreatmentStageId = ?TreatmentStageId";
            var Params = new Dictionary<string, object> { { "?TreatmentStageId", nTreatmentStageId } };

            var exists = this.Client.GetValue<int>(SQL, Params) > 0;
            return exists;
        }

		public int GetIdByLabel(string label)
        {
            // Stays 0 when no enabled stage matches, so callers get 0 as the not-found value.
            int result = 0;
            // Both sides are trimmed before comparing, so a stored label "Intake " matches an
            // argument " Intake". Disabled stages are never returned.
            const string strSQL = @"SELECT TreatmentStageId FROM TreatmentStage WHERE Disabled = 0 AND trim(label) = trim(?label)";
            var Params = new Dictionary<string, object> { { "?label", label } };
            DataRow dr = this.Client.GetDataRow(strSQL, Params);
            if (dr != null)
                result = System.Convert.ToInt32(dr["TreatmentStageId"]);
            return result;
        }

		public int Insert(string strLabel, string strName, int nChangePlanStatus, int nPlanCancelType, bool bDisabled, bool bMarkAsSkipped, bool bInquiry)
        {
            const string strSQL = @"INSERT INTO TreatmentStage (Label, Name, ChangePlanStatus, PlanCancelType, Disabled, MarkAsSkipped, Inquiry) VALUES (?label,?name,?changeplanstatus,?plancanceltype,?disabled,?markasskipped, ?Inquiry)";


            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?label", strLabel},
                    {"?name", strName},
                    {"?changeplanstatus", nChangePlanStatus},
                    {"?plancanceltype", nPlanCancelType},
                    {"?disabled", bDisabled},
                    {"?markasskipped", bMarkAsSkipped},
                    {"?Inquiry", bInquiry},
                };

            // The value reported by Execute is returned as-is.
            int nRet = this.Client.Execute(strSQL, paramsDB);

            this.Client.DataSetCaching.Update("TreatmentStage");

            this.Client.CacheClient?.ClearCache("TreatmentStage");

            return nRet;
        }

		/// <summary>
		/// Overwrites every column of the row, so a caller changing one field must pass the current
		/// values of all the others. For example, passing bDisabled as false re-enables a disabled
		/// stage.
		/// </summary>
		public void Update(int nTreatmentStageId, string strLabel, string strName, int nChangePlanStatus, int nPlanCancelType, bool bDisabled, bool bMarkAsSkipped, bool bInquiry)
        {
            const string strSQL = @"UPDATE TreatmentStage SET Label=?label, Name=?name, ChangePlanStatus=?changeplanstatus, PlanCancelType=?plancanceltype, Disabled=?disabled, MarkAsSkipped=?markasskipped, Inquiry = ?Inquiry WHERE TreatmentStageId=?treatmentstageid";


            // The key order here differs from the SQL, and the WHERE key ?treatmentstageid sits
            // among the SET values. The statement refers to values only by placeholder name, so
            // each key must spell its name exactly as written there.
            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?label", strLabel},
                    {"?name", strName},
                    {"?changeplanstatus", nChangePlanStatus},
                    {"?plancanceltype", nPlanCancelType},
                    {"?disabled", bDisabled},
                    {"?markasskipped", bMarkAsSkipped},
                    {"?treatmentstageid", nTreatmentStageId},
                    { "?Inquiry" , bInquiry }
                };

            this.Client.Execute(strSQL, paramsDB);

            // Same refresh-then-clear sequence as Insert; it runs after the write so both caches
            // reflect the new values.
            this.Client.DataSetCaching.Update("TreatmentStage");

            this.Client.CacheClient?.ClearCache("TreatmentStage");
        }
    }
}
