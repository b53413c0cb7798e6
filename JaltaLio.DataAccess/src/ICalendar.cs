/*
 * Per-user calendar sync. It checks whether a user is active and saves their calendar settings. It
 * reads, syncs, clears, removes or deletes appointments, mostly passed and returned as DataSets.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface ICalendar : IDataAccessObject
	{
		bool IsActiveUser(int UserId);

		void AddUpdateUser(int UserId, string CalendarName, string GoogleAddress, string TimeZoneInfoId, bool Disabled, bool GoogleTimeZoneAsUserTimeZoneInfoId);

		DataSet GetAppointments(int UserId);

		DataSet SyncAppointments(DataSet dsAppointments);

		bool ClearAppointments(int UserId);

		DataSet RemoveAppointments(int UserId, DataTable dtAppointmentsToRemove);

		DataSet DeleteAppointments(DataTable dtAppointments);
	}
}
