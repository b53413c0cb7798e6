/*
 * Reads and writes provider records through the shared Client. Get fetches the whole "Providers"
 * data set by name. Each write method copies its arguments into a fresh name-to-value dictionary
 * and passes it to Client.Execute with a route and an HTTP-style verb. Insert uses POST and
 * returns the int that Execute<int> yields; Update, UpdateDetails and BookingServiceUpdate use PUT
 * on three different routes and return nothing. After every write the "Providers" cache entry is
 * cleared, the same name Get passes to GetDataSetByName, and that clear is reached only when
 * Execute returned without throwing.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This is the Web Data Access Client version for Providers
    /// </summary>
    public class Providers : DataAccessObject, IProviders
    {
        /// <summary>
        /// Takes no arguments, so it always asks for the full data set under the one name
        /// "Providers"; any narrowing to a single provider has to happen on the returned DataSet.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("Providers");
        }

        /// <summary>
        /// Takes 34 values and sends every one of them. It is the only provider write here that
        /// carries the four HL7 values, and it also sends strGender.
        /// </summary>
        public int Insert(string strName, string strLicense, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nProviderUserId, int nApptResourceId, int nDeafultProcedureId, int nDefaultProductFacilityId, string strNpi, string strTaxID, string strDEA, string strCellPhone, string strHomePhone, string strAltWorkPhone, int nProviderCredId, int nSupervisingProviderId, bool bSupervisingProviderRequired, string strHL7Outgoing, string strHL7Incoming, bool bHL7Outgoing, bool bHL7Incoming, string strGender)
        {
            // A new dictionary is built on each call, so nothing carries over between calls. Each
            // key is the parameter name character for character, including nDeafultProcedureId,
            // and the keys go to Execute as they stand.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["strName"] = strName;
            parameters["strLicense"] = strLicense;
            parameters["strFirstName"] = strFirstName;
            parameters["strMiddle"] = strMiddle;
            parameters["strLastName"] = strLastName;
            parameters["strEmail"] = strEmail;
            parameters["strUPIN"] = strUPIN;
            parameters["strAddress"] = strAddress;
            parameters["strCity"] = strCity;
            parameters["strState"] = strState;
            parameters["strZip"] = strZip;
            parameters["strZip4"] = strZip4;
            parameters["strPhone"] = strPhone;
            parameters["strFax"] = strFax;
            parameters["strExternalId"] = strExternalId;
            // The bool and int arguments are boxed into the object-valued dictionary as they are;
            // zero ids and false flags are sent like any other value, with no check here.
            parameters["bDisabled"] = bDisabled;
            parameters["nProviderUserId"] = nProviderUserId;
            parameters["nApptResourceId"] = nApptResourceId;
            parameters["nDeafultProcedureId"] = nDeafultProcedureId;
            parameters["nDefaultProductFacilityId"] = nDefaultProductFacilityId;
            parameters["strNpi"] = strNpi;
            parameters["strTaxID"] = strTaxID;
            parameters["strDEA"] = strDEA;
            parameters["strCellPhone"] = strCellPhone;
            parameters["strHomePhone"] = strHomePhone;
            parameters["strAltWorkPhone"] = strAltWorkPhone;
            parameters["nProviderCredId"] = nProviderCredId;
            parameters["nSupervisingProviderId"] = nSupervisingProviderId;
            parameters["bSupervisingProviderRequired"] = bSupervisingProviderRequired;
            // The two HL7 strings and two HL7 flags appear only in this method. Update and
            // UpdateDetails have no such parameters, so these values cannot be changed through
            // this class after the insert.
            parameters["strHL7Outgoing"] = strHL7Outgoing;
            parameters["strHL7Incoming"] = strHL7Incoming;
            parameters["bHL7Outgoing"] = bHL7Outgoing;
            parameters["bHL7Incoming"] = bHL7Incoming;
            parameters["strGender"] = strGender;

            // The int from Execute<int> is kept in a local so that it can still be returned after
            // the cache clear on the next line.
            int result = Client.Execute<int>("Providers", "POST", parameters);

            // The ?. operator skips the clear when CacheClient is null. Because the clear comes
            // after Execute, an exception from the POST propagates first and leaves the cache
            // entry untouched.
            Client.CacheClient?.ClearCache("Providers");
            return result;
        }

        /// <summary>
        /// Sends the provider id plus the fields Insert takes, leaving out the four HL7 values, for
        /// 31 entries in all. It uses PUT on the plain "Providers" route, the same path Insert
        /// POSTs to.
        /// </summary>
        public void Update(int nProviderId, string strName, string strLicense, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nProviderUserId, int nApptResourceId, int nDeafultProcedureId, int nDefaultProductFacilityId, string strNpi, string strTaxID, string strDEA, string strCellPhone, string strHomePhone, string strAltWorkPhone, int nProviderCredId, int nSupervisingProviderId, bool bSupervisingProviderRequired, string strGender)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // nProviderId is the one key that Insert never sends.
            parameters["nProviderId"] = nProviderId;
            parameters["strName"] = strName;
            parameters["strLicense"] = strLicense;
            parameters["strFirstName"] = strFirstName;
            parameters["strMiddle"] = strMiddle;
            parameters["strLastName"] = strLastName;
            parameters["strEmail"] = strEmail;
            parameters["strUPIN"] = strUPIN;
            parameters["strAddress"] = strAddress;
            parameters["strCity"] = strCity;
            parameters["strState"] = strState;
            parameters["strZip"] = strZip;
            parameters["strZip4"] = strZip4;
            parameters["strPhone"] = strPhone;
            parameters["strFax"] = strFax;
            parameters["strExternalId"] = strExternalId;
            parameters["bDisabled"] = bDisabled;
            parameters["nProviderUserId"] = nProviderUserId;
            parameters["nApptResourceId"] = nApptResourceId;
            parameters["nDeafultProcedureId"] = nDeafultProcedureId;
            parameters["nDefaultProductFacilityId"] = nDefaultProductFacilityId;
            parameters["strNpi"] = strNpi;
            parameters["strTaxID"] = strTaxID;
            parameters["strDEA"] = strDEA;
            parameters["strCellPhone"] = strCellPhone;
            parameters["strHomePhone"] = strHomePhone;
            parameters["strAltWorkPhone"] = strAltWorkPhone;
            parameters["nProviderCredId"] = nProviderCredId;
            parameters["nSupervisingProviderId"] = nSupervisingProviderId;
            parameters["bSupervisingProviderRequired"] = bSupervisingProviderRequired;
            parameters["strGender"] = strGender;

            // Uses the non-generic Execute, so nothing is read back. The caller learns only that
            // the call returned without an exception.
            Client.Execute("Providers", "PUT", parameters);

            // Uses the same cache name as Get, and it runs only after the PUT has returned.
            Client.CacheClient?.ClearCache("Providers");
        }

        /// <summary>
        /// Differs from Update in three ways: the route is Providers/UpdateDetails, strGender is
        /// left out, and five extra values are sent (nENSAccountID, nDocumentHeaderID, strNotes,
        /// ncountryid and nTaxonomyId). That makes 35 entries.
        /// </summary>
        public void UpdateDetails(int nProviderId, string strName, string strLicense, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nProviderUserId, int nApptResourceId, int nDeafultProcedureId, int nDefaultProductFacilityId, string strNpi, string strTaxID, string strDEA, string strCellPhone, string strHomePhone, string strAltWorkPhone, int nProviderCredId, int nSupervisingProviderId, bool bSupervisingProviderRequired, int nENSAccountID, int nDocumentHeaderID, string strNotes, int ncountryid, int nTaxonomyId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nProviderId"] = nProviderId;
            parameters["strName"] = strName;
            parameters["strLicense"] = strLicense;
            parameters["strFirstName"] = strFirstName;
            parameters["strMiddle"] = strMiddle;
            parameters["strLastName"] = strLastName;
            parameters["strEmail"] = strEmail;
            parameters["strUPIN"] = strUPIN;
            parameters["strAddress"] = strAddress;
            parameters["strCity"] = strCity;
            parameters["strState"] = strState;
            parameters["strZip"] = strZip;
            parameters["strZip4"] = strZip4;
            parameters["strPhone"] = strPhone;
            parameters["strFax"] = strFax;
            parameters["strExternalId"] = strExternalId;
            parameters["bDisabled"] = bDisabled;
            parameters["nProviderUserId"] = nProviderUserId;
            parameters["nApptResourceId"] = nApptResourceId;
            parameters["nDeafultProcedureId"] = nDeafultProcedureId;
            parameters["nDefaultProductFacilityId"] = nDefaultProductFacilityId;
            parameters["strNpi"] = strNpi;
            parameters["strTaxID"] = strTaxID;
            parameters["strDEA"] = strDEA;
            parameters["strCellPhone"] = strCellPhone;
            parameters["strHomePhone"] = strHomePhone;
            parameters["strAltWorkPhone"] = strAltWorkPhone;
            parameters["nProviderCredId"] = nProviderCredId;
            parameters["nSupervisingProviderId"] = nSupervisingProviderId;
            parameters["bSupervisingProviderRequired"] = bSupervisingProviderRequired;
            parameters["nENSAccountID"] = nENSAccountID;
            parameters["nDocumentHeaderID"] = nDocumentHeaderID;
            parameters["strNotes"] = strNotes;
            // The key is written in lower case as ncountryid, matching the parameter exactly
            // rather than the casing of the keys around it.
            parameters["ncountryid"] = ncountryid;
            parameters["nTaxonomyId"] = nTaxonomyId;

            // The subroute separates this PUT from Update, which PUTs to the bare "Providers"
            // path.
            Client.Execute("Providers/UpdateDetails", "PUT", parameters);

            Client.CacheClient?.ClearCache("Providers");
        }
             
        /// <summary>
        /// Sends only the provider id, with PUT to Providers/BookingServiceUpdate. It still clears
        /// the same "Providers" cache entry as the full updates.
        /// </summary>
        public void BookingServiceUpdate(int nProviderId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nProviderId"] = nProviderId;

            Client.Execute("Providers/BookingServiceUpdate", "PUT", parameters);
           
            Client.CacheClient?.ClearCache("Providers");
        }
    }
}
