/*
 * Handles receiving product items on patient invoices, undoing a receipt, copying invoice items to
 * a quote, and adding or editing insurance procedure lines on the PatientChargeDetail table. A
 * partial receive splits one row in two. A new row holds the received quantity, is marked received
 * and points back to the source through PartialReceiveItemId. The source row keeps the remaining
 * quantity and gets PartialReceived set. Clearing a receipt on such a split row merges its
 * quantity back into the source and deletes it. All receipts go through the private
 * UpdateReceivedByIds, which moves stock only for Patient, Insurance and Superbill invoices. Batch
 * entry points finish with PatientBills.Calculate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
	public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail
	{
		/// <summary>
		/// Copies the chosen charge types of a bill onto a quote. Each of the four flags turns one
		/// charge type on or off: Product, OR fee, Anesthesia or Recovery.
		/// </summary>
		public void CopyFromInvoiceToQuote(int nPatientBillId, int nPatientQuoteId, DateTime dtItemsStartDate, bool bUseProductFees, bool bUseORFees, bool bUseAnesthesiaFees, bool bUseRecoveryFees)
		{
			// Maps each bill row id to the quote row id created from it. The bill-level discount
			// copy at the end needs this map to point copied discounts at the new quote rows.
			var dicPatientChargeDetailMapIds = new Dictionary<int, int>();

			// Only rows with BillQuoteFlag Bill are read. The four flags are passed along with the
			// four charge types, so a charge type whose flag is false adds no ids.
			foreach (int nPatientChargeDetailId in getIdsByPatientBillQuoteIdAndChargeTypes(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product, ChargeTypes.ORFee, ChargeTypes.Anesthesia, ChargeTypes.Recovery, bUseProductFees, bUseORFees, bUseAnesthesiaFees, bUseRecoveryFees))
			{
				// Each new quote row is dated from dtItemsStartDate instead of keeping the bill
				// row's own dates.
				int nPatientChargeDetailQuoteId = copyById(nPatientChargeDetailId, nPatientQuoteId, BillQuoteFlags.Quote, dtItemsStartDate);
				// Dictionary.Add throws ArgumentException if the same id is returned twice, which
				// aborts the copy partway.
				dicPatientChargeDetailMapIds.Add(nPatientChargeDetailId, nPatientChargeDetailQuoteId);

				// Item-level discounts are copied right after their row exists, so they can be
				// attached to the new quote row id.
				Client.PatientDiscounts.CopyByPatientChargeDetailId(nPatientChargeDetailId, nPatientChargeDetailQuoteId);
			}

			// Runs after the loop because the id map must be complete before bill-level discounts
			// are copied across.
			var lstPatientDiscountsStaysIds = Client.PatientDiscounts.GetIdsByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
			Client.PatientDiscounts.CopyByOldIds(nPatientQuoteId, BillQuoteFlags.Quote, lstPatientDiscountsStaysIds, dicPatientChargeDetailMapIds);
		}

		/// <summary>
		/// Looks up one row of a bill or quote by its charge type. This suits charge types that
		/// appear at most once per document. If several rows match, which one is returned depends
		/// on the database.
		/// </summary>
		public int GetIdByByPatientBillQuoteIdAndChageType(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType)
		{
			// BillQuoteFlag tells a bill row from a quote row with the same PatientBillQuoteId, so
			// both filters are needed.
			string strQuery = "SELECT PatientChargeDetailId FROM PatientChargeDetail WHERE PatientBillQuoteId = ?patientbillquoteid AND BillQuoteFlag = ?billquoteflag AND ChargeTypeId = ?chargetypeid;";
			var parameters = new Dictionary<string, object>()
				{
					{ "?patientbillquoteid", nPatientBillQuoteId },
					{ "?billquoteflag", nBillQuoteFlag },
					{ "?chargetypeid", nChargeType }
				};

			return Client.GetValue<int>(strQuery, parameters);
		}

		/// <summary>
		/// Convenience overload that throws away the id of the newly created received row.
		/// </summary>
		public void PartialReceive(int nPatientChargeDetailId, DateTime dtReceivedDate, double dReceivedQuantity, int nProviderId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
		{
			int nNewPatientChargeDetailId;

			PartialReceive(nPatientChargeDetailId, dtReceivedDate, dReceivedQuantity, nProviderId, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, out nNewPatientChargeDetailId);
		}

		/// <summary>
		/// Splits a product row into a received part and a remaining part. For example, with
		/// quantity 5 at 12.50 and 2 received, a new received row has subtotal 25.00 and the
		/// original row drops to quantity 3 with subtotal 37.50. Each part's discount comes from
		/// PatientDiscounts. nNewPatientChargeDetailId stays 0 if the method throws before the
		/// insert.
		/// </summary>
		public void PartialReceive(int nPatientChargeDetailId, DateTime dtReceivedDate, double dReceivedQuantity, int nProviderId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, out int nNewPatientChargeDetailId)
		{
			nNewPatientChargeDetailId = 0;

			DataRow drPatientChargeDetail = GetById(nPatientChargeDetailId);

			int nChargeType = Convert.ToInt32(drPatientChargeDetail["ChargeTypeId"]);
			// Only product rows can be split. Every other charge type throws before any data is
			// changed.
			if (nChargeType != ChargeTypes.Product)
			{
				throw new Exception("Invoice item type not supported");
			}

			int nPatientBillId = Convert.ToInt32(drPatientChargeDetail["PatientBillQuoteId"]);
			double dQuantity = Convert.ToDouble(drPatientChargeDetail["Quantity"]);
			double dPriceEach = Convert.ToDouble(drPatientChargeDetail["PriceEach"]);

			double dReceivedDiscountAmount;
			DataTable dtReceivedInvoiceItemDiscounts;
			List<int> lstReceivedPatientChargeDetailDiscountIds;
			double dCorrectDiscountAmount;
			DataTable dtCorrectInvoiceItemDiscounts;
			List<int> lstCorrectPatientChargeDetailDiscountIds;
			// Returns two discount sets: one for the received quantity and one "correct" set for
			// the quantity left on the original row. Each set has an amount, a discount table and
			// a list of PatientChargeDetail discount ids.
			Client.PatientDiscounts.GetForInvoiceItemPartialReceived(nPatientBillId, nPatientChargeDetailId, dPriceEach, dQuantity, dReceivedQuantity, out dReceivedDiscountAmount, out dtReceivedInvoiceItemDiscounts, out lstReceivedPatientChargeDetailDiscountIds, out dCorrectDiscountAmount, out dtCorrectInvoiceItemDiscounts, out lstCorrectPatientChargeDetailDiscountIds);

			int nProcedureProductId = Convert.ToInt32(drPatientChargeDetail["ProcedureProductId"]);
			double dCost = Convert.ToDouble(drPatientChargeDetail["Cost"]);
			// Every derived amount is rounded to 2 decimals. For example, 3 × 0.333 = 0.999 gives
			// 1.00, and the received discount is subtracted from that rounded value.
			double dReceivedSubTotal = Math.Round(dReceivedQuantity * dPriceEach, 2);
			double dReceivedDiscountedSubTotal = Math.Round(dReceivedSubTotal - dReceivedDiscountAmount, 2);
			bool bTax1 = Convert.ToBoolean(drPatientChargeDetail["Tax1"]);
			bool bTax2 = Convert.ToBoolean(drPatientChargeDetail["Tax2"]);
			int nIncomeUserId = Convert.ToInt32(drPatientChargeDetail["IncomeUserId"]);
			int nIncomeFacilityId = Convert.ToInt32(drPatientChargeDetail["IncomeFacilityId"]);
			DateTime dtStart = Convert.ToDateTime(drPatientChargeDetail["StartDate"]);
			DateTime dtEnd = Convert.ToDateTime(drPatientChargeDetail["EndDate"]);
			int nSellerUserId = Convert.ToInt32(drPatientChargeDetail["SellerUserId"]);
			string strDescription = Convert.ToString(drPatientChargeDetail["Description"]);
			bool bFixed = Convert.ToBoolean(drPatientChargeDetail["Fixed"]);
			int nSalesPackageId = Convert.ToInt32(drPatientChargeDetail["SalesPackageId"]);
			int nSalesPackageDetailId = Convert.ToInt32(drPatientChargeDetail["SalesPackageDetailId"]);
			int nGroupedSalesPackageId = Convert.ToInt32(drPatientChargeDetail["GroupedSalesPackageId"]);
			int nIntegrationId = Convert.ToInt32(drPatientChargeDetail["IntegrationId"]);
			int nProductInventoryByConsignmentId = Convert.ToInt32(drPatientChargeDetail["InventoryByConsignmentId"]);

			if (nChargeType == ChargeTypes.Product)
			{
				// The received part is inserted on the same bill with the original row's product,
				// cost, taxes, people and dates. The new row id drives every follow-up update
				// below.
				nNewPatientChargeDetailId = InsertInvoiceProduct(nPatientBillId, nProcedureProductId, dReceivedQuantity, dPriceEach, dCost, dReceivedSubTotal, dReceivedDiscountAmount, dReceivedDiscountedSubTotal, bTax1, bTax2, nIncomeUserId, nIncomeFacilityId, dtStart, dtEnd, nSellerUserId, strDescription, false, null,
								dtReceivedInvoiceItemDiscounts, lstReceivedPatientChargeDetailDiscountIds, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);

				// These fields are set in separate updates after the insert, which copies the
				// package, integration and Fixed values onto the new row.
				UpdateSalesPackageFieldsById(nNewPatientChargeDetailId, nSalesPackageId, nSalesPackageDetailId, nGroupedSalesPackageId, nIntegrationId);

				UpdateFixedFieldById(nNewPatientChargeDetailId, bFixed);

				// Marks the new row PartialReceive = true and stores the original row id in
				// PartialReceiveItemId. UndoPartialReceive and GetPartialItemsCountById follow
				// this link back later.
				UpdateAsPartialReceiveById(nNewPatientChargeDetailId, nPatientChargeDetailId);

				// Receiving the new row goes through the shared receive path, so any stock
				// movement covers only the received quantity.
				UpdateReceivedById(nNewPatientChargeDetailId, dtReceivedDate, nPatientBillId, nProviderId, strComputerName, strComputerUserName);

				// If dReceivedQuantity is more than the row's quantity, this value is negative.
				// That case belongs to ReceiveQuantityExceeded.
				double dNewQuantity = Math.Round(dQuantity - dReceivedQuantity, 2); // the quantity that remains
				double dNewSubTotal = Math.Round(dNewQuantity * dPriceEach, 2);
				double dNewDiscountedSubTotal = Math.Round(dNewSubTotal - dCorrectDiscountAmount, 2); // with the correct discount amount

				// Rewrites the original row with the remaining quantity and the "correct" discount
				// set, and keeps its product, cost, taxes, dates and consignment id.
				UpdateInvoiceProduct(nPatientChargeDetailId, nProcedureProductId, dNewQuantity, dPriceEach, dCost, dNewSubTotal, dCorrectDiscountAmount, dNewDiscountedSubTotal, bTax1, bTax2, nIncomeUserId, nIncomeFacilityId, nSellerUserId, dtStart, dtEnd, strDescription, nSalesPackageId, nSalesPackageDetailId, nGroupedSalesPackageId, nProductInventoryByConsignmentId, dtCorrectInvoiceItemDiscounts, lstCorrectPatientChargeDetailDiscountIds, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);

				// Flags the original row as having partial receipts. UndoPartialReceive clears
				// this flag again when the last split row is merged back.
				UpdatePartialReceivedById(nPatientChargeDetailId, true);
			}
		}

		/// <summary>
		/// Receives a product row onto a different bill, nNewPatientBillId, at the received
		/// quantity. The new row is linked to the source row through
		/// ReceivedQuantityExceededItemId. This method itself leaves the source row's quantity and
		/// amounts unchanged.
		/// </summary>
		public void ReceiveQuantityExceeded(int nNewPatientBillId, int nPatientChargeDetailId, DateTime dtReceivedDate, double dReceivedQuantity, int nProviderId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
		{
			DataRow drPatientChargeDetail = GetById(nPatientChargeDetailId);

			int nChargeType = Convert.ToInt32(drPatientChargeDetail["ChargeTypeId"]);
			if (nChargeType != ChargeTypes.Product)
			{
				throw new Exception("Invoice item type not supported");
			}

			int nPatientBillId = Convert.ToInt32(drPatientChargeDetail["PatientBillQuoteId"]);
			double dQuantity = Convert.ToDouble(drPatientChargeDetail["Quantity"]);
			double dPriceEach = Convert.ToDouble(drPatientChargeDetail["PriceEach"]);

			DataTable dtReceivedInvoiceItemDiscounts;
			double dDiscountAmount;
			DataTable dtCorrectInvoiceItemDiscounts;
			// Discounts are worked out against the new bill. The single dDiscountAmount becomes
			// the discount of the inserted row.
			Client.PatientDiscounts.GetForInvoiceItemExceededReceive(nPatientBillId, nPatientChargeDetailId, dPriceEach, dQuantity, dReceivedQuantity, nNewPatientBillId, out dtReceivedInvoiceItemDiscounts, out dDiscountAmount, out dtCorrectInvoiceItemDiscounts);

			int nProcedureProductId = Convert.ToInt32(drPatientChargeDetail["ProcedureProductId"]);
			double dCost = Convert.ToDouble(drPatientChargeDetail["Cost"]);
			double dReceivedSubTotal = Math.Round(dReceivedQuantity * dPriceEach, 2);
			double dReceivedDiscountedSubTotal = Math.Round(dReceivedSubTotal - dDiscountAmount, 2);
			bool bTax1 = Convert.ToBoolean(drPatientChargeDetail["Tax1"]);
			bool bTax2 = Convert.ToBoolean(drPatientChargeDetail["Tax2"]);
			int nIncomeUserId = Convert.ToInt32(drPatientChargeDetail["IncomeUserId"]);
			int nIncomeFacilityId = Convert.ToInt32(drPatientChargeDetail["IncomeFacilityId"]);
			DateTime dtStart = Convert.ToDateTime(drPatientChargeDetail["StartDate"]);
			DateTime dtEnd = Convert.ToDateTime(drPatientChargeDetail["EndDate"]);
			int nSellerUserId = Convert.ToInt32(drPatientChargeDetail["SellerUserId"]);
			string strDescription = Convert.ToString(drPatientChargeDetail["Description"]);
			bool bFixed = Convert.ToBoolean(drPatientChargeDetail["Fixed"]);
			int nSalesPackageId = Convert.ToInt32(drPatientChargeDetail["SalesPackageId"]);
			int nSalesPackageDetailId = Convert.ToInt32(drPatientChargeDetail["SalesPackageDetailId"]);
			int nGroupedSalesPackageId = Convert.ToInt32(drPatientChargeDetail["GroupedSalesPackageId"]);
			int nIntegrationId = Convert.ToInt32(drPatientChargeDetail["IntegrationId"]);

			if (nChargeType == ChargeTypes.Product)
			{
				// Starts from a copy of the "correct" discount table and merges the received
				// discounts into it. The new row then carries both sets, and the source table is
				// left untouched.
				var dtReceivedIvenoriceItemDiscounts = dtCorrectInvoiceItemDiscounts.Copy();
				dtReceivedIvenoriceItemDiscounts.Merge(dtReceivedInvoiceItemDiscounts);

				// An empty id list is passed where PartialReceive passes the received discount
				// ids.
				int nReceivedNewPatientChargeDetailId = InsertInvoiceProduct(nNewPatientBillId, nProcedureProductId, dReceivedQuantity, dPriceEach, dCost, dReceivedSubTotal, dDiscountAmount, dReceivedDiscountedSubTotal, bTax1, bTax2, nIncomeUserId, nIncomeFacilityId, dtStart, dtEnd, nSellerUserId, strDescription, false, null,
								dtReceivedIvenoriceItemDiscounts, new List<int>(), true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);

				UpdateSalesPackageFieldsById(nReceivedNewPatientChargeDetailId, nSalesPackageId, nSalesPackageDetailId, nGroupedSalesPackageId, nIntegrationId);

				UpdateFixedFieldById(nReceivedNewPatientChargeDetailId, bFixed);

				// Stores the source row id on the new row so the exceeded receipt can be traced
				// back to it.
				UpdateReceivedQuantityExceededItemIdById(nReceivedNewPatientChargeDetailId, nPatientChargeDetailId);

				// Reads the new bill to get the patient, invoice type and bill date that
				// LockInvoiceProcess needs.
				DataRow drNewInvoice = Client.PatientBills.GetById(nNewPatientBillId);
				Client.PatientBills.LockInvoiceProcess(Convert.ToInt32(drNewInvoice["PatientId"]), nNewPatientBillId, Convert.ToInt32(drNewInvoice["InvoiceType"]),
						 Convert.ToDateTime(drNewInvoice["BillDate"]), false, strComputerName, Client.LoggedUserName, bAwardPointsForInsuranceInvoices, false);

				// Received after the lock: locking an immediate sale already takes the stock, so it is not taken twice.
				UpdateReceivedById(nReceivedNewPatientChargeDetailId, dtReceivedDate, nNewPatientBillId, nProviderId, strComputerName, strComputerUserName);
			}
		}

		/// <summary>
		/// Updates the sales package fields of the table PatientChargeDetail
		/// </summary>
		/// <param name="nPatientChargeDetailId">Primary Key</param>
		public void UpdateSalesPackageFieldsById(int nPatientChargeDetailId, int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId, int nIntegrationId)
		{
			string strQuery = "UPDATE PatientChargeDetail SET SalesPackageId = ?SalesPackageId, SalesPackageDetailId = ?SalesPackageDetailId, GroupedSalesPackageId = ?GroupedSalesPackageId, IntegrationId = ?IntegrationId WHERE PatientChargeDetailId = ?PatientChargeDetailId";
			var parameters = new Dictionary<string, object>()
				{
					{ "?SalesPackageId", nSalesPackageId },
					{ "?SalesPackageDetailId", nSalesPackageDetailId },
					{ "?GroupedSalesPackageId", nGroupedSalesPackageId },
					{ "?IntegrationId", nIntegrationId },
					{ "?PatientChargeDetailId", nPatientChargeDetailId }
				};
			Client.Execute(strQuery, parameters);
		}

		public void UpdateAsPartialReceiveById(int nPatientChargeDetailId, int nPartialReceiveItemId)
		{
			string strQuery = "UPDATE PatientChargeDetail SET PartialReceive = ?PartialReceive, PartialReceiveItemId = ?PartialReceiveItemId WHERE PatientChargeDetailId = ?PatientChargeDetailId";
			var parameters = new Dictionary<string, object>()
				{
					{ "?PartialReceive", true },
					{ "?PartialReceiveItemId", nPartialReceiveItemId },
					{ "?PatientChargeDetailId", nPatientChargeDetailId }
				};

			Client.Execute(strQuery, parameters);
		}

		public void UpdatePartialReceivedById(int nPatientChargeDetailId, bool? bPartialReceived)
		{
			string strQuery = "UPDATE PatientChargeDetail SET PartialReceived = ?PartialReceived  WHERE PatientChargeDetailId = ?PatientChargeDetailId";
			var parameters = new Dictionary<string, object>()
				{
					{ "?PartialReceived", bPartialReceived },
					{ "?PatientChargeDetailId", nPatientChargeDetailId }
				};

			Client.Execute(strQuery, parameters);
		}

		/// <summary>
		/// Receives the rows listed in dtIds. Each row has Id, IsGroupSalesPackage and ProviderId
		/// columns. The bill is recalculated once at the end, and an empty table does nothing, not
		/// even a recalculation.
		/// </summary>
		public void UpdateReceivedByIds(DataTable dtIds, DateTime dtReceivedDate, int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
		{
			if (dtIds.Rows.Count > 0)
			{
				foreach (DataRow drId in dtIds.Rows)
				{
					// For a grouped sales package row, Id is the package id. It is expanded into
					// that package's charge detail ids, and all of them are received with the
					// row's provider.
					if (Convert.ToBoolean(drId["IsGroupSalesPackage"]))
					{
						var lstProceduresIds = Client.PatientChargeDetail.GetIdsByGroupedSalesPackageId(Convert.ToInt32(drId["Id"]), true, true);

						Client.PatientChargeDetail.UpdateReceivedByIds(lstProceduresIds, dtReceivedDate, nPatientBillId, Convert.ToInt32(drId["ProviderId"]), strComputerName, strComputerUserName);
					}
					else
					{
						Client.PatientChargeDetail.UpdateReceivedById(Convert.ToInt32(drId["Id"]), dtReceivedDate, nPatientBillId, Convert.ToInt32(drId["ProviderId"]), strComputerName, strComputerUserName);
					}
				}

				// One recalculation for the whole batch instead of one per item. The per-item
				// receive methods do not recalculate.
				Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
			}
		}

		/// <summary>
		/// Single-row receive. It does not recalculate the bill, so callers such as PartialReceive
		/// rely on later calculation elsewhere.
		/// </summary>
		public void UpdateReceivedById(int nPatientChargeDetailId, DateTime dtReceivedDate, int nPatientBillId, int nProviderId, string strComputerName, string strComputerUserName)
		{
			Client.PatientChargeDetail.UpdateReceivedByIds(new List<int> { nPatientChargeDetailId }, dtReceivedDate, nPatientBillId, nProviderId, strComputerName, strComputerUserName);
		}

		/// <summary>
		/// Shared receive step. The "Receive Item" adjustment reason is created if needed and
		/// looked up once per batch. The invoice type is also read once, because every id belongs
		/// to the same bill.
		/// </summary>
		private void UpdateReceivedByIds(List<int> lstPatientChargeDetailIds, DateTime dtReceivedDate, int nPatientBillId, int nProviderId, string strComputerName, string strComputerUserName)
		{
			int nAdjOnHandReasonIdFeesCharges = Client.AdjOnHandReasons.InsertIfNeeded("Receive Item", true, false);

			int nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nPatientBillId);

			foreach (int nPatientChargeDetailId in lstPatientChargeDetailIds)
			{
				bool bNeedUpdateInventory = false;
				// Stock is adjusted only for Patient, Insurance and Superbill invoices. Other
				// invoice types only get the received date, provider and income user.
				if ((nInvoiceType == InvoiceTypes.Patient || nInvoiceType == InvoiceTypes.Insurance || nInvoiceType == InvoiceTypes.Superbill))
				{
					// Checked before the row is marked received, so the test sees the row as it
					// was before this receipt.
					bNeedUpdateInventory = NeedUpdateInventoryReceivingItem(nPatientChargeDetailId);
				}

				updateReceivedById(nPatientChargeDetailId, dtReceivedDate, nProviderId);

				// The receiving provider also becomes the row's income user.
				updateIncomeUserById(nPatientChargeDetailId, nProviderId);

				if (bNeedUpdateInventory)
				{
					UpdateItemInventory(nPatientChargeDetailId, true, nAdjOnHandReasonIdFeesCharges, true, strComputerName, strComputerUserName);
					// Moves stock with the receive reason, then runs the matching update for
					// refunds tied to the item, both in the receiving direction.
					updateItemRefundsInventory(nPatientChargeDetailId, true, true, strComputerName, strComputerUserName);
				}
			}
		}

		/// <summary>
		/// Clears receipts for grouped packages and plain rows together. Each package id is
		/// expanded into its charge detail ids. The bill is recalculated once, and only when at
		/// least one list is non-empty.
		/// </summary>
		public void ClearReceivedByIds(List<int> lstGroupedSalesPackagesIds, List<int> lstPatientChargeDetailIds, int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
		{
			if (lstGroupedSalesPackagesIds.Count > 0 || lstPatientChargeDetailIds.Count > 0)
			{
				foreach (int nGroupedSalesPackageId in lstGroupedSalesPackagesIds)
				{
					var lstProceduresIds = Client.PatientChargeDetail.GetIdsByGroupedSalesPackageId(nGroupedSalesPackageId, true, true);

					Client.PatientChargeDetail.ClearReceivedByIds(lstProceduresIds, nPatientBillId, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
				}

				Client.PatientChargeDetail.ClearReceivedByIds(lstPatientChargeDetailIds, nPatientBillId, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);

				Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
			}
		}

		/// <summary>
		/// Per-row clear step. It does not recalculate the bill. NoInvoice bills move stock only
		/// when bCheckIfItIsNeededToUpdateInventory is true. Patient, Insurance and Superbill bills
		/// always go through the inventory check.
		/// </summary>
		public void ClearReceivedByIds(List<int> lstPatientChargeDetailIds, int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, bool bCheckIfItIsNeededToUpdateInventory = false)
		{
			// Stock reversals are recorded under a "Clear Receive" adjustment reason, created if
			// it does not exist yet.
			int nAdjOnHandReasonIdFeesCharges = Client.AdjOnHandReasons.InsertIfNeeded("Clear Receive", true, false);

			int nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nPatientBillId);

			foreach (int nPatientChargeDetailId in lstPatientChargeDetailIds)
			{
				bool bNeedUpdateInventory = false;
				if ((nInvoiceType == InvoiceTypes.NoInvoice && bCheckIfItIsNeededToUpdateInventory) || nInvoiceType == InvoiceTypes.Patient || nInvoiceType == InvoiceTypes.Insurance || nInvoiceType == InvoiceTypes.Superbill)
				{
					// Evaluated before clearReceivedById, so the check still sees the row in its
					// received state.
					bNeedUpdateInventory = NeedUpdateInventoryClearingReceivedItem(nPatientChargeDetailId);
				}

				clearReceivedById(nPatientChargeDetailId);

				if (bNeedUpdateInventory)
				{
					// Passes false where the receive path passes true, which reverses the stock
					// and refund movements made on receipt.
					UpdateItemInventory(nPatientChargeDetailId, false, nAdjOnHandReasonIdFeesCharges, false, strComputerName, strComputerUserName);
					updateItemRefundsInventory(nPatientChargeDetailId, false, false, strComputerName, strComputerUserName);
				}

				// The row is read again after clearing, so UndoPartialReceive sees its cleared
				// state.
				DataRow drPatientChargeDetail = GetById(nPatientChargeDetailId);
				UndoPartialReceive(drPatientChargeDetail, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
			}
		}

		/// <summary>
		/// If the cleared row was split off by PartialReceive, this folds it back into the row it
		/// came from. The merge happens only when that row is unreceived and still the same product
		/// at the same price, and is not traded or forfeited. Otherwise both rows stay as they are.
		/// </summary>
		private void UndoPartialReceive(DataRow drPartialPatientChargeDetail, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
		{
			// A DBNull flag counts as false, so rows that never took part in a split are left
			// alone.
			bool bPartialReceive = drPartialPatientChargeDetail["PartialReceive"] != DBNull.Value ? Convert.ToBoolean(drPartialPatientChargeDetail["PartialReceive"]) : false;

			if (bPartialReceive)
			{
				int nPatientChargeDetailId = Convert.ToInt32(drPartialPatientChargeDetail["PatientChargeDetailId"]);
				int nPartialReceiveItemId = Convert.ToInt32(drPartialPatientChargeDetail["PartialReceiveItemId"]);

				// Despite the name, this row is the source row that kept the remaining quantity.
				// It is only merged into if its Received flag is false.
				DataRow drReceivedPatientChargeDetail = GetById(nPartialReceiveItemId);
				if (drReceivedPatientChargeDetail != null)
				{
					bool bReceivedTraded = drReceivedPatientChargeDetail["Traded"] != DBNull.Value ? Convert.ToBoolean(drReceivedPatientChargeDetail["Traded"]) : false;
					bool bReceivedForfeited = drReceivedPatientChargeDetail["Forfeited"] != DBNull.Value ? Convert.ToBoolean(drReceivedPatientChargeDetail["Forfeited"]) : false;

					if (!Convert.ToBoolean(drReceivedPatientChargeDetail["Received"])
							 && Convert.ToInt32(drReceivedPatientChargeDetail["ChargeTypeId"]) == ChargeTypes.Product
							 && Convert.ToInt32(drPartialPatientChargeDetail["ChargeTypeId"]) == ChargeTypes.Product
							 && Convert.ToInt32(drReceivedPatientChargeDetail["ProcedureProductId"]) == Convert.ToInt32(drPartialPatientChargeDetail["ProcedureProductId"])
							 && Convert.ToDouble(drReceivedPatientChargeDetail["PriceEach"]) == Convert.ToDouble(drPartialPatientChargeDetail["PriceEach"])
							 && !bReceivedTraded
							 && !bReceivedForfeited)
					{
						int nPatientBillId = Convert.ToInt32(drPartialPatientChargeDetail["PatientBillQuoteId"]);
						// Remaining and split quantities are added back together. For example, 3 +
						// 2 gives 5, and the subtotal and discount are worked out again for the
						// full quantity.
						double dNewQuantity = Math.Round(Convert.ToDouble(drReceivedPatientChargeDetail["Quantity"]) + Convert.ToDouble(drPartialPatientChargeDetail["Quantity"]), 2);
						double dPriceEach = Convert.ToDouble(drReceivedPatientChargeDetail["PriceEach"]);

						double dNewDiscountAmount;
						DataTable dtNewInvoiceItemDiscounts;
						List<int> lstPatientChargeDetailDiscountIds;
						// Discounts are recomputed for the merged quantity. The returned
						// skip-discount ids tie discounts to the row being merged away, and they
						// are deleted before the update.
						Client.PatientDiscounts.GetForInvoiceItemUndoPartialReceive(nPatientBillId, nPatientChargeDetailId, nPartialReceiveItemId, dNewQuantity, dPriceEach, out dNewDiscountAmount, out dtNewInvoiceItemDiscounts, out lstPatientChargeDetailDiscountIds);

						int nProcedureProductId = Convert.ToInt32(drReceivedPatientChargeDetail["ProcedureProductId"]);
						double dCost = Convert.ToDouble(drReceivedPatientChargeDetail["Cost"]);
						double dSubTotal = Math.Round(dNewQuantity * dPriceEach, 2);
						double dDiscountedSubTotal = Math.Round(dSubTotal - dNewDiscountAmount, 2);
						bool bTax1 = Convert.ToBoolean(drReceivedPatientChargeDetail["Tax1"]);
						bool bTax2 = Convert.ToBoolean(drReceivedPatientChargeDetail["Tax2"]);
						int nIncomeUserId = Convert.ToInt32(drReceivedPatientChargeDetail["IncomeUserId"]);
						int nIncomeFacilityId = Convert.ToInt32(drReceivedPatientChargeDetail["IncomeFacilityId"]);
						DateTime dtStart = Convert.ToDateTime(drReceivedPatientChargeDetail["StartDate"]);
						DateTime dtEnd = Convert.ToDateTime(drReceivedPatientChargeDetail["EndDate"]);
						int nSellerUserId = Convert.ToInt32(drReceivedPatientChargeDetail["SellerUserId"]);
						string strDescription = Convert.ToString(drReceivedPatientChargeDetail["Description"]);
						bool bFixed = Convert.ToBoolean(drReceivedPatientChargeDetail["Fixed"]);
						int nSalesPackageId = Convert.ToInt32(drReceivedPatientChargeDetail["SalesPackageId"]);
						int nSalesPackageDetailId = Convert.ToInt32(drReceivedPatientChargeDetail["SalesPackageDetailId"]);
						int nGroupedSalesPackageId = Convert.ToInt32(drReceivedPatientChargeDetail["GroupedSalesPackageId"]);
						int nIntegrationId = Convert.ToInt32(drReceivedPatientChargeDetail["IntegrationId"]);
						int nProductInventoryByConsignmentId = Convert.ToInt32(drReceivedPatientChargeDetail["InventoryByConsignmentId"]);

						if (lstPatientChargeDetailDiscountIds.Count > 0)
						{
							Client.PatientChargeDetailSkipPatientDiscounts.DeleteByIds(lstPatientChargeDetailDiscountIds);
						}
						// Rewrites the source row with the merged quantity and the new discounts,
						// and keeps its own product, cost, taxes and dates.
						UpdateInvoiceProduct(nPartialReceiveItemId, nProcedureProductId, dNewQuantity, dPriceEach, dCost, dSubTotal, dNewDiscountAmount, dDiscountedSubTotal, bTax1, bTax2, nIncomeUserId, nIncomeFacilityId, nSellerUserId, dtStart, dtEnd, strDescription, nSalesPackageId, nSalesPackageDetailId, nGroupedSalesPackageId, nProductInventoryByConsignmentId, dtNewInvoiceItemDiscounts, new List<int>(), bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);

						// Counted before the split row is deleted, so a count of 1 means this is
						// the last split still pointing at the source row. Only then is
						// PartialReceived cleared.
						int nPartialItemsCount = GetPartialItemsCountById(nPartialReceiveItemId);
						if (nPartialItemsCount == 1)
						{
							ClearPartialReceivedById(nPartialReceiveItemId);
						}

						// Deletes the split row last, after its quantity now lives on the source
						// row.
						DeleteInvoiceItems(new List<int> { nPatientChargeDetailId }, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
					}
				}
			}
		}

		/// <summary>
		/// Counts rows marked PartialReceive that point at the given source row, meaning the splits
		/// still open against it.
		/// </summary>
		private int GetPartialItemsCountById(int nPatientChargeDetailId)
		{
			string strQuery = "SELECT COUNT(PatientChargeDetailId) FROM PatientChargeDetail WHERE PartialReceive = 1 AND PartialReceiveItemId = ?PatientChargeDetailId";
			var parameters = new Dictionary<string, object>()
			{
				{ "?PatientChargeDetailId", nPatientChargeDetailId }
			};

			return Client.GetValue<int>(strQuery, parameters);
		}

		/// <summary>
		/// Updates the PartialReceived field of the table PatientChargeDetail setting it to null
		/// </summary>
		/// <param name="nPatientChargeDetailId">Primary Key</param>
		private void ClearPartialReceivedById(int nPatientChargeDetailId)
		{
			string strQuery = "UPDATE PatientChargeDetail SET PartialReceived = NULL WHERE PatientChargeDetailId = ?PatientChargeDetailId";
			var parameters = new Dictionary<string, object>()
				{
					{ "?PatientChargeDetailId", nPatientChargeDetailId }
				};

			Client.Execute(strQuery, parameters);
		}

		/// <summary>
		/// Adds diagnoses and then procedure lines to an insurance invoice. Diagnoses come first so
		/// their bit flag is stored on every inserted procedure. If dtProcedures is empty, no
		/// recalculation runs, even when diagnoses were added.
		/// </summary>
		public void InsertInsuranceInvoiceProceduresAndDiagnoses(int nPatientBillId, DataTable dtProcedures, DataTable dtDiagnoses, DateTime dtStartDate, DateTime dtEndDate, bool bApplyInvoiceUnearnedIncomeToProcedures, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
		{
			DiagCodeBitFlag ecDiagCodeBitFlag = DiagCodeBitFlag.DiagNone;
			if (dtDiagnoses.Rows.Count > 0)
			{
				Client.PatientBills.AddDiagnosesById(nPatientBillId, dtDiagnoses);

				// Computed only when diagnoses were supplied. Otherwise every procedure gets
				// DiagNone.
				ecDiagCodeBitFlag = Client.PatientBills.GetDiagCodeBitFlag(nPatientBillId, dtDiagnoses);
			}

			if (dtProcedures.Rows.Count > 0)
			{
				DataRow drInvoice = Client.PatientBills.GetById(nPatientBillId);

				int nProviderId = Convert.ToInt32(drInvoice["ProviderId"]);
				int nFacilityId = Convert.ToInt32(drInvoice["IncomeFacilityId"]);
				int nPatientInsuranceId = Convert.ToInt32(drInvoice["PatientInsuranceId"]);
				double dCreditBalance = Convert.ToDouble(drInvoice["CreditBalance"]);

				int nFeeScheduleId = 0;
				int nMedicaidAgencyId = 0;
				int nPlaceOfServiceId = 0;

				// A missing or zero facility leaves the fee schedule, Medicaid agency and place of
				// service at 0, and these zeros feed the fee lookup below.
				if (nFacilityId > 0)
				{
					DataRow drFacility = Client.ServiceFacilities.GetById(nFacilityId);

					if (drFacility != null)
					{
						nFeeScheduleId = Convert.ToInt32(drFacility["MedicareFeeScheduleId"]);
						nMedicaidAgencyId = Convert.ToInt32(drFacility["MedicaidAgencyId"]);
						nPlaceOfServiceId = Convert.ToInt32(drFacility["PlaceOfServiceId"]);
					}
				}

				string strPlaceOfServicesCode = Client.ListPlaceOfServices.GetCodeById(nPlaceOfServiceId);

				bool bMedicaidAgencyPatientInsurance = false;
				if (nPatientInsuranceId > 0)
				{
					// Only checked when the invoice has an insurance record. Otherwise the fee
					// lookup is told the insurance is not a Medicaid agency.
					bMedicaidAgencyPatientInsurance = JaltaLio.DataAccess.PatientInsurance.IsMedicaId(Client.PatientInsurance, nPatientInsuranceId);
				}

				var lstPatientChargeDetailIds = new List<int>();
				foreach (DataRow drProcedure in dtProcedures.Rows)
				{
					string strProcCode = Convert.ToString(drProcedure["Code"]);
					string strDescription = Convert.ToString(drProcedure["Description"]);
					string strModifier1 = Convert.ToString(drProcedure["Modifier1"]);
					string strModifier2 = Convert.ToString(drProcedure["Modifier2"]);
					string strModifier3 = Convert.ToString(drProcedure["Modifier3"]);
					string strModifier4 = Convert.ToString(drProcedure["Modifier4"]);
					string strShortDescription = Convert.ToString(drProcedure["ShortDescription"]);

					bool bMedicareMedicaidAssignmentCode = false;
					bool bIsFacilityBasedCode = false;
					double dMirPrice = 0;

					double dPrice = 0;

					// The CPT fee comes first and is passed to GetProcedureCodePrice, which
					// returns the billed price and the MIR price as out values.
					double dAmount = Client.Cpt.GetFee(strProcCode, strModifier1, strPlaceOfServicesCode, nMedicaidAgencyId, nFeeScheduleId, bMedicaidAgencyPatientInsurance);

					Client.BillingPrice.GetProcedureCodePrice(strProcCode, nProviderId, nFacilityId, nPlaceOfServiceId, dAmount, out dPrice, out bMedicareMedicaidAssignmentCode, out bIsFacilityBasedCode, out dMirPrice);

					// Each procedure is inserted with one unit, so the logged amount equals the
					// price.
					double dUnits = 1;

					// Create a charge detail with the MIR price
					int nPatientChargeDetailId = Client.PatientChargeDetail.InsertInsuranceProcedure(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure, strProcCode, strDescription, strModifier1, strModifier2, 
						strModifier3, strModifier4, (int)ecDiagCodeBitFlag, dUnits, dPrice, dtStartDate, dtEndDate, strShortDescription);

					// Logs an "Add Procedure" claim processing entry with amount units × price and
					// the code plus description as text, trimmed in case either part is empty.
					Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dUnits * dPrice, "Success", 0, "", "", "Add Procedure", (strProcCode + " " + strDescription).Trim());

					// Insert the MIR costs into the procedure
					Client.PatientChargeDetail.UpdateMultiplierMedicareFeeById(nPatientChargeDetailId, dMirPrice, dAmount);
					lstPatientChargeDetailIds.Add(nPatientChargeDetailId);
				}
				// Unearned income is applied only when asked for, when procedures were inserted
				// and when the invoice has a positive credit balance. It goes only to the
				// procedures just added.
				if (bApplyInvoiceUnearnedIncomeToProcedures && lstPatientChargeDetailIds.Count > 0 && dCreditBalance > 0)
				{
					Client.PatientBills.ApplyUnearnedIncomeToPaymentsByItems(nPatientBillId, lstPatientChargeDetailIds, dCreditBalance, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
				}

				// Recalculated last so totals include the new procedures and any unearned income
				// applied to them.
				Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
			}
		}

		/// <summary>
		/// Inserts a bare procedure row. The value returned by Client.Execute is used by
		/// InsertInsuranceInvoiceProceduresAndDiagnoses as the new row id.
		/// </summary>
		public int InsertInsuranceProcedure(int nPatientBillId, int nBillQuoteFlag, int nChargeType, string strProcCode, string strDescription, string strModifier1,
								string strModifier2, string strModifier3, string strModifier4, int nDiagCode, double dUnits, double dPrice, DateTime dtStart, DateTime dtEnd, string strShortDescription)
		{
			string strQuery = "INSERT INTO PatientChargeDetail (PatientBillQuoteId, ProcCode, Description, Modifier1, Modifier2, Modifier3, Modifier4, DiagCode, Quantity, PriceEach, BillQuoteFlag, ChargeTypeId, StartDate, EndDate, ShortDescription) " +
						"VALUES (?PatientBillQuoteId, ?ProcCode, ?Description, ?Modifier1, ?Modifier2, ?Modifier3, ?Modifier4, ?DiagCode, ?Quantity, ?PriceEach, ?BillQuoteFlag, ?ChargeTypeId, ?StartDate, ?EndDate, ?ShortDescription);";
			var parameters = new Dictionary<string, object>()
				{
					{ "?PatientBillQuoteId", nPatientBillId },
					{ "?ProcCode", strProcCode },
					{ "?Description", strDescription },
					{ "?Modifier1", strModifier1 },
					{ "?Modifier2", strModifier2 },
					{ "?Modifier3", strModifier3 },
					{ "?Modifier4", strModifier4 },
					{ "?DiagCode", nDiagCode },
					{ "?Quantity", dUnits },
					{ "?PriceEach", dPrice },
					{ "?BillQuoteFlag", nBillQuoteFlag },
					{ "?ChargeTypeId", nChargeType },
					{ "?StartDate", dtStart },
					{ "?EndDate", dtEnd },
					{ "?ShortDescription", strShortDescription }
				};
			return Client.Execute(strQuery, parameters);
		}

		/// <summary>
		/// Edits a procedure row. The owning bill id is looked up first, because the diagnoses,
		/// received date, claim log and recalculation all need it.
		/// </summary>
		public void UpdateInsuranceInvoiceProcedure(int nPatientChargeDetailId, string strProcCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, 
								string strModifier4, int nDiagCode, double dUnits, double dPrice, DateTime dtStart, DateTime dtEnd, string strShortDescription, DataTable dtDiagnoses, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
		{
			int nPatientBillId = Client.PatientChargeDetail.getPatientBillQuoteIdById(nPatientChargeDetailId, BillQuoteFlags.Bill);

			// A null table leaves the bill's diagnoses unchanged. Any non-null table, even an
			// empty one, is passed to UpdateDiagnosesById.
			if (dtDiagnoses != null)
			{
				Client.PatientBills.UpdateDiagnosesById(nPatientBillId, dtDiagnoses);
			}

			string strQuery = "UPDATE PatientChargeDetail SET ProcCode = ?ProcCode, Description = ?Description, Modifier1 = ?Modifier1, Modifier2 = ?Modifier2, Modifier3 = ?Modifier3, " +
							"Modifier4 = ?Modifier4, DiagCode = ?DiagCode, Quantity = ?Quantity, PriceEach = ?PriceEach, StartDate = ?StartDate, EndDate = ?EndDate, ShortDescription = ?ShortDescription WHERE PatientChargeDetailId = ?PatientChargeDetailId;";
			var parameters = new Dictionary<string, object>()
				{
					{ "?PatientChargeDetailId", nPatientChargeDetailId },
					{ "?ProcCode", strProcCode },
					{ "?Description", strDescription },
					{ "?Modifier1", strModifier1 },
					{ "?Modifier2", strModifier2 },
					{ "?Modifier3", strModifier3 },
					{ "?Modifier4", strModifier4 },
					{ "?DiagCode", nDiagCode },
					{ "?Quantity", dUnits },
					{ "?PriceEach", dPrice },
					{ "?StartDate", dtStart },
					{ "?EndDate", dtEnd },
					{ "?ShortDescription", strShortDescription }
				};
			Client.Execute(strQuery, parameters);

			int ecInvoiceType = Client.PatientBills.GetInvoiceTypeById(nPatientBillId);
			// For NoInvoice and the three cash invoice types, the received date follows the new
			// start date. Other invoice types keep their received date.
			switch (ecInvoiceType)
			{
				case InvoiceTypes.NoInvoice:
				case InvoiceTypes.Cash:
				case InvoiceTypes.CashType1:
				case InvoiceTypes.CashType2:

					Client.PatientChargeDetail.UpdateReceivedDateById(nPatientChargeDetailId, dtStart);
					break;
			}

			// Logs the edit as an "Edit Procedure" claim entry, then recalculates the bill so
			// totals reflect the new units and price.
			Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dUnits * dPrice, "Success", 0, "", "", "Edit Procedure", (strProcCode + " " + strDescription).Trim());
			Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
		}
	}
}
