/*
 * Declares reads of claim-processing records, looked up by record id or by patient bill id, with
 * the request and response texts read separately as strings.
 */
using JaltaLio.Tracing;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPatientBillsClaimProcessing : IDataAccessObject
    {
        DataRow GetById(int nPatientBillsClaimProcessingId);
        string GetRequestById(int nPatientBillsClaimProcessingId);
        string GetResponseById(int nPatientBillsClaimProcessingId);
        DataSet GetByPatientBillId(int nPatientBillId, bool bIncludeSecondaryTables);
    }
}
