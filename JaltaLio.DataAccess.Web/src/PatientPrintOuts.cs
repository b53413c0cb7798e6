/*
 * Creates, deletes and looks up printouts tied to a patient, a document template and a related
 * object through Client. Insert posts the four ids and returns the int from Client.Execute<int>.
 * Delete and GetById use the bare PatientPrintOuts route with DELETE and GET, and the patient list
 * view reads from its own sub-route.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PatientPrintOuts : DataAccessObject, IPatientPrintOuts
    {
        #region IPatientPrintOuts Members

        public int Insert(int nPatientId, int nDocumentTemplateId, int nTemplateType, int nRelatedObjectId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "nDocumentTemplateId", nDocumentTemplateId }, { "nTemplateType", nTemplateType }, { "nRelatedObjectId", nRelatedObjectId } };            
            return Client.Execute<int>("PatientPrintOuts", "POST", dic);
        }
        
        public void Delete(int nPatientId, int nPrintOutId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "nPrintOutId", nPrintOutId } };
            Client.Execute("PatientPrintOuts", "DELETE", dic);
        }

        public DataRow GetById(int nPrintoutId)
        {
            var dic = new Dictionary<string, object> { { "nPrintoutId", nPrintoutId }};
            // GetById is the only read here that uses the bare route. It sends nPrintoutId with a
            // lowercase o, where Delete sends nPrintOutId, and Client receives the keys exactly as
            // spelled.
            return Client.GetDataRow("PatientPrintOuts", "GET", dic);
        }

        public DataSet GetByPatientForListView(int nPatientId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId } };
            return Client.GetDataSet("PatientPrintOuts/GetByPatientForListView", "GET", dic);
        }

        #endregion
    }
}
