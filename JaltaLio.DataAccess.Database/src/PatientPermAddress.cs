/*
 * Keeps one permanent-address row per patient in PatientPermAddress. GetByPatientId reads that
 * row. Update writes only the fields flagged as changed, first calling InsertIfNotExists so the
 * UPDATE has a row to hit. The insert path checks with exists and then adds an empty row holding
 * just the PatientId.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientPermAddress : DataAccessObject, IPatientPermAddress
    {

        /// <summary>
        /// Returns the permanent address of the patient
        /// </summary>
        public DataRow GetByPatientId(int nPatientId)
        {
            string spGetByPatientId = "SELECT * FROM PatientPermAddress WHERE PatientId = ?patientid";
            var parameters = new Dictionary<string, object> {
                    {"?patientid", nPatientId}
            };
            return this.Client.GetDataRow(spGetByPatientId, parameters);
        }

        /// <summary>
        /// Updates the changed fields of the patient's permanent address
        /// </summary>
        public void Update(int nPatientId, string strAddress, string strApt, string strCity, string strState,
            string strZip, string strZip4, string strPermPhone, string strAltPhone, string strCountry,
            string strPermPhoneIntl, string strAltPhoneIntl, bool[] changed)
        {

            // Only values shorter than four characters are uppercased, so "ny" becomes "NY" while
            // "Ontario" stays as typed. strState must not be null, since Length is read before
            // anything else.
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }
            //make the state uppercase in case they entered lowercase - except for foreign addresses

            // Prepare query
            string spUpdateAddress = "";
            // Flags are read from index 1 through 11 in the order Address, Apt, City, State, Zip,
            // Zip4, PermPhone, AltPhone, Country, PermPhoneIntl, AltPhoneIntl. changed[0] is never
            // read, and an array shorter than 12 throws IndexOutOfRangeException.
            int idx = 1;
            if (changed[idx++])
                spUpdateAddress += "Address=?address,";
            if (changed[idx++])
                spUpdateAddress += "Apt=?apt,";
            if (changed[idx++])
                spUpdateAddress += "City=?city,";
            if (changed[idx++])
                spUpdateAddress += "State=?state,";
            if (changed[idx++])
                spUpdateAddress += "Zip=?zip,";
            if (changed[idx++])
                spUpdateAddress += "Zip4=?zip4,";
            if (changed[idx++])
                spUpdateAddress += "PermPhone=?permphone,";
            if (changed[idx++])
                spUpdateAddress += "AltPhone=?altphone,";
            if (changed[idx++])
                spUpdateAddress += "Country=?country,";
            if (changed[idx++])
                spUpdateAddress += "PermPhoneIntl=?permphoneintl,";
            if (changed[idx++])
                spUpdateAddress += "AltPhoneIntl=?altphoneintl,";

            // When no flag is set, nothing is written and no empty row is inserted for the
            // patient.
            if (spUpdateAddress.Length > 0)
            {
                InsertIfNotExists(nPatientId);
                // Removes the trailing comma, so "City=?city,State=?state," becomes
                // "City=?city,State=?state".
                spUpdateAddress = spUpdateAddress.Substring(0, spUpdateAddress.Length - 1);
                spUpdateAddress = "UPDATE PatientPermAddress SET " + spUpdateAddress + " WHERE PatientId=?patientid";

                var parameters = new Dictionary<string, object> {
                    {"?patientid", nPatientId}
                };
                // The second pass restarts at 1 and walks the same order as the first, so each
                // placeholder added above gets exactly one matching parameter.
                idx = 1;
                if (changed[idx++])
                    parameters.Add("?address", strAddress);
                if (changed[idx++])
                    parameters.Add("?apt", strApt);
                if (changed[idx++])
                    parameters.Add("?city", strCity);
                if (changed[idx++])
                    parameters.Add("?state", strState);
                if (changed[idx++])
                    parameters.Add("?zip", strZip);
                if (changed[idx++])
                    parameters.Add("?zip4", strZip4);
                if (changed[idx++])
                    parameters.Add("?permphone", strPermPhone);
                if (changed[idx++])
                    parameters.Add("?altphone", strAltPhone);
                if (changed[idx++])
                    parameters.Add("?country", strCountry);
                if (changed[idx++])
                    parameters.Add("?permphoneintl", strPermPhoneIntl);
                if (changed[idx++])
                    parameters.Add("?altphoneintl", strAltPhoneIntl);
                this.Client.Execute(spUpdateAddress, parameters);
            }
        }

        // Insert if entry not found
        public void InsertIfNotExists(int nPatientId)
        {
            // The existence check and the insert run as two separate statements.
            if (!exists(nPatientId)) insert(nPatientId);
        }

        // Insert an empty entry for the patient.
        private int insert(int nPatientId)
        {
            string spInsertAddress = @"INSERT INTO PatientPermAddress (PatientId) VALUES (?patientid)";
            var parameters = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };
            return this.Client.Execute(spInsertAddress, parameters);
        }

        // Returns true if the record already exists
        private bool exists(int nPatientId)
        {
            string spSelect = @"SELECT PatientId FROM PatientPermAddress WHERE PatientId=?patientid";
            var parameters = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };
            // The row counts as present only when the returned PatientId is above zero.
            int nFound = this.Client.GetValue<int>(spSelect, parameters);
            return nFound > 0;
        }
    }
}
