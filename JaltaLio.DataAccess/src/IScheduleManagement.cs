/*
 * Declares schedule reads for one resource, facility and day, along with conflict checks that take
 * either a patient or an office appointment id, several resource ids, a type, day, time and
 * duration.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface IScheduleManagement : IDataAccessObject
    {
        DataSet GetSchedule(int nApptResourceId, int nServiceFacilityId, DateTime dtDay);
        /// <summary>
        /// GetConflictsMobile and GetConflictsMobile2 have identical signatures, so only the name
        /// tells a caller which of the two it gets.
        /// </summary>
        DataTable GetConflictsMobile(int nPatientAppointmentId, int nOfficeAppointmentId, List<int> nApptResourceIds, int nServiceFacilityId, int nApptTypeId, DateTime dtDay, DateTime dtTime, int nDuration);
        DataTable GetConflictsMobile2(int nPatientAppointmentId, int nOfficeAppointmentId, List<int> nApptResourceIds, int nServiceFacilityId, int nApptTypeId, DateTime dtDay, DateTime dtTime, int nDuration);
    }
}
