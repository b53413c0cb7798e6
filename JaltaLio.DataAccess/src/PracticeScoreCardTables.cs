/*
 * Builds the empty practice scorecard as a DataSet of four DataTables: schedule, marketing,
 * insurance and cosmetic. Each table method writes its rows as an array of named tuples and
 * projects them into anonymous objects whose member names become the columns. It then turns that
 * projection into a DataTable with ToDataTable. A matching private helper per table returns the
 * tooltip strings for one row, and that array is stored in the row's ToolTip column. Nothing is
 * kept between calls, so each call yields new tables whose query columns start empty and whose
 * figures start as "-".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Holds no fields; every member is static and builds its result from literals, so repeated
    /// calls share nothing and each caller gets its own tables.
    /// </summary>
    public static class PracticeScoreCardTables
    {
        /// <summary>
        /// Builds the four empty scorecard tables in a fixed order: schedule, marketing, insurance,
        /// cosmetic. Callers that pick tables by index depend on that order.
        /// </summary>
        public static DataSet GetPracticeScoreCards()
        {
            // A new DataSet on each call; the four tables are created here and added to it, none
            // of them reused from an earlier call.
            DataSet ds = new DataSet();

            // Index 0, schedule; a caller reading ds.Tables[0] gets the appointment rows.
            ds.Tables.Add(GetScheduleTable());
            // Index 1, marketing, three rows: New, Active and Total.
            ds.Tables.Add(GetMarketingTable());
            // Index 2, insurance; unlike the other three tables it has no query columns.
            ds.Tables.Add(GetInsuranceTable());
            // Index 3, cosmetic, holding a single Total row.
            ds.Tables.Add(GetCosmeticTable());

            return ds;
        }

        #region Schedule

        /// <summary>
        /// Builds the schedule scorecard with one row per appointment category and every figure
        /// unset. Query columns start empty and display columns start as "-".
        /// </summary>
        public static DataTable GetScheduleTable()
        {
            // A tuple's element names are not kept at run time, so each table is built from the
            // anonymous rows projected at its end: their members name the columns (the figures
            // under the names that the fill methods write) and set the column order, which the
            // tooltip arrays below follow.
            return (new (int Ordinal, string Concept,
                string[] ToolTip,
                string ScheduledAnyDateQuery, string ScheduledAnyDate,
                string ScheduledQuery, string Scheduled,
                string CompletedQuery, string Completed, string CompletedPercent,
                string CancelledQuery, string Cancelled, string CancelledPercent,
                string NoShowQuery, string NoShow, string NoShowPercent)[]
                {
                            (1, "Consults", getScheduleItem(Schedule_Items.Consults), String.Empty, "-",
                                                                                      String.Empty, "-",
                                                                                      String.Empty, "-",
                                                                                      "-", String.Empty, "-",
                                                                                      "-", String.Empty, "-",
                                                                                      "-"),
                            (2, "Procedures", getScheduleItem(Schedule_Items.Procedures), String.Empty, "-",
                                                                                          String.Empty, "-",
                                                                                          String.Empty, "-",
                                                                                          "-", String.Empty, "-",
                                                                                          "-", String.Empty, "-",
                                                                                          "-"),
                            (3, "Surgeries", getScheduleItem(Schedule_Items.Surgeries), String.Empty, "-",
                                                                                        String.Empty, "-",
                                                                                        String.Empty, "-",
                                                                                        "-", String.Empty, "-",
                                                                                        "-", String.Empty, "-",
                                                                                        "-"),
                            (4, "All Other Appointments", getScheduleItem(Schedule_Items.All_Other_Appointments), String.Empty, "-",
                                                                                                                  String.Empty, "-",
                                                                                                                  String.Empty, "-",
                                                                                                                  "-", String.Empty, "-",
                                                                                                                  "-", String.Empty, "-",
                                                                                                                  "-"),
                            (5, "Total Appointments", getScheduleItem(Schedule_Items.Total_Appointments), String.Empty, "-",
                                                                                                          String.Empty, "-",
                                                                                                          String.Empty, "-",
                                                                                                          "-", String.Empty, "-",
                                                                                                          "-", String.Empty, "-",
                                                                                                          "-"),
                }.Select(r => new { r.Ordinal, r.Concept, r.ToolTip, r.ScheduledAnyDateQuery, strScheduledAnyDate = r.ScheduledAnyDate, r.ScheduledQuery, strScheduledDateRange = r.Scheduled,
                    r.CompletedQuery, strCompletedNum = r.Completed, strCompletedPerc = r.CompletedPercent, r.CancelledQuery, strCancelledNum = r.Cancelled, strCancelledPerc = r.CancelledPercent,
                    r.NoShowQuery, strNoShowNum = r.NoShow, strNoShowPerc = r.NoShowPercent }).ToDataTable());
        }

        /// <summary>
        /// Returns the tooltips for one schedule row, one per visible column. Any category with no
        /// branch here gets an empty array.
        /// </summary>
        private static string[] getScheduleItem(Schedule_Items eItem)
        {
            // A fresh list per call, so each row gets its own array; the result is never null,
            // even when no branch matches.
            List<string> lstToolTips = new List<string>();

            // The first entry is empty because the concept column has no tooltip; the remaining
            // eight follow the column order of the schedule table.
            if (eItem == Schedule_Items.Consults)
            {
                // Index 0 pairs with Concept; Ordinal and ToolTip take no entry.
                lstToolTips.Add("");
                // Index 1, for strScheduledAnyDate; the Query column beside each figure takes no
                // entry, which is why nine entries cover Concept plus thirteen figure and query
                // columns.
                lstToolTips.Add("Count of consult appointments scheduled for any date");
                // Index 2, strScheduledDateRange; unlike index 1 this count is bounded by
                // appointment date within the range.
                lstToolTips.Add("Count of consult appointments with appointment date in date range");
                // Index 3, strCompletedNum; completion is described here as a checked-in status
                // rather than a separate finished state.
                lstToolTips.Add("Count of consult and checked in appointments with appointment date in date range");
                // Each percent tooltip describes a count divided by the scheduled count, e.g. 8
                // completed of 10 scheduled gives 80%.
                lstToolTips.Add("Consults completed # divided by consults schedule dduring date range");
                // Index 5, strCancelledNum; for example, 2 cancelled of 10 scheduled puts 20% in
                // strCancelledPerc at index 6.
                lstToolTips.Add("Count of consult and cancelled appointments with appointment date in date range");
                lstToolTips.Add("Consults cancelled # divided by consults scheduled during date range");
                // Index 7, strNoShowNum; index 8, added next, pairs with strNoShowPerc, the last
                // column of the table.
                lstToolTips.Add("Count of consult and no show appointments with appointment date in date range");
                lstToolTips.Add("Consults no show # divided by consults scheduled during date range");
            }
            else if (eItem == Schedule_Items.Procedures)
            {
                // Same nine-slot layout as Consults, counting procedure appointments; the slot
                // order must stay the same in every branch so one column index reads the matching
                // text on every row.
                lstToolTips.Add("");
                lstToolTips.Add("Count of procedure appointments scheduled for any date");
                lstToolTips.Add("Count of procedure appointments with appointment date in date range");
                lstToolTips.Add("Count of procedure and checked in appointments with appointment date in date range");
                lstToolTips.Add("Procedures completed # divided by procedures scheduled during date range");
                lstToolTips.Add("Count of procedure and cancelled appointments with appointment date in date range");
                lstToolTips.Add("Procedures cancelled # divided by procedures scheduled during date range");
                lstToolTips.Add("Count of procedure and no show appointments with appointment date in date range");
                lstToolTips.Add("Procedures no show # divided by procedures scheduled during date range");
            }
            else if (eItem == Schedule_Items.Surgeries)
            {
                // Surgeries follow the same layout; only the appointment kind in each text
                // changes.
                lstToolTips.Add("");
                lstToolTips.Add("Count of surgery appointments scheduled for any date");
                lstToolTips.Add("Count of surgery appointments with appointment date in date range");
                lstToolTips.Add("Count of surgery and checked in appointments with appointment date in date range");
                lstToolTips.Add("Surgeries completed # divided by surgeries scheduled during date range");
                lstToolTips.Add("Count of surgery and cancelled appointments with appointment date in date range");
                lstToolTips.Add("Surgeries cancelled # divided by surgeries scheduled during date range");
                lstToolTips.Add("Count of surgery and no show appointments with appointment date in date range");
                lstToolTips.Add("Surgeries no show # divided by surgeries scheduled during date range");
            }
            else if (eItem == Schedule_Items.All_Other_Appointments)
            {
                // Per the texts, this row counts appointments that are not consults, procedures or
                // surgeries, so it leaves out exactly the kinds the first three rows count.
                lstToolTips.Add("");
                lstToolTips.Add("Count of no consult and no procedure/surgery appointments scheduled for any date");
                lstToolTips.Add("Count of no consult and no procedure/surgery appointments with appointment date in date range");
                lstToolTips.Add("Count of no consult and no procedure/surgery and checked in appointments with appointment date in date range");
                lstToolTips.Add("All Other Appointments completed # divided by no consult and no procedures/surgeries scheduled during date range");
                lstToolTips.Add("Count of no consult and no procedure/surgery and cancelled appointments with appointment date in date range");
                lstToolTips.Add("All Other Appointments cancelled # divided by no consult and no procedures/surgeries scheduled during date range");
                lstToolTips.Add("Count of no consult and no procedure/surgery and no show appointments with appointment date in date range");
                lstToolTips.Add("All Other Appointments no show # divided by no consult and no procedures/surgeries scheduled during date range");
            }
            else if (eItem == Schedule_Items.Total_Appointments)
            {
                // Total Appointments applies no type filter; for example, 12 no-shows of 240
                // scheduled in range gives 5% at index 8.
                lstToolTips.Add("");
                lstToolTips.Add("Count of appointments scheduled for any date");
                lstToolTips.Add("Count of appointments with appointment date in date range");
                lstToolTips.Add("Count of checked in appointments with appointment date in date range");
                lstToolTips.Add("Total appointments completed # divided by total appointments scheduled during date range");
                // Index 5 counts cancellations of every appointment kind, with no consult or
                // procedure test.
                lstToolTips.Add("Count of cancelled appointments with appointment date in date range");
                lstToolTips.Add("Total appointments cancelled # divided by total appointments scheduled during date range");
                lstToolTips.Add("Count of no show appointments with appointment date in date range");
                lstToolTips.Add("Total appointments no show # divided by total appointments scheduled during date range");
            }

            // ToArray copies the list into a new array, and the row stores that array in its
            // ToolTip column.
            return (lstToolTips.ToArray());
        }

        #endregion

        #region Marketing

        /// <summary>
        /// Builds the marketing scorecard with New, Active and Total rows and every figure unset.
        /// </summary>
        public static DataTable GetMarketingTable()
        {
            // Twenty-one tuple elements: Ordinal, Concept and ToolTip, then eight Query/value
            // pairs, plus QuotesMoneyDivNum and QuoteConversionsMoneyDivNum, which have no Query
            // partner. Each literal row must list its values in this same order, because tuple
            // elements are matched by position. The projection renames each value with a str
            // prefix (Patients becomes strPatients) and keeps the Query names, which gives ten str
            // figure columns.
            return (new (int Ordinal, string Concept,
                string[] ToolTip,
                string PatientsQuery, string Patients,
                string TreatmentPathwaysQuery, string TreatmentPathways,
                string AverageAgeQuery, string AverageAge,
                string InquiriesQuery, string Inquiries,
                string QuotesNumQuery, string QuotesNum,
                string QuotesMoneyQuery, string QuotesMoney,
                string QuotesMoneyDivNum,
                string QuoteConversionsNumQuery, string QuoteConversionsNum,
                string QuoteConversionsMoneyQuery, string QuoteConversionsMoney,
                string QuoteConversionsMoneyDivNum)[]
            {
                            (1, "New", getMarketingItem(Marketing_Items.New), String.Empty, "-",
                                                                              String.Empty, "-",
                                                                              String.Empty, "-",
                                                                              String.Empty, "-",
                                                                              String.Empty, "-",
                                                                              String.Empty, "-", "-",
                                                                              String.Empty, "-",
                                                                              String.Empty, "-",
                                                                              "-"),
                            (2, "Active", getMarketingItem(Marketing_Items.Active), String.Empty, "-",
                                                                                    String.Empty, "-",
                                                                                    String.Empty, "-",
                                                                                    String.Empty, "-",
                                                                                    String.Empty, "-",
                                                                                    String.Empty, "-", "-",
                                                                                    String.Empty, "-",
                                                                                    String.Empty, "-",
                                                                                    "-"),
                            (3, "Total", getMarketingItem(Marketing_Items.Total), String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-", "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  "-"),
            }.Select(r => new { r.Ordinal, r.Concept, r.ToolTip, r.PatientsQuery, strPatients = r.Patients, r.TreatmentPathwaysQuery, strTreatmentPathways = r.TreatmentPathways,
                r.AverageAgeQuery, strAverageAge = r.AverageAge, r.InquiriesQuery, strInquiries = r.Inquiries, r.QuotesNumQuery, strQuotesNum = r.QuotesNum, r.QuotesMoneyQuery, strQuotesMoney = r.QuotesMoney,
                strQuotesMoneyDivNum = r.QuotesMoneyDivNum, r.QuoteConversionsNumQuery, strQuoteConversionsNum = r.QuoteConversionsNum, r.QuoteConversionsMoneyQuery, strQuoteConversionsMoney = r.QuoteConversionsMoney,
                strQuoteConversionsMoneyDivNum = r.QuoteConversionsMoneyDivNum }).ToDataTable());
        }

        /// <summary>
        /// Returns the tooltips for one marketing row: an empty entry for the concept column, then
        /// ten entries in column order.
        /// </summary>
        private static string[] getMarketingItem(Marketing_Items eItem)
        {
            // Builds eleven entries for a known row; any other Marketing_Items value falls through
            // and the row's ToolTip is an empty array.
            List<string> lstToolTips = new List<string>();

            if (eItem == Marketing_Items.New)
            {
                // Index 0 pairs with Concept; indexes 1 to 10 follow strPatients through
                // strQuoteConversionsMoneyDivNum in that order.
                lstToolTips.Add("");
                // The New row selects each figure by a creation or event date inside the range.
                lstToolTips.Add("Count of patients with create date in date range");
                lstToolTips.Add("Count of treatment pathways with treatment pathway date in date range");
                // Index 3 averages the ages of the same patients that index 1 counts.
                lstToolTips.Add("Average age of patients with create date in date range");
                lstToolTips.Add("Count of inquiry treatment stages with treatment date in date range");
                // Index 5, strQuotesNum, dated by quote date.
                lstToolTips.Add("Count of quotes with quote date in date range");
                // Index 6, strQuotesMoney, the total quoted for the quotes counted at index 5.
                lstToolTips.Add("Sum of total quoted amount with quote date in date range");
                // Index 7, strQuotesMoneyDivNum, the average quote: $50,000 over 20 quotes gives
                // 2,500. It has no Query column because it comes from the two figures before it.
                lstToolTips.Add("Quotes $ divided by quotes #");
                // Index 8, strQuoteConversionsNum; a conversion is dated by invoice date, so a
                // quote made before the range and invoiced inside it counts here.
                lstToolTips.Add("Count of invoices created from a quote with invoice date in date range");
                lstToolTips.Add("Sum of invoice total for invoices created from a quote with invoice date in date range");
                // Index 10 applies the same division to conversions: 4 invoices totalling $12,000
                // gives 3,000.
                lstToolTips.Add("Quote conversions $ divided by quote conversions #");
            }
            else if (eItem == Marketing_Items.Active)
            {
                // The Active texts leave out what the New row counts, through a create date
                // outside the range or a "not new" test, so the two rows describe separate sets.
                lstToolTips.Add("");
                // A patient created before the range but seen during it lands here; one created
                // inside the range counts under New instead.
                lstToolTips.Add("Count of patients with create date not in date range and with an appointment in the date range");
                // Unlike the New row, this figure is not bounded by the range; it is a status test
                // on each pathway.
                lstToolTips.Add("Count of treatment pathways that are not closed, not cancelled and not new");
                // The age is averaged over the same patients that index 1 counts on this row.
                lstToolTips.Add("Average age of patients with create date not in date range and with an appointment in the date range");
                lstToolTips.Add("Count of inquiry treatment stages that are not new");
                lstToolTips.Add("Count of all active quotes that are not new");
                lstToolTips.Add("Sum of total quoted amount for all active quotes that are not new");
                lstToolTips.Add("Quotes $ divided by quotes #");
                // Index 8 takes every quote-made invoice that is not new, not only those dated in
                // the range.
                lstToolTips.Add("Count of all invoices created from a quote that are not new");
                lstToolTips.Add("Sum of invoice total for invoices created from a quote that are not new");
                lstToolTips.Add("Quote conversions $ divided by quote conversions #");
            }
            else if (eItem == Marketing_Items.Total)
            {
                // The Total row adds New and Active together, except age, which is averaged, and
                // the two per-item values, which are recomputed from the totals rather than
                // summed.
                lstToolTips.Add("");
                // Index 1, strPatients: New patients plus Active patients, so 15 and 40 give 55.
                lstToolTips.Add("Sum of new and active");
                lstToolTips.Add("Sum of new and active");
                // Index 3 is the only averaged figure on this row; every other figure is a sum or
                // a quotient.
                lstToolTips.Add("Average of new and active");
                lstToolTips.Add("Sum of new and active");
                lstToolTips.Add("Sum of new and active");
                lstToolTips.Add("Sum of new and active");
                // Index 7 is recomputed from the totals: New with 10 quotes for $20,000 and Active
                // with 30 quotes for $40,000 give 40 quotes for $60,000, so 1,500, not 2,000 plus
                // 1,333.
                lstToolTips.Add("Quotes $ divided by quotes #");
                lstToolTips.Add("Sum of new and active");
                lstToolTips.Add("Sum of new and active");
                // Index 10 likewise divides the summed conversion money by the summed conversion
                // count.
                lstToolTips.Add("Quote conversions $ divided by quote conversions #");
            }

            return (lstToolTips.ToArray());
        }

        #endregion

        #region Insurance

        /// <summary>
        /// Builds the insurance scorecard. This table has no query columns, only display values
        /// that start as "-".
        /// </summary>
        public static DataTable GetInsuranceTable()
        {
            // Fourteen tuple elements with no Query columns. Every figure starts as "-", and the
            // projection only adds the str prefix (BeginningAR becomes strBeginningAR). Each
            // literal row must list eleven "-" values after its tooltip array; a row with one too
            // many or too few would not compile against this tuple type.
            return (new (int Ordinal, string Concept,
                string[] ToolTip,
                string BeginningAR,
                string Charges,
                string Payments,
                string Adjusments,
                string Refunds,
                string EndAR,
                string EndAR_Current,
                string EndAR_31_to_60,
                string EndAR_61_to_90,
                string EndAR_91_to_120,
                string EndAR_More_120)[]
            {
                            (1, "Patient", getInsuranceItem(Insurance_Items.Patient),"-",
                                                                                     "-",
                                                                                     "-",
                                                                                     "-",
                                                                                     "-",
                                                                                     "-",
                                                                                     "-",
                                                                                     "-",
                                                                                     "-",
                                                                                     "-",
                                                                                     "-"),
                            (2, "Insurance", getInsuranceItem(Insurance_Items.Insurance), "-",
                                                                                          "-",
                                                                                          "-",
                                                                                          "-",
                                                                                          "-",
                                                                                          "-",
                                                                                          "-",
                                                                                          "-",
                                                                                          "-",
                                                                                          "-",
                                                                                          "-"),
                            (3, "Total", getInsuranceItem(Insurance_Items.Total), "-",
                                                                                  "-",
                                                                                  "-",
                                                                                  "-",
                                                                                  "-",
                                                                                  "-",
                                                                                  "-",
                                                                                  "-",
                                                                                  "-",
                                                                                  "-",
                                                                                  "-"),
            }.Select(r => new { r.Ordinal, r.Concept, r.ToolTip, strBeginningAR = r.BeginningAR, strCharges = r.Charges, strPayments = r.Payments, strAdjusments = r.Adjusments, strRefunds = r.Refunds,
                strEndAR = r.EndAR, strEndAR_Current = r.EndAR_Current, strEndAR_31_to_60 = r.EndAR_31_to_60, strEndAR_61_to_90 = r.EndAR_61_to_90, strEndAR_91_to_120 = r.EndAR_91_to_120,
                strEndAR_More_120 = r.EndAR_More_120 }).ToDataTable());
        }

        /// <summary>
        /// Returns the tooltips for one insurance row: an empty first entry, then eleven entries in
        /// column order.
        /// </summary>
        private static string[] getInsuranceItem(Insurance_Items eItem)
        {
            // Each known row yields twelve entries, one for Concept and one for each figure
            // column; an unmatched value yields an empty array.
            List<string> lstToolTips = new List<string>();

            if (eItem == Insurance_Items.Patient)
            {
                // The Patient row reports amounts the patient owes on insurance invoices; the next
                // branch reports what the insurer owes.
                lstToolTips.Add("");
                lstToolTips.Add("Patient balance due sum of all insurance invoices with a balance due at the beginning of the date range");
                // Index 2, strCharges, covers invoices with no insurance attached; the Insurance
                // row takes those with insurance attached, so each charge falls in exactly one
                // row.
                lstToolTips.Add("Charge amount sum of all insurance invoices with no insurance attached with a date in the date range");
                lstToolTips.Add("Payments sum of all patient payments on insurance invoices with a payment date in the date range");
                // Index 4, strAdjusments, uses the column name as the projection spells it, and
                // any code writing this cell must use that exact name.
                lstToolTips.Add("All discounts/write-offs amount on insurance invoices with no insurance attached and with discount/write-off date in the date range");
                lstToolTips.Add("All patient refunds amount on insurance invoices with a refund date in the date range");
                // Index 6, strEndAR, is the whole end balance; the five aging entries that follow
                // split this same balance.
                lstToolTips.Add("Patient balance due sum of all insurance invoices with a balance due at the end of the date range");
                // The aging columns split the end balance by invoice age counted back from the end
                // date: 0 to 30, 31 to 60, 61 to 90, 91 to 120, and over 120 days.
                lstToolTips.Add("Patient balance due sum of all insurance invoices with invoice date in 30 days prior to end date in the date range");
                // Index 8, strEndAR_31_to_60: an invoice dated 45 days before the end date falls
                // here, while one dated 30 days before falls in the current bucket.
                lstToolTips.Add("Patient balance due sum of all insurance invoices with invoice date from 31 - 60 days prior to end date in the date range");
                lstToolTips.Add("Patient balance due sum of all insurance invoices with invoice date from 61 - 90 days prior to end date in the date range");
                lstToolTips.Add("Patient balance due sum of all insurance invoices with invoice date from 91 - 120 days prior to end date in the date range");
                // Index 11, the last column, takes anything dated 121 or more days back, so the
                // five buckets leave no age uncovered.
                lstToolTips.Add("Patient balance due sum of all insurance invoices with invoice date from more than 120 days prior to end date in the date range");
            }
            else if (eItem == Insurance_Items.Insurance)
            {
                // The Insurance row has the same eleven columns but measures the balance the
                // insurer owes rather than the patient.
                lstToolTips.Add("");
                // Index 1 is the insurer's share of the opening balance on the same insurance
                // invoices the Patient row reads.
                lstToolTips.Add("Insurance balance due sum of all insurance invoices with a balance due at the beginning of the date range");
                lstToolTips.Add("Charge amount sum of all insurance invoices with insurance attached with a date in the date range");
                lstToolTips.Add("Payments sum of all insurance payments on insurance invoices with a payment date in the date range");
                // Unlike the Patient text, this one counts adjustments along with discounts and
                // write-offs.
                lstToolTips.Add("All adjusments/discounts/write-offs amount on insurance invoices with insurance attached and with adjusments/discount/write-off date in the date range");
                lstToolTips.Add("All insurance refunds amount on insurance invoices with a refund date in the date range");
                // Index 6 is the insurer's end balance, which the five aging entries after it
                // split by invoice age.
                lstToolTips.Add("Insurance balance due sum of all insurance invoices with a balance due at the end of the date range");
                lstToolTips.Add("Insurance balance due sum of all insurance invoices with invoice date in 30 days prior to end date in the date range");
                lstToolTips.Add("Insurance balance due sum of all insurance invoices with invoice date from 31 - 60 days prior to end date in the date range");
                lstToolTips.Add("Insurance balance due sum of all insurance invoices with invoice date from 61 - 90 days prior to end date in the date range");
                lstToolTips.Add("Insurance balance due sum of all insurance invoices with invoice date from 91 - 120 days prior to end date in the date range");
                lstToolTips.Add("Insurance balance due sum of all insurance invoices with invoice date from more than 120 days prior to end date in the date range");
            }
            else if (eItem == Insurance_Items.Total)
            {
                // Every Total figure is the Patient value plus the Insurance value.
                lstToolTips.Add("");
                // Index 1, strBeginningAR: patient 1,200 plus insurance 3,800 gives 5,000, and the
                // same addition holds for every column through index 11.
                lstToolTips.Add("Sum of patient and insurance");
                lstToolTips.Add("Sum of patient and insurance");
                lstToolTips.Add("Sum of patient and insurance");
                lstToolTips.Add("Sum of patient and insurance");
                lstToolTips.Add("Sum of patient and insurance");
                lstToolTips.Add("Sum of patient and insurance");
                lstToolTips.Add("Sum of patient and insurance");
                lstToolTips.Add("Sum of patient and insurance");
                lstToolTips.Add("Sum of patient and insurance");
                lstToolTips.Add("Sum of patient and insurance");
                lstToolTips.Add("Sum of patient and insurance");
            }

            return (lstToolTips.ToArray());
        }

        #endregion

        #region Cosmetic

        /// <summary>
        /// Builds the cosmetic scorecard, a single Total row covering non-insurance invoices.
        /// </summary>
        public static DataTable GetCosmeticTable()
        {
            // Twenty-five tuple elements: Ordinal, Concept and ToolTip, then eleven Query/value
            // pairs in the same money and aging order as the insurance table. The aging Query
            // elements put an underscore before Query (EndAR_31_to_60_Query) while the others do
            // not. The projection keeps those names, so lookups by column name must match each
            // spelling.
            return (new (int Ordinal, string Concept,
                string[] ToolTip,
                string BeginningARQuery, string BeginningAR,
                string ChargesQuery, string Charges,
                string PaymentsQuery, string Payments,
                string AdjusmentsQuery, string Adjusments,
                string RefundsQuery, string Refunds,
                string EndARQuery, string EndAR,
                string EndAR_CurrentQuery, string EndAR_Current,
                string EndAR_31_to_60_Query, string EndAR_31_to_60,
                string EndAR_61_to_90_Query, string EndAR_61_to_90,
                string EndAR_91_to_120_Query, string EndAR_91_to_120,
                string EndAR_More_120_Query, string EndAR_More_120)[]
                {
                            (1, "Total", getCosmeticItem(Cosmetic_Items.Total),   String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-",
                                                                                  String.Empty, "-"),
                }.Select(r => new { r.Ordinal, r.Concept, r.ToolTip, r.BeginningARQuery, strBeginningAR = r.BeginningAR, r.ChargesQuery, strCharges = r.Charges, r.PaymentsQuery, strPayments = r.Payments,
                    r.AdjusmentsQuery, strAdjusments = r.Adjusments, r.RefundsQuery, strRefunds = r.Refunds, r.EndARQuery, strEndAR = r.EndAR, r.EndAR_CurrentQuery, strEndAR_Current = r.EndAR_Current,
                    r.EndAR_31_to_60_Query, strEndAR_31_to_60 = r.EndAR_31_to_60, r.EndAR_61_to_90_Query, strEndAR_61_to_90 = r.EndAR_61_to_90, r.EndAR_91_to_120_Query, strEndAR_91_to_120 = r.EndAR_91_to_120,
                    r.EndAR_More_120_Query, strEndAR_More_120 = r.EndAR_More_120 }).ToDataTable());
        }

        /// <summary>
        /// Returns the tooltips for the cosmetic row: an empty first entry, then eleven in column
        /// order. Any item other than Total gets an empty array.
        /// </summary>
        private static string[] getCosmeticItem(Cosmetic_Items eItem)
        {
            // Only Total yields entries; a second cosmetic row would need its own branch here or
            // it would get an empty tooltip array.
            List<string> lstToolTips = new List<string>();

            if (eItem == Cosmetic_Items.Total)
            {
                // Index 0 pairs with Concept; indexes 1 to 11 line up with strBeginningAR through
                // strEndAR_More_120, and the Query columns take no entry.
                lstToolTips.Add("");
                // Per these texts, this table covers non-insurance invoices, the ones the
                // insurance table leaves out.
                lstToolTips.Add("Balance due sum of all non-insurance invoices with a balance due at the beginning of the date range");
                // Index 2 has no attached-insurance split, because no insurer share exists on
                // these invoices.
                lstToolTips.Add("Charge amount sum of all non-insurance invoices with a date in the date range");
                // Index 3 counts every payment, with no patient or insurer split.
                lstToolTips.Add("Payments sum of all payments on non-insurance invoices with a payment date in the date range");
                lstToolTips.Add("All discounts/write-offs amount on non- insurance invoices with discount/write-off date in the date range");
                lstToolTips.Add("All refunds amount on non- insurance invoices with a refund date in the date range");
                // Index 6 is the end balance that the five aging entries after it divide by
                // invoice age.
                lstToolTips.Add("Balance due sum of all non-insurance invoices with a balance due at the end of the date range");
                // The current bucket covers 0 to 30 days before the end date, so an invoice dated
                // 10 days before the end date counts here.
                lstToolTips.Add("Balance due sum of all non-insurance invoices with invoice date in 30 days prior to end date in the date range");
                lstToolTips.Add("Balance due sum of all non-insurance invoices with invoice date from 31 - 60 days prior to end date in the date range");
                lstToolTips.Add("Balance due sum of all non-insurance invoices with invoice date from 61 - 90 days prior to end date in the date range");
                lstToolTips.Add("Balance due sum of all non-insurance invoices with invoice date from 91 - 120 days prior to end date in the date range");
                // Over 120 days, the final bucket and the last column of the table.
                lstToolTips.Add("Balance due sum of all non-insurance invoices with invoice date from more than 120 days prior to end date in the date range");
            }

            // With no match the list stays empty and a zero-length array is returned.
            return (lstToolTips.ToArray());
        }
        #endregion
    }
}
