/*
 * Forwards practice-level reads, settings changes and export commands to a remote service through
 * the inherited Client, one route under "Practices/" for each method. Methods that take inputs put
 * them in a new dictionary whose keys are the parameter names, then choose an HTTP verb. Scalar or
 * empty results go through Execute, and tabular results go through GetDataRow, GetDataTable or
 * GetDataSet. Reads use GET, POST or the client's default verb. The Update, Export and Send
 * methods use PUT, and UploadLogo uses POST. The class holds no fields of its own, so its methods
 * need no particular call order.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;


namespace JaltaLio.DataAccess.Web
{
	public class Practices: DataAccessObject, IPractices
	{
		
#region Methods
		/// <summary>
		/// Sends program under the key "program" with GET and reads the reply as an int. A null
		/// program is still added, because Dictionary accepts null values.
		/// </summary>
		public int GetStorageIdByProgram(string program)
		{
			var args = new Dictionary<string, object>();
            args.Add("program", program);
			return Client.Execute<int>("Practices/GetStorageIdByProgram", "GET", args);
		}		
		
		/// <summary>
		/// Has the same request shape as GetStorageIdByProgram on its own route, with the reply
		/// read as a string.
		/// </summary>
		public string GetVersionByProgram(string program)
		{
			var args = new Dictionary<string, object>();
            args.Add("program", program);
			return Client.Execute<string>("Practices/GetVersionByProgram", "GET", args);
		}		
		
		/// <summary>
		/// Calls the one-argument GetDataRow overload, so no arguments are sent and the verb is the
		/// client's default. The result is a single row, not a table.
		/// </summary>
		public DataRow GetIOSDeviceEnabled()
		{
			return Client.GetDataRow("Practices/GetIOSDeviceEnabled");
		}		
		
		/// <summary>
		/// Sent with POST, and the reply is read as a bool.
		/// </summary>
		public bool IsVersion183OrNewer(string membershipUserName)
		{
			var args = new Dictionary<string, object>();
            args.Add("membershipUserName", membershipUserName);
			return Client.Execute<bool>("Practices/IsVersion183OrNewer", "POST", args);
		}		
		
		/// <summary>
		/// The key is the parameter's own name, so renaming the parameter is harmless, but editing
		/// the key string changes what the request carries.
		/// </summary>
		public DataRow GetUpgradeInformation(string strLocalVersion)
		{
			var args = new Dictionary<string, object>();
            args.Add("strLocalVersion", strLocalVersion);
			return Client.GetDataRow("Practices/GetUpgradeInformation", "POST", args);
		}		
		
		/// <summary>
		/// Returns a whole DataSet, which can hold several tables, for a cloud practice id given as
		/// a string.
		/// </summary>
		public DataSet GetDataSetByCloudPracticeId(string cloudPracticeId)
		{
			var args = new Dictionary<string, object>();
            args.Add("cloudPracticeId", cloudPracticeId);
			return Client.GetDataSet("Practices/GetDataSetByCloudPracticeId", "POST", args);
		}		
		
		public DataSet GetDataSetByMembershipUserName(string membershipUserName)
		{
			var args = new Dictionary<string, object>();
            args.Add("membershipUserName", membershipUserName);
			return Client.GetDataSet("Practices/GetDataSetByMembershipUserName", "POST", args);
		}		
		
		/// <summary>
		/// The key here is "strName", while GetDataSetByMembershipUserName sends
		/// "membershipUserName". Each route has its own key spelling, so the keys cannot be unified
		/// without changing the requests.
		/// </summary>
		public DataRow GetInfoByMembershipUserName(string strName)
		{
			var args = new Dictionary<string, object>();
            args.Add("strName", strName);
			return Client.GetDataRow("Practices/GetInfoByMembershipUserName", "POST", args);
		}		
		
		/// <summary>
		/// The whole string array goes in as one dictionary value under "strNames", and one
		/// DataTable comes back for all the names.
		/// </summary>
		public DataTable GetInfoByMembershipUserNames(string[] strNames)
		{
			var args = new Dictionary<string, object>();
            args.Add("strNames", strNames);
			return Client.GetDataTable("Practices/GetInfoByMembershipUserNames", "POST", args);
		}		
		
		/// <summary>
		/// GetAll, GetByGroupId and GetCloudPracticesByPracticeId take no arguments, use the
		/// client's default verb and each return one DataTable.
		/// </summary>
		public DataTable GetAll()
		{
			return Client.GetDataTable("Practices/GetAll");
		}		
		
		public DataTable GetByGroupId()
		{
			return Client.GetDataTable("Practices/GetByGroupId");
		}		
		
		/// <summary>
		/// Sent with GET, while GetDataSetByMembershipUserName sends its user name with POST.
		/// </summary>
		public DataSet GetVersionsByMembershipUserName(string strName)
		{
			var args = new Dictionary<string, object>();
            args.Add("strName", strName);
			return Client.GetDataSet("Practices/GetVersionsByMembershipUserName", "GET", args);
		}		
		
		public DataTable GetCloudPracticesByPracticeId()
		{
			return Client.GetDataTable("Practices/GetCloudPracticesByPracticeId");
		}		
		
		/// <summary>
		/// Sends all thirteen values in one PUT, each under its parameter's name, including both
		/// passwords. Dictionary.Add throws on a repeated key, so any new field needs a key not
		/// already used here.
		/// </summary>
		public void Update(string strName, string strMembershipUserName, string strMembershipPassword, bool bCloud, string strCloudAdminPassword, string strCloudTimeZone, bool biOsDevicesEnabled, int niPhoneDevices, int niPadDevices, bool bAuthenticationEnabled, bool bTwoFactorEnabled, int nDBClusterId, bool bUserCanRemoveCoverWellFromInvoice)
		{
			var args = new Dictionary<string, object>();
            args.Add("strName", strName);
            args.Add("strMembershipUserName", strMembershipUserName);
            args.Add("strMembershipPassword", strMembershipPassword);
            args.Add("bCloud", bCloud);
            args.Add("strCloudAdminPassword", strCloudAdminPassword);
            args.Add("strCloudTimeZone", strCloudTimeZone);
            args.Add("biOsDevicesEnabled", biOsDevicesEnabled);
            args.Add("niPhoneDevices", niPhoneDevices);
            args.Add("niPadDevices", niPadDevices);
            args.Add("bAuthenticationEnabled", bAuthenticationEnabled);
            args.Add("bTwoFactorEnabled", bTwoFactorEnabled);
            args.Add("nDBClusterId", nDBClusterId);
            args.Add("bUserCanRemoveCoverWellFromInvoice", bUserCanRemoveCoverWellFromInvoice);
			Client.Execute("Practices/Update", "PUT", args);
		}		
		
		/// <summary>
		/// Sends the user name and the new id with PUT and reads no reply.
		/// </summary>
		public void UpdateMyJaltaLioPracticeIdByMembershipUserName(string strMembershipUserName, int nMyJaltaLioPracticeId)
		{
			var args = new Dictionary<string, object>();
            args.Add("strMembershipUserName", strMembershipUserName);
            args.Add("nMyJaltaLioPracticeId", nMyJaltaLioPracticeId);
			Client.Execute("Practices/UpdateMyJaltaLioPracticeIdByMembershipUserName", "PUT", args);
		}		
		
		/// <summary>
		/// Has the same shape as the method above, with a bool flag in place of the id.
		/// </summary>
		public void UpdateDisabledByMembershipUserName(string strMembershipUserName, bool bDisabled)
		{
			var args = new Dictionary<string, object>();
            args.Add("strMembershipUserName", strMembershipUserName);
            args.Add("bDisabled", bDisabled);
			Client.Execute("Practices/UpdateDisabledByMembershipUserName", "PUT", args);
		}		
		
		/// <summary>
		/// The practice id goes as a string and keyField as a bare int. The DateTime is added as an
		/// object, so its wire format is left to Client.
		/// </summary>
		public void UpdateTimeStampFields(string strPracticeId, int keyField, DateTime dtDate)
		{
			var args = new Dictionary<string, object>();
            args.Add("strPracticeId", strPracticeId);
            args.Add("keyField", keyField);
            args.Add("dtDate", dtDate);
			Client.Execute("Practices/UpdateTimeStampFields", "PUT", args);
		}		
		
		/// <summary>
		/// The four ExportAllPatients methods differ only in route. Each sends the user name with
		/// PUT and reads no reply.
		/// </summary>
		public void ExportAllPatientsCompass(string strMembershipUserName)
		{
			var args = new Dictionary<string, object>();
            args.Add("strMembershipUserName", strMembershipUserName);
			Client.Execute("Practices/ExportAllPatientsCompass", "PUT", args);
		}		
		
		public void ExportAllPatientsDravaRen(string strMembershipUserName)
		{
			var args = new Dictionary<string, object>();
            args.Add("strMembershipUserName", strMembershipUserName);
			Client.Execute("Practices/ExportAllPatientsDravaRen", "PUT", args);
		}		
		
		public void ExportAllPatientsPelraTo(string strMembershipUserName)
		{
			var args = new Dictionary<string, object>();
            args.Add("strMembershipUserName", strMembershipUserName);
			Client.Execute("Practices/ExportAllPatientsPelraTo", "PUT", args);
		}		
		
		public void ExportAllPatientsTouchMD(string strMembershipUserName)
		{
			var args = new Dictionary<string, object>();
            args.Add("strMembershipUserName", strMembershipUserName);
			Client.Execute("Practices/ExportAllPatientsTouchMD", "PUT", args);
		}		
		
		/// <summary>
		/// Both SendMasterFile methods follow the same one-key PUT pattern as the exports.
		/// </summary>
		public void SendMasterFileTouchMD(string strMembershipUserName)
		{
			var args = new Dictionary<string, object>();
            args.Add("strMembershipUserName", strMembershipUserName);
			Client.Execute("Practices/SendMasterFileTouchMD", "PUT", args);
		}		
		
		public void SendMasterFileDravaRen(string strMembershipUserName)
		{
			var args = new Dictionary<string, object>();
            args.Add("strMembershipUserName", strMembershipUserName);
			Client.Execute("Practices/SendMasterFileDravaRen", "PUT", args);
		}		
		
		/// <summary>
		/// Takes no arguments and returns a DataSet using the client's default verb.
		/// </summary>
		public DataSet GetTimeZones()
		{
			return Client.GetDataSet("Practices/GetTimeZones");
		}		
		
		/// <summary>
		/// Unlike GetTimeZones, this read is scoped by a user name sent with GET.
		/// </summary>
		public DataSet GetProvidersForConfiguration(string strMembershipUserName)
		{
			var args = new Dictionary<string, object>();
            args.Add("strMembershipUserName", strMembershipUserName);
			return Client.GetDataSet("Practices/GetProvidersForConfiguration", "GET", args);
		}		
		
		/// <summary>
		/// GetLicenceKey, GetDisplayName, GetPatientFeedbackInfo and GetOnlineBookingCode each read
		/// one string from a route that takes no arguments.
		/// </summary>
		public string GetLicenceKey()
		{
			return Client.Execute<string>("Practices/GetLicenceKey");
		}		
		
		public string GetDisplayName()
		{
			return Client.Execute<string>("Practices/GetDisplayName");
		}		
		
		/// <summary>
		/// The raw bytes go in as one value under "logo" with POST. Execute&lt;string&gt; returns a
		/// reply, but this method discards it, so callers get nothing back.
		/// </summary>
		public void UploadLogo(byte[] logo)
		{
			var args = new Dictionary<string, object>();
            args.Add("logo", logo);
			Client.Execute<string>("Practices/UploadLogo", "POST", args);
		}		
		
		/// <summary>
		/// Reads the reply directly as a byte array. It is the read-side counterpart of UploadLogo.
		/// </summary>
		public byte[] GetLogo()
		{
			return Client.Execute<byte[]>("Practices/GetLogo");
		}		
		
		/// <summary>
		/// Uses POST with no argument dictionary and reads a bool.
		/// </summary>
		public bool IsCreditCardNowEnabled()
		{
			return Client.Execute<bool>("Practices/IsCreditCardNowEnabled", "POST");
		}		
		
		/// <summary>
		/// Returns a single DataRow from a route that takes no arguments.
		/// </summary>
		public DataRow GetUpdateDate()
		{
			return Client.GetDataRow("Practices/GetUpdateDate");
		}		
		
		public string GetPatientFeedbackInfo()
		{
			return Client.Execute<string>("Practices/GetPatientFeedbackInfo");
		}		
		
		/// <summary>
		/// Uses POST without arguments and returns a DataTable.
		/// </summary>
		public DataTable GetRolInformation()
		{
			return Client.GetDataTable("Practices/GetRolInformation", "POST");
		}		
		
		public string GetOnlineBookingCode()
		{
			return Client.Execute<string>("Practices/GetOnlineBookingCode");
		}		
		
		public DataSet GetSettings()
		{
			return Client.GetDataSet("Practices/GetSettings");
		}		
		
		/// <summary>
		/// GetUserCanRemoveCoverWellFromInvoice and IsPNPlusEnabled both read a bool from a route
		/// with no arguments, using the client's default verb.
		/// </summary>
		public bool GetUserCanRemoveCoverWellFromInvoice()
		{
			return Client.Execute<bool>("Practices/GetUserCanRemoveCoverWellFromInvoice");
		}		
		
		public bool IsPNPlusEnabled()
		{
			return Client.Execute<bool>("Practices/IsPNPlusEnabled");
		}		

#endregion
	} // class
} // namespace
