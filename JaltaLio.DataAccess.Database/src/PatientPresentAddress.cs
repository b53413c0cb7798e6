/*
 * Reads and writes one row per patient in PatientPresentAddress, keyed by PatientId, through the
 * shared Client's parameterized SQL helpers. The fuller update methods first create the row if it
 * is missing via InsertIfNotExits. They then call UpdatedCell before the UPDATE, so the stored
 * cell number is compared with the new one while the old value is still in place, and reminder
 * errors are cleared when the two differ. Cell-number readers build a plus sign, a country code
 * and the local number, using the culture's default phone code when CellIntl is empty.
 * GetIdsByCellNumber matches patients against the same composed form in SQL.
 */
namespace JaltaLio.DataAccess.Database
{
	using System;
	using System.Linq;
	using System.Data;
	using System.Collections.Generic;
	using MySql.Data.MySqlClient;

	public class PatientPresentAddress : DataAccessObject, IPatientPresentAddress
	{
		/// <summary>
		/// Returns the patient's row, or whatever Client.GetDataRow yields when no row matches;
		/// exists relies on that being null. With bCountryCode set, the row also gets a CountryCode
		/// column taken from the first enabled Countries entry whose Country equals the stored
		/// country.
		/// </summary>
		public DataRow GetByPatientId(Int32 nPatientId, bool bCountryCode = false)
		{
			string strSQL = "SELECT * FROM PatientPresentAddress WHERE PatientId=?patientid";
			if (bCountryCode)
			{
				strSQL =
					@"SELECT ppa.*, (SELECT iso3166alpha2 FROM Countries WHERE Country = ppa.country AND NOT Disabled LIMIT 1) AS CountryCode
                          FROM PatientPresentAddress ppa
                          WHERE PatientId=?patientid";
			}
			Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId } };
			return Client.GetDataRow (strSQL, equalConditions);
		}
		public String GetPatientCellNumber(Int32 nPatientId)
		{
			// Reads through Client.PatientPresentAddress rather than calling this instance
			// directly. Convert.ToString turns a DBNull column into an empty string, so a NULL
			// CellIntl also takes the default code. Example: CellIntl empty, default code 1 and
			// Cell 5551234567 give +15551234567. With no row the result is an empty string, which
			// UpdatedCell then treats as different from any new number.
			DataRow dr = Client.PatientPresentAddress.GetByPatientId(nPatientId);
			if (dr != null)
			{
                string strCell = Convert.ToString(dr["cell"]);
                string strCellIntl = Convert.ToString(dr["cellintl"]);
                if (strCellIntl.Length == 0)
                {
                    strCellIntl = Client.Cultures.GetDefaultCountryPhoneCode();
                }
                return "+" + strCellIntl + strCell;
			}
			return "";
		}
        /// <summary>
        /// Same composition as GetPatientCellNumber but without the leading plus, e.g. CellIntl 44
        /// and Cell 7700900123 give 447700900123.
        /// </summary>
        public String GetPatientCellNumberWithoutPlus(Int32 nPatientId)
        {
            DataRow dr = Client.PatientPresentAddress.GetByPatientId(nPatientId);
            if (dr != null)
            {
                string strCell = Convert.ToString(dr["cell"]);
                string strCellIntl = Convert.ToString(dr["cellintl"]);
                if (strCellIntl.Length == 0)
                {
                    strCellIntl = Client.Cultures.GetDefaultCountryPhoneCode();
                }
                return strCellIntl + strCell;
            }
            return "";
        }
        /// <summary>
        /// With unformatted true, parentheses, spaces and hyphens are stripped after composing, so
        /// a stored Cell of (555) 123-4567 with code 1 becomes +15551234567. With false the stored
        /// formatting is kept as is.
        /// </summary>
        public String GetPatientCellNumber(Int32 nPatientId, bool unformatted)
        {
            DataRow dr = Client.PatientPresentAddress.GetByPatientId(nPatientId);
            if (dr != null)
            {
                string strCell = Convert.ToString(dr["cell"]);
                string strCellIntl = Convert.ToString(dr["cellintl"]);
                if (strCellIntl.Length == 0)
                {
                    strCellIntl = Client.Cultures.GetDefaultCountryPhoneCode();
                }
                string phoneNumber = "+" + strCellIntl + strCell;
                if (!unformatted)
                    return phoneNumber;
                return this.unformatPhoneNumber(phoneNumber);
            }
            return "";
        }

        private string unformatPhoneNumber(string phoneNumber)
        {
            // Only these four characters are removed; the plus sign, dots and letters stay.
            return phoneNumber.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
        }

        /// <summary>
        /// Returns only the stored CellIntl value, with no fallback to the default country code,
        /// unlike the cell-number readers above.
        /// </summary>
        public string GetPatientCellIntl(Int32 nPatientId){
            string sql = "SELECT CellIntl FROM PatientPresentAddress WHERE PatientId = ?PatientId";

            var parameters = new Dictionary<string, Object>
            {
                { "?PatientId", nPatientId },
            };

            return this.Client.GetValue<string>(sql, parameters);
        }

        public void Update(Int32 nPatientId, String strAddress, String strApt, String strCity, String strState, String strZip, String strZip4, String strCell)
        {
            // Order matters here. The row must exist for the UPDATE to change anything.
            // UpdatedCell must run before the new Cell is written, because it compares against the
            // value still stored. This overload passes no CellIntl, so the comparison uses the
            // default country code.
            InsertIfNotExits(nPatientId);
            UpdatedCell(true, nPatientId, strCell);
            // States shorter than four characters are treated as codes and uppercased, e.g. ny
            // becomes NY while Texas is left as given; strState must not be null because its
            // Length is read.
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }
            String strSQL = "UPDATE PatientPresentAddress SET Address=?address, Apt=?apt, City=?city, State=?state, Zip=?zip, Zip4=?zip4, Cell=?cell WHERE PatientId=?patientid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?address", strAddress }, { "?apt", strApt }, { "?city", strCity }, { "?state", strState }, { "?zip", strZip }, { "?zip4", strZip4 }, { "?cell", strCell }, { "?patientid", nPatientId } };
            Client.Execute(strSQL, equalConditions);
        }
        public void Update(Int32 nPatientId, String strAddress, String strApt, String strCity, String strState, String strZip, String strZip4, String strHomePhone, String strCell, String strCountry, String strHomePhoneIntl, String strCellIntl)
        {
            InsertIfNotExits(nPatientId);
            // Passes the new CellIntl so the change check compares the same composed number that
            // this UPDATE will store.
            UpdatedCell(true, nPatientId, strCell, strCellIntl);
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }
            String strSQL = "UPDATE PatientPresentAddress SET Address=?address, Apt=?apt, City=?city, State=?state, Zip=?zip, Zip4=?zip4, HomePhone=?homephone, Cell=?cell, Country=?country, HomePhoneIntl=?homephoneintl, CellIntl=?cellintl WHERE PatientId=?patientid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?address", strAddress }, { "?apt", strApt }, { "?city", strCity }, { "?state", strState }, { "?zip", strZip }, { "?zip4", strZip4 }, { "?homephone", strHomePhone }, { "?cell", strCell }, { "?country", strCountry }, { "?homephoneintl", strHomePhoneIntl }, { "?cellintl", strCellIntl }, { "?patientid", nPatientId } };
            Client.Execute(strSQL, equalConditions);
        }
        /// <summary>
        /// Works like the full Update but leaves HomePhoneIntl and CellIntl untouched, so the cell
        /// check falls back to the default country code.
        /// </summary>
        public void UpdateBooker(Int32 nPatientId, String strAddress, String strApt, String strCity, String strState, String strZip, String strZip4, String strHomePhone, String strCell, String strCountry)
        {
            InsertIfNotExits(nPatientId);
            UpdatedCell(true, nPatientId, strCell);
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }
            String strSQL = "UPDATE PatientPresentAddress SET Address=?address, Apt=?apt, City=?city, State=?state, Zip=?zip, Zip4=?zip4, HomePhone=?homephone, Cell=?cell, Country=?country WHERE PatientId=?patientid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?address", strAddress }, { "?apt", strApt }, { "?city", strCity }, { "?state", strState }, { "?zip", strZip }, { "?zip4", strZip4 }, { "?homephone", strHomePhone }, { "?cell", strCell }, { "?country", strCountry }, { "?patientid", nPatientId } };
            Client.Execute(strSQL, equalConditions);
        }

        /// <summary>
        /// Writes only the columns whose flag is set. changed is read from index 1 through 12 in
        /// the order Address, Apt, City, State, Zip, Zip4, HomePhone, Cell, Country, HomePhoneIntl,
        /// CellIntl, Carrier. Index 0 is never read, so the array needs at least 13 elements.
        /// Example: flags at 3 and 8 give SET City=?city,Cell=?cell. With no flag set, nothing runs
        /// and no row is inserted.
        /// </summary>
        public void UpdateChanged(Int32 nPatientId, String strAddress, String strApt, String strCity, String strState, String strZip, String strZip4, String strHomePhone, String strCell, String strCountry, String strHomePhoneIntl, String strCellIntl, Int32 carrier, Boolean[] changed)
        {
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }

            String strSQL = "";

            int i = 1;

            if (changed[i++])
            {
                strSQL += "Address=?address,";
            }
            if (changed[i++])
            {
                strSQL += "Apt=?apt,";
            }
            if (changed[i++])
            {
                strSQL += "City=?city,";
            }
            if (changed[i++])
            {
                strSQL += "State=?state,";
            }
            if (changed[i++])
            {
                strSQL += "Zip=?zip,";
            }
            if (changed[i++])
            {
                strSQL += "Zip4=?zip4,";
            }
            if (changed[i++])
            {
                strSQL += "HomePhone=?homephone,";
            }
            if (changed[i++])
            {
                strSQL += "Cell=?cell,";
            }
            if (changed[i++])
            {
                strSQL += "Country=?country,";
            }
            if (changed[i++])
            {
                strSQL += "HomePhoneIntl=?homephoneintl,";
            }
            if (changed[i++])
            {
                strSQL += "CellIntl=?cellintl,";
            }
            if (changed[i++])
            {
                strSQL += "Carrier=?carrier,";
            }

            if (strSQL.Length > 0)
            {
                InsertIfNotExits(nPatientId);
                // The cell-change check runs only when Cell or CellIntl appears in the SET list,
                // and it happens before the UPDATE so the old value is still stored.
                UpdatedCell(strSQL.Contains("Cell=") || strSQL.Contains("CellIntl="), nPatientId, strCell, strCellIntl);
                // Drops the trailing comma left by the last appended assignment.
                strSQL = strSQL.Substring(0, strSQL.Length - 1);
                strSQL = "UPDATE PatientPresentAddress SET " + strSQL + " WHERE PatientId=?patientid";

                Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId } };

                // Walks the flags again in the same order, so exactly the placeholders used in the
                // SET clause receive values.
                i = 1;

                if (changed[i++])
                {
                    equalConditions.Add("?address", strAddress);
                }
                if (changed[i++])
                {
                    equalConditions.Add("?apt", strApt);
                }
                if (changed[i++])
                {
                    equalConditions.Add("?city", strCity);
                }
                if (changed[i++])
                {
                    equalConditions.Add("?state", strState);
                }
                if (changed[i++])
                {
                    equalConditions.Add("?zip", strZip);
                }
                if (changed[i++])
                {
                    equalConditions.Add("?zip4", strZip4);
                }
                if (changed[i++])
                {
                    equalConditions.Add("?homephone", strHomePhone);
                }
                if (changed[i++])
                {
                    equalConditions.Add("?cell", strCell);
                }
                if (changed[i++])
                {
                    equalConditions.Add("?country", strCountry);
                }
                if (changed[i++])
                {
                    equalConditions.Add("?homephoneintl", strHomePhoneIntl);
                }
                if (changed[i++])
                {
                    equalConditions.Add("?cellintl", strCellIntl);
                }
                if (changed[i++])
                {
                    equalConditions.Add("?carrier", carrier);
                }

                Client.Execute(strSQL, equalConditions);
            }
        }
        /// <summary>
        /// Unlike Update, this does not call InsertIfNotExits and does not uppercase the state, so
        /// it changes nothing when the patient has no row yet.
        /// </summary>
        public void UpdateInfo(Int32 nPatientId, String strAddress, String strApt, String strCity, String strState, String strZip, String strZip4, String strHomePhone, String strCell)
        {
            UpdatedCell(true, nPatientId, strCell);
            String strSQL = "UPDATE PatientPresentAddress SET Address=?address, Apt=?apt, City=?city, State=?state, Zip=?zip, Zip4=?zip4, HomePhone=?homephone, Cell=?cell WHERE PatientId=?patientid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?address", strAddress }, { "?apt", strApt }, { "?city", strCity }, { "?state", strState }, { "?zip", strZip }, { "?zip4", strZip4 }, { "?homephone", strHomePhone }, { "?cell", strCell }, { "?patientid", nPatientId } };
            Client.Execute(strSQL, equalConditions);
        }
        /// <summary>
        /// This and the single-column setters below run a plain UPDATE with no row creation and no
        /// cell-change check, so they affect nothing for a patient without a row.
        /// </summary>
        public void UpdateAddress(Int32 nPatientId, String strAddress)
        {
            String strSQL = "UPDATE PatientPresentAddress SET Address=?strvalue WHERE PatientId=?patientid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?strvalue", strAddress } };
            Client.Execute(strSQL, equalConditions);
        }
        public void UpdateApt(Int32 nPatientId, String strApt)
        {
            String strSQL = "UPDATE PatientPresentAddress SET Apt=?strvalue WHERE PatientId=?patientid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?strvalue", strApt } };
            Client.Execute(strSQL, equalConditions);
        }
        public void UpdateCell(Int32 nPatientId, String strCell)
        {
            // Compares the new number with the stored one before overwriting it, using the default
            // country code.
            UpdatedCell(true, nPatientId, strCell);
            String strSQL = "UPDATE PatientPresentAddress SET Cell=?strvalue WHERE PatientId=?patientid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?strvalue", strCell } };
            Client.Execute(strSQL, equalConditions);
        }
        public void UpdateHomePhone(Int32 nPatientId, String strHomePhone)
        {
            String strSQL = "UPDATE PatientPresentAddress SET HomePhone=?strvalue WHERE PatientId=?patientid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?strvalue", strHomePhone } };
            Client.Execute(strSQL, equalConditions);
        }
        public void UpdateCity(Int32 nPatientId, String strCity)
        {
            String strSQL = "UPDATE PatientPresentAddress SET City=?strvalue WHERE PatientId=?patientid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?strvalue", strCity } };
            Client.Execute(strSQL, equalConditions);
        }
        public void UpdateState(Int32 nPatientId, String strState)
        {
            String strSQL = "UPDATE PatientPresentAddress SET State=?strvalue WHERE PatientId=?patientid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?strvalue", strState } };
            Client.Execute(strSQL, equalConditions);
        }
        public void UpdateZip(Int32 nPatientId, String strZip)
        {
            String strSQL = "UPDATE PatientPresentAddress SET Zip=?strvalue WHERE PatientId=?patientid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?strvalue", strZip } };
            Client.Execute(strSQL, equalConditions);
        }
        public void UpdateZip(Int32 nPatientId, String strZip, String strZip4)
        {
            // Sets both ZIP parts in one statement.
            String strSQL = "UPDATE PatientPresentAddress SET Zip = ?Zip, Zip4 = ?Zip4 WHERE PatientId = ?PatientId";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?PatientId", nPatientId }, { "?Zip", strZip }, { "?Zip4", strZip4 } };
            Client.Execute(strSQL, equalConditions);
        }
        public void UpdateSex(Int32 nPatientId, string strSex)
        {
            string strSql = "UPDATE PatientPresentAddress SET Sex=?strvalue WHERE PatientId=?patientid";
            Dictionary<String, Object> parameters = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?strvalue", strSex } };
            Client.Execute(strSql, parameters);
        }
        public void UpdateMiddleInitial(Int32 nPatientId, string strMiddleInitial)
        {
            string strSql = "UPDATE PatientPresentAddress SET MiddleInitial=?strvalue WHERE PatientId=?patientid";
            Dictionary<String, Object> parameters = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?strvalue", strMiddleInitial } };
            Client.Execute(strSql, parameters);
        }
        public void UpdateRace(Int32 nPatientId, string strRace)
        {
            string strSql = "UPDATE PatientPresentAddress SET Race=?strvalue WHERE PatientId=?patientid";
            Dictionary<String, Object> parameters = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?strvalue", strRace } };
            Client.Execute(strSql, parameters);
        }
        public void UpdateSSN(Int32 nPatientId, string strSSN)
        {
            string strSql = "UPDATE PatientPresentAddress SET SSN=?strvalue WHERE PatientId=?patientid";
            Dictionary<String, Object> parameters = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?strvalue", strSSN } };
            Client.Execute(strSql, parameters);
        }
        public void UpdateCarrier(Int32 nPatientId, Int32 nCarrierId)
        {
            string strSql = "UPDATE PatientPresentAddress SET Carrier=?carrierId WHERE PatientId=?patientid";
            Dictionary<String, Object> parameters = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?carrierId", nCarrierId } };
            Client.Execute(strSql, parameters);
        }
        /// <summary>
        /// Returns true when the count is above zero. The patient must have a consent row with
        /// TextPage and TextMedicalAndScheduling both set to 1, and a stored Cell of exactly 10
        /// characters. The WHERE tests on patientconsent columns discard unmatched LEFT JOIN rows,
        /// because their NULLs fail the = 1 comparisons.
        /// </summary>
        public Boolean IsTextPageAvailable(Int32 nPatientId) 
        {
            String carrierCondition = "";
            // When practice SMS is not enabled, a carrier must also be recorded, either as a
            // non-empty value or as a positive one.
            if(!Client.Practices.IsSmsEnabled())
            {
                carrierCondition = "AND (PatientPresentAddress.Carrier <> '' OR PatientPresentAddress.Carrier>0) ";
            }
            string sqlLeftOuterJOin = @"SELECT count(*) as count
                        FROM PatientPresentAddress
                            LEFT JOIN patientconsent ON patientconsent.patientid = PatientPresentAddress.patientid
                        WHERE patientconsent.TextPage = 1
                            AND LENGTH(PatientPresentAddress.Cell) = 10
                            AND patientconsent.TextMedicalAndScheduling=1 
                            AND PatientPresentAddress.PatientId = ?patientid ";
            if (carrierCondition.Length > 0)
            {
                sqlLeftOuterJOin += carrierCondition;
            }
            Dictionary<string, Object> equalConditions = new Dictionary<string, Object>(){
                {"?patientid", nPatientId}
            };
            return this.Client.GetValue<Int32>(sqlLeftOuterJOin, equalConditions) > 0;
        }
        
        /// <summary>
        /// Returns the ids of patients not marked deleted (DeletedUserId 0) whose cell matches. If
        /// several patients share a number, all of their ids come back. The result is an empty
        /// array when nothing matches or no data set is returned.
        /// </summary>
        public Int32[] GetIdsByCellNumber(string strCellNumber, bool useDefaultCountryPhoneCode = true)
        {
            List<Int32> resultIds = new List<Int32>();
    
            string defaultCountryPhoneCode = Client.Cultures.GetDefaultCountryPhoneCode();

            string commandText = @"
                SELECT Patients.PatientId 
                FROM PatientPresentAddress 
                    INNER JOIN Patients ON PatientPresentAddress.PatientId = Patients.PatientId 
                WHERE Patients.DeletedUserId = 0";

            if (useDefaultCountryPhoneCode){
                // Mirrors GetPatientCellNumber in SQL, so strCellNumber must include the plus sign
                // and country code. A row with empty CellIntl, default code 1 and Cell 5551234567
                // matches +15551234567.
                commandText += " AND CONCAT('+', IF(IFNULL(cellintl, '') = '', ?DefaultCountryPhoneCode, cellintl), IFNULL(cell, '')) = ?CellNumber";
            }else{
                // Compares the bare stored Cell, so the input must match the stored text exactly,
                // without a country code.
                commandText += " AND IFNULL(cell, '') = ?CellNumber";
            }

            // The default-code parameter is supplied in both cases, but only the first query form
            // uses it.
            var parameters = new Dictionary<string, Object>
            {
                { "?CellNumber", strCellNumber },
                { "?DefaultCountryPhoneCode", defaultCountryPhoneCode },
            };
            
            DataSet dataSet = Client.GetDataSet(commandText, parameters);
            if (dataSet != null && dataSet.Tables.Count > 0){
                foreach(DataRow row in dataSet.Tables[0].Rows){
                    resultIds.Add(Convert.ToInt32(row["PatientId"]));
                }
            }

            return resultIds.ToArray();
        }
        /// <summary>
        /// Runs a read and then an insert, so the row is created only when GetByPatientId returns
        /// null.
        /// </summary>
        public void InsertIfNotExits(Int32 nPatientId)
        {
            if (!exists(nPatientId))
            {
                insert(nPatientId);
            }
        }
        
        bool exists(Int32 nPatientId)
        {
            return(GetByPatientId(nPatientId) != null);
        }
        
        void insert(Int32 nPatientId)
        {
            // Creates the row with only PatientId set; the other columns keep their table defaults
            // until an update fills them.
            String strSQL = "INSERT INTO PatientPresentAddress (PatientId) VALUES (?patientid)";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId } };
            Client.Execute(strSQL, equalConditions);
        }
        /// <summary>
        /// With updating false, nothing happens. Otherwise the new number is composed as a plus
        /// sign, the code and the cell, using the default code when none is given, and compared
        /// with GetPatientCellNumber's current value. When the two differ, the patient's reminder
        /// errors are deleted through Client.EventTypeRemindersSent. Example: stored +15551234567
        /// and a new Cell 5559876543 with no code give +15559876543, so the errors are cleared.
        /// </summary>
        void UpdatedCell(Boolean updating, Int32 nPatientId, String strNewCellNumber, String strNewCellNumberIntl = "")
        {
            if (updating)
            {
                if (strNewCellNumberIntl.Length == 0)
                {
                    strNewCellNumberIntl = Client.Cultures.GetDefaultCountryPhoneCode();
                }
                strNewCellNumber = "+" + strNewCellNumberIntl + strNewCellNumber;
                if (!(GetPatientCellNumber(nPatientId) == strNewCellNumber))
                {
                    Client.EventTypeRemindersSent.DeleteErrors(nPatientId);
                }
            }
        }
	}
}
