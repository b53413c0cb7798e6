/*
 * Reads and writes a patient's responsible party record through Client. GetByPatientId fetches one
 * DataRow, and bCountryCode is forwarded as a flag that defaults to false. UpdateChanged sends
 * every field of the record in one PUT, together with the caller's changed bool array as given,
 * rather than sending only some fields.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
	#region class PatientRespParty

	public class PatientRespParty : DataAccessObject, IPatientRespParty
	{
		#region Constructors

		public PatientRespParty()
		{
		}
		#endregion

		#region Methods

		public DataRow GetByPatientId(int nPatientId, bool bCountryCode = false)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			// bCountryCode is optional, so callers that leave it out send false and the key is
			// present on every call.
			parameters.Add("bCountryCode", bCountryCode);
			return Client.GetDataRow("PatientRespParty/GetByPatientId", "GET", parameters);
		}

		/// <summary>
		/// Most of these are strings in one long positional list, so a caller who shifts a value by
		/// one position still compiles and sends it under the wrong key. The length and order of
		/// changed are not checked here against the other thirty-eight values.
		/// </summary>
		public void UpdateChanged(int nPatientId, string strRelationship, string strNickName, string strLastName, string strFirstName,
						string strMI, DateTime dtDOB, string strSSN, string strAddress, string strApt, string strCity, string strState,
						string strZip, string strZip4, string strHomePhone, string strCell, string strEmployer, string strEmployerAddress,
						string strEmployerCity, string strEmployerState, string strEmployerZip, string strEmployerZip4, string strEmployerPhone,
						string strEmployerFax, string strOccupation, string strExtension, string strCountry, string strEmployerCountry,
						string strHomePhoneIntl, string strCellIntl, string strEmployerPhoneIntl, string strEmployerFaxIntl,
						string employeeStatus, int nRelationship, string strSex, DateTime dtRetiredDate, int nEntityType, int nOccupationId, bool[] changed)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			// Relationship is sent in two forms: as text under strRelationship and as an int under
			// nRelationship further down.
			parameters.Add("strRelationship", strRelationship);
			parameters.Add("strNickName", strNickName);
			parameters.Add("strLastName", strLastName);
			parameters.Add("strFirstName", strFirstName);
			parameters.Add("strMI", strMI);
			// dtDOB and dtRetiredDate are non-nullable DateTime, so the caller must always supply
			// some date for both.
			parameters.Add("dtDOB", dtDOB);
			parameters.Add("strSSN", strSSN);
			parameters.Add("strAddress", strAddress);
			parameters.Add("strApt", strApt);
			parameters.Add("strCity", strCity);
			parameters.Add("strState", strState);
			parameters.Add("strZip", strZip);
			parameters.Add("strZip4", strZip4);
			parameters.Add("strHomePhone", strHomePhone);
			parameters.Add("strCell", strCell);
			parameters.Add("strEmployer", strEmployer);
			parameters.Add("strEmployerAddress", strEmployerAddress);
			parameters.Add("strEmployerCity", strEmployerCity);
			parameters.Add("strEmployerState", strEmployerState);
			parameters.Add("strEmployerZip", strEmployerZip);
			parameters.Add("strEmployerZip4", strEmployerZip4);
			parameters.Add("strEmployerPhone", strEmployerPhone);
			parameters.Add("strEmployerFax", strEmployerFax);
			parameters.Add("strOccupation", strOccupation);
			parameters.Add("strExtension", strExtension);
			parameters.Add("strCountry", strCountry);
			parameters.Add("strEmployerCountry", strEmployerCountry);
			// Each home, cell, employer phone and fax field has an Intl twin under its own key.
			// Both versions are sent, and this method does not choose between them.
			parameters.Add("strHomePhoneIntl", strHomePhoneIntl);
			parameters.Add("strCellIntl", strCellIntl);
			parameters.Add("strEmployerPhoneIntl", strEmployerPhoneIntl);
			parameters.Add("strEmployerFaxIntl", strEmployerFaxIntl);
			// employeeStatus is the only key without a type prefix, so keep its spelling exactly
			// as it is.
			parameters.Add("employeeStatus", employeeStatus);
			parameters.Add("nRelationship", nRelationship);
			parameters.Add("strSex", strSex);
			parameters.Add("dtRetiredDate", dtRetiredDate);
			parameters.Add("nEntityType", nEntityType);
			parameters.Add("nOccupationId", nOccupationId);
			// The dictionary holds the caller's changed array itself, not a copy, so later edits
			// to that array also change what this entry refers to.
			parameters.Add("changed", changed);
			Client.Execute("PatientRespParty/UpdateChanged", "PUT", parameters);
		}

		#endregion  
	}

	#endregion
}
