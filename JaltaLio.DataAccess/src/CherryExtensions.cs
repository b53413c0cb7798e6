/*
 * Extension helpers on ICherry that turn Cherry data into display values. They provide a date
 * parse held to 2000 or later, a status line and message for a patient, and a readable payment
 * status. Status inputs are upper-cased before they are compared with the constants in
 * CherryPatientStatuses and CherryBalanceStatuses.
 */
using System;
using System.Globalization;

namespace JaltaLio.DataAccess
{
	public static class CherryExtensions
	{
		public static DateTime PaseDateTime(this ICherry cherry, string dateTime)
		{
			// A parse failure, including null or empty text, leaves d as DateTime.MinValue, and
			// the year check below replaces it.
			DateTime.TryParse(
				dateTime,
				CultureInfo.InvariantCulture,
				DateTimeStyles.AdjustToUniversal,
				out DateTime d);

			// Any date before 2000, whether parsed or not, becomes 2000-01-01.
			if (d.Year >= 2000)
			{
				return d;
			}

			return new DateTime(2000, 1, 1);
		}

		public static void FormatPatientStatus(
			this ICherry cherry,
			string patientStatus,
			string balanceStatus,
			string phone,
			double balance,
			out string statusText,
			out string statusMessage)
		{
			statusText = "";
			statusMessage = "";

			string formattedPhone = phone;
			// Only a bare ten-character value is reformatted: "5551234567" becomes
			// "(555)123-4567". Any other value is shown as given, and a null phone throws here.
			if (phone.Length == 10 && !phone.Contains("(") && !phone.Contains(")") && !phone.Contains("-"))
			{
				formattedPhone = "(" + phone.Substring(0, 3) + ")" + phone.Substring(3, 3) + "-" + phone.Substring(6, 4);
			}

			// Patient status is checked before balance status, so a pending or inactive patient
			// gets that message whatever the balance says.
			if (patientStatus.ToUpper() == CherryPatientStatuses.Pending)
			{
				statusText = "Patient pending.";
				statusMessage = "Patient has to complete Cherry application by following link on their phone " + formattedPhone + ".";
			}
			else if (patientStatus.ToUpper() == CherryPatientStatuses.Inactive)
			{
				statusText = "Patient inactive.";
				statusMessage = "This patient's account is inactive, they can contact Cherry support at 888-839-7171 for help.";
			}
			else if (balanceStatus.ToUpper() == CherryBalanceStatuses.Valid)
			{
				statusText = "Balance valid.";
				// Under an en-US culture, 1234.5 shows as "$1,234.50".
				statusMessage = "This patient has a Cherry balance of " + balance.ToString("$#,##0.00") + ".";
			}
			else if (balanceStatus.ToUpper() == CherryBalanceStatuses.Invalid)
			{
				statusText = "Balance invalid.";
				statusMessage = "This patient has no Cherry balance.";
			}
			else if (balanceStatus.ToUpper() == CherryBalanceStatuses.Expired)
			{
				statusText = "Balance expired.";
				statusMessage = "This patient's balance has expired.";
			}
			else if (balanceStatus.ToUpper() == CherryBalanceStatuses.Pending)
			{
				statusText = "Balance pending.";
				statusMessage = "Additional information is required from the patient before balance is re-evaluated.";
			}
		}

		public static string FormatPaymentStatus(
			this ICherry cherry,
			string paymentStatus,
			string paymentResponse)
		{
			// Null or empty inputs become "", so every comparison below works on upper-case text.
			string status = "";
			if (!string.IsNullOrEmpty(paymentStatus))
			{
				status = paymentStatus.ToUpper();
			}

			string resp = "";
			if (!string.IsNullOrEmpty(paymentResponse))
			{
				resp = paymentResponse.ToUpper();
			}

			string final = "";
			// Each branch tests both inputs and the first match wins. Status "FAIL" with response
			// "PROCESSING" therefore gives Processing.
			if (status == "PROCESSING" 
				|| status == "PROCESSSING" 
				|| resp == "PROCESSING"
				|| resp == "Payment Creation Request Accepted".ToUpper())
			{
				final = "PROCESSING";
			}
			else if (status == "SUCCESS" || resp == "APPROVED")
			{
				final = "APPROVED";
			}
			else if (status == "FAIL" || status == "FAILURE" || resp == "FAIL" || resp == "FAILURE")
			{
				final = "FAIL";
			}
			else if (status == "EXPIRED" || resp == "EXPIRED")
			{
				final = "EXPIRED";
			}
			else if (status == "CANCELLED" || resp == "CANCELLED")
			{
				final = "CANCELLED";
			}
			else if (status == "REFUNDED" || resp == "REFUNDED")
			{
				final = "REFUNDED";
			}
			else if (resp != "")
			{
				final = resp;
			}
			else if (status != "")
			{
				final = status;
			}

			string formattedFinal = final;
			// Capitalises only the first letter: "PAYMENT DECLINED" becomes "Payment declined". An
			// empty result returns "".
			if (final.Length > 1)
			{
				formattedFinal = final[0].ToString().ToUpper();
				formattedFinal += final.ToLower().Substring(1);
			}

			return formattedFinal;
		}
	}
}
