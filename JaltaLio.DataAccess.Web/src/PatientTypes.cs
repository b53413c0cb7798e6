/*
 * Reads and edits the patient type list through the PatientTypes route while keeping the client
 * cache in step with it. Get fetches the list by name, and Insert, Update and Delete each send
 * their change, then ask CacheClient to drop the "PatientTypes" entry. That way a later Get is not
 * handed the list that was cached before the edit.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    public class PatientTypes : DataAccessObject, IPatientTypes, IDataAccessCacheObject
    {
        public DataSet Get()
        {
            // Takes no arguments: the set is requested by the name "PatientTypes", the same name
            // the write methods clear.
            return Client.GetDataSetByName("PatientTypes");
        }


        public Int32 Insert(String strLabel,Boolean bDisabled,Boolean bMedicationReconciliation,String strExternalID)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("strLabel",strLabel);
            dict.Add("bDisabled",bDisabled);
            dict.Add("bMedicationReconciliation",bMedicationReconciliation);
            dict.Add("strExternalID",strExternalID);
            Int32 nRetVal =  Client.Execute<Int32>(@"PatientTypes", "POST", dict, WebExecuteType.Loud);
            // The cache is cleared only after Execute returns, so if Execute throws, the cached
            // entry stays as it was. The ?. operator skips clearing when CacheClient is null, and
            // the new id is captured first so it can be returned afterwards.
            Client.CacheClient?.ClearCache("PatientTypes", null);
            return nRetVal;
        }


        public void Update(Int32 nPatientTypeId,String strLabel,Boolean bDisabled,Boolean bMedicationReconciliation)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientTypeId",nPatientTypeId);
            dict.Add("strLabel",strLabel);
            dict.Add("bDisabled",bDisabled);
            dict.Add("bMedicationReconciliation",bMedicationReconciliation);
            Client.Execute(@"PatientTypes", "PUT", dict);
            Client.CacheClient?.ClearCache("PatientTypes", null);
        }


        public void Delete(Int32 nPatientTypeId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientTypeId",nPatientTypeId);
            Client.Execute(@"PatientTypes", "DELETE", dict);
            Client.CacheClient?.ClearCache("PatientTypes", null);
        }
    }
}
