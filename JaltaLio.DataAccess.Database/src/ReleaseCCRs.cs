/*
 * Writes one row tying a release history id and patient id to the CCR text sent with that release,
 * through the shared client's parameterized Execute.
 */
using JaltaLio.DataAccess.Database.Common;
using JaltaLio.Log;
using JaltaLio.Tracing;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class ReleaseCCRs : DataAccessObject, IReleaseCCRs
    {
        /// <summary>
        /// A null strCCR goes to the client as a null parameter value.
        /// </summary>
        public void Insert(int nReleaseHistoryId, int nPatientId, string strCCR)
        {
            string strSQL =
                "INSERT INTO ReleaseCCRs (ReleaseHistoryId, PatientId, CCRText) VALUES (?releasehistoryid,?patientid,?ccr)";
            var args = new Dictionary<string, object>()
            {
                {"?releasehistoryid", nReleaseHistoryId},
                {"?patientid", nPatientId},
                {"?ccr", strCCR}
            };
            this.Client.Execute(strSQL, args);
        }
    }
}
