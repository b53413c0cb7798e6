/*
 * Wraps four lookups of claim-processing records behind the shared Client. Each method packs its
 * parameters into a name-keyed dictionary and issues a GET request. A single record comes back as
 * a DataRow, its stored request and response text as strings, and all records for a bill as a
 * DataSet.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PatientBillsClaimProcessing : DataAccessObject, IPatientBillsClaimProcessing
    {
        public DataRow GetById(int nPatientBillsClaimProcessingId)
        {
            // The key comes from nameof, so it is the parameter name
            // nPatientBillsClaimProcessingId itself, and renaming the parameter changes the key
            // that is sent.
            var args = new Dictionary<string, object>
            {
                { nameof(nPatientBillsClaimProcessingId), nPatientBillsClaimProcessingId }
            };

            return Client.GetDataRow("PatientBillsClaimProcessing", "GET", args);
        }
        public string GetRequestById(int nPatientBillsClaimProcessingId)
        {
            var args = new Dictionary<string, object>
            {
                { nameof(nPatientBillsClaimProcessingId), nPatientBillsClaimProcessingId }
            };

            return Client.Execute<string>("PatientBillsClaimProcessing/GetRequestById", "GET", args);
        }
        public string GetResponseById(int nPatientBillsClaimProcessingId)
        {
            var args = new Dictionary<string, object>
            {
                { nameof(nPatientBillsClaimProcessingId), nPatientBillsClaimProcessingId }
            };

            return Client.Execute<string>("PatientBillsClaimProcessing/GetResponseById", "GET", args);
        }
        public DataSet GetByPatientBillId(int nPatientBillId, bool bIncludeSecondaryTables)
        {
            // bIncludeSecondaryTables is passed through unchanged, and the returned DataSet holds
            // whatever tables the service sends back for it.
            var args = new Dictionary<string, object>
            {
                { nameof(nPatientBillId), nPatientBillId },
                { nameof(bIncludeSecondaryTables), bIncludeSecondaryTables }
            };

            return Client.GetDataSet("PatientBillsClaimProcessing/GetByPatientBillId", "GET", args);
        }
    }
}
