/*
 * Declares schedule writes whose Insert and Update share one parameter list, with Update adding a
 * leading id. The date range is nullable while the start and end times are not. Seven integer
 * pattern fields follow. The bAllApptResources and bAllFacilities flags are passed next to
 * explicit id lists for facilities and appointment resources.
 */
using System;
using System.Collections.Generic;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface ISchedule : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(DateTime? dtStartDate, DateTime? dtEndDate, bool bClosed, DateTime dtStartTime, DateTime dtEndTime,
            int nPatternfrequency, int nPatterntype, int nPatterndaysofweek, int nPatterndayofmonth, int nPatternmonthofyear,
            int nPatternoccurrenceinmonth, int nPatterninterval, bool bAllApptResources, bool bAllFacilities,
            List<int> lScheduleFacilityIds, List<int> lScheduleApptResourceIds);

        void Update(int nId, DateTime? dtStartDate, DateTime? dtEndDate, bool bClosed, DateTime dtStartTime, DateTime dtEndTime,
            int nPatternfrequency, int nPatterntype, int nPatterndaysofweek, int nPatterndayofmonth, int nPatternmonthofyear,
            int nPatternoccurrenceinmonth, int nPatterninterval, bool bAllApptResources, bool bAllFacilities,
            List<int> lScheduleFacilityIds, List<int> lScheduleApptResourceIds);
    }
}
