/*
 * Reads, prices, taxes, copies and deletes patient charge lines that belong to one bill or quote,
 * which is identified by a quote id plus a bill/quote flag. Every query goes through Client with
 * named "?" parameters held in a dictionary. The cost helpers read facility discount settings,
 * procedure hours and assistant costs, and write cost lines with a quantity of one or the OR and
 * anesthesia cost columns. The tax helpers set tax type ids and tax1/tax2 flags from
 * vPatientChargeDetailTaxes, and updateTaxAmountsByPatientBillQuoteId turns those flags and
 * TotalAmount into amounts, so amounts match the flags only when it runs after them. The package
 * and copy helpers insert rows with INSERT ... SELECT, and promotional discounts are reversed on
 * the line before their records are deleted.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;
namespace JaltaLio.DataAccess.Database
{
	public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail
	{
        /// <summary>
        /// Returns the recovery discount configured on the facility row for the given procedure
        /// count. A missing facility row, or any scheme id other than 2 or 3, returns 0.
        /// </summary>
        private double getRecoverySlidingDiscount( int nFacilityId, int nProceduresCount ) {
            int nSDPId = 0;
            double dDiscount = 0;
            // The facility row supplies both the scheme id and every discount column read below,
            // so it is fetched only once.
            System.Data.DataRow drDiscScheme = Client.ServiceFacilities.GetById(nFacilityId);
            if (drDiscScheme != null) {
                switch (System.Convert.ToInt32(drDiscScheme["recoverydiscountschemeid"])) {
                    // Scheme 2 only records the id of a flat percentage here; the value itself is
                    // looked up after the switch. If that id is 0, the result stays 0.
                    case 2://SDP
                        nSDPId = System.Convert.ToInt32(drDiscScheme["recoverydiscountpctid"]);
                        break;
                    case 3://PC
                        // Scheme 3 picks a column by procedure count: 0 gives 0, 1 to 4 read
                        // otherdiscount1 to otherdiscount4, and anything else falls to the
                        // default. For example, a count of 7, or a negative count, reads
                        // otherdiscount5.
                        switch (nProceduresCount) {
                            case 0:
                                dDiscount = 0;
                                break;
                            case 1:
                                dDiscount = System.Convert.ToDouble(drDiscScheme["otherdiscount1"]);
                                break;
                            case 2:
                                dDiscount = System.Convert.ToDouble(drDiscScheme["otherdiscount2"]);
                                break;
                            case 3:
                                dDiscount = System.Convert.ToDouble(drDiscScheme["otherdiscount3"]);
                                break;
                            case 4:
                                dDiscount = System.Convert.ToDouble(drDiscScheme["otherdiscount4"]);
                                break;
                            default:
                                dDiscount = System.Convert.ToDouble(drDiscScheme["otherdiscount5"]);
                                break;
                        }
                        break;
                }
            }
            // nSDPId can only be non-zero after scheme 2, so this lookup replaces dDiscount only
            // in that case.
            if (nSDPId > 0) {
                dDiscount = Client.FlatDiscountPct.GetDiscountById(nSDPId);
            }
            return dDiscount;
        }
        /// <summary>
        /// Overwrites the pricing, tax flags and income user/facility of one existing charge line.
        /// PriceEach and TotalPrice both receive dCost, so the line is priced as a single unit.
        /// TaxAmount columns are not touched here; updateTaxAmountsByPatientBillQuoteId recomputes
        /// them from the new TotalAmount.
        /// </summary>
        private void updateCostItemById( int nPatientChargeDetailId, double dCost, double dTotalDiscount, bool bTax1, bool bTax2, int nProviderId, int nFacilityId ) {
            string strSql = @"
                UPDATE patientchargedetail SET
                    PriceEach = ?priceeach,
                    TotalPrice = ?totalprice,
                    TotalDiscount = ?totaldiscount,
                    TotalAmount = ?totalamount,
                    tax1 = ?tax1,
                    tax2 = ?tax2,
                    IncomeUserId = ?incomeuserid,
                    incomefacilityid = ?incomefacilityid
                WHERE patientchargedetailid = ?patientchargedetailid;";

            // TotalAmount is derived as cost minus discount: a cost of 500 with a discount of 75
            // stores 425. A discount larger than the cost stores a negative amount.
            var dictionary = new Dictionary<string, object>{
                {"?priceeach", dCost },
                {"?totalprice", dCost },
                {"?totaldiscount", dTotalDiscount },
                {"?totalamount", (dCost - dTotalDiscount) },
                {"?tax1", bTax1 },
                {"?tax2", bTax2 },
                {"?incomeuserid", nProviderId },
                {"?incomefacilityid", nFacilityId },
                {"?patientchargedetailid", nPatientChargeDetailId }
            };

            Client.Execute(strSql, dictionary);


        }
        /// <summary>
        /// Inserts a new charge line of the given charge type with Quantity fixed at 1 and the
        /// invoice date as StartDate. Pricing follows the same rules as updateCostItemById. The
        /// value returned is whatever Client.Execute returns for the insert.
        /// </summary>
        private int insertCostItem( int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, DateTime dtInvoiceDate, double dCost, double dTotalDiscount, bool bTax1, bool bTax2, int nProviderId, int nFacilityId ) {
            string strSql = @"
                INSERT INTO PatientChargeDetail 
                    (PatientBillQuoteId, BillQuoteFlag, ChargeTypeId, StartDate, Quantity, 
                    PriceEach, TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, 
                    IncomeUserId, IncomeFacilityId)
                VALUES 
                    (?patientbillquoteid, ?billquoteflag, ?chargetypeid, ?startdate, ?qty, 
                    ?priceeach, ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2,
                    ?incomeuserid, ?incomefacilityid)";

            var dictionary = new Dictionary<string, object>{
                {"?patientbillquoteid", nPatientBillQuoteId },
                {"?billquoteflag", nBillQuoteFlag },
                {"?chargetypeid", nChargeType },
                {"?startdate", dtInvoiceDate },
                {"?qty",1 },
                {"?priceeach", dCost },
                {"?totalprice", dCost },
                {"?totaldiscount", dTotalDiscount },
                {"?totalamount", (dCost - dTotalDiscount) },
                {"?tax1", bTax1 },
                {"?tax2", bTax2 },
                {"?incomeuserid", nProviderId },
                {"?incomefacilityid", nFacilityId }
            };

            return Client.Execute(strSql, dictionary);
        }
        /// <summary>
        /// Writes only ORCost and ORDiscount on one line. PriceEach, TotalAmount and the tax
        /// columns keep their current values.
        /// </summary>
        private void updateORCostDiscountById( int nPatientChargeDetailId, double dCost, double dDiscount ) {
            string strSql = "UPDATE patientchargedetail SET ORCost = ?orcost, ORDiscount = ?ordiscount WHERE patientchargedetailid = ?patientchargedetailid;";

            var dictionary = new Dictionary<string, object>{
                {"?orcost", dCost },
                {"?ordiscount", dDiscount },
                {"?patientchargedetailid", nPatientChargeDetailId }
            };

            Client.Execute(strSql, dictionary);
        }
        /// <summary>
        /// Loads the anesthesia fee type, the discount scheme id and the five tiered discount
        /// columns for one service facility, so a caller can pick a tier without reading the whole
        /// facility row.
        /// </summary>
        private System.Data.DataRow getAnesthesiaDiscountsByFacilityId( int nFacilityId ) {
            string strSql = @"
                SELECT anesthesiafeetype, anesthesiadiscountschemeid, anesthesiadiscount1, anesthesiadiscount2, anesthesiadiscount3, anesthesiadiscount4, anesthesiadiscount5
                FROM servicefacilities WHERE servicefacilityid = ?servicefacilityid;";

            DataRow oResult = null;

            var dictionary = new Dictionary<string, object>{
                {"?servicefacilityid", nFacilityId }
            };

            oResult = Client.GetDataRow(strSql, dictionary);

            return oResult;
        }
        /// <summary>
        /// Lists the open procedure lines of one charge type on a bill or quote, with the billed
        /// hours and the facility's anesthesia cost for each line. Paid lines (PatientBillPaymentId
        /// not 0) are excluded, and so are lines flagged as traded, refund-traded or forfeited in
        /// any of the three forfeit columns.
        /// </summary>
        private System.Data.DataTable getAnesthesiaProcedureCharges( int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, int nFacilityId ) {
            // The LEFT JOIN keeps procedures that have no entry for this facility, and IFNULL
            // gives them a facilitycost of 0. hours is expnumhours times quantity, so 1.5 hours
            // times 2 gives 3. Rows come back ordered by line id.
            string strSql = @"
                SELECT 
                    patientchargedetailid, priceeach, (expnumhours * quantity) As hours, ifnull(servicefacilityprocedures.anesthesiacost,0) as facilitycost
                FROM patientchargedetail
                LEFT JOIN servicefacilityprocedures ON (patientchargedetail.procedureproductid = servicefacilityprocedures.proceduresubid AND servicefacilityprocedures.servicefacilityid = ?servicefacilityid)
                WHERE billquoteflag = ?billquoteflag AND patientbillquoteid = ?patientbillquoteid AND chargetypeid = ?chargetypeid AND PatientBillPaymentId = 0 AND IFNULL(Traded, 0) = 0 AND IFNULL(RefundTrade, 0) = 0 
                AND IFNULL(Forfeited, 0) = 0 AND IFNULL(ForfeitItem, 0) = 0 AND IFNULL(ForfeitedItem, 0) = 0 
                ORDER BY patientchargedetail.chargetypeid, patientchargedetail.patientchargedetailid;";

            var dictionary = new Dictionary<string, object>{
                {"?servicefacilityid", nFacilityId },
                {"?billquoteflag", nBillQuoteFlag },
                {"?patientbillquoteid", nPatientBillQuoteId },
                {"?chargetypeid", nChargeType }
            };

            return Client.GetDataTable(strSql, dictionary);
        }
        /// <summary>
        /// Writes only AnesthesiaCost and AnesthesiaDiscount on one line, in the same way
        /// updateORCostDiscountById writes the OR columns.
        /// </summary>
        private void updateAnesthesiaCostDiscountById( int nPatientChargeDetailId, double dCost, double dDiscount ) {
            string strSql = "UPDATE patientchargedetail SET AnesthesiaCost = ?anesthesiacost, AnesthesiaDiscount = ?anesthesiadiscount WHERE patientchargedetailid = ?patientchargedetailid;";

            var dictionary = new Dictionary<string, object>
            {
                {"?anesthesiacost", dCost },
                {"?anesthesiadiscount", dDiscount },
                {"?patientchargedetailid", nPatientChargeDetailId }
            };

            Client.Execute(strSql, dictionary);
        }
        /// <summary>
        /// Sums expnumhours times Quantity over the lines of one charge type on a bill or quote.
        /// IFNULL turns an empty set into 0.
        /// </summary>
        private double getHoursByPatientBillQuoteId( int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType ) {
            // NOT IFNULL(packageid, 0) is true only when packageid is NULL or 0, so lines that
            // came from a package add no hours. Unlike the assistant-cost query, this one does not
            // exclude paid, traded or forfeited lines.
            string strSql = @"
                SELECT IFNULL(SUM(expnumhours * Quantity), 0) AS hours 
                FROM patientchargedetail
                WHERE billquoteflag = ?billquoteflag
                    AND patientbillquoteid = ?patientbillquoteid
                    AND NOT IFNULL(packageid, 0)
                    AND chargetypeid = ?chargetypeid;";

            var dictionary = new Dictionary<string, object>
            {
                {"?billquoteflag", nBillQuoteFlag },
                {"?patientbillquoteid", nPatientBillQuoteId },
                {"?chargetypeid", nChargeType }
            };
            return Client.GetValue<double>(strSql, dictionary);
        }
        /// <summary>
        /// Sums the facility's assistantcost over the open, non-package lines of one charge type.
        /// Empty input gives 0.
        /// </summary>
        private double getAssistantCostByPatientBillQuoteId( int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, int nFacilityId ) {
            // The INNER JOIN drops procedures that have no ServiceFacilityProcedures row, and the
            // facility filter sits in WHERE, so only this facility's rows add cost. The exclusions
            // match getAnesthesiaProcedureCharges, plus the package exclusion used for hours.
            string strSql = @"
                SELECT IFNULL(SUM(assistantcost), 0) AS assistantcost
                FROM patientchargedetail
                    INNER JOIN ServiceFacilityProcedures
                    ON(patientchargedetail.procedureproductid = ServiceFacilityProcedures.proceduresubid)
                WHERE ServiceFacilityProcedures.servicefacilityid = ?servicefacilityid
                    AND billquoteflag = ?billquoteflag
                    AND patientbillquoteid = ?patientbillquoteid
                    AND NOT IFNULL(packageid, 0)
                    AND chargetypeid = ?chargetypeid
                    AND PatientBillPaymentId = 0 
                    AND IFNULL(Traded, 0) = 0 AND IFNULL(RefundTrade, 0) = 0 
                    AND IFNULL(Forfeited, 0) = 0 AND IFNULL(ForfeitItem, 0) = 0 AND IFNULL(ForfeitedItem, 0) = 0 
                    ";

            var dictionary = new Dictionary<string, object>
            {
                {"?servicefacilityid", nFacilityId },
                {"?billquoteflag", nBillQuoteFlag },
                {"?patientbillquoteid", nPatientBillQuoteId },
                {"?chargetypeid", nChargeType }
            };

            return  Client.GetValue<double>(strSql, dictionary);

        }


        /// <summary>
        /// Recomputes the tax1/tax2 flags of the unpaid lines on a bill or quote, limited to the
        /// charge types whose reset flag is set. resetOrTaxes covers the OR fee, anesthesia and
        /// assistant types together.
        /// </summary>
        private void resetTaxesByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, bool resetProcedureTaxes, bool resetProductTaxes, bool resetOrTaxes, bool resetRecoveryTaxes, int nChargeTypeProcedure, int nChargeTypeProduct, int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeAssistant, int nChargeTypeRecovery) {
            // When the view reports a tax type on either slot, tax1 becomes TaxType1 > 0 AND
            // TaxType1YesNo, and tax2 is computed the same way from slot 2. Otherwise tax1 falls
            // back to TaxYesNo and tax2 becomes 0. For example, TaxType1 = 0, TaxType2 = 3 and
            // TaxType2YesNo = 1 give tax1 = 0 and tax2 = 1.
            string strSql = @"
                UPDATE PatientChargeDetail, vPatientChargeDetailTaxes SET
                    tax1 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType1 > 0 AND TaxType1YesNo, TaxYesNo),
                    tax2 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType2 > 0 AND TaxType2YesNo, 0)
                WHERE PatientChargeDetail.PatientChargeDetailId = vPatientChargeDetailTaxes.PatientChargeDetailId
                    AND billquoteflag = ?billquoteflag
                    AND patientbillquoteid = ?patientbillquoteid
                    AND PatientBillPaymentIdDetail = 0
                    AND ChargeTypeId IN(?chargetypeid1, ?chargetypeid2, ?chargetypeid3, 
                                        ?chargetypeid4, ?chargetypeid5, ?chargetypeid6);";

            // A cleared flag puts -1 in that placeholder. All six slots stay bound while that type
            // is left out, as long as no charge type uses the id -1.
            var dictionary = new Dictionary<string, object>
            {
                {"?billquoteflag", nBillQuoteFlag },
                {"?patientbillquoteid", nPatientBillQuoteId },
                {"?chargetypeid1", resetProcedureTaxes ? nChargeTypeProcedure : -1 },
                {"?chargetypeid2", resetProductTaxes ? nChargeTypeProduct : -1},
                {"?chargetypeid3", resetOrTaxes ? nChargeTypeORFee : -1},
                {"?chargetypeid4", resetOrTaxes ? nChargeTypeAnesthesia : -1},
                {"?chargetypeid5", resetOrTaxes ? nChargeTypeAssistant : -1},
                {"?chargetypeid6", resetRecoveryTaxes ? nChargeTypeRecovery : -1}
            };

            Client.Execute(strSql, dictionary);
        }
        /// <summary>
        /// Quote-side version of the tax flag reset. It uses the ChargeTypes constants instead of
        /// passed ids, and it has no PatientBillPaymentIdDetail filter, so paid lines are reset as
        /// well.
        /// </summary>
        public void resetQuoteTaxesByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, bool resetProcedureTaxes, bool resetProductTaxes, bool resetRecoveryTaxes) {
            string strSql = @"
                    UPDATE PatientChargeDetail, vPatientChargeDetailTaxes SET
                        tax1 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType1 > 0 AND TaxType1YesNo, TaxYesNo),
                        tax2 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType2 > 0 AND TaxType2YesNo, 0)
                    WHERE PatientChargeDetail.PatientChargeDetailId = vPatientChargeDetailTaxes.PatientChargeDetailId
                        AND billquoteflag = ?billquoteflag
                        AND patientbillquoteid = ?patientbillquoteid
                        AND ChargeTypeId IN(?chargetypeid1, ?chargetypeid2, ?chargetypeid3, 
                                            ?chargetypeid4, ?chargetypeid5, ?chargetypeid6);";


            // Here resetProcedureTaxes controls the OR fee, anesthesia and assistant slots along
            // with procedures, and there is no separate OR flag. A cleared flag binds -1 in the
            // same way as in resetTaxesByPatientBillQuoteId.
            var dictionary = new Dictionary<string, object>
            {
                {"?billquoteflag", nBillQuoteFlag },
                {"?patientbillquoteid", nPatientBillQuoteId },
                {"?chargetypeid1", resetProcedureTaxes ? ChargeTypes.Procedure : -1},
                {"?chargetypeid2", resetProductTaxes ? ChargeTypes.Product : -1},
                {"?chargetypeid3", resetProcedureTaxes ? ChargeTypes.ORFee : -1},
                {"?chargetypeid4", resetProcedureTaxes ? ChargeTypes.Anesthesia : -1},
                {"?chargetypeid5", resetProcedureTaxes ? ChargeTypes.Assistant : -1},
                {"?chargetypeid6", resetRecoveryTaxes ? ChargeTypes.Recovery : -1}
            };

            Client.Execute(strSql, dictionary);

        }
        /// <summary>
        /// Copies the tax type ids from the view onto the unpaid lines of all six given charge
        /// types. A line with no tax type on either slot gets 0 in both ids. This sets only the
        /// ids; the tax1/tax2 flags are set by the reset methods.
        /// </summary>
        private void updateTaxTypesByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeProcedure, int nChargeTypeProduct, int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeAssistant, int nChargeTypeRecovery) {

            string strSql = @"
                UPDATE PatientChargeDetail, vPatientChargeDetailTaxes SET
                    TaxTypeId1 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType1, 0), 
                    TaxTypeId2 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType2, 0)
                WHERE PatientChargeDetail.PatientChargeDetailId = vPatientChargeDetailTaxes.PatientChargeDetailId
                    AND billquoteflag = ?billquoteflag
                    AND patientbillquoteid = ?patientbillquoteid
                    AND PatientBillPaymentIdDetail = 0
                    AND ChargeTypeId IN(?chargetypeid1, ?chargetypeid2, ?chargetypeid3, 
                                        ?chargetypeid4, ?chargetypeid5, ?chargetypeid6);";

            var dictionary = new Dictionary<string, object>
            {
                {"?billquoteflag", nBillQuoteFlag },
                {"?patientbillquoteid", nPatientBillQuoteId },
                {"?chargetypeid1", nChargeTypeProcedure},
                {"?chargetypeid2", nChargeTypeProduct},
                {"?chargetypeid3", nChargeTypeORFee},
                {"?chargetypeid4", nChargeTypeAnesthesia},
                {"?chargetypeid5", nChargeTypeAssistant},
                {"?chargetypeid6", nChargeTypeRecovery}
            };

            Client.Execute(strSql, dictionary);

        }
        /// <summary>
        /// Same update as updateTaxTypesByPatientBillQuoteId, but it uses the fixed ChargeTypes
        /// constants and has no unpaid filter, so every matching line on the quote is updated.
        /// </summary>
        public void updateQuoteTaxTypesByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag) {

            string strSql = @"
                UPDATE PatientChargeDetail, vPatientChargeDetailTaxes SET
                    TaxTypeId1 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType1, 0), 
                    TaxTypeId2 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType2, 0)
                WHERE PatientChargeDetail.PatientChargeDetailId = vPatientChargeDetailTaxes.PatientChargeDetailId
                    AND billquoteflag = ?billquoteflag
                    AND patientbillquoteid = ?patientbillquoteid
                    AND ChargeTypeId IN(?chargetypeid1, ?chargetypeid2, ?chargetypeid3, 
                                        ?chargetypeid4, ?chargetypeid5, ?chargetypeid6);";

            var dictionary = new Dictionary<string, object>
            {
                {"?billquoteflag", nBillQuoteFlag },
                {"?patientbillquoteid", nPatientBillQuoteId },
                {"?chargetypeid1", ChargeTypes.Procedure},
                {"?chargetypeid2", ChargeTypes.Product},
                {"?chargetypeid3", ChargeTypes.ORFee},
                {"?chargetypeid4", ChargeTypes.Anesthesia},
                {"?chargetypeid5", ChargeTypes.Assistant},
                {"?chargetypeid6", ChargeTypes.Recovery}
            };

            Client.Execute(strSql, dictionary);
        }

        /// <summary>
        /// Recomputes TaxAmount1, TaxAmount2 and their total for the unpaid, non-membership lines
        /// of a bill or quote. The flags and tax types should already be set, because this reads
        /// tax1, tax2 and the view's rates.
        /// </summary>
        public void updateTaxAmountsByPatientBillQuoteId( int nPatientBillQuoteId, int nBillQuoteFlag ) {
            // Rates are percentages. With TotalAmount 250, tax1 set and TaxType1Rate 8, the result
            // is ROUND(250 * 8 / 100, 2) = 20.00. With no tax type on either slot, the rate falls
            // back to TaxRate, still gated by tax1. A clear tax1 gives 0.
            string strSql = @"
                UPDATE PatientChargeDetail, vPatientChargeDetailTaxes SET
                    TaxAmount1 = ROUND( IF(TaxType1 || TaxType2, IF(tax1, TotalAmount * TaxType1Rate, 0), IF(tax1, TotalAmount * TaxRate, 0)) / 100 , 2)
                WHERE PatientChargeDetail.PatientChargeDetailId = vPatientChargeDetailTaxes.PatientChargeDetailId
                    AND billquoteflag = ?billquoteflag
                    AND patientbillquoteid = ?patientbillquoteid
                    AND PatientBillPaymentIdDetail = 0
                    AND PatientChargeDetail.ChargeTypeId != ?ChargeTypeMembership
                    ;";

            // TaxAmount2 is 0 unless a tax type exists and tax2 is set; it has no TaxRate
            // fallback.
            strSql = strSql + Environment.NewLine + @"
                UPDATE PatientChargeDetail, vPatientChargeDetailTaxes SET
                    TaxAmount2 = ROUND( IF(TaxType1 || TaxType2, IF(tax2, TotalAmount * TaxType2Rate, 0), 0) / 100 , 2)
                WHERE PatientChargeDetail.PatientChargeDetailId = vPatientChargeDetailTaxes.PatientChargeDetailId
                    AND billquoteflag = ?billquoteflag
                    AND patientbillquoteid = ?patientbillquoteid
                    AND PatientBillPaymentIdDetail = 0
                    AND PatientChargeDetail.ChargeTypeId != ?ChargeTypeMembership
                    ;";

            // This statement must stay after the two above because it adds the freshly written
            // amounts: 20.00 plus 5.00 stores 25.00. All three statements go to the server in one
            // Execute call.
            strSql = strSql + Environment.NewLine + @"
                UPDATE patientchargedetail SET
                    taxamount = taxamount1 + taxamount2
                WHERE billquoteflag = ?billquoteflag 
                    AND patientbillquoteid = ?patientbillquoteid
                    AND PatientBillPaymentIdDetail = 0
                    AND PatientChargeDetail.ChargeTypeId != ?ChargeTypeMembership
                    ;";

            var dictionary = new Dictionary<string, object>{
                {"?billquoteflag", nBillQuoteFlag },
                {"?patientbillquoteid", nPatientBillQuoteId },
                {"?ChargeTypeMembership", ChargeTypes.Membership}
            };
            Client.Execute(strSql,dictionary);

        }
        /// <summary>
        /// Copies every detail line of a sales package into a bill or quote and then copies the
        /// package's discounts. The result comes from CountSalesPackageDetails for the package, not
        /// from the insert.
        /// </summary>
        private int AddFromSalesPackageDetails( int nPatientBillQuoteId, int nBillQuoteFlag, int nSalesPackageId, int nGroupedSalesPackageId = 0, DateTime? dtDetailsStartDate = null, int nPatientMembershipPlanId =0, int nAmountsMultiplier=1, bool bPriceAsZero=false ) {
            int nCount = -1;

            // Quantity, hours and money fields are multiplied by ?AmountsMultiplier. With a
            // multiplier of 3, Quantity 2 becomes 6 and TotalPrice 100 becomes 300, while
            // PriceEach and Cost are copied unscaled. ?PriceAsZero zeroes the price, discount, tax
            // and OR/anesthesia amounts but still scales Quantity and hours.
            string strSql = @"
                INSERT INTO patientchargedetail(
                    Patientchargedetailid, Patientbillquoteid, Procedureproductid, Quantity, Cost,
                    Taxamount, Priceeach, Totalprice, Totaldiscount, Totalamount, Expnumhours, Diagcode, Packageid,
                    Incomeuserid, Incomefacilityid, Modifier1, Modifier2, Modifier3, Modifier4, Integrationid,
                    Billquoteflag, Chargetypeid, Quickbooksbatchid, UserEntry, Tax1, Tax2, TaxAmount1, TaxAmount2, 
                    salespackageid, salespackagedetailid, 
                    InmediateSale, TaxTypeId1, TaxTypeId2, GroupedSalesPackageId, StartDate, 
                    ORCost, ORDiscount, AnesthesiaCost, AnesthesiaDiscount, Description, PatientMembershipPlanId)
                SELECT
                    NULL, ?patientbillid, Procedureproductid, Quantity * ?AmountsMultiplier, Cost,
                    IF(?PriceAsZero = 0, Taxamount * ?AmountsMultiplier, 0), IF(?PriceAsZero = 0, Priceeach, 0), IF(?PriceAsZero = 0, Totalprice * ?AmountsMultiplier, 0), IF(?PriceAsZero = 0, Totaldiscount * ?AmountsMultiplier, 0), IF(?PriceAsZero = 0, Totalamount * ?AmountsMultiplier, 0), Expnumhours * ?AmountsMultiplier, Diagcode, Packageid,
                    Incomeuserid, salespackagedetails.Incomefacilityid, Modifier1, Modifier2, Modifier3, Modifier4, Integrationid,
                    ?billquoteflag, Chargetypeid, 0, UserEntry, Tax1, Tax2, IF(?PriceAsZero = 0, TaxAmount1 * ?AmountsMultiplier, 0), IF(?PriceAsZero = 0, TaxAmount2 * ?AmountsMultiplier, 0), 
                    salespackagedetails.salespackageid, salespackagedetails.salespackagedetailid, 
                    IF((select count(*) from SalesPackagestypes where salespackagesid = salespackages.salespackageid and type = 0) > 0, 1, 0), TaxTypeId1, TaxTypeId2, ?nGroupedSalesPackageid, ?DetailsStartDate,
                    IF(?PriceAsZero = 0, salespackagedetails.ORCost * ?AmountsMultiplier, 0), IF(?PriceAsZero = 0, salespackagedetails.ORDiscount * ?AmountsMultiplier, 0), IF(?PriceAsZero = 0, salespackagedetails.AnesthesiaCost * ?AmountsMultiplier, 0), IF(?PriceAsZero = 0, salespackagedetails.AnesthesiaDiscount * ?AmountsMultiplier, 0), IF(IFNULL(SalesPackageDetails.Description, '') = '', IFNULL(vSalesPackageDetailDescriptions.Description, ''), IFNULL(SalesPackageDetails.Description, '')), ?PatientMembershipPlanId
                FROM salespackagedetails
                    INNER JOIN salespackages ON(salespackages.salespackageid = salespackagedetails.salespackageid)
                    LEFT JOIN vSalesPackageDetailDescriptions ON(SalesPackageDetails.SalesPackageDetailId = vSalesPackageDetailDescriptions.SalesPackageDetailId)
                WHERE salespackagedetails.SalesPackageId = ?SalesPackageId;";

            // A missing start date is replaced with a fixed default, so ?DetailsStartDate is never
            // bound to null.
            if (dtDetailsStartDate == null) {
                dtDetailsStartDate = new DateTime(1900, 01, 01);
            }

            var dictionary = new Dictionary<string, object>
            {
                {"?patientbillid", nPatientBillQuoteId },
                {"?billquoteflag", nBillQuoteFlag },
                {"?SalesPackageId", nSalesPackageId},
                {"?nGroupedSalesPackageid", nGroupedSalesPackageId},
                {"?DetailsStartDate", dtDetailsStartDate},
                {"?PatientMembershipPlanId", nPatientMembershipPlanId},
                {"?AmountsMultiplier" , nAmountsMultiplier},
                { "?PriceAsZero", bPriceAsZero }
            };

            // This runs before the discount copy, so the new lines exist before
            // CopyFromSalesPackageDiscounts attaches discounts to the bill or quote.
            Client.Execute(strSql, dictionary);

            nCount = CountSalesPackageDetails(nSalesPackageId);


            Client.PatientDiscounts.CopyFromSalesPackageDiscounts(nSalesPackageId, nPatientBillQuoteId, nBillQuoteFlag);

            return nCount;
            
        }

        /// <summary>
        /// Duplicates one charge line under another quote id and flag. The new line gets a new
        /// auto-assigned id. Columns left out of the list, such as StartDate, the modifiers and
        /// PatientMembershipPlanId, take the table defaults. The value returned is whatever
        /// Client.Execute returns.
        /// </summary>
        private int copyQuoteById(int nPatientChargeDetailId, int nPatientBillQuoteId, int nBillQuoteFlag) {
            string strSql = @"
                    INSERT INTO PatientChargeDetail(
                        PatientBillQuoteId, ProcedureProductId, Quantity, Cost, 
                        TaxAmount, PriceEach, TotalPrice, TotalDiscount, TotalAmount,
                        ExpNumHours, DiagCode, PackageId, Incomeuserid, Incomefacilityid, BillQuoteFlag, ChargeTypeId,
                        UserEntry, Tax1, Tax2, TaxAmount1, TaxAmount2, salespackageid, salespackagedetailid, InmediateSale,
                        SellerUserId, TaxTypeId1, TaxTypeId2,GroupedSalesPackageId,
                        orcost, ordiscount, anesthesiacost, anesthesiadiscount, Description)
                    SELECT
                        ?patientquoteid, ProcedureProductId, Quantity, Cost, 
                        TaxAmount, PriceEach, TotalPrice, TotalDiscount, TotalAmount,
                        ExpNumHours, DiagCode, PackageId, Incomeuserid, Incomefacilityid, ?billquoteflag, ChargeTypeId,
                        UserEntry, Tax1, Tax2, TaxAmount1, TaxAmount2, salespackageid, salespackagedetailid, InmediateSale,
                        SellerUserId, TaxTypeId1, TaxTypeId2, GroupedSalesPackageId,
                        orcost, ordiscount, anesthesiacost, anesthesiadiscount, Description
                    FROM PatientChargeDetail
                    WHERE PatientChargeDetailId = ?patientchargedetail;";

            var dictionary = new Dictionary<string, object>
            {
                {"?patientquoteid", nPatientBillQuoteId},
                {"?billquoteflag", nBillQuoteFlag},
                {"?patientchargedetail", nPatientChargeDetailId}

            };

            return Client.Execute(strSql, dictionary);
        }

        /// <summary>
        /// Copies every membership plan row attached to one charge line onto another charge line.
        /// Dates, payment plan and cancellation status are kept. CreatedUserId is reset to the
        /// logged-in user and CreatedDate to NOW().
        /// </summary>
        private void copyPatientMembershipPlanById( int nPatientChargeDetailId, int nNewPatientChargeDetailId ) {
            string strSql = @"
                INSERT INTO PatientMembershipPlans(
                    PatientChargeDetailId, MembershipPlanId, PaymentPlan, StartDate, EndDate, CreatedUserId, CreatedDate, Cancelled, CancelledUserId, CancelledDate)
                SELECT
                    ?NewPatientChargeDetailId, pmp.MembershipPlanId, pmp.PaymentPlan, pmp.StartDate, pmp.EndDate, ?CreatedUserId, NOW(), pmp.Cancelled, pmp.CancelledUserId, pmp.CancelledDate
                FROM
                    PatientMembershipPlans AS pmp
                WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            var dictionary = new Dictionary<string, object>
            {
                {"?NewPatientChargeDetailId", nNewPatientChargeDetailId},
                {"?CreatedUserId", Client.LoggedUserId},
                {"?PatientChargeDetailId", nPatientChargeDetailId}
            };

            Client.Execute(strSql,dictionary);
        }
        /// <summary>
        /// Removes the promotional discounts of one charge line. Each discount's amount is first
        /// added back to the line as a negative adjustment, and then all the discount records are
        /// deleted in one call.
        /// </summary>
        public void DeletePatientDiscountsPromotionalDiscounts(int nPatientChargeDetailId) {
            System.Data.DataSet dsDiscounts = Client.PatientDiscounts.GetPromotionalDiscountsByPatientChargeDetailId(nPatientChargeDetailId);
            if (dsDiscounts != null) {
                if (dsDiscounts.Tables.Count > 0 && dsDiscounts.Tables[0].Rows.Count > 0) {
                    List<int> arrIds = new List<int>();

                    double dQuantity = 0;
                    double dTotalPrice = 0;

                    // Quantity and TotalPrice stay 0 when the line is not found, so percentage and
                    // per-unit reversals then come to 0 and only fixed reversals change the line.
                    var pcd = Client.PatientChargeDetail.GetPromotionalDiscountsFieldsById(nPatientChargeDetailId);
                    if(pcd != null) {
                        dQuantity = Convert.ToDouble(pcd["Quantity"]);
                        dTotalPrice = Convert.ToDouble(pcd["TotalPrice"]);
                    }

                    int nId = 0;
                    int nDiscountSchemeId = 0;
                    double dDiscountValue = 0;
                    double dDiscountAmount = 0;
                    foreach (System.Data.DataRow dr in dsDiscounts.Tables[0].Rows) {
                        nId = Convert.ToInt32(dr["PatientDiscountId"]);
                        nDiscountSchemeId = Convert.ToInt32(dr["DiscountSchemeId"]);
                        dDiscountValue = Convert.ToDouble(dr["DiscountValue"]);
                        dDiscountAmount = 0;

                        // Scheme 2 is a percentage of TotalPrice: 10 on 200 gives 20. Scheme 4 is
                        // the value itself. Any other scheme is per unit: 5 on a quantity of 3
                        // gives 15.
                        if (nDiscountSchemeId == 2) {
                            dDiscountAmount = dTotalPrice * (dDiscountValue / 100);
                        } else if (nDiscountSchemeId == 4) {
                            dDiscountAmount = dDiscountValue;
                        } else {
                            dDiscountAmount = dQuantity * dDiscountValue;
                        }

                        // Passing the amount negated undoes the discount through the same
                        // add-discount path; the line is adjusted once per discount row.
                        Client.PatientChargeDetail.UpdateAddDiscountById(nPatientChargeDetailId, (dDiscountAmount * -1));

                        arrIds.Add(nId);


                    }

                    // Deletion happens once, after every reversal, using the ids collected in the
                    // loop.
                    Client.PatientDiscounts.Delete(arrIds);
                }
            }

            // The dataset is cleared and disposed whether or not it held rows.
            if (dsDiscounts != null) {
                dsDiscounts.Clear();
                dsDiscounts.Dispose();
                dsDiscounts = null;
            }
        }


        /// <summary>
        /// Deletes every line of a bill or quote except membership lines, including paid or traded
        /// lines, because there is no payment or trade filter.
        /// </summary>
        public void DeleteByPatientBillQuoteIdButMembership(int nPatientBillQuoteId, int nBillQuoteFlag) {
            string strSql = "DELETE FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag AND ChargeTypeId != ?ChargeTypeMembership";

            var dictionary = new Dictionary<string, object>
            {
                {"?PatientBillQuoteId", nPatientBillQuoteId},
                {"?BillQuoteFlag", nBillQuoteFlag},
                {"?ChargeTypeMembership", ChargeTypes.Membership}
            };

            Client.Execute(strSql, dictionary);
        }


	}
}
