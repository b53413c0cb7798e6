/*
 * Reads and updates a patient's responsible-party record, one PatientRespParty row keyed by
 * PatientId. GetByPatientId creates the row when none is found and reads it again, and can add
 * two-letter ISO 3166 country codes looked up by country name. UpdateChanged builds an UPDATE
 * holding only the columns flagged in its changed array, makes sure the row exists, runs it, and
 * then may trigger an auto sync through Client. Row creation for both paths goes through the same
 * private insert.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientRespParty : DataAccessObject, IPatientRespParty
    {
        /// <summary>
        /// When no row is found, a bare row is inserted and the method calls itself with the same
        /// arguments, so callers get the newly created row rather than null.
        /// </summary>
        public DataRow GetByPatientId(int nPatientId, bool bCountryCode = false)
        {
            string strQuery = "SELECT * FROM PatientRespParty WHERE PatientId=?patientid";
            if (bCountryCode)
            {
                // Each subquery matches the stored country name against Countries; a name with no
                // match leaves that code column NULL.
                strQuery = @"SELECT prp.*,
                            (SELECT iso3166alpha2 FROM Countries WHERE Country = prp.country) AS CountryCode,
                            (SELECT iso3166alpha2 FROM Countries WHERE Country = prp.employercountry) AS EmployerCountryCode
                          FROM PatientRespParty prp
                          WHERE PatientId=?patientid";
            }

            Dictionary<string, object> paramDic = new Dictionary<string, object> {{"?PatientId", nPatientId}};
            DataRow dr = Client.GetDataRow(strQuery, paramDic);
            if (dr == null)
            {
                insert(nPatientId);
                return GetByPatientId(nPatientId, bCountryCode);
            }
            return dr;
        }

        public void UpdateChanged(int nPatientId, string strRelationship, string strNickName, string strLastName, string strFirstName, string strMI, DateTime dtDOB, string strSSN, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strHomePhone, string strCell, string strEmployer, string strEmployerAddress, string strEmployerCity, string strEmployerState, string strEmployerZip, string strEmployerZip4, string strEmployerPhone, string strEmployerFax, string strOccupation, string strExtension, string strCountry, string strEmployerCountry, string strHomePhoneIntl, string strCellIntl, string strEmployerPhoneIntl, string strEmployerFaxIntl, string employeeStatus, int nRelationship, string strSex, DateTime dtRetiredDate, int nEntityType, int nOccupationId, bool[] changed)
        {
            // Short state values are upper-cased, so "ny" becomes "NY"; values of four or more
            // characters, such as full state names, are stored as given.
            if (strState.Length < 4) strState = strState.ToUpper();
            if (strEmployerState.Length < 4) strEmployerState = strEmployerState.ToUpper();
            // Negative occupation ids are stored as 0.
            if (nOccupationId < 0) nOccupationId = 0;

            string strQuery = "";

            // Flag indexes start at 1, so changed[0] is never read; the 37 checks below read
            // indexes 1 to 37, so the array needs at least 38 elements, in exactly this column
            // order.
            int n = 1;
            if (changed[n++]) strQuery += "Relationship=?relationship,";
            if (changed[n++]) strQuery += "NickName=?nickname,";
            if (changed[n++]) strQuery += "LastName=?lastname,";
            if (changed[n++]) strQuery += "FirstName=?firstname,";
            if (changed[n++]) strQuery += "MiddleInitial=?mi,";
            if (changed[n++]) strQuery += "DOB=?dob,";
            if (changed[n++]) strQuery += "SSN=?ssn,";
            if (changed[n++]) strQuery += "Address=?address,";
            if (changed[n++]) strQuery += "Apt=?apt,";
            if (changed[n++]) strQuery += "City=?city,";
            if (changed[n++]) strQuery += "State=?state,";
            if (changed[n++]) strQuery += "Zip=?zip,";
            if (changed[n++]) strQuery += "Zip4=?zip4,";
            if (changed[n++]) strQuery += "HomePhone=?homephone,";
            if (changed[n++]) strQuery += "Cell=?cell,";
            if (changed[n++]) strQuery += "Employer=?employer,";
            if (changed[n++]) strQuery += "EmployerAddress=?employeraddress,";
            if (changed[n++]) strQuery += "EmployerCity=?employercity,";
            if (changed[n++]) strQuery += "EmployerState=?employerstate,";
            if (changed[n++]) strQuery += "EmployerZip=?employerzip,";
            if (changed[n++]) strQuery += "EmployerZip4=?employerzip4,";
            if (changed[n++]) strQuery += "EmployerPhone=?employerphone,";
            if (changed[n++]) strQuery += "EmployerFax=?employerfax,";
            if (changed[n++]) strQuery += "Occupation=?occupation,";
            if (changed[n++]) strQuery += "Ext1=?extension,";
            if (changed[n++]) strQuery += "Country=?country,";
            if (changed[n++]) strQuery += "EmployerCountry=?employercountry,";
            if (changed[n++]) strQuery += "HomePhoneIntl=?homephoneintl,";
            if (changed[n++]) strQuery += "CellIntl=?cellintl,";
            if (changed[n++]) strQuery += "EmployerPhoneIntl=?employerphoneintl,";
            if (changed[n++]) strQuery += "EmployerFaxIntl=?employerfaxintl,";
            if (changed[n++]) strQuery += "employeeStatus=?employeeStatus,";
            if (changed[n++]) strQuery += "PatientinsuredRelationshipId=?relationshipid,";
            if (changed[n++]) strQuery += "sex=?sex,";
            if (changed[n++]) strQuery += "RetiredDate=?RetiredDate,";
            if (changed[n++]) strQuery += "EntityType=?entitytype,";
            if (changed[n++]) strQuery += "OccupationId = ?OccupationId,";

            // When no flag is set, nothing runs: no row is created, no UPDATE is sent and no sync
            // happens.
            if(strQuery.Length > 0)
            {
                // The row must exist before the UPDATE, since an UPDATE on a missing row would
                // change nothing.
                InsertIfNotExtist(nPatientId);
                // Drops the trailing comma left by the last fragment, so
                // "LastName=?lastname,City=?city," becomes "LastName=?lastname,City=?city".
                strQuery = strQuery.Substring(0, strQuery.Length-1);
                strQuery = "UPDATE PatientRespParty SET " + strQuery + " WHERE PatientId=?patientid";
                Dictionary<string, object> paramDic = new Dictionary<string, object> {{"?patientid", nPatientId}};

                // n goes back to 1 so this second pass reads the same flags in the same order,
                // adding a parameter only when its placeholder was put into the SET list above.
                n = 1;
                if (changed[n++]) paramDic.Add("?relationship", strRelationship);
                if (changed[n++]) paramDic.Add("?nickname", strNickName);
                if (changed[n++]) paramDic.Add("?lastname", strLastName);
                if (changed[n++]) paramDic.Add("?firstname", strFirstName);
                if (changed[n++]) paramDic.Add("?mi", strMI);
                // Only the date part of the birth date is passed, with the time of day dropped.
                if (changed[n++]) paramDic.Add("?dob", dtDOB.Date);
                if (changed[n++]) paramDic.Add("?ssn", strSSN);
                if (changed[n++]) paramDic.Add("?address", strAddress);
                if (changed[n++]) paramDic.Add("?apt", strApt);
                if (changed[n++]) paramDic.Add("?city", strCity);
                if (changed[n++]) paramDic.Add("?state", strState);
                if (changed[n++]) paramDic.Add("?zip", strZip);
                if (changed[n++]) paramDic.Add("?zip4", strZip4);
                if (changed[n++]) paramDic.Add("?homephone", strHomePhone);
                if (changed[n++]) paramDic.Add("?cell", strCell);
                if (changed[n++]) paramDic.Add("?employer", strEmployer);
                if (changed[n++]) paramDic.Add("?employeraddress", strEmployerAddress);
                if (changed[n++]) paramDic.Add("?employercity", strEmployerCity);
                if (changed[n++]) paramDic.Add("?employerstate", strEmployerState);
                if (changed[n++]) paramDic.Add("?employerzip", strEmployerZip);
                if (changed[n++]) paramDic.Add("?employerzip4", strEmployerZip4);
                if (changed[n++]) paramDic.Add("?employerphone", strEmployerPhone);
                if (changed[n++]) paramDic.Add("?employerfax", strEmployerFax);
                if (changed[n++]) paramDic.Add("?occupation", strOccupation);
                if (changed[n++]) paramDic.Add("?extension", strExtension);
                if (changed[n++]) paramDic.Add("?country", strCountry);
                if (changed[n++]) paramDic.Add("?employercountry", strEmployerCountry);
                if (changed[n++]) paramDic.Add("?homephoneintl", strHomePhoneIntl);
                if (changed[n++]) paramDic.Add("?cellintl", strCellIntl);
                if (changed[n++]) paramDic.Add("?employerphoneintl", strEmployerPhoneIntl);
                if (changed[n++]) paramDic.Add("?employerfaxintl", strEmployerFaxIntl);
                if (changed[n++]) paramDic.Add("?employeeStatus", employeeStatus);
                if (changed[n++]) paramDic.Add("?relationshipid", nRelationship);
                if (changed[n++]) paramDic.Add("?sex", strSex);
                if (changed[n++]) paramDic.Add("?retireddate", dtRetiredDate);
                if (changed[n++]) paramDic.Add("?entitytype", nEntityType);
                if (changed[n++]) paramDic.Add("?OccupationId", nOccupationId);

                Client.Execute(strQuery,paramDic);
                // The sync check runs only after an UPDATE has been sent, and only for the logged
                // practice membership user name.
                if (Client.Practices.IsMyJaltaLioAutoSyncEnabled(Client.LoggedPracticeMembershipUserName))
                {
                    int respPatientId = Client.Patients.GetMyJaltaLioIdById(nPatientId);
                    // Sync is sent only when the patient has a positive linked id.
                    if (respPatientId > 0)
                    {
                        Client.PatientMyJaltaLioSyncInterface.SendAutoSync(Client.LoggedPracticeMembershipUserName, nPatientId, respPatientId);
                    }
                }
            }
        }
        /// <summary>
        /// Creates a row only for positive patient ids; a zero or negative id gets no new row,
        /// though the Exists query still runs first.
        /// </summary>
        private void InsertIfNotExtist(int nPatientId)
        {
            if(!Exists(nPatientId) && nPatientId > 0)
            {
                insert(nPatientId);
            }
        }
        /// <summary>
        /// Counts rows for the patient and treats one or more as present.
        /// </summary>
        public bool Exists(int nPatientId)
        {
            string strQuery = @"SELECT count(*) as count FROM patientrespparty WHERE PatientId=?patientid";
            Dictionary<string, object> paramDic = new Dictionary<string, object>
                                                      {
                                                          {"?patientid", nPatientId}
                                                      };
            return Client.GetValue<Int32>(strQuery, paramDic) > 0;
        }

        /// <summary>
        /// Inserts a row holding only PatientId; GetByPatientId and InsertIfNotExtist both rely on
        /// it to create the record that later reads and updates act on.
        /// </summary>
        private int insert(int nPatientId)
        {
            string strQuery = @"INSERT INTO patientrespparty (PatientId) VALUES (?patientid)";
            Dictionary<string, object> paramDic = new Dictionary<string, object>
                                                      {
                                                          {"?patientid", nPatientId}
                                                      };
            return Client.Execute(strQuery, paramDic);
        }
    } // end of class PatientRespParty
}
