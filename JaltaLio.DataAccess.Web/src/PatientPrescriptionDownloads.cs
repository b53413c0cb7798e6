/*
 * Records and reads prescription-download entries per patient through Client. Insert posts and
 * Update puts the same two keys, nPatientId and dtEntryDate, to one route, and GetByDate reads a
 * DataSet.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

namespace JaltaLio.DataAccess.Web
{
    public class PatientPrescriptionDownloads : DataAccessObject, IPatientPrescriptionDownloads
    {
        #region IPatientPrescriptionDownloads Members

        public DataSet GetByDate()
        {
            // No argument dictionary is built here; this uses the Client.GetDataSet form that
            // takes only a route and a verb.
            return Client.GetDataSet("PatientPrescriptionDownloads/GetByDate", "GET");
        }

        public void Insert(int nPatientId, System.DateTime dtEntryDate)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId },{ "dtEntryDate", dtEntryDate } };
            Client.Execute("PatientPrescriptionDownloads", "POST", dic);
        }

        public void Update(int nPatientId, System.DateTime dtEntryDate)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId },{ "dtEntryDate", dtEntryDate } };
            Client.Execute("PatientPrescriptionDownloads", "PUT", dic);
        }

        #endregion
    }
}
