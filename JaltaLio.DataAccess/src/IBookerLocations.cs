/*
 * Cacheable location rows linked to a service facility id. Insert comes from a DataTable, update
 * sets a facility on listed ids, and delete removes listed ids.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public interface IBookerLocations : IDataAccessObject, IDataAccessCacheObject
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentBookerLocationId)]
		int Insert(int nServiceFacilityId, DataTable dataTable);
		void UpdateDetails(List<int> nIds, int nServiceFacilityId);
		void Delete(List<int> nIds);
	}
}
