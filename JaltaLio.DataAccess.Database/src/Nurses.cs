/*
 * Reads and writes rows of the Nurses table through the inherited Client, using named "?"
 * placeholders filled from a dictionary rather than building values into the SQL text.
 * Single-value lookups select one column by NurseId, and GetNameById builds on GetById. Each write
 * method runs its statement first, then refreshes the Nurses entry in Client.DataSetCaching and
 * clears it in Client.CacheClient. That cache step is skipped when no CacheClient is set. Update
 * and UpdateDetails write overlapping column sets, so which one a caller uses decides which
 * columns change.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Nurses : DataAccessObject, INurses
    {
        /// <summary>
        /// Returns the whole Nurses table, fetched by its table name through Client, with no
        /// filtering.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName(Constant.Tables.Nurses);
        }

        /// <summary>
        /// Selects every column of the one nurse whose key equals id. GetNameById treats a null
        /// result as "not found".
        /// </summary>
        public DataRow GetById(int id)
        {
            const string sql = "SELECT * FROM Nurses WHERE nurseid = ?nurseid";
            var sqlParameters = new Dictionary<string, object>
            {
                { "?nurseid", id }
            };

            return Client.GetDataRow(sql, sqlParameters);
        }

        public string GetNameById(int id)
        {
            var dataRow = GetById(id);

            // Joins first and last name with one space and trims the ends, so "Ann" and "Lee" give
            // "Ann Lee", while an empty first name gives " Lee", which trims to "Lee". Title,
            // middle and suffix are left out. When GetById returns null, the result is an empty
            // string rather than null.
            return dataRow != null ? $"{dataRow[Constant.Columns.FirstName]} {dataRow[Constant.Columns.LastName]}".Trim() : "";
        }

        /// <summary>
        /// Reads only the UserId column for the nurse and converts it to int through
        /// Client.GetValue.
        /// </summary>
        public int GetUserIdById(int id)
        {
            const string sql = "SELECT UserId FROM Nurses WHERE NurseId = ?NurseId";

            var sqlParameters = new Dictionary<string, object>
            {
                { "?NurseId", id }
            };

            return Client.GetValue<int>(sql, sqlParameters);
        }

        /// <summary>
        /// Reads the nurse's FeeToPatient column as a double. The other three fee columns are
        /// written by Insert and Update but have no getter here.
        /// </summary>
        public double GetFeeToPatientById(int id)
        {
            const string sql = "SELECT FeeToPatient FROM Nurses WHERE NurseId = ?NurseId";

            var sqlParameters = new Dictionary<string, object>
            {
                { "?NurseId", id }
            };

            return Client.GetValue<double>(sql, sqlParameters);
        }

        /// <summary>
        /// The contact arguments come in the order phone, alternate work, home, cell, fax. The SQL
        /// column list is cellphone, homephone, altworkphone instead, and the dictionary follows
        /// neither order. Each value reaches its column only through its key, which must match its
        /// placeholder name exactly.
        /// </summary>
        public int Insert(string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strExternalId, bool bDisabled, int nNurseUserId, string strLicense, double dFeeToPatient, double dFeeToProvider, double dInsFeeToPatient, double dInsFeeToProvider, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strAltWkPhone, string strHomePhone, string strCellPhone, string strFax)
        {
            const string sql = "INSERT INTO Nurses (Suffix, Title, FirstName, Middle, LastName, Email, External_Id, Disabled, UserId, License, FeeToPatient, FeeToProvider, InsFeeToPatient, InsFeeToProvider, address, city, state, zip, zip4, phone, cellphone, homephone, altworkphone, fax) VALUES (?suffix,?title,?firstname,?middle,?lastname,?email,?externalid,?disabled,?userid,?license,?feetopatient,?feetoprovider,?insfeetopatient,?insfeetoprovider, ?address, ?city, ?state, ?zip, ?zip4, ?phone, ?cellphone, ?homephone, ?altworkphone, ?fax)";

            var sqlParameters = new Dictionary<string, object>
            {
                { "?suffix", strSuffix },
                { "?title", strTitle },
                { "?firstname", strFirstName },
                { "?middle", strMiddle },
                { "?lastname", strLastName },
                { "?email", strEmail },
                { "?externalid", strExternalId },
                { "?disabled", bDisabled },
                { "?userid", nNurseUserId },
                { "?license", strLicense },
                { "?feetopatient", dFeeToPatient },
                { "?feetoprovider", dFeeToProvider },
                { "?insfeetopatient", dInsFeeToPatient },
                { "?insfeetoprovider", dInsFeeToProvider },
                { "?phone", strPhone },
                { "?address", strAddress },
                { "?city", strCity },
                { "?state", strState },
                { "?zip", strZip },
                { "?zip4", strZip4 },
                { "?cellphone", strCellPhone },
                { "?homephone", strHomePhone },
                { "?altworkphone", strAltWkPhone },
                { "?fax", strFax }
            };

            // The value from Client.Execute is captured before the cache calls so it can be
            // returned unchanged after them.
            var result = Client.Execute(sql, sqlParameters);

            // Runs only after Execute has returned, so both caches act on the table after the new
            // row is written.
            Client.DataSetCaching.Update(Constant.Tables.Nurses);
            Client.CacheClient?.ClearCache(Constant.Tables.Nurses);

            return result;
        }

        /// <summary>
        /// Overwrites all 24 listed columns of the nurse whose NurseId equals nNurseID, which
        /// appears only in the WHERE clause. Every argument replaces the stored value, including
        /// empty or null strings, and the notes column is not touched.
        /// </summary>
        public void Update(int nNurseID, string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strExternalId, bool bDisabled, int nNurseUserId, string strLicense, double dFeeToPatient, double dFeeToProvider, double dInsFeeToPatient, double dInsFeeToProvider, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strAltWkPhone, string strHomePhone, string strCellPhone, string strFax)
        {
            // A NurseId that matches no row makes the UPDATE change nothing. The cache refresh
            // below still runs.
            const string sql = "UPDATE Nurses SET Suffix=?suffix, Title=?title, FirstName=?firstname, Middle=?middle, LastName=?lastname, Email=?email, External_Id=?externalid, Disabled=?disabled, UserId=?userid, License=?license, FeeToPatient=?feetopatient, FeeToProvider=?feetoprovider, InsFeeToPatient=?insfeetopatient, InsFeeToProvider=?insfeetoprovider, address=?address, city=?city, state=?state, zip=?zip, zip4=?zip4, phone=?phone, cellphone=?cellphone, homephone=?homephone, altworkphone=?altworkphone, fax=?fax WHERE NurseId=?nurseid";

            var sqlParameters = new Dictionary<string, object>
            {
                { "?suffix", strSuffix },
                { "?title", strTitle },
                { "?firstname", strFirstName },
                { "?middle", strMiddle },
                { "?lastname", strLastName },
                { "?email", strEmail },
                { "?externalid", strExternalId },
                { "?disabled", bDisabled },
                { "?userid", nNurseUserId },
                { "?license", strLicense },
                { "?feetopatient", dFeeToPatient },
                { "?feetoprovider", dFeeToProvider },
                { "?insfeetopatient", dInsFeeToPatient },
                { "?insfeetoprovider", dInsFeeToProvider },
                { "?nurseid", nNurseID },
                { "?phone", strPhone },
                { "?address", strAddress },
                { "?city", strCity },
                { "?state", strState },
                { "?zip", strZip },
                { "?zip4", strZip4 },
                { "?cellphone", strCellPhone },
                { "?homephone", strHomePhone },
                { "?altworkphone", strAltWkPhone },
                { "?fax", strFax }
            };

            Client.Execute(sql, sqlParameters);

            Client.DataSetCaching.Update(Constant.Tables.Nurses);
            Client.CacheClient?.ClearCache(Constant.Tables.Nurses);
        }

        /// <summary>
        /// Differs from Update in the columns it writes. It sets notes, but leaves FeeToProvider,
        /// InsFeeToPatient and InsFeeToProvider at their stored values, since those have neither
        /// parameters nor SET entries.
        /// </summary>
        public void UpdateDetails(int nNurseID, string strSuffix, string strTitle,
           string strFirstName, string strMiddle, string strLastName, string strEmail,
           string strExternalId, bool bDisabled, int nNurseUserId, string strLicense,
           double dFeeToPatient, string strAddress, string strCity, string strState,
           string strZip, string strZip4, string strPhone, string strAltWkPhone,
           string strHomePhone, string strCellPhone, string strFax, string strNotes)
        {
            const string sql = "UPDATE Nurses SET Suffix=?suffix, Title=?title, FirstName=?firstname, Middle=?middle, LastName=?lastname, Email=?email, External_Id=?externalid, Disabled=?disabled, UserId=?userid, License=?license, FeeToPatient=?feetopatient, address=?address, city=?city, state=?state, zip=?zip, zip4=?zip4, phone=?phone, cellphone=?cellphone, homephone=?homephone, altworkphone=?altworkphone, fax=?fax, notes=?notes WHERE NurseId=?nurseid";

            var sqlParameters = new Dictionary<string, object>
            {
                { "?suffix", strSuffix },
                { "?title", strTitle },
                { "?firstname", strFirstName },
                { "?middle", strMiddle },
                { "?lastname", strLastName },
                { "?email", strEmail },
                { "?externalid", strExternalId },
                { "?disabled", bDisabled },
                { "?userid", nNurseUserId },
                { "?license", strLicense },
                { "?feetopatient", dFeeToPatient },
                { "?nurseid", nNurseID },
                { "?phone", strPhone },
                { "?address", strAddress },
                { "?city", strCity },
                { "?state", strState },
                { "?zip", strZip },
                { "?zip4", strZip4 },
                { "?cellphone", strCellPhone },
                { "?homephone", strHomePhone },
                { "?altworkphone", strAltWkPhone },
                { "?fax", strFax },
                { "?notes", strNotes }
            };

            Client.Execute(sql, sqlParameters);

            // Refreshes both caches only after the UPDATE has run, matching the order used by
            // Insert and Update.
            Client.DataSetCaching.Update(Constant.Tables.Nurses);
            Client.CacheClient?.ClearCache(Constant.Tables.Nurses);
        }
    }
}
