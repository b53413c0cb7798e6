/*
 * Declares data access for procedures on a patient pre-certification: a list-view read, a one-row
 * read, update, delete and an AddProcedure that returns a DataRow. The tracing attribute strings
 * must match the parameter names they refer to.
 */
using JaltaLio.Tracing;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientPreCertificationProcedures : IDataAccessObject
    {
        #region Functions

        DataSet GetByPatientPreCertificationIdForListView(int nPatientPreCertificationId);
        DataRow GetByProcedureId(int nProcedureId);

        /// <summary>
        /// Besides the procedure's own fields, Update takes a list of procedure ids and a DataTable
        /// of diagnoses. Units are passed as a double.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientPreCertificationProcedureId, "nPatientPreCertificationProcedureId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientPreCertificationId, "nPatientPreCertificationId")]
        void Update(int nPatientPreCertificationProcedureId, int nPatientPreCertificationId, string strProcCode, int nDiagCode, string strDescription, string strModifier1,
            string strModifier2, string strModifier3, string strModifier4, double dUnits, string strShortDescription, List<int> listPrecertificationProceduresIds,
            DataTable dtDiagnoses);

        [TracingParameterReplace(TracingParameter.CurrentPatientPreCertificationProcedureId, "nPatientPreCertificationProcedureId")]
        void Delete(int nPatientPreCertificationProcedureId);

        /// <summary>
        /// Takes the pre-certification id, the patient id and a date, then a list of diagnosis
        /// strings and two DataTables, one of diagnoses and one of procedures. It carries no
        /// tracing attribute.
        /// </summary>
        DataRow AddProcedure(int nPreCertificationId, int nPatientId, System.DateTime dtPreCertificationDate, List<string> listPreCertDiag, DataTable dtDiagnoses, DataTable dtProcedures);
        #endregion
    }
}
