/*
 * Declares reporting calls that all take a practice membership user name and a user first. They
 * list reports, fetch report data for a start, end and current date with named parameters, return
 * layout bytes, and list payment methods, payment types and insurance plans.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IReporting : IDataAccessObject
    {
        List<ReportingReportsResponse> GetReports(string practiceMembershipUserName, string user);
        DataSet GetReportData(string practiceMembershipUserName, string user, int reportId, DateTime startDate, DateTime endDate, DateTime currentDate, Dictionary<string, object> parameters);
        byte[] GetReportLayout(string practiceMembershipUserName, string user, int reportId);
        List<ReportingPaymentMethodResponse> GetPaymentMethods(string practiceMembershipUserName, string user);
        List<ReportingPaymentTypeResponse> GetPaymentTypes(string practiceMembershipUserName, string user);
        List<ReportingInsurancePlanResponse> GetInsurancePlans(string practiceMembershipUserName, string user);
    }
}
