/*
 * Keeps one employer record per patient in PatientEmployerAddress, keyed by PatientId, and reads
 * single fields from it. GetByPatientId is the shared lookup: the phone and employer getters read
 * one column from its row, and CreateIfNeeded uses a null result to decide whether Insert must add
 * a blank row. Each update method calls CreateIfNeeded before its UPDATE so the statement has a
 * row to change. The full Update does so only when at least one change flag is set, and it writes
 * just the flagged columns. GetOccupation resolves the occupation text through the occupation
 * lookup table.
 */
namespace JaltaLio.DataAccess.Database
{
	using System;
    using System.Collections.Generic;
    using System.Data;

	/// <summary>
	/// PatientEmployerAddress DAO
	/// </summary>
	public class PatientEmployerAddress : DataAccessObject, IPatientEmployerAddress
    {
		/// <summary>
        /// Gets PatientEmployerAddress data row by patient id  
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>  
		/// <returns>PatientEmployerAddress DataRow</returns>  
        public DataRow GetByPatientId(int nPatientId, bool bCountryCode = false)
		{
            // Without bCountryCode the row carries only the table's own columns; CreateIfNeeded
            // and the single-field getters use this form.
            string strSql = "SELECT * FROM PatientEmployerAddress WHERE PatientId = ?patientid;";
            if (bCountryCode)
            {
                // The correlated subquery finds the Countries row whose Country name equals the
                // stored country text and returns its iso3166alpha2 value as an extra CountryCode
                // column; when no name matches, CountryCode is NULL.
                strSql = @"SELECT pea.*, (SELECT iso3166alpha2 FROM Countries WHERE Country = pea.country) AS CountryCode
                          FROM PatientEmployerAddress pea
                          WHERE PatientId =?patientid";
            }

            Dictionary<string, Object> dictParameters = new Dictionary<string, Object>
            {
                { "?patientid", nPatientId }
            };
            return this.Client.GetDataRow(strSql, dictParameters);
		}

        /// <summary>
        /// Gets PatientEmployerAddress phone data row by patient id  
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>  
        /// <returns>PatientEmployerAddress phone</returns>  
        public string GetPhoneByPatientId(int nPatientId)
        {
            DataRow dr = GetByPatientId(nPatientId);

            if (dr != null)
            {
                // A DBNull phone becomes an empty string through ToString.
                return dr["phone"].ToString();
            }

            // A patient with no employer row yields an empty string rather than null, so callers
            // cannot tell a missing row from a blank phone.
            return "";
        }

        /// <summary>
        /// Inserts new PatientEmployerAddress record  
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>  
        public void Insert(int nPatientId)
        {
            // Only PatientId is set; the other columns keep the table's defaults until one of the
            // update methods fills them.
            string strSql = "INSERT INTO PatientEmployerAddress (PatientId) VALUES (?patientid);";

            Dictionary<string, Object> dictParameters = new Dictionary<string, Object>
            {
                { "?patientid", nPatientId }
            };
            this.Client.Execute(strSql, dictParameters);
        }

        /// <summary>
        /// Creates PatientEmployerAddress record if not exists  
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
        /// Updates PatientEmployerAddress phone
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>
        /// <param name="strPhone">phone</param>
        public void UpdatePhone(int nPatientId, string strPhone)
        {

            // Ensures the row exists so the UPDATE below has something to change, even when the
            // patient had no employer record yet.
            this.CreateIfNeeded(nPatientId);
            string strSql = "UPDATE PatientEmployerAddress SET Phone=?phone WHERE PatientId=?patientid";

            Dictionary<string, Object> dictParameters = new Dictionary<string, Object>
            {
                { "?phone", strPhone },
                { "?patientid", nPatientId }
            };

            this.Client.Execute(strSql, dictParameters);
        }

      
        /// <summary>
        /// Updates PatientEmployerAddress occupation record
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>
        /// <param name="nOccupationId">Occupation Id</param>
        public void UpdateOccupationId(int nPatientId, int nOccupationId)
        {
            // Same create-first step as UpdatePhone. Only OccupationId changes and the free-text
            // Occupation column is left as it was; GetOccupation uses the lookup description
            // whenever this id is above zero.
            this.CreateIfNeeded(nPatientId);

            string strSql = "UPDATE PatientEmployerAddress SET OccupationId = ?OccupationId WHERE PatientId = ?PatientId";
            Dictionary<string, Object> dictParameters = new Dictionary<string, Object>
            {
                { "?OccupationId", nOccupationId },
                { "?PatientId",  nPatientId }
            };

            this.Client.Execute(strSql, dictParameters);
        }

        /// <summary>
        /// Updates PatientEmployerAddress phone, extension
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>
        /// <param name="strPhone">phone</param>
        /// <param name="strExtension">phone number extension</param>
        public void UpdateBooker(int nPatientId, string strPhone, string strExtension)
        {
            this.CreateIfNeeded(nPatientId);
            // Phone and extension are written together in one statement, and both take the given
            // values even if only one of them differs from what is stored.
            string strSql = "UPDATE PatientEmployerAddress SET Phone=?phone, Ext=?extension WHERE PatientId=?patientid";

            Dictionary<string, Object> dictParameters = new Dictionary<string, Object>
            {
                { "?phone", strPhone },
                { "?extension", strExtension },
                { "?patientid", nPatientId }
            };

            this.Client.Execute(strSql, dictParameters);
        }

        /// <summary>
        /// Updates PatientEmployerAddress record
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>
        /// <param name="strEmployer">Employer</param>
        /// <param name="strAddress">Address</param>
        /// <param name="strCity">City</param>
        /// <param name="strState">State</param>
        /// <param name="strZip">ZIP</param>
        /// <param name="strZip4">Zip4</param>
        /// <param name="strPhone">phone</param>
        /// <param name="strFax">fax phone number</param>
        /// <param name="strOccupation">Occupation</param>
        /// <param name="strExtension">phone number extension</param>
        /// <param name="strCountry">Country</param>
        /// <param name="strPhoneIntl">Phone international number</param>
        /// <param name="strFaxIntl">Fax international number</param>
        /// <param name="nOccupation">Occupation Id</param>
        /// <param name="employeeStatus">Emplyoee Employied(=0) Or Retired Staus(=1)</param>
        /// <param name="dtRetiredDate">Retirement Date</param>
        /// <param name="changed">Contacts which info was changed</param>
        public void Update(int nPatientId, string strEmployer ,string strAddress, string strCity, string strState,
            string strZip, string strZip4, string strPhone, string strFax, string strOccupation, 
            string strExtension, string strCountry, string strPhoneIntl, string strFaxIntl, int nOccupation
            ,string employeeStatus, DateTime dtRetiredDate, bool[] changed)
        {
            string strSql = "";
            string strUpdates = "";
            // Flags are read from index 1, so changed[0] is ignored. The 16 flags run from
            // Employer at index 1 to retireddate at index 16, so the array needs at least 17
            // elements. State is stored exactly as given, with no uppercasing.
            int nPointer = 1;

            // With only flags 1 and 7 set, strUpdates becomes "Employer=?employer,Phone=?phone,".
            if (changed[nPointer++])
                strUpdates += "Employer=?employer,";
            if (changed[nPointer++])
                strUpdates += "Address=?address,";
            if (changed[nPointer++])
                strUpdates += "City=?city,";
            if (changed[nPointer++])
                strUpdates += "State=?state,";
            if (changed[nPointer++])
                strUpdates += "Zip=?zip,";
            if (changed[nPointer++])
                strUpdates += "Zip4=?zip4,";
            if (changed[nPointer++])
                strUpdates += "Phone=?phone,";
            if (changed[nPointer++])
                strUpdates += "Fax=?fax,";
            if (changed[nPointer++])
                strUpdates += "Occupation= ?occupation,";
            if (changed[nPointer++])
                strUpdates += "Ext=?extension,";
            if (changed[nPointer++])
                strUpdates += "Country=?country,";
            if (changed[nPointer++])
                strUpdates += "PhoneIntl=?phoneintl,";
            if (changed[nPointer++])
                strUpdates += "FaxIntl=?faxintl,";
            if (changed[nPointer++])
                strUpdates += "occupationid=?nOccupation,";
            if (changed[nPointer++])
                strUpdates += "employeeStatus=?employeeStatus,";
            if (changed[nPointer++])
                strUpdates += "retireddate=?retireddate,";

            // When no column is flagged, no statement runs and no row is created, so an unchanged
            // form never adds a blank employer row.
            if (strUpdates.Length > 0)
            {
                this.CreateIfNeeded(nPatientId);

                // Removes the final comma, turning "Employer=?employer,Phone=?phone," into
                // "Employer=?employer,Phone=?phone".
                strUpdates = strUpdates.Substring(0, strUpdates.Length - 1);
                strSql = "UPDATE PatientEmployerAddress SET " + strUpdates + " WHERE PatientId=?patientid";

                Dictionary<string, Object> dictParameters = new Dictionary<string, Object>();
                // This second pass over the same flags, in the same order, adds exactly the
                // parameters whose placeholders went into the SET clause. A new column must go at
                // the same position in both passes and in the caller's array.
                nPointer = 1;
                if (changed[nPointer++])
                    dictParameters.Add("?employer", strEmployer);
                if (changed[nPointer++])
                    dictParameters.Add("?address", strAddress);
                if (changed[nPointer++])
                    dictParameters.Add("?city", strCity);
                if (changed[nPointer++])
                    dictParameters.Add("?state", strState);
                if (changed[nPointer++])
                    dictParameters.Add("?zip", strZip);
                if (changed[nPointer++])
                    dictParameters.Add("?zip4", strZip4);
                if (changed[nPointer++])
                    dictParameters.Add("?phone", strPhone);
                if (changed[nPointer++])
                    dictParameters.Add("?fax", strFax);
                if (changed[nPointer++])
                    dictParameters.Add("?occupation", strOccupation);
                if (changed[nPointer++])
                    dictParameters.Add("?extension", strExtension);
                if (changed[nPointer++])
                    dictParameters.Add("?country", strCountry);
                if (changed[nPointer++])
                    dictParameters.Add("?phoneintl", strPhoneIntl);
                if (changed[nPointer++])
                    dictParameters.Add("?faxintl", strFaxIntl);
                if (changed[nPointer++])
                    dictParameters.Add("?nOccupation", nOccupation);
                if (changed[nPointer++])
                    dictParameters.Add("?employeeStatus", employeeStatus);
                // dtRetiredDate is bound as a DateTime and is written only when its flag is set,
                // so an unflagged date leaves the stored value unchanged.
                if (changed[nPointer++])
                    dictParameters.Add("?retireddate", dtRetiredDate);
                
                dictParameters.Add("?patientid", nPatientId);

                this.Client.Execute(strSql, dictParameters);
            }
        }

        /// <summary>
        /// Returns patient's occupation
        /// </summary>
        /// <param name="nPatientId">patient id</param>
        /// <returns>occupation</returns>
        public string GetOccupation(int nPatientId)
        {
            // IF picks occupation.description when occupationid is above zero and the free-text
            // occupation column otherwise; for example, occupationid 0 with text "Teacher" yields
            // "Teacher". The LEFT JOIN keeps the row even when no occupation row matches, giving a
            // NULL description for a positive id with no match. The INNER JOIN with patients, plus
            // deleteduserid = 0, excludes patients whose deleteduserid is nonzero.
            string strSql =
                @"SELECT 
                            IF(patientemployeraddress.occupationid > 0 ,occupation.description,  patientemployeraddress.occupation) AS Occupation
                        FROM 
                            patientemployeraddress
                            INNER JOIN patients ON(patientemployeraddress.patientid = patients.patientid)
                            LEFT JOIN occupation ON (patientemployeraddress.occupationid = occupation.occupationid)
                            WHERE patients.deleteduserid = 0 AND patientemployeraddress.patientid  = ?patientid";

            Dictionary<string, Object> dictParameters = new Dictionary<string, Object>
            {
                { "?patientid", nPatientId }
            };

            return this.Client.GetValue<string>(strSql, dictParameters);
        }

        /// <summary>
        /// Gets PatientEmployerAddress employer data row by patient id  
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>  
        /// <returns>PatientEmployerAddress employer</returns>  
        public string GetEmployerByPatientId(int nPatientId)
        {
            // Same fallback as GetPhoneByPatientId: a missing row gives an empty string, and a
            // DBNull employer also becomes empty through ToString.
            DataRow dr = this.GetByPatientId(nPatientId);

            if (dr != null)
            {
                return dr["employer"].ToString();
            }

            return "";
        }

        /// <summary>
        /// Updates PatientEmployerAddress record
        /// </summary>
        /// <param name="nPatientId">Patient's id</param>
        /// <param name="OccupationStatus">OccupationStatus</param>
        public void UpdateEmployeeStatus(int nPatientId, string OccupationStatus)
        {
            // Creates the row if it is missing, then sets only employeeStatus to the given string;
            // the retirement date column is not touched.
            this.CreateIfNeeded(nPatientId);
            string query = "UPDATE PatientEmployerAddress SET employeeStatus=?employeeStatus WHERE PatientId = ?PatientId";

            Dictionary<string, Object> dictParameters = new Dictionary<string, Object>
            {
                { "?employeeStatus", OccupationStatus },
                { "?PatientId",  nPatientId }
            };

            this.Client.Execute(query, dictParameters);
        }
    }
}
