using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Provides functionality for querying Anesthesiologists tables in the database.
    /// </summary>
    public class Anesthesiologists : DataAccessObject, IAnesthesiologists
    {
        /// <summary>
        /// Retrieves a single Anesthesiologist.
        /// </summary>
        /// <strongpreturns> DataRow containing the Anesthesiologist.</strongpreturns>
        public DataRow GetById(int id)
        {
            // The record is looked up by its primary key, so at most one row is expected.
            string strCommand =
               @"SELECT *
                 FROM Anesthesiologists WHERE anesthesiologistid = ?anesthesiologistid";

            var parameters = new Dictionary<string, object>
            {
                { "?anesthesiologistid",   id }
            };

            return Client.GetDataRow(strCommand, parameters);
        }

        /// <summary>
        /// Retrieves the full name of a single Anesthesiologist.
        /// </summary>
        /// <strongpreturns> First and last name, or an empty string if not found.</strongpreturns>
        public string GetNameById(int id)
        {
            // Reuses GetById, so a missing record shows up here as a null row.
            DataRow drRow = GetById(id);
            // Trim removes the separating space when one of the names is empty. For example, an
            // empty FirstName with LastName "Lee" gives "Lee" rather than " Lee". A missing record
            // gives an empty string.
            return drRow != null ? String.Format("{0} {1}", drRow["FirstName"], drRow["LastName"]).Trim() : "";
        }

        /// <summary>
        /// Retrieves an Anesthesiologists table.
        /// </summary>
        /// <strongpreturns> Anesthesiologists DataSet contianing a single 
        /// table.</strongpreturns>
        public DataSet Get()
        {
            return Client.GetDataSetByName("Anesthesiologists");
        }

        /// <summary>
        /// Retrieves the UserId column for the record in the table that has the 
        /// specified id
        /// </summary>
        /// <param name="id">The id of the record to check.</param>
        /// <returns>UserId</returns>
        public int GetUserIdById(int id)
        {
            // Only the UserId column is read, which is the link to the matching user record.
            string strCheck = @"SELECT UserId FROM Anesthesiologists 
                                WHERE AnesthesiologistId = ?AnesthesiologistId";

            var parameters = new Dictionary<string, object>
            {
                 {"?AnesthesiologistId", id}
            };
            // The result is read through GetValue<int>.
            return Client.GetValue<int>(strCheck, parameters);
        }

        /// <summary>
        /// Inserts a new record in the Anesthesiologists Table.
        /// </summary>
        /// <param name="strLicense">The license number of the new record.</param>
        /// <param name="strPrefix">The prefix of the new record.</param>
        /// <param name="strSuffix">The suffix of the new record.</param>
        /// <param name="strTitle">The title of the new record.</param>
        /// <param name="strFirstName">The name of the new record.</param>
        /// <param name="strMiddle">The middle initial of the new record</param>
        /// <param name="strLastName">The last name of the new record.</param>
        /// <param name="strEmail">The email of the new record.</param>
        /// <param name="strUPIN"> UPIN</param>
        /// <param name="strAddress"> Address.</param>
        /// <param name="strCity">The new record's city.</param>
        /// <param name="strState">The new record's state.</param>
        /// <param name="strZip">The new record's zip.</param>
        /// <param name="strZip4">The new record's zip4.</param>
        /// <param name="strPhone">The new record's phone.</param>
        /// <param name="strFax">The new record's fax.</param>
        /// <param name="strExternalId">The import/export external id of the new record</param>
        /// <param name="bDisabled">The new record's disabled field.</param>
        /// <param name="nAnesthesiologistUserId">The new record's id of the matching UserId's record.</param>
        /// <strongpreturns>The new record's primary key ID.</strongpreturns>
        public int Insert(string strLicense,
                          string strPrefix,
                          string strSuffix,
                          string strTitle,
                          string strFirstName,
                          string strMiddle,
                          string strLastName,
                          string strEmail,
                          string strUPIN,
                          string strAddress,
                          string strCity,
                          string strState,
                          string strZip,
                          string strZip4,
                          string strPhone,
                          string strFax,
                          string strExternalId,
                          bool bDisabled,
                          int nAnesthesiologistUserId,
                          string strAltWKPhone,
                          string strHomePhone,
                          string strCellPhone )
        {
            // strState must not be null, because its Length is read here. Values shorter than 4
            // characters are treated as codes and upper-cased, so "tx" becomes "TX". Longer
            // values, such as a full state name, are stored exactly as given.
            if (strState.Length < 4)
                strState = strState.ToUpper();

            // The three extra phone numbers come last in the parameter list but are written to
            // cellphone, HomePhone and AltWorkPhone. The parameter names, not positions, tie them
            // together.
            string strInsert = @"INSERT INTO Anesthesiologists (License, Prefix, Suffix, Title, FirstName, 
                                        Middle, LastName, Email, UPIN, Address, City, State, Zip, Zip4,
                                        Phone, Fax, External_Id, Disabled, UserId, cellphone, HomePhone, AltWorkPhone)
	                                    VALUES (?license,?prefix,?suffix,?title,?firstname,
                                        ?middle,?lastname,?email,?upin,?address,?city,?state,?zip,?zip4,
                                        ?phone,?fax,?externalid,?disabled,?userid, ?CellPhone, ?HomePhone, ?AltWKPhone)";

            // Keys must match the placeholders in the statement above. The mixed-case ones
            // (?CellPhone, ?HomePhone, ?AltWKPhone) are spelled the same way in both places.
            var strParams = new Dictionary<string, object>
                           {
                               { "?license", strLicense },
                               { "?prefix", strPrefix },
                               { "?suffix", strSuffix },
                               { "?title", strTitle},
                               { "?firstname",  strFirstName},
                               { "?middle",  strMiddle},
                               { "?lastname",  strLastName},
                               { "?email",  strEmail},
                               { "?upin",  strUPIN},
                               { "?address",  strAddress},
                               { "?city",  strCity},
                               { "?state",  strState},
                               { "?zip",  strZip},
                               { "?zip4",  strZip4},
                               { "?phone",  strPhone},
                               { "?fax",  strFax},
                               { "?externalid",  strExternalId},
                               { "?disabled",  bDisabled},
                               { "?userid", nAnesthesiologistUserId},
                               { "?AltWKPhone", strAltWKPhone},
                               { "?HomePhone", strHomePhone},
                               { "?CellPhone", strCellPhone }
                           };


            // The caches are refreshed only after the insert has executed.
            var nNewID = Client.Execute(strInsert, strParams);
            Client.DataSetCaching.Update("Anesthesiologists");
            Client.CacheClient?.ClearCache("Anesthesiologists");
            return nNewID;
        }

        /// <summary>
        /// Updates an existing record in the Anesthesiologists table.
        /// </summary>
        /// <param name="nAnesthesiologistID">The ID of the Anesthesiologist to update.</param>
        /// <param name="strLicense">The license number of the record to update.</param>
        /// <param name="strPrefix">The prefix of the record to update.</param>
        /// <param name="strSuffix">The suffix of the record to update.</param>
        /// <param name="strTitle">The title of the record to update.</param>
        /// <param name="strFirstName">The name of the record to update.</param>
        /// <param name="strMiddle">The middle initial of the record to update</param>
        /// <param name="strLastName">The last name of the record to update.</param>
        /// <param name="strEmail">The email of the record to update.</param>
        /// <param name="strUPIN"> UPIN</param>
        /// <param name="strAddress"> Address.</param>
        /// <param name="strCity">The record to update's city.</param>
        /// <param name="strState">The record to update's state.</param>
        /// <param name="strZip">The record to update's zip.</param>
        /// <param name="strZip4">The record to update's zip4.</param>
        /// <param name="strPhone">The record to update's phone.</param>
        /// <param name="strFax">The record to update's fax.</param>
        /// <param name="strExternalId">The import/export external id of the record to update.</param>
        /// <param name="bDisabled">The record to update's disabled field.</param>
        /// <param name="nAnesthesiologistUserId">The record to update's id of the matching UserId's record.</param>
        public void Update(
               int nAnesthesiologistID,
               string strLicense,
               string strPrefix,
               string strSuffix,
               string strTitle,
               string strFirstName,
               string strMiddle,
               string strLastName,
               string strEmail,
               string strUPIN,
               string strAddress,
               string strCity,
               string strState,
               string strZip,
               string strZip4,
               string strPhone,
               string strFax,
               string strExternalId,
               bool bDisabled,
               int nAnesthesiologistUserId,
               string strAltWKPhone, 
               string strHomePhone, 
               string strCellPhone)
        {
            // The same upper-casing rule as Insert applies, so edited rows keep short state codes
            // in upper case. strState must not be null.
            if (strState.Length < 4)
                strState = strState.ToUpper();

            // This overwrites every contact column but leaves notes and description untouched.
            // UpdateDetails is the variant that also writes those two columns.
            string strSave = @"UPDATE Anesthesiologists SET 
                               License=?license,
                               Prefix=?prefix,
                               Suffix=?suffix,
                               Title=?title,
                               FirstName=?firstname,
                               Middle=?middle,
                               LastName=?lastname,
                               Email=?email,
                               UPIN=?upin,
                               Address=?address,
                               City=?city,
                               State=?state,
                               Zip=?zip,
                               Zip4=?zip4,
                               Phone=?phone,
                               Fax=?fax,
                               External_Id=?externalid,
                               Disabled=?disabled,
                               UserId=?userid,
                               cellphone=?CellPhone, 
                               HomePhone=?HomePhone, 
                               AltWorkPhone=?AltWKPhone
                               WHERE AnesthesiologistId=?anesthesiologistid";

            var strParams =  new Dictionary<string, object>
                           {
                               { "?license", strLicense },
                               { "?prefix", strPrefix },
                               { "?suffix", strSuffix },
                               { "?title", strTitle},
                               { "?firstname",  strFirstName},
                               { "?middle",  strMiddle},
                               { "?lastname",  strLastName},
                               { "?email",  strEmail},
                               { "?upin",  strUPIN},
                               { "?address",  strAddress},
                               { "?city",  strCity},
                               { "?state",  strState},
                               { "?zip",  strZip},
                               { "?zip4",  strZip4},
                               { "?phone",  strPhone},
                               { "?fax",  strFax},
                               { "?externalid",  strExternalId},
                               { "?disabled",  bDisabled},
                               { "?userid", nAnesthesiologistUserId},
                               { "?anesthesiologistid", nAnesthesiologistID},
                               { "?AltWKPhone", strAltWKPhone },
                               { "?HomePhone", strHomePhone},
                               { "?CellPhone", strCellPhone }
                           };

            // If the id matches no row, nothing changes, but the caches are still refreshed.
            Client.Execute(strSave, strParams);
            Client.DataSetCaching.Update("Anesthesiologists");
            Client.CacheClient?.ClearCache("Anesthesiologists");
        }

        /// <summary>
        /// Updates an existing record in the Anesthesiologists table.
        /// </summary>
        /// <param name="nAnesthesiologistID">The ID of the Anesthesiologist to update.</param>
        /// <param name="strLicense">The license number of the record to update.</param>
        /// <param name="strPrefix">The prefix of the record to update.</param>
        /// <param name="strSuffix">The suffix of the record to update.</param>
        /// <param name="strTitle">The title of the record to update.</param>
        /// <param name="strFirstName">The name of the record to update.</param>
        /// <param name="strMiddle">The middle initial of the record to update</param>
        /// <param name="strLastName">The last name of the record to update.</param>
        /// <param name="strEmail">The email of the record to update.</param>
        /// <param name="strUPIN"> UPIN</param>
        /// <param name="strAddress"> Address.</param>
        /// <param name="strCity">The record to update's city.</param>
        /// <param name="strState">The record to update's state.</param>
        /// <param name="strZip">The record to update's zip.</param>
        /// <param name="strZip4">The record to update's zip4.</param>
        /// <param name="strPhone">The record to update's phone.</param>
        /// <param name="strFax">The record to update's fax.</param>
        /// <param name="strExternalId">The import/export external id of the record to update.</param>
        /// <param name="bDisabled">The record to update's disabled field.</param>
        /// <param name="nAnesthesiologistUserId">The record to update's id of the matching UserId's record.</param>
        public void UpdateDetails(
            int nAnesthesiologistID,
            string strLicense,
            string strPrefix,
            string strSuffix,
            string strTitle,
            string strFirstName,
            string strMiddle,
            string strLastName,
            string strEmail,
            string strUPIN,
            string strAddress,
            string strCity,
            string strState,
            string strZip,
            string strZip4,
            string strPhone,
            string strFax,
            string strExternalId,
            bool bDisabled,
            int nAnesthesiologistUserId,
            string strAltWKPhone,
            string strHomePhone,
            string strCellPhone,
            string strNotes,
            string strDescription)
        {
            // Upper-cases short state codes the same way Insert and Update do. strState must not
            // be null.
            if (strState.Length < 4)
                strState = strState.ToUpper();

            // This is the same statement as Update with notes and description added. Any column
            // added to one of the two statements likely needs adding to the other.
            string strSave = @"UPDATE Anesthesiologists SET 
                               License=?license,
                               Prefix=?prefix,
                               Suffix=?suffix,
                               Title=?title,
                               FirstName=?firstname,
                               Middle=?middle,
                               LastName=?lastname,
                               Email=?email,
                               UPIN=?upin,
                               Address=?address,
                               City=?city,
                               State=?state,
                               Zip=?zip,
                               Zip4=?zip4,
                               Phone=?phone,
                               Fax=?fax,
                               External_Id=?externalid,
                               Disabled=?disabled,
                               UserId=?userid,
                               cellphone=?CellPhone, 
                               HomePhone=?HomePhone, 
                               AltWorkPhone=?AltWKPhone,
                               notes=?notes,
                               description=?description
                               WHERE AnesthesiologistId=?anesthesiologistid";

            var strParams = new Dictionary<string, object>
                           {
                               { "?license", strLicense },
                               { "?prefix", strPrefix },
                               { "?suffix", strSuffix },
                               { "?title", strTitle},
                               { "?firstname",  strFirstName},
                               { "?middle",  strMiddle},
                               { "?lastname",  strLastName},
                               { "?email",  strEmail},
                               { "?upin",  strUPIN},
                               { "?address",  strAddress},
                               { "?city",  strCity},
                               { "?state",  strState},
                               { "?zip",  strZip},
                               { "?zip4",  strZip4},
                               { "?phone",  strPhone},
                               { "?fax",  strFax},
                               { "?externalid",  strExternalId},
                               { "?disabled",  bDisabled},
                               { "?userid", nAnesthesiologistUserId},
                               { "?anesthesiologistid", nAnesthesiologistID},
                               { "?AltWKPhone", strAltWKPhone},
                               { "?HomePhone", strHomePhone},
                               { "?CellPhone", strCellPhone},
                               { "?notes", strNotes},
                               { "?description", strDescription}
                           };

            // Both caches are refreshed afterwards, as in the other writes.
            Client.Execute(strSave, strParams);
            Client.DataSetCaching.Update("Anesthesiologists");
            Client.CacheClient?.ClearCache("Anesthesiologists");
        }

    }
}
