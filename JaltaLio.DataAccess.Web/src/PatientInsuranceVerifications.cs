/*
 * Stores and reads back request and response text for insurance verifications through the
 * inherited Client. Insert POSTs the two strings and returns an int, Update writes a result and an
 * error message against a PatientInsuranceVerificationId, and the two Get methods return the
 * stored request or response as a string for that id. Keys carry no type prefix and are sent
 * exactly as spelled.
 */
namespace JaltaLio.DataAccess.Web
{
	using JaltaLio.DataAccess;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	public class PatientInsuranceVerifications : DataAccessObject, IPatientInsuranceVerifications, IDataAccessObject
	{
		public string GetRequestById(int PatientInsuranceVerificationId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "PatientInsuranceVerificationId", PatientInsuranceVerificationId }
			};
			return this.Client.Execute<string>("PatientInsuranceVerifications/GetRequestById", "GET", dictionary, 0);
		}

		public string GetResponseById(int PatientInsuranceVerificationId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "PatientInsuranceVerificationId", PatientInsuranceVerificationId }
			};
			return this.Client.Execute<string>("PatientInsuranceVerifications/GetResponseById", "GET", dictionary, 0);
		}

		public int Insert(string Request, string Response)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "Request", Request },
				{ "Response", Response }
			};
			return this.Client.Execute<int>("PatientInsuranceVerifications", "POST", dictionary, 0);
		}

		/// <summary>
		/// Sends only Result, ErrorMessage and the id, so Request and Response are not resent by
		/// this call.
		/// </summary>
		public void Update(int PatientInsuranceVerificationId, string Result, string ErrorMessage)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "Result", Result },
				{ "ErrorMessage", ErrorMessage },
				{ "PatientInsuranceVerificationId", PatientInsuranceVerificationId }
			};
			this.Client.Execute("PatientInsuranceVerifications", "PUT", dictionary, 0);
		}
	}
}
