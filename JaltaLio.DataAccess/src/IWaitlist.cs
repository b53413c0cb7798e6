using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Waitlist entries for patients waiting on a slot matching day, time and resources.
    /// </summary>
    public interface IWaitlist : IDataAccessObject
	{
        #region "methods"
        /// <summary>
        /// nDayOfWeek and nTimeOfDay are int bit masks in the style of MyJaltaLioDaysOfWeek and
        /// MyJaltaLioTimesOfDay, so several days or slots can be combined in one value.
        /// </summary>
        int Insert(int nApptId, int nPatientId, int nEventTypeId, int nDayOfWeek, int nTimeOfDay, DateTime dtDateFrom, DateTime dtDateTo, string strComments, int nDuration, List<int> lApptResourceIds);
        DataSet GetForListView(int nSelectedDays, int nSelectedTime, ArrayList arrayListApptResource, String strApptType, int nEventTypeId, String strDateRange, DateTime dtFrom, DateTime dtTo);
        DataRow GetById(int nWaitListId);
        DataRow GetForToolTip(int nWaitListId);
        void Update(int nWaitListId); 
        void UpdateByApptId(int nApptId);
        #endregion
    }
}
