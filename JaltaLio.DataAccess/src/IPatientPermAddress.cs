/*
 * Declares the update of a patient's permanent address and phones in one call. A changed bool
 * array accompanies the values, and the trace value is tied to nPatientId.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientPermAddress : IDataAccessObject
    {
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strPermPhone, string strAltPhone,
            string strCountry, string strPermPhoneIntl, string strAltPhoneIntl, bool[] changed);
    }
}
