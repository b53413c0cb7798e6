using System.Collections.Generic;
using System.Data;
using static JaltaLio.DataAccess.Web.Common.WebDataAccessUtility;
namespace JaltaLio.DataAccess.Web {
    /// <summary>
    /// Web-service access to the recipients resource. Every write below runs the request first and
    /// only then clears the cached recipients list, so a request that throws leaves the cache as it
    /// was.
    /// </summary>
    public class Recipients : DataAccessObject, IRecipients  {
        /// <summary>
        /// Reads the whole list by name, so after any write here this call goes back to the service
        /// rather than the cleared cache.
        /// </summary>
        public DataSet Get() { return Client.GetDataSetByName(DB_SP_RECIPIENTS); } 
        ///<summary>
        ///Insert record into Recipients DB table.
        ///</summary>
        ///<param name="strName">Name</param>
        ///<param name="strEmail">Email</param>
        ///<param name="strPhone">Phone</param>
        ///<param name="strFax">Fax</param>
        ///<param name="strOrganization">Organization</param>
        ///<param name="strFirstName">First</param>
        ///<param name="strMiddle">Middle</param>
        ///<param name="strLastName">Last</param>
        ///<param name="strAddress">Address</param>
        ///<param name="bDisabled">Disabled</param>
        ///<param name="strExtension">Extension</param>
        ///<param name="strAltWorkPhone">AltWorkPhone</param>
        ///<param name="strHomePhone">HomePhone</param>
        ///<param name="strCellPhone">CellPhone</param>
        ///<param name="strNotes">Notes</param>
        ///<param name="strCity">City</param>
        ///<param name="strState">State</param>
        ///<param name="strZip">Zip</param>
        ///<param name="strZip4">Zip4</param>
        ///<param name="strPagerPhone">PagerPhone</param>
        ///<param name="nExternalId">ExternalId</param>
        ///<param name="strContactType">ContactType</param>
        public int Insert(string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strFirstName, string strMiddle, string strLastName, string strAddress, bool bDisabled, string strExtension, string strAltWorkPhone, string strHomePhone, string strCellPhone, string strNotes, string strCity, string strState, string strZip, string strZip4, string strPagerPhone, int nExternalId, string strContactType) {
            // Keys are the shared recipient field names, so the service tells the kinds apart by
            // route, not by field name.
            var postData = new Dictionary<string, object>() {
                { FIELD_RECIPIENTS_STRNAME, strName },
                { FIELD_RECIPIENTS_STREMAIL, strEmail },
                { FIELD_RECIPIENTS_STRPHONE, strPhone },
                { FIELD_RECIPIENTS_STRFAX, strFax },
                { FIELD_RECIPIENTS_STRORGANIZATION, strOrganization },
                { FIELD_RECIPIENTS_STRFIRSTNAME, strFirstName },
                { FIELD_RECIPIENTS_STRMIDDLE, strMiddle },
                { FIELD_RECIPIENTS_STRLASTNAME, strLastName },
                { FIELD_RECIPIENTS_STRADDRESS, strAddress },
                { FIELD_RECIPIENTS_BDISABLED, bDisabled },
                { FIELD_RECIPIENTS_STREXTENSION, strExtension },
                { FIELD_RECIPIENTS_STRALTWORKPHONE, strAltWorkPhone },
                { FIELD_RECIPIENTS_STRHOMEPHONE, strHomePhone },
                { FIELD_RECIPIENTS_STRCELLPHONE, strCellPhone },
                { FIELD_RECIPIENTS_STRNOTES, strNotes },
                { FIELD_RECIPIENTS_STRCITY, strCity },
                { FIELD_RECIPIENTS_STRSTATE, strState },
                { FIELD_RECIPIENTS_STRZIP, strZip },
                { FIELD_RECIPIENTS_STRZIP4, strZip4 },
                { FIELD_RECIPIENTS_STRPAGERPHONE, strPagerPhone },
                { FIELD_RECIPIENTS_NEXTERNALID, nExternalId },
                { FIELD_RECIPIENTS_STRCONTACTTYPE, strContactType }
            };

            // The plain route with POST is the generic insert; the int that comes back is handed
            // to the caller unchanged.
            int result = Client.Execute<int>(DB_SP_RECIPIENTS, "POST", postData);
            // The null-conditional call skips clearing when no cache client is set, so the insert
            // still works without a cache.
            Client.CacheClient?.ClearCache(DB_SP_RECIPIENTS);

            return result;
        }
		///<summary>
		///Insert record into Recipients DB table.
		///</summary>
		///<param name="strName">Name</param>
		///<param name="strEmail">Email</param>
		///<param name="strPhone">Phone</param>
		///<param name="strFax">Fax</param>
		///<param name="strOrganization">Organization</param>
		///<param name="strFirstName">First</param>
		///<param name="strMiddle">Middle</param>
		///<param name="strLastName">Last</param>
		///<param name="strAddress">Address</param>
		///<param name="bDisabled">Disabled</param>
		///<param name="strExtension">Extension</param>
		///<param name="strAltWorkPhone">AltWorkPhone</param>
		///<param name="strHomePhone">HomePhone</param>
		///<param name="strCellPhone">CellPhone</param>
		///<param name="strNotes">Notes</param>
		///<param name="strCity">City</param>
		///<param name="strState">State</param>
		///<param name="strZip">Zip</param>
		///<param name="strZip4">Zip4</param>
		///<param name="strPagerPhone">PagerPhone</param>
		///<param name="nExternalId">ExternalId</param>
		///<param name="strAddressOrder">AddressOrder</param>
		///<param name="strCityOrder">CityOrder</param>
		///<param name="strStateOrder">StateOrder</param>
		///<param name="strZipOrder">ZipOrder</param>
		///<param name="strZip4Order">Zip4Order</param>
		///<param name="strPhoneOrder">PhoneOrder</param>
		///<param name="strFaxOrder">FaxOrder</param>
		///<param name="strAddressReturn">AddressReturn</param>
		///<param name="strCityReturn">CityReturn</param>
		///<param name="strStateReturn">StateReturn</param>
		///<param name="strZipReturn">ZipReturn</param>
		///<param name="strZip4Return">Zip4Return</param>
		///<param name="strPhoneReturn">PhoneReturn</param>
		///<param name="strFaxReturn">FaxReturn</param>
		public int InsertManufacturer( string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strFirstName, string strMiddle, string strLastName, string strAddress, bool bDisabled, string strExtension, string strAltWorkPhone, string strHomePhone, string strCellPhone, string strNotes, string strCity, string strState, string strZip, string strZip4, string strPagerPhone, int nExternalId, string strAddressOrder, string strCityOrder, string strStateOrder, string strZipOrder, string strZip4Order, string strPhoneOrder, string strFaxOrder, string strAddressReturn, string strCityReturn, string strStateReturn, string strZipReturn, string strZip4Return, string strPhoneReturn, string strFaxReturn ) {
			// Manufacturers share the contact fields and add the Order and Return address and
			// phone sets; there are no contact type, extension-only or other extra keys beyond
			// those listed.
			var postData = new Dictionary<string, object>() {
				{ FIELD_RECIPIENTS_STRNAME, strName },
				{ FIELD_RECIPIENTS_STREMAIL, strEmail },
				{ FIELD_RECIPIENTS_STRPHONE, strPhone },
				{ FIELD_RECIPIENTS_STRFAX, strFax },
				{ FIELD_RECIPIENTS_STRORGANIZATION, strOrganization },
				{ FIELD_RECIPIENTS_STRFIRSTNAME, strFirstName },
				{ FIELD_RECIPIENTS_STRMIDDLE, strMiddle },
				{ FIELD_RECIPIENTS_STRLASTNAME, strLastName },
				{ FIELD_RECIPIENTS_STRADDRESS, strAddress },
				{ FIELD_RECIPIENTS_BDISABLED, bDisabled },
				{ FIELD_RECIPIENTS_STREXTENSION, strExtension },
				{ FIELD_RECIPIENTS_STRALTWORKPHONE, strAltWorkPhone },
				{ FIELD_RECIPIENTS_STRHOMEPHONE, strHomePhone },
				{ FIELD_RECIPIENTS_STRCELLPHONE, strCellPhone },
				{ FIELD_RECIPIENTS_STRNOTES, strNotes },
				{ FIELD_RECIPIENTS_STRCITY, strCity },
				{ FIELD_RECIPIENTS_STRSTATE, strState },
				{ FIELD_RECIPIENTS_STRZIP, strZip },
				{ FIELD_RECIPIENTS_STRZIP4, strZip4 },
				{ FIELD_RECIPIENTS_STRPAGERPHONE, strPagerPhone },
				{ FIELD_RECIPIENTS_NEXTERNALID, nExternalId },
				{ FIELD_RECIPIENTS_STRADDRESSORDER, strAddressOrder },
				{ FIELD_RECIPIENTS_STRCITYORDER, strCityOrder },
				{ FIELD_RECIPIENTS_STRSTATEORDER, strStateOrder },
				{ FIELD_RECIPIENTS_STRZIPORDER, strZipOrder },
				{ FIELD_RECIPIENTS_STRZIP4ORDER, strZip4Order },
				{ FIELD_RECIPIENTS_STRPHONEORDER, strPhoneOrder },
				{ FIELD_RECIPIENTS_STRFAXORDER, strFaxOrder },
				{ FIELD_RECIPIENTS_STRADDRESSRETURN, strAddressReturn },
				{ FIELD_RECIPIENTS_STRCITYRETURN, strCityReturn },
				{ FIELD_RECIPIENTS_STRSTATERETURN, strStateReturn },
				{ FIELD_RECIPIENTS_STRZIPRETURN, strZipReturn },
				{ FIELD_RECIPIENTS_STRZIP4RETURN, strZip4Return },
				{ FIELD_RECIPIENTS_STRPHONERETURN, strPhoneReturn },
				{ FIELD_RECIPIENTS_STRFAXRETURN, strFaxReturn }
			};

			// Routed to the InsertManufacturer subpath of the same resource, so it clears the same
			// recipients cache key.
			int result = Client.Execute<int>(DB_SP_RECIPIENTS + "/InsertManufacturer", "POST", postData);
			Client.CacheClient?.ClearCache(DB_SP_RECIPIENTS);

			return result;
		}

		///<summary>
		///Insert record into Recipients DB table.
		///</summary>
		///<param name="strName">Name</param>
		///<param name="strEmail">Email</param>
		///<param name="strPhone">Phone</param>
		///<param name="strFax">Fax</param>
		///<param name="strOrganization">Organization</param>
		///<param name="strAddress">Address</param>
		///<param name="bDisabled">Disabled</param>
		///<param name="strAltWorkPhone">AltWorkPhone</param>
		///<param name="strHomePhone">HomePhone</param>
		///<param name="strCellPhone">CellPhone</param>
		///<param name="strNotes">Notes</param>
		///<param name="strCity">City</param>
		///<param name="strState">State</param>
		///<param name="strZip">Zip</param>
		///<param name="strZip4">Zip4</param>
		///<param name="nExternalId">ExternalId</param>
		public int InsertVendor(string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strAddress, bool bDisabled, string strAltWorkPhone, string strHomePhone, string strCellPhone, string strNotes, string strCity, string strState, string strZip, string strZip4, int nExternalId) {
			// Vendors send no first, middle, last, extension, pager or contact type fields.
			var postData = new Dictionary<string, object>() {
				{ FIELD_RECIPIENTS_STRNAME, strName },
				{ FIELD_RECIPIENTS_STREMAIL, strEmail },
				{ FIELD_RECIPIENTS_STRPHONE, strPhone },
				{ FIELD_RECIPIENTS_STRFAX, strFax },
				{ FIELD_RECIPIENTS_STRORGANIZATION, strOrganization },
				{ FIELD_RECIPIENTS_STRADDRESS, strAddress },
				{ FIELD_RECIPIENTS_BDISABLED, bDisabled },
				{ FIELD_RECIPIENTS_STRALTWORKPHONE, strAltWorkPhone },
				{ FIELD_RECIPIENTS_STRHOMEPHONE, strHomePhone },
				{ FIELD_RECIPIENTS_STRCELLPHONE, strCellPhone },
				{ FIELD_RECIPIENTS_STRNOTES, strNotes },
				{ FIELD_RECIPIENTS_STRCITY, strCity },
				{ FIELD_RECIPIENTS_STRSTATE, strState },
				{ FIELD_RECIPIENTS_STRZIP, strZip },
				{ FIELD_RECIPIENTS_STRZIP4, strZip4 },
				{ FIELD_RECIPIENTS_NEXTERNALID, nExternalId }
			};

			// The vendor insert clears the same cache key as the other recipient inserts, since
			// all of them share one list.
			int result = Client.Execute<int>(DB_SP_RECIPIENTS + "/InsertVendor", "POST", postData);
			Client.CacheClient?.ClearCache(DB_SP_RECIPIENTS);

			return result;
		}

		///<summary>
		///Update record in Recipients DB table by RecipientId specified in
		///parameters.
		///</summary>
		///<param name="nRecipientId">RecipientId</param>
		///<param name="strName">Name</param>
		///<param name="strEmail">Email</param>
		///<param name="strPhone">Phone</param>
		///<param name="strFax">Fax</param>
		///<param name="strOrganization">Organization</param>
		///<param name="strFirstName">First</param>
		///<param name="strMiddle">Middle</param>
		///<param name="strLastName">Last</param>
		///<param name="strAddress">Address</param>
		///<param name="bDisabled">Disabled</param>
		///<param name="strExtension">Extension</param>
		///<param name="strAltWorkPhone">AltWorkPhone</param>
		///<param name="strHomePhone">HomePhone</param>
		///<param name="strCellPhone">CellPhone</param>
		///<param name="strNotes">Notes</param>
		///<param name="strCity">City</param>
		///<param name="strState">State</param>
		///<param name="strZip">Zip</param>
		///<param name="strZip4">Zip4</param>
		///<param name="strContactType">ContactType</param>
		///<param name="strPagerPhone">PagerPhone</param>
		public void UpdateContact(int nRecipientId, string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strFirstName, string strMiddle, string strLastName, string strAddress, bool bDisabled, string strExtension, string strAltWorkPhone, string strHomePhone, string strCellPhone, string strNotes, string strCity, string strState, string strZip, string strZip4, string strContactType, string strPagerPhone) {
			// Unlike Update, this sends the disabled flag, extension, phone variants, notes and
			// pager, so all of those are overwritten here.
			var postData = new Dictionary<string, object>() {
				{ FIELD_RECIPIENTS_NRECIPIENTID, nRecipientId },
				{ FIELD_RECIPIENTS_STRNAME, strName },
				{ FIELD_RECIPIENTS_STREMAIL, strEmail },
				{ FIELD_RECIPIENTS_STRPHONE, strPhone },
				{ FIELD_RECIPIENTS_STRFAX, strFax },
				{ FIELD_RECIPIENTS_STRORGANIZATION, strOrganization },
				{ FIELD_RECIPIENTS_STRFIRSTNAME, strFirstName },
				{ FIELD_RECIPIENTS_STRMIDDLE, strMiddle },
				{ FIELD_RECIPIENTS_STRLASTNAME, strLastName },
				{ FIELD_RECIPIENTS_STRADDRESS, strAddress },
				{ FIELD_RECIPIENTS_BDISABLED, bDisabled },
				{ FIELD_RECIPIENTS_STREXTENSION, strExtension },
				{ FIELD_RECIPIENTS_STRALTWORKPHONE, strAltWorkPhone },
				{ FIELD_RECIPIENTS_STRHOMEPHONE, strHomePhone },
				{ FIELD_RECIPIENTS_STRCELLPHONE, strCellPhone },
				{ FIELD_RECIPIENTS_STRNOTES, strNotes },
				{ FIELD_RECIPIENTS_STRCITY, strCity },
				{ FIELD_RECIPIENTS_STRSTATE, strState },
				{ FIELD_RECIPIENTS_STRZIP, strZip },
				{ FIELD_RECIPIENTS_STRZIP4, strZip4 },
				{ FIELD_RECIPIENTS_STRCONTACTTYPE, strContactType },
				{ FIELD_RECIPIENTS_STRPAGERPHONE, strPagerPhone }
			};

			// PUT to UpdateContact; it returns nothing, so a failure can only show up as an
			// exception from the client.
			Client.Execute(DB_SP_RECIPIENTS + "/UpdateContact", "PUT", postData);
			Client.CacheClient?.ClearCache(DB_SP_RECIPIENTS);
		}

		///<summary>
		///Update record in Recipients DB table by RecipientId specified in
		///parameters.
		///</summary>
		///<param name="nRecipientId">RecipientId</param>
		///<param name="strName">Name</param>
		///<param name="strEmail">Email</param>
		///<param name="strPhone">Phone</param>
		///<param name="strFax">Fax</param>
		///<param name="strOrganization">Organization</param>
		///<param name="strFirstName">First</param>
		///<param name="strMiddle">Middle</param>
		///<param name="strLastName">Last</param>
		///<param name="strAddress">Address</param>
		///<param name="strCity">City</param>
		///<param name="strState">State</param>
		///<param name="strZip">Zip</param>
		///<param name="strZip4">Zip4</param>
		///<param name="strContactType">ContactType</param>
		public void Update(int nRecipientId, string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strFirstName, string strMiddle, string strLastName, string strAddress, string strCity, string strState, string strZip, string strZip4, string strContactType) {
			// This set has no disabled, phone-variant, notes or pager fields, so this update
			// leaves those unsent.
			var postData = new Dictionary<string, object>() {
				{ FIELD_RECIPIENTS_NRECIPIENTID, nRecipientId },
				{ FIELD_RECIPIENTS_STRNAME, strName },
				{ FIELD_RECIPIENTS_STREMAIL, strEmail },
				{ FIELD_RECIPIENTS_STRPHONE, strPhone },
				{ FIELD_RECIPIENTS_STRFAX, strFax },
				{ FIELD_RECIPIENTS_STRORGANIZATION, strOrganization },
				{ FIELD_RECIPIENTS_STRFIRSTNAME, strFirstName },
				{ FIELD_RECIPIENTS_STRMIDDLE, strMiddle },
				{ FIELD_RECIPIENTS_STRLASTNAME, strLastName },
				{ FIELD_RECIPIENTS_STRADDRESS, strAddress },
				{ FIELD_RECIPIENTS_STRCITY, strCity },
				{ FIELD_RECIPIENTS_STRSTATE, strState },
				{ FIELD_RECIPIENTS_STRZIP, strZip },
				{ FIELD_RECIPIENTS_STRZIP4, strZip4 },
				{ FIELD_RECIPIENTS_STRCONTACTTYPE, strContactType }
			};

			// The plain route with PUT is the generic update, keyed by the recipient id in the
			// body.
			Client.Execute(DB_SP_RECIPIENTS, "PUT", postData);
			Client.CacheClient?.ClearCache(DB_SP_RECIPIENTS);
		}

		///<summary>
		///Update record in Recipients DB table by RecipientId specified in
		///parameters.
		///</summary>
		///<param name="nVendorId">VendorId</param>
		///<param name="strName">Name</param>
		///<param name="nExternalId">ExternalId</param>
		///<param name="strEmail">Email</param>
		///<param name="strContact">Contact</param>
		///<param name="strAddress">Address</param>
		///<param name="strCity">City</param>
		///<param name="strState">State</param>
		///<param name="strZip">Zip</param>
		///<param name="strZip4">Zip4</param>
		///<param name="strPhone">Phone</param>
		///<param name="strFax">Fax</param>
		///<param name="bDisabled">Disabled</param>
		///<param name="strHomePhone">HomePhone</param>
		///<param name="strAltWkPhone">AltWkPhone</param>
		///<param name="strCellPhone">CellPhone</param>
		///<param name="strNotes">Notes</param>
		public void UpdateVendor(int nVendorId, string strName, int nExternalId, string strEmail, string strContact, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, string strHomePhone, string strAltWkPhone, string strCellPhone, string strNotes) {
			// Vendors are keyed by vendor id and use the Contact and AltWk phone field names,
			// which differ from the contact update's names.
			var postData = new Dictionary<string, object>() {
				{ FIELD_RECIPIENTS_NVENDORID, nVendorId },
				{ FIELD_RECIPIENTS_STRNAME, strName },
				{ FIELD_RECIPIENTS_NEXTERNALID, nExternalId },
				{ FIELD_RECIPIENTS_STREMAIL, strEmail },
				{ FIELD_RECIPIENTS_STRCONTACT, strContact },
				{ FIELD_RECIPIENTS_STRADDRESS, strAddress },
				{ FIELD_RECIPIENTS_STRCITY, strCity },
				{ FIELD_RECIPIENTS_STRSTATE, strState },
				{ FIELD_RECIPIENTS_STRZIP, strZip },
				{ FIELD_RECIPIENTS_STRZIP4, strZip4 },
				{ FIELD_RECIPIENTS_STRPHONE, strPhone },
				{ FIELD_RECIPIENTS_STRFAX, strFax },
				{ FIELD_RECIPIENTS_BDISABLED, bDisabled },
				{ FIELD_RECIPIENTS_STRHOMEPHONE, strHomePhone },
				{ FIELD_RECIPIENTS_STRALTWKPHONE, strAltWkPhone },
				{ FIELD_RECIPIENTS_STRCELLPHONE, strCellPhone },
				{ FIELD_RECIPIENTS_STRNOTES, strNotes }
			};

			// Uses the UpdateVendor route; the same recipients cache is cleared afterwards.
			Client.Execute(DB_SP_RECIPIENTS + "/UpdateVendor", "PUT", postData);
			Client.CacheClient?.ClearCache(DB_SP_RECIPIENTS);
		}

		///<summary>
		///Update record in Recipients DB table by RecipientId specified in
		///parameters.
		///</summary>
		///<param name="nManufacturerId">ManufacturerId</param>
		///<param name="strName">Name</param>
		///<param name="nExternalId">ExternalId</param>
		///<param name="strEmail">Email</param>
		///<param name="strRepresentative">Representative</param>
		///<param name="strAddress">Address</param>
		///<param name="strCity">City</param>
		///<param name="strState">State</param>
		///<param name="strZip">Zip</param>
		///<param name="strZip4">Zip4</param>
		///<param name="strPhone">Phone</param>
		///<param name="strFax">Fax</param>
		///<param name="bDisabled">Disabled</param>
		///<param name="strHomePhone">HomePhone</param>
		///<param name="strAltWkPhone">AltWkPhone</param>
		///<param name="strCellPhone">CellPhone</param>
		///<param name="strNotes">Notes</param>
		///<param name="strAddressOrder">AddressOrder</param>
		///<param name="strCityOrder">CityOrder</param>
		///<param name="strStateOrder">StateOrder</param>
		///<param name="strZipOrder">ZipOrder</param>
		///<param name="strZip4Order">Zip4Order</param>
		///<param name="strPhoneOrder">PhoneOrder</param>
		///<param name="strFaxOrder">FaxOrder</param>
		///<param name="strAddressReturn">AddressReturn</param>
		///<param name="strCityReturn">CityReturn</param>
		///<param name="strStateReturn">StateReturn</param>
		///<param name="strZipReturn">ZipReturn</param>
		///<param name="strZip4Return">Zip4Return</param>
		///<param name="strPhoneReturn">PhoneReturn</param>
		///<param name="strFaxReturn">FaxReturn</param>
		public void UpdateManufacturer(int nManufacturerId, string strName, int nExternalId, string strEmail, string strRepresentative, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, string strHomePhone, string strAltWkPhone, string strCellPhone, string strNotes, string strAddressOrder, string strCityOrder, string strStateOrder, string strZipOrder, string strZip4Order, string strPhoneOrder, string strFaxOrder, string strAddressReturn, string strCityReturn, string strStateReturn, string strZipReturn, string strZip4Return, string strPhoneReturn, string strFaxReturn ) {
			// The manufacturer id and representative keys are literal strings, not shared field
			// constants, so renaming the constants does not change them.
			var postData = new Dictionary<string, object>() {
				{ "nManufacturerId", nManufacturerId },
				{ FIELD_RECIPIENTS_STRNAME, strName },
				{ FIELD_RECIPIENTS_NEXTERNALID, nExternalId },
				{ FIELD_RECIPIENTS_STREMAIL, strEmail },
				{ "strRepresentative", strRepresentative },
				{ FIELD_RECIPIENTS_STRADDRESS, strAddress },
				{ FIELD_RECIPIENTS_STRCITY, strCity },
				{ FIELD_RECIPIENTS_STRSTATE, strState },
				{ FIELD_RECIPIENTS_STRZIP, strZip },
				{ FIELD_RECIPIENTS_STRZIP4, strZip4 },
				{ FIELD_RECIPIENTS_STRPHONE, strPhone },
				{ FIELD_RECIPIENTS_STRFAX, strFax },
				{ FIELD_RECIPIENTS_BDISABLED, bDisabled },
				{ FIELD_RECIPIENTS_STRHOMEPHONE, strHomePhone },
				{ FIELD_RECIPIENTS_STRALTWKPHONE, strAltWkPhone },
				{ FIELD_RECIPIENTS_STRCELLPHONE, strCellPhone },
				{ FIELD_RECIPIENTS_STRNOTES, strNotes },
				{ FIELD_RECIPIENTS_STRADDRESSORDER, strAddressOrder },
				{ FIELD_RECIPIENTS_STRCITYORDER, strCityOrder },
				{ FIELD_RECIPIENTS_STRSTATEORDER, strStateOrder },
				{ FIELD_RECIPIENTS_STRZIPORDER, strZipOrder },
				{ FIELD_RECIPIENTS_STRZIP4ORDER, strZip4Order },
				{ FIELD_RECIPIENTS_STRPHONEORDER, strPhoneOrder },
				{ FIELD_RECIPIENTS_STRFAXORDER, strFaxOrder },
				{ FIELD_RECIPIENTS_STRADDRESSRETURN, strAddressReturn },
				{ FIELD_RECIPIENTS_STRCITYRETURN, strCityReturn },
				{ FIELD_RECIPIENTS_STRSTATERETURN, strStateReturn },
				{ FIELD_RECIPIENTS_STRZIPRETURN, strZipReturn },
				{ FIELD_RECIPIENTS_STRZIP4RETURN, strZip4Return },
				{ FIELD_RECIPIENTS_STRPHONERETURN, strPhoneReturn },
				{ FIELD_RECIPIENTS_STRFAXRETURN, strFaxReturn }
			};

			// Uses the UpdateManufacturer route; the same recipients cache is cleared afterwards.
			Client.Execute(DB_SP_RECIPIENTS + "/UpdateManufacturer", "PUT", postData);
			Client.CacheClient?.ClearCache(DB_SP_RECIPIENTS);
		}

		///<summary>
		///Update Disabled in Recipients DB table.
		///</summary>
		///<param name="nRecipientId">RecipientId</param>
		public void UpdateDisabled(int nRecipientId) {
			// Only the id is sent, so the service route alone decides what value the disabled flag
			// gets.
			var postData = new Dictionary<string, object>() {
				{ FIELD_RECIPIENTS_NRECIPIENTID, nRecipientId }
			};

			// Clearing the cache afterwards lets the next Get show the changed disabled state.
			Client.Execute(DB_SP_RECIPIENTS + "/UpdateDisabled", "PUT", postData);
			Client.CacheClient?.ClearCache(DB_SP_RECIPIENTS);
		}

	}
}
