/*
 * Wraps the remote PatientChargeProcedures endpoints that handle the procedure lines of a patient
 * charge. Every method packs its arguments into a name-to-value dictionary whose keys repeat the
 * argument names, then hands it to the inherited Client with a route and an HTTP verb. Reads come
 * back as a DataSet, DataRow or int, and writes return nothing or an int. The class holds no
 * fields of its own, so calls need no set order. The insert methods take a charge id, while the
 * update, read and delete methods take a procedure line id.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PatientChargeProcedures : DataAccessObject, IPatientChargeProcedures
    {
        #region Public Members

        /// <summary>
        /// Reads every procedure line of one charge as a DataSet; the charge id is the only filter
        /// sent.
        /// </summary>
        public DataSet GetByPatientChargeIdForListView(int nPatientChargeId)
        {
            // Keys are the exact argument names. A key written twice in an initializer throws
            // ArgumentException when the dictionary is built, so each name may appear only once.
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId}
            };
            return Client.GetDataSet("PatientChargeProcedures/GetByPatientChargeIdForListView", "GET", parameters);
        }

        /// <summary>
        /// Posts a new procedure line and returns the int the endpoint answers with. Thirteen
        /// values go out, including nPlaceOfServiceId, which Update does not send.
        /// </summary>
        public int Insert(int nPatientChargeId, string strProcCode, string strDescription,
            string strModifier1, string strModifier2, string strModifier3, string strModifier4,
            int nDiagCode, double dUnits, double dPrice, bool bIsCopay, string strShortDescription, int nPlaceOfServiceId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId},
                {"strProcCode", strProcCode},
                {"strDescription", strDescription},
                {"strModifier1", strModifier1},
                {"strModifier2", strModifier2},
                {"strModifier3", strModifier3},
                {"strModifier4", strModifier4},
                {"nDiagCode", nDiagCode},
                {"dUnits", dUnits},
                {"dPrice", dPrice},
                {"bIsCopay", bIsCopay},
                {"strShortDescription", strShortDescription},
                {"nPlaceOfServiceId", nPlaceOfServiceId}
            };
            // POST on the bare route creates a line, Update uses PUT and Delete uses DELETE on the
            // same route, so the verb alone selects the action.
            return Client.Execute<int>("PatientChargeProcedures", "POST", parameters);
        }

        /// <summary>
        /// Creates lines from a precertification record instead of from explicit values; only the
        /// two ids are sent, so the line contents come from the endpoint.
        /// </summary>
        public int InsertFromPreCertification(int nPatientChargeId, int nPatientPrecertificationId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId},
                {"nPatientPrecertificationId", nPatientPrecertificationId}
            };
            return Client.Execute<int>("PatientChargeProcedures/InsertFromPreCertification", "POST", parameters);
        }

        /// <summary>
        /// Sends the same fields as Insert plus the procedure line id, but without
        /// nPlaceOfServiceId, so the place of service cannot be changed through this call.
        /// </summary>
        public void Update(int nPatientChargeId, int nPatientChargeProcedureId, string strProcCode, string strDescription,
            string strModifier1, string strModifier2, string strModifier3, string strModifier4,
            int nDiagCode, double dUnits, double dPrice, bool bIsCopay, string strShortDescription)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId},
                {"strProcCode", strProcCode},
                {"strDescription", strDescription},
                {"strModifier1", strModifier1},
                {"strModifier2", strModifier2},
                {"strModifier3", strModifier3},
                {"strModifier4", strModifier4},
                {"nDiagCode", nDiagCode},
                {"dUnits", dUnits},
                {"dPrice", dPrice},
                {"bIsCopay", bIsCopay},
                {"strShortDescription", strShortDescription},
                {"nPatientChargeProcedureId", nPatientChargeProcedureId}
            };
            Client.Execute("PatientChargeProcedures", "PUT", parameters);
        }

        /// <summary>
        /// Sends only the line id and the new diagnosis code, so a caller can change the diagnosis
        /// without re-sending the full field set that Update requires.
        /// </summary>
        public void UpdateDiagnosis(int nPatientChargeProcedureId, int nDiagCode)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeProcedureId", nPatientChargeProcedureId},
                {"nDiagCode", nDiagCode}
            };
            Client.Execute("PatientChargeProcedures/UpdateDiagnosis", "PUT", parameters);
        }

        public DataRow GetById(int nPatientChargeProcedureId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeProcedureId", nPatientChargeProcedureId}
            };
            return Client.GetDataRow("PatientChargeProcedures/GetById", "GET", parameters);
        }

        /// <summary>
        /// Uses Execute&lt;int&gt; rather than GetDataRow, so the caller gets the diagnosis code as
        /// a plain int without unpacking a row.
        /// </summary>
        public int GetDiagnosisById(int nPatientChargeProcedureId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeProcedureId", nPatientChargeProcedureId}
            };
            return Client.Execute<int>("PatientChargeProcedures/GetDiagnosisById", "GET", parameters);
        }

        /// <summary>
        /// Identifies the line by its own id alone; the charge id is not sent.
        /// </summary>
        public void Delete(int nPatientChargeProcedureId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeProcedureId", nPatientChargeProcedureId}
            };
            Client.Execute("PatientChargeProcedures", "DELETE", parameters);
        }

        #endregion
    }
}
