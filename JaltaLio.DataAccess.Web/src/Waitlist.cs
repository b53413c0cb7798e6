/*
 * Sends waitlist reads and writes to the Waitlist web resource, packing each method's arguments
 * into a dictionary keyed by the parameter names. Insert posts a new entry and returns the
 * server's int. GetForListView returns a DataSet, while GetById and GetForToolTip each return a
 * DataRow. The two Update methods send a single id with PUT. None of these methods makes any call
 * on the cache client.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class Waitlist : DataAccessObject, IWaitlist
    {
        /// <summary>
        /// All ten arguments are sent as given, with nothing checked here. The resource id list and
        /// the comments string are added even when null.
        /// </summary>
        public int Insert(int nApptId, int nPatientId, int nEventTypeId, int nDayOfWeek, int nTimeOfDay, DateTime dtDateFrom, DateTime dtDateTo, string strComments, int nDuration, List<int> lApptResourceIds)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("nApptId", nApptId);
            lstProperties.Add("nPatientId", nPatientId);
            lstProperties.Add("nEventTypeId", nEventTypeId);
            lstProperties.Add("nDayOfWeek", nDayOfWeek);
            lstProperties.Add("nTimeOfDay", nTimeOfDay);
            lstProperties.Add("dtDateFrom", dtDateFrom);
            lstProperties.Add("dtDateTo", dtDateTo);
            lstProperties.Add("strComments", strComments);
            lstProperties.Add("nDuration", nDuration);
            lstProperties.Add("lApptResourceIds", lApptResourceIds);

            return this.Client.Execute<int>("Waitlist", HttpMethods.POST, lstProperties, WebExecuteType.Secure);
        }

        /// <summary>
        /// Although this method only reads, it uses POST. The ArrayList, the date range text and
        /// both dates go into the property set alongside the numeric filters.
        /// </summary>
        public DataSet GetForListView(int nSelectedDays, int nSelectedTime, ArrayList arrayListApptResource, string strApptType, int nEventTypeId, string strDateRange, DateTime dtFrom, DateTime dtTo)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("nSelectedDays", nSelectedDays);
            lstProperties.Add("nSelectedTime", nSelectedTime);
            lstProperties.Add("arrayListApptResource", arrayListApptResource);
            lstProperties.Add("strApptType", strApptType);
            lstProperties.Add("nEventTypeId", nEventTypeId);
            lstProperties.Add("strDateRange", strDateRange);
            lstProperties.Add("dtFrom", dtFrom);
            lstProperties.Add("dtTo", dtTo);

            return this.Client.GetDataSet("Waitlist/GetForListView", HttpMethods.POST, lstProperties);
        }

        /// <summary>
        /// GetById and GetForToolTip both send only the id with GET and differ just in their route.
        /// </summary>
        public DataRow GetById(int nWaitListId)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("nWaitListId", nWaitListId);

            return this.Client.GetDataRow("Waitlist", HttpMethods.GET, lstProperties);
        }

        public DataRow GetForToolTip(int nWaitListId)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("nWaitListId", nWaitListId);

            return this.Client.GetDataRow("Waitlist/GetForToolTip", HttpMethods.GET, lstProperties);
        }

        /// <summary>
        /// Update receives only the id, so what changes on the entry is fixed by the route's
        /// handler. UpdateByApptId does the same, keyed by appointment id instead.
        /// </summary>
        public void Update(int nWaitListId)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("nWaitListId", nWaitListId);

            this.Client.Execute("Waitlist", HttpMethods.PUT, lstProperties, WebExecuteType.Secure);
        }

        public void UpdateByApptId(int nApptId)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("nApptId", nApptId);

            this.Client.Execute("Waitlist/UpdateByApptId", HttpMethods.PUT, lstProperties, WebExecuteType.Secure);
        }
    }
}
