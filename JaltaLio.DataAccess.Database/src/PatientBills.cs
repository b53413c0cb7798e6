/*
 * Reads invoice (PatientBills) data for lists, patient screens, totals and warnings, with every
 * query run through Client using named "?" parameters bound from a dictionary. Most methods run
 * one query and hand back the DataSet, DataTable, row or scalar that Client returns.
 * GetInvoicesBalanceDue also reads the current user's stored unselected invoices and clears the
 * "checked" flag on those rows before returning. GetByPatientId builds one multi-table DataSet
 * from its own invoice query plus balances, memberships, icon data and patient data from other
 * Client services. The list queries skip rows whose DeletedUserId is nonzero.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientBills : DataAccessObject, IPatientBills
    {
        // Invoice type ids under the names the charge-detail code gives them (see InvoiceTypes).
        public const int AccountingEstimate = InvoiceTypes.Sale, CashReceipt = InvoiceTypes.SalesPackage;
        // Payment, refund and adjustment invoices and reversing entries are types of their own, beyond the seven
        // and Expense: the items of prepaid (1), surgery (2) and membership (6) invoices stay unreceived when
        // locked, to be redeemed on a later invoice.
        public const int PaymentsRefundsAdjustments = InvoiceTypes.Expense + 1, ReversingEntries = InvoiceTypes.Expense + 2;

        /// <summary>
        /// Lists unlocked, unvoided bills of non-deleted patients, optionally narrowed to the
        /// logged-in user's providers and facilities. Dates come back as mm-dd-yyyy text and cost
        /// as two-decimal text, so those columns are strings for display rather than values to
        /// compute with. Tag1 carries the patient id for the caller.
        /// </summary>
        public DataSet GetOpenInvoices(bool bLimitProviders, bool bLimitFacilities)
        {
            string sPromotionQuoteSQL = "";
            string sUserLimitsSQL = "";
            // The provider and facility limits are independent: with both flags true, both clauses
            // are appended and joined by AND, so a patient must match on main provider and on main
            // facility.
            if (bLimitProviders)
            {
                sUserLimitsSQL = " AND PatientPersonalInfo.MainProviderID IN (SELECT ProviderID FROM UserProviders WHERE UserID = ?currentuserid) ";
            }
            if (bLimitFacilities)
            {
                // Uses += so that this clause is added after the provider clause instead of
                // replacing it.
                sUserLimitsSQL += " AND PatientPersonalInfo.MainFacilityID IN (SELECT ServiceFacilityID FROM UserFacilities WHERE UserID = ?currentuserid2) ";
            }
            // The comma-joined tables in parentheses act as inner joins through the WHERE
            // conditions. In MySQL the parentheses let the LEFT JOIN ON clauses refer to
            // PatientBills. Bills with no facility or provider are kept, and IFNULL shows their
            // names as empty strings.
            string sSQL = @"SELECT 
                            PatientBills.PatientBillId,
                            '' AS spaceTmp,
                            DATE_FORMAT(PatientBills.BillDate,'%m-%d-%Y') AS billdate, 
                            FORMAT(PatientBills.TotalCost, 2) AS totalcost, 
                            CONCAT(Patients.LastName, ', ', Patients.FirstName) AS patientname,
                            DATE_FORMAT(Patients.DOB,'%m-%d-%Y') AS dob, 
                            IFNULL(PatientBills.BillName,'') AS billname, 
                            IFNULL(ServiceFacilities.Name,'') AS facility, 
                            IFNULL(Providers.Provider,'') AS provider, 
                            InvoiceType, 
                            PatientBills.BalanceDue,
                            Patients.patientid as Tag1
                        FROM (PatientBills, Patients, PatientPersonalInfo) 
                            LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId=PatientBills.IncomeFacilityId 
                            LEFT JOIN Providers ON Providers.ProviderId=PatientBills.ProviderId 
                        WHERE Patients.PatientId=PatientBills.PatientId AND PatientBills.DeletedUserId=0 
                            AND Patients.DeletedUserId=0 AND PatientBills.Locked=0 
                            AND PatientBills.Voided=0 AND PatientPersonalInfo.PatientId=Patients.PatientId " + sPromotionQuoteSQL + sUserLimitsSQL +
                            " ORDER BY PatientBills.BillDate, PatientBills.BillName, ServiceFacilities.Name";
            
            // Both names are bound to the logged-in user even when neither limit clause is in the
            // SQL.
            Dictionary<string, object> paramBindings = new Dictionary<string, object>()
            {
                { "?currentuserid", Client.LoggedUserId },
                { "?currentuserid2", Client.LoggedUserId }
            };

            return Client.GetDataSet(sSQL, paramBindings);
        }

        /// <summary>
        /// Returns bills whose balance, rounded to cents, is above zero, each with a "checked"
        /// column. The column starts at 1 and is set to 0 for bills that the current user has
        /// stored as unselected.
        /// </summary>
        public DataSet GetInvoicesBalanceDue(bool bLimitProviders, bool bLimitFacilities)
        {
            // Gets the current user's stored unselected rows, one per bill id, read below through
            // the patientbillid and selected columns.
            DataSet dsUnselected = Client.PatientBillsWithBalanceDue.GetUnselectedByUserId();

            // Keyed by bill id; the marking loop below checks only whether a key is present.
            Dictionary<int, int> dictInvoices = new Dictionary<int, int>();

            // A null DataSet, a DataSet with no tables or an empty table leaves the dictionary
            // empty, so every returned row stays checked.
            if (dsUnselected != null && dsUnselected.Tables.Count > 0 && dsUnselected.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dsUnselected.Tables[0].Rows)
                {
                    // Add throws if the same bill id appears twice in the unselected rows, and
                    // Convert.ToInt32 throws on a DBNull id.
                    dictInvoices.Add(Convert.ToInt32(dr["patientbillid"]), Convert.ToInt32(dr["selected"]));
                }
            }

            string sPromotionQuoteSQL = "";
            string sUserLimitsSQL = "";
            if (bLimitProviders)
            {
                sUserLimitsSQL = " AND PatientPersonalInfo.MainProviderID IN (SELECT ProviderID FROM UserProviders WHERE UserID = ?currentuserid) ";
            }
            if (bLimitFacilities)
            {
                sUserLimitsSQL += " AND PatientPersonalInfo.MainFacilityID IN (SELECT ServiceFacilityID FROM UserFacilities WHERE UserID = ?currentuserid2) ";
            }

            // ROUND(BalanceDue, 2) > 0 leaves out balances such as 0.004, which round to 0.00. The
            // CASE turns type codes 0 to 6 into labels and any other code into an empty string.
            // The facility comes from ProcFacilityId here, not IncomeFacilityId. No Locked or
            // Voided condition is applied, so locked bills with a balance are listed too.
            string sSQL = @"SELECT 
                            Patients.patientid as Tag1,
                            '' AS spaceTmp,
                            DATE_FORMAT(PatientBills.BillDate,'%m-%d-%Y') AS billdate, 
                            FORMAT(PatientBills.TotalCost, 2) AS totalcost, 
                            FORMAT(PatientBills.BalanceDue, 2) AS balancedue, 
                            CONCAT(Patients.LastName, ', ', Patients.FirstName) AS patientname,
                            DATE_FORMAT(Patients.DOB,'%m-%d-%Y') AS dob, 
                            PatientBills.BillName, 
                            IFNULL(ServiceFacilities.Name, '') AS facility, 
                            IFNULL(Providers.Provider, '') AS provider, 
                            CASE PatientBills.InvoiceType
                                WHEN 0 THEN 'Immediate Sale'
                                WHEN 1 THEN 'Prepaid Packages'
                                WHEN 2 THEN 'Surgery'
                                WHEN 3 THEN 'Gift Card'
                                WHEN 4 THEN 'Professional (Insurance)'
                                WHEN 5 THEN 'Institutional (Insurance)'
                                WHEN 6 THEN 'Membership'
                                ELSE ''
                            END AS invoicetype,
                            1 AS checked,
                            PatientBills.PatientBillId
                        FROM (PatientBills, Patients, PatientPersonalInfo) 
                            LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId=PatientBills.ProcFacilityId 
                            LEFT JOIN Providers ON Providers.ProviderId=PatientBills.ProviderId 
                        WHERE Patients.PatientId=PatientBills.PatientId AND PatientBills.DeletedUserId=0 AND Patients.DeletedUserId=0 AND ROUND(PatientBills.BalanceDue, 2) > 0 AND PatientPersonalInfo.PatientId=Patients.PatientId " + sPromotionQuoteSQL + sUserLimitsSQL +
                        " ORDER BY PatientBills.BillDate, PatientBills.BillName, ServiceFacilities.Name";

            Dictionary<string, object> paramBindings = new Dictionary<string, object>()
            {
                { "?currentuserid", Client.LoggedUserId },
                { "?currentuserid2", Client.LoggedUserId }
            };
            // The same filter bindings as GetOpenInvoices: both names are set to the logged-in
            // user.
            DataSet dsInvoices = Client.GetDataSet(sSQL, paramBindings);

            // Rows are marked only when both the invoice result and the unselected dictionary have
            // entries.
            if (dsInvoices != null && dsInvoices.Tables.Count > 0 && dsInvoices.Tables[0].Rows.Count > 0 && dictInvoices.Count > 0)
            {
                int nSelectedId = 0;
                foreach (DataRow dr in dsInvoices.Tables[0].Rows)
                {
                    // The SQL returns PatientBillId last, and it is the key matched against the
                    // stored selections.
                    nSelectedId = Convert.ToInt32(dr["PatientBillId"]);
                    if (dictInvoices.ContainsKey(nSelectedId))
                    {
                        // Unchecks the row in place. Example: if the stored selections hold bill
                        // 57 and the query returns bills 57 and 60, bill 57 gets checked = 0 and
                        // bill 60 keeps 1.
                        dr["checked"] = 0;
                    }
                }
            }

            return dsInvoices;
        }

        /// <summary>
        /// Builds the patient's invoice screen data as one DataSet. It holds the invoice list
        /// ("PatientBills"), the active memberships, a one-row totals table, the icon data tables,
        /// the patient's membership-code data and the Cherry patient data.
        /// bAwardPointsForInsuranceInvoices is passed through to the balance and icon queries, and
        /// bHideNonInsuranceInvoices narrows only the invoice list.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, bool bHideNonInsuranceInvoices , bool bAwardPointsForInsuranceInvoices)
        {
            // Discount sums TotalDiscount over the bill's charge lines with BillQuoteFlag 0.
            // adjustmentandwriteoffs adds units times amount over the adjustments on the bill's
            // non-deleted payments, plus non-deleted payments whose type and method labels are
            // both 'Write-Off'. Example: one adjustment of 2 units at 15.00 and a 20.00 write-off
            // give "50.00". Each subquery is wrapped in IFNULL so that a bill with none of these
            // rows shows 0.
            string sSQL = @"SELECT 
                            PatientBills.PatientBillId,
                            PatientBills.BillDate, 
                            PatientBills.BillName, 
                            IFNULL(ServiceFacilities.Name,'') AS facility, 
                            IFNULL(Providers.Provider,'') AS provider, 
                            FORMAT(PatientBills.TotalCost, 2) AS totalcost, 
                            FORMAT(PatientBills.TotalPaid, 2) AS totalpaid, 
                            FORMAT(PatientBills.Gratuity, 2) AS Gratuity, 
                            FORMAT(PatientBills.BalanceDue, 2) AS balancedue, 
                            FORMAT(PatientBills.CreditBalance, 2) AS creditbalance, 
                            FORMAT(
                                IFNULL((SELECT IFNULL(SUM(TotalDiscount), 0) AS Discount 
                                    FROM PatientChargeDetail WHERE PatientChargeDetail.BillQuoteFlag = 0 AND PatientChargeDetail.PatientBillQuoteId = PatientBills.PatientBillId ), 0) 
                            , 2) AS Discount,
                            FORMAT(
                                IFNULL((
                                    SELECT
                                        IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0) AS Ajustment
                                    FROM PatientBillPaymentDetailAdjustments 
                                    INNER JOIN patientbillpayments ON (
                                        PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpayments.patientbillpaymentid 
                                        AND patientbillpayments.deleteduserid = 0 )
                                    INNER JOIN PatientChargeDetail ON (
                                        PatientBillPaymentDetailAdjustments.patientchargedetailid = PatientChargeDetail.patientchargedetailid)
                                    WHERE patientbillpayments.patientbillid = PatientBills.PatientBillId ), 
                                    0) 
                                +
                                IFNULL(
                                    (
                                        SELECT
                                            IFNULL(SUM(Amount), 0) AS SumWriteOffs
                                        FROM
                                            PatientBillPayments
                                        INNER JOIN PaymentTypes ON PatientBillPayments.PaymentTypeId = PaymentTypes.PaymentTypeId AND PaymentTypes.Label = 'Write-Off'
                                        INNER JOIN PaymentMethods ON PatientBillPayments.PaymentMethodId = PaymentMethods.PaymentMethodId AND PaymentMethods.Label = 'Write-Off'
                                        WHERE
                                            PatientBillPayments.PatientBillId = PatientBills.PatientBillId AND
                                            PatientBillPayments.DeletedUserId = 0
                                    ), 0) 
                            , 2) AS adjustmentandwriteoffs,
                            FORMAT(PatientBills.TotalTax, 2) AS totaltax, 
                            FORMAT(PatientBills.PatientBillId, 0) AS PatientBillIdstring, 
                            PatientBills.LockedUserId, 
                            PatientBills.InvoiceType, 
                            Voided,
                            PatientBills.CreditBalance AS Tag7,
                            IF(IFNULL((SELECT COUNT(pcd.PatientChargeDetailId) FROM PatientChargeDetail AS pcd WHERE pcd.PatientBillQuoteId = PatientBills.PatientBillId AND pcd.BillQuoteFlag = 0 AND pcd.Chargetypeid = ?ChargeTypeProduct AND (pcd.PatientBillPaymentId = 0 OR (pcd.PatientBillPaymentId != 0 AND pcd.AddBackInventory) OR IFNULL(pcd.RefundTrade, 0) = 1) GROUP BY pcd.patientbillquoteid), 0) > 0, 1, 0) AS Tag8,
                            IF(IFNULL((SELECT COUNT(pcd.PatientChargeDetailId) FROM PatientChargeDetail AS pcd WHERE pcd.PatientBillQuoteId = PatientBills.PatientBillId AND pcd.BillQuoteFlag = 0 AND pcd.Received = 0), 0) > 0, 1, 0) AS Tag9,
                            IF(IFNULL((SELECT COUNT(pcd.PatientChargeDetailId) FROM PatientChargeDetail AS pcd WHERE pcd.PatientBillQuoteId = PatientBills.PatientBillId AND pcd.BillQuoteFlag = 0 AND pcd.ProcedureProductId > 0 AND pcd.ChargeTypeId = ?ChargeTypeProduct AND pcd.Received = 1), 0) > 0, 1, 0) AS Tag10,
                            IF(IFNULL((SELECT COUNT(PatientCreditDetail.PatientCreditDetailId) FROM PatientCreditDetail WHERE PatientCreditDetail.PatientBillId = PatientBills.PatientBillId AND PatientCreditDetail.Amount != 0 AND PatientCreditDetail.DeletedUserId = 0 AND PatientCreditDetail.PatientBillIdApplied != PatientBills.PatientBillId), 0) > 0, 1, 0) AS Tag11,
                            IFNULL((SELECT PatMemPlan.Id FROM PatientMembershipPlans AS PatMemPlan WHERE PatMemPlan.PatientChargeDetailId = (SELECT pcd.PatientChargeDetailId FROM PatientChargeDetail AS pcd WHERE pcd.BillQuoteFlag = ?BillFlag AND pcd.PatientBillQuoteId = PatientBills.PatientBillId AND pcd.ChargeTypeId = ?ChargeTypeMembership LIMIT 1)), 0) AS Tag12,
                            (SELECT IFNULL(SUM(PatCredDet.Amount),0) FROM PatientCreditDetail AS PatCredDet WHERE PatCredDet.PatientBillId = PatientBills.PatientBillId AND PatCredDet.DeletedUserId = 0) AS Tag13,
                            IFNULL((SELECT PatMemPlan.Active FROM PatientMembershipPlans AS PatMemPlan WHERE PatMemPlan.PatientChargeDetailId = (SELECT pcd.PatientChargeDetailId FROM PatientChargeDetail AS pcd WHERE pcd.BillQuoteFlag = ?BillFlag AND pcd.PatientBillQuoteId = PatientBills.PatientBillId AND pcd.ChargeTypeId = ?ChargeTypeMembership LIMIT 1)), 0) AS Tag14,
                            IF(IFNULL((SELECT COUNT(pcd.PatientChargeDetailId) FROM PatientChargeDetail AS pcd WHERE pcd.PatientBillQuoteId = PatientBills.PatientBillId AND pcd.BillQuoteFlag = 0 AND pcd.Chargetypeid = ?ChargeTypeProcedure AND (pcd.PatientBillPaymentId = 0 OR IFNULL(pcd.RefundTrade, 0) = 1) GROUP BY pcd.patientbillquoteid), 0) > 0, 1, 0) AS Tag15,
                            0 AS Tag16
                        FROM PatientBills 
                            LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId=PatientBills.IncomeFacilityId 
                            LEFT JOIN Providers ON Providers.ProviderId=PatientBills.ProviderId 
                        WHERE PatientBills.PatientId=?patientid 
                                AND PatientBills.DeletedUserId=0 ";
            // Types 4 and 5 are the professional and institutional insurance invoices named in the
            // CASE labels of the other queries.
            if (bHideNonInsuranceInvoices)
            {
                sSQL += " AND PatientBills.InvoiceType IN(4, 5) ";
            }
            // DATE() drops the time, so bills from the same day are ordered by highest bill id
            // first rather than by time of day.
            sSQL += " ORDER BY DATE(PatientBills.BillDate) DESC, PatientBills.PatientBillId DESC, PatientBills.BillName, ServiceFacilities.Name ";

            // The Tag8 and Tag10 subqueries use the product charge type and Tag15 uses the
            // procedure type. These Tag subqueries, and Tag9, turn a count into 1 or 0, and IFNULL
            // makes a grouped subquery that returns no row count as 0. Tag8 flags product lines
            // that are unpaid, paid with AddBackInventory, or refund-trades. Tag9 flags any
            // unreceived line, Tag10 received product lines with a ProcedureProductId, and Tag15
            // unpaid or refund-trade procedure lines. Tag12 and Tag14 read the plan id and Active
            // flag for the bill's membership line, giving 0 when there is none.
            Dictionary<string, object> paramBindings = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                {"?ChargeTypeProduct", ChargeTypes.Product},
                {"?BillFlag", BillQuoteFlags.Bill },
                {"?ChargeTypeMembership", ChargeTypes.Membership },
                {"?ChargeTypeProcedure", ChargeTypes.Procedure }
            };

            // AddDataTables puts each result into the set under the name given; the icon tables
            // below are added without a name argument.
            var objects = new DataSet();
            objects.AddDataTables(Client.GetDataTable(sSQL, paramBindings), "PatientBills");
            objects.AddDataTables(Client.PatientMembershipPlans.GetActiveByPatientId(nPatientId), "PatientActiveMemberships");

            // The four balances stay 0 when GetPatientBalancesByPatientId returns no row.
            double nPatientBalance = 0;
            double nInsuranceBalance = 0;
            double nTotalBalance = 0;
            double nPatientCreditBalance = 0;
            // The false argument is passed through to GetPatientBalancesByPatientId.
            DataRow drBalances = Client.PatientBills.GetPatientBalancesByPatientId(nPatientId, false , bAwardPointsForInsuranceInvoices);
            if (drBalances != null)
            {
                nPatientBalance = Convert.ToDouble(drBalances["PatientBalance"]);
                nInsuranceBalance = Convert.ToDouble(drBalances["InsuranceBalance"]);
                nTotalBalance = Convert.ToDouble(drBalances["TotalBalance"]);
                nPatientCreditBalance = Convert.ToDouble(drBalances["CreditBalance"]);
            }
            // The anonymous object's property names become the columns of the one-row
            // "AllInvoicesTotals" table through ToDataRow. It also carries lifetime payments and
            // the earliest bill date, each fetched by its own call.
            var totalsData = new
            {
                BalanceDue = nPatientBalance,
                InsuranceBalanceDue = nInsuranceBalance,
                TotalBalanceDue = nTotalBalance,
                CreditBalance = nPatientCreditBalance,
                LifeTimePayments = Client.PatientBillPayments.GetPatientLifetimeByPatientId(nPatientId),
                EarliestServiceDate = Client.PatientBills.GetEarliestBillDateByPtientId(nPatientId)
            };

            objects.AddDataTables(totalsData.ToDataRow(), "AllInvoicesTotals");
            objects.AddDataTables(Client.Patients.GetDataForMainWindowIcons(nPatientId, 0, 0, bAwardPointsForInsuranceInvoices, false, false, false, false, false, false, true));
            objects.AddDataTables(Client.Patients.GetDataToUpdateMembershipCodeTextById(nPatientId), "Patient");
            objects.AddDataTables(Client.Cherry.GetCherryPatient(nPatientId), "CherryPatients");

            return objects;
        }

        /// <summary>
        /// Lists bills that still matter before a patient is deleted: non-deleted, non-voided bills
        /// that have a balance due, or that have payments and at least one unreceived charge line
        /// with the caller's flag. Example: TotalPaid 100.00, BalanceDue 0 and one unreceived line
        /// puts the bill in the list. The column aliases contain spaces, so the table's column
        /// names are the display headings.
        /// </summary>
        public DataTable GetOpenInvoicesForDeletePatientWarning(int nPatientId, int nBillFlag)
        {
            string sSQL = @"SELECT PtBills.BillDate AS 'Invoice Date', PtBills.BillName AS 'Invoice Name', PtBills.PatientBillId AS 'Invoice Number', PtBills.BalanceDue AS 'Balance Due'
                                FROM PatientBills AS PtBills 
                                WHERE PtBills.PatientId = ?PatientId AND PtBills.DeletedUserId = 0 AND PtBills.Voided = 0 
                                AND 
                                (
                                    PtBills.BalanceDue > 0 OR 
                                    (
                                        PtBills.TotalPaid > 0 
                                        AND 
                                        (
                                            (
                                                SELECT COUNT(Pcd.PatientChargeDetailId) FROM PatientChargeDetail AS Pcd WHERE Pcd.PatientBillQuoteId = PtBills.PatientBillId AND Pcd.BillQuoteFlag = ?BillFlag AND Pcd.Received = 0
                                            )
                                            > 0
                                        )
                                    )
                                )";

            Dictionary<string, object> paramBindings = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?BillFlag", nBillFlag }
            };

            return Client.GetDataTable(sSQL, paramBindings);
        }

        /// <summary>
        /// Returns every non-deleted, non-voided bill of the patient, with no condition on balance
        /// or lines, under the same display headings as the open-invoice warning.
        /// </summary>
        public DataTable GetClosedInvoicesForDeletePatientWarning(int nPatientId)
        {
            string sSQL = @"SELECT PtBills.BillDate AS 'Invoice Date', PtBills.BillName AS 'Invoice Name', PtBills.PatientBillId AS 'Invoice Number', PtBills.BalanceDue AS 'Balance Due'
                            FROM PatientBills AS PtBills 
                            WHERE PtBills.PatientId = ?PatientId AND PtBills.DeletedUserId = 0 AND PtBills.Voided = 0";

            Dictionary<string, object> paramBindings = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataTable(sSQL, paramBindings);
        }

        /// <summary>
        /// Returns one bill's totals and labels by id, whatever its deleted, voided or locked
        /// state. Location and product location are two aliases of ServiceFacilities joined on
        /// different ids.
        /// </summary>
        public DataSet GetTotalsById(int nPatientBillId)
        {
            // SellerUser uses "First Last" unless both names are empty, in which case CONCAT gives
            // " " and the user name is used. When no seller row joins, the CONCAT is NULL, the
            // comparison is NULL, IF takes the user-name branch, which is also NULL, and IFNULL
            // returns ''. TotalDiscount is summed from the bill's lines with BillQuoteFlag 0, as
            // in GetByPatientId.
            string sSQL = @"SELECT PatientBills.PatientBillId, 
                            PatientBills.PatientId, 
                            PatientBills.BillDate, 
                            PatientBills.BillName,
	                        PatientBills.InvoiceType AS InvoiceTypeId, 
	                        CASE PatientBills.InvoiceType
                                WHEN 0 THEN 'Immediate Sale'
                                WHEN 1 THEN 'Prepaid Packages'
                                WHEN 2 THEN 'Surgery'
                                WHEN 3 THEN 'Gift Card'
                                WHEN 4 THEN 'Professional (Insurance)'
                                WHEN 5 THEN 'Institutional (Insurance)'
                                WHEN 6 THEN 'Membership'
                                ELSE ''
                            END AS InvoiceType, 
	                        PatientBills.IncomeFacilityId AS LocationId, 
                            IFNULL(Location.Name, '') AS Location,
                            IFNULL(Location.LocationCode, '') AS LocationCode,
                            PatientBills.ProductFacilityId AS ProductLocationId, 
                            IFNULL(ProductLocation.Name, '') AS ProductLocation,
                            PatientBills.ProviderId, IFNULL(Providers.Provider, '') AS Provider,
                            PatientBills.SellerId AS SellerUserId, 
                            IFNULL(IF(CONCAT(SellerUsers.FirstName, ' ', SellerUsers.LastName) != ' ', CONCAT(SellerUsers.FirstName, ' ', SellerUsers.LastName), SellerUsers.UserName), '') AS SellerUser,
                            PatientBills.TotalCost,
	                        IFNULL((SELECT IFNULL(SUM(TotalDiscount), 0) AS Discount FROM PatientChargeDetail WHERE PatientChargeDetail.BillQuoteFlag = 0 AND PatientChargeDetail.PatientBillQuoteId = PatientBills.PatientBillId), 0) AS TotalDiscount,
                            PatientBills.TotalTax, PatientBills.TotalPaid, PatientBills.BalanceDue, PatientBills.CreditBalance, PatientBills.Gratuity, PatientBills.Comments, PatientBills.Locked
                        FROM PatientBills
                        LEFT JOIN ServiceFacilities AS Location ON(Location.ServiceFacilityId = PatientBills.IncomeFacilityId)
                        LEFT JOIN ServiceFacilities AS ProductLocation ON(ProductLocation.ServiceFacilityId = PatientBills.ProductFacilityId)
                        LEFT JOIN Providers ON(Providers.ProviderId= PatientBills.ProviderId)
                        LEFT JOIN Users AS SellerUsers ON(SellerUsers.UserId = PatientBills.SellerId)
                        WHERE PatientBillId = ?PatientBillId
                        ";
            Dictionary<string, object> paramBindings = new Dictionary<string, object>
            {
                { "?PatientBillId", nPatientBillId }
            };

            return Client.GetDataSet(sSQL, paramBindings);
        }

        /// <summary>
        /// Reads only the fields needed when a payment is applied: the balance due and the gratuity
        /// of one bill.
        /// </summary>
        public DataSet GetForBillingPaymentAppliedById(int nPatientBillId)
        {
            string sSQL = @"SELECT PatientBills.PatientBillId, 
                            PatientBills.BalanceDue, 
                            PatientBills.Gratuity 
                        FROM PatientBills 
                        WHERE PatientBillId = ?PatientBillId";
            Dictionary<string, object> paramBindings = new Dictionary<string, object>
            {
                { "?PatientBillId", nPatientBillId }
            };

            return Client.GetDataSet(sSQL, paramBindings);
        }

        /// <summary>
        /// The name and count columns have no aliases, so callers have to read them by position.
        /// The last column counts the bill's unreceived lines with BillQuoteFlag 0. Only bills
        /// whose balance rounds to at least 0.01 are returned, newest date first.
        /// </summary>
        public DataSet GetTotalsByPatientId(int nPatientId)
        {
            string strsql = "SELECT PatientBills.PatientBillId, PatientBills.BillDate, PatientBills.BillName, IFNULL(ServiceFacilities.Name,''), IFNULL(Providers.Provider,''), PatientBills.TotalCost, PatientBills.TotalPaid, PatientBills.BalanceDue, PatientBills.CreditBalance, PatientBills.TotalTax, PatientBills.LockedUserId, PatientBills.InvoiceType, IFNULL((SELECT COUNT(*) FROM PatientChargeDetail WHERE PatientChargeDetail.PatientBillQuoteId = PatientBills.PatientBillId AND BillQuoteFlag = 0 AND Received = 0), 0) FROM PatientBills LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId=PatientBills.IncomeFacilityId LEFT JOIN Providers ON Providers.ProviderId=PatientBills.ProviderId WHERE PatientBills.PatientId=?patientid AND PatientBills.DeletedUserId=0 AND ROUND(PatientBills.BalanceDue, 2) > 0 ORDER BY PatientBills.BillDate DESC, PatientBills.BillName, ServiceFacilities.Name;";

            Dictionary<string, object> paramBindings = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(strsql, paramBindings);
        }

        /// <summary>
        /// Lists the patient's non-deleted bills linked to one precertification record, newest
        /// first; both ids must match.
        /// </summary>
        public DataSet GetPrecertification(int nPatientId, int nPatientPrecertificationId)
        {
            string strsql = @"SELECT PatientBills.PatientBillId,  PatientBills.BillDate, PatientBills.BillName, PatientBills.BalanceDue
                            FROM PatientBills 
                            WHERE PatientBills.PatientId=?patientid AND PatientBills.DeletedUserId=0 AND patientprecertificationid = ?patientprecertificationid
                            ORDER BY PatientBills.BillDate DESC, PatientBills.BillName;";

            Dictionary<string, object> paramBindings = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?patientprecertificationid", nPatientPrecertificationId }
            };

            return Client.GetDataSet(strsql, paramBindings);
        }

        /// <summary>
        /// Finds bills that bought a membership plan in the chain sharing one original plan id and
        /// whose paid amount is above the value already received. Unearned is Paid minus Received.
        /// Example: Paid 300 and Received 120 gives Unearned 180, while Paid 100 and Received 100
        /// gives 0 and is dropped by HAVING. Refund and Forfeit start as false on each row.
        /// </summary>
        public DataTable GetWithUnearnedIncomeByOriginalPatientMembershipPlanId(int nOriginalPatientMembershipPlanId)
        {
            // GROUP BY collapses the join rows of a bill with several membership lines into one
            // row, and Received is a correlated subquery per bill, so the extra join rows do not
            // add to it. Received counts lines that are received or forfeited, excluding traded
            // and refund-trade lines. Lines linked to a payment count without tax and the rest
            // with tax. A line pointing to a refunded line counts only if that line was received.
            string sSQL = @"SELECT
                                    Invoices.*,
                                    IF(Paid > Received, Paid - Received, 0) AS Unearned,
                                    false AS Refund,
                                    false AS Forfeit
                                FROM
                                (
                                    SELECT 
                                        Pb.PatientBillId AS InvoiceNumber,
                                        Pb.BillDate AS InvoiceDate,
                                        Pb.TotalCost AS Net,
                                        Pb.TotalPaid AS Paid,
                                        Pb.BalanceDue AS BalanceDue,
                                        IFNULL((
                                            SELECT 
                                                SUM(IF(Item.PatientBillPaymentId > 0 OR Item.PatientBillPaymentIdDetail > 0, Item.TotalAmount, Item.TotalAmount + Item.TaxAmount)) 
                                            FROM PatientChargeDetail AS Item
                                            LEFT JOIN PatientChargeDetail AS RefundedItem ON(Item.PatientBillPaymentIdDetail = RefundedItem.PatientChargeDetailId)
                                            WHERE Item.BillQuoteFlag = ?BillFlag 
                                                AND Item.PatientBillQuoteId = Pb.PatientBillId
                                                AND (Item.Received = 1 OR IFNULL(Item.Forfeited, 0) = 1)
                                                AND IFNULL(Item.Traded, 0) = 0
                                                AND IFNULL(Item.RefundTrade, 0) = 0
                                                AND IF(IFNULL(RefundedItem.PatientChargeDetailId, 0) > 0, IFNULL(RefundedItem.Received, 0) = 1, 1=1)
                                        ), 0) AS Received
                                    FROM 
                                        PatientBills AS Pb 
                                        INNER JOIN PatientChargeDetail AS Pcd ON(Pb.PatientBillId = Pcd.PatientBillQuoteId AND Pcd.BillQuoteFlag = ?BillFlag)
                                        INNER JOIN PatientMembershipPlans AS PatMemPlans ON(PatMemPlans.Id = Pcd.PatientMembershipPlanId)
                                    WHERE 
                                        PatMemPlans.OriginalPatientMembershipPlanId = ?OriginalPatientMembershipPlanId
                                        AND Pb.DeletedUserId = 0
                                        AND Pb.Voided = 0
                                    GROUP BY
                                        Pb.PatientBillId
                                ) AS Invoices
                                HAVING
                                    Unearned > 0
                               ";

            // The bill flag is used both in the join and in the Received subquery, so both look at
            // the same kind of charge lines.
            Dictionary<string, object> paramBindings = new Dictionary<string, object>
            {
                { "?BillFlag", BillQuoteFlags.Bill },
                { "?OriginalPatientMembershipPlanId", nOriginalPatientMembershipPlanId }
            };

            return Client.GetDataTable(sSQL, paramBindings);
        }

        /// <summary>
        /// Looks up the patient id of one bill by id, with no deleted or voided filter, and
        /// converts it to int through Client.GetValue.
        /// </summary>
        public int GetPatientIdById(int nPatientBillId)
        {
            string strsql = @"SELECT PatientId FROM PatientBills WHERE PatientBillId = ?patientbillid;";

            Dictionary<string, object> paramBindings = new Dictionary<string, object>()
            {
                { "?patientbillid", nPatientBillId }
            };

            return Client.GetValue<int>(strsql, paramBindings);
        }

        /// <summary>
        /// Runs the same lookup as GetPatientIdById but returns the row as Client.GetDataRow gives
        /// it, not a converted value.
        /// </summary>
        public DataRow GetPatientIdByIdDataRow(int nPatientBillId)
        {
            string strsql = @"SELECT PatientId FROM PatientBills WHERE PatientBillId = ?patientbillid;";

            Dictionary<string, object> paramBindings = new Dictionary<string, object>()
            {
                { "?patientbillid", nPatientBillId }
            };

            return Client.GetDataRow(strsql, paramBindings);
        }

        /// <summary>
        /// Returns the bill's income facility, the id that the list queries join as the facility
        /// and GetTotalsById returns as LocationId.
        /// </summary>
        public int GetIncomeFacilityIdById(int nPatientBillId)
        {
            string strsql = @"SELECT IncomeFacilityId FROM PatientBills WHERE PatientBillId = ?patientbillid;";

            Dictionary<string, object> paramBindings = new Dictionary<string, object>()
            {
                { "?patientbillid", nPatientBillId }
            };

            return Client.GetValue<int>(strsql, paramBindings);
        }

        /// <summary>
        /// Runs the same lookup as GetIncomeFacilityIdById but returns the row from
        /// Client.GetDataRow rather than a converted int.
        /// </summary>
        public DataRow GetIncomeFacilityIdDataRowById(int nPatientBillId)
        {
            string strSQL = @"SELECT IncomeFacilityId FROM PatientBills WHERE PatientBillId = ?PatientBillId";

            Dictionary<string, object> paramBindings = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId }
            };

            return Client.GetDataRow(strSQL, paramBindings);
        }
    }
}
