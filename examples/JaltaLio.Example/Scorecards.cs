using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>The conversion scorecard's counts that getConversionQuery has SQL for, with their days to convert where it has that too.</summary>
        static readonly (ConversionQueries Item, Boolean DaysToConvert)[] conversionItemsWithSql =
        {
            (ConversionQueries.LeadCount, false), (ConversionQueries.ConsultCount, false), (ConversionQueries.WinLostsCountConsult, false),
            (ConversionQueries.Surgeries1yCount, false), (ConversionQueries.Surgeries30dCount, true),
        };

        // JaltaLio.DataAccess.Database: the practice scorecards (schedule, marketing, receivables of insurance invoices,
        // receivables of the other invoices) and the conversion scorecard of leads to consults and surgeries, over the
        // practice's data.
        static void RegisterScorecards()
        {
            Job("db-scorecards", "YYYY-MM-DD YYYY-MM-DD [YYYY-MM-DD YYYY-MM-DD]   (the practice scorecards over the period; the conversion scorecard over it and the second period, by default the same)", args =>
            {
                if (args.Length < 2) return 1;
                DateTime start = ParseDate(args[0]), end = ParseDate(args[1]);
                DateTime start2 = args.Length >= 4 ? ParseDate(args[2]) : start, end2 = args.Length >= 4 ? ParseDate(args[3]) : end;
                var all = new List<int>();   // no coordinator, provider, referral or procedure filter
                using (var client = OpenDatabase())
                {
                    foreach (DataTable table in client.Reports.GetPracticeScoreCards(start, end, false, "", "", 0).Tables)
                    {
                        var figures = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => c.StartsWith("str")).ToArray();
                        Console.WriteLine(String.Join(" | ", new[] { "Concept" }.Concat(figures.Select(c => c.Substring(3)))));
                        Print(table, new[] { "Concept" }.Concat(figures).ToArray());
                    }

                    Console.WriteLine("conversion scorecard, " + args[0] + " to " + args[1] + " and " + start2.ToString("yyyy-MM-dd") + " to " + end2.ToString("yyyy-MM-dd") + ":");
                    try
                    {
                        var card = client.Reports.GetConversionScoreCard(start, end, start2, end2, all, all, all, all, all, "");
                        Print(card, card.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
                    }
                    catch (InvalidOperationException error)
                    {
                        // The scorecard stops at its first count without SQL (a command without text); the counts that
                        // have SQL, as it runs them.
                        Console.WriteLine("  not built: " + error.Message);
                        foreach (var period in new[] { (start, end), (start2, end2) })
                        {
                            client.Reports.RefreshResourceDataCache();
                            client.Reports.RefreshConversionTemporaryTableConsults(true, period.Item1, period.Item2);
                            client.Reports.RefreshConversionTemporaryTableSurgeries(true, period.Item1, period.Item2);
                            Console.WriteLine("  " + period.Item1.ToString("yyyy-MM-dd") + " to " + period.Item2.ToString("yyyy-MM-dd") + ": " + String.Join(", ", conversionItemsWithSql.Select(item =>
                                item.Item + " " + client.Reports.GetConversionQueryCount(item.Item, period.Item1, period.Item2, all, all, all, all, all, "").ToString(CultureInfo.InvariantCulture)
                                + (item.DaysToConvert ? " (days to convert " + client.Reports.GetConversionQueryDaysToConvert(item.Item, period.Item1, period.Item2, all, all, all, all, all, "").ToString(CultureInfo.InvariantCulture) + ")" : ""))));
                        }
                    }
                }
                return 0;
            });
        }
    }
}
