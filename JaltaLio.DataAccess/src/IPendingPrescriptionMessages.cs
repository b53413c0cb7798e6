using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Pending Prescription Messages</c> DAO interface
	/// </summary>
	public interface IPendingPrescriptionMessages : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		#endregion

		#region Insert Methods
		#endregion

		#region Update Methods
		/// <summary>
		/// Attaches a pending message to a patient.
		/// </summary>
		void UpdatePatientIdById(int nPendingMessageId, int nPatientId);

		/// <summary>
		/// Takes no user id despite its name.
		/// </summary>
		DataSet GetByUserId();
		#endregion

		#region Delete Methods
		#endregion

		#endregion
	}
}
