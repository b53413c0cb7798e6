/*
 * Patient referral source as received and as returned, plus an appointment's status and sub-type.
 */
namespace JaltaLio.DataAccess
{
	public class PatientReferralSourceIn
	{
		public string Name { get; set; }
		public string Detail { get; set; }
	}

	public class PatientAppointmentOut
	{
		public string Status { get; set; }
		public string SubType { get; set; }
	}

	/// <summary>
	/// The outgoing form adds a Type beside Name and Detail.
	/// </summary>
	public class PatientReferralSourceOut
	{
		public string Name { get; set; }
		public string Type { get; set; }
		public string Detail { get; set; }
	}
}
