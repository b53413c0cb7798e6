/*
 * Declares schedule block writes that use the same nullable date range and seven pattern integers
 * as ISchedule, and add a name, a time-slot colour string and the bInMyAppointmentNow and
 * bOverrideAllowed flags. Facilities, appointment resources and event types are not in these
 * signatures; they go through the separate block interfaces keyed by the block id.
 */
using System;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface IScheduleBlock : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(DateTime? dtStartDate, DateTime? dtEndDate, string strName, DateTime dtStartTime, DateTime dtEndTime, string strTimeSlotColor,
            int nPatternfrequency, int nPatterntype, int nPatterndaysofweek, int nPatterndayofmonth, int nPatternmonthofyear,
            int nPatternoccurrenceinmonth, int nPatterninterval, bool bInMyAppointmentNow, bool bOverrideAllowed,
            bool bAllApptResources, bool bAllFacilities);

        void Update(int nScheduleBlockId, DateTime? dtStartDate, DateTime? dtEndDate, string strName, DateTime dtStartTime, DateTime dtEndTime, string strTimeSlotColor,
            int nPatternfrequency, int nPatterntype, int nPatterndaysofweek, int nPatterndayofmonth, int nPatternmonthofyear,
            int nPatternoccurrenceinmonth, int nPatterninterval, bool bInMyAppointmentNow, bool bOverrideAllowed,
            bool bAllApptResources, bool bAllFacilities);

        /// <summary>
        /// Delete and DeleteItems both take only the block id, and Migrate takes nothing.
        /// </summary>
        void Delete(int nScheduleBlockId);
        void DeleteItems(int nScheduleBlockId);
        void Migrate();
    }
}
