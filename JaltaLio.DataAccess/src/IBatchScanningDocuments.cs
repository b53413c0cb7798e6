/*
 * Documents of a scanning batch: insert under a batch id, bulk delete by ids, storage-id lookup,
 * list all.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public interface IBatchScanningDocuments : IDataAccessObject
	{
		int Insert(int nBatchScanningId);
		void Delete(List<int> nIds);
		int GetStorageId(int nId);
		DataSet GetAll();
	}
}
