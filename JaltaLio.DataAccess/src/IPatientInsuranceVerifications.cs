/*
 * Declares storage of insurance verification exchanges. Insert saves the request and response text
 * and returns an id. Update records a result and an error message for that id, and the two getters
 * read the request and response back.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientInsuranceVerifications : IDataAccessObject
    {
        string GetRequestById(int PatientInsuranceVerificationId);
        string GetResponseById(int PatientInsuranceVerificationId);

        [TracingParameterSet(TracingParameter.CurrentPatientInsuranceVerificationId)]
        int Insert(string Request, string Response);

        [TracingParameterReplace(TracingParameter.CurrentPatientInsuranceVerificationId, "PatientInsuranceVerificationId")]
        void Update(int PatientInsuranceVerificationId, string Result, string ErrorMessage);
    }
}
