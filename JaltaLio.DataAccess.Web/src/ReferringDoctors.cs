/*
 * Wraps the ReferringDoctors web resource. Get reads the full set by name, and Insert, Update,
 * UpdateRecipient and Merge each build a dictionary of field-name constants to values and send it
 * to the shared route or a sub-route of it. Each write clears the cache entry stored under that
 * resource name, but only after the call returns. Update and Insert send the same fields apart
 * from the record id, so a field added to one usually needs adding to the other.
 */
using System.Collections.Generic;
using System.Data;
using static JaltaLio.DataAccess.Web.Common.WebDataAccessUtility;
namespace JaltaLio.DataAccess.Web {
    /// <summary>
    /// The Client used by every method comes from DataAccessObject.
    /// </summary>
    public class ReferringDoctors : DataAccessObject, IReferringDoctors  {
        /// <summary>
        /// Reads the whole ReferringDoctors set under the resource name that every write method
        /// later clears from the cache.
        /// </summary>
        public DataSet Get() { return Client.GetDataSetByName(DB_SP_REFERRINGDOCTORS); } 
        ///<summary>
        ///Insert record into ReferringDoctors DB table.
        ///</summary>
        ///<param name="strName">Name</param>
        ///<param name="strExternalId">ExternalId</param>
        ///<param name="strEmail">Email</param>
        ///<param name="strUPIN">UPIN</param>
        ///<param name="strAddress">Address</param>
        ///<param name="strCity">City</param>
        ///<param name="strState">State</param>
        ///<param name="strZip">Zip</param>
        ///<param name="strZip4">Zip4</param>
        ///<param name="strPhone">Phone</param>
        ///<param name="strFax">Fax</param>
        ///<param name="bDisabled">Disabled</param>
        ///<param name="strFirstName">First</param>
        ///<param name="strMI">MI</param>
        ///<param name="strLastName">Last</param>
        ///<param name="strNPI">NPI</param>
        ///<param name="strCellPhone">CellPhone</param>
        ///<param name="strHomePhone">HomePhone</param>
        ///<param name="strAltWkPhone">AltWkPhone</param>
        ///<param name="strNotes">Notes</param>
        ///<param name="strPagerPhone">PagerPhone</param>
        ///<param name="bPrimarycarePhysician">PrimarycarePhysician</param>
        ///<param name="nSupervisingReferringDoctorId">SupervisingReferringDoctorId</param>
        ///<param name="nTaxonomyId">nTaxonomyId</param>
        public int Insert(string strName, string strExternalId, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, string strFirstName, string strMI, string strLastName, string strNPI, string strCellPhone, string strHomePhone, string strAltWkPhone, string strNotes, string strPagerPhone, bool bPrimarycarePhysician, int nSupervisingReferringDoctorId, int nCountryId, int nTaxonomyId) {
            // Builds 25 entries, one per parameter, in parameter order. nCountryId is sent here
            // even though the summary above does not list it. Ids and flags go in as int and bool
            // values, and the strings go in as given, nulls included.
            var postData = new Dictionary<string, object>() {
                { FIELD_REFERRINGDOCTORS_STRNAME, strName },
                { FIELD_REFERRINGDOCTORS_STREXTERNALID, strExternalId },
                { FIELD_REFERRINGDOCTORS_STREMAIL, strEmail },
                { FIELD_REFERRINGDOCTORS_STRUPIN, strUPIN },
                { FIELD_REFERRINGDOCTORS_STRADDRESS, strAddress },
                { FIELD_REFERRINGDOCTORS_STRCITY, strCity },
                { FIELD_REFERRINGDOCTORS_STRSTATE, strState },
                { FIELD_REFERRINGDOCTORS_STRZIP, strZip },
                { FIELD_REFERRINGDOCTORS_STRZIP4, strZip4 },
                { FIELD_REFERRINGDOCTORS_STRPHONE, strPhone },
                { FIELD_REFERRINGDOCTORS_STRFAX, strFax },
                { FIELD_REFERRINGDOCTORS_BDISABLED, bDisabled },
                { FIELD_REFERRINGDOCTORS_STRFIRSTNAME, strFirstName },
                { FIELD_REFERRINGDOCTORS_STRMI, strMI },
                { FIELD_REFERRINGDOCTORS_STRLASTNAME, strLastName },
                { FIELD_REFERRINGDOCTORS_STRNPI, strNPI },
                { FIELD_REFERRINGDOCTORS_STRCELLPHONE, strCellPhone },
                { FIELD_REFERRINGDOCTORS_STRHOMEPHONE, strHomePhone },
                { FIELD_REFERRINGDOCTORS_STRALTWKPHONE, strAltWkPhone },
                { FIELD_REFERRINGDOCTORS_STRNOTES, strNotes },
                { FIELD_REFERRINGDOCTORS_STRPAGERPHONE, strPagerPhone },
                { FIELD_REFERRINGDOCTORS_BPRIMARYCAREPHYSICIAN, bPrimarycarePhysician },
                { FIELD_REFERRINGDOCTORS_NSUPERVISINGREFERRINGDOCTORID, nSupervisingReferringDoctorId },
                { FIELD_REFERRINGDOCTORS_NCOUNTRYID, nCountryId },
                { FIELD_REFERRINGDOCTORS_NTAXONOMYID, nTaxonomyId }
            };

            // POST to the base route. The integer returned is whatever the endpoint replies with,
            // and this method passes it through unchanged.
            int result = Client.Execute<int>(DB_SP_REFERRINGDOCTORS, "POST", postData);
            // Clearing after the write means a later Get under this name cannot reuse a cached
            // copy that lacks the new row. If Execute throws, this line is never reached.
            Client.CacheClient?.ClearCache(DB_SP_REFERRINGDOCTORS);

            // Returned only after the cache has been cleared, so callers that read right away see
            // the write.
            return result;
        }
        ///<summary>
        ///Update record in ReferringDoctors DB table by ReferringDoctorId
        ///specified in parameters.
        ///</summary>
        ///<param name="nReferringDoctorId">ReferringDoctorId</param>
        ///<param name="strName">Name</param>
        ///<param name="strExternalId">ExternalId</param>
        ///<param name="strEmail">Email</param>
        ///<param name="strUPIN">UPIN</param>
        ///<param name="strAddress">Address</param>
        ///<param name="strCity">City</param>
        ///<param name="strState">State</param>
        ///<param name="strZip">Zip</param>
        ///<param name="strZip4">Zip4</param>
        ///<param name="strPhone">Phone</param>
        ///<param name="strFax">Fax</param>
        ///<param name="bDisabled">Disabled</param>
        ///<param name="strFirstName">First</param>
        ///<param name="strMI">MI</param>
        ///<param name="strLastName">Last</param>
        ///<param name="strNPI">NPI</param>
        ///<param name="strCellPhone">CellPhone</param>
        ///<param name="strHomePhone">HomePhone</param>
        ///<param name="strAltWkPhone">AltWkPhone</param>
        ///<param name="strNotes">Notes</param>
        ///<param name="strPagerPhone">PagerPhone</param>
        ///<param name="bPrimarycarePhysician">PrimarycarePhysician</param>
        ///<param name="nSupervisingReferringDoctorId">SupervisingReferringDoctorId</param>
        ///<param name="nTaxonomyId">nTaxonomyId</param>
        public void Update(int nReferringDoctorId, string strName, string strExternalId, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, string strFirstName, string strMI, string strLastName, string strNPI, string strCellPhone, string strHomePhone, string strAltWkPhone, string strNotes, string strPagerPhone, bool bPrimarycarePhysician, int nSupervisingReferringDoctorId, int nCountryId, int nTaxonomyId) {
            // The same 25 fields Insert sends, plus the record id key placed first, for 26 in all.
            // Whatever the server does with fields not meant to change, this method always sends
            // every one of them.
            var postData = new Dictionary<string, object>() {
                { FIELD_REFERRINGDOCTORS_NREFERRINGDOCTORID, nReferringDoctorId },
                { FIELD_REFERRINGDOCTORS_STRNAME, strName },
                { FIELD_REFERRINGDOCTORS_STREXTERNALID, strExternalId },
                { FIELD_REFERRINGDOCTORS_STREMAIL, strEmail },
                { FIELD_REFERRINGDOCTORS_STRUPIN, strUPIN },
                { FIELD_REFERRINGDOCTORS_STRADDRESS, strAddress },
                { FIELD_REFERRINGDOCTORS_STRCITY, strCity },
                { FIELD_REFERRINGDOCTORS_STRSTATE, strState },
                { FIELD_REFERRINGDOCTORS_STRZIP, strZip },
                { FIELD_REFERRINGDOCTORS_STRZIP4, strZip4 },
                { FIELD_REFERRINGDOCTORS_STRPHONE, strPhone },
                { FIELD_REFERRINGDOCTORS_STRFAX, strFax },
                { FIELD_REFERRINGDOCTORS_BDISABLED, bDisabled },
                { FIELD_REFERRINGDOCTORS_STRFIRSTNAME, strFirstName },
                { FIELD_REFERRINGDOCTORS_STRMI, strMI },
                { FIELD_REFERRINGDOCTORS_STRLASTNAME, strLastName },
                { FIELD_REFERRINGDOCTORS_STRNPI, strNPI },
                { FIELD_REFERRINGDOCTORS_STRCELLPHONE, strCellPhone },
                { FIELD_REFERRINGDOCTORS_STRHOMEPHONE, strHomePhone },
                { FIELD_REFERRINGDOCTORS_STRALTWKPHONE, strAltWkPhone },
                { FIELD_REFERRINGDOCTORS_STRNOTES, strNotes },
                { FIELD_REFERRINGDOCTORS_STRPAGERPHONE, strPagerPhone },
                { FIELD_REFERRINGDOCTORS_BPRIMARYCAREPHYSICIAN, bPrimarycarePhysician },
                { FIELD_REFERRINGDOCTORS_NSUPERVISINGREFERRINGDOCTORID, nSupervisingReferringDoctorId },
                { FIELD_REFERRINGDOCTORS_NCOUNTRYID, nCountryId },
                { FIELD_REFERRINGDOCTORS_NTAXONOMYID, nTaxonomyId }
            };

            // PUT to the base route that Insert posts to. The HTTP method and the id key are what
            // set this call apart from an insert.
            Client.Execute(DB_SP_REFERRINGDOCTORS, "PUT", postData);
            // Same cache rule as Insert: cleared only when Execute returns without throwing.
            Client.CacheClient?.ClearCache(DB_SP_REFERRINGDOCTORS);
        }

		///<summary>
		///Update record in ReferringDoctors DB table by ReferringDoctorId
		///specified in parameters.
		///</summary>
		///<param name="nReferringDoctorId">ReferringDoctorId</param>
		///<param name="strName">Name</param>
		///<param name="strEmail">Email</param>
		///<param name="strAddress">Address</param>
		///<param name="strCity">City</param>
		///<param name="strState">State</param>
		///<param name="strZip">Zip</param>
		///<param name="strZip4">Zip4</param>
		///<param name="strPhone">Phone</param>
		///<param name="strFax">Fax</param>
		///<param name="strFirstName">First</param>
		///<param name="strMI">MI</param>
		///<param name="strLastName">Last</param>
		public void UpdateRecipient(int nReferringDoctorId, string strName, string strEmail, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strFirstName, string strMI, string strLastName) {
			// Sends a smaller set of 13 keys: the id, the name and address parts, phone, fax and
			// email. Disabled, NPI, UPIN, notes and the other phones are not included.
			var postData = new Dictionary<string, object>() {
				{ FIELD_REFERRINGDOCTORS_NREFERRINGDOCTORID, nReferringDoctorId },
				{ FIELD_REFERRINGDOCTORS_STRNAME, strName },
				{ FIELD_REFERRINGDOCTORS_STREMAIL, strEmail },
				{ FIELD_REFERRINGDOCTORS_STRADDRESS, strAddress },
				{ FIELD_REFERRINGDOCTORS_STRCITY, strCity },
				{ FIELD_REFERRINGDOCTORS_STRSTATE, strState },
				{ FIELD_REFERRINGDOCTORS_STRZIP, strZip },
				{ FIELD_REFERRINGDOCTORS_STRZIP4, strZip4 },
				{ FIELD_REFERRINGDOCTORS_STRPHONE, strPhone },
				{ FIELD_REFERRINGDOCTORS_STRFAX, strFax },
				{ FIELD_REFERRINGDOCTORS_STRFIRSTNAME, strFirstName },
				{ FIELD_REFERRINGDOCTORS_STRMI, strMI },
				{ FIELD_REFERRINGDOCTORS_STRLASTNAME, strLastName }
			};

			// Uses the UpdateRecipient sub-route rather than the base route, so the server can
			// handle this partial field set apart from the full Update.
			Client.Execute(DB_SP_REFERRINGDOCTORS + "/UpdateRecipient", "PUT", postData);
			// Clears the base resource name, not the sub-route, because Get reads by the base
			// name.
			Client.CacheClient?.ClearCache(DB_SP_REFERRINGDOCTORS);
		}
		///<summary>
		/// Merge ReferringDoctors DB table by NewId and OldIds specified in
		/// parameters.
		///</summary>
		///<param name="nNewId">NewId</param>
		///<param name="strOldIds">OldIds</param>
		public void Merge( int nNewId, string strOldIds ) {

			// strOldIds is sent as a single string exactly as the caller built it. It is not
			// split, checked or trimmed here, so its format is whatever the Merge endpoint
			// expects.
			var postData = new Dictionary<string, object>() {
				{ FIELD_REFERRINGDOCTORS_NNEWID, nNewId },
				{ FIELD_REFERRINGDOCTORS_STROLDIDS, strOldIds }
			};

			// PUT to the Merge sub-route with no result read back. Afterwards the caller has no
			// count of the records merged.
			Client.Execute(DB_SP_REFERRINGDOCTORS + "/Merge", "PUT", postData);
			// Clears the same cache entry as the other writes, since a merge changes the rows that
			// Get returns.
			Client.CacheClient?.ClearCache(DB_SP_REFERRINGDOCTORS);
		}

    }
}
