/*
 * Combines the parameterless DataSet read inherited from IDataAccessCacheObject with insert and
 * update calls for a scheduling configuration. Insert and UpdateDayTime both take the day of week
 * and time of day as plain ints.
 */
namespace JaltaLio.DataAccess
{
    public interface IConfigMyAppointmentNOW : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int daysOfTheWeek, int timesOfDay);

        void Update
        (
            int nTemplateId,
            string strUrl,
            string strUrlLabel,
            string strTextNowMessge,
            bool bEnabledEmail,
            bool bEnabledTextPage,
            int nScheduleBufferInHours,
            bool bEnabledOnlineBooking
        );

        void UpdateDayTime(int dayOfWeek, int timeOfDay);

        void UpdateLastSynced();

    }
}
