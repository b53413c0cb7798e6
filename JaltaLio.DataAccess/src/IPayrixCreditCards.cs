/*
 * Declares a stored card per patient, with get, update and delete by patientId. Each has a twin
 * that takes practiceMembershipUserName first. A batch read covers a list of patient ids.
 */
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the PayrixCreditCards DAO interface
	/// </summary>
	public interface IPayrixCreditCards : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		DataRow Get(int patientId);
		DataRow GetByPracticeMembershipUserName(string practiceMembershipUserName, int patientId);
		#endregion

		#region Insert Methods
		#endregion

		#region Update Methods
		/// <summary>
		/// Returns a DataRow rather than void. The twin below keeps this parameter order with
		/// practiceMembershipUserName prepended.
		/// </summary>
		DataRow Update(int patientId, string firstName, string lastName, string email, string type, string number, string cvv, string expiration, string zipCode, string nameOnCard);
		DataRow UpdateByPracticeMembershipUserName(string practiceMembershipUserName, int patientId, string firstName, string lastName, string email, string type, string number, string cvv, string expiration, string zipCode, string nameOnCard);
		#endregion

		#region Delete Methods
		void Delete(int patientId);
		void DeleteByPracticeMembershipUserName(string practiceMembershipUserName, int patientId);
		#endregion

		/// <summary>
		/// Returns one DataSet for the whole id list, with a lowercase leading letter in its name.
		/// </summary>
		DataSet getByPatientIds(System.Collections.Generic.List<int> lstPatientIds);

		#endregion
	}
}
