/*
 * Shapes the invoice data sent to CoverWell: business and patient details, invoice totals,
 * procedure and product lines, the CoverWell charge, and payments. Property names that contain
 * underscores are kept as written, so a serializer that uses property names emits them unchanged.
 * Dates and times are plain strings whose format is set by whoever fills them.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class CoverWellInvoiceTotals
	{
		public double TotalCost { get; set; }
		public double TotalPaid { get; set; }
		public double BalanceDue { get; set; }

	}

	/// <summary>
	/// Procedure and product lines have the same fields apart from their id and name.
	/// </summary>
	public class CoverWellProcedureInfo
	{
		public int Procedure_Id { get; set; }
		public string ProcedureName { get; set; }
		public double Quantity { get; set; }
		public double ChargeAmt { get; set; }
		public double DiscountAmt { get; set; }
		public double NetAmt { get; set; }
		public double TaxAmt { get; set; }
		public string Seller { get; set; }
		public string Provider { get; set; }
		public string Received { get; set; }
		public string ReceivedDate { get; set; }
	}

	public class CoverWellProductInfo
	{
		public int Product_Id { get; set; }
		public string ProductName { get; set; }
		public double Quantity { get; set; }
		public double ChargeAmt { get; set; }
		public double DiscountAmt { get; set; }
		public double NetAmt { get; set; }
		public double TaxAmt { get; set; }
		public string Seller { get; set; }
		public string Provider { get; set; }
		public string Received { get; set; }
		public string ReceivedDate { get; set; }
	}

	/// <summary>
	/// CoverWell's own charge amount and its tax, kept separate from the invoice totals.
	/// </summary>
	public class CoverWellCharge
	{
		public double ChargeAmt { get; set; }
		public double TaxAmt { get; set; }
	}

	public class CoverWellPaymentInfo
	{
		public double PaymentAmt { get; set; }
		public string PaymentMethod { get; set; }
		public string PaymentType { get; set; }
		public string PaymentDate { get; set; }
	}

	public class CoverWellPayload
	{
		public string Guid { get; set; }
		public string TimeStamp { get; set; }
		public string Event { get; set; }
		public string Business_Id { get; set; }
		public string Business_Name { get; set; }
		/// <summary>
		/// Double is the same type as double.
		/// </summary>
		public Double Business_CoverWellPercent { get; set; }
		public int Patient_Id { get; set; }
		public string First_Name { get; set; }
		public string Last_Name { get; set; }
		public string Email { get; set; }
		public string Phone { get; set; }
		public string Birthdate { get; set; }
		public string Billing_Street { get; set; }
		public string Billing_City { get; set; }
		public string Billing_State { get; set; }
		public string Billing_Zip_Code { get; set; }
		public string Billing_Country { get; set; }
		public int Invoice_Id { get; set; }
		public string Invoice_Date { get; set; }
		/// <summary>
		/// With no constructor, the totals, the charge and all three lists are null until assigned.
		/// </summary>
		public CoverWellInvoiceTotals Invoice_Totals { get; set; }
		public List<CoverWellProcedureInfo> Procedure_Info { get; set; }
		public List<CoverWellProductInfo> Product_Info { get; set; }
		public CoverWellCharge CoverWell_Charge { get; set; }
		public List<CoverWellPaymentInfo> Payment_Info { get; set; }
	}
}
