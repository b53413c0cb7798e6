/*
 * Patient-related data access runs through a web endpoint rather than a local database. Every
 * method packs its arguments into a dictionary keyed by string names and hands it to the Client
 * inherited from DataAccessObject, together with a route string and an HTTP verb. Reads come back
 * as a scalar, a DataRow, a DataTable or a DataSet, depending on which Client call is used. Writes
 * either return nothing or return the value the endpoint sends back. The classes hold no fields of
 * their own; the one shared concern is the named cache that the PatientDocumentViews write methods
 * clear after a successful call. No method here checks its inputs, so any rule on ranges, nulls or
 * unknown ids is applied, if at all, past the Client call.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Maps patient contact-consent reads and writes onto routes under PatientConsent. Update and
    /// GetById share the bare route and differ only by verb (PUT versus GET). The narrower updates
    /// and the boolean checks use sub-routes, so a single change such as the preferred contact
    /// method goes out with two values instead of the thirty that Update carries.
    /// </summary>
    public class PatientConsent : DataAccessObject, IPatientConsent
    {
        /// <summary>
        /// Every one of the thirty values is placed in the request, whatever its content. The
        /// changed array travels alongside them as given, with no check here on its length or on
        /// how its positions line up with the other fields. dateConsent is a DateTime value and so
        /// can never be null, whereas strPhotoLimitation can be.
        /// </summary>
        public void Update(int nPatientId, int nMailAddressType, bool bMail, bool bEmail, bool bHome, bool bCell, bool bWork, bool bEmailReminder, bool bEmailOtherInfo, bool bWorkVoicemail, bool bWorkMessage, bool bCellVoicemail, bool bCellMessage, bool bHomeVoicemail, bool bHomeMessage, int nPreferredContactMethod, int nWorkBTCId, int nHomeBTCId, int nCellBTCId, bool bEmailMarketing, bool bTextPage, bool bTextPageReminder, bool bTextPageMarketing, bool bConsentMedical, bool bConsentOffice, bool bConsentInternet, DateTime dateConsent, string strPhotoLimitation, bool bTextMedicalAndScheduling, bool[] changed)
        {
            // The collection initializer calls Dictionary.Add for each entry, so listing a key
            // twice throws ArgumentException before any request is made.
            Client.Execute("PatientConsent", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "nMailAddressType", nMailAddressType },
                    { "bMail", bMail },
                    { "bEmail", bEmail },
                    { "bHome", bHome },
                    { "bCell", bCell },
                    { "bWork", bWork },
                    { "bEmailReminder", bEmailReminder },
                    { "bEmailOtherInfo", bEmailOtherInfo },
                    { "bWorkVoicemail", bWorkVoicemail },
                    { "bWorkMessage", bWorkMessage },
                    { "bCellVoicemail", bCellVoicemail },
                    { "bCellMessage", bCellMessage },
                    { "bHomeVoicemail", bHomeVoicemail },
                    { "bHomeMessage", bHomeMessage },
                    { "nPreferredContactMethod", nPreferredContactMethod },
                    { "nWorkBTCId", nWorkBTCId },
                    { "nHomeBTCId", nHomeBTCId },
                    { "nCellBTCId", nCellBTCId },
                    { "bEmailMarketing", bEmailMarketing },
                    { "bTextPage", bTextPage },
                    { "bTextPageReminder", bTextPageReminder },
                    { "bTextPageMarketing", bTextPageMarketing },
                    { "bConsentMedical", bConsentMedical },
                    { "bConsentOffice", bConsentOffice },
                    { "bConsentInternet", bConsentInternet },
                    { "dateConsent", dateConsent },
                    { "strPhotoLimitation", strPhotoLimitation },
                    { "bTextMedicalAndScheduling", bTextMedicalAndScheduling },
                    { "changed", changed }
                }
            );
        }

        /// <summary>
        /// Sends only the patient id and the method number, as a PUT to a sub-route. The integer is
        /// passed through unchanged, with no range check here.
        /// </summary>
        public void UpdatePreferredContactMethod(int nPatientId, int nPreferredContactMethod)
        {
            Client.Execute("PatientConsent/UpdatePreferredContactMethod", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "nPreferredContactMethod", nPreferredContactMethod }
                }
            );
        }

        /// <summary>
        /// The key is bConsentToEmail, a name that appears nowhere in Update's request. Code that
        /// matches keys across routes must not expect bEmail here.
        /// </summary>
        public void UpdateConsentEmail(int nPatientId, bool bConsentToEmail)
        {
            Client.Execute("PatientConsent/UpdateConsentEmail", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "bConsentToEmail", bConsentToEmail }
                }
            );
        }

        /// <summary>
        /// Sends the same three photo flags and strPhotoLimitation keys that Update uses, plus the
        /// patient id. No dateConsent goes with this change.
        /// </summary>
        public void UpdatePhotoLimitation(int nPatientId, bool bConsentMedical, bool bConsentOffice, bool bConsentInternet, string strPhotoLimitation)
        {
            Client.Execute("PatientConsent/UpdatePhotoLimitation", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "bConsentMedical", bConsentMedical },
                    { "bConsentOffice", bConsentOffice },
                    { "bConsentInternet", bConsentInternet },
                    { "strPhotoLimitation", strPhotoLimitation }
                }
            );
        }

        /// <summary>
        /// Uses the same key names as Update for the phone flags and BTC ids. The parameter order
        /// is home, cell, work for the flags but work, home, cell for the ids, so positional
        /// callers must follow that mix; for example, the fourth argument is the work id, not the
        /// home id.
        /// </summary>
        public void UpdatePhoneNumbers(int nPatientId, bool bHome, bool bCell, bool bWork, int nWorkBTCId, int nHomeBTCId, int nCellBTCId)
        {
            Client.Execute("PatientConsent/UpdatePhoneNumbers", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "bHome", bHome },
                    { "bCell", bCell },
                    { "bWork", bWork },
                    { "nWorkBTCId", nWorkBTCId },
                    { "nHomeBTCId", nHomeBTCId },
                    { "nCellBTCId", nCellBTCId }
                }
            );
        }

        /// <summary>
        /// Takes only the patient id. No flags are sent, so which consent fields change is not
        /// decided in this method.
        /// </summary>
        public void UpdateRemoveConsents(int nPatientId)
        {
            Client.Execute("PatientConsent/UpdateRemoveConsents", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId }
                }
            );
        }

        /// <summary>
        /// Shares the bare PatientConsent route with Update and is told apart only by the GET verb.
        /// The result comes back as one DataRow through GetDataRow.
        /// </summary>
        public DataRow GetById(int nPatientId)
        {
            return Client.GetDataRow("PatientConsent", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId }
                }
            );
        }

        /// <summary>
        /// The three boolean checks here share one shape: a GET carrying the patient id, with the
        /// endpoint's answer returned through Execute&lt;bool&gt;. No stored flags are combined
        /// locally.
        /// </summary>
        public bool HasEmailConsentForMarketing(int nPatientId)
        {
            return Client.Execute<bool>("PatientConsent/HasEmailConsentForMarketing", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId }
                }
            );
        }

        public bool IsTextPageCorrespondenceUnsubscribed(int nPatientId)
        {
            return Client.Execute<bool>("PatientConsent/IsTextPageCorrespondenceUnsubscribed", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId }
                }
            );
        }

        /// <summary>
        /// Sends the same request as IsTextPageCorrespondenceUnsubscribed apart from the route. The
        /// two answers come from separate endpoints and may differ for the same patient.
        /// </summary>
        public bool IsTextPageMarketingUnsubscribed(int nPatientId)
        {
            return Client.Execute<bool>("PatientConsent/IsTextPageMarketingUnsubscribed", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId }
                }
            );
        }

    }


    /// <summary>
    /// Two read-only calls about a patient's credit: a scalar balance and a DataSet for a list
    /// view.
    /// </summary>
    public class PatientCreditDetail : DataAccessObject, IPatientCreditDetail
    {
        /// <summary>
        /// The balance arrives as a double through Execute&lt;System.Double&gt;, so sums of such
        /// values carry binary floating-point rounding; for example, 0.1 + 0.2 gives
        /// 0.30000000000000004, not 0.3.
        /// </summary>
        public System.Double GetCreditBalance(Int32 nPatientId)
        {
            return Client.Execute<System.Double>("PatientCreditDetail/GetCreditBalance", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId }
                }
            );
        }

        /// <summary>
        /// All three ids are required by the signature, so a caller interested in only one of them
        /// must still pass values for the other two.
        /// </summary>
        public System.Data.DataSet GetForListView(Int32 nPatientBillPaymentId, Int32 nPatientId, Int32 nPatientBillId)
        {
            return Client.GetDataSet("PatientCreditDetail/GetForListView", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientBillPaymentId", nPatientBillPaymentId },
                    { "nPatientId", nPatientId },
                    { "nPatientBillId", nPatientBillId }
                }
            );
        }

    }


    /// <summary>
    /// Applies, removes and reads discounts on a bill or quote. The four methods that take
    /// nPatientBillQuoteId also send nBillQuoteFlag beside it, so the id never travels alone on
    /// those routes.
    /// </summary>
    public class PatientDiscounts : DataAccessObject, IPatientDiscounts
    {
        /// <summary>
        /// A POST that both writes and returns a DataSet through GetDataSet, so result rows come
        /// back from the same round trip. The discount is described by type, value and reason id.
        /// dDiscountValue is a double with no range check, and the computer and user names are sent
        /// as plain strings.
        /// </summary>
        public DataSet InsertPatientBillQuoteDiscountAll(Int32 nPatientBillQuoteId, Int32 nBillQuoteFlag, Int32 nDiscountType, double dDiscountValue, Int32 nDiscountReasonId, String strDiscountNote, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            return Client.GetDataSet("PatientDiscounts/InsertPatientBillQuoteDiscountAll", "POST",
                new Dictionary<string, object>
                {
                    { "nPatientBillQuoteId", nPatientBillQuoteId },
                    { "nBillQuoteFlag", nBillQuoteFlag },
                    { "nDiscountType", nDiscountType },
                    { "dDiscountValue", dDiscountValue },
                    { "nDiscountReasonId", nDiscountReasonId },
                    { "strDiscountNote", strDiscountNote },
                    { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                    { "strComputerName", strComputerName },
                    { "strComputerUserName", strComputerUserName }
                }
            );
        }

        /// <summary>
        /// Removal uses the DELETE verb and, like the insert, sends
        /// bAwardPointsForInsuranceInvoices and the computer and user names. It sends no discount
        /// type, value or reason, so nothing in the request singles out one discount line.
        /// </summary>
        public void DeletePatientBillQuoteDiscountAll(Int32 nPatientBillQuoteId, Int32 nBillQuoteFlag, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Client.Execute("PatientDiscounts/DeletePatientBillQuoteDiscountAll", "DELETE",
                new Dictionary<string, object>
                {
                    { "nPatientBillQuoteId", nPatientBillQuoteId },
                    { "nBillQuoteFlag", nBillQuoteFlag },
                    { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                    { "strComputerName", strComputerName },
                    { "strComputerUserName", strComputerUserName }
                }
            );
        }

        /// <summary>
        /// Sends exactly the same three keys and values as GetAll. The two differ only in route, so
        /// the choice between them is made by the endpoint path alone.
        /// </summary>
        public DataSet GetByPatientBillQuoteId(Int32 nPatientBillQuoteId, Int32 nBillQuoteFlag, Int32 nPatientChargeDetailId)
        {
            return Client.GetDataSet("PatientDiscounts/GetByPatientBillQuoteId", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientBillQuoteId", nPatientBillQuoteId },
                    { "nBillQuoteFlag", nBillQuoteFlag },
                    { "nPatientChargeDetailId", nPatientChargeDetailId }
                }
            );
        }

        public DataSet GetAll(Int32 nPatientBillQuoteId, Int32 nBillQuoteFlag, Int32 nPatientChargeDetailId)
        {
            return Client.GetDataSet("PatientDiscounts/GetAll", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientBillQuoteId", nPatientBillQuoteId },
                    { "nBillQuoteFlag", nBillQuoteFlag },
                    { "nPatientChargeDetailId", nPatientChargeDetailId }
                }
            );
        }

        /// <summary>
        /// Returns a single DataTable through GetDataTable, where the other reads in this class
        /// return a DataSet.
        /// </summary>
        public DataTable GetAllByPatientBillId(Int32 nPatientBillId)
        {
            return Client.GetDataTable("PatientDiscounts/GetAllByPatientBillId", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientBillQuoteId", nPatientBillId }
                }
            );
        }
    }


    /// <summary>
    /// Reads and writes patient document views. The class also implements IDataAccessCacheObject,
    /// and both write methods clear the cache entry named PatientDocumentViews, which is the same
    /// name Get passes to GetDataSetByName.
    /// </summary>
    public class PatientDocumentViews : DataAccessObject, IPatientDocumentViews, IDataAccessCacheObject
    {
        /// <summary>
        /// Takes no arguments and asks the Client for a data set by name, rather than by route,
        /// verb and parameters.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("PatientDocumentViews");
        }

        /// <summary>
        /// Posts the seven view fields and keeps the endpoint's Int32 in retValue, so it can be
        /// returned after the cache is cleared. strDocTypes and strTabValues go out as single
        /// strings; any list encoding inside them is the caller's concern.
        /// </summary>
        public System.Int32 Insert(System.String strViewName, System.String strTabName, System.String strTabColor, System.String strDocTypes, System.Boolean bAndOr, System.String strTabValues, System.Boolean bPhotos)
        {
            var retValue = Client.Execute<System.Int32>("PatientDocumentViews", "POST",
                new Dictionary<string, object>
                {
                    { "strViewName", strViewName },
                    { "strTabName", strTabName },
                    { "strTabColor", strTabColor },
                    { "strDocTypes", strDocTypes },
                    { "bAndOr", bAndOr },
                    { "strTabValues", strTabValues },
                    { "bPhotos", bPhotos }
                }
            );

            // Runs only after Execute has returned. If the POST throws, control never reaches this
            // line and the cache entry stays as it was. The null-conditional operator skips the
            // clear when CacheClient is null, which raises no error but also leaves the entry in
            // place.
            Client.CacheClient?.ClearCache("PatientDocumentViews");
            return retValue;
        }

        /// <summary>
        /// Sends the same fields as Insert plus nPatientDocumentViewID to pick the row, as a PUT
        /// with no return value.
        /// </summary>
        public void Update(System.Int32 nPatientDocumentViewID, System.String strViewName, System.String strTabName, System.String strTabColor, System.String strDocTypes, System.Boolean bAndOr, System.String strTabValues, System.Boolean bPhotos)
        {
            Client.Execute("PatientDocumentViews", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientDocumentViewID", nPatientDocumentViewID },
                    { "strViewName", strViewName },
                    { "strTabName", strTabName },
                    { "strTabColor", strTabColor },
                    { "strDocTypes", strDocTypes },
                    { "bAndOr", bAndOr },
                    { "strTabValues", strTabValues },
                    { "bPhotos", bPhotos }
                }
            );

            // Clears the same named entry as Insert, again only once the PUT has returned without
            // an exception.
            Client.CacheClient?.ClearCache("PatientDocumentViews");
        }
    }


    /// <summary>
    /// A single read of a patient's emergency contact, returned as one DataRow from the bare route.
    /// </summary>
    public class PatientEmergencyContact : DataAccessObject, IPatientEmergencyContact
    {
        public DataRow GetByPatientId(Int32 nPatientId)
        {
            return Client.GetDataRow("PatientEmergencyContact", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId }
                }
            );
        }
    }


    /// <summary>
    /// Reads and writes a patient's employer address, phone and occupation. Update and
    /// GetByPatientId share the bare route and are split by PUT and GET; the phone, occupation and
    /// create calls use sub-routes.
    /// </summary>
    public class PatientEmployerAddress : DataAccessObject, IPatientEmployerAddress
    {
        /// <summary>
        /// bCountryCode defaults to false and is still added to the request, so a one-argument call
        /// sends bCountryCode=false rather than leaving the key out.
        /// </summary>
        public DataRow GetByPatientId(Int32 nPatientId, bool bCountryCode = false)
        {
            return Client.GetDataRow("PatientEmployerAddress", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "bCountryCode", bCountryCode }
                }
            );
        }

        /// <summary>
        /// Returns the string from Execute&lt;string&gt; as it arrives; no formatting happens here.
        /// </summary>
        public string GetPhoneByPatientId(Int32 nPatientId)
        {
            return Client.Execute<string>("PatientEmployerAddress/GetPhoneByPatientId", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId }
                }
            );
        }

        /// <summary>
        /// A PUT carrying only the patient id. Calling it twice sends two identical requests, and
        /// this method does not decide whether a record is created.
        /// </summary>
        public void CreateIfNeeded(Int32 nPatientId)
        {
            Client.Execute("PatientEmployerAddress/CreateIfNeeded", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId }
                }
            );
        }

        public void UpdatePhone(Int32 nPatientId, String strPhone)
        {
            Client.Execute("PatientEmployerAddress/UpdatePhone", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "strPhone", strPhone }
                }
            );
        }

        /// <summary>
        /// The key here is nOccupationId, while Update sends the occupation id as nOccupation, so
        /// the two requests name the same value differently.
        /// </summary>
        public void UpdateOccupationId(Int32 nPatientId, Int32 nOccupationId)
        {
            Client.Execute("PatientEmployerAddress/UpdateOccupationId", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "nOccupationId", nOccupationId }
                }
            );
        }

        /// <summary>
        /// Sends all eighteen values in one PUT, including both the strOccupation text and the
        /// nOccupation id, and the international phone and fax strings beside the domestic ones.
        /// dtRetiredDate is a DateTime and cannot be null, so a caller has to supply some date even
        /// for a patient who is not retired. The changed array is forwarded unchecked.
        /// </summary>
        public void Update(Int32 nPatientId, String strEmployer, String strAddress, String strCity, String strState, String strZip, String strZip4, String strPhone, String strFax, String strOccupation, String strExtension, String strCountry, String strPhoneIntl, String strFaxIntl, Int32 nOccupation, String employeeStatus, DateTime dtRetiredDate, Boolean[] changed)
        {
            Client.Execute("PatientEmployerAddress", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "strEmployer", strEmployer },
                    { "strAddress", strAddress },
                    { "strCity", strCity },
                    { "strState", strState },
                    { "strZip", strZip },
                    { "strZip4", strZip4 },
                    { "strPhone", strPhone },
                    { "strFax", strFax },
                    { "strOccupation", strOccupation },
                    { "strExtension", strExtension },
                    { "strCountry", strCountry },
                    { "strPhoneIntl", strPhoneIntl },
                    { "strFaxIntl", strFaxIntl },
                    { "nOccupation", nOccupation },
                    { "employeeStatus", employeeStatus },
                    { "dtRetiredDate", dtRetiredDate },
                    { "changed", changed }
                }
            );
        }
    }


    /// <summary>
    /// Manages encounter notes: listing, single reads, several ways of creating a note, status and
    /// open or closed updates, deletion, and rendering templates to RTF or HTML. The bare
    /// PatientEncounterNotes route carries Insert, Update and Delete, told apart by POST, PUT and
    /// DELETE; every other call uses a sub-route.
    /// </summary>
    public class PatientEncounterNotes : DataAccessObject, IPatientEncounterNotes
    {
        /// <summary>
        /// Filters by owning user rather than by patient, unlike the two reads that follow.
        /// </summary>
        public DataSet GetForListView(Int32 nUserOwnerId)
        {
            return Client.GetDataSet("PatientEncounterNotes/GetForListView", "GET",
                new Dictionary<string, object>
                {
                    { "nUserOwnerId", nUserOwnerId }
                }
            );
        }

        /// <summary>
        /// Sends the same single key as GetByPatientId but returns a DataSet, where that method
        /// returns a DataTable.
        /// </summary>
        public DataSet GetForComboBox(Int32 nPatientId)
        {
            return Client.GetDataSet("PatientEncounterNotes/GetForComboBox", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId }
                }
            );
        }

        public DataTable GetByPatientId(Int32 nPatientId)
        {
            return Client.GetDataTable("PatientEncounterNotes/GetByPatientId", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId }
                }
            );
        }

        /// <summary>
        /// A GET that forwards bMarkAsOpen and the computer name along with the note id. The flag
        /// is passed as given, and this method does not call UpdateAsOpen itself.
        /// </summary>
        public DataRow GetById(Int32 nPatientEncounterNoteId, string strComputerName, bool bMarkAsOpen)
        {
            return Client.GetDataRow("PatientEncounterNotes/GetById", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientEncounterNoteId", nPatientEncounterNoteId },
                    { "strComputerName", strComputerName },
                    { "bMarkAsOpen", bMarkAsOpen }
                }
            );
        }

        /// <summary>
        /// Posts eighteen values. nPatientCommunicationId is optional and defaults to 0, which is
        /// still sent, so a call that leaves it out puts nPatientCommunicationId=0 in the request.
        /// The three chief-complaint ids and the three patient chief-complaint ids are separate
        /// slots, with no check here that they differ.
        /// </summary>
        public Int32 Insert(Int32 nPatientId, Int32 nDocumentTemplateId, Int32 nAssignedUserId, Int32 nUserOwnerId, DateTime dtService, Int32 nProviderId, Int32 nChiefComplaintId1, Int32 nChiefComplaintId2, Int32 nChiefComplaintId3, Int32 nPatientChiefComplaintId1, Int32 nPatientChiefComplaintId2, Int32 nPatientChiefComplaintId3, Int32 nReferringDoctorId, Int32 nNoteType, String strDescription, String strDocumentType, String strTabValue, Int32 nPatientCommunicationId = 0)
        {
            return Client.Execute<Int32>("PatientEncounterNotes", "POST",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "nDocumentTemplateId", nDocumentTemplateId },
                    { "nAssignedUserId", nAssignedUserId },
                    { "nUserOwnerId", nUserOwnerId },
                    { "dtService", dtService },
                    { "nProviderId", nProviderId },
                    { "nChiefComplaintId1", nChiefComplaintId1 },
                    { "nChiefComplaintId2", nChiefComplaintId2 },
                    { "nChiefComplaintId3", nChiefComplaintId3 },
                    { "nPatientChiefComplaintId1", nPatientChiefComplaintId1 },
                    { "nPatientChiefComplaintId2", nPatientChiefComplaintId2 },
                    { "nPatientChiefComplaintId3", nPatientChiefComplaintId3 },
                    { "nReferringDoctorId", nReferringDoctorId },
                    { "nNoteType", nNoteType },
                    { "strDescription", strDescription },
                    { "strDocumentType", strDocumentType },
                    { "strTabValue", strTabValue },
                    { "nPatientCommunicationId", nPatientCommunicationId }
                }
            );
        }

        /// <summary>
        /// Places the List&lt;Int32&gt; of template ids into the request as the list object itself;
        /// neither a null nor an empty list is rejected here. Unlike Insert it also sends dtCreate,
        /// a treatment plan id and bUseMRPatientCommunication. It returns a single Int32 even when
        /// several template ids are passed.
        /// </summary>
        public Int32 InsertForEncounterNote(Int32 nPatientId, List<Int32> nDocumentTemplateIds, Int32 nAssignedUserId, Int32 nUserOwnerId, DateTime dtCreate, DateTime dtService, Int32 nProviderId, Int32 nPatientChiefComplaintId1, Int32 nPatientChiefComplaintId2, Int32 nPatientChiefComplaintId3, Int32 nPatientTreatmentPlanId, Int32 nReferringDoctorId, bool bUseMRPatientCommunication)
        {
            return Client.Execute<Int32>("PatientEncounterNotes/InsertForEncounterNote", "POST",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "nDocumentTemplateIds", nDocumentTemplateIds },
                    { "nAssignedUserId", nAssignedUserId },
                    { "nUserOwnerId", nUserOwnerId },
                    { "dtCreate", dtCreate },
                    { "dtService", dtService },
                    { "nProviderId", nProviderId },
                    { "nPatientChiefComplaintId1", nPatientChiefComplaintId1 },
                    { "nPatientChiefComplaintId2", nPatientChiefComplaintId2 },
                    { "nPatientChiefComplaintId3", nPatientChiefComplaintId3 },
                    { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
                    { "nReferringDoctorId", nReferringDoctorId },
                    { "bUseMRPatientCommunication", bUseMRPatientCommunication }
                }
            );
        }

        /// <summary>
        /// Sends the same keys as InsertForEncounterNote, except that nDocumentTemplateId is a
        /// single id instead of a list. It uses GET rather than POST and returns the endpoint's
        /// string.
        /// </summary>
        public string GetEncounterNoteAsHtml(Int32 nPatientId, Int32 nDocumentTemplateId, Int32 nAssignedUserId, Int32 nUserOwnerId, DateTime dtCreate, DateTime dtService, Int32 nProviderId, Int32 nPatientChiefComplaintId1, Int32 nPatientChiefComplaintId2, Int32 nPatientChiefComplaintId3, Int32 nPatientTreatmentPlanId, Int32 nReferringDoctorId, bool bUseMRPatientCommunication)
        {
            return Client.Execute<string>("PatientEncounterNotes/GetEncounterNoteAsHtml", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "nDocumentTemplateId", nDocumentTemplateId },
                    { "nAssignedUserId", nAssignedUserId },
                    { "nUserOwnerId", nUserOwnerId },
                    { "dtCreate", dtCreate },
                    { "dtService", dtService },
                    { "nProviderId", nProviderId },
                    { "nPatientChiefComplaintId1", nPatientChiefComplaintId1 },
                    { "nPatientChiefComplaintId2", nPatientChiefComplaintId2 },
                    { "nPatientChiefComplaintId3", nPatientChiefComplaintId3 },
                    { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
                    { "nReferringDoctorId", nReferringDoctorId },
                    { "bUseMRPatientCommunication", bUseMRPatientCommunication }
                }
            );
        }

        /// <summary>
        /// Builds a note from a clinical document id instead of a template. No user, complaint or
        /// referring-doctor ids are sent.
        /// </summary>
        public Int32 InsertByClinicalDocumentId(Int32 nPatientId, Int32 nClinicalDocumentId, DateTime dtCreate, DateTime dtService, Int32 nProviderId, String strDescription, String strDocumentType, String strTabValue)
        {
            return Client.Execute<Int32>("PatientEncounterNotes/InsertByClinicalDocumentId", "POST",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "nClinicalDocumentId", nClinicalDocumentId },
                    { "dtCreate", dtCreate },
                    { "dtService", dtService },
                    { "nProviderId", nProviderId },
                    { "strDescription", strDescription },
                    { "strDocumentType", strDocumentType },
                    { "strTabValue", strTabValue }
                }
            );
        }

        /// <summary>
        /// Here nPatientCommunicationId is required, whereas Insert defaults it to 0.
        /// </summary>
        public Int32 InsertFromPatientCommunication(Int32 nPatientId, Int32 nDocumentTemplateId, Int32 nAssignedUserId, Int32 nUserOwnerId, DateTime dtCreate, DateTime dtService, Int32 nProviderId, Int32 nPatientCommunicationId)
        {
            return Client.Execute<Int32>("PatientEncounterNotes/InsertFromPatientCommunication", "POST",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "nDocumentTemplateId", nDocumentTemplateId },
                    { "nAssignedUserId", nAssignedUserId },
                    { "nUserOwnerId", nUserOwnerId },
                    { "dtCreate", dtCreate },
                    { "dtService", dtService },
                    { "nProviderId", nProviderId },
                    { "nPatientCommunicationId", nPatientCommunicationId }
                }
            );
        }

        /// <summary>
        /// The id key is spelled nPatientEncounterNoteID here and in UpdateAsOpen, UpdateAsClosed
        /// and Delete, but nPatientEncounterNoteId in GetById and the RTF and HTML calls; each
        /// route keeps its own spelling. strStatus is free text, with no check here against a fixed
        /// set.
        /// </summary>
        public void Update(Int32 nPatientEncounterNoteID, Int32 nUserOwnerId, String strStatus)
        {
            Client.Execute("PatientEncounterNotes", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientEncounterNoteID", nPatientEncounterNoteID },
                    { "nUserOwnerId", nUserOwnerId },
                    { "strStatus", strStatus }
                }
            );
        }

        /// <summary>
        /// Sends the computer name with the note id.
        /// </summary>
        public void UpdateAsOpen(Int32 nPatientEncounterNoteID, string strComputerName)
        {
            Client.Execute("PatientEncounterNotes/UpdateAsOpen", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientEncounterNoteID", nPatientEncounterNoteID },
                    { "strComputerName", strComputerName }
                }
            );
        }

        /// <summary>
        /// Sends the id alone, so nothing in the close request carries the computer name that
        /// UpdateAsOpen sent.
        /// </summary>
        public void UpdateAsClosed(Int32 nPatientEncounterNoteID)
        {
            Client.Execute("PatientEncounterNotes/UpdateAsClosed", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientEncounterNoteID", nPatientEncounterNoteID }
                }
            );
        }

        /// <summary>
        /// Uses the DELETE verb on the bare route and sends no owner or computer name.
        /// </summary>
        public void Delete(Int32 nPatientEncounterNoteID)
        {
            Client.Execute("PatientEncounterNotes", "DELETE",
                new Dictionary<string, object>
                {
                    { "nPatientEncounterNoteID", nPatientEncounterNoteID }
                }
            );
        }

        /// <summary>
        /// A POST that returns a DataSet. listIds is forwarded as the list object without a null or
        /// empty check, and both treatment plan ids are sent side by side.
        /// </summary>
        public DataSet CreateSignatureDocuments(Int32 nPatientId, List<Int32> listIds, Int32 nPatientQuoteId, Int32 nPatientTreatmentPlanId, Int32 nPatientTreatmentPlanId2, Int32 nTemplateType)
        {
            return Client.GetDataSet("PatientEncounterNotes/CreateSignatureDocuments", "POST",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "listIds", listIds },
                    { "nPatientQuoteId", nPatientQuoteId },
                    { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
                    { "nPatientTreatmentPlanId2", nPatientTreatmentPlanId2 },
                    { "nTemplateType", nTemplateType }
                }
            );
        }

        /// <summary>
        /// Sends the same three keys as GetEmailBodyHTML, including the spelling
        /// nDocumentTemplatedId, but returns a string through Execute&lt;string&gt;, whereas the
        /// HTML call returns a DataRow.
        /// </summary>
        public string GetEmailBodyRTF(Int32 nPatientId, Int32 nDocumentTemplatedId, Int32 nPatientTreatmentPlanId)
        {
            return Client.Execute<string>("PatientEncounterNotes/GetEmailBodyRTF", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "nDocumentTemplatedId", nDocumentTemplatedId },
                    { "nPatientTreatmentPlanId", nPatientTreatmentPlanId }
                }
            );
        }

        public DataRow GetEmailBodyHTML(Int32 nPatientId, Int32 nDocumentTemplatedId, Int32 nPatientTreatmentPlanId)
        {
            return Client.GetDataRow("PatientEncounterNotes/GetEmailBodyHTML", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientId", nPatientId },
                    { "nDocumentTemplatedId", nDocumentTemplatedId },
                    { "nPatientTreatmentPlanId", nPatientTreatmentPlanId }
                }
            );
        }

        public string GetNoteRtfAsHtmlById(Int32 nPatientEncounterNoteId)
        {
            return Client.Execute<string>("PatientEncounterNotes/GetNoteRtfAsHtmlById", "GET",
                new Dictionary<string, object>
                {
                    { "nPatientEncounterNoteId", nPatientEncounterNoteId }
                }
            );
        }

        /// <summary>
        /// Sends strNote under the same nPatientEncounterNoteId key that GetNoteRtfAsHtmlById reads
        /// by, as a PUT with no return value.
        /// </summary>
        public void UpdateNoteRtfFromHtml(Int32 nPatientEncounterNoteId, string strNote)
        {
            Client.Execute("PatientEncounterNotes/UpdateNoteRtfFromHtml", "PUT",
                new Dictionary<string, object>
                {
                    { "nPatientEncounterNoteId", nPatientEncounterNoteId },
                    { "strNote", strNote }
                }
            );
        }

    }

}
