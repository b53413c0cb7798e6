/*
 * Builds a two-period conversion scorecard as one DataTable row by running the same set of
 * filtered count and days-to-convert queries over two date ranges. Both ranges share the temporary
 * consult and surgery tables: they are rebuilt for the first range, every first-period value is
 * read, then they are rebuilt for the second range before the second-period values are read, so
 * this order must be kept. The private helper takes a query template from getConversionQuery and
 * fills its placeholders with the select expressions each query kind needs.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports
    {
        /// <summary>
        /// Returns 44 values, 22 per period. Each period gives 16 counts and 6 days-to-convert
        /// figures, all filtered by the same coordinator, provider, referral source, referral
        /// detail and procedure lists plus strRefDetailNames. The result_ group numbers do not
        /// separate counts from day values; result_4a, for example, is the days-to-convert figure
        /// for Surgeries10To1yCount. dtStart/dtEnd feed result_1a and groups 2 to 4, and
        /// dtStart2/dtEnd2 feed result_1b and groups 5 to 7.
        /// </summary>
        public DataTable GetConversionScoreCard(DateTime dtStart, DateTime dtEnd, DateTime dtStart2, DateTime dtEnd2, List<int> listCoordinatorIds, List<int> listProviderIds, List<int> listRefSourceIds, List<int> listRefDetailIds, List<int> listProceduresOfinterestIds, string strRefDetailNames)
        {
            // The resource data cache is refreshed once. The two date ranges share it, and only
            // the temporary tables are rebuilt between periods.
            this.RefreshResourceDataCache();
            // Consults and surgeries are loaded for the first range before any first-period query
            // runs, because every call below reads these temporary tables. Moving a query above
            // this step would make it read whatever the tables held before.
            this.RefreshConversionTemporaryTableConsults(true, dtStart, dtEnd);
            this.RefreshConversionTemporaryTableSurgeries(true, dtStart, dtEnd);

            // Each value comes back as a double, so counts and day averages can share one result
            // row without conversion.
            double result_1a = this.GetConversionQueryCount(ConversionQueries.LeadCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);

            double result_2a = this.GetConversionQueryCount(ConversionQueries.ConsultCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_2b = this.GetConversionQueryCount(ConversionQueries.SetsCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            // A days-to-convert call is paired with the count for the same query id. Only Sets,
            // Wins, Upsides, Downsides, Surgeries30d and Surgeries10To1y get one, which gives six
            // per period.
            double result_2c = this.GetConversionQueryDaysToConvert(ConversionQueries.SetsCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_2d = this.GetConversionQueryCount(ConversionQueries.WinsCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_2e = this.GetConversionQueryDaysToConvert(ConversionQueries.WinsCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_2f = this.GetConversionQueryCount(ConversionQueries.LostsCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_2g = this.GetConversionQueryCount(ConversionQueries.UpsidesCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_2h = this.GetConversionQueryDaysToConvert(ConversionQueries.UpsidesCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_2i = this.GetConversionQueryCount(ConversionQueries.DownsidesCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_2j = this.GetConversionQueryDaysToConvert(ConversionQueries.DownsidesCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_2k = this.GetConversionQueryCount(ConversionQueries.WinLostsCountConsult, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_2l = this.GetConversionQueryCount(ConversionQueries.OverallUpsidesCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_2m = this.GetConversionQueryCount(ConversionQueries.Surgeries1yCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);

            // The surgery-window counts and day figures here use the surgery temporary table
            // filled at the start of the method for the first range.
            double result_3a = this.GetConversionQueryCount(ConversionQueries.Surgeries30dCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_3b = this.GetConversionQueryDaysToConvert(ConversionQueries.Surgeries30dCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_3c = this.GetConversionQueryCount(ConversionQueries.Surgeries10To1yCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);

            // Group 4 starts with a day figure and then switches to loss and pending counts. Keep
            // each assignment paired with the matching name in the returned object when
            // reordering.
            double result_4a = this.GetConversionQueryDaysToConvert(ConversionQueries.Surgeries10To1yCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_4b = this.GetConversionQueryCount(ConversionQueries.LostsBadTargetYytCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_4c = this.GetConversionQueryCount(ConversionQueries.LostsBadTargetNytCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_4d = this.GetConversionQueryCount(ConversionQueries.LostsShortSellCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            // This is the last first-period value. Every first-period query must come before the
            // refresh below, because that refresh replaces the temporary tables.
            double result_4e = this.GetConversionQueryCount(ConversionQueries.PendingCount, dtStart, dtEnd, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);

            // Rebuilding both temporary tables for dtStart2/dtEnd2 switches all the following
            // queries to the second range. The first-period values are already stored in locals,
            // so they are not affected.
            this.RefreshConversionTemporaryTableConsults(true, dtStart2, dtEnd2);
            this.RefreshConversionTemporaryTableSurgeries(true, dtStart2, dtEnd2);

            // The second period repeats the first period's sequence of query ids and call kinds in
            // the same order. result_1b mirrors result_1a, and groups 5, 6 and 7 mirror groups 2,
            // 3 and 4 letter for letter, so a change to one period should be made to the other as
            // well.
            double result_1b = this.GetConversionQueryCount(ConversionQueries.LeadCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);

            double result_5a = this.GetConversionQueryCount(ConversionQueries.ConsultCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5b = this.GetConversionQueryCount(ConversionQueries.SetsCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5c = this.GetConversionQueryDaysToConvert(ConversionQueries.SetsCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5d = this.GetConversionQueryCount(ConversionQueries.WinsCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5e = this.GetConversionQueryDaysToConvert(ConversionQueries.WinsCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5f = this.GetConversionQueryCount(ConversionQueries.LostsCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5g = this.GetConversionQueryCount(ConversionQueries.UpsidesCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5h = this.GetConversionQueryDaysToConvert(ConversionQueries.UpsidesCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5i = this.GetConversionQueryCount(ConversionQueries.DownsidesCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5j = this.GetConversionQueryDaysToConvert(ConversionQueries.DownsidesCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5k = this.GetConversionQueryCount(ConversionQueries.WinLostsCountConsult, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5l = this.GetConversionQueryCount(ConversionQueries.OverallUpsidesCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_5m = this.GetConversionQueryCount(ConversionQueries.Surgeries1yCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);

            double result_6a = this.GetConversionQueryCount(ConversionQueries.Surgeries30dCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            // This day figure, like result_3b, is for the 30-day surgery window, here measured
            // over the second range.
            double result_6b = this.GetConversionQueryDaysToConvert(ConversionQueries.Surgeries30dCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_6c = this.GetConversionQueryCount(ConversionQueries.Surgeries10To1yCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);

            double result_7a = this.GetConversionQueryDaysToConvert(ConversionQueries.Surgeries10To1yCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_7b = this.GetConversionQueryCount(ConversionQueries.LostsBadTargetYytCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_7c = this.GetConversionQueryCount(ConversionQueries.LostsBadTargetNytCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            double result_7d = this.GetConversionQueryCount(ConversionQueries.LostsShortSellCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);
            // This is the last second-period value and mirrors result_4e.
            double result_7e = this.GetConversionQueryCount(ConversionQueries.PendingCount, dtStart2, dtEnd2, listCoordinatorIds, listProviderIds, listRefSourceIds, listRefDetailIds, listProceduresOfinterestIds, strRefDetailNames);

            // All 44 locals are packed into a single anonymous object and wrapped in a one-element
            // array, so ToDataTable receives exactly one record. The property names given here are
            // the names the scorecard values carry.
            return (new[] { new {result_1a = result_1a, 
                result_2a = result_2a, result_2b = result_2b, result_2c = result_2c, result_2d = result_2d, result_2e = result_2e, result_2f = result_2f, result_2g = result_2g, result_2h = result_2h, result_2i = result_2i, result_2j = result_2j, result_2k = result_2k, result_2l = result_2l, result_2m = result_2m,
                result_3a = result_3a, result_3b = result_3b, result_3c = result_3c,
                result_4a = result_4a, result_4b = result_4b, result_4c = result_4c, result_4d = result_4d, result_4e = result_4e,
                result_1b = result_1b,

                result_5a = result_5a, result_5b = result_5b, result_5c = result_5c, result_5d = result_5d, result_5e = result_5e, result_5f = result_5f, result_5g = result_5g, result_5h = result_5h, result_5i = result_5i, result_5j = result_5j, result_5k = result_5k, result_5l = result_5l, result_5m = result_5m,
                result_6a = result_6a, result_6b = result_6b, result_6c = result_6c,
                result_7a = result_7a, result_7b = result_7b, result_7c = result_7c, result_7d = result_7d, result_7e = result_7e,
            } }).ToDataTable();
        }

        /// <summary>
        /// Turns a conversion query template into its counting form. A query id with no case in the
        /// switch is returned with its placeholders untouched. nUserId is only passed through to
        /// getConversionQuery.
        /// </summary>
        private string getConversionQueryCount(ConversionQueries queryId, List<int> nCoordinatorIds, List<int> nProviderIds, List<int> nRefSourceIds, List<int> nRefDetailIds, List<int> nProceduresOfinterestIds, string RefDetailNames, int nUserId)
        {
            // The template still holds angle-bracket placeholders at this point. Everything below
            // is plain string substitution on it.
            string result = getConversionQuery(queryId, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds, nProceduresOfinterestIds, RefDetailNames, nUserId);

            // String.Replace swaps every occurrence of a placeholder and leaves the text unchanged
            // when it is absent. A case may therefore list a placeholder its template does not
            // use.
            switch (queryId)
            {
                // For leads, <COUNT> becomes COUNT(*) and the inner field list selects the plan
                // id. A template holding "SELECT <COUNT> FROM (SELECT <FIELDS> ...)" would read
                // "SELECT COUNT(*) FROM (SELECT PatientTreatmentPlanId ...)".
                case ConversionQueries.LeadCount:
                    result = result.Replace("<COUNT>", "COUNT(*)");
                    result = result.Replace("<FIELDS>", "PatientTreatmentPlanId");
                    result = result.Replace("<EXTENDEDFIELDS>", "PatientTreatmentPlans.PatientTreatmentPlanId");
                    break;
                // These six kinds have no <COUNT> replacement. COUNT(*) goes straight into
                // <FIELDS>, and the extended fields select the treatment plan id, so the rows
                // counted are treatment-plan rows.
                case ConversionQueries.ConsultCount:
                case ConversionQueries.SetsCount:
                case ConversionQueries.WinsCount:
                case ConversionQueries.LostsCount:
                case ConversionQueries.UpsidesCount:
                case ConversionQueries.DownsidesCount:
                    result = result.Replace("<FIELDS>", "COUNT(*)");
                    result = result.Replace("<EXTENDEDFIELDS>", "PatientTreatmentPlans.PatientTreatmentPlanId");
                    break;

                // The consult win/loss count carries two extra levels of naming. <COUNTFIELDS>
                // selects the appointment id, and the inner field is aliased as ConApptId so that
                // <FIELDS> can refer to it by that name. The alias in the <EXTENDEDFIELDS> text
                // and the <FIELDS> text must stay in step.
                case ConversionQueries.WinLostsCountConsult:
                    result = result.Replace("<COUNT>", "COUNT(*)");
                    result = result.Replace("<COUNTFIELDS>", "PatientAppointments.ApptId");
                    result = result.Replace("<FIELDS>", "ConApptId");
                    result = result.Replace("<EXTENDEDFIELDS>", "Consults.ApptId AS ConApptId");
                    break;

                // These outcome and pending counts count appointment rows, because the extended
                // fields use PatientAppointments.ApptId instead of a plan id.
                case ConversionQueries.OverallUpsidesCount:
                case ConversionQueries.LostsBadTargetYytCount:
                case ConversionQueries.LostsBadTargetNytCount:
                case ConversionQueries.LostsShortSellCount:
                case ConversionQueries.PendingCount:
                    result = result.Replace("<FIELDS>", "COUNT(*)");
                    result = result.Replace("<EXTENDEDFIELDS>", "PatientAppointments.ApptId");
                    break;
                // The three surgery-window counts take the appointment id from the Consults
                // source. Their templates therefore need a source with that name in scope.
                case ConversionQueries.Surgeries1yCount:
                case ConversionQueries.Surgeries30dCount:
                case ConversionQueries.Surgeries10To1yCount:
                    result = result.Replace("<FIELDS>", "COUNT(*)");
                    result = result.Replace("<EXTENDEDFIELDS>", "Consults.ApptId");
                    break;
            }

            // The returned string is the fully substituted SQL text. Any placeholder the case
            // above did not cover is left in it as is.
            return result;
        }
    }
}
