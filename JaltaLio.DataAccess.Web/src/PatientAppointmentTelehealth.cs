/*
 * Reads or starts the telehealth record for one patient appointment. Both methods send
 * nPatientAppointmentId to the shared Client and return a single DataRow.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PatientAppointmentTelehealth : DataAccessObject, IPatientAppointmentTelehealth
    {
        public DataRow GetByPatientAppointmentId(int nPatientAppointmentId)
        {
            var parameters = new Dictionary<string, object> {
                { "nPatientAppointmentId", nPatientAppointmentId }
            };
            return Client.GetDataRow("PatientAppointmentTelehealth/GetByPatientAppointmentId", HttpMethods.GET, parameters);
        }

        /// <summary>
        /// Same parameter and the same HTTP GET as the read above; only the resource path differs
        /// between the two methods.
        /// </summary>
        public DataRow StartByPatientAppointmentId(int nPatientAppointmentId)
        {
            var parameters = new Dictionary<string, object> {
                { "nPatientAppointmentId", nPatientAppointmentId }
            };
            return Client.GetDataRow("PatientAppointmentTelehealth/StartByPatientAppointmentId", HttpMethods.GET, parameters);
        }
    }
}
