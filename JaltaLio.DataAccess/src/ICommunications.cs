namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Reads patient contact and consent data for a practice. Every call names the clinic
    /// membership user and the requesting identity.
    /// </summary>
    public interface ICommunications : IDataAccessObject
    {
        string GetPracticePhoneNumbers(string practiceMembershipUserName, string user);
    
        /// <summary>
        /// This function retrieves the patient's smsConsent & voiceConsent dates
        /// </summary>        
        /// <param name="practiceMembershipUserName">The clinic database membership username</param>
        /// <param name="user">Identity of entity making the request</param>
        /// <param name="patientId">The id of the patient</param>
        /// <returns>The patient's marketing consent dates</returns>
        PatientMarketingConsent GetPatientMarketingConsent(string practiceMembershipUserName, string user, int patientId);

        /// <summary>
        /// This function retrieves the patient's sms and voice correspondence consents and phone number
        /// </summary>        
        /// <param name="practiceMembershipUserName">The clinic database membership username</param>
        /// <param name="user">Identity of entity making the request</param>
        /// <param name="patientId">The id of the patient</param>
        /// <returns>The patient's sms and voice correspondance consents and cphone number</returns>
        PatientCorrespondenceConsent GetPatientCorrespondenceConsent(string practiceMembershipUserName, string user, int patientId);

        /// <summary>
        /// Returns the patient's phone number as a single string.
        /// </summary>
        string GetPatientPhoneNumber(string practiceMembershipUserName, string user, int patientId);
    }
}
