/*
 * Tracks which procedure categories are marked for a patient, through Client. Insert and Delete
 * add or remove one row, each keyed by patient id and category id. Update sends a selected id list
 * and a not-selected id list, together with the computer and user names, in one PUT. The reads
 * return list-view DataSets, one of them unfiltered, and an existence check returns a bool.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

namespace JaltaLio.DataAccess.Web
{
    public class PatientProceduresOfInterest2 : DataAccessObject, IPatientProceduresOfInterest2
    {
        #region IPatientProceduresOfInterest2 Members

        public int Insert(int nPatientId, int nProcedureCategoryId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "nProcedureCategoryId", nProcedureCategoryId } };
            return Client.Execute<int>("PatientProceduresOfInterest2", "POST", dic);
        }

        public void Delete(int nPatientId, int nProcedureCategoryId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "nProcedureCategoryId", nProcedureCategoryId } };
            Client.Execute("PatientProceduresOfInterest2", "DELETE", dic);
        }
        
        public DataSet GetForListView()
        {
            // An empty dictionary is passed rather than none, so this unfiltered read uses the
            // same GetDataSet form as the patient-filtered reads.
            var dic = new Dictionary<string, object>();
            return Client.GetDataSet("PatientProceduresOfInterest2/GetForListView", "GET", dic);
        }

        public DataSet GetByPatientForListView(int nPatientId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }};
            return Client.GetDataSet("PatientProceduresOfInterest2/GetByPatientForListView", "GET", dic);
        }

        public DataSet GetByPatientForCheckListView(int nPatientId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId } };
            return Client.GetDataSet("PatientProceduresOfInterest2/GetByPatientForCheckListView", "GET", dic);
        }

        public bool ExistsByPatientAndProcedureCategory(int nPatientId, int nProcedureCategoryId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "nProcedureCategoryId", nProcedureCategoryId } };
            // Existence is answered by Client.Execute<bool> from a GET carrying both ids. Callers
            // can test with this before calling Insert.
            return Client.Execute<bool>("PatientProceduresOfInterest2/ExistsByPatientAndProcedureCategory", "GET", dic);
        }

        public void Update(List<int> nProcedureSelectedIds, List<int> nProcedureNotSelectedIds, int nPatientId, string strComputerName, string strUserName)
        {
            // Both id lists go into the dictionary as given. Nothing here checks that an id
            // appears in only one list, or that either list is non-null.
            var dic = new Dictionary<string, object> { { "nProcedureSelectedIds", nProcedureSelectedIds }, { "nProcedureNotSelectedIds", nProcedureNotSelectedIds }, {"nPatientId", nPatientId }, { "strComputerName", strComputerName }, { "strUserName", strUserName } };
            Client.Execute("PatientProceduresOfInterest2", "PUT", dic);
        }
        #endregion
    }
}
