/*
 * Reads and writes the one emergency-contact row kept per patient in PatientEmergencyContact,
 * keyed by PatientId. GetByPatientId is the shared lookup, and CreateIfNeeded uses a null result
 * from it to decide whether Insert must add a blank row holding only the PatientId. Update builds
 * a partial UPDATE from a bool array of change flags, so only the flagged columns are written. It
 * calls CreateIfNeeded first so the UPDATE has a row to change, and it does so only when at least
 * one flag is set.
 */
namespace JaltaLio.DataAccess.Database
{
	using System;
    using System.Collections.Generic;
    using System.Data;
	using System.Windows.Forms;

	/// <summary>
	/// PatientEmergencyContact DAO
	/// </summary>
	public class PatientEmergencyContact : DataAccessObject, IPatientEmergencyContact
    {    
		/// <summary>
        /// Gets PatientEmergencyContact data row by patient id  
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>  
		/// <returns>PatientEmergencyContact DataRow</returns>  
        public DataRow GetByPatientId(int nPatientId)
		{
            // The row is found by PatientId, not by its own id; CreateIfNeeded treats a null
            // result as meaning this patient has no record yet.
            string strSql = "SELECT * FROM PatientEmergencyContact WHERE PatientId = ?patientid;";

            Dictionary<string, Object> dictParameters = new Dictionary<string, Object>
            {
                { "?patientid", nPatientId }
            };
            return this.Client.GetDataRow(strSql, dictParameters);
		}

		/// <summary>
        /// Creates PatientEmergencyContact record if not exists  
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>  
		public void CreateIfNeeded(int nPatientId)
		{
			// Check-then-insert, so a second call for the same patient finds the row and inserts
			// nothing.
			if (null == this.GetByPatientId(nPatientId))
			{
				this.Insert(nPatientId);
			}
		}

		/// <summary>
        /// Inserts PatientEmergencyContact record  
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>  
		public void Insert(int nPatientId)
        {
            // Only PatientId is written; the other columns keep the table's defaults until Update
            // fills them.
            string strSql = "INSERT INTO PatientEmergencyContact (PatientId) VALUES (?patientid);";

            Dictionary<string, Object> dictParameters = new Dictionary<string, Object>
            {
                { "?patientid", nPatientId }
            };
            this.Client.Execute(strSql, dictParameters);
        }

        /// <summary>
        /// Updates PatientEmergencyContact record
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>
        /// <param name="strRelationship">Relationship in text format</param>
        /// <param name="strNickName">Nickname</param>
        /// <param name="strLastName">Last name</param>
        /// <param name="strFirstName">First name</param>
        /// <param name="strMI">Middle initial</param>
        /// <param name="strAddress">Address</param>
        /// <param name="strApt">Apartment number</param>
        /// <param name="strCity">City</param>
        /// <param name="strState">State</param>
        /// <param name="strZip">ZIP</param>
        /// <param name="strZip4">Zip4</param>
        /// <param name="strHomePhone">home phone number</param>
        /// <param name="strWorkPhone">work phone number</param>
        /// <param name="strCountry">Country</param>
        /// <param name="strHomePhoneIntl">Home phone international number</param>
        /// <param name="strWorkPhoneIntl">work international number</param>
        /// <param name="nRelationshipId">Relationship id</param>
        /// <param name="strCellPhoneIntl">Cell phone international number</param>
        /// <param name="strCellPhone">cell phone number</param>
        /// <param name="changed">Contacts which info was changed</param>
        public void Update(int nPatientId, string strRelationship, string strNickName, string strLastName, string strFirstName, string strMI, string strAddress, string strApt,
            string strCity, string strState, string strZip, string strZip4, string strHomePhone, string strWorkPhone, string strCountry, string strHomePhoneIntl,
            string strWorkPhoneIntl, int nRelationshipId, string strCellPhoneIntl, string strCellPhone, bool[] changed)
        {
            string strSql = "";
            string strUpdates = "";
            // nPointer starts at 1, so changed[0] is never read. The 19 flags sit at indices 1
            // through 19, in the fixed order of the checks below, so the caller's array needs at
            // least 20 elements or an IndexOutOfRangeException is thrown.
            int nPointer = 1;

			// strState must not be null, because its Length is read before any flag is checked.
			// Values of up to three characters, such as "ny", become "NY", while longer names keep
			// their case.
			if (strState.Length < 4)
			{
				strState = strState.ToUpper();
			}

			// Each set flag appends one "Column=?placeholder," fragment; with only flags 3 and 4
			// set, strUpdates becomes "LastName=?lastname,FirstName=?firstname,".
			if (changed[nPointer++])
				strUpdates += "Relationship=?relationship,";
			if (changed[nPointer++])
				strUpdates += "NickName=?nickname,";
			if (changed[nPointer++])
				strUpdates += "LastName=?lastname,";
			if (changed[nPointer++])
				strUpdates += "FirstName=?firstname,";
			if (changed[nPointer++])
				strUpdates += "MiddleInitial=?mi,";
			if (changed[nPointer++])
				strUpdates += "Address=?address,";
			if (changed[nPointer++])
				strUpdates += "Apt=?apt,";
			if (changed[nPointer++])
				strUpdates += "City=?city,";
			if (changed[nPointer++])
				strUpdates += "State=?state,";
			if (changed[nPointer++])
				strUpdates += "Zip=?zip,";
			if (changed[nPointer++])
				strUpdates += "Zip4=?zip4,";
			if (changed[nPointer++])
				strUpdates += "HomePhone=?homephone,";
			if (changed[nPointer++])
				strUpdates += "WorkPhone=?workphone,";
			if (changed[nPointer++])
				strUpdates += "Country=?country,";
			if (changed[nPointer++])
				strUpdates += "HomePhoneIntl=?homephoneintl,";
			if (changed[nPointer++])
				strUpdates += "WorkPhoneIntl=?workphoneintl,";
			if (changed[nPointer++])
				strUpdates += "PatientinsuredRelationshipId=?relationshipid,";
			if (changed[nPointer++])
				strUpdates += "CellPhoneIntl=?cellphoneintl,";
			if (changed[nPointer++])
				strUpdates += "CellPhone=?cellphone,";

			// When no flag is set, nothing is written and no row is created, so an unchanged form
			// leaves the table untouched.
			if (strUpdates.Length>0)
            {
                Dictionary<string, Object> dictParameters = new Dictionary<string, Object>();

				// An UPDATE on a patient with no row would change nothing, so a blank row is
				// inserted first if needed.
				this.CreateIfNeeded(nPatientId);
				
				// Drops the trailing comma left by the last fragment, so
				// "LastName=?lastname,FirstName=?firstname," becomes
				// "LastName=?lastname,FirstName=?firstname".
				strUpdates = strUpdates.Substring(0, strUpdates.Length - 1);
                strSql = "UPDATE PatientEmergencyContact SET " + strUpdates + " WHERE PatientId=?patientid";

                // The second pass rereads the flags in exactly the same order, so each placeholder
                // in the SET clause gets its matching parameter and no extra ones are added. A new
                // column must go at the same position in both passes and in the caller's array.
                nPointer = 1;
                if (changed[nPointer++])
                    dictParameters.Add("?relationship", strRelationship);
                if (changed[nPointer++])
                    dictParameters.Add("?nickname", strNickName);
                if (changed[nPointer++])
                    dictParameters.Add("?lastname", strLastName);
                if (changed[nPointer++])
                    dictParameters.Add("?firstname", strFirstName);
                if (changed[nPointer++])
                    dictParameters.Add("?mi", strMI);
                if (changed[nPointer++])
                    dictParameters.Add("?address", strAddress);
                if (changed[nPointer++])
                    dictParameters.Add("?apt", strApt);
                if (changed[nPointer++])
                    dictParameters.Add("?city", strCity);
                if (changed[nPointer++])
                    dictParameters.Add("?state", strState);
                if (changed[nPointer++])
                    dictParameters.Add("?zip", strZip);
                if (changed[nPointer++])
                    dictParameters.Add("?zip4", strZip4);
                if (changed[nPointer++])
                    dictParameters.Add("?homephone", strHomePhone);
                if (changed[nPointer++])
                    dictParameters.Add("?workphone", strWorkPhone);
                if (changed[nPointer++])
                    dictParameters.Add("?country", strCountry);
                if (changed[nPointer++])
                    dictParameters.Add("?homephoneintl", strHomePhoneIntl);
                if (changed[nPointer++])
                    dictParameters.Add("?workphoneintl", strWorkPhoneIntl);
                if (changed[nPointer++])
                    dictParameters.Add("?relationshipid", nRelationshipId);
                if (changed[nPointer++])
                    dictParameters.Add("?cellphoneintl", strCellPhoneIntl);
                if (changed[nPointer++])
                    dictParameters.Add("?cellphone", strCellPhone);
                
                // The WHERE placeholder is needed whichever flags are set, so it is added
                // unconditionally.
                dictParameters.Add("?patientid", nPatientId);

                this.Client.Execute(strSql, dictParameters);
			}
		}
	}

}
