/*
 * Reads and maintains the PatientTypes lookup table. Get serves the whole table through the
 * Client's named data-set cache, while the label and id lookups query directly. Every write
 * (Insert, Update, Delete) ends by refreshing that cached data set and clearing the optional cache
 * client, so later Get calls see the change. Delete is a soft delete that only sets Disabled.
 */
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess;
using JaltaLio.Storage;

namespace JaltaLio.DataAccess.Database
{
    public class PatientTypes : DataAccessObject, IPatientTypes, IDataAccessCacheObject
    {
        public PatientTypes() { }

        public DataSet Get()
        {
            return Client.GetDataSetByName("PatientTypes");
        }

        public int GetIdByLabel(string strLabel)
        {
            string strSQL = "SELECT PatientTypeId FROM PatientTypes WHERE Label=?Label";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?Label", strLabel }
            };

            // The label must match exactly. Whatever Client.GetValue<int> gives when no label
            // matches is returned unchanged, so callers must handle that case.
            return Client.GetValue<int>(strSQL, strSQLParams);
        }

        public string GetLabelById(int nPatientTypeId)
        {
            string strSQL = "SELECT Label FROM PatientTypes WHERE PatientTypeId=?PatientTypeId";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?PatientTypeId", nPatientTypeId }
            };

            return Client.GetValue<string>(strSQL, strSQLParams);
        }

        public int Insert(string strLabel, bool bDisabled, bool bMedicationReconciliation, string strExternalID)
        {
            string strSQL = "INSERT INTO PatientTypes (Label, Disabled, MedicationReconciliation, ExternalId) VALUES ( ?label, ?disabled, ?MedicationReconciliation, ?externalid)";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?label", strLabel},
                {"?disabled", bDisabled},
                {"?MedicationReconciliation", bMedicationReconciliation},
                {"?externalid", strExternalID}
            };

            // ExternalId is set only here; Update leaves it as it was.
            var nRetVal = Client.Execute(strSQL, strSQLParams);
            Client.DataSetCaching.Update("PatientTypes");
            Client.CacheClient?.ClearCache("PatientTypes");
            return nRetVal;
        }

        public void Update(int nPatientTypeId, string strLabel, bool bDisabled, bool bMedicationReconciliation)
        {
            string strSQL = "UPDATE PatientTypes SET Label=?label, Disabled=?disabled, MedicationReconciliation = ?MedicationReconciliation WHERE PatientTypeId=?patienttypeid";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?label", strLabel},
                {"?disabled", bDisabled},
                {"?patienttypeid", nPatientTypeId },
                {"?MedicationReconciliation", bMedicationReconciliation}
            };

            // The old label must be read before the UPDATE runs, or it would already be the new
            // label. It is handed with the new label to
            // Client.PatientPersonalInfo.UpdatePatientType before the type row itself changes.
            string strOriginalLabel = GetLabelById(nPatientTypeId);

            Client.PatientPersonalInfo.UpdatePatientType(strOriginalLabel, strLabel);

            Client.Execute(strSQL, strSQLParams);
            Client.DataSetCaching.Update("PatientTypes");
            Client.CacheClient?.ClearCache("PatientTypes");

        }

        public void Delete(int nPatientTypeId)
        {
            // The row stays in place, so GetIdByLabel and GetLabelById still resolve a deleted
            // type.
            string strSQL = "UPDATE PatientTypes SET Disabled = 1 WHERE PatientTypeId=?patienttypeid";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?patienttypeid", nPatientTypeId }
            };

            Client.Execute(strSQL, strSQLParams);
            Client.DataSetCaching.Update("PatientTypes");
            Client.CacheClient?.ClearCache("PatientTypes");

        }
    }
}
