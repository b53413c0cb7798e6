/*
 * Calls the ReminderActions endpoints using literal route and key strings rather than the shared
 * constants. It can create a token for an appointment and read confirmation or refer-to-a-friend
 * records after an id the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
	public class ReminderActions : DataAccessObject, IReminderActions
	{
		/// <summary>
		/// Both the appointment date and its local form are sent, so the caller must work out the
		/// local time.
		/// </summary>
		public string CreateToken(int AppointmentId, DateTime AppointmentDate, DateTime AppointmentDateLocal, string Provider, string ProviderEmail, string PatientEmail, string Facility, string Subject, int Duration) {
			var getParams = new Dictionary<string, object>() {
				{ "AppointmentId", AppointmentId },
				{ "AppointmentDate", AppointmentDate },
				{ "AppointmentDateLocal", AppointmentDateLocal },
				{ "Provider", Provider },
				{ "ProviderEmail", ProviderEmail },
				{ "PatientEmail", PatientEmail },
				{ "Facility", Facility },
				{ "Subject", Subject },
				{ "Duration", Duration },
			};
			// Sent as GET with the parameters as given. The string the endpoint replies with is
			// returned unchanged.
			var result = Client.Execute<string>("ReminderActions/CreateToken", "GET", getParams);

			return result;
		}

		/// <summary>
		/// The caller tracks and passes in the last confirmation id it has.
		/// </summary>
		public DataSet GetConfirmations(int lastConfirmationId) {
			var getParams = new Dictionary<string, object>() {
				{ "lastConfirmationId", lastConfirmationId },
			};
			var result = Client.GetDataSet("ReminderActions/GetConfirmations", "GET", getParams);

			return result;
		}

		/// <summary>
		/// Works the same way as GetConfirmations, keyed on the last refer-to-a-friend id.
		/// </summary>
		public DataSet GetReferToFriends(int lastReferToFriendId) {
			var getParams = new Dictionary<string, object>() {
				{ "lastReferToFriendId", lastReferToFriendId },
			};
			var result = Client.GetDataSet("ReminderActions/GetReferToFriends", "GET", getParams);

			return result;
		}
	}
}
