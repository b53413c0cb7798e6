/*
 * Keeps the integration settings in one database row with Id 1, and pushes appointment, provider
 * and location data to the remote API through Client.SwellInterface. Get creates that row on first
 * read, and every getter reads it again, falling back to an empty or zero value when the read
 * fails. Connect chains three remote calls for users, SSO token and teams, and stores their
 * results only if every step returns usable data. Before sending, outgoing payloads have their
 * times converted to the fixed target zone. A single appointment goes to Client.SwellQueue when
 * its send throws or the appointment already has pending queued items.
 */
using JaltaLio.DataAccess.Database.Common;
using System;
using System.Collections.Generic;
using System.Data;
using TimeZoneConverter;

namespace JaltaLio.DataAccess.Database
{
	public class SwellIntegration : DataAccessObject, ISwellIntegration
	{
		/// <summary>
		/// An IANA zone id, which TZConvert turns into a TimeZoneInfo.
		/// </summary>
		private string timezone = "America/Phoenix"; // Hard coded on the Swell side and not taken from the practice time zone

		/// <summary>
		/// Returns the settings row. On first use it inserts a default row, with an empty token and
		/// not connected, and then reads again. An exception from either query gives null, so the
		/// getters return their defaults.
		/// </summary>
		public DataRow Get()
		{
			try
			{			
				string strSql = "SELECT * FROM SwellIntegration WHERE Id = 1"; 
				DataRow dr = Client.GetDataRow(strSql);

				if (dr == null)
				{
					strSql = "INSERT INTO SwellIntegration (Id, ApiToken, IsConnected) VALUES (1, '', 0)";
					Client.GetDataRow(strSql);

					return Get();
				}
				else
					return dr;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public bool IsConnected()
		{
			var record = this.Get();
			return record == null ? false : Convert.ToBoolean(record["IsConnected"]);
		}

		public string GetApiToken()
		{
			var record = this.Get();
			return record == null ? "" : Convert.ToString(record["ApiToken"]);
		}

		public int GetCompanyId()
		{
			var record = this.Get();
			return record == null ? 0 : Convert.ToInt32(record["CompanyId"]);
		}

		public int GetUserId()
		{
			var record = this.Get();
			return record == null ? 0 : Convert.ToInt32(record["UserId"]);
		}

		public string GetSSOToken()
		{
			var record = this.Get();
			return record == null ? "" : Convert.ToString(record["SSOToken"]);
		}

		/// <summary>
		/// Overwrites every field of the row using named parameters. Connect calls it only after
		/// all three remote lookups succeed.
		/// </summary>
		public void Update(string ApiToken, int CompanyId, int UserId, string SSOToken, bool Connected)
		{
			string strSql = "UPDATE SwellIntegration SET ApiToken = ?ApiToken, CompanyId = ?CompanyId, UserId = ?UserId, SSOToken = ?SSOToken, IsConnected = ?IsConnected WHERE Id = 1";
			Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?ApiToken", ApiToken }, { "?CompanyId", CompanyId }, { "?UserId", UserId }, { "?SSOToken", SSOToken }, { "?IsConnected", Connected } };
			Client.Execute(strSql, parameters);
		}

		/// <summary>
		/// The single-column setters leave the other fields untouched.
		/// </summary>
		public void SetApiToken(string ApiToken)
		{
			string strSql = "UPDATE SwellIntegration SET ApiToken = ?ApiToken WHERE Id = 1";
			Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?ApiToken", ApiToken } };
			Client.Execute(strSql, parameters);
		}

		public void SetSSOToken(string SSOToken)
		{
			string strSql = "UPDATE SwellIntegration SET SSOToken = ?SSOToken WHERE Id = 1";
			Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?SSOToken", SSOToken } };
			Client.Execute(strSql, parameters);
		}

		public void SetConnected(bool Connected)
		{
			string strSql = "UPDATE SwellIntegration SET IsConnected = ?IsConnected WHERE Id = 1";
			Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?IsConnected", Connected } };
			Client.Execute(strSql, parameters);
		}

		/// <summary>
		/// Uses the first user returned for the token. Its id fetches an SSO token, that token
		/// fetches the teams, and the first team id becomes the company id. Returns false and
		/// writes nothing if any step gives nothing usable. Exceptions thrown by the requests
		/// propagate to the caller.
		/// </summary>
		public bool Connect(string ApiToken)
		{
			bool bResult = false;

			// Get the user information to get the USER ID
			var usersRes = Client.SwellInterface.GetUsers(ApiToken);

			if (usersRes.Users.Length > 0 && usersRes.Users[0].UserId > 0)
			{
				// Get the SSO TOKEN
				var seoToken = Client.SwellInterface.GetSSOToken(usersRes.Users[0].UserId, ApiToken);

				if (seoToken != null && !string.IsNullOrEmpty(seoToken.Token))
				{
					// Get the TEAMS to get the COMPANY ID
					var swellTeamResponse = Client.SwellInterface.GetTeams(seoToken.Token);

					if (swellTeamResponse.Data.Length > 0 && swellTeamResponse.Data[0].Id > 0)
					{
						// 3. Fill information into database
						Update(ApiToken, swellTeamResponse.Data[0].Id, usersRes.Users[0].UserId, seoToken.Token, true);

						bResult = true;
					}
				}
			}
			return bResult;
		}

		/// <summary>
		/// Sends every provider payload and then every location payload, converting times first.
		/// There is no connection check and no queueing here, so a send that throws ends the loop
		/// and propagates to the caller.
		/// </summary>
		public void SyncData()
		{
			var providers = Client.Providers.GetForSwell(timezone, ""); // "" for no token filter
			var locations = Client.ServiceFacilities.GetForSwell(timezone, "");
			
			List<SwellPayload> payloads = new List<SwellPayload>();
			payloads.AddRange(providers);
			payloads.AddRange(locations);

			// Set the practice default timezone and send each payload
			foreach (var payload in payloads)
            {
				// StatusUpdatedAt is read as UTC, while StartTime and EndTime are read as
				// practice-local time in Client.TimeZone.
				payload.StatusUpdatedAt = setTimeZoneFromUtc(payload.StatusUpdatedAt, timezone);
				payload.StartTime = setTimeZoneFromPractice(payload.StartTime, timezone);
				payload.EndTime = setTimeZoneFromPractice(payload.EndTime, timezone);
				Client.SwellInterface.SendPayload(payload);
			}
		}

		/// <summary>
		/// The strings New, Update and Delete go into the payload's status field as they are.
		/// </summary>
		public void SendInsert(int PatientId, int ApptId)
        {
			SendAppointment(PatientId, ApptId, "New");
        }

		public void SendUpdate(int PatientId, int ApptId)
		{
			SendAppointment(PatientId, ApptId, "Update");
		}

		public void SendDelete(int PatientId, int ApptId)
		{
			SendAppointment(PatientId, ApptId, "Delete");
		}

		/// <summary>
		/// Does nothing unless the stored row says connected. If the queue already holds pending
		/// items for this appointment, the new payload is queued behind them rather than sent ahead
		/// of them. A failed send is queued too, carrying the error message and the server time.
		/// </summary>
		private void SendAppointment(int PatientId, int ApptId, string Status)
        {
			// Only send to Swell if it's setup
			if (IsConnected())
            {
				bool bGoToQueue = false;
				string errMsg = "";

				// Get the item
				var payload = Client.PatientAppointments.GetForSwell(PatientId, ApptId);
				payload.Timezone = timezone;

				// Set the practice default timezone
				payload.StatusUpdatedAt = setTimeZoneFromUtc(payload.StatusUpdatedAt, timezone);
				payload.StartTime = setTimeZoneFromPractice(payload.StartTime, timezone);
				payload.EndTime = setTimeZoneFromPractice(payload.EndTime, timezone);

				payload.Status = Status;

				// Send Payload or add to queue
				try
				{
					bool bExisting = Client.SwellQueue.AreTherePendingByApptId(payload.ApptId);
					if (!bExisting)
					{
						Client.SwellInterface.SendPayload(payload);
					}
					else
					{
						bGoToQueue = true;
						errMsg = "Pending sync for this appointment.";
					}
				}
				catch (Exception ex)
				{
					bGoToQueue = true;
					errMsg = ex.Message;
				}

				if (bGoToQueue)
				{
					payload.LastError = errMsg;
					payload.LastErrorDate = Client.JaltaLioClock.GetServerDateTime();

					Client.SwellQueue.Insert(payload);
				}
			}
        }

		/// <summary>
		/// The Kind is forced to Unspecified because ConvertTimeFromUtc throws for Local values,
		/// and the value is then read as UTC. For a zone at UTC-7, 18:00 becomes 11:00.
		/// </summary>
		private DateTime setTimeZoneFromUtc(DateTime dateTime, string strMysqlTimeZone)
		{
			// Purpose: fomulate a local time for the user’s clinics location
			TimeZoneInfo convertToTimeZone = TZConvert.GetTimeZoneInfo(strMysqlTimeZone);
			return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), convertToTimeZone);
		}

		/// <summary>
		/// Converts practice-local time to UTC using Client.TimeZone, then to the target zone named
		/// by strMysqlTimeZone. ConvertTimeToUtc throws for a local time that does not exist in the
		/// practice zone.
		/// </summary>
		private DateTime setTimeZoneFromPractice(DateTime dateTime, string strMysqlTimeZone)
		{
			TimeZoneInfo convertFromTimeZone = TZConvert.GetTimeZoneInfo(Client.TimeZone);
			DateTime fromZonesToUtc = TimeZoneInfo.ConvertTimeToUtc(dateTime, convertFromTimeZone);

			// Purpose: fomulate a local time for the user’s clinics location
			TimeZoneInfo convertToTimeZone = TZConvert.GetTimeZoneInfo(strMysqlTimeZone);
			return TimeZoneInfo.ConvertTimeFromUtc(fromZonesToUtc, convertToTimeZone);
		}

		private static string getOffsetFromTimeZone(string strMysqlTimeZone)
		{
			TimeZoneInfo tzi = TZConvert.GetTimeZoneInfo(strMysqlTimeZone);
			DateTime convertedTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Unspecified), tzi);
			return String.Format("GMT{0:zzz}", convertedTime);
		}
	}
}
