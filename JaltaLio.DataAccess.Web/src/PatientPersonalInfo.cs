/*
 * Reads and writes a patient's personal, demographic and contact fields by forwarding every call
 * to a remote route instead of running SQL here. Each method packs its arguments into a
 * Dictionary<string, object> whose keys repeat the parameter names. It then passes that
 * dictionary, a route under PatientPersonalInfo/ and an HTTP verb to the inherited Client. Reads
 * use GET and come back either as a DataRow or as one typed value through Execute<T>, updates use
 * PUT with no result, and the single insert uses POST. The class declares no fields, so nothing is
 * carried from one call to the next and the methods may be called in any order.
 */
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;
namespace JaltaLio.DataAccess.Web
{
    using System;
    using System.Collections.Generic;
	using System.Data;
    using System.Data.SqlClient;
	using static JaltaLio.DataAccess.Web.Common.WebDataAccessUtility;

    /// <summary>
    /// Implements IPatientPersonalInfo on top of DataAccessObject. Client, the member every method
    /// calls, is not declared here, so how requests are sent and how replies are turned into rows
    /// or values is decided outside this class.
    /// </summary>
    public class PatientPersonalInfo : DataAccessObject, IPatientPersonalInfo
	{
		/// <summary>
		/// Fetches a whole row for one patient. It differs from GetInfoByPatientId only in the
		/// route it names, so the columns in the returned row are whatever this route yields.
		/// </summary>
		public DataRow GetByPatientId(System.Int32 nPatientId)
		{
		    // The key string, not the parameter name, is what goes into the request. Renaming the
		    // parameter is harmless, but editing the key changes the request. The indexer form of
		    // this initializer overwrites a repeated key instead of throwing, so a duplicated key
		    // would silently keep only its last value.
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    // For nPatientId 42 this sends route PatientPersonalInfo/GetByPatientId, verb GET and
		    // args {nPatientId: 42}, and GetDataRow hands back the reply as a single DataRow.
		    return this.Client.GetDataRow("PatientPersonalInfo/GetByPatientId", "GET", args);
		}
		/// <summary>
		/// Builds the same request as GetByPatientId but aims it at the GetInfoByPatientId route,
		/// so the two rows can differ only by what each route returns.
		/// </summary>
		public DataRow GetInfoByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.GetDataRow("PatientPersonalInfo/GetInfoByPatientId", "GET", args);
		}
		/// <summary>
		/// Execute&lt;System.String&gt; gives back the reply as a string. String is a reference
		/// type, so the declared result does not rule out null or empty, and callers should check
		/// before using the address.
		/// </summary>
		public System.String GetEmailByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.Execute<System.String>("PatientPersonalInfo/GetEmailByPatientId", "GET", args);
		}
		/// <summary>
		/// Returns the stored sex value as a string. UpdateSex writes it, and so does the strSex
		/// key in the bulk update methods below.
		/// </summary>
		public System.String GetSexByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.Execute<System.String>("PatientPersonalInfo/GetSexByPatientId", "GET", args);
		}
		/// <summary>
		/// Reads the SSN as a string. UpdateSSN writes it one field at a time, while UpdateChanged
		/// and both UpdateInfoChanged overloads also carry it under the strSSN key.
		/// </summary>
		public System.String GetSSNByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.Execute<System.String>("PatientPersonalInfo/GetSSNByPatientId", "GET", args);
		}
		/// <summary>
		/// Reads, as a string, the value that UpdateUniPatientID writes.
		/// </summary>
		public System.String GetUniPatientIdByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.Execute<System.String>("PatientPersonalInfo/GetUniPatientIdByPatientId", "GET", args);
		}
		/// <summary>
		/// The result is a non-nullable Int32, so this signature cannot report a missing provider
		/// as null. Whatever Execute&lt;System.Int32&gt; produces for such a patient is what the
		/// caller sees. UpdateOtherProvider is the matching writer.
		/// </summary>
		public System.Int32 GetOtherProviderIdByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.Execute<System.Int32>("PatientPersonalInfo/GetOtherProviderIdByPatientId", "GET", args);
		}
		/// <summary>
		/// Reads the value that UpdateMainProviderId writes. Like the other Int32 readers it has no
		/// null result, so a caller has to know what value comes back when nothing is set.
		/// </summary>
		public System.Int32 GetMainProviderIdByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.Execute<System.Int32>("PatientPersonalInfo/GetMainProviderIdByPatientId", "GET", args);
		}
		/// <summary>
		/// Reads the main facility id. The only writers in this class are the two UpdateInfoChanged
		/// overloads, through the nMainFacilityId key.
		/// </summary>
		public System.Int32 GetMainFacilityIdByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.Execute<System.Int32>("PatientPersonalInfo/GetMainFacilityIdByPatientId", "GET", args);
		}
		/// <summary>
		/// Looks up the CanfieldId string for a patient. GetPatientIdByCanfieldId goes the other
		/// way, and UpdateCanfieldId writes the value.
		/// </summary>
		public System.String GetCanfieldIdByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.Execute<System.String>("PatientPersonalInfo/GetCanfieldIdByPatientId", "GET", args);
		}
		/// <summary>
		/// Looks up a patient id from a string. Dictionary accepts null values, so a null
		/// strCanfieldId is stored as-is and the request is still sent; nothing in this method
		/// rejects it.
		/// </summary>
		public System.Int32 GetPatientIdByCanfieldId(System.String strCanfieldId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["strCanfieldId"] = strCanfieldId, 
		    };
            
		    return this.Client.Execute<System.Int32>("PatientPersonalInfo/GetPatientIdByCanfieldId", "GET", args);
		}
		/// <summary>
		/// Looks up a patient id by patient number under the key strPatientNumber. UpdateChanged
		/// and the UpdateInfoChanged overloads send a patient number under strPatientNum instead,
		/// so each spelling belongs to its own routes.
		/// </summary>
		public System.Int32 GetPatientIdByPatientNumber(System.String strPatientNumber)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["strPatientNumber"] = strPatientNumber, 
		    };
            
		    return this.Client.Execute<System.Int32>("PatientPersonalInfo/GetPatientIdByPatientNumber", "GET", args);
		}
		/// <summary>
		/// Reads, as a string, the value that UpdateCareCreditStatus writes.
		/// </summary>
		public System.String GetCareCreditStatusByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.Execute<System.String>("PatientPersonalInfo/GetCareCreditStatusByPatientId", "GET", args);
		}
		/// <summary>
		/// Writes the fields gathered for a new patient in one PUT. Only the eleven listed values
		/// are sent. Fields such as SSN or race are not part of this request and go through their
		/// own update methods.
		/// </summary>
		public void UpdateNewPatient(
            System.Int32 nPatientId, 
            System.String strMiddleInitial, 
            System.String strNickName, 
            System.String strEmail, 
            System.String strSex, 
            System.Int32 phoneType, 
            System.String strPhone, 
            System.String strPatientNumber, 
            System.String strChartId, 
            System.Boolean bInternalChartId, 
            System.Boolean bMedSoftChartId)
		{
		    // phoneType is an Int32 sent alongside strPhone, and its meaning is set at the route.
		    // The two chart-id booleans have no defaults, so the caller always supplies both.
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
			    ["strMiddleInitial"] = strMiddleInitial, 
			    ["strNickName"] = strNickName, 
			    ["strEmail"] = strEmail, 
			    ["strSex"] = strSex, 
			    ["phoneType"] = phoneType, 
			    ["strPhone"] = strPhone, 
			    ["strPatientNumber"] = strPatientNumber, 
			    ["strChartId"] = strChartId, 
			    ["bInternalChartId"] = bInternalChartId, 
			    ["bMedSoftChartId"] = bMedSoftChartId, 
		    };
            
		    // The method is void, so no reply value reaches the caller from this update.
		    this.Client.Execute("PatientPersonalInfo/UpdateNewPatient", "PUT", args);
		}
		/// <summary>
		/// The single-field writers from here to UpdateCareCreditStatus share one pattern:
		/// nPatientId plus one value, sent with PUT to a route named after the method.
		/// </summary>
		public void UpdateSex(System.Int32 nPatientId, System.String strSex)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
			    ["strSex"] = strSex, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateSex", "PUT", args);
		}
		public void UpdateMiddleInitial(System.Int32 nPatientId, System.String strMiddleInitial)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
			    ["strMiddleInitial"] = strMiddleInitial, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateMiddleInitial", "PUT", args);
		}
		public void UpdateEmail(System.Int32 nPatientId, System.String strEmail)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
			    ["strEmail"] = strEmail, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateEmail", "PUT", args);
		}
		/// <summary>
		/// Race has no reader in this class. Apart from this method it is sent only by
		/// UpdateChanged as strRace, and neither UpdateInfoChanged overload carries it.
		/// </summary>
		public void UpdateRace(System.Int32 nPatientId, System.String strRace)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
			    ["strRace"] = strRace, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateRace", "PUT", args);
		}
		public void UpdateSSN(System.Int32 nPatientId, System.String strSSN)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
			    ["strSSN"] = strSSN, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateSSN", "PUT", args);
		}
		/// <summary>
		/// Sends a pharmacy identifier as a string under strPharmacyGuid, the same key the
		/// UpdateInfoChanged overloads use. UpdateChanged carries only the Int32 nPharmacy.
		/// </summary>
		public void UpdatePharmacyFromPrescribeService(System.Int32 nPatientId, System.String strPharmacyGuid)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
			    ["strPharmacyGuid"] = strPharmacyGuid, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdatePharmacyFromPrescribeService", "PUT", args);
		}
		/// <summary>
		/// In this and the next few methods the keys are listed in a different order from the
		/// parameters. Lookup by key does not depend on that order.
		/// </summary>
		public void UpdateMainProviderId(System.Int32 nPatientId, System.Int32 nMainProviderId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nMainProviderId"] = nMainProviderId, 
			    ["nPatientId"] = nPatientId, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateMainProviderId", "PUT", args);
		}
		/// <summary>
		/// The parameter and the key are both nCOtherProviderId, the same name the
		/// UpdateInfoChanged overloads use, even though the method is called UpdateOtherProvider.
		/// </summary>
		public void UpdateOtherProvider(System.Int32 nPatientId, System.Int32 nCOtherProviderId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nCOtherProviderId"] = nCOtherProviderId, 
			    ["nPatientId"] = nPatientId, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateOtherProvider", "PUT", args);
		}
		public void UpdateCanfieldId(System.Int32 nPatientId, System.String strCanfieldId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["strCanfieldId"] = strCanfieldId, 
			    ["nPatientId"] = nPatientId, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateCanfieldId", "PUT", args);
		}
		/// <summary>
		/// Sets the flag that UpdateChanged also carries as bTransitionOfCare. Neither
		/// UpdateInfoChanged overload sends it.
		/// </summary>
		public void UpdateTransitionOfCare(System.Int32 nPatientId, System.Boolean bTransitionOfCare)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["bTransitionOfCare"] = bTransitionOfCare, 
			    ["nPatientId"] = nPatientId, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateTransitionOfCare", "PUT", args);
		}
		/// <summary>
		/// The key is uniPatientID with a capital D. A Dictionary&lt;string, object&gt; built this
		/// way compares keys case-sensitively, so uniPatientId would be a different key.
		/// </summary>
		public void UpdateUniPatientID(System.Int32 nPatientId, System.String uniPatientID)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["uniPatientID"] = uniPatientID, 
			    ["nPatientId"] = nPatientId, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateUniPatientID", "PUT", args);
		}
		public void UpdateCareCreditStatus(System.Int32 nPatientId, System.String strCareCreditStatus)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
			    ["strCareCreditStatus"] = strCareCreditStatus, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateCareCreditStatus", "PUT", args);
		}
		/// <summary>
		/// Bulk update of demographic fields, with a Boolean[] named changed sent as one more entry
		/// beside them. Nothing here reads or checks the array, so any per-field meaning of its
		/// elements is applied at the route. A null array is sent as a null value rather than
		/// rejected.
		/// </summary>
		public void UpdateChanged(
            System.Int32 nPatientId, 
            System.String strMiddleInitial, 
            System.String strNickName, 
            System.String strEmail, 
            System.String strPatientNum, 
            System.String strSSN, 
            System.String strSex, 
            System.String strRace, 
            System.String strMaritalStatus, 
            System.String strReligion, 
            System.String strChurch, 
            System.String strLanguage, 
            System.Boolean bInterpreterRequired, 
            System.String strChartId, 
            System.Boolean bTransGender, 
            System.String strPatientType, 
            System.String strFormerName, 
            System.Int32 nPharmacy, 
            System.String strTitle, 
            System.String strEthnicity, 
            System.Boolean bTransitionOfCare, 
            System.Boolean[] changed, 
            System.Boolean bInternalChartId, 
            System.Boolean bMedSoftChartId)
		{
		    // Each parameter maps to a key of the same spelling. Adding a field therefore means
		    // adding both a parameter and a matching entry here, and a missing entry would drop
		    // the value without any compile error.
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
			    ["strMiddleInitial"] = strMiddleInitial, 
			    ["strNickName"] = strNickName, 
			    ["strEmail"] = strEmail, 
			    ["strPatientNum"] = strPatientNum, 
			    ["strSSN"] = strSSN, 
			    ["strSex"] = strSex, 
			    ["strRace"] = strRace, 
			    ["strMaritalStatus"] = strMaritalStatus, 
			    ["strReligion"] = strReligion, 
			    ["strChurch"] = strChurch, 
			    ["strLanguage"] = strLanguage, 
			    ["bInterpreterRequired"] = bInterpreterRequired, 
			    ["strChartId"] = strChartId, 
			    ["bTransGender"] = bTransGender, 
			    ["strPatientType"] = strPatientType, 
			    ["strFormerName"] = strFormerName, 
			    ["nPharmacy"] = nPharmacy, 
			    ["strTitle"] = strTitle, 
			    ["strEthnicity"] = strEthnicity, 
			    ["bTransitionOfCare"] = bTransitionOfCare, 
			    ["changed"] = changed, 
			    ["bInternalChartId"] = bInternalChartId, 
			    ["bMedSoftChartId"] = bMedSoftChartId, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/UpdateChanged", "PUT", args);
		}
		/// <summary>
		/// A wider form of UpdateChanged. It adds strOldChartId next to strChartId, plus referral,
		/// pharmacy guid, mother's maiden name, facility and provider ids, and names its flag array
		/// changedValues. It drops strRace and bTransitionOfCare.
		/// </summary>
		public void UpdateInfoChanged(
            System.Int32 nPatientId, 
            System.String strMiddleInitial, 
            System.String strNickName, 
            System.String strEmail, 
            System.String strPatientNum, 
            System.String strSSN, 
            System.String strSex, 
            System.String strMaritalStatus, 
            System.String strReligion, 
            System.String strChurch, 
            System.String strLanguage, 
            System.Boolean bInterpreterRequired, 
            System.String strChartId, 
            System.String strOldChartId, 
            System.Boolean bTransGender, 
            System.String strPatientType, 
            System.String strFormerName, 
            System.Int32 nPharmacy, 
            System.String strTitle, 
            System.String strEthnicity, 
            System.Int32 nReferralSourceId, 
            System.String strReferralDetail, 
            System.String strPharmacyGuid, 
            System.String strMotherMaidenName, 
            System.Boolean[] changedValues, 
            System.Boolean bInternalChartId, 
            System.Boolean bMedSoftChartId, 
            System.Boolean bchangedValuesReferralDetailObjId, 
            System.Int32 nReferralDetailObjId, 
            System.Int32 nMainFacilityId, 
            System.Int32 nMainProviderId, 
            System.Int32 nCOtherProviderId, 
            System.Int32 nCPrimaryProviderId)
		{
		    // bchangedValuesReferralDetailObjId is a separate Boolean sent beside
		    // nReferralDetailObjId, not an element of changedValues.
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
			    ["strMiddleInitial"] = strMiddleInitial, 
			    ["strNickName"] = strNickName, 
			    ["strEmail"] = strEmail, 
			    ["strPatientNum"] = strPatientNum, 
			    ["strSSN"] = strSSN, 
			    ["strSex"] = strSex, 
			    ["strMaritalStatus"] = strMaritalStatus, 
			    ["strReligion"] = strReligion, 
			    ["strChurch"] = strChurch, 
			    ["strLanguage"] = strLanguage, 
			    ["bInterpreterRequired"] = bInterpreterRequired, 
			    ["strChartId"] = strChartId, 
			    ["strOldChartId"] = strOldChartId, 
			    ["bTransGender"] = bTransGender, 
			    ["strPatientType"] = strPatientType, 
			    ["strFormerName"] = strFormerName, 
			    ["nPharmacy"] = nPharmacy, 
			    ["strTitle"] = strTitle, 
			    ["strEthnicity"] = strEthnicity, 
			    ["nReferralSourceId"] = nReferralSourceId, 
			    ["strReferralDetail"] = strReferralDetail, 
			    ["strPharmacyGuid"] = strPharmacyGuid, 
			    ["strMotherMaidenName"] = strMotherMaidenName, 
			    ["changedValues"] = changedValues, 
			    ["bInternalChartId"] = bInternalChartId, 
			    ["bMedSoftChartId"] = bMedSoftChartId, 
			    ["bchangedValuesReferralDetailObjId"] = bchangedValuesReferralDetailObjId, 
			    ["nReferralDetailObjId"] = nReferralDetailObjId, 
			    ["nMainFacilityId"] = nMainFacilityId, 
			    ["nMainProviderId"] = nMainProviderId, 
			    ["nCOtherProviderId"] = nCOtherProviderId, 
			    ["nCPrimaryProviderId"] = nCPrimaryProviderId, 
		    };
            
		    // Sends to the UpdateInfoChanged route, while the other overload uses
		    // UpdateInfoChanged2, so the two share a C# name but reach different routes.
		    this.Client.Execute("PatientPersonalInfo/UpdateInfoChanged", "PUT", args);
		}
		/// <summary>
		/// This overload adds name, date-of-birth and death-date fields, their previous values, and
		/// the flags bUpdateNamesAndDates and bUpdatePatientType before the field set the other
		/// overload sends, with bUpdateInfoChanged after it. It begins with a String where the
		/// other begins with an Int32, so overload resolution never confuses them. dtDOB,
		/// dtDeathDate and dtOldDOB are non-nullable DateTime values, so some date is always sent,
		/// even for a patient with no death date.
		/// </summary>
		public void UpdateInfoChanged(
            System.String strLastName, 
            System.String strFirstName, 
            System.DateTime dtDOB, 
            System.DateTime dtDeathDate,  
            System.Boolean[] changed, 
            System.String strOldLastName, 
            System.String strOldFirstName, 
            System.DateTime dtOldDOB, 
            System.Boolean bUpdateNamesAndDates, 
            System.Boolean bUpdatePatientType, 
            System.Int32 nPatientId, 
            System.String strMiddleInitial, 
            System.String strNickName, 
            System.String strEmail, 
            System.String strPatientNum, 
            System.String strSSN, 
            System.String strSex, 
            System.String strMaritalStatus, 
            System.String strReligion, 
            System.String strChurch, 
            System.String strLanguage, 
            System.Boolean bInterpreterRequired, 
            System.String strChartId, 
            System.String strOldChartId, 
            System.Boolean bTransGender, 
            System.String strPatientType, 
            System.String strFormerName, 
            System.Int32 nPharmacy, 
            System.String strTitle, 
            System.String strEthnicity, 
            System.Int32 nReferralSourceId, 
            System.String strReferralDetail, 
            System.String strPharmacyGuid, 
            System.String strMotherMaidenName, 
            System.Boolean[] changedValues, 
            System.Boolean bInternalChartId, 
            System.Boolean bMedSoftChartId, 
            System.Boolean bchangedValuesReferralDetailObjId, 
            System.Int32 nReferralDetailObjId, 
            System.Int32 nMainFacilityId, 
            System.Int32 nMainProviderId, 
            System.Int32 nCOtherProviderId, 
            System.Int32 nCPrimaryProviderId, 
            System.Boolean bUpdateInfoChanged)
		{
		    // Both arrays, changed and changedValues, are sent. Neither is read or length-checked
		    // here, so nothing in this code ties their sizes to the fields they accompany.
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["strLastName"] = strLastName, 
			    ["strFirstName"] = strFirstName, 
			    ["dtDOB"] = dtDOB, 
			    ["dtDeathDate"] = dtDeathDate, 
			    ["changed"] = changed, 
			    ["strOldLastName"] = strOldLastName, 
			    ["strOldFirstName"] = strOldFirstName, 
			    ["dtOldDOB"] = dtOldDOB, 
			    ["bUpdateNamesAndDates"] = bUpdateNamesAndDates, 
			    ["bUpdatePatientType"] = bUpdatePatientType, 
			    ["nPatientId"] = nPatientId, 
			    ["strMiddleInitial"] = strMiddleInitial, 
			    ["strNickName"] = strNickName, 
			    ["strEmail"] = strEmail, 
			    ["strPatientNum"] = strPatientNum, 
			    ["strSSN"] = strSSN, 
			    ["strSex"] = strSex, 
			    ["strMaritalStatus"] = strMaritalStatus, 
			    ["strReligion"] = strReligion, 
			    ["strChurch"] = strChurch, 
			    ["strLanguage"] = strLanguage, 
			    ["bInterpreterRequired"] = bInterpreterRequired, 
			    ["strChartId"] = strChartId, 
			    ["strOldChartId"] = strOldChartId, 
			    ["bTransGender"] = bTransGender, 
			    ["strPatientType"] = strPatientType, 
			    ["strFormerName"] = strFormerName, 
			    ["nPharmacy"] = nPharmacy, 
			    ["strTitle"] = strTitle, 
			    ["strEthnicity"] = strEthnicity, 
			    ["nReferralSourceId"] = nReferralSourceId, 
			    ["strReferralDetail"] = strReferralDetail, 
			    ["strPharmacyGuid"] = strPharmacyGuid, 
			    ["strMotherMaidenName"] = strMotherMaidenName, 
			    ["changedValues"] = changedValues, 
			    ["bInternalChartId"] = bInternalChartId, 
			    ["bMedSoftChartId"] = bMedSoftChartId, 
			    ["bchangedValuesReferralDetailObjId"] = bchangedValuesReferralDetailObjId, 
			    ["nReferralDetailObjId"] = nReferralDetailObjId, 
			    ["nMainFacilityId"] = nMainFacilityId, 
			    ["nMainProviderId"] = nMainProviderId, 
			    ["nCOtherProviderId"] = nCOtherProviderId, 
			    ["nCPrimaryProviderId"] = nCPrimaryProviderId, 
			    ["bUpdateInfoChanged"] = bUpdateInfoChanged, 
		    };
            
		    // The route ends in 2, unlike the method name. Anyone tracing requests by method name
		    // should look for UpdateInfoChanged2.
		    this.Client.Execute("PatientPersonalInfo/UpdateInfoChanged2", "PUT", args);
		}
		/// <summary>
		/// Sends contact details in four groups, each closed by its own Boolean[]: strAddress
		/// through carrier with changedPresendAddress, the Perm fields with changedPermAddress, the
		/// employer fields with changedEmployer, and the EC fields with changedEC. strEmail comes
		/// after all four groups and has no array of its own. Every phone or fax number comes as a
		/// pair, a plain string and an Intl string, and both members are always sent.
		/// </summary>
		public void UpdateContactInfo(
            System.Int32 nPatientId, 
            System.String strAddress, 
            System.String strApt, 
            System.String strCity, 
            System.String strState, 
            System.String strZip, 
            System.String strZip4, 
            System.String strHomePhone, 
            System.String strCell,
            System.String strCountry,
            System.String strHomePhoneIntl,
            System.String strCellIntl,
            System.Int32 carrier,
            System.Boolean[] changedPresendAddress, 
            System.String strPermAddress, 
            System.String strPermApt, 
            System.String strPermCity, 
            System.String strPermState, 
            System.String strPermZip, 
            System.String strPermZip4, 
            System.String strPermPhone, 
            System.String strAltPhone, 
            System.String strPermCountry,
            System.String strPermPhoneIntl,
            System.String strAltPhoneIntl,
            System.Boolean[] changedPermAddress, 
            System.String strEmployer, 
            System.String strEmployerAddress, 
            System.String strEmployerCity, 
            System.String strEmployerState, 
            System.String strEmployerZip, 
            System.String strEmployerZip4, 
            System.String strEmployerPhone, 
            System.String strEmployerFax,
            System.String strEmployerOccupation,
            System.String strEmployerExtension, 
            System.String strEmployerCountry,
            System.String strEmployerPhoneIntl,
            System.String strEmployerFaxIntl,
            System.Int32 nEmployerOccupation,
            System.String strEmployeeStatus,
            System.DateTime dtEmployerRetiredDate, 
            System.Boolean[] changedEmployer, 
            System.String strECRelationship, 
            System.String strECNickName, 
            System.String strECLastName, 
            System.String strECFirstName,
            System.String strECMI,
            System.String strECAddress, 
            System.String strECApt, 
            System.String strECCity, 
            System.String strECState, 
            System.String strECZip, 
            System.String strECZip4, 
            System.String strECHomePhone, 
            System.String strECWorkPhone,
            System.String strECCountry,
            System.String strECHomePhoneIntl,
            System.String strECWorkPhoneIntl,
            System.Int32 nECRelationshipId,
            System.String strECCellPhoneIntl,
            System.String strECCellPhone,
            System.Boolean[] changedEC,
            System.String strEmail)
		{
		    // Some values go out twice. The employer group sends occupation as
		    // strEmployerOccupation and as the Int32 nEmployerOccupation, and the EC group sends
		    // strECRelationship beside nECRelationshipId. Both members of each pair go out
		    // unchanged, so keeping them consistent is left to the caller. dtEmployerRetiredDate
		    // is a non-nullable DateTime, so a date is sent even when none applies.
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
			    ["strAddress"] = strAddress, 
			    ["strApt"] = strApt, 
			    ["strCity"] = strCity, 
			    ["strState"] = strState, 
			    ["strZip"] = strZip, 
			    ["strZip4"] = strZip4, 
			    ["strHomePhone"] = strHomePhone, 
			    ["strCell"] = strCell, 
			    ["strCountry"] = strCountry, 
			    ["strHomePhoneIntl"] = strHomePhoneIntl,
			    ["strCellIntl"] = strCellIntl, 
			    ["carrier"] = carrier,
			    ["changedPresendAddress"] = changedPresendAddress, 
			    ["strPermAddress"] = strPermAddress, 
			    ["strPermApt"] = strPermApt, 
			    ["strPermCity"] = strPermCity, 
			    ["strPermState"] = strPermState, 
			    ["strPermZip"] = strPermZip, 
			    ["strPermZip4"] = strPermZip4, 
			    ["strPermPhone"] = strPermPhone, 
			    ["strAltPhone"] = strAltPhone, 
			    ["strPermCountry"] = strPermCountry,
			    ["strPermPhoneIntl"] = strPermPhoneIntl,
			    ["strAltPhoneIntl"] = strAltPhoneIntl,
			    ["changedPermAddress"] = changedPermAddress, 
			    ["strEmployer"] = strEmployer, 
			    ["strEmployerAddress"] = strEmployerAddress, 
			    ["strEmployerCity"] = strEmployerCity, 
			    ["strEmployerState"] = strEmployerState, 
			    ["strEmployerZip"] = strEmployerZip, 
			    ["strEmployerZip4"] = strEmployerZip4, 
			    ["strEmployerPhone"] = strEmployerPhone, 
			    ["strEmployerFax"] = strEmployerFax,
			    ["strEmployerOccupation"] = strEmployerOccupation,
			    ["strEmployerExtension"] = strEmployerExtension, 
			    ["strEmployerCountry"] = strEmployerCountry,
			    ["strEmployerPhoneIntl"] = strEmployerPhoneIntl,
			    ["strEmployerFaxIntl"] = strEmployerFaxIntl,
			    ["nEmployerOccupation"] = nEmployerOccupation,
			    ["strEmployeeStatus"] = strEmployeeStatus,
			    ["dtEmployerRetiredDate"] = dtEmployerRetiredDate, 
			    ["changedEmployer"] = changedEmployer, 
			    ["strECRelationship"] = strECRelationship, 
			    ["strECNickName"] = strECNickName, 
			    ["strECLastName"] = strECLastName, 
			    ["strECFirstName"] = strECFirstName,
			    ["strECMI"] = strECMI,
			    ["strECAddress"] = strECAddress, 
			    ["strECApt"] = strECApt, 
			    ["strECCity"] = strECCity, 
			    ["strECState"] = strECState, 
			    ["strECZip"] = strECZip, 
			    ["strECZip4"] = strECZip4, 
			    ["strECHomePhone"] = strECHomePhone, 
			    ["strECWorkPhone"] = strECWorkPhone,
			    ["strECCountry"] = strECCountry,
			    ["strECHomePhoneIntl"] = strECHomePhoneIntl,
			    ["strECWorkPhoneIntl"] = strECWorkPhoneIntl,
			    ["nECRelationshipId"] = nECRelationshipId,
			    ["strECCellPhoneIntl"] = strECCellPhoneIntl,
			    ["strECCellPhone"] = strECCellPhone,
			    ["changedEC"] = changedEC,
			    ["strEmail"] = strEmail, 
		    };
            
		    // Sends a PUT to UpdateContactInfo. No value comes back to the caller.
		    this.Client.Execute("PatientPersonalInfo/UpdateContactInfo", "PUT", args);
		}
		/// <summary>
		/// Sends only the patient id, with POST. The method does no existence check of its own, so
		/// calling it twice sends two identical requests.
		/// </summary>
		public void InsertIfNotExits(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    this.Client.Execute("PatientPersonalInfo/InsertIfNotExits", "POST", args);
		}
	}
}
