/*
 * Returns a client id string, a locations table, and employee and treatment tables per location
 * id.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface IBooker : IDataAccessObject
	{
		string GetClientId();
		DataTable GetLocations();
		DataTable GetEmployees(int locationId);
		DataTable GetTreatments(int locationId);
	}
}
