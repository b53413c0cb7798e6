/*
 * Declares a per-patient credit-account read returning a DataSet and one insert of account number,
 * limit, balance and openTuBuy values as doubles.
 */
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Patients Care Credit</c> DAO interface
	/// </summary>
	public interface IPatientsCareCredit : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		DataSet GetByPatientId(int nPatientId);
		#endregion

		#region Insert Methods
		/// <summary>
		/// patientId is lowercase here, unlike nPatientId elsewhere, and the attribute string must
		/// keep matching it.
		/// </summary>
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "patientId")]
		void Insert(int patientId, string accountNumber, double creditLimit, double currentBalance, double openTuBuy);
		#endregion

		#endregion
	}
}
