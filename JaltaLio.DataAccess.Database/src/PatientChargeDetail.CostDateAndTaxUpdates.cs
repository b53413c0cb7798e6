/*
 * Recomputes the automatic anesthesia, assistant and recovery lines of a bill or quote, and runs
 * direct SQL updates on patientchargedetail rows for dates, costs, taxes and discounts, plus
 * deletion of quote items. The three cost methods follow one flow: take tax defaults from the
 * facility row, let an existing line's own tax flags replace them, clean up that line's discounts,
 * work out cost and discount, then update, delete or insert that single line. Anesthesia and
 * recovery also add a sliding discount and store it as a discount record once the line exists.
 * Invoice edits go through Update or UpdateInvoiceFee. These push the new cost back into the
 * procedure rows, write the line and then recalculate the bill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail 
    {
        #region Methods

        /// <summary>
        /// Builds one CostDetail for each procedure row, totals the anesthesia cost and spreads
        /// cost and discounts over those rows by share. It then updates, deletes or inserts the
        /// single anesthesia line and writes each procedure row's share back. When no anesthesia
        /// line exists, a line is inserted only if the total is positive. With flag 0 the line is
        /// also skipped when bDontAdd is set, while flag 1 ignores bDontAdd.
        /// </summary>
        public void UpdateAnesthesiaCost(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeProcedure, int nChargeTypeAnesthesia, int nProviderId, int nFacilityId,
                                         bool bDontAdd, DateTime dtInvoiceDate, int nChargeTypeORFee, int nChargeTypeProduct,
                                         int nPatientId, int nGiftCardHistoryAction, string strComputerName, string strComputerUserName)
        {
            // Initialization
            double dHoursTotal = 0;
            // Value 1 means each procedure row supplies its own facility cost. Any other value,
            // including 0 when the facility has no settings row, means a lookup in the
            // hours-indexed cost table.
            int nCostType = 0;
            // Total anesthesia cost for the whole group. It is either the table value or the sum
            // of facility costs, and it is the divisor when line-level discounts are spread over
            // the rows.
            double dCostsGroupTotal = 0;
            // Only scheme id 3 applies the five per-item percentages below.
            int nDiscountTypeId = 0; 
            // Percentages for the first through fifth procedure rows that have a non-zero facility
            // cost, in row order.
            double dDiscountPercentage1 = 0;
            double dDiscountPercentage2 = 0;
            double dDiscountPercentage3 = 0;
            double dDiscountPercentage4 = 0;
            double dDiscountPercentage5 = 0;
            // Running count of rows with a non-zero facility cost. It picks which percentage
            // applies to the current row.
            int nDiscountItems = 0;
            // Sum of the per-row scheme 3 discount amounts. It is added to the line discount and
            // saved as its own discount record at the end.
            double dSlidingDiscountsTotal = 0;
            bool bTax1 = false;
            bool bTax2 = false;
            // Id of the existing anesthesia line. It stays 0 when none is found, and that sends
            // the method to the insert branch.
            int nPatientChargeDetailId = 0;
            double dDiscounts = 0;
            // Working copies of the procedure rows. Their Cost and Discount are filled in below
            // and written back by the final loop.
            List<CostDetail> lstItems = new List<CostDetail>();

            // When no settings row exists, every setting keeps its default: hours mode and no
            // per-item discounts.
            DataRow drFeeSettings = getAnesthesiaDiscountsByFacilityId(nFacilityId);

            if (drFeeSettings != null)
            {
                nCostType = Convert.ToInt32(drFeeSettings["anesthesiafeetype"]);
                nDiscountTypeId = Convert.ToInt32(drFeeSettings["anesthesiadiscountschemeid"]);
                dDiscountPercentage1 = Convert.ToDouble(drFeeSettings["anesthesiadiscount1"]);
                dDiscountPercentage2 = Convert.ToDouble(drFeeSettings["anesthesiadiscount2"]);
                dDiscountPercentage3 = Convert.ToDouble(drFeeSettings["anesthesiadiscount3"]);
                dDiscountPercentage4 = Convert.ToDouble(drFeeSettings["anesthesiadiscount4"]);
                dDiscountPercentage5 = Convert.ToDouble(drFeeSettings["anesthesiadiscount5"]);
            }

            // Procedure rows of this bill or quote at this facility. Each row supplies hours,
            // price and facility cost.
            DataTable dtItems = getAnesthesiaProcedureCharges(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeProcedure, nFacilityId);

            if (dtItems != null && dtItems.Rows.Count > 0)
            {
                foreach (DataRow r in dtItems.Rows)
                {
                    CostDetail x = new CostDetail();

                    x.Id = Convert.ToInt32(r["patientchargedetailid"]);
                    x.Price = Convert.ToDouble(r["priceeach"]);
                    x.Hours = Convert.ToDouble(r["hours"]);
                    x.Cost = 0;
                    x.Discount = 0;
                    x.FacilityCost = Convert.ToDouble(r["facilitycost"]);

                    // Only one of the two totals is built, depending on the fee mode.
                    if (nCostType != 1)
                    {
                        dHoursTotal += x.Hours;
                    }
                    else
                    {
                        dCostsGroupTotal += x.FacilityCost;
                    }

                    lstItems.Add(x);
                }
            }

            // Hours mode looks up one group cost and splits it by hours. Facility-cost mode takes
            // each row's own cost.
            if (nCostType != 1)
            {
                // calculate procedure anesthesia cost 
                if (dHoursTotal > 0)
                {
                    // Determine the anesthesia fee in the array
                    int nCostIndex = (int)(dHoursTotal / .25);

                    // The table is indexed by quarter hours, starting from zero. For 1.6 hours:
                    // 1.6 / 0.25 = 6.4, which truncates to 6 and then drops to index 5.
                    nCostIndex--;

                    // Clamps the index to the 40 table slots. For 0.2 hours the index is -1 and
                    // becomes 0. For 12 hours it is 47 and becomes 39.
                    if (nCostIndex < 0) { nCostIndex = 0; }
                    if (nCostIndex > 39) { nCostIndex = 39; }

                    // Per-facility cost table row. When it is missing, the group total stays 0 and
                    // every row's cost becomes 0.
                    DataRow drCost = Client.AnesthesiaCost.GetByServiceFacilityId(nFacilityId);

                    if (drCost != null)
                    {
                        // The quarter-hour costs start at column ordinal 2, so index 0 reads
                        // column 2.
                        dCostsGroupTotal = Convert.ToDouble(drCost[2 + nCostIndex]);
                    }

                    // Update Anesthesia Items Cost Values
                    foreach (CostDetail x in lstItems)
                    {
                        // Share by hours. With a total of 600, 1.5 total hours and a row of 1
                        // hour, the row gets 600 × 1 / 1.5 = 400.
                        x.Cost = (dCostsGroupTotal * x.Hours) / dHoursTotal;
                    }
                }
            }
            else
            {
                // calculate procedure anesthesia cost 
                foreach (CostDetail x in lstItems)
                {
                    // Rows with no facility cost keep Cost 0. They also do not take up a discount
                    // slot, so the next costed row gets the next percentage.
                    if (x.FacilityCost != 0)
                    {
                        nDiscountItems++;

                        double dDiscountAmount = 0;

                        if (nDiscountTypeId == 3) // Additional discounts
                        {
                            double dDiscountPerc = 0;

                            // A sixth or later costed row matches no case and gets a 0% discount.
                            switch (nDiscountItems)
                            {
                                case 1: dDiscountPerc = dDiscountPercentage1; break;
                                case 2: dDiscountPerc = dDiscountPercentage2; break;
                                case 3: dDiscountPerc = dDiscountPercentage3; break;
                                case 4: dDiscountPerc = dDiscountPercentage4; break;
                                case 5: dDiscountPerc = dDiscountPercentage5; break;
                            }

                            // Percentages are whole numbers. For example, 20% of a 500 facility
                            // cost gives 100.
                            dDiscountAmount = (dDiscountPerc * x.FacilityCost) / 100;
                            dSlidingDiscountsTotal += dDiscountAmount;
                        }

                        // In this mode the row's cost is its facility cost as is. Its discount is
                        // the scheme amount, which is 0 unless the scheme is 3.
                        x.Cost = x.FacilityCost;
                        x.Discount = dDiscountAmount;
                    }
                }
            }

            #region Tax1Tax2
            // (1) attempt to default the facility settings
            DataRow drFacilitySettings = Client.ServiceFacilities.GetById(nFacilityId);

            // Default tax flags. If neither tax type is configured, tax1 follows the single
            // default flag and tax2 is off. Otherwise each flag is on only when its own default is
            // set and its type id is positive.
            if (drFacilitySettings != null)
            {
                int nTaxId1 = Convert.ToInt32(drFacilitySettings["AnesthesiaTaxType1"]);
                int nTaxId2 = Convert.ToInt32(drFacilitySettings["AnesthesiaTaxType2"]);
                bool bFacilityTax = Convert.ToBoolean(drFacilitySettings["DefaultTaxAnesthesia"]);
                bool bFacilityTax1 = Convert.ToBoolean(drFacilitySettings["DefaultTaxAnesthesia1"]);
                bool bFacilityTax2 = Convert.ToBoolean(drFacilitySettings["DefaultTaxAnesthesia2"]);

                if (nTaxId1 < 1 && nTaxId2 < 1)
                {
                    bTax1 = bFacilityTax;
                    bTax2 = false;
                }
                else
                {
                    bTax1 = bFacilityTax1 && nTaxId1 > 0;
                    bTax2 = bFacilityTax2 && nTaxId2 > 0;
                }

            }

            // (2) Check the tax settings of the anesthesia line item
            DataRow drTax = getTaxDetailByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeAnesthesia);

            // An existing anesthesia line's stored tax flags replace the facility defaults, so
            // flags already on the line carry over the recomputation.
            if (drTax != null)
            {
                nPatientChargeDetailId = Convert.ToInt32(drTax["patientchargedetailid"]);
                bTax1 = Convert.ToBoolean(drTax["tax1"]);
                bTax2 = Convert.ToBoolean(drTax["tax2"]);
            }
            #endregion

            // Cleanup for an existing line runs before the discount total is read below, so that
            // read sees the line after removal.
            if (nPatientChargeDetailId > 0)
            {
                // Remove skipped quote discounts
                Client.PatientChargeDetailSkipPatientDiscounts.Delete(nBillQuoteFlag, nPatientBillQuoteId, nChargeTypeAnesthesia, nPatientChargeDetailId);

                // Remove duplicated cost items
                deleteDuplicatedCostItems(nPatientChargeDetailId, nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeAnesthesia);
            }

            // This also runs before GetTotalDiscount, so the total is read only after these
            // records are gone. The sliding discounts are inserted again at the end of the method.
            if (nPatientChargeDetailId > 0)
            {
                // Remove all patient discounts that are not from the user
                Client.PatientDiscounts.DeleteNotUserEntry(nPatientChargeDetailId);
            }

            // A discount total is read only for an existing line. A new line starts with only the
            // sliding and scheme discounts.
            if (nPatientChargeDetailId > 0)
            {
                // add any discounts applied to this anesthesia line item from gift cards and manual
                dDiscounts = Client.PatientDiscounts.GetTotalDiscount(nPatientBillQuoteId, nBillQuoteFlag, nPatientChargeDetailId, 1.0, dCostsGroupTotal);

                // Create Discounts for this itemization
                if(dCostsGroupTotal != 0)
                {
                    foreach (CostDetail x in lstItems)
                    {
                        // Spreads the line discount by cost share. A 60 discount over a total of
                        // 600 gives a 400-cost row 60 × 400 / 600 = 40. The zero check above
                        // avoids dividing by zero.
                        x.Discount += ((dDiscounts)*x.Cost/dCostsGroupTotal);
                    }
                } 
            }

            // Calculate the number of items associated to this procedure
            int nProcedureItemCount = countByPatientBillQuoteIdAndChageType(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeProcedure);
            // Sliding percentage, picked from the number of procedure items and the fee mode.
            double dSlidingDiscounts = getAnesthesiaSlidingDiscount(nFacilityId, nProcedureItemCount, nCostType);
            // Converts the percentage to an amount. For example, 600 × 10 / 100 = 60.
            double dSlidingDiscount = (dCostsGroupTotal * dSlidingDiscounts) / 100;

            if (dCostsGroupTotal != 0)
            {
                foreach (CostDetail x in lstItems)
                {
                    x.Discount += ((dSlidingDiscount) * x.Cost / dCostsGroupTotal);
                }
            } 

            // Line-level discount: the existing discounts, plus the sliding amount, plus the sum
            // of the scheme 3 per-row amounts.
            dDiscounts += dSlidingDiscount;
            dDiscounts += dSlidingDiscountsTotal;

            // Update Anesthesia Item
            if (nPatientChargeDetailId > 0)
            {
                // A line tied to other items is kept and updated even when its cost drops to zero.
                bool bTieToItems = isPatientChargeDetailTiedToOtherItems(nPatientChargeDetailId);

                // A zero or negative cost on an untied line deletes the line through the general
                // Delete, which receives all the charge types and the gift card and audit
                // arguments.
                if (dCostsGroupTotal > 0 || bTieToItems)
                {
                    updateCostItemById(nPatientChargeDetailId, dCostsGroupTotal, dDiscounts, bTax1, bTax2, nProviderId, nFacilityId);
                }
                else
                {
                    // Delete the record because it will mess up the totals
                    Delete(new List<int> { nPatientChargeDetailId },
                           nBillQuoteFlag, nChargeTypeORFee, nChargeTypeAnesthesia, nChargeTypeProcedure, nChargeTypeProduct,
                           nPatientId, nGiftCardHistoryAction, strComputerName, strComputerUserName); 
                }
            }
            else if ((nBillQuoteFlag == 0 && dCostsGroupTotal > 0 && !bDontAdd) ||
                     (nBillQuoteFlag == 1 && dCostsGroupTotal > 0))
            {
                // Insert Anesthesia Item
                nPatientChargeDetailId = insertCostItem(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeAnesthesia, dtInvoiceDate, dCostsGroupTotal, dDiscounts, bTax1, bTax2, nProviderId, nFacilityId);
            }

            // Save the Discount Auto Added
            if (nPatientChargeDetailId > 0 && dSlidingDiscount > 0)
            {
                // The same global facility discount reason id is used for both automatic discount
                // records.
                int nPatientChargeDetailDiscountId = Client.GlobalSettings.GetFacilityDiscountReasonIdById();
                // Saves the sliding percentage, not the amount, with 0 as the second argument.
                // This only runs once a line id exists, either found or just inserted.
                Client.PatientDiscounts.Insert(nPatientChargeDetailId, 0, dSlidingDiscounts, nPatientChargeDetailDiscountId, "", false, 0, 0, 0, 0, 0, 0, 0);
            }
            // Saves the scheme 3 total, which is an amount, with 1 as the second argument.
            if (nPatientChargeDetailId > 0 && dSlidingDiscountsTotal > 0)
            {
                int nPatientChargeDetailDiscountId = Client.GlobalSettings.GetFacilityDiscountReasonIdById();
                Client.PatientDiscounts.Insert(nPatientChargeDetailId, 1, dSlidingDiscountsTotal, nPatientChargeDetailDiscountId, "", false, 0, 0, 0, 0, 0, 0, 0);
            }

            // Every procedure row gets its recomputed cost and discount, even when the anesthesia
            // line was deleted or never inserted.
            foreach (CostDetail x in lstItems) // We need to update all the anesthesia costs after every procedure calculation
            {
                updateAnesthesiaCostDiscountById(x.Id, x.Cost, x.Discount);
            }
        }

        /// <summary>
        /// Assistant line cost is either the nurse's fee times the procedure hours (fee type other
        /// than 1) or a facility assistant cost for the procedures (fee type 1). Unlike anesthesia
        /// and recovery, there is no sliding discount and non-user discounts are not cleared. A new
        /// line is inserted for any positive cost, whatever the flag.
        /// </summary>
        public void UpdateAssistantCost(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeProcedure, int nChargeTypeAssistant, int nProviderId, int nFacilityId, int nAssistantId, DateTime dtInvoiceDate,
                                        int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeProduct, int nPatientId, int nGiftCardHistoryAction, string strComputerName, string strComputerUserName)
        {
            // Initialization
            double dHours = 0;
            // Stays 0 when fee type 1 finds no cost. That sends an existing untied line to
            // deletion and skips insertion.
            double dCost = 0;
            bool bTax1 = false;
            bool bTax2 = false;
            int nPatientChargeDetailId = 0;
            double dDiscounts = 0;
            int nAssistantFeeType = 0;

            // (1) attempt to default the facility settings
            DataRow drFacilitySettings = Client.ServiceFacilities.GetById(nFacilityId);

            if (drFacilitySettings != null)
            {
                int nTaxId1 = Convert.ToInt32(drFacilitySettings["AssistantTaxType1"]);
                int nTaxId2 = Convert.ToInt32(drFacilitySettings["AssistantTaxType2"]);
                // Fixed at false. With neither assistant tax type configured, both tax flags end
                // up off.
                bool bFacilityTax = false;
                bool bFacilityTax1 = Convert.ToBoolean(drFacilitySettings["DefaultTaxAssistant1"]);
                bool bFacilityTax2 = Convert.ToBoolean(drFacilitySettings["DefaultTaxAssistant2"]);

                if (nTaxId1 < 1 && nTaxId2 < 1)
                {
                    bTax1 = bFacilityTax;
                    bTax2 = false;
                }
                else
                {
                    bTax1 = bFacilityTax1 && nTaxId1 > 0;
                    bTax2 = bFacilityTax2 && nTaxId2 > 0;
                }

                // Read only when the facility row exists. Otherwise the fee type stays 0 and the
                // hourly path is used.
                nAssistantFeeType = Convert.ToInt32(drFacilitySettings["AssistantFeeType"]);
            }

            if (nAssistantFeeType != 1)
            {
                // Update Cost
                dHours = getHoursByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeProcedure);
                // Nurse fee times total procedure hours. For example, 80 per hour × 2.5 hours =
                // 200.
                dCost = (Client.Nurses.GetFeeToPatientById(nAssistantId) * dHours);
            }
            else
            {
                dCost = getAssistantCostByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeProcedure, nFacilityId);
            }

            // An existing assistant line supplies its id and its own tax flags, which replace the
            // defaults above.
            DataRow drTax = getTaxDetailByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeAssistant);

            if (drTax != null)
            {
                nPatientChargeDetailId = Convert.ToInt32(drTax["patientchargedetailid"]);
                bTax1 = Convert.ToBoolean(drTax["tax1"]);
                bTax2 = Convert.ToBoolean(drTax["tax2"]);
            }

            // Cleanup runs before the discount total is read for the same line.
            if (nPatientChargeDetailId > 0)
            {
                // Remove skipped quote discounts
                Client.PatientChargeDetailSkipPatientDiscounts.Delete(nBillQuoteFlag, nPatientBillQuoteId, nChargeTypeAssistant, nPatientChargeDetailId);

                // Remove duplicated cost items
                deleteDuplicatedCostItems(nPatientChargeDetailId, nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeAssistant);
            }

            // Discount total is read against the new cost. A new line gets no discount.
            if (nPatientChargeDetailId > 0)
            {
                // add any discounts applied to this assistant line item from gift cards and manual
                dDiscounts = Client.PatientDiscounts.GetTotalDiscount(nPatientBillQuoteId, nBillQuoteFlag, nPatientChargeDetailId, 1.0, dCost);
            }

            // Update Assistant Item
            if (nPatientChargeDetailId > 0)
            {
                bool bTieToItems = isPatientChargeDetailTiedToOtherItems(nPatientChargeDetailId);

                // Tied lines survive a zero cost. Otherwise a non-positive cost removes the line.
                if (dCost > 0 || bTieToItems)
                {
                    updateCostItemById(nPatientChargeDetailId, dCost, dDiscounts, bTax1, bTax2, nProviderId, nFacilityId);
                }
                else
                {
                    // Delete the record because it will mess up the totals
                    Delete(new List<int> { nPatientChargeDetailId },
                           nBillQuoteFlag, nChargeTypeORFee, nChargeTypeAnesthesia, nChargeTypeProcedure, nChargeTypeProduct,
                           nPatientId, nGiftCardHistoryAction, strComputerName, strComputerUserName);
                }
            }
            else if (dCost > 0)
            {
                // Insert Assistant Item
                nPatientChargeDetailId = insertCostItem(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeAssistant, dtInvoiceDate, dCost, dDiscounts, bTax1, bTax2, nProviderId, nFacilityId);
            }
        }

        /// <summary>
        /// adds, deletes, or updates the recovery item based on the facility settings
        /// </summary>
        public void UpdateRecoveryCost(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeProcedure, int nChargeTypeRecovery, int nProviderId, int nFacilityId,
                                       int nNights, DateTime dtInvoiceDate, int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeProduct, int nPatientId, int nGiftCardHistoryAction, string strComputerName, string strComputerUserName)
        {
            // Initialization
            double dCost = 0;
            // Cost is the facility's per-night recovery cost times nights. For example, 300 × 2
            // nights = 600. No facility row, or 0 nights, gives 0.
            bool bTax1 = false;
            bool bTax2 = false;
            // Stays 0 when the bill or quote has no recovery line, which leads to the insert
            // branch.
            int nPatientChargeDetailId = 0;
            double dDiscounts = 0;

            // Get Facility Recovery Cost
            DataRow drFacilitySettings = Client.ServiceFacilities.GetById(nFacilityId);
            
            // Same tax defaulting rule as anesthesia, using the recovery columns.
            if (drFacilitySettings != null)
            {
                int nTaxId1 = Convert.ToInt32(drFacilitySettings["RecoveryTaxType1"]);
                int nTaxId2 = Convert.ToInt32(drFacilitySettings["RecoveryTaxType2"]);
                bool bFacilityTax = Convert.ToBoolean(drFacilitySettings["DefaultTaxRecovery"]);
                bool bFacilityTax1 = Convert.ToBoolean(drFacilitySettings["DefaultTaxRecovery1"]);
                bool bFacilityTax2 = Convert.ToBoolean(drFacilitySettings["DefaultTaxRecovery2"]);

                if (nTaxId1 < 1 && nTaxId2 < 1)
                {
                    bTax1 = bFacilityTax;
                    bTax2 = false;
                }
                else
                {
                    bTax1 = bFacilityTax1 && nTaxId1 > 0;
                    bTax2 = bFacilityTax2 && nTaxId2 > 0;
                }

                // The cost is set only inside this block, so a missing facility row leaves it at
                // 0.
                dCost = (Convert.ToDouble(drFacilitySettings["RecoveryFacilityCost"]) * nNights);
            }

            DataRow drTax = getTaxDetailByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeRecovery);

            // An existing recovery line's tax flags replace the facility defaults.
            if (drTax != null)
            {
                nPatientChargeDetailId = Convert.ToInt32(drTax["patientchargedetailid"]);
                bTax1 = Convert.ToBoolean(drTax["tax1"]);
                bTax2 = Convert.ToBoolean(drTax["tax2"]);
            }

            // Skipped-discount and duplicate cleanup happen before the discounts are re-read.
            if (nPatientChargeDetailId > 0)
            {
                // Remove skipped quote discounts
                Client.PatientChargeDetailSkipPatientDiscounts.Delete(nBillQuoteFlag, nPatientBillQuoteId, nChargeTypeRecovery, nPatientChargeDetailId);

                // Remove duplicated cost items
                deleteDuplicatedCostItems(nPatientChargeDetailId, nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeRecovery);
            }

            // Removal runs before the total is read, and the sliding discount is saved again at
            // the end.
            if (nPatientChargeDetailId > 0)
            {
                // Remove all patient discounts that are not from the user
                Client.PatientDiscounts.DeleteNotUserEntry(nPatientChargeDetailId);
            }

            // The total is read against the new cost. A new line has no earlier discounts.
            if (nPatientChargeDetailId > 0)
            {
                // add any discounts applied to this recovery line item from gift cards and manual
                dDiscounts = Client.PatientDiscounts.GetTotalDiscount(nPatientBillQuoteId, nBillQuoteFlag, nPatientChargeDetailId, 1.0, dCost);
            }

            // Calculate the number of items associated to this procedure
            int nProcedureItemCount = countByPatientBillQuoteIdAndChageType(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeProcedure);
            // Unlike the anesthesia version, the sliding percentage depends only on the facility
            // and the procedure item count.
            double dSlidingDiscounts = getRecoverySlidingDiscount(nFacilityId, nProcedureItemCount);
            // For example, a cost of 600 at 5% gives a 30 sliding amount, which is added to the
            // line discount.
            double dSlidingDiscount = (dCost * dSlidingDiscounts) / 100;
            dDiscounts += dSlidingDiscount;

            // Update Recovery Item
            if (nPatientChargeDetailId > 0)
            {
                // There is no tied-items check here, so a non-positive cost always deletes an
                // existing recovery line.
                if (dCost > 0)
                {
                    updateCostItemById(nPatientChargeDetailId, dCost, dDiscounts, bTax1, bTax2, nProviderId, nFacilityId);
                }
                else
                {
                    // Delete the record because it will mess up the totals
                    Delete(new List<int> { nPatientChargeDetailId },
                           nBillQuoteFlag, nChargeTypeORFee, nChargeTypeAnesthesia, nChargeTypeProcedure, nChargeTypeProduct,
                           nPatientId, nGiftCardHistoryAction, strComputerName, strComputerUserName);
                }
            }
            else if (dCost > 0)
            {
                // Insert Recovery Item
                nPatientChargeDetailId = insertCostItem(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeRecovery, dtInvoiceDate, dCost, dDiscounts, bTax1, bTax2, nProviderId, nFacilityId);
            }

            // Save the Discount Auto Added
            if (nPatientChargeDetailId > 0 && dSlidingDiscount > 0)
            {
                // The sliding percentage is saved as a discount record only when the line exists
                // and the percentage gave a positive amount.
                int nPatientChargeDetailDiscountId = Client.GlobalSettings.GetFacilityDiscountReasonIdById();
                // As with anesthesia, the percentage rather than the amount is passed, with 0 as
                // the second argument.
                Client.PatientDiscounts.Insert(nPatientChargeDetailId, 0, dSlidingDiscounts, nPatientChargeDetailDiscountId, "", false, 0, 0, 0, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// update the service start date and reset end dates that fall before it
        /// </summary>
        public void UpdateServicesDateByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, DateTime dtServiceDate)
        {
            // Sets the start date on every row of the bill or quote. An end date is kept only if
            // it is the sentinel date or falls strictly after the new start. An end date equal to
            // or before the new start is reset to the sentinel.
            string strSql = @"
                UPDATE patientchargedetail SET 
                    StartDate = ?startDate,
                    EndDate = IF(EndDate = '1900-01-01' OR EndDate > ?startDate, EndDate, '1900-01-01')
                WHERE patientbillquoteid = ?patientbillquoteid AND billquoteflag = ?billquoteflag;";

            // The same parameter is read twice in the SQL, for the new start and for the end-date
            // comparison.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?startDate", dtServiceDate },
                { "?patientbillquoteid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag }
            };

            // Changes every charge type of the bill or quote, not only the service lines.
            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// update received date for non quote items
        /// </summary>
        public void UpdateReceivedDateByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, DateTime dtReceivedDate)
        {
            // Only rows flagged as received get the new date. Other rows keep theirs.
            string strSql = "UPDATE patientchargedetail SET ReceivedDate = ?ReceivedDate WHERE patientbillquoteid = ?patientbillquoteid AND billquoteflag = ?billquoteflag AND Received = 1;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?ReceivedDate", dtReceivedDate},
                {"?patientbillquoteid", nPatientBillQuoteId},
                {"?billquoteflag", nBillQuoteFlag}
            };

            Client.Execute(strSql, parameters);
        }

        public void UpdateReceivedDateById(int nPatientChargeDetailId, DateTime dtReceivedDate)
        {
            // Has no effect when the row is not flagged as received.
            string strSql = "UPDATE patientchargedetail SET ReceivedDate = ?ReceivedDate WHERE Patientchargedetailid=?PatientChargeDetailId AND Received = 1;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?PatientChargeDetailId", nPatientChargeDetailId},
                {"?ReceivedDate", dtReceivedDate}
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Public entry for invoice edits. It forwards every argument unchanged to the private
        /// Update.
        /// </summary>
        public void UpdateForInvoice(int nPatientChargeDetailId, DateTime dtStartDate, DateTime dtEndDate, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip,
            bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Update(nPatientChargeDetailId, dtStartDate, dtEndDate, dTotalPrice, dTotalDiscount, dTotalFee, bTax1, bTax2,
                   dtDiscounts, lstBillQuoteDiscountsToSkip,
                   bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
        }

        /// <summary>
        /// Reads the stored row first, so the old price and discount are available for rescaling
        /// the procedure costs. For bills it sets the received date when the invoice type needs it
        /// and writes the new totals. Discount records and skip lists are inserted for bills and
        /// quotes alike. Only bills are then recalculated.
        /// </summary>
        private void Update(int nPatientChargeDetailId, DateTime dtStartDate, DateTime dtEndDate, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip,
            bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            DataRow drSelected = Client.PatientChargeDetail.GetById(nPatientChargeDetailId);

            // Flag, parent id and charge type come from the stored row, not from the caller.
            int nBillQuoteFlag = Convert.ToInt32(drSelected["BillQuoteFlag"]);
            int nPatientBillQuoteId = Convert.ToInt32(drSelected["PatientBillQuoteId"]);
            int nChargeTypeId = Convert.ToInt32(drSelected["ChargeTypeId"]);
            double dPriceEach = Convert.ToDouble(drSelected["Priceeach"]);
            double dTotalDiscountOld = Convert.ToDouble(drSelected["totaldiscount"]);
            bool bUserEntryOld = Convert.ToBoolean(drSelected["UserEntry"]);

            // OR and anesthesia edits are pushed into the procedure rows. The stored PriceEach
            // serves as the old cost, and the stored discount serves as the old discount.
            if (nChargeTypeId == ChargeTypes.ORFee || nChargeTypeId == ChargeTypes.Anesthesia)
            {
                Client.PatientChargeDetail.UpdateCostsByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeId, bUserEntryOld,
                    dTotalPrice, dTotalDiscount, dPriceEach, dTotalDiscountOld);
            }

            if (nBillQuoteFlag == BillQuoteFlags.Bill)
            {
                // The invoice type decides whether editing this line also moves its received date.
                int nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nPatientBillQuoteId);

                // check invoice types that update received date
                switch (nInvoiceType)
                {
                    // Only these invoice types update the received date. Any other type leaves it
                    // unchanged.
                    case 0:
                    case 3:
                    case 4:
                    case 5:
                        // Uses the edited start date, and only touches the row if it is already
                        // marked received.
                        Client.PatientChargeDetail.UpdateReceivedDateById(nPatientChargeDetailId, dtStartDate);
                        break;
                }

                // update price only if nBillQuoteFlag is Bill
                Client.PatientChargeDetail.UpdateCostsById(nPatientChargeDetailId, dTotalPrice, dTotalDiscount, dTotalFee, bTax1, bTax2, dtStartDate, dtEndDate);
            }

            // Insert discount management to database
            Client.PatientDiscounts.Insert(nPatientChargeDetailId, dtDiscounts);
            
            // Insert discounts to skip
            Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientChargeDetailId, lstBillQuoteDiscountsToSkip);

            // Recalculation comes last, after the costs, discounts and skip lists have been
            // written.
            if (nBillQuoteFlag == BillQuoteFlags.Bill)
            {
                // recalculate bill
                Client.PatientBills.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }
        }

        /// <summary>
        /// Sets a new single-unit price on an OR, anesthesia, recovery or assistant line of an
        /// invoice. It reapplies the line's discounts, keeps its tax flags and then recalculates
        /// the bill.
        /// </summary>
        public void UpdateInvoiceFee(int nPatientChargeDetailId, int nPatientBillId, DateTime dtStartDate, DateTime dtEndDate, Double dPrice, bool bAwardPointsForInsuranceInvoices,  string strComputerName, string strComputerUserName)
        {
            DataRow drSelected = Client.PatientChargeDetail.GetById(nPatientChargeDetailId);

            // The null check comes before any column read, so a missing id gives this message.
            if (drSelected == null) throw new Exception("Item not found");

            int nBillQuoteFlag = Convert.ToInt32(drSelected["BillQuoteFlag"]);
            int nPatientBillQuoteId = Convert.ToInt32(drSelected["PatientBillQuoteId"]);
            int nChargeTypeId = Convert.ToInt32(drSelected["ChargeTypeId"]);
            double dPriceEach = Convert.ToDouble(drSelected["PriceEach"]);
            double dTotalDiscountOld = Convert.ToDouble(drSelected["totaldiscount"]);
            bool bUserEntryOld = Convert.ToBoolean(drSelected["UserEntry"]);
            // The tax flags are not changed by a fee edit. They are read back from the row and
            // written again unchanged.
            bool bTax1 = Convert.ToBoolean(drSelected["Tax1"]);
            bool bTax2 = Convert.ToBoolean(drSelected["Tax2"]);

            // The line must belong to the invoice id the caller passed.
            if (nPatientBillId != nPatientBillQuoteId)
            {
                throw new Exception("Item does not belong to the invoice");
            }

            // Quote lines are rejected. Only bill lines are repriced here.
            if (nBillQuoteFlag != BillQuoteFlags.Bill)
            {
                throw new Exception("Item does not belong to an invoice");
            }

            // Only the four automatic cost charge types can be repriced this way.
            if (nChargeTypeId != ChargeTypes.ORFee && nChargeTypeId != ChargeTypes.Anesthesia && nChargeTypeId != ChargeTypes.Recovery && nChargeTypeId != ChargeTypes.Assistant)
            {
                throw new Exception("Item type not supported");
            }

            // Quantity is fixed at 1, so the total price equals the entered price.
            Double dNewQty = 1;
            Double dTotalPrice = dNewQty * dPrice;
            // Discounts are re-evaluated against the new price. For example, a price of 500 with
            // 50 of discounts gives a fee of 450.
            Double dTotalDiscount = Client.PatientDiscounts.GetTotalDiscount(nPatientBillQuoteId, nBillQuoteFlag, nPatientChargeDetailId, dNewQty, dTotalPrice);
            Double dTotalFee = dTotalPrice - dTotalDiscount;

            // Update costs
            if (nChargeTypeId == ChargeTypes.ORFee || nChargeTypeId == ChargeTypes.Anesthesia)
            {
                // Procedure rows are rescaled from the old PriceEach and old discount, so this
                // runs before UpdateCostsById overwrites them.
                Client.PatientChargeDetail.UpdateCostsByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeId, bUserEntryOld,
                    dTotalPrice, dTotalDiscount, dPriceEach, dTotalDiscountOld);
            }

            // Same received-date rule as Update. Invoice types 0, 3, 4 and 5 move the received
            // date to the start date.
            int nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nPatientBillQuoteId);

            // check invoice types that update received date
            switch (nInvoiceType)
            {
                case 0:
                case 3:
                case 4:
                case 5:
                    Client.PatientChargeDetail.UpdateReceivedDateById(nPatientChargeDetailId, dtStartDate);
                    break;
            }

            // update price only if nBillQuoteFlag is Bill
            Client.PatientChargeDetail.UpdateCostsById(nPatientChargeDetailId, dTotalPrice, dTotalDiscount, dTotalFee, bTax1, bTax2, dtStartDate, dtEndDate);

            // recalculate bill
            Client.PatientBills.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
        }

        /// <summary>
        /// Update the costs fields OR or Anesthesia in the procedure item when the user edit the cost,
        /// to reflect the economics
        /// </summary>        
        public void UpdateCostsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType,
            bool bUserEntry, double dNewCost, double dNewDiscount, double dOldCost, double dOldDiscount)
        {
            // Rescales the ORCost/ORDiscount or AnesthesiaCost/AnesthesiaDiscount columns of every
            // procedure row of the bill or quote. User-entered lines and unchanged values return
            // early. For example, an old cost of 600 and a new cost of 450 multiply each row's
            // cost by 0.75.
            if (bUserEntry) return;

            // Exact double comparison. Any tiny difference still counts as a change.
            if (dNewCost == dOldCost && dNewDiscount == dOldDiscount) return;

            // Other charge types have no matching cost columns to rescale.
            if (nChargeType != ChargeTypes.ORFee && nChargeType != ChargeTypes.Anesthesia) return;

            String strCostType = "";
            String strFieldsUpdate = "";

            // Both ratios start at 1, so a parameter whose column is not being updated has no
            // effect.
            Double dPercentCost = 1;
            Double dPercentDiscount = 1;

            // Picks the column name prefix. Only these two fixed strings can reach the SQL.
            if (nChargeType == ChargeTypes.ORFee)
            {
                strCostType = "OR";
            }
            if (nChargeType == ChargeTypes.Anesthesia)
            {
                strCostType = "Anesthesia";
            }

            // Update Cost
            if (dNewCost != dOldCost && dOldCost != 0)
            {
                // When the old cost is 0, no ratio exists, so cost columns are left as they are.
                strFieldsUpdate += strCostType + "Cost = " + strCostType + "Cost * ?percentCost";
                dPercentCost = dNewCost / dOldCost;
            }

            // Update Discount
            if (dNewDiscount != dOldDiscount)
            {
                // With a non-zero old discount, each row's discount is scaled by the same ratio.
                // For example, 60 becoming 30 halves every row's discount.
                if (dOldDiscount != 0)
                {
                    if (strFieldsUpdate.Length > 0) { strFieldsUpdate += ", "; }
                    strFieldsUpdate += strCostType + "Discount = " + strCostType + "Discount * ?percentDiscount";
                    dPercentDiscount = dNewDiscount / dOldDiscount;
                }
                else if (dNewCost != 0)
                {
                    if (strFieldsUpdate.Length > 0) { strFieldsUpdate += ", "; }
                    // With no old discount, each row's discount becomes its cost times the new
                    // discount over the new cost. MySQL applies single-table UPDATE assignments
                    // left to right, so this reads the cost already scaled in the same statement.
                    // For example, a 45 discount on a 450 cost sets each row to 10% of its cost.
                    strFieldsUpdate += strCostType + "Discount = " + strCostType + "Cost * ?percentDiscount";
                    dPercentDiscount = dNewDiscount / dNewCost;
                }
            }

            // Returns when neither column qualified. One case is a new cost of 0 while the old
            // cost and old discount are also 0.
            if (strFieldsUpdate.Length == 0) return;

            #region SQL Update Clause
            // The placeholder is replaced as text because column assignments cannot be passed as
            // parameters. The values themselves stay parameters.
            string strSql = @"UPDATE patientchargedetail SET ?FieldsUpdate 
                            WHERE billquoteflag = ?billquoteflag AND patientbillquoteid = ?patientbillquoteid AND chargetypeid = ?chargetypeidProcedure;";
            #endregion

            // Inserts the assignment list built above.
            strSql = strSql.Replace("?FieldsUpdate", strFieldsUpdate);

            #region DBParams
            Dictionary<string, object> parameters = new Dictionary<string, object>
                    {
                        {"?percentCost", dPercentCost},
                        {"?percentDiscount", dPercentDiscount},
                        {"?billquoteflag", nBillQuoteFlag},
                        {"?patientbillquoteid", nPatientBillQuoteId},
                        {"?chargetypeidProcedure", ChargeTypes.Procedure}
                    };
            #endregion

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Writes a line as a single unit. Quantity becomes 1 and PriceEach equals TotalPrice, so
        /// PriceEach later serves as the old cost when costs are rescaled.
        /// </summary>
        public void UpdateCostsById(int nPatientChargeDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee,
            bool bTax1, bool bTax2, DateTime dtStart, DateTime dtEnd)
        {
            string strSql = @"
                UPDATE PatientChargeDetail SET
                    Quantity = ?qty, 
                    PriceEach = ?priceeach, 
                    TotalPrice = ?totalprice, 
                    TotalDiscount = ?totaldiscount, 
                    TotalAmount = ?totalamount, 
                    tax1 = ?tax1,
                    tax2 = ?tax2,
                    StartDate=?StartDate, 
                    EndDate=?EndDate
                WHERE patientchargedetailid = ?patientchargedetailid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?qty", 1},
                {"?priceeach", dTotalPrice},
                {"?totalprice", dTotalPrice},
                {"?totaldiscount", dTotalDiscount},
                {"?totalamount", dTotalFee},
                {"?tax1", bTax1},
                {"?tax2", bTax2},
                {"?patientchargedetailid", nPatientChargeDetailId},
                {"?StartDate", dtStart},
                {"?EndDate", dtEnd}
            };

            Client.Execute(strSql, parameters);
        }
        
        public void UpdateTaxesToZeroByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // Clears both tax flags, the tax type ids and every tax amount on all rows of the bill
            // or quote.
            string strSql = @"
                UPDATE PatientChargeDetail SET
                    tax1 = 0,
                    tax2 = 0,
                    TaxTypeId1 = 0, 
                    TaxTypeId2 = 0,
                    TaxAmount1 = 0,
                    TaxAmount2 = 0,
                    taxamount = 0
                WHERE billquoteflag = ?billquoteflag
                    AND patientbillquoteid = ?patientbillquoteid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?billquoteflag", nBillQuoteFlag},
                {"?patientbillquoteid", nPatientBillQuoteId}
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// recalculate invoice / quote taxes
        /// </summary>
        public void UpdateTaxesByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag,
            bool resetProcedureTaxes, bool resetProductTaxes, bool resetOrTaxes, bool resetRecoveryTaxes,
            int nChargeTypeProcedure, int nChargeTypeProduct, int nChargeTypeORFee, int nChargeTypeAnesthesia,
            int nChargeTypeAssistant, int nChargeTypeRecovery)
        {
            // A reset runs only if at least one category is requested. The tax types and then the
            // tax amounts are always updated afterwards, in that order.
            if (resetProcedureTaxes | resetProductTaxes | resetOrTaxes | resetRecoveryTaxes)
            {
                resetTaxesByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag,
                                               resetProcedureTaxes, resetProductTaxes, resetOrTaxes, resetRecoveryTaxes,
                                               nChargeTypeProcedure, nChargeTypeProduct, nChargeTypeORFee, nChargeTypeAnesthesia,
                                               nChargeTypeAssistant, nChargeTypeRecovery);
            }

            updateTaxTypesByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag,
                                               nChargeTypeProcedure, nChargeTypeProduct, nChargeTypeORFee, nChargeTypeAnesthesia,
                                               nChargeTypeAssistant, nChargeTypeRecovery);

            updateTaxAmountsByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag);
        }

        public void UpdateTotalDiscountTotalAmountById(int nPatientChartDetailId, double dTotalDiscount)
        {
            // Recomputes the amount from the stored discount. MySQL evaluates assignments left to
            // right, so TotalAmount uses the old TotalDiscount before it is replaced. For example,
            // an amount of 450 with a discount of 50 and a new discount of 80 gives 450 + 50 − 80
            // = 420. Swapping the two assignments would break this.
            string strSql = "UPDATE PatientChargeDetail SET TotalAmount = TotalAmount + TotalDiscount - ?TotalDiscount, TotalDiscount = ?TotalDiscount WHERE PatientChargeDetailId = ?PatientChargeDetailId";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?PatientChargeDetailId", nPatientChartDetailId},
                {"?TotalDiscount", dTotalDiscount}
            };

            Client.Execute(strSql, parameters);
        }

        public void UpdateTotalDiscountTotalAmountById(int nPatientChartDetailId, double dTotalDiscount, double dTotalFee)
        {
            // Unlike the overload above, both values are set directly as given, with no arithmetic
            // on the stored values.
            string strSql = "UPDATE patientchargedetail SET TotalDiscount = ?dTotalDiscount, TotalAmount = ?dTotalFee WHERE patientchargedetailid = ?nPatientChartDetailID;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?nPatientChartDetailID", nPatientChartDetailId},
                {"?dTotalDiscount", dTotalDiscount},
                {"?dTotalFee", dTotalFee}
            };

            Client.Execute(strSql, parameters);
        }

        public void DeleteQuoteItemsByIds(List<int> nPatientChargeDetailIds, bool bDeletePatientDiscountsSkipped, 
            bool bCalculateQuote, string strComputerName, string strComputerUserName)
        {
            // Each id is handled fully, including any recalculation, before the next id starts. N
            // ids can therefore trigger N quote recalculations.
            foreach (int PatientChargeDetailId in nPatientChargeDetailIds)
            {
                DataRow drItem = Client.PatientChargeDetail.GetById(PatientChargeDetailId);

                // Parent id and charge type are read before the row is deleted, because the
                // recalculation below still needs them.
                int nPatientQuoteId = Convert.ToInt32(drItem["PatientBillQuoteId"]);
                int nChargeTypeId = Convert.ToInt32(drItem["ChargeTypeId"]);
                
                // Delete discounts from quote item
                Client.PatientDiscounts.DeleteByPatientChargeDetailId(PatientChargeDetailId);

                // Delete OR and Anesthesia cost values from quote item
                UpdateORAnesthesiaCostDiscountbyId(PatientChargeDetailId, BillQuoteFlags.Quote); 

                // Delete skipped quote discounts from this item
                if (bDeletePatientDiscountsSkipped)
                {
                    // Skip records are kept unless the caller asks for their removal.
                    Client.PatientChargeDetailSkipPatientDiscounts.DeleteByPatientChargeDetailId(PatientChargeDetailId);
                }

                // Delete quote item 
                Delete(PatientChargeDetailId);

                // Recalculate Quote if needed
                if (bCalculateQuote)
                {
                    // Deleting a procedure item passes true for the first four recalculation
                    // flags. Other item types pass all false.
                    if (nChargeTypeId == ChargeTypes.Procedure) // Delete quote item type Procedure
                    {
                        Client.PatientQuotes.Calculate(nPatientQuoteId, true, true, true, true,
                        false, false, false, false, strComputerName, strComputerUserName); 
                    }
                    else // Delete not quote item type Procedure
                    {
                        Client.PatientQuotes.Calculate(nPatientQuoteId, false, false, false, false,
                        false, false, false, false, strComputerName, strComputerUserName); 
                    }
                }
            }
        }

        public void DeleteQuoteSalesPackage(int nPatientQuoteId, int nSalesPackageId, int nGroupedSalesPackageId,  
            string strComputerName, string strComputerUserName)
        {
            // Collects the quote items that belong to the given sales package ids.
            List<int> nIdsToDelete = Client.PatientChargeDetail.GetIdsWithSalesPackages(nPatientQuoteId, BillQuoteFlags.Quote, nSalesPackageId, nGroupedSalesPackageId, false);

            if(nIdsToDelete.Count > 0)
            {
                // Deletes them with their skipped-discount records and recalculates the quote
                // after each deletion. Nothing happens when no items match.
                Client.PatientChargeDetail.DeleteQuoteItemsByIds(nIdsToDelete, true, true, strComputerName, strComputerUserName); 
            }
        }

        #endregion
    }
}
