/*
 * Wraps the clinical procedure calls for a patient through the inherited Client. Reads range from
 * patient-wide DataSets for list, tree and combo views, to single DataRows by id or by patient and
 * date, to scalar int and bool lookups through Execute. Insert has two overloads: one posts flat
 * fields and returns an int, the other posts diagnosis and procedure DataTables to Insert2 and
 * returns a DataRow. Update returns a DataRow too, and GetByIds posts a list of ids to get one
 * DataTable. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalProcedures : DataAccessObject, IClinicalProcedures
    {
        #region GETS
        /// <summary>
        /// Five patient-wide reads share the one-argument form and differ only by route, so the
        /// view each feeds is chosen by the route name.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalProcedures/GetByPatientForListView", "GET", args);
        }

        public DataSet GetByPatientSelectForListView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalProcedures/GetByPatientSelectForListView", "GET", args);
        }

        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalProcedures/GetByPatientForComboBox", "GET", args);
        }

        public DataSet GetByPatientForTreeView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalProcedures/GetByPatientForTreeView", "GET", args);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalProcedures/GetByPatientId", "GET", args);
        }

        /// <summary>
        /// Sends the patient id and a DateTime together. The date is passed whole, time part
        /// included, and any narrowing to a day would happen at the route.
        /// </summary>
        public DataSet GetDetailsByPatientIdAndDate(int nPatientId, DateTime dtDate)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtDate", dtDate }
            };
            return this.Client.GetDataSet("ClinicalProcedures/GetDetailsByPatientIdAndDate", "GET", args);
        }

        public DataRow GetById(int nCProcedureID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCProcedureID", nCProcedureID }
            };
            return this.Client.GetDataRow("ClinicalProcedures", "GET", args);
        }

        /// <summary>
        /// Returns one DataRow for a patient and date on its own route, whereas
        /// GetDetailsByPatientIdAndDate above returns a DataSet for the same pair.
        /// </summary>
        public DataRow GetByPatientIdAndDate(int nPatientId, DateTime dtDate)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtDate", dtDate }
            };
            return this.Client.GetDataRow("ClinicalProcedures/GetByPatientIdAndDate", "GET", args);
        }

        /// <summary>
        /// Reads an id through Execute&lt;int&gt; with GET and no execute type. All four modifiers
        /// are sent as given, and the dictionary accepts null values for them.
        /// </summary>
        public int GetIdByPatientIdAndModifiers(int nPatientId, string strProcCode, DateTime dtEntryDate, string strModifier1, string strModifier2, string strModifier3, string strModifier4)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "strProcCode", strProcCode },
                { "dtEntryDate", dtEntryDate },
                { "strModifier1", strModifier1 },
                { "strModifier2", strModifier2 },
                { "strModifier3", strModifier3 },
                { "strModifier4", strModifier4 },
            };
            return this.Client.Execute<int>("ClinicalProcedures/GetIdByPatientIdAndModifiers", "GET", args);
        }

        /// <summary>
        /// Also read through Execute&lt;int&gt; with GET. The procedure code and date go with the
        /// patient id, and the client's int comes back as the count.
        /// </summary>
        public int GetCountByPatientIdAndProcCode(int nPatientId, string strProcCode, DateTime dtDate)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "strProcCode", strProcCode },
                { "dtDate", dtDate }
            };
            return this.Client.Execute<int>("ClinicalProcedures/GetCountByPatientIdAndProcCode", "GET", args);
        }
        #endregion

        #region INSERT UPDATE DELETE
        /// <summary>
        /// The pre-op and post-op day counts are plain ints with no range check here, so a negative
        /// value reaches the client unchanged.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, string strProcCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4,
            int nGSPreOpDays, int nGSPostOpDays, string strDiagCode, string strComments, bool bIsDefault, string strShortDescription)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "strProcCode", strProcCode },
                { "strDescription", strDescription },
                { "strModifier1", strModifier1 },
                { "strModifier2", strModifier2 },
                { "strModifier3", strModifier3 },
                { "strModifier4", strModifier4 },
                { "nGSPreOpDays", nGSPreOpDays },
                { "nGSPostOpDays", nGSPostOpDays },
                { "strDiagCode", strDiagCode },
                { "strComments", strComments },
                { "bIsDefault", bIsDefault },
                { "strShortDescription", strShortDescription },
            };
            return this.Client.Execute<int>("ClinicalProcedures", "POST", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// This overload posts whole DataTables to the Insert2 route and returns a DataRow rather
        /// than an int. Callers that omit bUpdateDateActive send false.
        /// </summary>
        public DataRow Insert(int nPatientId, DateTime dtEntry, DataTable dtDiagnoses, DataTable dtProcedures, bool bUpdateDateActive = false)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "dtDiagnoses", dtDiagnoses },
                { "dtProcedures", dtProcedures },
                { "bUpdateDateActive", bUpdateDateActive }
            };
            return this.Client.GetDataRow("ClinicalProcedures/Insert2", "POST", args);
        }

        /// <summary>
        /// The parameter and key use iPatientId rather than nPatientId. The key must keep that
        /// spelling, since it is the name the client receives.
        /// </summary>
        public bool HadMammography(int iPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "iPatientId", iPatientId },
            };
            return this.Client.Execute<bool>("ClinicalProcedures/HadMammography", "GET", args);
        }

        /// <summary>
        /// Update here returns a DataRow through GetDataRow with PUT instead of calling Execute. It
        /// carries related diagnoses as a DataTable and, unlike the int Insert, sends no
        /// strDiagCode.
        /// </summary>
        public DataRow Update(int nPatientId, int nCProcedureID, DateTime dtEntry, string strProcCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4,
            int nGSPreOpDays, int nGSPostOpDays, string strComments, bool bIsDefault, string strShortDescription, DataTable dtRelatedDiagnoses)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCProcedureID", nCProcedureID },
                { "dtEntry", dtEntry },
                { "strProcCode", strProcCode },
                { "strDescription", strDescription },
                { "strModifier1", strModifier1 },
                { "strModifier2", strModifier2 },
                { "strModifier3", strModifier3 },
                { "strModifier4", strModifier4 },
                { "nGSPreOpDays", nGSPreOpDays },
                { "nGSPostOpDays", nGSPostOpDays },
                { "strComments", strComments },
                { "bIsDefault", bIsDefault },
                { "strShortDescription", strShortDescription },
                { "dtRelatedDiagnoses", dtRelatedDiagnoses }
            };
            return this.Client.GetDataRow("ClinicalProcedures", "PUT", args);
        }

        /// <summary>
        /// Diagnosis codes go as one string, strDiagCodes, beside the four modifiers, keyed only by
        /// the procedure id.
        /// </summary>
        public void UpdateModifiers(int nCProcedureID, string strDiagCodes, string strModifier1, string strModifier2, string strModifier3, string strModifier4)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCProcedureID", nCProcedureID },
                { "strDiagCodes", strDiagCodes },
                { "strModifier1", strModifier1 },
                { "strModifier2", strModifier2 },
                { "strModifier3", strModifier3 },
                { "strModifier4", strModifier4 },
            };
            this.Client.Execute("ClinicalProcedures/UpdateModifiers", "PUT", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Same shape as the problems' UpdateEntryDate, but here the date key is dtDate, not dt.
        /// </summary>
        public void UpdateEntryDate(int nCProcedureID, DateTime dtDate)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCProcedureID", nCProcedureID },
                { "dtDate", dtDate },
            };
            this.Client.Execute("ClinicalProcedures/UpdateEntryDate", "PUT", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        public void Delete(int nPatientId, int nCProcedureID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCProcedureID", nCProcedureID },
            };
            this.Client.Execute("ClinicalProcedures", "DELETE", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Uses POST rather than GET, so the ids travel in args as a List&lt;int&gt;. An empty list
        /// is sent unchanged.
        /// </summary>
        public DataTable GetByIds(List<int> nCProcedureIDs)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCProcedureIDs", nCProcedureIDs }
            };
            // The DataTable from GetDataTable is returned as is, with no copying or filtering.
            DataTable dt = this.Client.GetDataTable("ClinicalProcedures/GetByIds", "POST", args);
            return dt;
        }

        #endregion
    }
}
