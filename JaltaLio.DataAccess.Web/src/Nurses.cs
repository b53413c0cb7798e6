/*
 * Reads and writes Nurses records through the Client inherited from DataAccessObject, using the
 * resource name "Nurses" as the route and the cache key. Each write method packs its arguments
 * into a dictionary keyed by the parameter names and sends it with POST or PUT. After the call
 * returns, the write clears the cache entry named "Nurses", which is the same name Get passes to
 * GetDataSetByName. No state is kept in the class between calls, so the methods can be called in
 * any order.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    /// <summary>
    /// Keeps no fields of its own; every call goes through Client, which this class gets from
    /// DataAccessObject.
    /// </summary>
    public class Nurses : DataAccessObject, INurses {
        /// <summary>
        /// Returns whatever DataSet the client gives for the name "Nurses", with no parameters or
        /// filtering.
        /// </summary>
        public DataSet Get() {
            // nameof yields the literal "Nurses", so renaming the class also changes the name used
            // here and in the cache clears below.
            return Client.GetDataSetByName($"{nameof(Nurses)}");
        }

        /// <summary>
        /// Creates a record from twenty-four values and returns the int the service sends back. It
        /// carries all four fee values, while UpdateDetails carries only dFeeToPatient.
        /// </summary>
        public int Insert(string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName,
                          string strEmail, string strExternalId, bool bDisabled, int nNurseUserId, string strLicense,
                          double dFeeToPatient, double dFeeToProvider, double dInsFeeToPatient, double dInsFeeToProvider,
                          string strAddress, string strCity, string strState, string strZip, string strZip4,
                          string strPhone, string strAltWkPhone, string strHomePhone, string strCellPhone, string strFax) {
            // Each key is the exact parameter name, and the values are boxed as they are passed,
            // including null strings. A duplicate key in this initializer would throw
            // ArgumentException when the dictionary is built.
            var parameters = new Dictionary<string, object> { { "strSuffix", strSuffix },
                                                               { "strTitle", strTitle },
                                                               { "strFirstName", strFirstName },
                                                               { "strMiddle", strMiddle },
                                                               { "strLastName", strLastName },
                                                               { "strEmail", strEmail },
                                                               { "strExternalId", strExternalId },
                                                               { "bDisabled", bDisabled },
                                                               { "nNurseUserId", nNurseUserId },
                                                               { "strLicense", strLicense },
                                                               { "dFeeToPatient", dFeeToPatient },
                                                               { "dFeeToProvider", dFeeToProvider },
                                                               { "dInsFeeToPatient", dInsFeeToPatient },
                                                               { "dInsFeeToProvider", dInsFeeToProvider },
                                                               { "strAddress", strAddress },
                                                               { "strCity", strCity },
                                                               { "strState", strState },
                                                               { "strZip", strZip },
                                                               { "strZip4", strZip4 },
                                                               { "strPhone", strPhone },
                                                               { "strAltWkPhone", strAltWkPhone },
                                                               { "strHomePhone", strHomePhone },
                                                               { "strCellPhone", strCellPhone },
                                                               { "strFax", strFax } };
            // The result is held in a local so that the cache clear can run before the method
            // returns.
            var result = Client.Execute<int>(nameof(Nurses), HttpMethods.POST, parameters);
            // If CacheClient is null, the null-conditional skips the clear. If Execute throws,
            // this line is never reached and the cache is left as it was.
            Client.CacheClient?.ClearCache($"{nameof(Nurses)}");
            // Returns the same value Execute produced, unchanged.
            return result;
        }

        /// <summary>
        /// Sends the same fields as Insert, plus nNurseID, with PUT to the plain "Nurses" route.
        /// Nothing is returned, so the caller gets no sign of whether a row matched.
        /// </summary>
        public void Update(int nNurseID, string strSuffix, string strTitle, string strFirstName, string strMiddle,
                           string strLastName, string strEmail, string strExternalId, bool bDisabled, int nNurseUserId,
                           string strLicense, double dFeeToPatient, double dFeeToProvider, double dInsFeeToPatient,
                           double dInsFeeToProvider, string strAddress, string strCity, string strState, string strZip,
                           string strZip4, string strPhone, string strAltWkPhone, string strHomePhone, string strCellPhone,
                           string strFax) {
            // nNurseID is added first. The other keys match Insert's keys one for one.
            var parameters = new Dictionary<string, object> { { "nNurseID", nNurseID },
                                                               { "strSuffix", strSuffix },
                                                              { "strTitle", strTitle },
                                                              { "strFirstName", strFirstName },
                                                              { "strMiddle", strMiddle },
                                                              { "strLastName", strLastName },
                                                              { "strEmail", strEmail },
                                                              { "strExternalId", strExternalId },
                                                              { "bDisabled", bDisabled },
                                                              { "nNurseUserId", nNurseUserId },
                                                              { "strLicense", strLicense },
                                                              { "dFeeToPatient", dFeeToPatient },
                                                              { "dFeeToProvider", dFeeToProvider },
                                                              { "dInsFeeToPatient", dInsFeeToPatient },
                                                              { "dInsFeeToProvider", dInsFeeToProvider },
                                                              { "strAddress", strAddress },
                                                              { "strCity", strCity },
                                                              { "strState", strState },
                                                              { "strZip", strZip },
                                                              { "strZip4", strZip4 },
                                                              { "strPhone", strPhone },
                                                              { "strAltWkPhone", strAltWkPhone },
                                                              { "strHomePhone", strHomePhone },
                                                              { "strCellPhone", strCellPhone },
                                                              { "strFax", strFax } };
            // This call uses the non-generic Execute, so any reply body is not read here.
            Client.Execute(nameof(Nurses), HttpMethods.PUT, parameters);
            // The clear comes after a successful PUT, so the next Get does not use the list cached
            // before this change.
            Client.CacheClient?.ClearCache($"{nameof(Nurses)}");
        }

        /// <summary>
        /// Unlike Update, this method leaves out dFeeToProvider, dInsFeeToPatient and
        /// dInsFeeToProvider and adds strNotes. It also targets the "Nurses/UpdateDetails" route
        /// instead of the plain one.
        /// </summary>
        public void UpdateDetails(int nNurseID, string strSuffix, string strTitle, string strFirstName, string strMiddle,
                                  string strLastName, string strEmail, string strExternalId, bool bDisabled, int nNurseUserId,
                                  string strLicense, double dFeeToPatient, string strAddress, string strCity, string strState,
                                  string strZip, string strZip4, string strPhone, string strAltWkPhone, string strHomePhone,
                                  string strCellPhone, string strFax, string strNotes) {
            // The trailing comma after the strNotes entry is allowed in C# initializers and adds
            // no entry.
            var parameters = new Dictionary<string, object> { { "nNurseID", nNurseID },
                                                               { "strSuffix", strSuffix },
                                                              { "strTitle", strTitle },
                                                              { "strFirstName", strFirstName },
                                                              { "strMiddle", strMiddle },
                                                              { "strLastName", strLastName },
                                                              { "strEmail", strEmail },
                                                              { "strExternalId", strExternalId },
                                                              { "bDisabled", bDisabled },
                                                              { "nNurseUserId", nNurseUserId },
                                                              { "strLicense", strLicense },
                                                              { "dFeeToPatient", dFeeToPatient },
                                                              { "strAddress", strAddress },
                                                              { "strCity", strCity },
                                                              { "strState", strState },
                                                              { "strZip", strZip },
                                                              { "strZip4", strZip4 },
                                                              { "strPhone", strPhone },
                                                              { "strAltWkPhone", strAltWkPhone },
                                                              { "strHomePhone", strHomePhone },
                                                              { "strCellPhone", strCellPhone },
                                                              { "strFax", strFax },
                                                              { "strNotes", strNotes },};
            // The sub-route is built by appending "/UpdateDetails" to the class name, giving
            // "Nurses/UpdateDetails".
            Client.Execute($"{nameof(Nurses)}/UpdateDetails", HttpMethods.PUT, parameters);
            // The cache is cleared under plain "Nurses", not under the sub-route, so it is the
            // same entry Get reads.
            Client.CacheClient?.ClearCache($"{nameof(Nurses)}");
        }
    }
}
