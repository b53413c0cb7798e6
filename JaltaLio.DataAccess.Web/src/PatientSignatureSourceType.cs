/*
 * Returns the signature source type set through Client.GetDataSetByName, passing no arguments.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    public class PatientSignatureSourceType : DataAccessObject, IPatientSignatureSourceType, IDataAccessCacheObject {
        public DataSet Get() {
            return Client.GetDataSetByName("PatientSignatureSourceType");
        }
    }
}
