/*
 * Declares insert and update of nurse records, together with IDataAccessCacheObject.
 */
namespace JaltaLio.DataAccess
{
    public interface INurses : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strExternalId, bool bDisabled, int nNurseUserId, string strLicense, double dFeeToPatient, double dFeeToProvider, double dInsFeeToPatient, double dInsFeeToProvider, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strAltWkPhone, string strHomePhone, string strCellPhone, string strFax);
        /// <summary>
        /// Takes the same fields as Insert in the same order, with the nurse id first. The
        /// positional order of the many string and fee arguments must match.
        /// </summary>
        void Update(int nNurseID, string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strExternalId, bool bDisabled, int nNurseUserId, string strLicense, double dFeeToPatient, double dFeeToProvider, double dInsFeeToPatient, double dInsFeeToProvider, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strAltWkPhone, string strHomePhone, string strCellPhone, string strFax);
        /// <summary>
        /// Differs from Update by taking only dFeeToPatient of the four fee values and adding
        /// strNotes at the end. The other three fees therefore cannot be passed through this call.
        /// </summary>
        void UpdateDetails(int nNurseID, string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strExternalId, bool bDisabled, int nNurseUserId, string strLicense, double dFeeToPatient, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strAltWkPhone, string strHomePhone, string strCellPhone, string strFax, string strNotes);
    }
}
