/*
 * Enrolls one patient by posting nPatientId to PatientAspire/Enroll and returns the DataSet the
 * Client produces from that call.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PatientAspire : DataAccessObject, IPatientAspire
    {
        public DataSet Enroll(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };
            return Client.GetDataSet("PatientAspire/Enroll", HttpMethods.POST, parameters);
        }
    }
}
