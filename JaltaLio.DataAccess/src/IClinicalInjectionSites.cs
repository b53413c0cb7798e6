/*
 * Declares the data-access contract for injection sites under one injectable of a patient. Reads,
 * the last-id lookup and every write take nCInjectableID along with the patient id, except
 * GetById.
 */
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalInjectionSites : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId, int nCInjectableID);
        DataRow GetById(int nCInjectionSiteID);
        int GetLastIdByPatientId(int nPatientId, int nCInjectableID);

        [TracingParameterSet(TracingParameter.CurrentClinicalInjectionSiteId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, int nCInjectableID, int nCInjectableLotID, string strSite, double dUnits, string strComments);
        
        [TracingParameterReplace(TracingParameter.CurrentClinicalInjectionSiteId, "nCInjectionSiteID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nCInjectionSiteID, int nPatientId, int nCInjectableID, int nCInjectableLotID, string strSite, double dUnits, string strComments);
        
        /// <summary>
        /// Delete also takes nCInjectableID, which no tracing attribute names.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalInjectionSiteId, "nCInjectionSiteID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCInjectionSiteID, int nCInjectableID);
    }
}
