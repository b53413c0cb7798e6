/*
 * Holds the settings of one HL7 message server as public fields with no behaviour: code that loads
 * or saves a server record reads and writes these fields directly, and the class itself checks no
 * value or range. The nested enum names the two accepted message versions, but the MessageType
 * field keeps a plain int, so the two meet only through casts.
 */
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
	public class HL7MessageServerConfig
	{
		/// <summary>
		/// HL7 version of the server (MessageType): 2.3, the default, or 2.6.
		/// </summary>
		public enum MESSAGE_TYPE
		{
			/// <summary>
			/// Zero is the int default, so a config whose MessageType is never assigned reads as
			/// TwoDotThree.
			/// </summary>
			TwoDotThree = 0,
			TwoDotSix = 1
		}

		public int hl7messageserverid;
		public string servicename;
		public int servicetype;
		/// <summary>
		/// Kept as an int, so values other than 0 and 1 are not rejected here; compare it against
		/// the enum with a cast such as (int)MESSAGE_TYPE.TwoDotSix.
		/// </summary>
		public int MessageType;
		public string externalinfo;
		public string practiceinfo;
		public string launchcode;
		public bool UseADT;
		public bool UseSCH;
        public bool UseZZZ;
		public bool UseDFT;
		public bool UseORM;
		public bool UseORB;
		public bool UseVXU;
		public bool UseREF;
        public bool UseMDM;
        public bool UseQBP;
		public bool SaveChargesToChargeCapture;
		public bool SendChargeType;
		public bool ExportEmail;
		public bool IgnoreReferringDoctors;
		public bool SendADTBeforeDFT;
		public bool CollaborateMDInsurance;
		public bool ProcessPV1;
		public bool UsingXlink;
		public bool HL7Certification;
		public string ADTPatientCreate;
		public string ADTPatientModify;
		public string Username;
		public string Password;
		public string HostAddress;
		public int HostPort;
        public string Directory;
        public string Domain;
		public int DefaultUserId;
		public int QueueMessages;
		public int PollingTime;
        public bool OnlySendWithButton;
        public int MMLDocumentTemplateId;
        public int MMLTreatmentPlanId;
        public int TouchMDImageTemplateId;
        public int TouchMDPdfTemplateId;
        public int TouchMDTreatmentPlanId;
        public int ResponseHL7MessageServerId;
		public int PingTime;
        public string UrlInvite;
        public string UrlInviteLabel;
        public int TemplateIdInvite;
        public int TemplateIdNotification;
        public int TemplateIdClinSumNotification;
        public int ManualSyncPort;
        public string ManualSyncHost;
        public string ModernizingMedicineServer;
        public int ModernizingMedicinePort;
        public string ModernizingMedicinePracticeId;
        public string ModernizingMedicineMacAddress;
        public string ModernizingMedicinePassword;
        public int ModernizingMedicineResponseHL7MessageServerId;

        public int MyJaltaLioPracticeId;
    }
}
