/*
 * Keeps the local PatientAspire table in step with the remote participant service through
 * AspireInterface. Enroll looks the patient up by email and registers them only when that lookup
 * returns null. It then stores the points as the balance for every patient id sharing that email
 * and returns the patient's stored row. Register builds the remote record from the Patients,
 * PatientPersonalInfo and PatientPresentAddress lookups. GetEmailsForUpdateBalances picks emails
 * whose balance needs refreshing. The private helpers run single-statement SQL against
 * PatientAspire.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class PatientAspire : DataAccessObject, IPatientAspire
    {
        public System.Data.DataRow GetByPatientId(int nPatientId)
        {
            return Client.GetDataRow("SELECT * FROM PatientAspire WHERE PatientId = ?nPatientId", new Dictionary<string, object>() { { "?nPatientId", nPatientId } });
        }

        /// <summary>
        /// Throws when the patient has no email, because the remote lookup is keyed on email. One
        /// AspireInterface is reused, so the token fetched for the first lookup also serves
        /// registration and the second lookup.
        /// </summary>
        public DataSet Enroll(int nPatientId)
        {
            var aspireInterface = new AspireInterface();
            string strEmailAddress = Client.PatientPersonalInfo.GetEmailByPatientId(nPatientId);
            if (String.IsNullOrEmpty(strEmailAddress))
            {
                throw new Exception("The patient does not have email");
            }
            double? points = aspireInterface.GetPoints(strEmailAddress);
            if (points == null)
            {
                Register(nPatientId, aspireInterface);
                // Looked up again after registering. If this still returns null, GetValueOrDefault
                // stores a balance of 0.
                points = aspireInterface.GetPoints(strEmailAddress);
            }
            // Updates by email rather than by nPatientId, so every patient id with that address
            // gets the same points.
            UpdatePoints(strEmailAddress, points.GetValueOrDefault());
            DataSet dsResult = new DataSet();
            // Re-reads the row just written so the returned DataSet holds the stored values in a
            // table named PatientAspire.
            dsResult.AddDataTables(Client.PatientAspire.GetByPatientId(nPatientId), "PatientAspire");
            return dsResult;
        }

        /// <summary>
        /// Disenrolling only deletes the local row; no remote call is made.
        /// </summary>
        public void Disenroll(int nPatientId)
        {
            delete(nPatientId);
        }

        public List<string> GetEmailsForUpdateBalances()
        {
            // Selects distinct emails of non-deleted patients with a non-deleted appointment from
            // CURDATE() up to CURDATE() plus three days, skipping patients whose PatientAspire
            // BalanceDate is today or later. Results are ordered so the email with the earliest
            // appointment comes first.
            string strSQL = @"
                SELECT PatientPersonalInfo.Email
                FROM PatientAppointments
                    INNER JOIN Patients ON PatientAppointments.PatientId = Patients.PatientId
                    INNER JOIN PatientPersonalInfo ON PatientPersonalInfo.PatientId = Patients.PatientId
                WHERE PatientAppointments.DeletedUserID = 0
                    AND PatientAppointments.ApptDate >= CURDATE()
                    AND PatientAppointments.ApptDate <= DATE_ADD(CURDATE(), INTERVAL 3 DAY)
                    AND Patients.DeletedUserID = 0
                    AND Patients.PatientId NOT IN (SELECT PatientId FROM PatientAspire WHERE BalanceDate >= CURDATE())
                    AND PatientPersonalInfo.Email <> ''
                GROUP BY PatientPersonalInfo.Email
                ORDER BY MIN(PatientAppointments.ApptDate)
                ";
            return Client.GetList<string>(strSQL);
        }

        /// <summary>
        /// Collects fields from three lookups and passes them to AspireInterface.Register. Only a
        /// missing Patients row throws; a missing personal-info or address row leaves those fields
        /// empty.
        /// </summary>
        public void Register(int nPatientId, AspireInterface aspireInterface)
        {
            string firstName = "";
            string lastName = "";
            // This placeholder never reaches the remote call, because the only path that continues
            // overwrites dob from the patient row.
            DateTime dob = new DateTime(1900, 1, 1);
            string gender = "";
            string emailAddress = "";
            string address1 = "";
            string zip = "";
            string phone = "";

            DataRow dr1 = Client.Patients.GetByPatientId(nPatientId, true);
            if (dr1 != null)
            {
                firstName = Convert.ToString(dr1["firstname"]);
                lastName = Convert.ToString(dr1["lastname"]);
                dob = Convert.ToDateTime(dr1["dob"]);
            }
            else
            {
                throw new Exception("Patient not found.");
            }

            DataRow dr2 = Client.PatientPersonalInfo.GetEmailAndSexByPatientId(nPatientId);
            if (dr2 != null)
            {
                // Any sex value other than "M", including an empty one, is sent as "female".
                gender = (Convert.ToString(dr2["sex"]) == "M") ? "male" : "female";
                emailAddress = Convert.ToString(dr2["email"]);
            }

            DataRow dr3 = Client.PatientPresentAddress.GetByPatientId(nPatientId, false);
            if (dr3 != null)
            {
                address1 = Convert.ToString(dr3["address"]);
                zip = Convert.ToString(dr3["zip"]);
                // Cell is preferred, and HomePhone is used only when Cell is empty.
                // AspireInterface.Register then drops either number unless it is exactly 10
                // characters.
                phone = Convert.ToString(dr3["Cell"]);
                if (phone == "")
                {
                    phone = Convert.ToString(dr3["HomePhone"]);
                }
            }

            aspireInterface.Register(firstName, lastName, dob, gender, emailAddress, address1, zip, phone);
        }

        /// <summary>
        /// Nothing happens when no patient id matches the email.
        /// </summary>
        public void UpdatePoints(string emailAddress, double points)
        {
            List<int> patientIds = Client.PatientPersonalInfo.GetIdsByEmail(emailAddress);
            foreach (int patientId in patientIds)
            {
                // The upsert is done as a check followed by an insert or update. Both paths set
                // Enrolled true and BalanceDate to NOW(), which is the value
                // GetEmailsForUpdateBalances filters on. Only insert sets EnrolledDate.
                if (exists(patientId))
                {
                    update(patientId, true, points);
                }
                else
                {
                    insert(patientId, true, points);
                }
            }
        }

        private bool exists(int nPatientId)
        {
            string strSQL = "SELECT COUNT(*) FROM PatientAspire WHERE PatientId = ?nPatientId";
            return Client.GetValue<int>(strSQL, new Dictionary<string, object>() { { "?nPatientId", nPatientId } }) > 0;
        }

        private int insert(int nPatientId, bool bEnrolled, double dBalance)
        {
            string strSQL = "INSERT INTO PatientAspire (PatientId, Enrolled, EnrolledDate, Balance, BalanceDate) Values (?nPatientId, ?bEnrolled, NOW(), ?dBalance, NOW())";
            return Client.Execute(strSQL, new Dictionary<string, object>() { { "?nPatientId", nPatientId }, { "?bEnrolled", bEnrolled }, { "?dBalance", dBalance } });
        }

        private void update(int nPatientId, bool bEnrolled, double dBalance)
        {
            string strSQL = "UPDATE PatientAspire SET Enrolled = ?bEnrolled, Balance = ?dBalance, BalanceDate = NOW() Where PatientId = ?nPatientId";
            Client.Execute(strSQL, new Dictionary<string, object>() { { "?nPatientId", nPatientId }, { "?bEnrolled", bEnrolled }, { "?dBalance", dBalance } });
        }

        private void delete(int nPatientId)
        {
            string strSQL = "DELETE FROM PatientAspire WHERE PatientId = ?nPatientId";
            Client.Execute(strSQL, new Dictionary<string, object>() { { "?nPatientId", nPatientId } });
        }
    }
}
