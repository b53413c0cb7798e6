/*
 * Looks up reporting reference data from remote actions via the inherited Client: the report list,
 * payment methods, payment types and insurance plans. Each of these lookups sends the practice
 * membership user name and the user under fixed keys and uses POST. Client.Execute then
 * deserializes the reply into a list of the matching response type. The class holds no state, and
 * the lookups depend on no call order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="JaltaLio.DataAccess.Reporting"/>
    /// </summary>
    public class Reporting : DataAccessObject, IReporting
    {
        /// <summary>
        /// Web version of <see cref="JaltaLio.DataAccess.Reporting.GetReports(string, string)"/>
        /// </summary>
        public List<ReportingReportsResponse> GetReports(string practiceMembershipUserName, string user)
        {
            // The same two-key dictionary appears in each list lookup here; only the action name
            // and the list element type change.
            var requestDictionary = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName }, { "user", user }
            };

            // The report list is requested with POST, like the other lookups in this class, and
            // deserialized into List<ReportingReportsResponse>.
            var response = Client.Execute<List<ReportingReportsResponse>>(WebUrl.Action("GetReports"),
                HttpMethods.POST, requestDictionary);

            // The deserialized list is returned as is, with no empty-list substitute if the reply
            // yields null.
            return response;
        }

        /// <summary>
        /// Web version of <see cref="JaltaLio.DataAccess.Reporting.GetReportData(string, string, int, DateTime, DateTime, DateTime, Dictionary{string, object})"/>
        /// </summary>
        public DataSet GetReportData(string practiceMembershipUserName, string user, int reportId, DateTime startDate,
                                     DateTime endDate, DateTime currentDate, Dictionary<string, object> parameters)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Web version of <see cref="JaltaLio.DataAccess.Reporting.GetReportLayout(string, string, int)"/>
        /// </summary>
        public byte[] GetReportLayout(string practiceMembershipUserName, string user, int reportId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Web version of <see cref="JaltaLio.DataAccess.Reporting.GetPaymentMethods(string, string)"/>
        /// </summary>
        public List<ReportingPaymentMethodResponse> GetPaymentMethods(string practiceMembershipUserName, string user)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName }, { "user", user }
            };

            // Payment methods come back as List<ReportingPaymentMethodResponse> through the same
            // POST pattern as GetReports.
            var response = Client.Execute<List<ReportingPaymentMethodResponse>>(WebUrl.Action("GetPaymentMethods"),
                HttpMethods.POST, requestDictionary);

            return response;
        }

        /// <summary>
        /// Web version of <see cref="JaltaLio.DataAccess.Reporting.GetPaymentTypes(string, string)"/>
        /// </summary>
        public List<ReportingPaymentTypeResponse> GetPaymentTypes(string practiceMembershipUserName, string user)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName }, { "user", user }
            };

            // Payment types use their own action name and element type but the same keys as the
            // other lookups.
            var response = Client.Execute<List<ReportingPaymentTypeResponse>>(WebUrl.Action("GetPaymentTypes"),
                HttpMethods.POST, requestDictionary);

            return response;
        }

        /// <summary>
        /// Web version of <see cref="JaltaLio.DataAccess.Reporting.GetInsurancePlans(string, string)"/>
        /// </summary>
        public List<ReportingInsurancePlanResponse> GetInsurancePlans(string practiceMembershipUserName, string user)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName }, { "user", user }
            };

            // Insurance plans follow the identical shape, so adding a parameter to one lookup does
            // not reach the others unless each dictionary is changed.
            var response = Client.Execute<List<ReportingInsurancePlanResponse>>(WebUrl.Action("GetInsurancePlans"),
                HttpMethods.POST, requestDictionary);

            return response;
        }
    }
}
