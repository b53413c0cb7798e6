/*
 * Records that a birthday email was sent to a patient for a given birthday year, together with a
 * clinical document id.
 */
namespace JaltaLio.DataAccess.Database
{
    using System.Collections.Generic;

    /// <summary>
    /// BirthdayEmailsSent columns:
    /// PatientId, BirthdayYear, DateTimeSent, ClinicalDocumentId
    /// </summary>
    public class BirthdayEmailsSent : DataAccessObject, IBirthdayEmailsSent
    {
        #region Public Members

        public int Insert(int nPatientId, int nBirthdayYear, int nClinicalDocumentId)
        {
            // DateTimeSent comes from the database's NOW(), not from the caller. No cache is
            // refreshed after this insert.
            string strSql = "INSERT INTO BirthdayEmailsSent (PatientId, BirthdayYear, DateTimeSent, ClinicalDocumentId) " +
                            "VALUES (?PatientId, ?BirthdayYear, NOW(), ?ClinicalDocumentId)";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?BirthdayYear", nBirthdayYear },
                { "?ClinicalDocumentId", nClinicalDocumentId }
            };

            return Client.Execute(strSql, parameters);
        }

        #endregion Public Members
    }
}
