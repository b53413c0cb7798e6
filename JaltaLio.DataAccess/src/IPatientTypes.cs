/*
 * Declares insert, update and delete for patient types, extending both IDataAccessObject and
 * IDataAccessCacheObject. Insert uses the Set form of the tracing attribute for
 * CurrentPatientTypeId, while Update and Delete tie it to nPatientTypeId.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Patient Types</c> DAO interface
	/// </summary>
	public interface IPatientTypes : IDataAccessObject, IDataAccessCacheObject
	{
		#region Public methods

		#region Insert Methods
		/// <summary>
		/// strExternalID is accepted here, but Update has no matching parameter to change it later.
		/// </summary>
		[TracingParameterSet(TracingParameter.CurrentPatientTypeId)]
		int Insert(string strLabel, bool bDisabled, bool bMedicationReconciliation, string strExternalID);
		#endregion

		#region Update Methods
		[TracingParameterReplace(TracingParameter.CurrentPatientTypeId, "nPatientTypeId")]
		void Update(int nPatientTypeId, string strLabel, bool bDisabled, bool bMedicationReconciliation);
		#endregion

		#region Delete Methods
		[TracingParameterReplace(TracingParameter.CurrentPatientTypeId, "nPatientTypeId")]
		void Delete(int nPatientTypeId);
		#endregion

		#endregion
	}
}
