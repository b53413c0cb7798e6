/*
 * Reads and writes treatment step definitions. Each step holds names, a step type, two object ids,
 * day offsets, an assignee, a stage id, a category, a message and flags for automatic performing,
 * disabling and skipping manual steps. Insert and Update each write all fifteen data columns in
 * one statement, with Update keyed by TreatmentStepId. Both then refresh the named data set and
 * clear the TreatmentSteps cache entry, in that order. GetById returns a full row whatever its
 * Disabled flag, while GetIdByName resolves only enabled steps and returns 0 when none match.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access object class for the TreatmentSteps table.
    /// </summary>
    public class TreatmentSteps : DataAccessObject, ITreatmentSteps
    {
        /// <summary>
        /// Returns TreatmentSteps DataSet.
        /// </summary>
        /// <returns>Data set</returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("TreatmentSteps");
        }

        #region Methods

        /// <summary>
        /// This methods inserts a new record into the DB.
        /// Params: StepName, DisplayName, StepType, ObjectId, ObjectId2, DaysAfter, DaysRelation, Disabled, AssignedToId, TreatmentStageId, StepCategory, AutomaticallyPerform, Message, SkipManualStep, SkipManualStepAfterValue
        /// </summary>
        /// <returns> new id. </returns>
		public int Insert(string strStepName, string strDisplayName, int nStepType, int nObjectId, int nObjectId2, int nDaysAfter, int nDaysRelation, bool bDisabled, int nAssignedToId, int nTreatmentStageId, int nStepCategory, bool bAutomaticallyPerform, string strMessage, bool bSkipManualStep, int nSkipManualStepAfterValue)
        {
            // The column list and the VALUES list must stay in the same order: StepName takes
            // ?stepname, and so on until SkipManualStepAfterValue takes ?SkipManualStepAfterValue
            // last. Adding a column means adding it to both lists and adding a key to the
            // dictionary below.
            const string strSQL = @"INSERT INTO TreatmentSteps (StepName, DisplayName, StepType, ObjectId, ObjectId2, DaysAfter, DaysRelation, Disabled, AssignedToId, TreatmentStageId, StepCategory, AutomaticallyPerform, Message, SkipManualStep, SkipManualStepAfterValue) VALUES (?stepname,?displayname,?steptype,?objectid,?objectid2,?daysafter,?daysrelation,?disabled,?assignedtoid,?treatmentstageid,?stepcategory, ?automaticallyperform, ?Message, ?SkipManualStep, ?SkipManualStepAfterValue)";


            // Each key must be written exactly as the placeholder appears in the SQL. Note that
            // ?Message and ?SkipManualStep are capitalised while ?stepname is not. The dictionary
            // order itself does not follow the columns.
            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?stepname", strStepName},
                    {"?displayname", strDisplayName},
                    {"?steptype", nStepType},
                    {"?objectid", nObjectId},
                    {"?objectid2", nObjectId2},
                    {"?daysafter", nDaysAfter},
                    {"?daysrelation", nDaysRelation},
                    {"?disabled", bDisabled},
                    {"?assignedtoid", nAssignedToId},
                    {"?treatmentstageid", nTreatmentStageId},
                    {"?stepcategory", nStepCategory},
                    {"?automaticallyperform", bAutomaticallyPerform},
                    {"?Message", strMessage},
                    { "?SkipManualStep", bSkipManualStep },
                    { "?SkipManualStepAfterValue", nSkipManualStepAfterValue },
                };

            // The value reported by Execute is returned unchanged.
            int nRet = this.Client.Execute(strSQL, paramsDB);

            // Runs after the insert, under the same name Get() reads, followed by the optional
            // cache clear.
            this.Client.DataSetCaching.Update("TreatmentSteps");

            this.Client.CacheClient?.ClearCache("TreatmentSteps");

            return nRet;
        }

        /// <summary>
        /// This methods updates an existing record in the DB.
        /// Params: TreatmentStepId, StepName, DisplayName, StepType, ObjectId, ObjectId2, DaysAfter, DaysRelation, Disabled, AssignedToId, TreatmentStageId, StepCategory, AutomaticallyPerform, Message, SkipManualStep, SkipManualStepAfterValue
        /// </summary>
		public void Update(int nTreatmentStepId, string strStepName, string strDisplayName, int nStepType, int nObjectId, int nObjectId2, int nDaysAfter, int nDaysRelation, bool bDisabled, int nAssignedToId, int nTreatmentStageId, int nStepCategory, bool bAutomaticallyPerform, string strMessage, bool bSkipManualStep, int nSkipManualStepAfterValue)
        {
            // Overwrites all fifteen data columns, so callers must pass existing values for any
            // fields they mean to keep. For example, passing 0 for nDaysAfter replaces a stored 7
            // with 0. The row is chosen by TreatmentStepId, which is not among the updated
            // columns.
            const string strSQL = @"UPDATE TreatmentSteps SET StepName=?stepname, DisplayName=?displayname, StepType=?steptype, ObjectId=?objectid, ObjectId2=?objectid2, DaysAfter=?daysafter, DaysRelation=?daysrelation, Disabled=?disabled, AssignedToId=?assignedtoid, TreatmentStageId=?treatmentstageid, StepCategory=?stepcategory, AutomaticallyPerform=?automaticallyperform, Message=?Message, SkipManualStep=?SkipManualStep, SkipManualStepAfterValue=?SkipManualStepAfterValue WHERE TreatmentStepId=?treatmentstepid";
            

            // The WHERE key ?treatmentstepid sits among the SET values. Its position does not
            // matter; what matters is that each key names a placeholder in the statement.
            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?stepname", strStepName},
                    {"?displayname", strDisplayName},
                    {"?steptype", nStepType},
                    {"?objectid", nObjectId},
                    {"?objectid2", nObjectId2},
                    {"?daysafter", nDaysAfter},
                    {"?daysrelation", nDaysRelation},
                    {"?disabled", bDisabled},
                    {"?assignedtoid", nAssignedToId},
                    {"?treatmentstageid", nTreatmentStageId},
                    {"?stepcategory", nStepCategory},
                    {"?automaticallyperform", bAutomaticallyPerform},
                    {"?Message", strMessage},
                    { "?treatmentstepid", nTreatmentStepId },
                    { "?SkipManualStep", bSkipManualStep },
                    { "?SkipManualStepAfterValue", nSkipManualStepAfterValue },
                };

            // Same refresh-then-clear sequence as Insert follows this write.
            this.Client.Execute(strSQL, paramsDB);

            this.Client.DataSetCaching.Update("TreatmentSteps");

            this.Client.CacheClient?.ClearCache("TreatmentSteps");
        }

        /// <summary>
        /// Return DataRow which match with the Treatment Step Id.
        /// </summary>
        /// <returns>Data rows.</returns>
		public DataRow GetById(int nTreatmentStepId)
        {
            // Has no Disabled filter, so disabled steps are returned too, unlike in GetIdByName.
            const string SQL = @"SELECT * FROM TreatmentSteps WHERE TreatmentStepId = ?Id;";
            var Params = new Dictionary<string, object>{{"?Id",nTreatmentStepId}};

            return this.Client.GetDataRow(SQL, Params);
        }

		public int GetIdByName(string stepName)
        {
            int result = 0;
            // Trimming both sides lets " Call " match a stored "Call". Only rows with Disabled = 0
            // are searched, so a step that exists only in disabled form yields 0.
            const string strSQL = @"SELECT TreatmentStepId FROM TreatmentSteps WHERE Disabled = 0 AND trim(stepname) = trim(?stepname)";
            var Params = new Dictionary<string, object> { { "?stepname", stepName } };
            DataRow dr = this.Client.GetDataRow(strSQL, Params);
            // A null row means no enabled step matched, which leaves the result at 0.
            if (dr != null)
                result = System.Convert.ToInt32(dr["TreatmentStepId"]);
            return result;
        }

        #endregion Methods
    }
}
