/*
 * Returns log rows between a start and end date as one DataTable.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface ICareCreditLog : IDataAccessObject
	{
		DataTable GetForUltraGrid(System.DateTime dtStartDate, System.DateTime dtEndDate);
	}
}
