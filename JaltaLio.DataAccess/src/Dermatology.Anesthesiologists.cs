/*
 * Declares one insert and two update operations for anesthesiologist records, each tagged with
 * tracing attributes on the current anesthesiologist id. UpdateDetails takes the same arguments as
 * Update, in the same order, followed by notes and description.
 */
namespace JaltaLio.DataAccess
{
    using JaltaLio.Tracing;

    public interface IAnesthesiologists : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Insert has no id argument. Its attribute is TracingParameterSet with no parameter name,
        /// unlike the Replace attributes on Update and UpdateDetails.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentAnesthesiologistId)]
        int Insert(string strLicense, string strPrefix, string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nAnesthesiologistUserId, string strAltWKPhone, string strHomePhone, string strCellPhone);

        /// <summary>
        /// The quoted name is spelled exactly like Update's first argument, nAnesthesiologistID,
        /// including case. Renaming that argument calls for the same change to the string, here and
        /// on UpdateDetails.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentAnesthesiologistId, "nAnesthesiologistID")]
        void Update(int nAnesthesiologistID, string strLicense, string strPrefix, string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nAnesthesiologistUserId, string strAltWKPhone, string strHomePhone, string strCellPhone);

        [TracingParameterReplace(TracingParameter.CurrentAnesthesiologistId, "nAnesthesiologistID")]
        void UpdateDetails(int nAnesthesiologistID, string strLicense, string strPrefix, string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nAnesthesiologistUserId, string strAltWKPhone, string strHomePhone, string strCellPhone, string strNotes, string strDescription);
    }
}
