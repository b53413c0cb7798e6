/*
 * Wraps the Anesthesiologists routes of Client: Get reads the cached data set by name, and Insert,
 * Update and UpdateDetails each build a name/value dictionary and pass it to Client.Execute. Every
 * write then clears the "Anesthesiologists" cache entry, the same name Get passes to
 * GetDataSetByName. The keys come from nameof, so each key is the exact C# parameter name, and
 * renaming a parameter changes the key that is sent. The three writes share 22 fields in the same
 * order. Update adds the ID in front, and UpdateDetails adds notes and description at the end.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Anesthesiologists : DataAccessObject, IAnesthesiologists
    {
        /// <summary>
        /// Takes no parameters and returns whatever Client.GetDataSetByName gives for the
        /// "Anesthesiologists" name.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("Anesthesiologists");
        }

        /// <summary>
        /// Sends the 22 values with the POST verb and returns the int that Execute&lt;int&gt;
        /// yields; no ID is passed, so the call cannot target an existing row.
        /// </summary>
        public int Insert(string strLicense, string strPrefix, string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nAnesthesiologistUserId, string strAltWKPhone, string strHomePhone, string strCellPhone)
        {
            // Each key is the parameter's own name via nameof, for example the key for strZip4 is
            // "strZip4", so the receiving side must use these exact names.
            var parameters = new Dictionary<string, object>
            {
                { nameof(strLicense), strLicense },
                { nameof(strPrefix), strPrefix },
                { nameof(strSuffix), strSuffix },
                { nameof(strTitle), strTitle },
                { nameof(strFirstName), strFirstName },
                { nameof(strMiddle), strMiddle },
                { nameof(strLastName), strLastName },
                { nameof(strEmail), strEmail },
                { nameof(strUPIN), strUPIN },
                { nameof(strAddress), strAddress },
                { nameof(strCity), strCity },
                { nameof(strState), strState },
                { nameof(strZip), strZip },
                { nameof(strZip4), strZip4 },
                { nameof(strPhone), strPhone },
                { nameof(strFax), strFax },
                { nameof(strExternalId), strExternalId },
                { nameof(bDisabled), bDisabled },
                { nameof(nAnesthesiologistUserId), nAnesthesiologistUserId },
                { nameof(strAltWKPhone), strAltWKPhone },
                { nameof(strHomePhone), strHomePhone },
                { nameof(strCellPhone), strCellPhone }
            };

            // Execute runs before the cache is cleared; if it throws, ClearCache is never reached
            // and the method exits with the exception.
            var result = Client.Execute<int>("Anesthesiologists", "POST", parameters);

            // The null-conditional operator skips clearing when CacheClient is null, so the write
            // still completes without a cache.
            Client.CacheClient?.ClearCache("Anesthesiologists");

            // The result is kept in a local so it can be returned after the cache is cleared.
            return result;
        }

        /// <summary>
        /// Same fields as Insert with nAnesthesiologistID placed first, sent with PUT to the base
        /// route; it has no return value.
        /// </summary>
        public void Update(int nAnesthesiologistID, string strLicense, string strPrefix, string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nAnesthesiologistUserId, string strAltWKPhone, string strHomePhone, string strCellPhone)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nAnesthesiologistID), nAnesthesiologistID },
                { nameof(strLicense), strLicense },
                { nameof(strPrefix), strPrefix },
                { nameof(strSuffix), strSuffix },
                { nameof(strTitle), strTitle },
                { nameof(strFirstName), strFirstName },
                { nameof(strMiddle), strMiddle },
                { nameof(strLastName), strLastName },
                { nameof(strEmail), strEmail },
                { nameof(strUPIN), strUPIN },
                { nameof(strAddress), strAddress },
                { nameof(strCity), strCity },
                { nameof(strState), strState },
                { nameof(strZip), strZip },
                { nameof(strZip4), strZip4 },
                { nameof(strPhone), strPhone },
                { nameof(strFax), strFax },
                { nameof(strExternalId), strExternalId },
                { nameof(bDisabled), bDisabled },
                { nameof(nAnesthesiologistUserId), nAnesthesiologistUserId },
                { nameof(strAltWKPhone), strAltWKPhone },
                { nameof(strHomePhone), strHomePhone },
                { nameof(strCellPhone), strCellPhone }
            };

            // Unlike Insert, this uses the non-generic Execute because no value is read back.
            Client.Execute("Anesthesiologists", "PUT", parameters);

            Client.CacheClient?.ClearCache("Anesthesiologists");
        }

        /// <summary>
        /// Extends the Update field set with strNotes and strDescription and sends it to the
        /// separate "Anesthesiologists/UpdateDetails" route, so callers that need those two fields
        /// saved must use this method rather than Update.
        /// </summary>
        public void UpdateDetails(int nAnesthesiologistID, string strLicense, string strPrefix, string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nAnesthesiologistUserId, string strAltWKPhone, string strHomePhone, string strCellPhone, string strNotes, string strDescription)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nAnesthesiologistID), nAnesthesiologistID },
                { nameof(strLicense), strLicense },
                { nameof(strPrefix), strPrefix },
                { nameof(strSuffix), strSuffix },
                { nameof(strTitle), strTitle },
                { nameof(strFirstName), strFirstName },
                { nameof(strMiddle), strMiddle },
                { nameof(strLastName), strLastName },
                { nameof(strEmail), strEmail },
                { nameof(strUPIN), strUPIN },
                { nameof(strAddress), strAddress },
                { nameof(strCity), strCity },
                { nameof(strState), strState },
                { nameof(strZip), strZip },
                { nameof(strZip4), strZip4 },
                { nameof(strPhone), strPhone },
                { nameof(strFax), strFax },
                { nameof(strExternalId), strExternalId },
                { nameof(bDisabled), bDisabled },
                { nameof(nAnesthesiologistUserId), nAnesthesiologistUserId },
                { nameof(strAltWKPhone), strAltWKPhone },
                { nameof(strHomePhone), strHomePhone },
                { nameof(strCellPhone), strCellPhone },
                { nameof(strNotes), strNotes },
                { nameof(strDescription), strDescription }
            };

            Client.Execute("Anesthesiologists/UpdateDetails", "PUT", parameters);

            // Clears the same "Anesthesiologists" entry as the other writes, so a later Get does
            // not rely on data read before this change.
            Client.CacheClient?.ClearCache("Anesthesiologists");
        }
    }
}
