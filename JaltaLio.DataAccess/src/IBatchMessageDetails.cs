/*
 * Stores the patients of a batch message from a list of ids. It reads back all of them, the
 * pending ones, or one patient's error details as a string.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public interface IBatchMessageDetails : IDataAccessObject
	{
		void Insert(int nBatchMessageId, List<int> lstPatientId);

		DataSet GetByBatchMessageId(int nBatchMessageId);

		DataSet GetPendingsByBatchMessageId(int nBatchMessageId);

		string GetErrorDetails(int nBatchMessageId, int nPatientId);
	}
}
