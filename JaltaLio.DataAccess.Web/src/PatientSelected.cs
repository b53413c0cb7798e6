/*
 * Fetches one DataRow for a patient id from the inherited Client, using the
 * "PatientSelected/GetByPatientId" path with a GET verb.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    public class PatientSelected : DataAccessObject, IPatientSelected {

        public DataRow GetByPatientId(int nPatientId) {
            return Client.GetDataRow("PatientSelected/GetByPatientId", "GET", new Dictionary<string, object> {
                { "nPatientId", nPatientId }
            });
        }

    }
}
