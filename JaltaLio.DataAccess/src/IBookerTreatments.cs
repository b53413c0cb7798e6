/*
 * Cacheable treatment rows linked to an appointment type id. Insert comes from a DataTable, update
 * sets a type on listed ids, and delete removes listed ids.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public interface IBookerTreatments : IDataAccessObject, IDataAccessCacheObject
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentBookerTreatmentId)]
		int Insert(int nApptTypeId, DataTable dataTable);
		void UpdateDetails(List<int> nIds, int nApptTypeId);
		void Delete(List<int> nIds);
	}
}
