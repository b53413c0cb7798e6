/*
 * Maps each IClinicalDiagnoses call to a request on the ClinicalDiagnoses web routes. Every method
 * copies its arguments into a string-keyed dictionary of dynamic values and passes it, with a
 * route and an HTTP verb string, to the inherited Client. Reads return the service's DataSet,
 * DataRow or scalar unchanged. Writes pass WebExecuteType.INSERT_OR_UPDATE_OR_DELETE and either
 * return what the service sends back or nothing. No state is kept here besides the inherited
 * Client, so the methods can be called in any order. The dictionary keys are the names the service
 * receives, so their spelling and case must stay exactly as written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web access to the ClinicalDiagnoses records: each call goes to the "ClinicalDiagnoses" routes of the service,
    /// with the parameters named as in the interface.
    /// </summary>
    public class ClinicalDiagnoses : DataAccessObject, IClinicalDiagnoses
    {
        /// <summary>
        /// Like the other list, combo and tree lookups that follow, this sends only nPatientId with
        /// GET; the routes differ only in their last segment, and the tables that come back are
        /// shaped by the service.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            // The DataSet is returned as received, so callers depend on the table order and column
            // names chosen by the service.
            return this.Client.GetDataSet("ClinicalDiagnoses/GetByPatientForListView", "GET", args);
        }

        public DataSet GetInfoByPatientForListView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalDiagnoses/GetInfoByPatientForListView", "GET", args);
        }

        public DataSet GetByPatientAndDiagCodesForListView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalDiagnoses/GetByPatientAndDiagCodesForListView", "GET", args);
        }

        public DataSet GetByPatientSelectForListView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalDiagnoses/GetByPatientSelectForListView", "GET", args);
        }

        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalDiagnoses/GetByPatientForComboBox", "GET", args);
        }

        public DataSet GetByPatientForTreeView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalDiagnoses/GetByPatientForTreeView", "GET", args);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalDiagnoses/GetByPatientId", "GET", args);
        }

        public DataSet GetCurrentByPatientId(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalDiagnoses/GetCurrentByPatientId", "GET", args);
        }

        /// <summary>
        /// The only read here that also filters by a date; dtEntryDate is added as a DateTime
        /// value, and how it is written into the request is left to Client.
        /// </summary>
        public DataSet GetByPatientIdandDateForComboBoxs(int nPatientId, DateTime dtEntryDate)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtEntryDate", dtEntryDate }
            };
            return this.Client.GetDataSet("ClinicalDiagnoses/GetByPatientIdandDateForComboBoxs", "GET", args);
        }

        /// <summary>
        /// Keyed by the diagnosis Id rather than the patient, and sent as a GET to the bare
        /// ClinicalDiagnoses route; that same route is used with POST, PUT and DELETE further down,
        /// so the verb alone selects the operation.
        /// </summary>
        public DataRow GetById(int nCDiagnosisID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCDiagnosisID", nCDiagnosisID }
            };
            // GetDataRow yields a single row rather than a set, so callers read the fields
            // straight from it.
            return this.Client.GetDataRow("ClinicalDiagnoses", "GET", args);
        }

        public DataSet GetClinicalDiagnosesAndProceduresForListViews(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalDiagnoses/GetClinicalDiagnosesAndProceduresForListViews", "GET", args);
        }

        /// <summary>
        /// The scalar lookups call Execute&lt;int&gt; or Execute&lt;bool&gt; with GET and no
        /// WebExecuteType, unlike the writes further down, which all pass
        /// INSERT_OR_UPDATE_OR_DELETE.
        /// </summary>
        public int GetIdByPatientIdAndDiagCode(int nPatientId, string strDiagCode, int nDiagCodeIcdVersion)
        {
            // The ICD version key is nDiagCodeIcdVersion here, nIcdVersion in
            // IsAlreadyAddedByPatientId and IcdVersion in GetCountByPatientIdAndCurrentDate; each
            // must stay as written, because each key is the name the service receives.
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "strDiagCode", strDiagCode },
                { "nDiagCodeIcdVersion", nDiagCodeIcdVersion }
            };
            return this.Client.Execute<int>("ClinicalDiagnoses/GetIdByPatientIdAndDiagCode", "GET", args);
        }

        public bool IsAlreadyAddedByPatientId(int nPatientId, string strDiagCode, int nIcdVersion)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "strDiagCode", strDiagCode },
                { "nIcdVersion", nIcdVersion }
            };
            return this.Client.Execute<bool>("ClinicalDiagnoses/IsAlreadyAddedByPatientId", "GET", args);
        }

        /// <summary>
        /// Only the patient, code and version are sent; no date travels in this request.
        /// </summary>
        public int GetCountByPatientIdAndCurrentDate(int nPatientId, string strDiagCode, int IcdVersion)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "strDiagCode", strDiagCode },
                { "IcdVersion", IcdVersion }
            };
            return this.Client.Execute<int>("ClinicalDiagnoses/GetCountByPatientIdAndCurrentDate", "GET", args);
        }

        /// <summary>
        /// Single-diagnosis insert that returns the int the service sends back from the POST to the
        /// bare route.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, string strDiagCode, string strDescription, bool bIsDefault, DateTime dtEnd, bool bLongTerm, bool bactive, string strComments, int nHealthStatusId, int diagCodeIcdVersion)
        {
            // The active flag key is spelled bactive here and in the DataTable overload, while
            // Update uses bActive; each must keep its own spelling.
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "strDiagCode", strDiagCode },
                { "strDescription", strDescription },
                { "bIsDefault", bIsDefault },
                { "dtEnd", dtEnd },
                { "bLongTerm", bLongTerm },
                { "bactive", bactive },
                { "strComments", strComments },
                { "nHealthStatusId", nHealthStatusId },
                { "diagCodeIcdVersion", diagCodeIcdVersion }
            };
            return this.Client.Execute<int>("ClinicalDiagnoses", "POST", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Posts to the same bare route as the single insert, but the diagnoses travel in the
        /// dtDiagnoses table and no ICD version key is sent. In the request, only the key set tells
        /// these POSTs apart.
        /// </summary>
        public void Insert(int nPatientId, DateTime dtEntry, DataTable dtDiagnoses, bool bIsDefault, DateTime dtEnd, bool bLongTerm, bool bactive, string strComments, int nHealthStatusId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "dtDiagnoses", dtDiagnoses },
                { "bIsDefault", bIsDefault },
                { "dtEnd", dtEnd },
                { "bLongTerm", bLongTerm },
                { "bactive", bactive },
                { "strComments", strComments },
                { "nHealthStatusId", nHealthStatusId }
            };
            this.Client.Execute("ClinicalDiagnoses", "POST", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// The three arrays are passed to the service as given; this method does not check that
        /// their lengths agree.
        /// </summary>
        public void InsertAndValidateIfAdded(int nPatientId, string[] strDiagCode, string[] strDescription, int[] diagCodeIcdVersion)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "strDiagCode", strDiagCode },
                { "strDescription", strDescription },
                { "diagCodeIcdVersion", diagCodeIcdVersion }
            };
            this.Client.Execute("ClinicalDiagnoses/InsertAndValidateIfAdded", "POST", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Sends only the patient Id; InsertNoneIndicated below builds the same one-key payload and
        /// differs only by route.
        /// </summary>
        public void InsertUpToDate(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            this.Client.Execute("ClinicalDiagnoses/InsertUpToDate", "POST", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        public void InsertNoneIndicated(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            this.Client.Execute("ClinicalDiagnoses/InsertNoneIndicated", "POST", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Changes the active flag of one diagnosis, chosen by nCDiagnosisID; nPatientId is sent
        /// alongside, as in the other per-record writes.
        /// </summary>
        public void UpdateActive(int nPatientId, int nCDiagnosisID, bool bActive)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCDiagnosisID", nCDiagnosisID },
                { "bActive", bActive }
            };
            this.Client.Execute("ClinicalDiagnoses/UpdateActive", "PUT", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Unlike UpdateActive, no diagnosis Id or flag is sent, only the patient Id.
        /// </summary>
        public void UpdateUpToDateActive(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            this.Client.Execute("ClinicalDiagnoses/UpdateUpToDateActive", "PUT", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// UpdateNoneIndicated and UpdateUpToDate build identical payloads and differ only by
        /// route.
        /// </summary>
        public void UpdateNoneIndicated(int nPatientId, int nCDiagnosisID, DateTime dtEntry)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCDiagnosisID", nCDiagnosisID },
                { "dtEntry", dtEntry }
            };
            this.Client.Execute("ClinicalDiagnoses/UpdateNoneIndicated", "PUT", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        public void UpdateUpToDate(int nPatientId, int nCDiagnosisID, DateTime dtEntry)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCDiagnosisID", nCDiagnosisID },
                { "dtEntry", dtEntry }
            };
            this.Client.Execute("ClinicalDiagnoses/UpdateUpToDate", "PUT", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Full-record update: every field is sent, so a caller changing one field must pass the
        /// current values of the rest. Unlike the single Insert, it carries nCDiagnosisID and no
        /// ICD version key.
        /// </summary>
        public void Update(int nPatientId, int nCDiagnosisID, DateTime dtEntry, string strDiagCode, string strDescription, bool bIsDefault, DateTime dtEnd, bool bLongTerm, bool bActive, string strComments, int nHealthStatusId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCDiagnosisID", nCDiagnosisID },
                { "dtEntry", dtEntry },
                { "strDiagCode", strDiagCode },
                { "strDescription", strDescription },
                { "bIsDefault", bIsDefault },
                { "dtEnd", dtEnd },
                { "bLongTerm", bLongTerm },
                { "bActive", bActive },
                { "strComments", strComments },
                { "nHealthStatusId", nHealthStatusId }
            };
            this.Client.Execute("ClinicalDiagnoses", "PUT", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Has no diagnosis Id, unlike UpdateActive; only the patient and the flag are sent.
        /// </summary>
        public void UpdateNoneIndicatedActive(int nPatientId, bool bActive)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "bActive", bActive }
            };
            this.Client.Execute("ClinicalDiagnoses/UpdateNoneIndicatedActive", "PUT", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// For example, Delete(7, 15) sends DELETE to ClinicalDiagnoses with nPatientId 7 and
        /// nCDiagnosisID 15.
        /// </summary>
        public void Delete(int nPatientId, int nCDiagnosisID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCDiagnosisID", nCDiagnosisID }
            };
            this.Client.Execute("ClinicalDiagnoses", "DELETE", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Third overload posting to the bare route: it sends the same nPatientId, dtEntry and
        /// dtDiagnoses keys as the void table overload but none of its flags, and it returns the
        /// DataTable the service sends back.
        /// </summary>
        public DataTable Insert(int nPatientId, DateTime dtEntry, DataTable dtDiagnoses)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "dtDiagnoses", dtDiagnoses }
            };
            return this.Client.Execute<DataTable>("ClinicalDiagnoses", "POST", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }
    }
}
