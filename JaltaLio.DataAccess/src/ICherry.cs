/*
 * Reads a configuration DataSet and inserts or deletes a per-patient record with an external id,
 * phone, status, balance and validity date.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface ICherry : IDataAccessObject
	{
		DataSet GetConfiguration();

		int InsertCherryPatient(int nPatientId, string strCherryPatientId, string strPhoneNumber, string strPatientStatus,
			double dBalance, string strBalanceStatus, DateTime dtBalanceValidUntil, int nUserId);

		void DeleteCherryPatient(int nPatientId);
	}
}
