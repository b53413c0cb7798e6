/*
 * Wraps five report queries. Each packs its arguments into a dictionary keyed by the parameter
 * names, POSTs it to a route under "CQM/" through the inherited Client, and hands back the
 * DataTable that Client.GetDataTable returns. The methods share no state besides Client and can be
 * called in any order. None of them touches a cache.
 */
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class CQM : DataAccessObject, ICQM
    {
        /// <summary>
        /// Sends the date range, the provider id and a Measures value. GetNQF0421, GetNQF0028 and
        /// GetNQF0027 send the same four keys but take a PQRMeasures value instead.
        /// </summary>
        public DataTable GetCQMByDatesAndMeasure(DateTime dtStart, DateTime dtEnd, int nProviderId, Measures eMeasure)
        {
            var args = new Dictionary<string, object>()
            {
                ["dtStart"] = dtStart,
                ["dtEnd"] = dtEnd,
                ["nProviderId"] = nProviderId,
                ["eMeasure"] = eMeasure
            };

            return Client.GetDataTable("CQM/GetCQMByDatesAndMeasure", "POST", args);
        }

        /// <summary>
        /// Unlike the other queries, this one sends nPatientId in place of nProviderId and takes
        /// the measure as its first parameter.
        /// </summary>
        public DataTable GetCQMMeasures(Measures eMeasure, int nPatientId, DateTime dtStart, DateTime dtEnd)
        {
            var args = new Dictionary<string, object>()
            {
                ["eMeasure"] = eMeasure,
                ["nPatientId"] = nPatientId,
                ["dtStart"] = dtStart,
                ["dtEnd"] = dtEnd
            };

            return Client.GetDataTable("CQM/GetCQMMeasures", "POST", args);
        }

        /// <summary>
        /// Same four keys as GetCQMByDatesAndMeasure, but eMeasure is a PQRMeasures value and the
        /// route is "CQM/GetNQF0421".
        /// </summary>
        public DataTable GetNQF0421(DateTime dtStart, DateTime dtEnd, int nProviderId, PQRMeasures eMeasure)
        {
            var args = new Dictionary<string, object>()
            {
                ["dtStart"] = dtStart,
                ["dtEnd"] = dtEnd,
                ["nProviderId"] = nProviderId,
                ["eMeasure"] = eMeasure
            };

            return Client.GetDataTable("CQM/GetNQF0421", "POST", args);
        }

        public DataTable GetNQF0028(DateTime dtStart, DateTime dtEnd, int nProviderId, PQRMeasures eMeasure)
        {
            var args = new Dictionary<string, object>()
            {
                ["dtStart"] = dtStart,
                ["dtEnd"] = dtEnd,
                ["nProviderId"] = nProviderId,
                ["eMeasure"] = eMeasure
            };

            return Client.GetDataTable("CQM/GetNQF0028", "POST", args);
        }

        public DataTable GetNQF0027(DateTime dtStart, DateTime dtEnd, int nProviderId, PQRMeasures eMeasure)
        {
            var args = new Dictionary<string, object>()
            {
                ["dtStart"] = dtStart,
                ["dtEnd"] = dtEnd,
                ["nProviderId"] = nProviderId,
                ["eMeasure"] = eMeasure
            };

            return Client.GetDataTable("CQM/GetNQF0027", "POST", args);
        }
    }
}
