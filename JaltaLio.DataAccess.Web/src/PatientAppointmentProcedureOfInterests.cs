/*
 * Looks up and inserts procedure-of-interest rows for a patient appointment. The reads return
 * either a DataSet or a single int from GET routes. InsertInfo posts the appointment, procedure
 * category and treatment plan ids and returns the int the service sends back. Every method builds
 * a fresh argument dictionary, and no state is kept between calls.
 */
namespace JaltaLio.DataAccess.Web
{
    using System.Collections.Generic;
    using System.Data;

    public class PatientAppointmentProcedureOfInterests : DataAccessObject, IPatientAppointmentProcedureOfInterests
    {
        #region SelectMethod
        public DataSet GetByPatientApptId(int nPatientAppointmentId)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientAppointmentId", nPatientAppointmentId }
            };
            return Client.GetDataSet("PatientAppointmentProcedureOfInterests/GetByPatientApptId", "GET", dictArgs);
        }

        public int GetPatientTreatmentPlanIdByPatientApptId(int nPatientAppointmentId)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientAppointmentId", nPatientAppointmentId }
            };
            // Only the appointment id is sent, and the single int result is returned exactly as
            // the service gives it.
            return Client.Execute<int>("PatientAppointmentProcedureOfInterests/GetPatientTreatmentPlanIdByPatientApptId", "GET", dictArgs);
        }

        public int GetIdByPatientApptId(int nPatientAppointmentId, int nProcedureCategoryId)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientAppointmentId", nPatientAppointmentId },
                { "nProcedureCategoryId", nProcedureCategoryId }
            };
            // This takes the same appointment and category pair that InsertInfo sends, and returns
            // one int for that pair.
            return Client.Execute<int>("PatientAppointmentProcedureOfInterests/GetIdByPatientApptId", "GET", dictArgs);
        }

        public int InsertInfo(int nPatientAppointmentId, int nProcedureCategoryId, int nPatientTreatmentPlanId)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientAppointmentId", nPatientAppointmentId },
                { "nProcedureCategoryId", nProcedureCategoryId },
                { "nPatientTreatmentPlanId", nPatientTreatmentPlanId }
            };
            // It uses POST on its own InsertInfo sub-route rather than the bare route. The
            // treatment plan id is sent as given, and this method does not check it.
            return Client.Execute<int>("PatientAppointmentProcedureOfInterests/InsertInfo", "POST", dictArgs);
        }

        #endregion
    }
}
