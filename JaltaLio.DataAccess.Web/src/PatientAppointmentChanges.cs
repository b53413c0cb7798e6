/*
 * Reads and records change entries for an appointment, with every call keyed by the appointment
 * id.
 */
namespace JaltaLio.DataAccess.Web
{
    using System.Collections.Generic;
    using System.Data;

    public class PatientAppointmentChanges : DataAccessObject, IPatientAppointmentChanges
    {
        #region SelectMethod

        public DataSet GetByApptId(int nApptId)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nApptId", nApptId }
            };
            return Client.GetDataSet("PatientAppointmentChanges/GetByApptId", "GET", dictArgs);
        }

        /// <summary>
        /// bIsSync defaults to false and is always put in the dictionary, so callers that omit it
        /// still send an explicit false. The computer and user names go through as given, null
        /// included.
        /// </summary>
        public void Insert(int nApptId, bool bDeleted, string strComputerName, string strUserName, bool bIsSync = false)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nApptId", nApptId },
                { "bDeleted", bDeleted },
                { "strComputerName", strComputerName },
                { "strUserName", strUserName },
                { "bIsSync", bIsSync }
            };
            Client.Execute("PatientAppointmentChanges", "POST", dictArgs);
        }
        #endregion
    }
}
