/*
 * Cacheable employee rows linked to an appointment resource id. Insert comes from a DataTable,
 * update sets a resource id on listed ids, and delete removes listed ids.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public interface IBookerEmployees : IDataAccessObject, IDataAccessCacheObject
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentBookerEmployeeId)]
		int Insert(int nApptResourceId, DataTable dataTable);
		void UpdateDetails(List<int> nIds, int nApptResourceId);
		void Delete(List<int> nIds);
	}
}
