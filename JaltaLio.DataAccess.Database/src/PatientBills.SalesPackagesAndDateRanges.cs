/*
 * Handles billing work on patient bills: marking claims as printed, choosing the provider and
 * facilities for a new bill, spreading unearned income over added charge lines, adding sales
 * packages, gathering gift card and claim print data, and running raw MySQL queries over bills and
 * charge details. Most methods go through the shared Client object, calling other data-access
 * members and then Client.PatientBills.Calculate to recompute totals after lines are added. Query
 * methods build parameter dictionaries keyed by placeholder name and pass them with the SQL text
 * to Client.GetDataSet or Client.GetDataRow. Multi-part results are built into one DataSet with
 * AddDataTables, and callers look up each table by the name it was given.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientBills : DataAccessObject, IPatientBills
    {
        /// <summary>
        /// Adds a print entry to claim processing for each bill found, then sets the claim result
        /// and the sent status for the ids in the list.
        /// </summary>
        public void MarkClaimsAsPrinted(List<int> lstPatientBillIds)
        {
            DataSet dsBills = getByIds(lstPatientBillIds);

            // Guards against a missing dataset or a dataset with no rows; in that case no
            // processing rows are added, yet the two updates below still run for all the given
            // ids.
            if (dsBills != null && dsBills.Tables.Count > 0 && dsBills.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in dsBills.Tables[0].Rows)
                {
                    int nPatientBillId = Convert.ToInt32(row["PatientBillId"]);
                    int nPatientInsuranceId = Convert.ToInt32(row["PatientInsuranceId"]);
                    double dTotalCost = Convert.ToDouble(row["totalcost"]);

                    // Each bill gets one processing row with status "Success" and action "Print",
                    // carrying the insurance id and total cost read from its fetched row.
                    Client.PatientBillsClaimProcessing.Insert(nPatientBillId, nPatientInsuranceId, dTotalCost, "Success", 0, "", "", "Print", "");
                }
            }

            // These updates are keyed by the caller's id list, not by the rows fetched above, so
            // ids without a bill row are still passed on.
            UpdateClaimResult1ByIds(lstPatientBillIds, "Printed");
            MarkClaimAsSentByIds(lstPatientBillIds);
        }

        /// <summary>
        /// Picks the provider, service location and product location for a bill in falling order of
        /// preference: the appointment, then the patient's main provider or facility, then the
        /// global defaults. Each out value starts at -1 and anything below 1 counts as unset, so
        /// each later step only fills what earlier steps left empty.
        /// </summary>
        public void GetPatientBillQuoteProviderAndFacility(int nPatientId, DateTime dtDate, int nPatientAppointmentId, out int nProviderId, out int nLocationId, out int nProductLocationId)
        {
            nProviderId = -1;
            nLocationId = -1;
            nProductLocationId = -1;

            bool bDefaultProviderFromAppt = false;
            bool bDefaultFacilityFromAppt = false;
            int nDefaultProviderId = 0;
            int nDefaultFacilityId = 0;
            int? nDefaultProductFacilityId = null;

            // Without a defaults row, both appointment flags stay false, the default provider and
            // facility stay 0, and the default product facility stays null, which later hands the
            // product location to GetFirstWithInventory.
            DataRow drDefaultValues = Client.GlobalSettings.GetDefaultValues();
            if (drDefaultValues != null)
            {
                bDefaultProviderFromAppt = Convert.ToBoolean(drDefaultValues["DefaultProviderFromAppt"]);
                bDefaultFacilityFromAppt = Convert.ToBoolean(drDefaultValues["DefaultFacilityFromAppt"]);
                nDefaultProviderId = Convert.ToInt32(drDefaultValues["DefaultProviderId"]);
                nDefaultFacilityId = Convert.ToInt32(drDefaultValues["DefaultFacilityId"]);
                // Convert.ToInt32 always yields a number here, so HasValue below is false only
                // when no defaults row was read.
                nDefaultProductFacilityId = Convert.ToInt32(drDefaultValues["DefaultProductFacilityId"]);
            }

            // Get from appointment id
            if (nPatientAppointmentId > 0)
            {
                if (bDefaultProviderFromAppt)
                {
                    string strProvider = Client.PatientAppointments.GetProviderById(nPatientAppointmentId, true);
                    nProviderId = Client.Providers.GetIdByName(strProvider);
                }

                if (bDefaultFacilityFromAppt)
                {
                    string strFacility = Client.PatientAppointments.GetFacilityById(nPatientAppointmentId, true);
                    // The same facility name is looked up twice, differing only in the last
                    // argument, to fill the service location and the product location separately.
                    nLocationId = Client.ServiceFacilities.GetIdByName(strFacility, false, false);
                    nProductLocationId = Client.ServiceFacilities.GetIdByName(strFacility, false, true);
                }
            }
            else
            {
                //Check if appointments for the day
                DataTable dtAppointments = Client.PatientAppointments.GetByPatientIdAndApptDate(nPatientId, dtDate);

                // Only a day with exactly one appointment is used. With zero, or two or more,
                // appointments on dtDate nothing is taken, and provider and facility fall through
                // to the patient's main values.
                if (dtAppointments != null && dtAppointments.Rows.Count == 1)
                {
                    //Use appointment from that day
                    if (bDefaultProviderFromAppt)
                    {
                        string strProvider = Convert.ToString(dtAppointments.Rows[0]["Provider"]);
                        nProviderId = Client.Providers.GetIdByName(strProvider);
                    }

                    if (bDefaultFacilityFromAppt)
                    {
                        string strFacility = Convert.ToString(dtAppointments.Rows[0]["Facility"]);
                        nLocationId = Client.ServiceFacilities.GetIdByName(strFacility, false, false);
                        nProductLocationId = Client.ServiceFacilities.GetIdByName(strFacility, false, true);
                    }
                }
            }

            // Provider
            if (nProviderId < 1)
            {
                //Use patient's main provider if has
                nProviderId = Client.PatientPersonalInfo.GetMainProviderIdByPatientId(nPatientId);
            }

            // Reached when the main provider lookup also gave a value below 1; if no defaults row
            // was read, the provider ends as 0.
            if (nProviderId < 1)
            {
                //Use default provider
                nProviderId = nDefaultProviderId;
            }

            //Facility
            if (nLocationId < 1)
            {
                int nMainFacilityId = Client.PatientPersonalInfo.GetMainFacilityIdByPatientId(nPatientId);
                // The main facility is used only when this returns a row whose Disabled is false.
                // Its Inventory flag then decides whether it also becomes the product location.
                DataRow drDisabledInventory = Client.ServiceFacilities.GetDisabledInventoryById(nMainFacilityId);

                if (drDisabledInventory != null && !Convert.ToBoolean(drDisabledInventory["Disabled"]))
                {
                    nLocationId = nMainFacilityId;

                    if (Convert.ToBoolean(drDisabledInventory["Inventory"]))
                    {
                        nProductLocationId = nMainFacilityId;
                    }
                }
            }

            // Use default facility
            if (nLocationId < 1)
            {
                // This can still be 0 when no defaults row exists, and no later fallback applies
                // to the service location.
                nLocationId = nDefaultFacilityId;
            }

            // Use default product facility
            if (nProductLocationId < 1)
            {
                // Example: a defaults row with DefaultProductFacilityId 3 and no product location
                // from the appointment or main facility gives 3. With no defaults row,
                // GetFirstWithInventory decides.
                if (nDefaultProductFacilityId.HasValue)
                {
                    nProductLocationId = nDefaultProductFacilityId.Value;
                }
                else
                {
                    nProductLocationId = Client.ServiceFacilities.GetFirstWithInventory();
                }
            }
        }

        /// <summary>
        /// Spreads an unearned income amount over the given charge lines in list order, asking
        /// PatientBillPayments to apply it to each line and carrying the rest forward.
        /// </summary>
        public void ApplyUnearnedIncomeToPaymentsByItems(int nPatientBillId, List<int> lstPatientChargeDetails, double dUnearnedIncome, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            double dLeftToApply = dUnearnedIncome;

            foreach (int nPatientChargeDetailId in lstPatientChargeDetails)
            {
                //Recalculates total cost
                Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);

                double dCostToApply = Client.PatientChargeDetail.GetTotalAmountById(nPatientChargeDetailId);

                // Apply to payments
                Client.PatientBillPayments.AddUnearnedIncomeToNewAddedProcedure(nPatientBillId, nPatientChargeDetailId, dCostToApply, dLeftToApply);

                // Example: 100 to apply over lines costing 60 and 50 leaves 40 after the first
                // line. The second line is offered 40, the remainder drops to 0 and the loop
                // stops. A line equal to the remainder also brings it to 0.
                if (dLeftToApply > dCostToApply)
                {
                    dLeftToApply = dLeftToApply - dCostToApply;
                }
                else
                {
                    dLeftToApply = 0;
                }

                // Nothing else to apply to a payment. Exit loop.
                if (dLeftToApply <= 0)
                {
                    // With a starting amount of 0 the first line is still processed, and then the
                    // loop stops here. An empty list runs no Calculate or apply call at all.
                    break;
                }
            }
        }

        /// <summary>
        /// Adds one unit of the package, with promotional discounts on and no explicit items list.
        /// </summary>
        public void AddSalesPackage(int nPatientBillId, DateTime dtStartDate, int nSalePackageId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            AddSalesPackage(nPatientBillId, dtStartDate, nSalePackageId, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, 1);
        }

        /// <summary>
        /// Inserts the grouped sales package row first because its id ties the copied charge lines
        /// to that package. The lines are then copied starting at dtStartDate and scaled by
        /// multiplier, discounts are added, and the bill is recalculated.
        /// </summary>
        public void AddSalesPackage(int nPatientBillId, DateTime dtStartDate, int nSalePackageId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, int multiplier, bool bAddPromotionalDiscounts = true, List<BillingInvoiceItemsPackage> itemsList = null)
        {
            // Pre Add sales package records (groupedsalespackages)
            int nGroupedSalesPackageId = Client.GroupedSalesPackages.Insert(nPatientBillId, nSalePackageId);

            // Add sales package details (patientchargedetail)
            List<int> lstChargesDetailsAdded = Client.PatientChargeDetail.CopyFromSalesPackageDetails(nPatientBillId, BillQuoteFlags.Bill, nSalePackageId, nGroupedSalesPackageId, false, true, dtDetailsStartDate: dtStartDate, nAmountItemsMultiplier: multiplier, itemsList: itemsList);

            // Add new promotional discounts if applies
            if (bAddPromotionalDiscounts && lstChargesDetailsAdded.Count > 0)
            {
                // Discounts are added only for the lines just copied. They are skipped when the
                // caller turns them off or the copy returned no lines.
                Client.PromotionalDiscounts.AddQuoteInvoicePromotionalDiscounts(BillQuoteFlags.Bill, nPatientBillId, lstChargesDetailsAdded);
            }

            // The list is no longer read after the discounts. The closing Calculate still runs
            // even when no lines were copied.
            lstChargesDetailsAdded.Clear();
            lstChargesDetailsAdded = null;

            //Recalculate
            Client.PatientBills.Calculate(nPatientBillId, true, true, true, true, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
        }

        /// <summary>
        /// Returns one row with Result, taken from HasPatientBillGiftCardBeenUsed for this bill,
        /// AllGiftCardsUsed and GiftCardBalance, built from an anonymous object by ToDataRow.
        /// </summary>
        public DataRow GetGiftCardsDataById(int nPatientBillId)
        {
            // The gift card payment method id is found by its label and feeds both usage checks
            // below.
            int nPaymentMethodId = Client.PaymentMethods.GetIdByLabel("Gift Card", "Gift Card", false, false, true);
            List<string> lstGiftCards = Client.PatientChargeDetail.GetGiftCardsByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
            bool bInvoiceUsedGiftCard = Client.PatientBillPayments.HasPatientBillGiftCardBeenUsed(nPatientBillId, nPaymentMethodId);
            // The gift cards listed on the bill's charge lines are passed as one comma-separated
            // string.
            bool bAllGiftCardsUsed = Client.PatientBillPayments.HaveAllPatientBillGiftCardBeenUsed(string.Join(",", lstGiftCards), nPaymentMethodId);
            double dGiftCardBalance = Client.GiftCards.GetBalanceByPatientBillId(nPatientBillId);

            return new { Result = bInvoiceUsedGiftCard, AllGiftCardsUsed = bAllGiftCardsUsed, GiftCardBalance = dGiftCardBalance }.ToDataRow("Result");
        }

        /// <summary>
        /// Collects every record a claim print needs into one DataSet with one named table per
        /// source. The bill row is read first because all other lookups use ids taken from it.
        /// </summary>
        public DataSet GetDataToPrintClaim(int nPatientBillId)
        {
            DataRow drPatientBill = Client.PatientBills.GetById(nPatientBillId);

            // Get ids from bill row
            int nPatientId = Convert.ToInt32(drPatientBill["PatientId"]);
            // Each id below is read from the bill row, so the bill must exist before any other
            // lookup runs.
            int nInvoiceType = Convert.ToInt32(drPatientBill["InvoiceType"]);
            int nIncomeFacilityId = Convert.ToInt32(drPatientBill["IncomeFacilityId"]);
            int nProviderId = Convert.ToInt32(drPatientBill["ProviderId"]);
            int nPatientInsuranceId = Convert.ToInt32(drPatientBill["PatientInsuranceId"]);
            int nPatientInsuranceId2 = Convert.ToInt32(drPatientBill["PatientInsuranceId2"]);
            int nPatientPreCertificationId = Convert.ToInt32(drPatientBill["patientprecertificationid"]);
            int nRefProviderId = Convert.ToInt32(drPatientBill["referringprovidercotherproviderid"]);

            // Patient
            DataRow drPatients = Client.Patients.GetById(nPatientId, true);
            DataRow drPatientPersonalInfo = Client.PatientPersonalInfo.GetByPatientId(nPatientId);
            DataRow drPatientPresentAddress = Client.PatientPresentAddress.GetByPatientId(nPatientId);
            DataRow drPatientEmployerAddress = Client.PatientEmployerAddress.GetByPatientId(nPatientId);
            DataRow drPatientRespParty = Client.PatientRespParty.GetByPatientId(nPatientId);

            // Facility
            DataRow drServiceFacility = Client.ServiceFacilities.GetById(nIncomeFacilityId);

            // Provider
            DataRow drProvider = Client.Providers.GetById(nProviderId);

            // 1st Insurance
            DataRow drPatientIns1 = Client.PatientInsurance.GetById(nPatientInsuranceId);
            // When the first insurance row is missing, the plan is looked up with id 0; the second
            // insurance below follows the same rule.
            int nInsuranceId1 = drPatientIns1 == null ? 0 : Convert.ToInt32(drPatientIns1["InsuranceId"]);
            DataRow drInsPlan1 = Client.InsurancePlans.GetById(nInsuranceId1);

            // 2nd Insurance
            DataRow drPatientIns2 = Client.PatientInsurance.GetById(nPatientInsuranceId2);
            int nInsuranceId2 = drPatientIns2 == null ? 0 : Convert.ToInt32(drPatientIns2["InsuranceId"]);
            DataRow drInsPlan2 = Client.InsurancePlans.GetById(nInsuranceId2);

            // Only the first table of each returned DataSet is kept, here and for the two charge
            // detail queries.
            DataTable dtInsuranceBalances = Client.PatientInsurance.GetBalances(nPatientId, nPatientBillId).Tables[0];
            DataRow drClinicalProblem = Client.ClinicalProblems.GetByPatientBillId(nPatientId, nPatientBillId);

            // PreAutorization
            DataRow drPreAuth = Client.PatientPreCertifications.GetById(nPatientPreCertificationId);

            // Patient Charge Details
            DataTable dtPatientChargeDetail = Client.PatientChargeDetail.GetByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, nInvoiceType).Tables[0];

            // Subtotal
            DataTable dtPatientChargeDetailTotals = Client.PatientChargeDetail.GetTotalsByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, nInvoiceType).Tables[0];

            // Additionals fields
            var oAdditionalFields = new
            {
                TotalBalanceDue = Client.PatientChargeDetail.GetTotalPriceByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill),
                ReferringDoctorId = Client.ClinicalOtherProviders.GetReferringDoctorIdById(nRefProviderId)
            };

            // Creates new dataset with all datatables
            DataSet dsResult = new DataSet();
            // Callers find each table by these names. AddDataTables takes single rows and whole
            // tables alike.
            dsResult.AddDataTables(drPatientBill, "PatientBills");
            dsResult.AddDataTables(drPatients, "Patients");
            dsResult.AddDataTables(drPatientPersonalInfo, "PatientPersonalInfo");
            dsResult.AddDataTables(drPatientPresentAddress, "PatientPresentAddress");
            dsResult.AddDataTables(drPatientEmployerAddress, "PatientEmployerAddress");
            dsResult.AddDataTables(drPatientRespParty, "PatientResponsibleParty");
            dsResult.AddDataTables(drServiceFacility, "ServiceFacility");
            dsResult.AddDataTables(drProvider, "Provider");
            dsResult.AddDataTables(drPatientIns1, "PatientInsurance1");
            dsResult.AddDataTables(drInsPlan1, "InsurancePlan1");
            dsResult.AddDataTables(drPatientIns2, "PatientInsurance2");
            dsResult.AddDataTables(drInsPlan2, "InsurancePlan2");
            dsResult.AddDataTables(dtInsuranceBalances, "InsuranceBalances");
            dsResult.AddDataTables(drClinicalProblem, "ClinicalProblem");
            dsResult.AddDataTables(drPreAuth, "PatientPreCertification");
            dsResult.AddDataTables(dtPatientChargeDetail, "PatientChargeDetail");
            dsResult.AddDataTables(dtPatientChargeDetailTotals, "PatientChargeDetailTotals");
            // The anonymous object becomes one more row, so the total price and the referring
            // doctor id are returned with the rest of the set.
            dsResult.AddDataTables(oAdditionalFields.ToDataRow(null), "AdditionalFields");

            return dsResult;
        }

        /// <summary>
        /// Returns the bill with the latest BillDate in the range, with the higher id winning a
        /// tie, since the query sorts descending and keeps one row.
        /// </summary>
        public DataRow GetEarliestInvoiceButMembershipByDateRange(int nPatientId, DateTime dtStart, DateTime dtEnd)
        {
            // DATE() on both sides compares calendar days only, so a bill at any time on dtEnd
            // still matches. Bills with InvoiceType 6, deleted bills and voided bills are left
            // out.
            const string strQuery =
                "SELECT PatientBillId, BillDate FROM PatientBills " +
                "WHERE PatientId = ?PatientId " +
                "AND DATE(BillDate) BETWEEN DATE(?StartDate) AND DATE(?EndDate) " +
                "AND InvoiceType != 6 AND DeletedUserId = 0 AND Voided = 0 " +
                "ORDER BY BillDate DESC, PatientBillId DESC " +
                "LIMIT 1";

            var oSqlParameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?StartDate", dtStart.Date },
                { "?EndDate", dtEnd.Date }
            };

            return Client.GetDataRow(strQuery, oSqlParameters);
        }

        public DataSet GetPatientBillsPaid()
        {
            // Bills qualify when they are locked, not voided, and paid to a rounded zero or less,
            // and have no Triggers row yet. The patient must be flagged DravaRen. A bill is only
            // returned once its last payment history entry is at least 15 minutes old. ROUND lets
            // a residue like 0.004 count as paid. GROUP BY collapses the duplicate rows produced
            // by the payment and history joins.
            const string strQuery =
                @"
                SELECT Patients.PatientId, PatientBills.PatientBillId
                FROM Patients
	                INNER JOIN PatientBills ON (PatientBills.PatientId = Patients.PatientID)
	                INNER JOIN PatientBillPayments ON (PatientBills.PatientBillId = PatientBillPayments.PatientBillId)
	                INNER JOIN PatientBillPaymentsHistory ON PatientBills.PatientBillId = PatientBillPaymentsHistory.PatientBillId
	                LEFT JOIN Triggers ON PatientBills.PatientBillId = Triggers.PatientBillId
                WHERE Patients.DeletedUserId = 0
	                AND Patients.DravaRen = 1
	                AND ROUND(PatientBills.BalanceDue, 2) <= 0
	                AND PatientBills.DeletedUserId = 0
	                AND PatientBills.Locked = 1
	                AND PatientBills.Voided = 0
	                AND PatientBillPayments.DeletedUserId = 0
	                AND Triggers.PatientBillId IS NULL
                GROUP BY Patients.PatientId , PatientBills.PatientBillId
                HAVING TIMESTAMPDIFF(MINUTE, MAX(PatientBillPaymentsHistory.CreatedDate), NOW()) >= 15";

            // No parameters are passed because every filter in this query is a literal.
            return Client.GetDataSet(strQuery, null);
        }

        /// <summary>
        /// Lists bills with a balance above 0 dated in the range, and lets the caller include
        /// deleted patients and deleted bills.
        /// </summary>
        public DataSet GetPatientBillsByDateRange(DateTime dtStartDate, DateTime dtEndDate, bool bIncludePatientDelete, bool bIncludeInvoiceDelete)
        {
            const string strQuery =
                "SELECT Patients.PatientId, PatientBills.PatientBillId, patients.firstname, patients.lastname, PatientBills.billname, PatientBills.billdate, PatientBills.balancedue " +
                @"FROM patients join patientbills ON patients.patientid = patientbills.patientid
                            WHERE balancedue > 0
                            AND DATE(BillDate) BETWEEN DATE(?dtStartDate) AND DATE(?dtEndDate) ";

            // Each optional clause is appended after the date filter, and its trailing space keeps
            // it apart from the next one. Asking to include deleted rows drops that filter.
            string strPatientDeleteClause = bIncludePatientDelete ? "" : "AND patients.deleteduserid = 0 ";
            string strInvoiceDeleteClause = bIncludeInvoiceDelete ? "" : "AND patientbills.deleteduserid = 0 ";

            var oSqlParameters = new Dictionary<string, object>
            {
                { "?dtStartDate", dtStartDate.Date },
                { "?dtEndDate", dtEndDate.Date }
            };

            // Dates are passed as midnight values and compared by day, so both ends of the range
            // are inclusive.
            return Client.GetDataSet(strQuery + strPatientDeleteClause + strInvoiceDeleteClause, oSqlParameters);
        }

        /// <summary>
        /// Returns two tables for a patient. One holds product lines still to be received, summed
        /// per product. The other holds procedure lines still to be received, one row per charge
        /// line.
        /// </summary>
        public DataSet GetUnreceivedItems(int nPatientId)
        {
            // Product query: the pbToReceive subquery builds one comma list of the patient's
            // locked bills with InvoiceType 1 or 6 that still hold unreceived, unforfeited lines
            // of positive quantity. Joined on 1 = 1, every line sees that list and counts its
            // Quantity as purchased only when its bill is in it. Lines are then grouped per
            // procedureproductid, remaining sums only unreceived quantities, and only groups with
            // remaining above 0 come back.
            const string strUnreceivedQuery =
                @"SELECT * FROM
                    (SELECT Description1 as Description, q.procedureproductid, ChargeTypeId, SUM(itemspurchased) as purchased,
                        SUM(CASE WHEN isReceived = 0 THEN itemspurchased ELSE 0 END) AS remaining, 0 AS InvoiceType,
                        GROUP_CONCAT(DISTINCT(patientbillquoteid) ORDER BY patientbillquoteid) AS PatientBillIds,
                        GROUP_CONCAT(DISTINCT(Patientchargedetailid) ORDER BY Patientchargedetailid) AS ChargeDetailsIds,
                        GROUP_CONCAT(DISTINCT(IF(isReceived = 0, patientbillquoteid, null)) ORDER BY patientbillquoteid) AS RemainingBillIds,
                        GROUP_CONCAT(DISTINCT(IF(isReceived = 0, Patientchargedetailid, null)) ORDER BY Patientchargedetailid) AS RemainingChargeDetailIds,
                        GROUP_CONCAT(DISTINCT(IF(isReceived = 0, CONCAT(Patientchargedetailid, '-', patientbillquoteid), null)) ORDER BY Patientchargedetailid, patientbillquoteid) AS RemainingBillChargeDetailIds,
                        GROUP_CONCAT(DISTINCT(IF(isReceived = 0, CONCAT(Patientchargedetailid, '-', Quantity), null)) ORDER BY Patientchargedetailid, Quantity) AS qtyPerChargeDetailId,
                        GROUP_CONCAT(DISTINCT(IF(isReceived = 0, CONCAT(patientbillquoteid, '-', Patientchargedetailid, '-', Quantity, '-', providerId), null)) ORDER BY patientbillquoteid) AS billIdChargeDetailIdQty
                    FROM
                        (SELECT vChargeDetaildesc.description as Description1, p.received as isReceived, providers.providerid,
                        (CASE
                          WHEN FIND_IN_SET(CAST(p.Patientbillquoteid AS CHAR), IFNULL(pbToReceive.BillsToReceive,'')) > 0
                           THEN Quantity ELSE 0 END) AS itemspurchased,
                        p.* from patientchargedetail as p
                        INNER JOIN patientbills on patientbills.patientbillid = p.Patientbillquoteid
                        LEFT JOIN products on p.chargetypeid = ?chargetypeidproduct and p.Procedureproductid = products.productid AND p.chargetypeid = ?chargetypeidproduct
                        LEFT JOIN vpatientchargedetaildescriptions AS vChargeDetaildesc ON(p.patientchargedetailid = vChargeDetaildesc.patientchargedetailid)

                        LEFT JOIN Providers AS ProvidersByIncomeUserId ON (ProvidersByIncomeUserId.UserId = p.IncomeUserId AND ProvidersByIncomeUserId.UserId > 0 AND p.IncomeUserId > 0 AND ProvidersByIncomeUserId.Disabled = 0)
                        LEFT JOIN providers ON( providers.ProviderId =
                          IFNULL(
                            CASE
                              WHEN PatientBills.InvoiceType = 0 THEN
                                CASE
                                  WHEN (p.ChargeTypeId = 5 /*Procedure*/ OR p.ChargeTypeId = 6 /*Product*/) AND p.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
                                  ELSE PatientBills.ProviderId
                                END
                              WHEN PatientBills.InvoiceType = 1 OR PatientBills.InvoiceType = 2 OR PatientBills.InvoiceType = 6 THEN
                                CASE
                                  WHEN p.Received = 0 AND (p.ChargeTypeId = 5 /*Procedure*/ OR p.ChargeTypeId = 6 /*Product*/) AND p.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
                                  ELSE PatientBills.ProviderId
                              END
                              ELSE PatientBills.ProviderId
                            END
                          , 0)
                        )

                        INNER JOIN (
                          SELECT GROUP_CONCAT(DISTINCT pb.patientbillid ORDER BY pb.patientbillid) AS BillsToReceive
                            FROM patientchargedetail pcd
                            INNER JOIN patientbills pb ON pb.patientbillid = pcd.patientbillquoteid
                            WHERE pb.patientid = ?nPatientId AND pcd.billquoteflag = 0 AND pcd.received = 0 AND pcd.quantity > 0 AND IFNULL(pcd.forfeited, 0) = 0
                              AND pb.locked = 1 AND pb.invoicetype IN (1, 6)
                            ) AS pbToReceive ON 1 = 1

                        WHERE patientbills.patientId = ?nPatientId AND patientbills.locked = 1 AND patientbills.invoicetype IN (1, 6)
                          AND p.chargetypeid IN (??ChargeTypes) AND p.billquoteflag = 0 AND IFNULL(p.forfeited, 0) = 0 AND p.quantity > 0 
                        ) AS q  WHERE q.itemspurchased > 0
                  GROUP BY q.procedureproductid) as der WHERE remaining > 0;";

            // Procedure query: no grouping, one row per unreceived, unforfeited line of positive
            // quantity on the patient's locked bills. A line is taken when its charge type is in
            // the list on InvoiceType 1, 2 or 6, or when it is charge type 6 on an InvoiceType 2
            // bill, and those type 6 lines get the bill id added to their description. Both
            // queries pick the same provider: on InvoiceType 1, 2 or 6, an unreceived type 5 or 6
            // line uses the enabled provider tied to its IncomeUserId; any other line uses the
            // bill's provider.
            const string strUnreceivedSrgsQuery =
                @"SELECT (CASE WHEN patientbills.invoicetype = 2 AND p.ChargeTypeId = 6
                            THEN CONCAT(vChargeDetaildesc.description, ' (', 'SRG-', p.Patientbillquoteid, ')')
                            ELSE vChargeDetaildesc.description END) AS Description,
                    p.procedureproductid, p.chargetypeid AS ChargeTypeId, p.received as isReceived, p.Quantity as Purchased, 
                    providers.providerid, patientbills.invoicetype, p.* from patientchargedetail as p
                    INNER JOIN patientbills on patientbills.patientbillid = p.Patientbillquoteid
                    LEFT JOIN procedures on p.chargetypeid = ?chargetypeidprocedure and p.Procedureproductid = procedures.procedureid AND p.chargetypeid = ?chargetypeidprocedure
                    LEFT JOIN vpatientchargedetaildescriptions AS vChargeDetaildesc ON(p.patientchargedetailid = vChargeDetaildesc.patientchargedetailid)

                    LEFT JOIN Providers AS ProvidersByIncomeUserId ON (ProvidersByIncomeUserId.UserId = p.IncomeUserId AND ProvidersByIncomeUserId.UserId > 0 AND p.IncomeUserId > 0 AND ProvidersByIncomeUserId.Disabled = 0)
                    LEFT JOIN providers ON( providers.ProviderId =
                        IFNULL(
                        CASE
                            WHEN PatientBills.InvoiceType = 0 THEN
                            CASE
                                WHEN (p.ChargeTypeId = 5 /*Procedure*/ OR p.ChargeTypeId = 6 /*Product*/) AND p.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
                                ELSE PatientBills.ProviderId
                            END
                            WHEN PatientBills.InvoiceType = 1 OR PatientBills.InvoiceType = 2 OR PatientBills.InvoiceType = 6 THEN
                            CASE
                                WHEN p.Received = 0 AND (p.ChargeTypeId = 5 /*Procedure*/ OR p.ChargeTypeId = 6 /*Product*/) AND p.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
                                ELSE PatientBills.ProviderId
                            END
                            ELSE PatientBills.ProviderId
                        END
                        , 0)
                    )

                  WHERE p.billquoteflag = 0 AND patientbills.locked = 1 AND patientbills.patientId = ?nPatientId
                        AND p.received = 0 AND p.Quantity > 0 AND IFNULL(p.forfeited, 0) = 0 AND 
                        ((p.chargetypeid IN (??ChargeTypes) AND patientbills.invoicetype in (1, 2, 6)) OR (p.chargetypeid = 6 AND patientbills.invoicetype = 2))
                    ORDER BY Description;";

            // ??ChargeTypes is given as a list for the IN clause, while ?chargetypeidproduct is a
            // single value; the product query is limited to ChargeTypes.Product.
            var oSqlParameters = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId },
                { "?chargetypeidproduct", ChargeTypes.Product },
                { "??ChargeTypes", new List<int> { ChargeTypes.Product } }
            };

            // Example: product A has an unreceived quantity of 3 and a received quantity of 1 on
            // bill 12, so bill 12 is in the list. The group then shows purchased 4, remaining 3
            // and RemainingBillIds "12". A bill whose lines are all received is not in the list,
            // so its lines count as 0 and drop out.
            var dsProducts = Client.GetDataSet(strUnreceivedQuery, oSqlParameters);

            // Change other sql parameters
            oSqlParameters = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId },
                { "?chargetypeidprocedure", ChargeTypes.Procedure },
                { "??ChargeTypes", new List<int> { ChargeTypes.Procedure } }
            };

            // A new dictionary is built because the second query uses a different charge type
            // parameter name and limits the list to ChargeTypes.Procedure.
            var dsServiceResourceGroups = Client.GetDataSet(strUnreceivedSrgsQuery, oSqlParameters);

            // Consolidate all datasets
            var oTotalResult = new DataSet();
            // The two results are stored under the names Products and Procedures for the caller to
            // read.
            oTotalResult.AddDataTables(dsProducts, "Products");
            oTotalResult.AddDataTables(dsServiceResourceGroups, "Procedures");

            return oTotalResult;
        }
    }
}
