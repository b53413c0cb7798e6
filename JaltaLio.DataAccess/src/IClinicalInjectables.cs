/*
 * Declares the data-access contract for a patient's injectable treatment records. Their id scopes
 * the lot and injection-site interfaces and the combined read
 * GetLotsAndInjectionSitesByPatientForListViews. Besides list, combo and row reads, it exposes the
 * last id per patient and a storage id, plus small updates keyed by record id alone.
 */
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalInjectables : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataSet GetByPatientForComboBox(int nPatientId);
        DataSet GetInfoById(int nCInjectableID);
        DataRow GetById(int nCInjectableID);
        int GetLastIdByPatientId(int nPatientId);
        int GetStorageIdById(int nCInjectableID);
        DataSet GetLotsAndInjectionSitesByPatientForListViews(int nPatientId, int nCInjectableID);

        /// <summary>
        /// Of these members, only Insert takes nImageId; Update has no image argument.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalInjectableId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, System.DateTime dtEntry, string strInjectable, int nImageId);

        [TracingParameterReplace(TracingParameter.CurrentClinicalInjectableId, "nCInjectableID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nCInjectableID, System.DateTime dtEntry, string strInjectable);

        /// <summary>
        /// UpdateLastToolUsed and UpdateNotResize take only the record id, so their tracing
        /// attributes replace that id and not the patient id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalInjectableId, "nCInjectableID")]
        void UpdateLastToolUsed(int nCInjectableID, int nLastToolUsed);

        [TracingParameterReplace(TracingParameter.CurrentClinicalInjectableId, "nCInjectableID")]
        void UpdateNotResize(int nCInjectableID);

        [TracingParameterReplace(TracingParameter.CurrentClinicalInjectableId, "nCInjectableID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCInjectableID);
    }
}
