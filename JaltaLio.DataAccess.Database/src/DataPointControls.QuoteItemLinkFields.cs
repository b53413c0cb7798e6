/*
 * Fills quote placeholders in a FullTextControl from two tables of a DataSet. The method first
 * reads one row of totals per charge type from "PatientChargeTotalQuotes". It then replaces each
 * <Quote.total...> tag with a sum or difference of those totals. Next it walks
 * "PatientChargeDetailQuoteItems" and, for each printable row, passes one value per tag to
 * ReplaceOne across several tag families (item, pitem, sitem, ritem, fitem), chosen by the row's
 * charge type. It ends by replacing every tag of those families with an empty string. The totals
 * must be gathered before any total tag is written, and the blanking has to come after the detail
 * loop.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
        /// <summary>
        /// The totals table is read by column name and the detail table by column position. Column
        /// order in the detail query therefore matters. Any change to it shifts every value read
        /// through oRow[n] below.
        /// </summary>
        public void addQuoteItemLinkFields(FullTextControl fullTextControl, DataSet dataSet)
        {
            // One accumulator set per charge type, all starting at 0, so a charge type with no
            // totals row contributes 0.00 to every tag that uses it. Each group holds tax part 1,
            // tax part 2, their combined tax, cost before discount, discount, and the row's final
            // total.
            double _dProcTotalTax = 0, _dProcTotalTax1 = 0, _dProcTotalTax2 = 0, _dproctotalcost = 0, _dproctotaldiscount = 0, _dprocfinaltotal = 0;
            double _dProdTotalTax = 0, _dProdTotalTax1 = 0, _dProdTotalTax2 = 0, _dprodtotalcost = 0, _dproddtotaldiscount = 0, _dprodfinaltotal = 0;
            double _dFacTotalTax = 0, _dFacTotalTax1 = 0, _dFacTotalTax2 = 0, _dfactotalcost = 0, _dfactotaldiscount = 0, _dfacfinaltotal = 0;
            double _dAneTotalTax = 0, _dAneTotalTax1 = 0, _dAneTotalTax2 = 0, _danetotalcost = 0, _danetotaldiscount = 0, _danefinaltotal = 0;
            double _dRecTotalTax = 0, _dRecTotalTax1 = 0, _dRecTotalTax2 = 0, _drectotalcost = 0, _drectotaldiscount = 0, _drecfinaltotal = 0;
            // The Assistant group has only the two tax parts and no combined tax. Sums that use
            // combined taxes further down never include an assistant term.
            double _dAssTotalTax1 = 0, _dAssTotalTax2 = 0, _dasstotalcost = 0, _dasstotaldiscount = 0, _dassfinaltotal = 0;
            // Throws if the DataSet has no table of this name, because the indexer then returns
            // null and .Rows is read from it.
            foreach (DataRow oRow in dataSet.Tables["PatientChargeTotalQuotes"].Rows)
            {
                int nChargeType = Convert.ToInt32(oRow["chargetypeid"]);
                double dTotalTax1 = Convert.ToDouble(oRow["totaltax1"]);
                double dTotalTax2 = Convert.ToDouble(oRow["totaltax2"]);
                // The combined tax is simply the sum of the two parts. For example, 12.50 + 3.25
                // gives 15.75.
                double dTotalTax = dTotalTax1 + dTotalTax2;
                double dtotalcost = Convert.ToDouble(oRow["totalcost"]);
                double dtotaldiscount = Convert.ToDouble(oRow["totaldiscount"]);
                double dfinaltotal = Convert.ToDouble(oRow["finaltotal"]);
                // Matched against the ChargeTypes constants. A row whose type matches none of the
                // six branches, such as Membership, is read but adds nothing to any total.
                if (nChargeType == ChargeTypes.Procedure)
                {
                    // These are plain assignments, not additions. If the table held two Procedure
                    // rows, the later row's values would fully replace the earlier ones, so the
                    // code relies on at most one row per charge type.
                    _dProcTotalTax1 = dTotalTax1;
                    _dProcTotalTax2 = dTotalTax2;
                    _dProcTotalTax = dTotalTax;
                    _dproctotalcost = dtotalcost;
                    _dproctotaldiscount = dtotaldiscount;
                    _dprocfinaltotal = dfinaltotal;
                }
                else if (nChargeType == ChargeTypes.Product)
                {
                    _dProdTotalTax1 = dTotalTax1;
                    _dProdTotalTax2 = dTotalTax2;
                    _dProdTotalTax = dTotalTax;
                    _dprodtotalcost = dtotalcost;
                    _dproddtotaldiscount = dtotaldiscount;
                    _dprodfinaltotal = dfinaltotal;
                }
                else if (nChargeType == ChargeTypes.ORFee)
                {
                    // ORFee values land in the "Fac" variables. Those variables feed the tags
                    // named "facility" and "ordiscount" below.
                    _dFacTotalTax1 = dTotalTax1;
                    _dFacTotalTax2 = dTotalTax2;
                    _dFacTotalTax = dTotalTax;
                    _dfactotalcost = dtotalcost;
                    _dfactotaldiscount = dtotaldiscount;
                    _dfacfinaltotal = dfinaltotal;
                }
                else if (nChargeType == ChargeTypes.Anesthesia)
                {
                    _dAneTotalTax1 = dTotalTax1;
                    _dAneTotalTax2 = dTotalTax2;
                    _dAneTotalTax = dTotalTax;
                    _danetotalcost = dtotalcost;
                    _danetotaldiscount = dtotaldiscount;
                    _danefinaltotal = dfinaltotal;
                }
                else if (nChargeType == ChargeTypes.Recovery)
                {
                    _dRecTotalTax1 = dTotalTax1;
                    _dRecTotalTax2 = dTotalTax2;
                    _dRecTotalTax = dTotalTax;
                    _drectotalcost = dtotalcost;
                    _drectotaldiscount = dtotaldiscount;
                    _drecfinaltotal = dfinaltotal;
                }
                else if (nChargeType == ChargeTypes.Assistant)
                {
                    // Only the tax parts are stored here, matching the reduced set of Assistant
                    // variables declared above.
                    _dAssTotalTax1 = dTotalTax1;
                    _dAssTotalTax2 = dTotalTax2;
                    _dasstotalcost = dtotalcost;
                    _dasstotaldiscount = dtotaldiscount;
                    _dassfinaltotal = dfinaltotal;
                }
            }
            // The format "#,##0.00;-#,##0.00" has two sections: positives get group separators and
            // two decimals, negatives the same with a leading minus. Separators follow the current
            // culture. For example, procedure cost 1500 minus discount 200 gives 1300, written
            // "1,300.00".
            fullTextControl.Replace("<Quote.total.procedurefees>", (_dproctotalcost - _dproctotaldiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.assistantfees>", (_dasstotalcost - _dasstotaldiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.facilityfees>", (_dfactotalcost - _dfactotaldiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.recoveryfacilityfees>", (_drectotalcost - _drectotaldiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.anesthesiafees>", (_danetotalcost - _danetotaldiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.productfees>", (_dprodtotalcost - _dproddtotaldiscount).ToString("#,##0.00;-#,##0.00"));
            // The "beforediscount" tags use the cost alone. A product cost of 1234.5 with a 100
            // discount still prints "1,234.50" here.
            fullTextControl.Replace("<Quote.total.productfeesbeforediscount>", _dprodtotalcost.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.facilityfeesbeforediscount>", _dfactotalcost.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.anesthesiafeesbeforediscount>", _danetotalcost.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.assistantfeesbeforediscount>", _dasstotalcost.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.recoveryfacilityfeesbeforediscount>", _drectotalcost.ToString("#,##0.00;-#,##0.00"));
            // Discount-only tags for single charge types. The procedure and OR fee discounts are
            // written further down.
            fullTextControl.Replace("<Quote.total.recoverytotaldiscount>", _drectotaldiscount.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.anesthesiatotaldiscount>", _danetotaldiscount.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.assistanttotaldiscount>", _dasstotaldiscount.ToString("#,##0.00;-#,##0.00"));
            // Procedure tax alone, as the combined value of both tax parts. The next tag adds the
            // product's combined tax to it.
            fullTextControl.Replace("<Quote.total.allproceduretaxes>", _dProcTotalTax.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.procprodtaxes>", (_dProcTotalTax + _dProdTotalTax).ToString("#,##0.00;-#,##0.00"));
            // Tax part 1 summed over the OR fee, recovery, anesthesia and assistant groups. The
            // next line does the same for tax part 2. For example, part-1 taxes of 10, 5, 8 and 2
            // print "25.00".
            fullTextControl.Replace("<Quote.total.allfacilitytaxes>", (_dFacTotalTax1 + _dRecTotalTax1 + _dAneTotalTax1 + _dAssTotalTax1).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.allfacilitytaxes2>", (_dFacTotalTax2 + _dRecTotalTax2 + _dAneTotalTax2 + _dAssTotalTax2).ToString("#,##0.00;-#,##0.00"));
            // These "fees" tags use the finaltotal column as stored, not a value rebuilt here from
            // cost, discount and tax.
            fullTextControl.Replace("<Quote.total.allprocedurefees>", _dprocfinaltotal.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.procprodfees>", (_dprocfinaltotal + _dprodfinaltotal).ToString("#,##0.00;-#,##0.00"));
            // Final totals of every charge type except anesthesia. Anesthesia is the only one of
            // the six groups left out of this sum.
            fullTextControl.Replace("<Quote.total.cost-anesthesia>", (_dprocfinaltotal + _dprodfinaltotal + _dfacfinaltotal + _drecfinaltotal + _dassfinaltotal).ToString("#,##0.00;-#,##0.00"));
            // The four facility-side groups: OR fee, anesthesia, recovery and assistant. The "2"
            // variant on the next line also adds the product final total.
            fullTextControl.Replace("<Quote.total.allfacilityfees>", (_dfacfinaltotal + _danefinaltotal + _drecfinaltotal + _dassfinaltotal).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.allfacilityfees2>", (_dprodfinaltotal + _dfacfinaltotal + _danefinaltotal + _drecfinaltotal + _dassfinaltotal).ToString("#,##0.00;-#,##0.00"));
            // Procedure plus product cost, before discount and with no tax added.
            fullTextControl.Replace("<Quote.total.allproductsproceduresbeforediscountandtaxes>", (_dproctotalcost + _dprodtotalcost).ToString("#,##0.00;-#,##0.00"));
            // Discounts of all six groups. The <Quote.total.discount> and DiscountsForAllServices
            // tags below print the same sum.
            fullTextControl.Replace("<Quote.total.discountallproductsprocedures>", (_dproctotaldiscount + _dproddtotaldiscount + _dfactotaldiscount + _danetotaldiscount + _drectotaldiscount + _dasstotaldiscount).ToString("#,##0.00;-#,##0.00"));
            // Cost of all six groups before discount. The after-discount tag on the next line
            // subtracts the sum of all six discounts from this same figure.
            fullTextControl.Replace("<Quote.total.allProcProdOrAnesthesiaRecoveryAssistantbeforediscounts>", (_dproctotalcost + _dprodtotalcost + _dfactotalcost + _danetotalcost + _drectotalcost + _dasstotalcost).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.allProcProdOrAnesthesiaRecoveryAssistantafterdiscounts>", (_dproctotalcost + _dprodtotalcost + _dfactotalcost + _danetotalcost + _drectotalcost + _dasstotalcost - (_dproctotaldiscount + _dproddtotaldiscount + _dfactotaldiscount + _danetotaldiscount + _drectotaldiscount + _dasstotaldiscount)).ToString("#,##0.00;-#,##0.00"));
            // Cost minus discount plus combined tax, for anesthesia and OR fee together. For
            // example, costs 800 and 2000, discounts 100 and 300, and taxes 40 and 90 give 2800 -
            // 400 + 130 = 2530, written "2,530.00".
            fullTextControl.Replace("<Quote.total.allanesthesiafacilityfeesafterdiscountandtaxes>", ((_danetotalcost + _dfactotalcost) - (_danetotaldiscount + _dfactotaldiscount) + (_dAneTotalTax + _dFacTotalTax)).ToString("#,##0.00;-#,##0.00"));
            // Same calculation as the previous tag, for product and procedure.
            fullTextControl.Replace("<Quote.total.allproductproceduresafterdiscountandtaxes>", ((_dprodtotalcost + _dproctotalcost) - (_dproddtotaldiscount + _dproctotaldiscount) + (_dProdTotalTax + _dProcTotalTax)).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.procedurefeestotalbeforediscountsandtaxes>", _dproctotalcost.ToString("#,##0.00;-#,##0.00"));
            // The individual tax parts for procedure and product are written separately, unlike
            // the combined taxes used above.
            fullTextControl.Replace("<Quote.Total.ProcTax1>", _dProcTotalTax1.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.Total.ProcTax2>", _dProcTotalTax2.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.Total.ProdTax1>", _dProdTotalTax1.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.Total.ProdTax2>", _dProdTotalTax2.ToString("#,##0.00;-#,##0.00"));

            fullTextControl.Replace("<Quote.total.procedurediscount>", _dproctotaldiscount.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.procproddiscount>", (_dproctotaldiscount + _dproddtotaldiscount).ToString("#,##0.00;-#,##0.00"));
            // Discounts of the four facility-side groups, while the next tag covers the OR fee
            // discount alone.
            fullTextControl.Replace("<Quote.total.facilitydiscount>", (_dfactotaldiscount + _danetotaldiscount + _drectotaldiscount + _dasstotaldiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.ordiscount>", (_dfactotaldiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.discount>", (_dproctotaldiscount + _dproddtotaldiscount + _dfactotaldiscount + _danetotaldiscount + _drectotaldiscount + _dasstotaldiscount).ToString("#,##0.00;-#,##0.00"));
            // All groups except product, before discount. The matching discount and after-discount
            // tags below leave out the same group.
            fullTextControl.Replace("<Quote.total.ProcOrAnesthesiaRecoveryAssistantBeforeDiscountsAndTaxes>", (_dproctotalcost + _dfactotalcost + _danetotalcost + _drectotalcost + _dasstotalcost).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.ProcOrAnesthesiaRecoveryAssistantDiscounts>", (_dproctotaldiscount + _dfactotaldiscount + _danetotaldiscount + _drectotaldiscount + _dasstotaldiscount).ToString("#,##0.00;-#,##0.00"));

            // Same sum as the allProcProdOrAnesthesiaRecoveryAssistantbeforediscounts tag above,
            // under a second tag name.
            fullTextControl.Replace("<Quote.total.SubtotalBeforeDiscountsAndTaxes>", (_dproctotalcost + _dprodtotalcost + _dfactotalcost + _danetotalcost + _drectotalcost + _dasstotalcost).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.DiscountsForAllServices>", (_dproctotaldiscount + _dproddtotaldiscount + _dfactotaldiscount + _danetotaldiscount + _drectotaldiscount + _dasstotaldiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.ProcOrAnesthesiaRecoveryAssistantAfterDiscounts>", (_dproctotalcost + _dfactotalcost + _danetotalcost + _drectotalcost + _dasstotalcost - (_dproctotaldiscount + _dfactotaldiscount + _danetotaldiscount + _drectotaldiscount + _dasstotaldiscount)).ToString("#,##0.00;-#,##0.00"));
            // Each tax part summed over all six groups. These are the only tags that include both
            // assistant tax parts together with procedure and product.
            fullTextControl.Replace("<Quote.total.totaltax1>", (_dProcTotalTax1 + _dProdTotalTax1 + _dFacTotalTax1 + _dRecTotalTax1 + _dAneTotalTax1 + _dAssTotalTax1).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.totaltax2>", (_dProcTotalTax2 + _dProdTotalTax2 + _dFacTotalTax2 + _dRecTotalTax2 + _dAneTotalTax2 + _dAssTotalTax2).ToString("#,##0.00;-#,##0.00"));

            // Procedure, product, OR fee and recovery only; anesthesia and assistant are left out
            // of all three tags in this block.
            fullTextControl.Replace("<Quote.total.ProcProdORRecoveryBeforeDiscountandTax>", (_dproctotalcost + _dprodtotalcost + _dfactotalcost + _drectotalcost).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Quote.total.ProcProdORRecoveryDiscount>", (_dproctotaldiscount + _dproddtotaldiscount + _dfactotaldiscount + _drectotaldiscount).ToString("#,##0.00;-#,##0.00"));
            // Cost minus discount plus combined tax over the four groups. For example, costs
            // summing to 5000, discounts to 600 and taxes to 250 give 4650, written "4,650.00".
            fullTextControl.Replace("<Quote.total.ProcProdORRecoveryAfterDiscountandTax>", (_dproctotalcost + _dprodtotalcost + _dfactotalcost + _drectotalcost - (_dproctotaldiscount + _dproddtotaldiscount + _dfactotaldiscount + _drectotaldiscount) + (_dProcTotalTax + _dProdTotalTax + _dRecTotalTax + _dFacTotalTax)).ToString("#,##0.00;-#,##0.00"));


            // Rows are handled in table order, and each row passes one value per tag to
            // ReplaceOne. The order of rows in this table therefore sets which value each tag
            // occurrence in the template is given.
            foreach (DataRow oRow in dataSet.Tables["PatientChargeDetailQuoteItems"].Rows)
            {
                // Rows flagged dontprint are skipped entirely, so they fill no tag of any family.
                // A DBNull in this column throws.
                if (!Convert.ToBoolean(oRow["dontprint"]))
                {
                    // Column 0 holds the charge type. It is converted again in every else-if test
                    // below.
                    if (Convert.ToInt32(oRow[0]) == ChargeTypes.Procedure)
                    {
                        // The "item" quantity is written as a decimal number, for example "2.00".
                        // The pitem and sitem quantities below go through Convert.ToInt32 instead.
                        fullTextControl.ReplaceOne("<item.qty>", Convert.ToDouble(oRow[1]).ToString("#,##0.00;-#,##0.00"));
                        // _nProcedureDescription chooses the description form. With 0, column 2
                        // gets " - " and column 3 appended when column 3 is not empty: "Consult"
                        // and "Follow-up" give "Consult - Follow-up". With 1, only column 2 is
                        // used. Any other value passes no description tag for this row.
                        if (this._nProcedureDescription == 0)
                        {
                            fullTextControl.ReplaceOne("<item.description>", oRow[2].ToString() + (oRow[3].ToString().Length > 0 ? " - " + oRow[3].ToString() : ""));
                        }
                        else if (this._nProcedureDescription == 1)
                        {
                            fullTextControl.ReplaceOne("<item.description>", oRow[2].ToString());
                        }
                        // The NoCategory tag always takes column 2 alone, whatever
                        // _nProcedureDescription says.
                        fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", oRow[2].ToString());
                        // Column 5 feeds itemprice, 10 totalcost, 6 discountamt and 7 totalprice.
                        // Columns 12 and 11 feed cptcode and laymansterms, and 14, 15 and 17 feed
                        // the discount text tags.
                        fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.cptcode>", oRow[12].ToString());
                        fullTextControl.ReplaceOne("<item.laymansterms>", oRow[11].ToString());
                        // zerodollar is a fixed "0.00", independent of the row.
                        fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<item.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<item.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<item.discountreasonwithamount>", oRow[17].ToString());

                        // The pitem family is filled by both procedure and product rows.
                        // Convert.ToInt32 rounds a fractional quantity to the nearest integer,
                        // with halves going to the even one: 2.5 gives "2" and 3.5 gives "4".
                        fullTextControl.ReplaceOne("<pitem.qty>", Convert.ToInt32(oRow[1]).ToString());
                        if (this._nProcedureDescription == 0)
                        {
                            fullTextControl.ReplaceOne("<pitem.description>", oRow[2].ToString() + (oRow[3].ToString().Length > 0 ? " - " + oRow[3].ToString() : ""));
                        }
                        else if (this._nProcedureDescription == 1)
                        {
                            fullTextControl.ReplaceOne("<pitem.description>", oRow[2].ToString());
                        }
                        fullTextControl.ReplaceOne("<pitem.DescriptionNoCategory>", oRow[2].ToString());
                        fullTextControl.ReplaceOne("<pitem.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<pitem.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<pitem.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<pitem.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<pitem.cptcode>", oRow[12].ToString());
                        fullTextControl.ReplaceOne("<pitem.laymansterms>", oRow[11].ToString());
                        fullTextControl.ReplaceOne("<pitem.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<pitem.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<pitem.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<pitem.discountreasonwithamount>", oRow[17].ToString());

                        // The sitem family is filled only by procedure rows. It carries the same
                        // values as the pitem family.
                        fullTextControl.ReplaceOne("<sitem.qty>", Convert.ToInt32(oRow[1]).ToString());
                        if (this._nProcedureDescription == 0)
                        {
                            fullTextControl.ReplaceOne("<sitem.description>", oRow[2].ToString() + (oRow[3].ToString().Length > 0 ? " - " + oRow[3].ToString() : ""));
                        }
                        else if (this._nProcedureDescription == 1)
                        {
                            fullTextControl.ReplaceOne("<sitem.description>", oRow[2].ToString());
                        }
                        fullTextControl.ReplaceOne("<sitem.DescriptionNoCategory>", oRow[2].ToString());
                        fullTextControl.ReplaceOne("<sitem.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<sitem.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<sitem.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<sitem.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<sitem.cptcode>", oRow[12].ToString());
                        fullTextControl.ReplaceOne("<sitem.laymansterms>", oRow[11].ToString());
                        fullTextControl.ReplaceOne("<sitem.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<sitem.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<sitem.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<sitem.discountreasonwithamount>", oRow[17].ToString());
                    }
                    else if (Convert.ToInt32(oRow[0]) == ChargeTypes.Product)
                    {
                        // Product rows take their description suffix from column 4 rather than
                        // column 3. They pass no item.cptcode or item.laymansterms values.
                        fullTextControl.ReplaceOne("<item.qty>", Convert.ToDouble(oRow[1]).ToString("#,##0.00;-#,##0.00"));
                        // For example, "Serum" with column 4 "30 ml" gives "Serum - 30 ml". An
                        // empty column 4 leaves just "Serum".
                        fullTextControl.ReplaceOne("<item.description>", oRow[2].ToString() + (oRow[4].ToString().Length > 0 ? " - " + oRow[4].ToString() : ""));
                        fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", oRow[2].ToString());
                        fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<item.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<item.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<item.discountreasonwithamount>", oRow[17].ToString());

                        fullTextControl.ReplaceOne("<pitem.qty>", Convert.ToInt32(oRow[1]).ToString());
                        fullTextControl.ReplaceOne("<pitem.description>", oRow[2].ToString() + (oRow[4].ToString().Length > 0 ? " - " + oRow[4].ToString() : ""));
                        fullTextControl.ReplaceOne("<pitem.DescriptionNoCategory>", oRow[2].ToString());
                        fullTextControl.ReplaceOne("<pitem.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<pitem.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<pitem.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<pitem.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        // Product rows pass an empty string for cptcode in the pitem and ritem
                        // families instead of reading column 12.
                        fullTextControl.ReplaceOne("<pitem.cptcode>", "");
                        fullTextControl.ReplaceOne("<pitem.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<pitem.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<pitem.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<pitem.discountreasonwithamount>", oRow[17].ToString());

                        // The ritem family is filled only by product rows.
                        fullTextControl.ReplaceOne("<ritem.qty>", Convert.ToInt32(oRow[1]).ToString());
                        fullTextControl.ReplaceOne("<ritem.description>", oRow[2].ToString() + (oRow[4].ToString().Length > 0 ? " - " + oRow[4].ToString() : ""));
                        fullTextControl.ReplaceOne("<ritem.DescriptionNoCategory>", oRow[2].ToString());
                        fullTextControl.ReplaceOne("<ritem.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<ritem.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<ritem.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<ritem.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<ritem.cptcode>", "");
                        fullTextControl.ReplaceOne("<ritem.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<ritem.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<ritem.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<ritem.discountreasonwithamount>", oRow[17].ToString());
                    }
                    else if (Convert.ToInt32(oRow[0]) == ChargeTypes.ORFee)
                    {
                        // OR fee rows print no quantity and a fixed "Operating Room" label. Only
                        // the price, discount and discount text come from the row.
                        fullTextControl.ReplaceOne("<item.qty>", "");
                        fullTextControl.ReplaceOne("<item.description>", "Operating Room");
                        fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", "Operating Room");
                        fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<item.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<item.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<item.discountreasonwithamount>", oRow[17].ToString());

                        // OR fee, anesthesia, assistant, recovery and membership rows all fill the
                        // fitem family.
                        fullTextControl.ReplaceOne("<fitem.qty>", "");
                        fullTextControl.ReplaceOne("<fitem.description>", "Operating Room");
                        fullTextControl.ReplaceOne("<fitem.DescriptionNoCategory>", "Operating Room");
                        fullTextControl.ReplaceOne("<fitem.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<fitem.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<fitem.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<fitem.discountreasonwithamount>", oRow[17].ToString());
                    }
                    else if (Convert.ToInt32(oRow[0]) == ChargeTypes.Anesthesia)
                    {
                        // Anesthesia rows follow the same shape as OR fee rows, with the fixed
                        // label "Anesthesia".
                        fullTextControl.ReplaceOne("<item.qty>", "");
                        fullTextControl.ReplaceOne("<item.description>", "Anesthesia");
                        fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", "Anesthesia");
                        fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<item.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<item.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<item.discountreasonwithamount>", oRow[17].ToString());

                        fullTextControl.ReplaceOne("<fitem.qty>", "");
                        fullTextControl.ReplaceOne("<fitem.description>", "Anesthesia");
                        fullTextControl.ReplaceOne("<fitem.DescriptionNoCategory>", "Anesthesia");
                        fullTextControl.ReplaceOne("<fitem.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<fitem.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<fitem.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<fitem.discountreasonwithamount>", oRow[17].ToString());
                    }
                    else if (Convert.ToInt32(oRow[0]) == ChargeTypes.Assistant)
                    {
                        // Assistant rows use the fixed label "Surgical Assistant" and likewise
                        // print no quantity.
                        fullTextControl.ReplaceOne("<item.qty>", "");
                        fullTextControl.ReplaceOne("<item.description>", "Surgical Assistant");
                        fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", "Surgical Assistant");
                        fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<item.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<item.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<item.discountreasonwithamount>", oRow[17].ToString());

                        fullTextControl.ReplaceOne("<fitem.qty>", "");
                        fullTextControl.ReplaceOne("<fitem.description>", "Surgical Assistant");
                        fullTextControl.ReplaceOne("<fitem.DescriptionNoCategory>", "Surgical Assistant");
                        fullTextControl.ReplaceOne("<fitem.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<fitem.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<fitem.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<fitem.discountreasonwithamount>", oRow[17].ToString());
                    }
                    else if (Convert.ToInt32(oRow[0]) == ChargeTypes.Recovery)
                    {
                        fullTextControl.ReplaceOne("<item.qty>", "");
                        // Column 8 chooses the label. When it is true, the label is just "Recovery
                        // Charges". When it is false, the integer in column 9 is appended, so 3
                        // gives "Recovery Charges - 3 unit(s)".
                        if (Convert.ToBoolean(oRow[8]))
                        {
                            fullTextControl.ReplaceOne("<item.description>", "Recovery Charges");
                        }
                        else
                        {
                            fullTextControl.ReplaceOne("<item.description>", "Recovery Charges - " + Convert.ToInt32(oRow[9]).ToString() + " unit(s)");
                        }
                        // The NoCategory tag never carries the unit count.
                        fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", "Recovery Charges");
                        fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<item.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<item.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<item.discountreasonwithamount>", oRow[17].ToString());

                        fullTextControl.ReplaceOne("<fitem.qty>", "");
                        // Same choice for the fitem family, reading columns 8 and 9 again.
                        if (Convert.ToBoolean(oRow[8]))
                        {
                            fullTextControl.ReplaceOne("<fitem.description>", "Recovery Charges");
                        }
                        else
                        {
                            fullTextControl.ReplaceOne("<fitem.description>", "Recovery Charges - " + Convert.ToInt32(oRow[9]).ToString() + " unit(s)");
                        }
                        fullTextControl.ReplaceOne("<fitem.DescriptionNoCategory>", "Recovery Charges");
                        fullTextControl.ReplaceOne("<fitem.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<fitem.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<fitem.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<fitem.discountreasonwithamount>", oRow[17].ToString());
                    }
                    else if (Convert.ToInt32(oRow[0]) == ChargeTypes.Membership)
                    {
                        // Membership rows use column 2 as the description with no suffix. They
                        // fill cptcode and laymansterms from columns 12 and 11 in both the item
                        // and fitem families.
                        fullTextControl.ReplaceOne("<item.qty>", Convert.ToDouble(oRow[1]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.description>", oRow[2].ToString());
                        fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", oRow[2].ToString());
                        fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<item.cptcode>", oRow[12].ToString());
                        fullTextControl.ReplaceOne("<item.laymansterms>", oRow[11].ToString());
                        fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<item.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<item.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<item.discountreasonwithamount>", oRow[17].ToString());

                        // In this family the quantity goes through Convert.ToInt32, as pitem does,
                        // while item.qty above keeps two decimals.
                        fullTextControl.ReplaceOne("<fitem.qty>", Convert.ToInt32(oRow[1]).ToString());
                        fullTextControl.ReplaceOne("<fitem.description>", oRow[2].ToString());
                        fullTextControl.ReplaceOne("<fitem.DescriptionNoCategory>", oRow[2].ToString());
                        fullTextControl.ReplaceOne("<fitem.itemprice>", Convert.ToDouble(oRow[5]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.totalcost>", Convert.ToDouble(oRow[10]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.discountamt>", Convert.ToDouble(oRow[6]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.totalprice>", Convert.ToDouble(oRow[7]).ToString("#,##0.00;-#,##0.00"));
                        fullTextControl.ReplaceOne("<fitem.cptcode>", oRow[12].ToString());
                        fullTextControl.ReplaceOne("<fitem.laymansterms>", oRow[11].ToString());
                        fullTextControl.ReplaceOne("<fitem.zerodollar>", "0.00");
                        fullTextControl.ReplaceOne("<fitem.discountcomments>", oRow[14].ToString());
                        fullTextControl.ReplaceOne("<fitem.discountreason>", oRow[15].ToString());
                        fullTextControl.ReplaceOne("<fitem.discountreasonwithamount>", oRow[17].ToString());
                    }
                }
            }
            // After all rows are handled, every tag of the five families is replaced with an empty
            // string. This applies whether fewer printable rows existed than tag slots or a family
            // received no rows at all.
            fullTextControl.Replace("<item.qty>", "");
            fullTextControl.Replace("<item.description>", "");
            fullTextControl.Replace("<item.DescriptionNoCategory>", "");
            fullTextControl.Replace("<item.itemprice>", "");
            fullTextControl.Replace("<item.totalcost>", "");
            fullTextControl.Replace("<item.discountamt>", "");
            fullTextControl.Replace("<item.totalprice>", "");
            fullTextControl.Replace("<item.cptcode>", "");
            fullTextControl.Replace("<item.laymansterms>", "");
            fullTextControl.Replace("<item.zerodollar>", "");
            fullTextControl.Replace("<item.discountcomments>", "");
            fullTextControl.Replace("<item.discountreason>", "");
            fullTextControl.Replace("<item.discountreasonwithamount>", "");

            // Same blanking for the pitem family.
            fullTextControl.Replace("<pitem.qty>", "");
            fullTextControl.Replace("<pitem.description>", "");
            fullTextControl.Replace("<pitem.DescriptionNoCategory>", "");
            fullTextControl.Replace("<pitem.itemprice>", "");
            fullTextControl.Replace("<pitem.totalcost>", "");
            fullTextControl.Replace("<pitem.discountamt>", "");
            fullTextControl.Replace("<pitem.totalprice>", "");
            fullTextControl.Replace("<pitem.cptcode>", "");
            fullTextControl.Replace("<pitem.laymansterms>", "");
            fullTextControl.Replace("<pitem.zerodollar>", "");
            fullTextControl.Replace("<pitem.discountcomments>", "");
            fullTextControl.Replace("<pitem.discountreason>", "");
            fullTextControl.Replace("<pitem.discountreasonwithamount>", "");

            // Same blanking for the ritem family, whose tags come only from product rows.
            fullTextControl.Replace("<ritem.qty>", "");
            fullTextControl.Replace("<ritem.description>", "");
            fullTextControl.Replace("<ritem.DescriptionNoCategory>", "");
            fullTextControl.Replace("<ritem.itemprice>", "");
            fullTextControl.Replace("<ritem.totalcost>", "");
            fullTextControl.Replace("<ritem.discountamt>", "");
            fullTextControl.Replace("<ritem.totalprice>", "");
            fullTextControl.Replace("<ritem.cptcode>", "");
            fullTextControl.Replace("<ritem.zerodollar>", "");
            fullTextControl.Replace("<ritem.discountcomments>", "");
            fullTextControl.Replace("<ritem.discountreason>", "");
            fullTextControl.Replace("<ritem.discountreasonwithamount>", "");

            // Same blanking for the fitem family.
            fullTextControl.Replace("<fitem.qty>", "");
            fullTextControl.Replace("<fitem.description>", "");
            fullTextControl.Replace("<fitem.DescriptionNoCategory>", "");
            fullTextControl.Replace("<fitem.itemprice>", "");
            fullTextControl.Replace("<fitem.totalcost>", "");
            fullTextControl.Replace("<fitem.discountamt>", "");
            fullTextControl.Replace("<fitem.totalprice>", "");
            fullTextControl.Replace("<fitem.cptcode>", "");
            fullTextControl.Replace("<fitem.laymansterms>", "");
            fullTextControl.Replace("<fitem.zerodollar>", "");
            fullTextControl.Replace("<fitem.discountcomments>", "");
            fullTextControl.Replace("<fitem.discountreason>", "");
            fullTextControl.Replace("<fitem.discountreasonwithamount>", "");

            // Same blanking for the sitem family, whose tags come only from procedure rows.
            fullTextControl.Replace("<sitem.qty>", "");
            fullTextControl.Replace("<sitem.description>", "");
            fullTextControl.Replace("<sitem.DescriptionNoCategory>", "");
            fullTextControl.Replace("<sitem.itemprice>", "");
            fullTextControl.Replace("<sitem.totalcost>", "");
            fullTextControl.Replace("<sitem.discountamt>", "");
            fullTextControl.Replace("<sitem.totalprice>", "");
            fullTextControl.Replace("<sitem.cptcode>", "");
            fullTextControl.Replace("<sitem.laymansterms>", "");
            fullTextControl.Replace("<sitem.zerodollar>", "");
            fullTextControl.Replace("<sitem.discountcomments>", "");
            fullTextControl.Replace("<sitem.discountreason>", "");
            fullTextControl.Replace("<sitem.discountreasonwithamount>", "");
        }
    }
}
