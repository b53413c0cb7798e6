/*
 * Reads and writes fax settings for the logged-in practice in the EFaxPractices table, and reads
 * shared admin and API credential rows. UpdateConfiguration first fetches the practice's row
 * through getConfigurationByLoggedPracticeId, then updates that row if it exists or inserts a new
 * one if not. GetPracticeIdByUserId and GetPracticeIdByFaxNumber map a fax user id or fax number
 * back to a practice id. Each query names its table through the {PracticesPrefix} placeholder and
 * runs through Client.
 */
using JaltaLio.Log;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
	public class EFax : DataAccessObject, IEFax
	{
		#region Interface methods
		/// <summary>
		/// Returns the EFaxPractices row associated with the current user
		/// </summary>
		public DataRow GetConfiguration()
		{
			return getConfigurationByLoggedPracticeId();
		}

		/// <summary>
		/// Returns an EFaxAdminUsers row
		/// </summary>
		public DataRow GetAdminCredentials()
		{
			// Returns the first enabled admin row the database yields; with no ORDER BY, the query
			// does not fix which row comes back when several are enabled.
			string strSql = "SELECT Id, AccountNumber, UserName, Password FROM {PracticesPrefix}EFaxAdminUsers WHERE Disabled = 0 LIMIT 1;";

			return Client.GetDataRow(strSql);
		}

		/// <summary>
		/// Returns an EFaxApiKeys row
		/// </summary>
		public DataRow GetApiCredentials()
		{
			string strSql = "SELECT Id, ApplicationId, SecretKey FROM {PracticesPrefix}EFaxApiKeys WHERE Disabled = 0 LIMIT 1;";

			return Client.GetDataRow(strSql);
		}

		public void UpdateConfiguration(string strEFaxUserId, string strEFaxNumber, bool bEFaxEnabled, string strMyFaxUser, string strMyFaxPassword, bool bMyFaxEnabled)
		{
			// A null row means this practice has no configuration yet, so the insert branch
			// creates one; otherwise all six settings on the existing row are overwritten.
			DataRow row = getConfigurationByLoggedPracticeId();
			
			if (row != null)
			{
				updateConfigurationByLoggedPracticeId(
					strEFaxUserId,
					strEFaxNumber,
					bEFaxEnabled,
					strMyFaxUser,
					strMyFaxPassword,
					bMyFaxEnabled
				);
			}
			else
			{
				insertConfigurationByLoggedPracticeId(
					strEFaxUserId,
					strEFaxNumber,
					bEFaxEnabled,
					strMyFaxUser,
					strMyFaxPassword,
					bMyFaxEnabled
				);
			}
		}

		/// <summary>
		/// Returns the PracticeId for the given eFax user id
		/// </summary>
		public int GetPracticeIdByUserId(string strUserId)
		{
			string strSql = "SELECT PracticeId FROM {PracticesPrefix}EFaxPractices WHERE EFaxUserId = ?EFaxUserId ";

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "?EFaxUserId", strUserId }
			};

			return Client.GetValue<int>(strSql, data);
		}

		public void UpdateMyFaxInactiveAccount()
		{
			// EFaxEnabled is recomputed from the stored user id, so a user id of 'abc' gives 1 and
			// an empty string gives 0. MyFax is switched off and marked offline. Only the
			// logged-in practice's row is touched.
			string strSql = "UPDATE {PracticesPrefix}EFaxPractices "
						  + "SET EFaxEnabled = LENGTH(EFaxUserId) > 0, MyFaxEnabled = 0, MyFaxOffline = 1 "
						  + "WHERE PracticeId = ?PracticeId ";

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "?PracticeId", Client.LoggedPracticeId }
			};

			Client.Execute(strSql, data);
		}

		/// <summary>
		/// Returns the PracticeId for the given fax number
		/// </summary>
		public int GetPracticeIdByFaxNumber(string strFaxNumber)
		{
			string strSql = "SELECT PracticeId FROM {PracticesPrefix}EFaxPractices WHERE EFaxNumber = ?EFaxNumber ";

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "?EFaxNumber", strFaxNumber }
			};

			return Client.GetValue<int>(strSql, data);
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Returns the EFaxPractices row associated with the ccurrent user
		/// </summary>
		private DataRow getConfigurationByLoggedPracticeId()
		{
			// Selects every column, so the row GetConfiguration returns includes the stored MyFax
			// password and any other column in the table.
			string strSql = "SELECT * FROM {PracticesPrefix}EFaxPractices WHERE PracticeId = ?PracticeId ";

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "?PracticeId", Client.LoggedPracticeId }
			};

			return Client.GetDataRow(strSql, data);
		}

		private void updateConfigurationByLoggedPracticeId(string strEFaxUserId, string strEFaxNumber, bool bEFaxEnabled, string strMyFaxUser, string strMyFaxPassword, bool bMyFaxEnabled)
		{
			string strSql = "UPDATE {PracticesPrefix}EFaxPractices "
						  + "SET EFaxUserId = ?EFaxUserId, EFaxNumber = ?EFaxNumber, EFaxEnabled = ?EFaxEnabled, MyFaxUser = ?MyFaxUser, MyFaxPassword = ?MyFaxPassword, MyFaxEnabled = ?MyFaxEnabled "
						  + "WHERE PracticeId = ?PracticeId";

			// The practice id always comes from Client.LoggedPracticeId, never from the caller, so
			// a call can only change the current practice's row.
			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "?EFaxUserId", strEFaxUserId },
				{ "?EFaxNumber", strEFaxNumber },
				{ "?EFaxEnabled", bEFaxEnabled },
				{ "?MyFaxUser", strMyFaxUser },
				{ "?MyFaxPassword", strMyFaxPassword },
				{ "?MyFaxEnabled", bMyFaxEnabled },
				{ "?PracticeId", Client.LoggedPracticeId }
			};

			Client.Execute(strSql, data);
		}

		private int insertConfigurationByLoggedPracticeId(string strEFaxUserId, string strEFaxNumber, bool bEFaxEnabled, string strMyFaxUser, string strMyFaxPassword, bool bMyFaxEnabled)
		{
			string strSql = "INSERT INTO {PracticesPrefix}EFaxPractices (PracticeId, EFaxUserId, EFaxNumber, EFaxEnabled, MyFaxUser, MyFaxPassword, MyFaxEnabled) " 
						  + "VALUES (?PracticeId, ?EFaxUserId, ?EFaxNumber, ?EFaxEnabled, ?MyFaxUser, ?MyFaxPassword, ?MyFaxEnabled)";

			// The new row is keyed to the logged-in practice; only the seven listed columns are
			// given values.
			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "?PracticeId", Client.LoggedPracticeId },
				{ "?EFaxUserId", strEFaxUserId },
				{ "?EFaxNumber", strEFaxNumber },
				{ "?EFaxEnabled", bEFaxEnabled },
				{ "?MyFaxUser", strMyFaxUser },
				{ "?MyFaxPassword", strMyFaxPassword },
				{ "?MyFaxEnabled", bMyFaxEnabled }
			};

			// The Execute result is returned here, but UpdateConfiguration discards it.
			return Client.Execute(strSql, data);
		}
		#endregion
	}
}
