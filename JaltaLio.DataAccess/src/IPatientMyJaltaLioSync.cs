using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	public partial interface IPatientMyJaltaLioSync : IDataAccessObject
	{
		#region Functions

		/// <summary>
		/// Sets whether email authentication is skipped when this patient registers.
		/// </summary>
		void UpdateDoNotRequireEmailAuthenticationOnRegistration(int nPatientId, bool bDoNotRequireEmailAuthenticationOnRegistration);

		/// <summary>
		/// This method does the MyJaltaLio<->JaltaLio syncronization.
		/// </summary>
		/// <param name="practiceMembershipUserName">practiceMembershipUserName</param>
		/// <param name="patientId">patientId</param>
		/// <param name="myJaltaLioPatientId">myJaltaLioPatientId</param>
		MyJaltaLioSyncResponse Sync(string practiceMembershipUserName, int? patientId, int myJaltaLioPatientId);

		/// <summary>
		/// This method sends sync notification to the server
		/// </summary>
		/// <param name="nPatientId">nPatientId</param>
		/// <param name="nMyJaltaLioPatientId">nMyJaltaLioPatientId</param>
		void SendSync(int nPatientId, int nMyJaltaLioPatientId);

		#endregion
	}
}
