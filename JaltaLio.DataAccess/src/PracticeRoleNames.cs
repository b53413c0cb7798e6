/*
 * Holds role names as string constants so callers compare against one spelling instead of
 * repeating literals. Each value equals its identifier, but renaming a constant leaves the string
 * unchanged unless it is edited too. Because they are const, the values are copied into every
 * assembly that compiles against them, so a changed string reaches other assemblies only when they
 * are rebuilt.
 */
namespace JaltaLio.DataAccess
{
    public static class PracticeRoleNames
    {
        public const string Administrators = "Administrators";
        public const string Prescribers = "Prescribers";
        /// <summary>
        /// PrescribersBasic and PrescribersAdvanced are distinct strings from Prescribers, so an
        /// equality check on one does not match the others.
        /// </summary>
        public const string PrescribersBasic = "PrescribersBasic";
        public const string PrescribersAdvanced = "PrescribersAdvanced";
        public const string Lists = "Lists";
        public const string Ramp = "Ramp";
        public const string RampDevelopers = "RampDevelopers";
        public const string MyJaltaLioMessage = "MyJaltaLioMessage";
        public const string DirectMessageService = "DirectMessageService";
        public const string SmsService = "SmsService";
        public const string HL7Service = "HL7Service";
        public const string HL7ServiceDevelopers = "HL7ServiceDevelopers";
        public const string LabsApp = "LabsApp";
        public const string CareCredit = "CareCredit";
        public const string ReleaseNotesEdition = "ReleaseNotesEdition";
        public const string ListsEdition = "ListsEdition";
        public const string BoardCertification = "BoardCertification";
        public const string IdentityProofing = "IdentityProofing";
        /// <summary>
        /// The CreditCardNow names share a prefix, so a StartsWith test on CreditCardNow also
        /// matches the two longer names below it.
        /// </summary>
        public const string CreditCardNow = "CreditCardNow";
        public const string CreditCardNowClover = "CreditCardNowClover";
        public const string CreditCardNowPayrix = "CreditCardNowPayrix";
        public const string CreditCardSecurePayNow = "CreditCardSecurePayNow";
        public const string CreditCardSecurePayNowPayezzy = "CreditCardSecurePayNowPayezzy";
        public const string CreditCardSecurePayNowPayrix = "CreditCardSecurePayNowPayrix";
        public const string MyJaltaLio = "MyJaltaLio";
        public const string MyAppointmentNOW = "MyAppointmentNOW";
        public const string NewLookNow = "NewLookNow";
        public const string Practices = "Practices";
        public const string PracticesUpdate = "PracticesUpdate";
        public const string AuthorizedPatientRepresentatives = "AuthorizedPatientRepresentatives";
        public const string CloudAccess = "CloudAccess";
        public const string Booker = "Booker";
        public const string CPLLab = "CPLLab";
        public const string LabCorpLab = "LabCorpLab";
        public const string Memberships = "Memberships";
        public const string WorkSpaces = "WorkSpaces";
        public const string PatientFeedback = "PatientFeedback";
        public const string Aspire = "Aspire";
        public const string Telehealth = "Telehealth";
        public const string CoverWell = "CoverWell";
    }
}
