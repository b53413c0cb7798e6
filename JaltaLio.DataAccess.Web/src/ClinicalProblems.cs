/*
 * Carries a patient's clinical problem records between callers and the inherited Client. Reads
 * pass one id, or a patient, bill and flag, to named routes. They get back a DataSet for
 * patient-wide views or a DataRow for a single problem. Writes send a dictionary keyed by their
 * parameter names through Execute with the INSERT_OR_UPDATE_OR_DELETE type. Insert and Update
 * carry about thirty fields, while the narrower updates change one date, one flag or a
 * patient-wide sync. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalProblems : DataAccessObject, IClinicalProblems
    {
        #region GETS
        /// <summary>
        /// Four patient-wide reads differ only in route (list view, bill list view, combo box, full
        /// rows). Each returns the client's DataSet as it comes.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalProblems/GetByPatientForListView", "GET", args);
        }

        /// <summary>
        /// The bill id and bAssigned flag are passed through unchecked, so a zero or unknown bill
        /// id reaches the client unchanged.
        /// </summary>
        public DataSet GetByPatientBillForListView(int nPatientId, int nPatientBillId, bool bAssigned)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nPatientBillId", nPatientBillId },
                { "bAssigned", bAssigned }
            };
            return this.Client.GetDataSet("ClinicalProblems/GetByPatientBillForListView", "GET", args);
        }

        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalProblems/GetByPatientForComboBox", "GET", args);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalProblems/GetByPatientId", "GET", args);
        }

        /// <summary>
        /// GetById uses the bare ClinicalProblems route, while GetInfoById below uses its own route
        /// with the same key, so the two DataRows need not hold the same columns.
        /// </summary>
        public DataRow GetById(int nCProblemID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCProblemID", nCProblemID }
            };
            return this.Client.GetDataRow("ClinicalProblems", "GET", args);
        }

        public DataRow GetInfoById(int nCProblemID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCProblemID", nCProblemID }
            };
            return this.Client.GetDataRow("ClinicalProblems/GetInfoById", "GET", args);
        }
        #endregion

        #region INSERT UPDATE DELETE
        /// <summary>
        /// Thirty values, most of them dates, are sent on every insert. DateTime cannot be null, so
        /// each date field reaches the client with some value even when the problem has no such
        /// date.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, int nProblemId, string strComments, bool bActiveProblem, DateTime dtInjury, string strClaimNumber, string strClaimDescription, int nClinicalProcedureId, DateTime dtEnd, int nInjuryType,
            int nClinicalDiagnosisId, DateTime dtLastWorked, DateTime dtDisabilityStart, DateTime dtDisabilityEnd, DateTime dtAuthreturnToWork, DateTime dtEstimatedDelivery, DateTime dtLastMenstrualPeriod, DateTime dtLastTest, DateTime dtLastO2ABG, double dTestResult, double dOxygenFlowRates,
            DateTime dtAcuteManifestation, DateTime dtInitialTreatment, DateTime dtSymptomOnset, DateTime dtLastXRay, DateTime dtAssumedPostOpCare, DateTime dtRelinquishedPostOpCare,
            int nInjuryStateId, int nInjuryCountryId)

        {
            // Keys repeat the parameter names exactly, including spellings such as
            // dtAuthreturnToWork and dTestResult. Renaming a parameter without its key, or the
            // reverse, changes what the client receives.
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "nProblemId", nProblemId },
                { "strComments", strComments },
                { "bActiveProblem", bActiveProblem },
                { "dtInjury", dtInjury },
                { "strClaimNumber", strClaimNumber },
                { "strClaimDescription", strClaimDescription },
                { "nClinicalProcedureId", nClinicalProcedureId },
                { "dtEnd", dtEnd },
                { "nInjuryType", nInjuryType },
                { "nClinicalDiagnosisId", nClinicalDiagnosisId },
                { "dtLastWorked", dtLastWorked },
                { "dtDisabilityStart", dtDisabilityStart },
                { "dtDisabilityEnd", dtDisabilityEnd },
                { "dtAuthreturnToWork", dtAuthreturnToWork },
                { "dtEstimatedDelivery", dtEstimatedDelivery },
                { "dtLastMenstrualPeriod", dtLastMenstrualPeriod },
                { "dtLastTest", dtLastTest },
                { "dtLastO2ABG", dtLastO2ABG },
                { "dTestResult", dTestResult },
                { "dOxygenFlowRates", dOxygenFlowRates },
                { "dtAcuteManifestation", dtAcuteManifestation },
                { "dtInitialTreatment", dtInitialTreatment },
                { "dtSymptomOnset", dtSymptomOnset },
                { "dtLastXRay", dtLastXRay },
                { "dtAssumedPostOpCare", dtAssumedPostOpCare },
                { "dtRelinquishedPostOpCare", dtRelinquishedPostOpCare },
                { "nInjuryStateId", nInjuryStateId },
                { "nInjuryCountryId", nInjuryCountryId }
            };
            // The int result of the POST is returned unchanged. Nothing else is computed here.
            return this.Client.Execute<int>("ClinicalProblems", "POST", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Takes the same fields as Insert plus nCProblemID, which sits second, right after
        /// nPatientId. Positional calls built from Insert's list must add the id in that place.
        /// </summary>
        public void Update(int nPatientId, int nCProblemID, DateTime dtEntry, int nProblemId, string strComments, bool bActiveProblem, DateTime dtInjury, string strClaimNumber, string strClaimDescription, int nClinicalProcedureId, DateTime dtEnd, int nInjuryType,
            int nClinicalDiagnosisId, DateTime dtLastWorked, DateTime dtDisabilityStart, DateTime dtDisabilityEnd, DateTime dtAuthreturnToWork, DateTime dtEstimatedDelivery, DateTime dtLastMenstrualPeriod, DateTime dtLastTest, DateTime dtLastO2ABG, double dTestResult, double dOxygenFlowRates,
            DateTime dtAcuteManifestation, DateTime dtInitialTreatment, DateTime dtSymptomOnset, DateTime dtLastXRay, DateTime dtAssumedPostOpCare, DateTime dtRelinquishedPostOpCare, int nInjuryStateId, int nInjuryCountryId)

        {
            // The dictionary follows the parameter order, with nCProblemID second, as in the
            // signature.
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCProblemID", nCProblemID },
                { "dtEntry", dtEntry },
                { "nProblemId", nProblemId },
                { "strComments", strComments },
                { "bActiveProblem", bActiveProblem },
                { "dtInjury", dtInjury },
                { "strClaimNumber", strClaimNumber },
                { "strClaimDescription", strClaimDescription },
                { "nClinicalProcedureId", nClinicalProcedureId },
                { "dtEnd", dtEnd },
                { "nInjuryType", nInjuryType },
                { "nClinicalDiagnosisId", nClinicalDiagnosisId },
                { "dtLastWorked", dtLastWorked },
                { "dtDisabilityStart", dtDisabilityStart },
                { "dtDisabilityEnd", dtDisabilityEnd },
                { "dtAuthreturnToWork", dtAuthreturnToWork },
                { "dtEstimatedDelivery", dtEstimatedDelivery },
                { "dtLastMenstrualPeriod", dtLastMenstrualPeriod },
                { "dtLastTest", dtLastTest },
                { "dtLastO2ABG", dtLastO2ABG },
                { "dTestResult", dTestResult },
                { "dOxygenFlowRates", dOxygenFlowRates },
                { "dtAcuteManifestation", dtAcuteManifestation },
                { "dtInitialTreatment", dtInitialTreatment },
                { "dtSymptomOnset", dtSymptomOnset },
                { "dtLastXRay", dtLastXRay },
                { "dtAssumedPostOpCare", dtAssumedPostOpCare },
                { "dtRelinquishedPostOpCare", dtRelinquishedPostOpCare },
                { "nInjuryStateId", nInjuryStateId },
                { "nInjuryCountryId", nInjuryCountryId }
            };
            this.Client.Execute("ClinicalProblems", "PUT", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Sends only the patient id to the UpdateSync route. What gets synchronised is decided
        /// there, and this call returns nothing.
        /// </summary>
        public void UpdateSync(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            this.Client.Execute("ClinicalProblems/UpdateSync", "PUT", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Changes one problem's injury date. The patient id travels with the problem id, as in
        /// Delete.
        /// </summary>
        public void UpdateInjuryDate(int nPatientId, int nCProblemID, DateTime dtInjury)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCProblemID", nCProblemID },
                { "dtInjury", dtInjury }
            };
            this.Client.Execute("ClinicalProblems/UpdateInjuryDate", "PUT", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Unlike UpdateInjuryDate, this sends no patient id and puts its date under the short key
        /// dt.
        /// </summary>
        public void UpdateEntryDate(int nCProblemID, DateTime dt)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCProblemID", nCProblemID },
                { "dt", dt }
            };
            this.Client.Execute("ClinicalProblems/UpdateEntryDate", "PUT", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Only the patient id goes with the bActive flag, so no single problem is named by this
        /// call.
        /// </summary>
        public void UpdateActiveProblemByPatientId(int nPatientId, bool bActive)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "bActive", bActive },
            };
            this.Client.Execute("ClinicalProblems/UpdateActiveProblemByPatientId", "PUT", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Both the patient id and the problem id are required, matching the pattern of the other
        /// delete methods.
        /// </summary>
        public void Delete(int nPatientId, int nCProblemID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCProblemID", nCProblemID },
            };
            this.Client.Execute("ClinicalProblems", "DELETE", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }
        #endregion
    }
}
