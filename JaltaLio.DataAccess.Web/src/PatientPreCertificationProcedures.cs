/*
 * Turns the procedure lines of a patient pre-certification into requests. Each method packs its
 * arguments into a name-to-value dictionary and hands it to Client with a route under
 * PatientPreCertificationProcedures and an HTTP verb string. Lookups return a DataSet or a
 * DataRow, Update and Delete return nothing, and AddProcedure posts and returns a DataRow. The
 * class declares no fields, so no state carries from one call to the next and the methods can be
 * called in any order.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

namespace JaltaLio.DataAccess.Web
{
    public class PatientPreCertificationProcedures : DataAccessObject, IPatientPreCertificationProcedures
    {
        #region IPatientPreCertificationProcedures Members

        public DataSet GetByPatientPreCertificationIdForListView(int nPatientPreCertificationId)
        {
            var dic = new Dictionary<string, object> { { "nPatientPreCertificationId", nPatientPreCertificationId } };
            return Client.GetDataSet("PatientPreCertificationProcedures/GetByPatientPreCertificationIdForListView", "GET", dic);
        }

        public DataRow GetByProcedureId(int nProcedureId)
        {
            var dic = new Dictionary<string, object> { { "nProcedureId", nProcedureId } };
            return Client.GetDataRow("PatientPreCertificationProcedures/GetByProcedureId", "GET", dic);
        }

        public void Update(int nPatientPreCertificationProcedureId, int nPatientPreCertificationId, string strProcCode, int nDiagCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4, double dUnits, string strShortDescription, List<int> listPrecertificationProceduresIds, DataTable dtDiagnoses)
        {
            // Every argument goes under a key spelled like its parameter, including the id list
            // and the diagnoses table. Those two are placed in the dictionary by reference, with
            // no null check here. A collection initializer adds keys with Dictionary.Add, so a
            // repeated key would throw ArgumentException while the dictionary is built. Update and
            // Delete share the bare route and differ only by verb.
            var dic = new Dictionary<string, object> { { "nPatientPreCertificationProcedureId", nPatientPreCertificationProcedureId },{ "nPatientPreCertificationId", nPatientPreCertificationId },{ "strProcCode", strProcCode },{ "nDiagCode", nDiagCode },{ "strDescription", strDescription },{ "strModifier1", strModifier1 },{ "strModifier2", strModifier2 },{ "strModifier3", strModifier3 },{ "strModifier4", strModifier4 },{ "dUnits", dUnits },{ "strShortDescription", strShortDescription },{ "listPrecertificationProceduresIds", listPrecertificationProceduresIds }, {"dtDiagnoses", dtDiagnoses } };
            Client.Execute("PatientPreCertificationProcedures", "PUT", dic);
        }

        public void Delete(int nPatientPreCertificationProcedureId)
        {
            var dic = new Dictionary<string, object> { { "nPatientPreCertificationProcedureId", nPatientPreCertificationProcedureId } };
            Client.Execute("PatientPreCertificationProcedures", "DELETE", dic);
        }

        public DataRow AddProcedure(int nPreCertificationId, int nPatientId, System.DateTime dtPreCertificationDate, List<string> listPreCertDiag, DataTable dtDiagnoses, DataTable dtProcedures)
        {
            // AddProcedure posts to its own sub-route, not the bare one. Its id key is
            // nPreCertificationId, where Update uses nPatientPreCertificationId. The DataRow
            // returned is whatever Client.GetDataRow yields for this request.
            var dic = new Dictionary<string, object> { { "nPreCertificationId", nPreCertificationId }, { "nPatientId", nPatientId }, { "dtPreCertificationDate", dtPreCertificationDate }, { "listPreCertDiag", listPreCertDiag }, { "dtDiagnoses", dtDiagnoses }, { "dtProcedures", dtProcedures } };
            return Client.GetDataRow("PatientPreCertificationProcedures/AddProcedure", "POST", dic);
        }

        #endregion
    }
}
