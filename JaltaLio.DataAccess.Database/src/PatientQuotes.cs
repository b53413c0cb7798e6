/*
 * Stores and maintains patient quotes in a MySQL-style database through parameterised SQL, and
 * keeps each quote's header totals in step with its charge detail lines. Create paths (Insert,
 * InsertFromInvoice, CopyById, AddSalesPackage) write the PatientQuotes row and then rebuild
 * charges, taxes and totals through Calculate. Calculate always finishes by rolling line sums into
 * the quote row through UpdateTotalsById. Update compares incoming values with the row read before
 * the write and runs one Calculate pass per changed field. Expiry is enforced lazily: quotes are
 * marked inactive only when Update or the patient list view runs. Read methods return DataRows or
 * DataSets, and the per-coordinator, per-provider, per-facility and per-procedure methods sum
 * active quotes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Every member works through Client, which supplies the logged user, SQL execution (Execute,
    /// GetValue, GetDataRow, GetDataSet) and the sibling data-access objects; calls back into this
    /// class also go through Client.PatientQuotes.
    /// </summary>
    public class PatientQuotes : DataAccessObject, IPatientQuotes
    {
        #region IPatientQuotes Members

        /// <summary>
        /// Soft-deletes a quote by stamping DeletedUserId and DeletedDate instead of removing the
        /// row, then cancels any membership plans attached to it.
        /// </summary>
        public void Delete(int nPatientQuoteId)
        {
            // The list and report queries filter on DeletedUserId = 0, so writing the logged
            // user's id here is what hides the quote everywhere else.
            const string strSql = "UPDATE PatientQuotes SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE PatientQuoteId = ?patientquoteid;";
            var vParams = new Dictionary<string, object>
            {
                {"?userid", Client.LoggedUserId},
                {"?patientquoteid", nPatientQuoteId}
            };

            Client.Execute(strSql, vParams);
            // This runs after the soft delete, passing the quote flag so the membership plans are
            // matched by quote id and not by an invoice id.
            Client.PatientMembershipPlans.UpdateAsCancelledFromPatientBillQuote(BillQuoteFlags.Quote,
                    nPatientQuoteId);
        }

        public int GetQuoteTypeById(int nPatientQuoteId)
        {
            const string strSql = "SELECT QuoteType FROM PatientQuotes WHERE PatientQuoteId = ?PatientQuoteId;";
            var colParams = new Dictionary<string, object> { { "?PatientQuoteId", nPatientQuoteId } };

            // GetValue<int> converts the single QuoteType column of the matched row.
            return Client.GetValue<int>(strSql, colParams);
        }

        /// <summary>
        /// Duplicates a quote's header row under a new name, quote date and owning user, and
        /// returns what Client.Execute returns for the insert.
        /// </summary>
        public int CopyById(int nPatientQuoteId, string strQuoteName, DateTime dtQuote)
        {
            // NULL is written for patientquoteid so the database assigns a new key. Every other
            // column is copied from the source row as it stands, including deleteduserid,
            // deleteddate and all stored totals. No charge detail rows are copied by this
            // statement.
            const string strSql = @"
                    INSERT INTO PatientQuotes(
                        patientquoteid, patienttreatmentplanid, quotename, quoteactive, quotedate, quoteexpires, lastchanged,
                        userid, procfacilityid, recoveryfacilityid, recoveryfacilitynights, deleteduserid, deleteddate, procedurecost,
                        procdiscountschemeid, procdiscountpctid, orcost, ortax, ordiscountschemeid, ordiscountpctid, anesthesiacost,
                        anesthesiatax, anesthesiadiscountschemeid, anesthesiadiscountpctid, productcost, producttax, productdiscountschemeid,
                        productdiscountpctid, totaltax, totalcost, consultcredit, deposit, other, balancedue, discountreasonid,
                        discountnote, lastprinted, recoverycost, recoverytax, recoverydiscountschemeid, recoverydiscountpctid,
                        nurseid, insurance, assistantcost, assistanttax, assistantdiscountschemeid, assistantdiscountpctid, comments,
                        totalprocedurecost, totalproductcost, totalorcost, totalanesthesiacost, totalrecoverycost, totalassistantcost,
                        providerid, anesthesiologistid, TotalTax1, TotalTax2, productfacilityid, incomefacilityid, patientid, quotetype, SellerId 
                    )
                    SELECT
                        NULL, patienttreatmentplanid, ?quotename, quoteactive, ?quotedate, quoteexpires, lastchanged,
                        ?userid, procfacilityid, recoveryfacilityid, recoveryfacilitynights, deleteduserid, deleteddate, procedurecost,
                        procdiscountschemeid, procdiscountpctid, orcost, ortax, ordiscountschemeid, ordiscountpctid, anesthesiacost,
                        anesthesiatax, anesthesiadiscountschemeid, anesthesiadiscountpctid, productcost, producttax, productdiscountschemeid,
                        productdiscountpctid, totaltax, totalcost, consultcredit, deposit, other, balancedue, discountreasonid,
                        discountnote, lastprinted, recoverycost, recoverytax, recoverydiscountschemeid, recoverydiscountpctid,
                        nurseid, insurance, assistantcost, assistanttax, assistantdiscountschemeid, assistantdiscountpctid, comments,
                        totalprocedurecost, totalproductcost, totalorcost, totalanesthesiacost, totalrecoverycost, totalassistantcost,
                        providerid, anesthesiologistid, TotalTax1, TotalTax2, productfacilityid, incomefacilityid, patientid, quotetype, SellerId 
                    FROM PatientQuotes
                    WHERE patientquoteid = ?patientquoteid;";
            // Only the name, quote date and user come from the caller or session. If no row has
            // the given id, the SELECT yields nothing and no row is inserted.
            var vParams = new Dictionary<string, object>
            {
                {"?quotename", strQuoteName},
                {"?quotedate", dtQuote},
                {"?userid", Client.LoggedUserId},
                {"?patientquoteid", nPatientQuoteId}
            };

            return Client.Execute(strSql, vParams); // return last insert id
        }

        /// <summary>
        /// Marks the quote as locked and records who locked it and when, using the database clock
        /// through NOW().
        /// </summary>
        public void Lock(int nPatientQuoteId)
        {
            const string strSql = "UPDATE PatientQuotes SET Locked = ?locked, LockedUserId = ?lockeduserid, LockedDate = NOW() WHERE PatientQuoteId = ?patientquoteid;";
            var vParams = new Dictionary<string, object>
            {
                {"?locked", true},
                {"?lockeduserid", Client.LoggedUserId},
                {"?patientquoteid", nPatientQuoteId}
            };

            Client.Execute(strSql, vParams);
        }

        /// <summary>
        /// Clears the lock flag and owner. The lock date is reset to the fixed value 2000-01-01 and
        /// not to NOW().
        /// </summary>
        public void UnLock(int nPatientQuoteId)
        {
            const string strSql = "UPDATE PatientQuotes SET Locked = ?locked, LockedUserId = ?lockeduserid, LockedDate = ?lockeddate WHERE PatientQuoteId = ?patientquoteid;";
            var vParams = new Dictionary<string, object>
            {
                {"?locked", false},
                {"?lockeduserid", 0},
                {"?lockeddate", new DateTime(2000, 01, 01)},
                {"?patientquoteid", nPatientQuoteId}
            };

            Client.Execute(strSql, vParams);
        }

        /// <summary>
        /// Reports in a one-row result whether a quote is tied to promotional discounts. The caller
        /// can use it to decide on the bUpdatePromotionalDiscounts argument of Update.
        /// </summary>
        public DataRow GetMessagesBeforeUpdate(int nPatientQuoteId)
        {
            // Result becomes true if the patient already has a promotional discount on this quote,
            // or if at least one promotional discount is listed to apply. Otherwise it stays
            // false.
            var bWithPromotionalDiscounts = false;
            var bHasApliedDiscountInPatient = Client.PatientDiscounts.HasPromotionalDiscount(nPatientQuoteId, BillQuoteFlags.Quote);
            var table = Client.PromotionalDiscounts.GetQuoteInvoicePromotionalDiscountsToApply(
                BillQuoteFlags.Quote, nPatientQuoteId);

            if (bHasApliedDiscountInPatient || table.Rows.Count > 0)
            {
                bWithPromotionalDiscounts = true;
            }

            // The anonymous object is turned into a DataRow whose single column is named Result.
            return new { Result = bWithPromotionalDiscounts }.ToDataRow("Result");
        }

        /// <summary>
        /// Saves edited header fields of a quote and then recalculates only the charge groups those
        /// edits affect. It returns a one-row result whose Result column is true when the quote was
        /// found to be expired during this call.
        /// </summary>
        public DataRow Update(int nPatientQuoteId, int nTreatmentPlanId,
            string strQuoteName, DateTime dtQuoteExpires, DateTime dtLastChanged, int nProviderProcedureId,
            int nProductLocationId, int nORLocationId, int nAnesthesiologistId, int nRecoveryLocationId,
            int nRecoveryFacilityNights, double dConsultCredit, double dDeposit, double dOther,
            int nAssistantId, string strComments, int nIncomeFacilityId, int nSellerId, int nQuoteType,
            bool bUpdatePromotionalDiscounts, string strComputerName, string strComputerUserName)
        {
            // row holds the values from before the UPDATE below. Every change check further down
            // compares the new arguments against it, so it must be read first.
            var bQuoteExpired = false;

            //update quote inactive if expired today
            var row = Client.PatientQuotes.GetById(nPatientQuoteId);

            // The expiry check runs only for a quote that is still active. An already inactive
            // quote is never reactivated here, because the UPDATE statement does not touch
            // QuoteActive.
            if (row != null && Convert.ToBoolean(row["QuoteActive"]))
            {
                // A year of 1900 or earlier means no expiry is set. UpdateBySalesPackageId writes
                // 1900-01-01 for a package with no end date, and such a quote never expires here.
                if(dtQuoteExpires.Year > 1900)
                {
                    // Day-level comparison against the server clock: a quote expiring on day D is
                    // still active on D and becomes inactive from D+1. The test uses the incoming
                    // expiry date, not the stored one.
                    var dtServerDateTime = Client.JaltaLioClock.GetServerDateTime();            

                    if(dtServerDateTime.Date > dtQuoteExpires.Date)
                    {
                        Client.PatientQuotes.UpdateQuoteActiveById(nPatientQuoteId, false);
                        bQuoteExpired = true;
                    }
                }
            }

            // balancedue is recomputed from the stored totalcost and totaltax minus the new
            // credit, deposit and other amounts. Example: totalcost 1000, totaltax 80, consult
            // credit 100, deposit 200, other 0 gives 780.
            const string strSql = @"
                    UPDATE patientquotes SET
                        patienttreatmentplanid  = ?patienttreatmentplanid,
                        quotename               = ?quotename,
                        lastchanged             = ?lastchanged,
                        quoteexpires            = ?quoteexpires,
                        lastchanged             = ?lastchanged,
                        providerid              = ?providerid,
                        procfacilityid          = ?procfacilityid,
                        productfacilityid       = ?productfacilityid,
                        anesthesiologistid      = ?anesthesiologistid,
                        recoveryfacilityid      = ?recoveryfacilityid,
                        recoveryfacilitynights  = ?recoveryfacilitynights,
                        consultcredit           = ?consultcredit,
                        deposit                 = ?deposit,
                        other                   = ?other,
                        balancedue              = totalcost + totaltax - ?consultcredit - ?deposit - ?other,
                        nurseid                 = ?nurseid,
                        comments                = ?comments,
                        incomefacilityid        = ?incomefacilityid,
                        SellerId                = ?SellerId,
                        QuoteType               = ?QuoteType
                    WHERE patientquoteid = ?patientquoteid;";

            // The OR location argument is written to procfacilityid, the product location to
            // productfacilityid and the assistant to nurseid. The change checks below compare the
            // same pairs against the old row.
            var vParams = new Dictionary<string, object> 
            {
                {"?patienttreatmentplanid", nTreatmentPlanId},
                {"?quotename", strQuoteName},
                {"?quotedate", dtLastChanged},
                {"?quoteexpires", dtQuoteExpires},
                {"?lastchanged", dtLastChanged},
                {"?providerid", nProviderProcedureId},
                {"?procfacilityid", nORLocationId},
                {"?productfacilityid", nProductLocationId},
                {"?anesthesiologistid", nAnesthesiologistId},
                {"?recoveryfacilityid", nRecoveryLocationId},
                {"?recoveryfacilitynights", nRecoveryFacilityNights},
                {"?consultcredit", dConsultCredit},
                {"?deposit", dDeposit},
                {"?other", dOther},
                {"?nurseid", nAssistantId},
                {"?comments", strComments},
                {"?incomefacilityid", nIncomeFacilityId},
                {"?SellerId", nSellerId},
                {"?QuoteType", nQuoteType},
                {"?patientquoteid", nPatientQuoteId}
            };

            // The header is saved before any Calculate call, because Calculate re-reads provider,
            // facilities, assistant and nights from the stored row.
            Client.Execute(strSql, vParams);

            //all taxes for membership plans especified to always taxable must be reset due to changed income facility for patient quote
            if (nIncomeFacilityId != Convert.ToInt32(row["IncomeFacilityId"]))
            {
                // Only membership quotes reset membership charge taxes when the income facility
                // changes. The Calculate call that follows still runs for every quote type.
                if (nQuoteType == (int)QuoteTypes.Membership)
                {
                    Client.PatientMembershipPlans.ResetPatientChargeDetailTaxesByPatientBillQuoteId(
                        nPatientQuoteId, BillQuoteFlags.Quote);
                }

                // Income facility change: procedure taxes are reset and procedure prices re-read
                // for the new provider and facility pair.
                Client.PatientQuotes.Calculate(nPatientQuoteId, false, false, false, false, true, false, false, true,
                    strComputerName, strComputerUserName);
            }

            // Provider change: OR and anesthesia fees are rebuilt and procedure prices reset.
            // Several changed fields cause several Calculate passes, one after another, in the
            // order of these checks.
            if (nProviderProcedureId != Convert.ToInt32(row["ProviderId"]))
            {
                Client.PatientQuotes.Calculate(nPatientQuoteId, true, true, false, false, false, false, false, true,
                    strComputerName, strComputerUserName);
            }

            // Product location change: only product taxes are reset.
            if (nProductLocationId != Convert.ToInt32(row["ProductFacilityId"]))
            {
                Client.PatientQuotes.Calculate(nPatientQuoteId, false, false, false, false, false, true, false, false,
                    strComputerName, strComputerUserName);
            }

            // OR location change: OR, anesthesia and assistant fees are rebuilt and procedure
            // taxes reset, without resetting prices.
            if (nORLocationId != Convert.ToInt32(row["ProcFacilityId"]))
            {
                Client.PatientQuotes.Calculate(nPatientQuoteId, true, true, true, false, true, false, false, false,
                    strComputerName, strComputerUserName);
            }

            // Anesthesiologist change: only the anesthesia fee is rebuilt.
            if (nAnesthesiologistId != Convert.ToInt32(row["AnesthesiologistId"]))
            {
                Client.PatientQuotes.Calculate(nPatientQuoteId, false, true, false, false, false, false, false, false,
                    strComputerName, strComputerUserName);
            }

            // Recovery location change: the recovery fee is rebuilt and recovery taxes reset.
            if (nRecoveryLocationId != Convert.ToInt32(row["RecoveryFacilityId"]))
            {
                Client.PatientQuotes.Calculate(nPatientQuoteId, false, false, false, true, false, false, true, false,
                    strComputerName, strComputerUserName);
            }

            // Assistant change: only the assistant fee is rebuilt.
            if (nAssistantId != Convert.ToInt32(row["NurseId"]))
            {
                Client.PatientQuotes.Calculate(nPatientQuoteId, false, false, true, false, false, false, false, false,
                    strComputerName, strComputerUserName);
            }

            // Nights change: the recovery fee is rebuilt, since it depends on the night count, but
            // recovery taxes are kept.
            if (nRecoveryFacilityNights != Convert.ToInt32(row["RecoveryFacilityNights"]))
            {
                Client.PatientQuotes.Calculate(nPatientQuoteId, false, false, false, true, false, false, false, false,
                    strComputerName, strComputerUserName);
            }

            //apply promotional discounts from patient, membership plans
            if (bUpdatePromotionalDiscounts)
            {
                // Discounts are refreshed after all fee recalculation, and the all-false Calculate
                // that follows only recomputes taxes and totals over the discounted lines.
                Client.PromotionalDiscounts.UpdateQuoteInvoicePromotionalDiscounts(
                    BillQuoteFlags.Quote, nPatientQuoteId);
                Client.PatientQuotes.Calculate(nPatientQuoteId, false, false, false, false, false, false, false, false,
                    strComputerName, strComputerUserName);
            }

            // Result is true only when this call moved an active quote to inactive.
            return new { Result = bQuoteExpired }.ToDataRow();
        }

        public void UpdateCommentsById(int nPatientQuoteId, string strComments)
        {
            // Changes only the comments column; totals and the balance are left as they are.
            const string strSql = "UPDATE patientquotes SET comments = ?comments WHERE patientquoteid = ?patientquoteid;";
            var vParams = new Dictionary<string, object>
            {
                {"?comments", strComments},
                {"?patientquoteid", nPatientQuoteId}
            };

            Client.Execute(strSql, vParams);
        }

        /// <summary>
        /// Rebuilds the quote's total cost, total tax and balance due from the sum of its charge
        /// detail lines for the given flag.
        /// </summary>
        public void UpdateTotalsById(int nPatientQuoteId, int nBillQuoteFlag)
        {
            double dTotalCost = 0;
            double dTotalTax = 0;

            // When the quote has no lines, the SUM query still returns one row, with both sums
            // forced to 0 by IFNULL. The null check covers a missing row, which also leaves both
            // totals at 0.
            DataRow row = getTotalsFromPatientChargeDetailById(nPatientQuoteId, nBillQuoteFlag);

            if (row != null)
            {
                dTotalCost = Convert.ToDouble(row["totalcost"]);
                dTotalTax = Convert.ToDouble(row["totaltax"]);
            }

            updateTotalsById(nPatientQuoteId, dTotalCost, dTotalTax);
        }

        /// <summary>
        /// Builds the patient's quote list: a "PatientQuotes" table of display-formatted columns
        /// plus a "CherryPatients" table from the Cherry lookup.
        /// </summary>
        public DataSet GetByPatientIdForListView(int nPatientId)
        {
            var dataSet = new DataSet();

            // Expired quotes are marked inactive before the SELECT so the QuoteActive yes/no
            // column and the active-first ordering are current.
            updateExpiredAsInactiveByPatientId(nPatientId);

            // BalanceDue is formatted to two decimals and QuoteExpires shown as month/day/year
            // only when its year is above 1901, so unset placeholder dates appear blank. Active
            // quotes come first, then the newest by date, then by name and income facility name.
            const string strSql = @"
                    SELECT 
                        PatientQuotes.PatientQuoteId, 
                        PatientQuotes.QuoteDate, 
                        PatientQuotes.QuoteName, 
                        IFNULL(ServiceFacilities.Name, '') AS facilityname, 
                        IF(PatientQuotes.QuoteActive = 1, 'yes', 'no') AS QuoteActive,
                        FORMAT(PatientQuotes.BalanceDue, 2) AS BalanceDue, 
                        IF(YEAR(PatientQuotes.QuoteExpires) > 1901, DATE_FORMAT(PatientQuotes.QuoteExpires,'%m/%d/%Y'), '') AS QuoteExpires
                    FROM PatientQuotes 
                        LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId = PatientQuotes.IncomeFacilityId 
                    WHERE PatientQuotes.PatientId = ?patientid AND DeletedUserId = 0 
                    ORDER BY PatientQuotes.QuoteActive Desc, PatientQuotes.QuoteDate Desc, PatientQuotes.QuoteName, ServiceFacilities.Name;";

            var vParams = new Dictionary<string, object> { { "?patientid", nPatientId } };

            dataSet.AddDataTables(Client.GetDataTable(strSql, vParams), "PatientQuotes");

            dataSet.AddDataTables(Client.Cherry.GetCherryPatient(nPatientId), "CherryPatients");

            return dataSet;
        }

        /// <summary>
        /// Prepares the data for a new-quote form: the patient's treatment plans for a combo box
        /// and an "AdditionalFields" row holding the treatment plan name.
        /// </summary>
        public DataSet GetDataToInsert(int nPatientId, int nPatientTreatmentPlanId)
        {
            string strTreatmentPlanName = String.Empty;

            // The name comes from two lookups: patient treatment plan to treatment plan id, then
            // treatment plan to name. Any id of 0 or less, or a missing row, leaves the name
            // empty.
            if (nPatientTreatmentPlanId > 0)
            {
                var nTreatmentPlanId = Client.PatientTreatmentPlans.GetTreatmentPlanIdById(nPatientTreatmentPlanId);

                if (nTreatmentPlanId > 0)
                {
                    var dataTreatmentPlan = Client.TreatmentPlans.GetById(nTreatmentPlanId);

                    if (dataTreatmentPlan != null)
                    {
                        strTreatmentPlanName = Convert.ToString(dataTreatmentPlan["Name"]);
                    }
                }
            }

            var tpTreatmentPlanName = new { Name = strTreatmentPlanName };

            var dataSet = new DataSet();

            dataSet.AddDataTables(Client.PatientTreatmentPlans.GetPatientIdForComboBox(nPatientId), "PatientTreatmentPlans");
            dataSet.AddDataTables(tpTreatmentPlanName.ToDataRow(), "AdditionalFields");

            return dataSet;
        }

        /// <summary>
        /// Creates a new quote with its providers and locations defaulted from appointment and
        /// treatment plan data. It then seeds charges from either a membership plan or a sales
        /// package, runs a full Calculate and returns the new quote id.
        /// </summary>
        public int Insert(int nPatientId, int nPatientAppointmentId, DateTime dtQuoteDate,
            int nPatientTreatmentPlanId, string strQuoteName, QuoteTypes eQuoteType, int nRecoveryFacilityNights,
            int nSalesPackageId, int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan,
            string strComputerName, string strComputerUserName)
        {
            // The -1 defaults stay only for the recovery facility and nurse when the treatment
            // plan is not found. The three values passed as out arguments are always assigned by
            // the lookup below.
            int nProviderId = -1, nFacilityId = -1, nProcFacilityId = -1, nRecoveryFacilityId = -1, nNurseId = -1;

            // Provider and facility are chosen by the bill lookup from the patient, quote date and
            // appointment.
            Client.PatientBills.GetPatientBillQuoteProviderAndFacility(nPatientId, dtQuoteDate, nPatientAppointmentId,
                out nProviderId, out nFacilityId, out nProcFacilityId);

            var rowTreatmentPlan = Client.PatientTreatmentPlans.GetById(nPatientTreatmentPlanId);

            if (rowTreatmentPlan != null)
            {
                nRecoveryFacilityId = Convert.ToInt32(rowTreatmentPlan["recoveryfacilityid"]);
                nNurseId = Convert.ToInt32(rowTreatmentPlan["nurseid"]);
            }

            // The procedure location is passed as -1 here; the lookup's third value, nProcFacilityId,
            // is the product location. The income location is the facility from the bill lookup.
            var nPatientQuoteId = Client.PatientQuotes.Insert(nPatientTreatmentPlanId, strQuoteName, dtQuoteDate, true, -1,
                nProcFacilityId, nRecoveryFacilityId, nRecoveryFacilityNights, nNurseId, nProviderId,
                nFacilityId, (int)eQuoteType, nPatientId);

            // Membership quotes get a membership plan only when a plan id above 0 is given; sales
            // packages are ignored for them. Every other quote type gets a sales package only when
            // its id is above 0.
            if (eQuoteType == QuoteTypes.Membership)
            {
                if (nMembershipPlanId > 0)
                {
                    Client.PatientMembershipPlans.InsertToPatient(nPatientId, BillQuoteFlags.Quote, 
                        nPatientQuoteId, Client.LoggedUserId, nProviderId, nFacilityId, dtQuoteDate, 
                        0, 0, nMembershipPlanId, eMembershipPlanPaymentPlan, 0, true, false);
                }
            }
            else
            {
                if (nSalesPackageId > 0)
                {
                    // The grouping row is inserted first because its id tags each charge line
                    // copied from the package.
                    var nGroupedSalesPackageId = Client.GroupedSalesPackages.Insert(nPatientQuoteId, nSalesPackageId, 0);
                    
                    var colPatientChargeDetailIds = Client.PatientChargeDetail.CopyFromSalesPackageDetails(nPatientQuoteId,
                        BillQuoteFlags.Quote, nSalesPackageId, nGroupedSalesPackageId, true, false);

                    // Promotional discounts are attached only when the copy produced at least one
                    // charge line; they are applied to exactly the lines just created.
                    if (colPatientChargeDetailIds.Count > 0)
                    {
                        Client.PromotionalDiscounts.AddQuoteInvoicePromotionalDiscounts(BillQuoteFlags.Quote,
                            nPatientQuoteId, colPatientChargeDetailIds);
                    }
                }
            }

            // All flags false: no fees are rebuilt and no prices reset, but taxes, charge totals
            // and the quote header totals are still computed, so a quote with no lines ends with
            // zero totals.
            Client.PatientQuotes.Calculate(nPatientQuoteId, false, false, false, false, false, false, false, false,
                strComputerName, strComputerUserName);

            return nPatientQuoteId;


        }

        /// <summary>
        /// Creates a quote from an existing invoice by copying its header fields and charge lines,
        /// then rolls the totals up. Errors are raised before any write.
        /// </summary>
        public int InsertFromInvoice(int nPatientBillId)
        {
            var rowInvoice = Client.PatientBills.GetById(nPatientBillId);
            if (rowInvoice == null)
            {
                // The checks run in order: the invoice must exist, must be of one of the two
                // supported invoice types, and must have no payments. Each failure throws a plain
                // Exception with its own message.
                throw new Exception(@"Invoice not found");
            }

            // InvoiceType is read as an int and compared with the BillQuoteFlags values.
            var nType = Convert.ToInt32(rowInvoice["InvoiceType"]);
            if (nType != BillQuoteFlags.Invoice && nType != BillQuoteFlags.Invoice_NonMedical)
            {
                throw new Exception("Invoice type not supported");
            }

            //with payment
            if(Client.PatientBillPayments.GetPatientBillPaymentsCount(nPatientBillId) > 0)
            {
                throw new Exception("Invoice has payments applied");
            }

            var nPatientId = Convert.ToInt32(rowInvoice["PatientId"]);
            var dtBillDate = Convert.ToDateTime(rowInvoice["BillDate"]);
            var strBillName = Convert.ToString(rowInvoice["BillName"]);
            var nPatientTreatmentPlanId = Convert.ToInt32(rowInvoice["PatientTreatmentPlanId1"]);
            var nProcFacilityId = Convert.ToInt32(rowInvoice["ProcFacilityId"]);
            var nRecoveryFacilityId = Convert.ToInt32(rowInvoice["RecoveryFacilityId"]);
            var nRecoveryFacilityNights = Convert.ToInt32(rowInvoice["RecoveryFacilityNights"]);
            var dConsultCredit = Convert.ToDouble(rowInvoice["ConsultCredit"]);
            var dDeposit = Convert.ToDouble(rowInvoice["Deposit"]);
            var dOther = Convert.ToDouble(rowInvoice["Other"]);
            var nNurseId = Convert.ToInt32(rowInvoice["NurseId"]);
            var strComments = Convert.ToString(rowInvoice["Comments"]);
            var nProviderId = Convert.ToInt32(rowInvoice["ProviderId"]);
            var nAnesthesiologistId = Convert.ToInt32(rowInvoice["AnesthesiologistId"]);
            var nProductFacilityId = Convert.ToInt32(rowInvoice["ProductFacilityId"]);
            var nIncomeFacilityId = Convert.ToInt32(rowInvoice["IncomeFacilityId"]);
            var nSellerId = Convert.ToInt32(rowInvoice["SellerId"]);

            bool bInsurance = false;
            // Reverse of GetInvoiceTypeFromQuoteType for the two supported types: Invoice becomes
            // ImmediateSale and Invoice_NonMedical becomes BillInsurance. Insurance is always
            // written as false.
            QuoteTypes nQuoteType = (nType == BillQuoteFlags.Invoice) ?
                QuoteTypes.ImmediateSale : QuoteTypes.BillInsurance;

            // lastchanged uses the database NOW(), and PatientBillId links the new quote back to
            // the invoice it came from.
            const string strSql = @"
                    INSERT INTO PatientQuotes 
                        ( patienttreatmentplanid,  quotename,  quoteactive,  quotedate, lastchanged,  userid,  procfacilityid,  recoveryfacilityid,  recoveryfacilitynights,  consultcredit,  deposit,  other,  nurseid,  insurance,  comments,  providerid,  anesthesiologistid,  productfacilityid,  IncomeFacilityId,  quotetype,  patientid,  SellerId,  PatientBillId) 
                    VALUES 
                        (?patienttreatmentplanid, ?quotename, ?quoteactive, ?quotedate, NOW()      , ?userid, ?procfacilityid, ?recoveryfacilityid, ?recoveryfacilitynights, ?consultcredit, ?deposit, ?other, ?nurseid, ?insurance, ?comments, ?providerid, ?anesthesiologistid, ?productfacilityid, ?IncomeFacilityId, ?quotetype, ?patientid, ?SellerId, ?PatientBillId)";

            var vParams = new Dictionary<string, object>
            {
                {"?patienttreatmentplanid", nPatientTreatmentPlanId},
                {"?quotename", strBillName},
                {"?quoteactive", true},
                {"?quotedate", dtBillDate},
                {"?userid", Client.LoggedUserId},
                {"?procfacilityid", nProcFacilityId},
                {"?recoveryfacilityid", nRecoveryFacilityId},
                {"?recoveryfacilitynights", nRecoveryFacilityNights},
                {"?consultcredit", dConsultCredit},
                {"?deposit", dDeposit},
                {"?other", dOther},
                {"?nurseid", nNurseId},
                {"?insurance", bInsurance},
                {"?comments", strComments},
                {"?providerid", nProviderId},
                {"?anesthesiologistid", nAnesthesiologistId},
                {"?productfacilityid", nProductFacilityId},
                {"?IncomeFacilityId", nIncomeFacilityId},
                {"?quotetype", nQuoteType},
                {"?patientid", nPatientId},
                {"?SellerId", nSellerId},
                {"?PatientBillId", nPatientBillId}
            };

            // The value returned by Execute is used as the new quote id for the renaming and the
            // charge copy below.
            var nPatientQuoteId = Client.Execute(strSql, vParams);

            //The xxx should be replaced with the quote id created (and not with the invoice #).
            if (strBillName.StartsWith("Invoice #") && strBillName.Contains(nPatientBillId.ToString()))
            {
                //The text variable to replace is “Invoice #”
                var strQuoteName = strBillName.Replace("Invoice #", "Quote #").Replace(nPatientBillId.ToString(),
                    nPatientQuoteId.ToString());

                Client.PatientQuotes.UpdateQuoteName(nPatientQuoteId, strQuoteName);
            }

            // Charge lines are copied before the totals steps, since both totals updates sum the
            // quote's own lines.
            Client.PatientChargeDetail.CopyFromInvoiceToQuote(nPatientBillId, nPatientQuoteId, dtBillDate,
                true, true, true, true);
            // Charge totals per charge type are refreshed first, then the quote header totals, the
            // same order used at the end of Calculate.
            Client.PatientChargeTotals.UpdateByPatientBillQuoteId(nPatientQuoteId, BillQuoteFlags.Quote);
            Client.PatientQuotes.UpdateTotalsById(nPatientQuoteId, BillQuoteFlags.Quote);

            return nPatientQuoteId;
        }

        /// <summary>
        /// Writes the bare PatientQuotes row for a new quote and returns the result of Execute,
        /// which the callers in this class use as the new quote id. lastChanged is set to the
        /// database's current date and UserID to the logged user.
        /// </summary>
        public int Insert(int nPatientTreatmentPlanId, string strQuoteName, DateTime dtQuote,
            bool bQuoteActive, int nProcFacilityId, int nProdFacilityId, int nRecoveryFacilityId,
            int nRecoveryFacilityNights, int nNurseId, int nProviderId, int nIncomeFacilityId,
            int nQuoteType, int nPatientId)
        {
            const string strSql = @"
                    INSERT INTO PatientQuotes 
                        (PatientTreatmentPlanId, QuoteName, QuoteDate, lastChanged, QuoteActive, ProcFacilityId, ProductFacilityId, RecoveryFacilityId, RecoveryFacilityNights, NurseId, UserID, ProviderId, IncomeFacilityId, PatientId, QuoteType) 
                    VALUES 
                        (?patienttreatmentplanid, ?quotename, ?quotedate, CURDATE(), ?quoteactive, ?procfacilityid, ?ProductFacilityId, ?recoveryfacilityid, ?recoveryfacilitynights, ?nurseid, ?userid, ?providerid, ?incomefacilityid, ?patientid, ?QuoteType);";

            var vParams = new Dictionary<string, object>
            {
                {"?patienttreatmentplanid", nPatientTreatmentPlanId},
                {"?quotename", strQuoteName},
                {"?quotedate", dtQuote},
                {"?quoteactive", bQuoteActive},
                {"?procfacilityid", nProcFacilityId},
                {"?ProductFacilityId", nProdFacilityId},
                {"?recoveryfacilityid", nRecoveryFacilityId},
                {"?recoveryfacilitynights", nRecoveryFacilityNights},
                {"?nurseid", nNurseId},
                {"?userid", Client.LoggedUserId},
                {"?incomefacilityid", nIncomeFacilityId},
                {"?providerid", nProviderId},
                {"?QuoteType", nQuoteType},
                {"?patientid", nPatientId}
            };

            return Client.Execute(strSql, vParams);
        }

        /// <summary>
        /// Recomputes a quote's charges: each flag turns on one fee rebuild or tax reset, and the
        /// tax and total steps at the end always run. The quote must exist, because the row is
        /// indexed without a null check.
        /// </summary>
        public void Calculate(int nPatientQuoteId, bool orFees, bool anesthesiaFees, bool assistantFees,
            bool recoveryFees, bool resetProcedureTaxes, bool resetProductTaxes, bool resetRecoveryTaxes, bool bResetPrice,
            string strComputerName, string strComputerUserName)
        {
            //gets data
            DataRow rowQuote = Client.PatientQuotes.GetById(nPatientQuoteId);
            var nPatientId = Convert.ToInt32(rowQuote["PatientId"]);
            var dtQuoteDate = Convert.ToDateTime(rowQuote["QuoteDate"]);
            var nIncomeFacilityId = Convert.ToInt32(rowQuote["IncomeFacilityId"]);
            var nProviderId = Convert.ToInt32(rowQuote["ProviderId"]);
            var nProcFacilityId = Convert.ToInt32(rowQuote["ProcFacilityId"]);
            var nAssistantId = Convert.ToInt32(rowQuote["NurseId"]);
            var nRecoveryNights = Convert.ToInt32(rowQuote["RecoveryFacilityNights"]);

            // Runs on every call, before any fee work, for product charge lines only.
            Client.PatientChargeDetail.UpdateDontPrintByPatientBillQuoteId(nPatientQuoteId,
                BillQuoteFlags.Quote, ChargeTypes.Product);

            //change price only in some cases
            if (bResetPrice)
            {
                // Procedure prices are re-read for the stored provider and income facility only
                // when bResetPrice is set.
                Client.PatientChargeDetail.UpdatePrice(nPatientQuoteId, BillQuoteFlags.Quote,
                    ChargeTypes.Procedure, nProviderId, nIncomeFacilityId);
            }

            //calculates cost fee
            if (orFees)
            {
                // The OR fee is computed from procedure lines using the provider and procedure
                // facility. Anesthesia and product charge types are passed as well, so the fee
                // sees the other groups.
                Client.PatientChargeDetail.UpdateORCost(nPatientQuoteId, BillQuoteFlags.Quote,
                    ChargeTypes.Procedure, ChargeTypes.ORFee, nProviderId, nProcFacilityId, false, dtQuoteDate,
                    ChargeTypes.Anesthesia, ChargeTypes.Product, nPatientId, BillQuoteFlags.Quote,
                    strComputerName, strComputerUserName);
            }

            //calculates anesthesia cost
            if (anesthesiaFees)
            {
                // The anesthesia fee uses the same provider and procedure facility inputs as the
                // OR fee, with OR and product charge types passed as related groups.
                Client.PatientChargeDetail.UpdateAnesthesiaCost(nPatientQuoteId, BillQuoteFlags.Quote,
                    ChargeTypes.Procedure, ChargeTypes.Anesthesia, nProviderId, nProcFacilityId, false,
                    dtQuoteDate, ChargeTypes.ORFee, ChargeTypes.Product, nPatientId, BillQuoteFlags.Quote,
                    strComputerName, strComputerUserName);
            }

            //calculates assistant cost
            if (assistantFees)
            {
                // The assistant fee also takes the stored assistant (NurseId) along with the
                // provider and procedure facility.
                Client.PatientChargeDetail.UpdateAssistantCost(nPatientQuoteId, BillQuoteFlags.Quote,
                    ChargeTypes.Procedure, ChargeTypes.Assistant, nProviderId, nProcFacilityId, nAssistantId, dtQuoteDate,
                    ChargeTypes.ORFee, ChargeTypes.Anesthesia, ChargeTypes.Product, nPatientId, BillQuoteFlags.Quote,
                    strComputerName, strComputerUserName);
            }

            //calculates recovery cost
            if (recoveryFees)
            {
                // The recovery fee takes the stored night count, so a changed night count needs a
                // prior header save to take effect here.
                Client.PatientChargeDetail.UpdateRecoveryCost(nPatientQuoteId, BillQuoteFlags.Quote,
                    ChargeTypes.Procedure, ChargeTypes.Recovery, nProviderId,
                    nProcFacilityId, nRecoveryNights, dtQuoteDate, ChargeTypes.ORFee, ChargeTypes.Anesthesia,
                    ChargeTypes.Product, nPatientId, BillQuoteFlags.Quote,
                    strComputerName, strComputerUserName);
            }

            // Taxes are applied after every fee step so that rebuilt fee lines are taxed; each
            // reset flag clears taxes for its own charge group.
            Client.PatientChargeDetail.UpdateQuoteTaxesByPatientBillQuoteId(nPatientQuoteId, BillQuoteFlags.Quote,
                resetProcedureTaxes, resetProductTaxes, resetRecoveryTaxes);
            // Charge totals are rebuilt per type before UpdateTotalsById re-sums the lines into
            // the quote header.
            Client.PatientChargeTotals.UpdateByPatientBillQuoteId(nPatientQuoteId, BillQuoteFlags.Quote);
            Client.PatientQuotes.UpdateTotalsById(nPatientQuoteId, BillQuoteFlags.Quote);
        }

        /// <summary>
        /// Returns the whole PatientQuotes row; the other methods here index it by column name.
        /// </summary>
        public DataRow GetById(int nPatientQuoteId)
        {
            const string strSql = "SELECT * FROM PatientQuotes WHERE PatientQuoteId = ?patientquoteid;;";
            var vParams = new Dictionary<string, object> { { "?patientquoteid", nPatientQuoteId } };

            return Client.GetDataRow(strSql, vParams);
        }

        /// <summary>
        /// Loads a quote for its detail screen as one DataSet: header, charge lines and charge
        /// totals from one SQL batch, plus sales package items and the patient's treatment plans.
        /// </summary>
        public DataSet GetByIdWithDetails(int nPatientQuoteId, int nBillQuoteFlag)
        {
            // The quote is read first only to find its patient for the treatment plan table.
            var nPatientId = Convert.ToInt32(Client.PatientQuotes.GetById(nPatientQuoteId)["PatientId"]);

            // Three statements return three tables in order. HasDiscount holds the linked
            // discount's quote id, or 0 when no PatientDiscounts row matches this quote and flag.
            // The charge totals table is keyed by patientbillid even for quotes.
            const string strSql = @"
                    SELECT 
                        PQ.*, IFNULL(ServiceFacilities.Name, '') AS IncomeFacilityName, IFNULL(PPI.Email,'') As Email, IFNULL(PDI.Patientbillquoteid, 0) As HasDiscount 
                    FROM PatientQuotes PQ 
                        LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PQ.IncomeFacilityId) 
                        LEFT OUTER JOIN PatientPersonalInfo PPI ON PPI.PatientId = PQ.PatientId 
                        LEFT OUTER JOIN PatientDiscounts PDI ON PDI.Patientbillquoteid = PQ.PatientQuoteId AND PDI.billquoteflag = ?billquoteflag 
                    WHERE 
                        PQ.PatientQuoteId = ?patientquoteid; 

                    SELECT 
                        PCHD.patientchargedetailid, FORMAT(PCHD.quantity, 2) AS quantity, IFNULL(VPCHDD.description, '') AS description, FORMAT(PCHD.totalprice, 2) AS totalprice,
                        FORMAT(PCHD.totaldiscount, 2) AS totaldiscount, FORMAT(PCHD.totalamount, 2) AS totalamount, CONCAT(IF(PCHD.tax1, '1', ''), IF(PCHD.tax2, '2', '')) AS tax,
                        FORMAT(PCHD.expnumhours * PCHD.quantity, 2) AS totalhourstext, PCHD.chargetypeid, (PCHD.expnumhours * PCHD.quantity) AS totalhours, PCHD.chargetypeid AS Tag1,
                        IFNULL(PatMemPlans.MembershipPlanId, 0) AS Tag2, IFNULL(PatMemPlans.PaymentPlan, 0) AS Tag3
                    FROM patientchargedetail PCHD 
                        LEFT JOIN vpatientchargedetaildescriptions VPCHDD ON (PCHD.patientchargedetailid = VPCHDD.patientchargedetailid) 
                        LEFT JOIN PatientMembershipPlans AS PatMemPlans ON(PatMemPlans.PatientChargeDetailId = PCHD.PatientChargeDetailId)
                    WHERE 
                        PCHD.patientbillquoteid = ?patientquoteid AND PCHD.billquoteflag = ?billquoteflag 
                    ORDER 
                        BY PCHD.chargetypeid, PCHD.patientchargedetailid;

                    SELECT 
                        chargetypeid, Totaltax1, Totaltax2, Totalcost, Totaldiscount, Finaltotal, TotalTax 
                    FROM patientchargetotals 
                    WHERE 
                        patientbillid = ?patientquoteid AND BillQuoteFlag = ?billquoteflag;";

            var vParams = new Dictionary<string, object>
            {
                {"?patientquoteid", nPatientQuoteId},
                {"?billquoteflag", nBillQuoteFlag}
            };

            var ds = Client.GetDataSet(strSql, vParams);

            //sales packages items
            ds.AddDataTables(
                Client.PatientChargeDetail.GetQuoteItemsForSalesPackages(nPatientQuoteId, BillQuoteFlags.Quote).Tables[0],
                "SalesPackagesItems");

            ds.AddDataTables(
                Client.PatientTreatmentPlans.GetPatientIdForComboBox(nPatientId).Tables[0],
                "PatientTreatmentPlans");

            return ds;
        }

        /// <summary>
        /// Lists a patient's non-deleted quotes with the ids needed for printing. The facility join
        /// on the procedure facility is used only to order the rows.
        /// </summary>
        public DataSet GetByPatientIdForPrint(int nPatientId)
        {
            const string strSql = @"
                    SELECT 
                        PatientQuotes.PatientQuoteId, 
                        PatientQuotes.PatientTreatmentPlanId, 
                        patientquotes.providerid, 
                        patientquotes.IncomeFacilityId 
                    FROM PatientQuotes 
                        LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId = PatientQuotes.ProcFacilityId 
                    WHERE 
                        PatientQuotes.PatientId = ?patientid AND DeletedUserId = 0 
                    ORDER BY 
                        PatientQuotes.QuoteActive Desc, PatientQuotes.QuoteDate Desc, PatientQuotes.QuoteName, ServiceFacilities.Name;";
            var vParams = new Dictionary<string, object> { { "?patientid", nPatientId } };

            return Client.GetDataSet(strSql, vParams);
        }

        public void UpdateDiscountReasonById(int nPatientQuoteId, int nDiscountReasonId, string strDiscountNote)
        {
            // Stores the discount reason and its note together; GetDiscountReasonIdAndCommentsById
            // reads the same pair back.
            const string strSql = "UPDATE PatientQuotes SET DiscountReasonId = ?discountreasonid, DiscountNote = ?discountnote WHERE PatientQuoteId = ?patientquoteid;";
            var vParams = new Dictionary<string, object> 
            {
                {"?discountreasonid", nDiscountReasonId},
                {"?discountnote", strDiscountNote},
                {"?patientquoteid", nPatientQuoteId}
            };

            Client.Execute(strSql, vParams);
        }

        public void UpdateQuoteActiveById(int nPatientQuoteId, bool bValue)
        {
            // Sets the active flag directly, with no expiry check. Update uses it to mark a quote
            // that has expired.
            const string strSql = "UPDATE PatientQuotes SET QuoteActive = ?QuoteActive WHERE PatientQuoteId = ?PatientQuoteId;";
            var colParams = new Dictionary<string, object> 
            {
                {"?QuoteActive", bValue},
                {"?PatientQuoteId", nPatientQuoteId}
            };

            Client.Execute(strSql, colParams);
        }

        /// <summary>
        /// Applies a sales package's settings to a quote, overwriting its facilities, staff,
        /// insurance, nights and expiry.
        /// </summary>
        public void UpdateBySalesPackageId(int nPatientQuoteId, int nSalesPackageId)
        {
            // The provider is taken from the package only when above 0. Package comments are
            // appended after a space, and a package with no end date sets QuoteExpires to
            // 1900-01-01, which the expiry checks treat as no expiry. If either id has no row,
            // nothing is updated.
            const string strSql = @"
                    UPDATE PatientQuotes, SalesPackages 
                    SET
                        PatientQuotes.procfacilityId            = SalesPackages.procfacilityId,
                        PatientQuotes.recoveryfacilityId        = SalesPackages.recoveryfacilityId,
                        PatientQuotes.nurseid                   = SalesPackages.nurseid,
                        PatientQuotes.providerid                = IF(SalesPackages.providerid > 0, SalesPackages.providerid, PatientQuotes.providerid),
                        PatientQuotes.anesthesiologistid        = SalesPackages.anesthesiologistid,
                        PatientQuotes.productfacilityid         = SalesPackages.productfacilityid,
                        PatientQuotes.Incomefacilityid          = SalesPackages.Incomefacilityid,
                        PatientQuotes.insurance                 = SalesPackages.insurance,
                        PatientQuotes.comments                  = CONCAT(PatientQuotes.comments,' ',SalesPackages.comments),
                        PatientQuotes.recoveryfacilitynights    = SalesPackages.recoveryfacilitynights,
                        PatientQuotes.QuoteExpires              = IFNULL(SalesPackages.EndDate, DATE('1900-01-01')) 
                    WHERE 
                        PatientQuotes.PatientQuoteId = ?patientquoteid AND SalesPackages.SalesPackageId = ?salespackageid;";

            var vParams = new Dictionary<string, object>
            {
                {"?patientquoteid", nPatientQuoteId},
                {"?salespackageid", nSalesPackageId}
            };

            Client.Execute(strSql, vParams);
        }

        /// <summary>
        /// Fills only the quote fields that are not yet set from the package: any value above 0 is
        /// kept, any value of 0 or less is replaced. For example, ProviderId 0 with package
        /// provider 7 becomes 7, while ProviderId 3 stays 3.
        /// </summary>
        public void UpdateBySalesPackageIdIfNotSet(int nPatientQuoteId, int nSalesPackageId)
        {
            // Comments are always appended, and TRIM removes the leading or trailing space when
            // either side is empty. Insurance and QuoteExpires are not touched, unlike
            // UpdateBySalesPackageId.
            const string strSql = @"
                    UPDATE PatientQuotes, SalesPackages 
                    SET
                        PatientQuotes.ProcFacilityId         = IF(PatientQuotes.ProcFacilityId         > 0, PatientQuotes.ProcFacilityId        , SalesPackages.ProcFacilityId        ),
                        PatientQuotes.RecoveryFacilityId     = IF(PatientQuotes.RecoveryFacilityId     > 0, PatientQuotes.RecoveryFacilityId    , SalesPackages.RecoveryFacilityId    ),
                        PatientQuotes.NurseId                = IF(PatientQuotes.NurseId                > 0, PatientQuotes.NurseId               , SalesPackages.NurseId               ),
                        PatientQuotes.ProviderId             = IF(PatientQuotes.ProviderId             > 0, PatientQuotes.ProviderId            , SalesPackages.ProviderId            ),
                        PatientQuotes.AnesthesiologistId     = IF(PatientQuotes.AnesthesiologistId     > 0, PatientQuotes.AnesthesiologistId    , SalesPackages.AnesthesiologistId    ),
                        PatientQuotes.ProductFacilityId      = IF(PatientQuotes.ProductFacilityId      > 0, PatientQuotes.ProductFacilityId     , SalesPackages.ProductFacilityId     ),
                        PatientQuotes.IncomeFacilityId       = IF(PatientQuotes.IncomeFacilityId       > 0, PatientQuotes.IncomeFacilityId      , SalesPackages.IncomeFacilityId      ),
                        PatientQuotes.RecoveryFacilityNights = IF(PatientQuotes.RecoveryFacilityNights > 0, PatientQuotes.RecoveryFacilityNights, SalesPackages.RecoveryFacilityNights),
                        PatientQuotes.Comments               = TRIM(CONCAT(PatientQuotes.Comments, ' ', SalesPackages.Comments))
                    WHERE 
                        PatientQuotes.PatientQuoteId = ?PatientQuoteId AND SalesPackages.SalesPackageId = ?SalesPackageId;";

            var colParams = new Dictionary<string, object>
            {
                {"?PatientQuoteId", nPatientQuoteId},
                {"?SalesPackageId", nSalesPackageId}
            };

            Client.Execute(strSql, colParams);
        }

        /// <summary>
        /// Sums TotalCost of active, non-deleted quotes per coordinator's full name, optionally for
        /// one coordinator and a quote date range.
        /// </summary>
        public DataSet GetByCoordinatorId(int nCoordinatorId, bool bDateRange, DateTime dtStart, DateTime dtEnd)
        {
            // PatientTreatmentPlans.DeletedUserID = 0 in the WHERE clause also drops quotes with
            // no matching plan, since the left join leaves that column NULL.
            var strSql =
                @"SELECT CONCAT(Coordinators.FirstName, ' ', Coordinators.LastName) AS Description, IFNULL(SUM(PatientQuotes.TotalCost), 0) AS Total
                    FROM PatientQuotes
                        INNER JOIN Patients ON (PatientQuotes.PatientID = Patients.PatientID)
                        LEFT JOIN PatientTreatmentPlans ON (PatientQuotes.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId AND PatientTreatmentPlans.DeletedUserId = 0)
                        LEFT JOIN Coordinators ON (PatientTreatmentPlans.CoordinatorID = Coordinators.CoordinatorID)
                    WHERE 
                        PatientQuotes.QuoteActive = 1
                        AND PatientQuotes.DeletedUserID = 0
                        AND PatientTreatmentPlans.DeletedUserID = 0
                        AND Patients.DeletedUserID = 0
                    GROUP BY 
                        Coordinators.FirstName, Coordinators.LastName;";
           
            // The query has exactly one WHERE. Each Replace puts its condition right after it, so
            // the condition added last ends up first. With both options on, the clause starts with
            // the coordinator test, then the date range, then the fixed tests.
            if (bDateRange)
            {
                strSql = strSql.Replace("WHERE", "WHERE PatientQuotes.QuoteDate BETWEEN ?dtstart AND ?dtend AND ");
            }

            if (nCoordinatorId > 0)
            {
                strSql = strSql.Replace("WHERE", "WHERE PatientTreatmentPlans.CoordinatorID = ?nCoordinatorID AND ");
            }

            // Parameters are always sent, whether or not their condition was added to the SQL.
            var colParams = new Dictionary<string, object>
            {
                {"?dtstart", dtStart},
                {"?dtend", dtEnd},
                {"?nCoordinatorId", nCoordinatorId}
            };

            return Client.GetDataSet(strSql, colParams);
        }

        /// <summary>
        /// Same report as GetByCoordinatorId, grouped by provider name and optionally filtered to
        /// one provider and a quote date range.
        /// </summary>
        public DataSet GetByProviderId(int nProviderId, bool bDateRange, DateTime dtStart, DateTime dtEnd)
        {
            var strSql =
                @"SELECT 
                        Providers.Provider AS Description,
                        IFNULL(SUM(PatientQuotes.TotalCost),0) AS Total
                    FROM PatientQuotes
                        INNER JOIN Patients ON (PatientQuotes.PatientID = Patients.PatientID)
                        LEFT JOIN PatientTreatmentPlans ON (PatientQuotes.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId AND PatientTreatmentPlans.DeletedUserId = 0)
                        LEFT JOIN  Providers ON (PatientQuotes.ProviderID = Providers.ProviderID)
                    WHERE 
                        PatientQuotes.QuoteActive = 1
                        AND PatientQuotes.DeletedUserID = 0
                        AND PatientTreatmentPlans.DeletedUserID = 0
                        AND Patients.DeletedUserID = 0
                    GROUP BY 
                        Providers.Provider;";

            // Here the provider filter is added first and the date range second, so the date
            // condition ends up first in the WHERE clause.
            if (nProviderId > 0)
            {
                strSql = strSql.Replace("WHERE", "WHERE PatientQuotes.ProviderID = ?nProviderID AND ");
            }

            if (bDateRange)
            {
                strSql = strSql.Replace("WHERE", "WHERE PatientQuotes.QuoteDate BETWEEN ?dtstart AND ?dtend AND ");
            }

            var colParams = new Dictionary<string, object>
            {
                {"?dtstart", dtStart},
                {"?dtend", dtEnd},
                {"?nProviderID", nProviderId}
            };

            return Client.GetDataSet(strSql, colParams);
        }

        /// <summary>
        /// Same report grouped by the quote's income facility name. Deleted treatment plans are
        /// only excluded from the join, so quotes without a plan still count.
        /// </summary>
        public DataSet GetByFacilityId(int nFacilityId, bool bDateRange, DateTime dtStart, DateTime dtEnd)
        {
            var strSql =
                @"SELECT 
                        ServiceFacilities.Name AS Description,
                        IFNULL(SUM(PatientQuotes.TotalCost),0) AS Total
                    FROM PatientQuotes
                        INNER JOIN Patients ON (PatientQuotes.PatientID = Patients.PatientID)
                        LEFT JOIN PatientTreatmentPlans ON (PatientQuotes.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId AND PatientTreatmentPlans.DeletedUserID = 0)
                        LEFT JOIN ServiceFacilities ON (PatientQuotes.IncomeFacilityID = ServiceFacilities.ServiceFacilityID)
                    WHERE 
                        PatientQuotes.QuoteActive = 1
                        AND PatientQuotes.DeletedUserID = 0
                        AND Patients.DeletedUserID = 0
                    GROUP BY 
                        ServiceFacilities.Name;";

            if (nFacilityId > 0)
            {
                strSql = strSql.Replace("WHERE", "WHERE PatientQuotes.IncomeFacilityID = ?nFacilityID AND ");
            }

            if (bDateRange)
            {
                strSql = strSql.Replace("WHERE", "WHERE PatientQuotes.QuoteDate BETWEEN ?dtstart AND ?dtend AND ");
            }

            var colParams = new Dictionary<string, object>
            {
                {"?dtstart", dtStart},
                {"?dtend", dtEnd},
                {"?nFacilityID", nFacilityId}
            };

            return Client.GetDataSet(strSql, colParams);
        }

        /// <summary>
        /// Reports procedure charge sums on active quotes. With no category (id 0 or less) it
        /// totals per procedure category; otherwise it totals per procedure inside that category,
        /// optionally for one procedure.
        /// </summary>
        public DataSet GetByProcedureId(int nProcedureCategoryId, int nProcedureId, bool bDateRange, DateTime dtStart, DateTime dtEnd)
        {
            var strSql = "";

            if (nProcedureCategoryId <= 0)
            {
                // Per-category totals add TotalAmount and TaxAmount. Only lines with the literal
                // BillQuoteFlag 1, no payment link, a 'Procedure' charge type and a positive price
                // plus tax are counted.
                strSql =
                    @"SELECT 
                        ProcedureCategories.Name AS Description,
                        IFNULL(SUM(PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount),0) AS Total
                    FROM PatientQuotes
                        INNER JOIN Patients ON (PatientQuotes.PatientID = Patients.PatientID)
                        INNER JOIN PatientChargeDetail ON (PatientQuotes.PatientQuoteID = PatientChargeDetail.PatientBillQuoteID AND PatientChargeDetail.BillQuoteFlag = 1)
                        INNER JOIN Procedures ON (PatientChargeDetail.ProcedureProductID = Procedures.ProcedureID)
                        LEFT JOIN ProcedureCategories ON (Procedures.ProcedureCategoryID = ProcedureCategories.ProcedureCategoryID)
                        INNER JOIN SystemList ON (PatientChargeDetail.ChargeTypeID = SystemList.SystemListID AND SystemListGroupLabel = 'Charge Item Type' AND SystemListLabel = 'Procedure')
                    WHERE PatientQuotes.DeletedUserID = 0
                        AND Patients.DeletedUserID = 0
                        AND PatientQuotes.QuoteActive = 1
                        AND PatientChargeDetail.PatientBillPaymentID = 0
                        AND (PatientChargeDetail.TotalPrice + PatientChargeDetail.TaxAmount) > 0
                    GROUP BY 
                        ProcedureCategories.Name;";
            }
            else
            {
                // Per-procedure totals sum TotalPrice only, and count only lines with a positive
                // price, so the two branches do not give comparable amounts.
                strSql =
                    @"SELECT 
                        Procedures.Name AS Description,
                        IFNULL(SUM(PatientChargeDetail.TotalPrice),0) AS Total
                    FROM PatientQuotes
                        INNER JOIN Patients ON (PatientQuotes.PatientID = Patients.PatientID)
                        INNER JOIN PatientChargeDetail ON (PatientQuotes.PatientQuoteID = PatientChargeDetail.PatientBillQuoteID AND PatientChargeDetail.BillQuoteFlag = 1)
                        INNER JOIN Procedures ON (PatientChargeDetail.ProcedureProductID = Procedures.ProcedureID)
                        LEFT JOIN ProcedureCategories ON (Procedures.ProcedureCategoryID = ProcedureCategories.ProcedureCategoryID)
                        INNER JOIN SystemList ON (PatientChargeDetail.ChargeTypeID = SystemList.SystemListID AND SystemListGroupLabel = 'Charge Item Type' AND SystemListLabel = 'Procedure')
                    WHERE PatientQuotes.DeletedUserID = 0
                        AND Patients.DeletedUserID = 0
                        AND PatientQuotes.QuoteActive = 1
                        AND PatientChargeDetail.PatientBillPaymentID = 0
                        AND PatientChargeDetail.TotalPrice > 0
                        AND ProcedureCategories.ProcedureCategoryID = ?nProcedureCategoryID
                    GROUP BY 
                        Procedures.Name;";

                // The procedure filter exists only in the category branch; in the other branch
                // nProcedureId has no effect.
                if (nProcedureId > 0)
                {
                    strSql = strSql.Replace("WHERE", "WHERE Procedures.ProcedureID = ?nProcedureID AND ");
                }
            }

            if (bDateRange)
            {
                strSql = strSql.Replace("WHERE", "WHERE PatientQuotes.QuoteDate BETWEEN ?dtstart AND ?dtend AND ");
            }

            var colParams = new Dictionary<string, object>
            {
                {"?nProcedureCategoryID", nProcedureCategoryId},
                {"?nProcedureID", nProcedureId},
                {"?dtstart", dtStart},
                {"?dtend", dtEnd}
            };

            return Client.GetDataSet(strSql, colParams);
        }

        /// <summary>
        /// Loads one quote's summary, with display names for its location, product location,
        /// provider and seller, and its total discount.
        /// </summary>
        public DataSet GetTotalsById(int nPatientQuoteId)
        {
            // QuoteType numbers 0, 1, 2 and 6 get text labels and any other value gets an empty
            // label. The seller name falls back to UserName when first and last name are both
            // empty, which makes the joined name a single space.
            const string strSql = @"SELECT PatientQuotes.PatientQuoteId, 
                            PatientQuotes.QuoteDate, 
                            PatientQuotes.QuoteName,
                            PatientQuotes.QuoteType AS QuoteTypeId, 
                            CASE PatientQuotes.QuoteType
	                            WHEN 0 THEN 'Immediate Sale'
	                            WHEN 1 THEN 'Prepaid Packages'
	                            WHEN 2 THEN 'Surgery'
	                            WHEN 6 THEN 'Membership'
	                            ELSE ''
                            END AS QuoteType, 
                            PatientQuotes.IncomeFacilityId AS LocationId, 
                            IFNULL(Location.Name, '') AS Location,
                            IFNULL(Location.LocationCode, '') AS LocationCode,
                            PatientQuotes.ProductFacilityId AS ProductLocationId, 
                            IFNULL(ProductLocation.Name, '') AS ProductLocation,
                            PatientQuotes.ProviderId, IFNULL(Providers.Provider, '') AS Provider,
                            PatientQuotes.SellerId AS SellerUserId, 
                            IFNULL(IF(CONCAT(SellerUsers.FirstName, ' ', SellerUsers.LastName) != ' ', CONCAT(SellerUsers.FirstName, ' ', SellerUsers.LastName), SellerUsers.UserName), '') AS SellerUser,
                            PatientQuotes.TotalCost,
                            IFNULL((SELECT IFNULL(SUM(TotalDiscount), 0) AS Discount FROM PatientChargeDetail WHERE PatientChargeDetail.BillQuoteFlag = ?billQuoteFlag AND PatientChargeDetail.PatientBillQuoteId = PatientQuotes.PatientQuoteId), 0) AS TotalDiscount,
                            PatientQuotes.TotalTax, PatientQuotes.BalanceDue, PatientQuotes.Comments, PatientQuotes.Locked,
                            PatientQuotes.QuoteActive, PatientQuotes.QuoteExpires, PatientQuotes.PatientTreatmentPlanId
                            FROM PatientQuotes
                            LEFT JOIN ServiceFacilities AS Location ON(Location.ServiceFacilityId = PatientQuotes.IncomeFacilityId)
                            LEFT JOIN ServiceFacilities AS ProductLocation ON(ProductLocation.ServiceFacilityId = PatientQuotes.ProductFacilityId)
                            LEFT JOIN Providers ON(Providers.ProviderId= PatientQuotes.ProviderId)
                            LEFT JOIN Users AS SellerUsers ON(SellerUsers.UserId = PatientQuotes.SellerId)
                            WHERE PatientQuoteId = ?patientQuoteId";
            // The discount subquery sums TotalDiscount over this quote's charge lines with the
            // quote flag, and gives 0 when there are none.
            var vParams = new Dictionary<string, object> 
            { 
                {"?patientQuoteId", nPatientQuoteId},
                {"?billQuoteFlag", BillQuoteFlags.Quote}
            };

            return Client.GetDataSet(strSql, vParams);
        }

        public DataRow GetDiscountReasonIdAndCommentsById(int nPatientQuoteId)
        {
            const string strSql = "SELECT discountreasonid, discountnote FROM PatientQuotes WHERE PatientQuoteId = ?patientquoteid;";
            var colParams = new Dictionary<string, object> { { "?patientquoteid", nPatientQuoteId } };

            return Client.GetDataRow(strSql, colParams);
        }

        /// <summary>
        /// Returns the quote's patient treatment plan id through GetValue&lt;int&gt;.
        /// </summary>
        public int GetPatientTreatmentPlanIdById(int nPatientQuoteId)
        {
            const string strSql = "SELECT patienttreatmentplanid FROM PatientQuotes WHERE PatientQuoteId = ?patientquoteid;";
            var colParams = new Dictionary<string, object> { { "?patientquoteid", nPatientQuoteId } };

            return Client.GetValue<int>(strSql, colParams);
        }

        /// <summary>
        /// Returns a row with the quote's provider and income facility ids.
        /// </summary>
        public DataRow GetProviderIdAndFacilityIdById(int nPatientQuoteId)
        {
            const string strSql = "SELECT providerid, incomefacilityid FROM PatientQuotes WHERE PatientQuoteId = ?patientquoteid;";
            var colParams = new Dictionary<string, object> { { "?patientquoteid", nPatientQuoteId } };

            return Client.GetDataRow(strSql, colParams);
        }

        /// <summary>
        /// Returns the quote's product facility id through GetValue&lt;int&gt;.
        /// </summary>
        public int GetProductFacilityIdById(int nPatientQuoteId)
        {
            const string strSql = "SELECT ProductFacilityId FROM PatientQuotes WHERE PatientQuoteId = ?PatientQuoteId";
            var colParams = new Dictionary<string, object> { { "?PatientQuoteId", nPatientQuoteId } };

            return Client.GetValue<int>(strSql, colParams);
        }

        /// <summary>
        /// Lists a quote's charge lines for display, ordered by charge type and then line id. This
        /// is the same statement as the second table of GetByIdWithDetails.
        /// </summary>
        public DataSet GetItemsByIdForListView(int nPatientQuoteId, int nBillQuoteFlag)
        {
            // Quantities and amounts are formatted to two decimals. tax lists which of the tax1
            // and tax2 flags are set, for example "12" for both or "" for neither. Tag2 and Tag3
            // are 0 for lines without a membership plan.
            const string strSql = @"
                    SELECT 
                        PCHD.patientchargedetailid, 
                        FORMAT(PCHD.quantity, 2) AS quantity,
                        IFNULL(VPCHDD.description, '') AS description, 
                        FORMAT(PCHD.totalprice, 2) AS totalprice,
                        FORMAT(PCHD.totaldiscount, 2) AS totaldiscount,
                        FORMAT(PCHD.totalamount, 2) AS totalamount,
                        CONCAT(IF(PCHD.tax1, '1', ''), IF(PCHD.tax2, '2', '')) AS tax,
                        FORMAT(PCHD.expnumhours * PCHD.quantity, 2) AS totalhourstext,
                        PCHD.chargetypeid,
                        (PCHD.expnumhours * PCHD.quantity) AS totalhours,
                        PCHD.chargetypeid AS Tag1,
                        IFNULL(PatMemPlans.MembershipPlanId, 0) AS Tag2,
                        IFNULL(PatMemPlans.PaymentPlan, 0) AS Tag3
                    FROM patientchargedetail PCHD 
                        LEFT JOIN vpatientchargedetaildescriptions VPCHDD ON (PCHD.patientchargedetailid = VPCHDD.patientchargedetailid) 
                        LEFT JOIN PatientMembershipPlans AS PatMemPlans ON(PatMemPlans.PatientChargeDetailId = PCHD.PatientChargeDetailId)
                    WHERE 
                        PCHD.patientbillquoteid = ?patientquoteid AND PCHD.billquoteflag = ?billquoteflag 
                    ORDER 
                        BY PCHD.chargetypeid, PCHD.patientchargedetailid;";
            var vParams = new Dictionary<string, object>
            {
                {"?patientquoteid", nPatientQuoteId},
                {"?billquoteflag", nBillQuoteFlag}
            };

            return Client.GetDataSet(strSql, vParams);
        }

        /// <summary>
        /// An aggregate with no GROUP BY returns a single row even for a quote with no lines, and
        /// IFNULL turns the empty sums into 0.
        /// </summary>
        private DataRow getTotalsFromPatientChargeDetailById(int nPatientQuoteId, int nBillQuoteFlag)
        {
            const string strSql = "SELECT IFNULL(SUM(taxamount), 0) AS totaltax, IFNULL(SUM(totalamount), 0) AS totalcost FROM patientchargedetail WHERE patientbillquoteid = ?patientquoteid AND billquoteflag = ?billquoteflag;";
            var vParams = new Dictionary<string, object>
            {
                {"?patientquoteid", nPatientQuoteId},
                {"?billquoteflag", nBillQuoteFlag}
            };

            return Client.GetDataRow(strSql, vParams);
        }

        /// <summary>
        /// The balance is computed in SQL from the new totals and the stored credit, deposit and
        /// other amounts, so it stays consistent with what Update writes.
        /// </summary>
        private void updateTotalsById(int nPatientQuoteId, double dTotalCost, double dTotalTax)
        {
            const string strSql = "UPDATE patientquotes SET totalcost = ?totalcost, totaltax = ?totaltax, balancedue = ?totalcost + ?totaltax - consultcredit - deposit - other WHERE patientquoteid = ?patientquoteid;";
            var vParams = new Dictionary<string, object>
            {
                {"?totalcost", dTotalCost},
                {"?totaltax", dTotalTax},
                {"?patientquoteid", nPatientQuoteId}
            };

            Client.Execute(strSql, vParams);
        }

        /// <summary>
        /// Marks a patient's active, non-deleted quotes as inactive once the database date is past
        /// the expiry day. Quotes without a real expiry, a NULL value or a year of 1900 or earlier,
        /// are skipped.
        /// </summary>
        private void updateExpiredAsInactiveByPatientId(int nPatientId)
        {
            const string strSql = "UPDATE PatientQuotes SET QuoteActive = 0 WHERE PatientId = ?PatientId AND QuoteActive = 1 AND IFNULL(YEAR(QuoteExpires), 1900) > 1900 AND CURDATE() > DATE(QuoteExpires) AND DeletedUserId = 0;";
            var vParams = new Dictionary<string, object> { { "?PatientId", nPatientId } };
            
            Client.Execute(strSql, vParams);
        }
       
        /// <summary>
        /// Returns the ids of active, non-deleted quotes whose treatment plan belongs to the
        /// patient and is not deleted. Quotes found only through the PatientId column are not
        /// included.
        /// </summary>
        public int[] GetActivesByPatientId(int nPatientID)
        {
            var list = new List<int>();

            // The ORDER BY fixes the order of the returned ids: newest quote date first, then by
            // name and income facility name.
            string strSql = @"SELECT PatientQuotes.PatientQuoteId FROM PatientQuotes LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId=PatientQuotes.IncomeFacilityId WHERE PatientQuotes.PatientTreatmentPlanId in (Select PatientTreatmentPlanId from PatientTreatmentPlans where PatientId =?patientid and deleteduserid=0) AND DeletedUserId=0 AND PatientQuotes.QuoteActive = 1 ORDER BY PatientQuotes.QuoteActive DESC, PatientQuotes.QuoteDate DESC, PatientQuotes.QuoteName, ServiceFacilities.Name";
            var parameters = new Dictionary<string, object> {{ "?patientid", nPatientID}};

            var QuotesDataSet = Client.GetDataSet(strSql, parameters);

            // An empty result or missing table gives an empty array rather than null.
            if (QuotesDataSet != null && QuotesDataSet.Tables.Count > 0)
            {
                foreach (DataRow dr in QuotesDataSet.Tables[0].Rows)
                    list.Add(Convert.ToInt32(dr["PatientQuoteId"]));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Maps a quote type to the invoice flag used when billing it, and returns -1 for any type
        /// not listed.
        /// </summary>
        public static int GetInvoiceTypeFromQuoteType(QuoteTypes quoteType)
        {
            switch (quoteType)
            {
                case QuoteTypes.ImmediateSale:
                    return BillQuoteFlags.Invoice;
                case QuoteTypes.BillInsurance:
                    return BillQuoteFlags.Invoice_NonMedical;
                case QuoteTypes.Surgery:
                    return BillQuoteFlags.PlasticSurgeryPlan;
                case QuoteTypes.Membership:
                    return BillQuoteFlags.NonMedicalInvoice_Membership;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Adds a sales package to an existing quote: creates the grouping row, copies the
        /// package's lines under it, attaches promotional discounts to those lines, then
        /// recalculates.
        /// </summary>
        public void AddSalesPackage(int nPatientQuoteId, int nSalePackageId, string strComputerName,
            string strComputerUserName)
        {
            var nGroupedSalesPackageId = Client.GroupedSalesPackages.Insert(nPatientQuoteId, nSalePackageId, 0);

            // The two boolean arguments are the reverse of the ones Insert passes when it copies a
            // package for a new quote.
            var colPatientChargeDetailIds = Client.PatientChargeDetail.CopyFromSalesPackageDetails(
                nPatientQuoteId, BillQuoteFlags.Quote, nSalePackageId, nGroupedSalesPackageId, false, true);

            if (colPatientChargeDetailIds.Count > 0)
            {
                //apply discounts also for patient bills and quotes
                Client.PromotionalDiscounts.AddQuoteInvoicePromotionalDiscounts(BillQuoteFlags.Quote,
                    nPatientQuoteId, colPatientChargeDetailIds);
            }

            colPatientChargeDetailIds.Clear();
            colPatientChargeDetailIds = null;

            // No fee rebuild or price reset; only taxes, charge totals and header totals are
            // refreshed to include the new lines.
            Client.PatientQuotes.Calculate(nPatientQuoteId, false, false, false, false, false, false, false, false,
                strComputerName, strComputerUserName);
        }

        /// <summary>
        /// Renames a quote without touching other fields; InsertFromInvoice uses it to rewrite
        /// "Invoice #" names.
        /// </summary>
        public void UpdateQuoteName(int nPatientQuoteId, string strQuoteName)
        {
            const string strSql = "UPDATE patientquotes SET quotename = ?quotename WHERE patientquoteid = ?patientquoteid;";
            var vParams = new Dictionary<string, object>
            {
                {"?quotename", strQuoteName},
                {"?patientquoteid", nPatientQuoteId}
            };

            Client.Execute(strSql, vParams);
        }
        #endregion
    }
}
