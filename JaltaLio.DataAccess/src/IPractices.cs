/*
 * Declares practice-level data access. It offers lookups by program, membership user name or cloud
 * practice id, and practice updates. Per-target patient exports and master-file sends take only a
 * membership user name and return nothing. The remaining members are parameterless getters and
 * setters such as display name, logo, licence key, settings and feature checks.
 */
using System;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Practices</c> DAO interface
	/// </summary>
	public interface IPractices : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		int GetStorageIdByProgram(string program);
		string GetVersionByProgram(string program);
		DataRow GetIOSDeviceEnabled();
		bool IsVersion183OrNewer(string membershipUserName);
		DataRow GetUpgradeInformation(string strLocalVersion);
		DataSet GetDataSetByCloudPracticeId(string cloudPracticeId);
		DataSet GetDataSetByMembershipUserName(string membershipUserName);
		DataRow GetInfoByMembershipUserName(string strName);
		/// <summary>
		/// The array form of GetInfoByMembershipUserName, returning one DataTable instead of a row
		/// per name.
		/// </summary>
		DataTable GetInfoByMembershipUserNames(string[] strNames);
		DataSet GetVersionsByMembershipUserName(string strName);
		DataTable GetAll();
		DataTable GetByGroupId();
		DataTable GetCloudPracticesByPracticeId();
		#endregion

		#region Insert Methods
		#endregion

		#region Update Methods
		/// <summary>
		/// Takes no separate id argument, and all 13 values are positional.
		/// bUserCanRemoveCoverWellFromInvoice is the same setting that
		/// GetUserCanRemoveCoverWellFromInvoice reads back.
		/// </summary>
		void Update(string strName, string strMembershipUserName, string strMembershipPassword, bool bCloud, string strCloudAdminPassword, string strCloudTimeZone, bool biOsDevicesEnabled, int niPhoneDevices, int niPadDevices, bool bAuthenticationEnabled, bool bTwoFactorEnabled, int nDBClusterId, bool bUserCanRemoveCoverWellFromInvoice);
		void UpdateMyJaltaLioPracticeIdByMembershipUserName(string strMembershipUserName, int nMyJaltaLioPracticeId);
		void UpdateDisabledByMembershipUserName(string strMembershipUserName, bool bDisabled);
		/// <summary>
		/// strPracticeId is a string here, and keyField is an int selector whose values the
		/// signature does not name.
		/// </summary>
		void UpdateTimeStampFields(string strPracticeId, int keyField, DateTime dtDate);
		#endregion

		#region Delete Methods
		#endregion

		/// <summary>
		/// Each export and send takes only a membership user name and returns void, so callers get
		/// no result value back.
		/// </summary>
		void ExportAllPatientsCompass(string strMembershipUserName);
		void ExportAllPatientsDravaRen(string strMembershipUserName);
		void ExportAllPatientsPelraTo(string strMembershipUserName);
		void ExportAllPatientsTouchMD(string strMembershipUserName);
		void SendMasterFileTouchMD(string strMembershipUserName);
		void SendMasterFileDravaRen(string strMembershipUserName);

		DataSet GetTimeZones();

		DataSet GetProvidersForConfiguration(string strMembershipUserName);

		string GetLicenceKey();

		string GetDisplayName();

		/// <summary>
		/// Pairs with GetLogo: both pass the logo as a byte array with no practice argument.
		/// </summary>
		void UploadLogo(byte[] logo);

		byte[] GetLogo();

		bool IsCreditCardNowEnabled();

		DataRow GetUpdateDate();

		string GetPatientFeedbackInfo();

		DataTable GetRolInformation();

		string GetOnlineBookingCode();

		DataSet GetSettings();

		/// <summary>
		/// Reads the flag written by the last parameter of Update.
		/// </summary>
		bool GetUserCanRemoveCoverWellFromInvoice();

		bool IsPNPlusEnabled();

		#endregion
	}
}
