using System.Data;


#if !SUTURESECURE
using JaltaLio.Tracing;

using System;



#endif


namespace JaltaLio.DataAccess.Database
{
#if !SUTURESECURE
    public partial class DataPointControls 
    {
        public void addBillItemLinkFields(FullTextControl fullTextControl, DataSet dataSet)
        {
            double ProcTaxTotal1 = 0;
            double ProcTaxTotal2 = 0;
            double ProcTaxTotal = 0;
            double ProcCost = 0;
            double ProcDiscount = 0;
            double ProcFinalTotal = 0;

            double ProdTaxTotal1 = 0;
            double ProdTaxTotal2 = 0;
            double ProdTaxTotal = 0;
            double ProdCost = 0;
            double ProdDiscount = 0;
            double ProdFinalTotal = 0;

            double ORTaxTotal1 = 0;
            double ORTaxTotal2 = 0;
            double ORTaxTotal = 0;
            double ORCost = 0;
            double ORDiscount = 0;
            double ORFinalTotal = 0;

            double AnesthesiaTaxTotal1 = 0;
            double AnesthesiaTaxTotal2 = 0;
            double AnesthesiaCost = 0;
            double AnesthesiaDiscount = 0;
            double AnesthesiaFinalTotal = 0;

            double RecoveryTaxTotal1 = 0;
            double RecoveryTaxTotal2 = 0;
            double RecoveryTaxTotal = 0;
            double RecoveryCost = 0;
            double RecoveryDiscount = 0;
            double RecoveryFinalTotal = 0;

            double AssistantTaxTotal1 = 0;
            double AssistantTaxTotal2 = 0;
            double AssistantCost = 0;
            double AssistantDiscount = 0;
            double AssistantFinalTotal = 0;
            // totals
            DataTable tableTotal = dataSet.Tables["PatientChargeTotalBills"];
            if (tableTotal != null)
            {
                foreach (DataRow row in tableTotal.Rows)
                {
                    int chargeTypeId = Convert.ToInt32(row["chargetypeid"]);
                    double TaxTotal1 = Convert.ToDouble(row["totaltax1"]);
                    double TaxTotal2 = Convert.ToDouble(row["totaltax2"]);
                    double TaxTotal = TaxTotal1 + TaxTotal2;
                    double Cost = Convert.ToDouble(row["totalcost"]);
                    double Discount = Convert.ToDouble(row["totaldiscount"]);
                    double FinalTotal = Convert.ToDouble(row["finaltotal"]);
                    if(chargeTypeId == ChargeTypes.Procedure)
                    {
                        ProcTaxTotal1 = TaxTotal1;
                        ProcTaxTotal2 = TaxTotal2;
                        ProcTaxTotal = TaxTotal;
                        ProcCost = Cost;
                        ProcDiscount = Discount;
                        ProcFinalTotal = FinalTotal;
                    }
                    else if(chargeTypeId == ChargeTypes.Product)
                    {
                        ProdTaxTotal1 = TaxTotal1;
                        ProdTaxTotal2 = TaxTotal2;
                        ProdTaxTotal = TaxTotal;
                        ProdCost = Cost;
                        ProdDiscount = Discount;
                        ProdFinalTotal = FinalTotal;
                    }
                    else if(chargeTypeId == ChargeTypes.ORFee)
                    {
                        ORTaxTotal1 = TaxTotal1;
                        ORTaxTotal2 = TaxTotal2;
                        ORTaxTotal = TaxTotal;
                        ORCost = Cost;
                        ORDiscount = Discount;
                        ORFinalTotal = FinalTotal;
                    }
                    else if(chargeTypeId == ChargeTypes.Anesthesia)
                    {
                        AnesthesiaTaxTotal1 = TaxTotal1;
                        AnesthesiaTaxTotal2 = TaxTotal2;
                        AnesthesiaCost = Cost;
                        AnesthesiaDiscount = Discount;
                        AnesthesiaFinalTotal = FinalTotal;
                    }
                    else if(chargeTypeId == ChargeTypes.Recovery)
                    {
                        RecoveryTaxTotal1 = TaxTotal1;
                        RecoveryTaxTotal2 = TaxTotal2;
                        RecoveryTaxTotal = TaxTotal;
                        RecoveryCost = Cost;
                        RecoveryDiscount = Discount;
                        RecoveryFinalTotal = FinalTotal;
                    }
                    else if(chargeTypeId == ChargeTypes.Assistant)
                    {
                        AssistantTaxTotal1 = TaxTotal1;
                        AssistantTaxTotal2 = TaxTotal2;
                        AssistantCost = Cost;
                        AssistantDiscount = Discount;
                        AssistantFinalTotal = FinalTotal;
                    }
                }
            }
            fullTextControl.Replace("<invoice.total.procedurefees>", (ProcCost - ProcDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.facilityfees>", (ORCost - ORDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.recoveryfacilityfees>", (RecoveryCost - RecoveryDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.assistantfees>", (AssistantCost - AssistantDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.anesthesiafees>", (AnesthesiaCost - AnesthesiaDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.productfees>", (ProdCost - ProdDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.productfeesbeforediscount>", ProdCost.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.recoverytotaldiscount>", RecoveryDiscount.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.anesthesiatotaldiscount>", AnesthesiaDiscount.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.assistanttotaldiscount>", AssistantDiscount.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.facilityfeesbeforediscount>", ORCost.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.recoveryfacilityfeesbeforediscount>", RecoveryCost.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.anesthesiafeesbeforediscount>", AnesthesiaCost.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.assistantfeesbeforediscount>", AssistantCost.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.allproceduretaxes>", ProcTaxTotal.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.procprodtaxes>", (ProcTaxTotal + ProdTaxTotal).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.allfacilitytaxes>", (ORTaxTotal1 + AnesthesiaTaxTotal1 
                + RecoveryTaxTotal1 + AssistantTaxTotal1).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.allfacilitytaxes2>", (ORTaxTotal2 + AnesthesiaTaxTotal2 
                + RecoveryTaxTotal2 + AssistantTaxTotal2).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.allprocedurefees>", ProcFinalTotal.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.procprodfees>", (ProcFinalTotal + ProdFinalTotal).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.cost-anesthesia>",(ProcFinalTotal + ProdFinalTotal + ORFinalTotal + RecoveryFinalTotal + AssistantFinalTotal).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.allfacilityfees>",(ORFinalTotal + AnesthesiaFinalTotal + RecoveryFinalTotal + AssistantFinalTotal).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.allfacilityfees2>", (ProdFinalTotal + ORFinalTotal + AnesthesiaFinalTotal + RecoveryFinalTotal + AssistantFinalTotal).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.allproductsproceduresbeforediscountandtaxes>",(ProcCost + ProdCost).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.discountallproductsprocedures>",(ProcDiscount + ProdDiscount + ORDiscount + AnesthesiaDiscount + RecoveryDiscount + AssistantDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.allProcProdOrAnesthesiaRecoveryAssistantbeforediscounts>",(ProcCost + ProdCost + ORCost + AnesthesiaCost + RecoveryCost + AssistantCost).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.allProcProdOrAnesthesiaRecoveryAssistantafterdiscounts>",(ProcCost + ProdCost + ORCost + AnesthesiaCost + RecoveryCost + AssistantCost - (ProcDiscount + ProdDiscount + ORDiscount + AnesthesiaDiscount + RecoveryDiscount + AssistantDiscount)).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<Invoice.Total.OR+Recovery>",(ORFinalTotal + RecoveryFinalTotal).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.proctax1>", ProcTaxTotal1.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.proctax2>", ProcTaxTotal2.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.prodtax1>", ProdTaxTotal1.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.prodtax2>", ProdTaxTotal2.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.procedurediscount>", ProcDiscount.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.procproddiscount>", (ProcDiscount + ProdDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.facilitydiscount>", (ORDiscount + AnesthesiaDiscount + RecoveryDiscount + AssistantDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.ordiscount>", ORDiscount.ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.discount>", (ProcDiscount + ProdDiscount + ORDiscount + AnesthesiaDiscount + RecoveryDiscount + AssistantDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.ProcOrAnesthesiaRecoveryAssistantBeforeDiscountsAndTaxes>",(ProcCost + ORCost + AnesthesiaCost + RecoveryCost + AssistantCost).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.ProcOrAnesthesiaRecoveryAssistantDiscounts>",(ProcDiscount + ORDiscount + AnesthesiaDiscount + RecoveryDiscount + AssistantDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.SubtotalBeforeDiscountsAndTaxes>",(ProcCost + ProdCost + ORCost + AnesthesiaCost + RecoveryCost + AssistantCost).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.DiscountsForAllServices>",(ProcDiscount + ProdDiscount + ORDiscount + AnesthesiaDiscount + RecoveryDiscount + AssistantDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.ProcOrAnesthesiaRecoveryAssistantAfterDiscounts>",(ProcCost + ORCost + AnesthesiaCost + RecoveryCost + AssistantCost - (ProcDiscount + ORDiscount + AnesthesiaDiscount + RecoveryDiscount + AssistantDiscount)).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.totaltax1>", (ProcTaxTotal1 + ProdTaxTotal1 + ORTaxTotal1 + AnesthesiaTaxTotal1 + RecoveryTaxTotal1 + AssistantTaxTotal1).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.totaltax2>", (ProcTaxTotal2 + ProdTaxTotal2 + ORTaxTotal2 + AnesthesiaTaxTotal2 + RecoveryTaxTotal2 + AssistantTaxTotal2).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.ProcProdORRecoveryBeforeDiscountandTax>",(ProcCost + ProdCost + ORCost + RecoveryCost).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.ProcProdORRecoveryDiscount>",(ProcDiscount + ProdDiscount + ORDiscount + RecoveryDiscount).ToString("#,##0.00;-#,##0.00"));
            fullTextControl.Replace("<invoice.total.ProcProdORRecoveryAfterDiscountandTax>",(ProcCost + ProdCost + ORCost + RecoveryCost - (ProcDiscount + ProdDiscount + ORDiscount + RecoveryDiscount) 
                + (ProcTaxTotal + ProdTaxTotal + ORTaxTotal + RecoveryTaxTotal)).ToString("#,##0.00;-#,##0.00"));
            // detail rows
            DataTable tableDetail = dataSet.Tables["PatientChargeDetailBillItems"];
            if (tableDetail != null)
            {
                foreach (DataRow row in tableDetail.Rows)
                {
                    if (!Convert.ToBoolean(row["dontprint"]))
                    {
                        if (Convert.ToInt32(row[0]) == ChargeTypes.Procedure)
                        {
                            fullTextControl.ReplaceOne("<item.qty>", Convert.ToDouble(row[1]).ToString("#,##0.00;-#,##0.00"));
                            if (_nProcedureDescription == 0)
                            {
                                fullTextControl.ReplaceOne("<item.description>", row[2].ToString()
                                        + (row[3].ToString().Length > 0 ? " - " + row[3].ToString() : ""));
                            }
                            else if (_nProcedureDescription == 1)
                            {
                                fullTextControl.ReplaceOne("<item.description>", row[2].ToString());
                            }
                            fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", row[2].ToString());
                            fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.cptcode>", row[8].ToString());
                            fullTextControl.ReplaceOne("<item.laymansterms>", row[21].ToString());
                            fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<item.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<item.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<item.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<item.receiveddate>", Convert.ToBoolean(row["received"]) 
                                ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<item.receivedprovider>", 
                                Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                            fullTextControl.ReplaceOne("<pitem.qty>", Convert.ToInt32(row[1]).ToString());
                            if (_nProcedureDescription == 0)
                            {
                                fullTextControl.ReplaceOne("<pitem.description>", row[2].ToString()
                                    + (row[3].ToString().Length > 0 ? " - " + row[3].ToString() : ""));
                            }
                            else if (_nProcedureDescription == 1)
                            {
                                fullTextControl.ReplaceOne("<pitem.description>", row[2].ToString());;
                            }
                            fullTextControl.ReplaceOne("<pitem.DescriptionNoCategory>", row[2].ToString());
                            fullTextControl.ReplaceOne("<pitem.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.diags>", GetDiagCodeString((DiagCodeBitFlag)Convert.ToInt32(row[9]), row[10].ToString(), row[11].ToString(), row[12].ToString(), row[13].ToString(), row[14].ToString(), row[15].ToString(), row[16].ToString(), row[17].ToString()));
                            fullTextControl.ReplaceOne("<pitem.cptcode>", row[8].ToString());
                            fullTextControl.ReplaceOne("<pitem.laymansterms>", row[21].ToString());
                            fullTextControl.ReplaceOne("<pitem.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<pitem.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<pitem.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<pitem.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<pitem.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<pitem.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                            fullTextControl.ReplaceOne("<sitem.qty>", Convert.ToInt32(row[1]).ToString());
                            if (_nProcedureDescription == 0)
                            {
                                fullTextControl.ReplaceOne("<sitem.description>", row[2].ToString()
                                    + (row[3].ToString().Length > 0 ? " - " + row[3].ToString() : ""));
                            }
                            else if (_nProcedureDescription == 1)
                            {
                                fullTextControl.ReplaceOne("<sitem.description>", row[2].ToString());
                            }
                            fullTextControl.ReplaceOne("<sitem.DescriptionNoCategory>", row[2].ToString());
                            fullTextControl.ReplaceOne("<sitem.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<sitem.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<sitem.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<sitem.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<sitem.diags>", GetDiagCodeString((DiagCodeBitFlag)Convert.ToInt32(row[9]), row[10].ToString(), row[11].ToString(), row[12].ToString(), row[13].ToString(), row[14].ToString(), row[15].ToString(), row[16].ToString(), row[17].ToString()));
                            fullTextControl.ReplaceOne("<sitem.cptcode>", row[8].ToString());
                            fullTextControl.ReplaceOne("<sitem.laymansterms>", row[21].ToString());
                            fullTextControl.ReplaceOne("<sitem.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<sitem.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<sitem.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<sitem.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<sitem.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<sitem.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<sitem.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<sitem.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<sitem.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<sitem.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                        }
                        else if (Convert.ToInt32(row[0]) == ChargeTypes.Product)
                        {
                            fullTextControl.ReplaceOne("<item.qty>", Convert.ToDouble(row[1]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", row[2].ToString());
                            fullTextControl.ReplaceOne("<item.description>", row[2].ToString() + (row[4].ToString().Length > 0 ? " - " + row[4].ToString() : ""));
                            fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<item.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<item.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<item.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<item.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<item.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                            fullTextControl.ReplaceOne("<pitem.qty>", Convert.ToInt32(row[1]).ToString());
                            fullTextControl.ReplaceOne("<pitem.DescriptionNoCategory>", row[2].ToString());
                            fullTextControl.ReplaceOne("<pitem.description>", row[2].ToString() + (row[4].ToString().Length > 0 ? " - " + row[4].ToString() : ""));
                            fullTextControl.ReplaceOne("<pitem.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.diags>", "");
                            fullTextControl.ReplaceOne("<pitem.cptcode>", "");
                            fullTextControl.ReplaceOne("<pitem.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<pitem.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<pitem.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<pitem.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<pitem.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<pitem.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<pitem.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                            fullTextControl.ReplaceOne("<ritem.qty>", Convert.ToInt32(row[1]).ToString());
                            fullTextControl.ReplaceOne("<ritem.description>", row[2].ToString() + (row[4].ToString().Length > 0 ? " - " + row[4].ToString() : ""));
                            fullTextControl.ReplaceOne("<ritem.DescriptionNoCategory>", row[2].ToString());
                            fullTextControl.ReplaceOne("<ritem.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<ritem.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<ritem.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<ritem.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<ritem.diags>", "");
                            fullTextControl.ReplaceOne("<ritem.cptcode>", "");
                            fullTextControl.ReplaceOne("<ritem.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<ritem.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<ritem.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<ritem.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<ritem.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<ritem.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<ritem.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<ritem.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<ritem.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<ritem.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                        }
                        else if (Convert.ToInt32(row[0]) == ChargeTypes.ORFee)
                        {
                            fullTextControl.ReplaceOne("<item.qty>", "");
                            fullTextControl.ReplaceOne("<item.description>", "Operating Room");
                            fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", "Operation Room");
                            fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<item.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<item.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<item.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<item.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<item.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                            fullTextControl.ReplaceOne("<fitem.qty>", "");
                            fullTextControl.ReplaceOne("<fitem.description>", "Operating Room");
                            fullTextControl.ReplaceOne("<fitem.DescriptionNoCategory>", "Operation Room");
                            fullTextControl.ReplaceOne("<fitem.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<fitem.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<fitem.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<fitem.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<fitem.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<fitem.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                        }
                        else if (Convert.ToInt32(row[0]) == ChargeTypes.Anesthesia)
                        {
                            fullTextControl.ReplaceOne("<item.qty>", "");
                            fullTextControl.ReplaceOne("<item.description>", "Anesthesia");
                            fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", "Anesthesia");
                            fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<item.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<item.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<item.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<item.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<item.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                            fullTextControl.ReplaceOne("<fitem.qty>", "");
                            fullTextControl.ReplaceOne("<fitem.description>", "Anesthesia");
                            fullTextControl.ReplaceOne("<fitem.DescriptionNoCategory>", "Anesthesia");
                            fullTextControl.ReplaceOne("<fitem.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<fitem.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<fitem.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<fitem.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<fitem.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<fitem.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                        }
                        else if (Convert.ToInt32(row[0]) == ChargeTypes.Assistant)
                        {
                            fullTextControl.ReplaceOne("<item.qty>", "");
                            fullTextControl.ReplaceOne("<item.description>", "Surgical Assistant");
                            fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", "Surgical Assistant");
                            fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<item.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<item.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<item.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<item.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<item.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                            fullTextControl.ReplaceOne("<fitem.qty>", "");
                            fullTextControl.ReplaceOne("<fitem.description>", "Surgical Assistant");
                            fullTextControl.ReplaceOne("<fitem.DescriptionNoCategory>", "Surgical Assistant");
                            fullTextControl.ReplaceOne("<fitem.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<fitem.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<fitem.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<fitem.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<fitem.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<fitem.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                        }
                        else if (Convert.ToInt32(row[0]) == ChargeTypes.Recovery)
                        {
                            fullTextControl.ReplaceOne("<item.qty>", "");
                            if(Convert.ToBoolean(row[18]))
                            {
                                fullTextControl.ReplaceOne("<item.description>", "Recovery Charges");
                            }
                            else
                            {
                                fullTextControl.ReplaceOne("<item.description>", "Recovery Charges - " + Convert.ToInt32(row[19]).ToString() + " unit(s)");
                            }
                            fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", "Recovery Charges");
                            fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<item.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<item.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<item.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<item.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<item.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                            fullTextControl.ReplaceOne("<fitem.qty>", "");
                            if (Convert.ToBoolean(row[18]))
                            {
                                fullTextControl.ReplaceOne("<fitem.description>", "Recovery Charges");
                            }
                            else
                            {
                                fullTextControl.ReplaceOne("<fitem.description>", "Recovery Charges - " + Convert.ToInt32(row[19]).ToString() + " unit(s)");
                            }
                            fullTextControl.ReplaceOne("<fitem.DescriptionNoCategory>", "Recovery Charges");
                            fullTextControl.ReplaceOne("<fitem.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<fitem.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<fitem.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<fitem.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<fitem.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<fitem.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                        }
                        else if(Convert.ToInt32(row[0]) == ChargeTypes.Membership)
                        {
                            fullTextControl.ReplaceOne("<item.qty>", Convert.ToDouble(row[1]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.description>", row[2].ToString());
                            fullTextControl.ReplaceOne("<item.DescriptionNoCategory>", row[2].ToString());
                            fullTextControl.ReplaceOne("<item.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<item.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<item.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<item.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<item.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<item.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<item.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                            fullTextControl.ReplaceOne("<fitem.qty>", Convert.ToInt32(row[1]).ToString());
                            fullTextControl.ReplaceOne("<fitem.description>", row[2].ToString());
                            fullTextControl.ReplaceOne("<fitem.DescriptionNoCategory>", row[2].ToString());
                            fullTextControl.ReplaceOne("<fitem.itemprice>", Convert.ToDouble(row[5]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalcost>", Convert.ToDouble(row[20]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.discountamt>", Convert.ToDouble(row[6]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalprice>", Convert.ToDouble(row[7]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.zerodollar>", "0.00");
                            fullTextControl.ReplaceOne("<fitem.allowed>", Convert.ToDouble(row[22]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.adjustoff>", Convert.ToDouble(row[23]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.totalpaid>", Convert.ToDouble(row[24]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.remaining>", Convert.ToDouble(row[25]).ToString("#,##0.00;-#,##0.00"));
                            fullTextControl.ReplaceOne("<fitem.discountcomments>", row[27].ToString());
                            fullTextControl.ReplaceOne("<fitem.discountreason>", row[28].ToString());
                            fullTextControl.ReplaceOne("<fitem.discountreasonwithamount>", row[31].ToString());
                            fullTextControl.ReplaceOne("<fitem.receiveddate>", Convert.ToBoolean(row["received"]) ? Convert.ToDateTime(row["receiveddate"]).ToShortDateString() : "");
                            fullTextControl.ReplaceOne("<fitem.receivedprovider>", Convert.ToBoolean(row["received"]) ? row["receivedprovider"].ToString() : "");
                        }
                    }
                }
            }
            // Null out item, pitem, ritem, fitem and sitem tags that did not find matches above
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
            fullTextControl.Replace("<item.allowed>", "");
            fullTextControl.Replace("<item.adjustoff>", "");
            fullTextControl.Replace("<item.totalpaid>", "");
            fullTextControl.Replace("<item.remaining>", "");
            fullTextControl.Replace("<item.discountcomments>", "");
            fullTextControl.Replace("<item.discountreason>", "");
            fullTextControl.Replace("<item.discountreasonwithamount>", "");
            fullTextControl.Replace("<item.receiveddate>", "");
            fullTextControl.Replace("<item.receivedprovider>", "");
            fullTextControl.Replace("<pitem.qty>", "");
            fullTextControl.Replace("<pitem.description>", "");
            fullTextControl.Replace("<pitem.DescriptionNoCategory>", "");
            fullTextControl.Replace("<pitem.itemprice>", "");
            fullTextControl.Replace("<pitem.totalcost>", "");
            fullTextControl.Replace("<pitem.discountamt>", "");
            fullTextControl.Replace("<pitem.totalprice>", "");
            fullTextControl.Replace("<pitem.diags>", "");
            fullTextControl.Replace("<pitem.cptcode>", "");
            fullTextControl.Replace("<pitem.laymansterms>", "");
            fullTextControl.Replace("<pitem.zerodollar>", "");
            fullTextControl.Replace("<pitem.allowed>", "");
            fullTextControl.Replace("<pitem.adjustoff>", "");
            fullTextControl.Replace("<pitem.totalpaid>", "");
            fullTextControl.Replace("<pitem.remaining>", "");
            fullTextControl.Replace("<pitem.discountcomments>", "");
            fullTextControl.Replace("<pitem.discountreason>", "");
            fullTextControl.Replace("<pitem.discountreasonwithamount>", "");
            fullTextControl.Replace("<pitem.receiveddate>", "");
            fullTextControl.Replace("<pitem.receivedprovider>", "");
            fullTextControl.Replace("<ritem.qty>", "");
            fullTextControl.Replace("<ritem.description>", "");
            fullTextControl.Replace("<ritem.DescriptionNoCategory>", "");
            fullTextControl.Replace("<ritem.itemprice>", "");
            fullTextControl.Replace("<ritem.totalcost>", "");
            fullTextControl.Replace("<ritem.discountamt>", "");
            fullTextControl.Replace("<ritem.totalprice>", "");
            fullTextControl.Replace("<ritem.diags>", "");
            fullTextControl.Replace("<ritem.cptcode>", "");
            fullTextControl.Replace("<ritem.zerodollar>", "");
            fullTextControl.Replace("<ritem.allowed>", "");
            fullTextControl.Replace("<ritem.adjustoff>", "");
            fullTextControl.Replace("<ritem.totalpaid>", "");
            fullTextControl.Replace("<ritem.remaining>", "");
            fullTextControl.Replace("<ritem.discountcomments>", "");
            fullTextControl.Replace("<ritem.discountreason>", "");
            fullTextControl.Replace("<ritem.discountreasonwithamount>", "");
            fullTextControl.Replace("<ritem.receiveddate>", "");
            fullTextControl.Replace("<ritem.receivedprovider>", "");
            fullTextControl.Replace("<fitem.qty>", "");
            fullTextControl.Replace("<fitem.description>", "");
            fullTextControl.Replace("<fitem.DescriptionNoCategory>", "");
            fullTextControl.Replace("<fitem.itemprice>", "");
            fullTextControl.Replace("<fitem.totalcost>", "");
            fullTextControl.Replace("<fitem.discountamt>", "");
            fullTextControl.Replace("<fitem.totalprice>", "");
            fullTextControl.Replace("<fitem.zerodollar>", "");
            fullTextControl.Replace("<fitem.allowed>", "");
            fullTextControl.Replace("<fitem.adjustoff>", "");
            fullTextControl.Replace("<fitem.totalpaid>", "");
            fullTextControl.Replace("<fitem.remaining>", "");
            fullTextControl.Replace("<fitem.discountcomments>", "");
            fullTextControl.Replace("<fitem.discountreason>", "");
            fullTextControl.Replace("<fitem.discountreasonwithamount>", "");
            fullTextControl.Replace("<fitem.receiveddate>", "");
            fullTextControl.Replace("<fitem.receivedprovider>", "");
            fullTextControl.Replace("<sitem.qty>", "");
            fullTextControl.Replace("<sitem.description>", "");
            fullTextControl.Replace("<sitem.DescriptionNoCategory>", "");
            fullTextControl.Replace("<sitem.itemprice>", "");
            fullTextControl.Replace("<sitem.totalcost>", "");
            fullTextControl.Replace("<sitem.discountamt>", "");
            fullTextControl.Replace("<sitem.totalprice>", "");
            fullTextControl.Replace("<sitem.diags>", "");
            fullTextControl.Replace("<sitem.cptcode>", "");
            fullTextControl.Replace("<sitem.laymansterms>", "");
            fullTextControl.Replace("<sitem.zerodollar>", "");
            fullTextControl.Replace("<sitem.allowed>", "");
            fullTextControl.Replace("<sitem.adjustoff>", "");
            fullTextControl.Replace("<sitem.totalpaid>", "");
            fullTextControl.Replace("<sitem.remaining>", "");
            fullTextControl.Replace("<sitem.discountcomments>", "");
            fullTextControl.Replace("<sitem.discountreason>", "");
            fullTextControl.Replace("<sitem.discountreasonwithamount>", "");
            fullTextControl.Replace("<sitem.receiveddate>", "");
            fullTextControl.Replace("<sitem.receivedprovider>", "");
        }
    }
#endif
}
