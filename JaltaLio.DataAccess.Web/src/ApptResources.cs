/*
 * Wraps the ApptResources routes of Client. Get reads by name. InsertDetail, Update and
 * UpdateMyAppointmentNOW send nameof-keyed dictionaries and then clear the "ApptResources" cache
 * entry. GetOptionalIds is a parameterized query that returns a DataSet through Execute<DataSet>
 * and leaves the cache alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ApptResources : DataAccessObject, IApptResources
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ApptResources");
        }

        /// <summary>
        /// Posts to the "ApptResources/InsertDetail" route rather than the base route and returns
        /// the int from Execute&lt;int&gt;.
        /// </summary>
        public int InsertDetail(string strName, string strDescription, int nResourceType, string strExternalID, string strEmail, string strColor, bool bDisabled, int nOrderNum, string strScheduleBackgroundColor, int nServiceFacilityId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(strName), strName },
                { nameof(strDescription), strDescription },
                { nameof(nResourceType), nResourceType },
                { nameof(strExternalID), strExternalID },
                { nameof(strEmail), strEmail },
                { nameof(strColor), strColor },
                { nameof(bDisabled), bDisabled },
                { nameof(nOrderNum), nOrderNum },
                { nameof(strScheduleBackgroundColor), strScheduleBackgroundColor },
                { nameof(nServiceFacilityId), nServiceFacilityId }
            };

            var result = Client.Execute<int>("ApptResources/InsertDetail", "POST", parameters);

            Client.CacheClient?.ClearCache("ApptResources");

            return result;
        }

        /// <summary>
        /// Sends both nServiceFacilityId and nOldServiceFacilityId, so the receiving side gets the
        /// facility before and after the change; callers must pass the prior value, not the new one
        /// twice.
        /// </summary>
        public void Update(int nApptResourceId, string strName, string strDescription, int nResourceType, string strExternalID, string strEmail, string strColor, bool bDisabled, int nOrderNum, string strScheduleBackgroundColor, int nServiceFacilityId, int nOldServiceFacilityId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nApptResourceId), nApptResourceId },
                { nameof(strName), strName },
                { nameof(strDescription), strDescription },
                { nameof(nResourceType), nResourceType },
                { nameof(strExternalID), strExternalID },
                { nameof(strEmail), strEmail },
                { nameof(strColor), strColor },
                { nameof(bDisabled), bDisabled },
                { nameof(nOrderNum), nOrderNum },
                { nameof(strScheduleBackgroundColor), strScheduleBackgroundColor },
                { nameof(nServiceFacilityId), nServiceFacilityId },
                { nameof(nOldServiceFacilityId), nOldServiceFacilityId }
            };

            Client.Execute("ApptResources", "PUT", parameters);

            Client.CacheClient?.ClearCache("ApptResources");
        }

        /// <summary>
        /// Sends the whole list of resource IDs in one call under the key "nResourceIds".
        /// </summary>
        public void UpdateMyAppointmentNOW(List<int> nResourceIds)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nResourceIds), nResourceIds }
            };

            Client.Execute("ApptResources/UpdateMyAppointmentNOW", "PUT", parameters);

            Client.CacheClient?.ClearCache("ApptResources");
        }

        /// <summary>
        /// Day and time go as two separate DateTime values along with a duration and two process
        /// flags. This call goes through Execute&lt;DataSet&gt; rather than GetDataSet.
        /// </summary>
        public DataSet GetOptionalIds(int nEventTypeId, DateTime dtDay, DateTime dtTime, int nDuration, int nServiceFacilityId, bool bProcessRoom, bool bProcessEquipment)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nEventTypeId), nEventTypeId },
                { nameof(dtDay), dtDay },
                { nameof(dtTime), dtTime },
                { nameof(nDuration), nDuration },
                { nameof(nServiceFacilityId), nServiceFacilityId },
                { nameof(bProcessRoom), bProcessRoom },
                { nameof(bProcessEquipment), bProcessEquipment }
            };

            // A read only, so no cache is cleared.
            return Client.Execute<DataSet>("ApptResources/GetOptionalIds", "GET", parameters);
        }
    }
}
