/*
 * Stores prepaid items attached to a patient bill. Each item has detail rows in
 * PatientBillsPrepaidItemsDetails that carry quantities and the charge detail they were received
 * against. The readers join the two tables, and GetByPatientBillId sums detail quantities per
 * item. DeleteById removes the details before the item. UnredeemById walks the redeemed details,
 * clears the received state on each linked charge detail, resets the link to 0, and then
 * recalculates each affected bill once.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientBillsPrepaidItems : DataAccessObject
    {
        public bool ExistsById(int nId)
        {
            string strQuery = @"SELECT Id FROM PatientBillsPrepaidItems WHERE Id = ?Id";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?Id", nId }
            };
            // Returns true only when the Id read back is greater than zero.
            return Client.GetValue<int>(strQuery, dictParams) > 0;
        }

        public DataRow GetByIdIncludingDetailIfPartiallyRedeemEnabled(int nId)
        {
            // The detail join only matches while PartiallyRedeemEnabled is 0. For an item with it
            // set, or with no detail row, IFNULL turns the missing PatientChargeDetailId into an
            // InvoiceItemId of 0.
            string strQuery = @"SELECT i.*, IFNULL(d.PatientChargeDetailId, 0) AS InvoiceItemId 
                        FROM PatientBillsPrepaidItems AS i 
                        LEFT JOIN PatientBillsPrepaidItemsDetails AS d ON(d.PatientBillsPrepaiditemId = i.Id AND i.PartiallyRedeemEnabled = 0) 
                        WHERE i.Id = ?Id";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?Id", nId }
            };
            return Client.GetDataRow(strQuery, dictParams);
        }

        public DataSet GetByPatientBillId(int nPatientBillId)
        {
            // The INNER JOIN drops items that have no detail rows, and Quantity is the sum of the
            // detail quantities per item, not the item's own column. Seller falls back to UserName
            // when both names are empty (CONCAT gives ' ') or either name is NULL. It becomes ''
            // when no user row matches.
            string strQuery = @"SELECT ppi.Id, ppi.ItemType, ppi.ItemId, ppi.ItemName, SUM(det.Quantity) AS Quantity, ppi.RedeemDate, 
                            ppi.ProviderId, IFNULL(Providers.Provider, '') AS Provider, 
                            ppi.SellerId, IFNULL(IF(CONCAT(Sellers.FirstName, ' ', Sellers.LastName) != ' ', CONCAT(Sellers.FirstName, ' ', Sellers.LastName), Sellers.UserName), '') AS Seller, 
                            ppi.PartiallyRedeemEnabled 
                        FROM PatientBillsPrepaidItems AS ppi 
                        INNER JOIN PatientBillsPrepaidItemsDetails AS det ON(det.PatientBillsPrepaiditemId = ppi.Id) 
                        LEFT JOIN Providers ON(Providers.ProviderId = ppi.ProviderId) 
                        LEFT JOIN Users AS Sellers ON(Sellers.UserId = ppi.SellerId) 
                        WHERE ppi.PatientBillId = ?PatientBillId   
                        GROUP BY ppi.Id
                        ORDER BY ppi.ItemName";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId }
            };

            return Client.GetDataSet(strQuery, dictParams, DataAccessObject.DEFAULT_TIMEOUT, null, null, "PatientBillsPrepaidItems");
        }

        public int Insert(int nPatientBillId, int nItemType, int nItemId, string strItemName, double dQuantity, double dRemainingQuantity, DateTime dtRedeemDate, int nProviderId, int nSellerId, bool bPartiallyRedeemEnabled)
        {
            // CreatedDateTime comes from the database server's NOW() and CreatedUserId from
            // Client.LoggedUserId, so callers pass neither.
            string strQuery = @"INSERT INTO PatientBillsPrepaidItems (PatientBillId, ItemType, ItemId, ItemName, Quantity, RemainingQuantity, RedeemDate, ProviderId, SellerId, PartiallyRedeemEnabled, CreatedDateTime, CreatedUserId) VALUES (?PatientBillId, ?ItemType, ?ItemId, ?ItemName, ?Quantity, ?RemainingQuantity, ?RedeemDate, ?ProviderId, ?SellerId, ?PartiallyRedeemEnabled, NOW(), ?CreatedUserId)";
            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId },
                { "?ItemType", nItemType },
                { "?ItemId", nItemId },
                { "?ItemName", strItemName },
                { "?Quantity", dQuantity },
                { "?RemainingQuantity", dRemainingQuantity },
                { "?RedeemDate", dtRedeemDate },
                { "?ProviderId", nProviderId },
                { "?SellerId", nSellerId },
                { "?PartiallyRedeemEnabled", bPartiallyRedeemEnabled },
                { "?CreatedUserId", Client.LoggedUserId }
            };

            return Client.Execute(strQuery, dictParams);
        }

        public void UnredeemById(int nId, string computerName, string computerUserName)
        {
            DataSet dsDetails = Client.PatientBillsPrepaidItemsDetails.GetRedeemedByPatientBillsPrepaidItemId(nId);
            // Nothing happens unless the dataset holds a "PatientBillsPrepaidItemsDetails" table
            // with at least one row.
            if (dsDetails != null && dsDetails.Tables.Count > 0 && dsDetails.Tables.Contains("PatientBillsPrepaidItemsDetails") && dsDetails.Tables["PatientBillsPrepaidItemsDetails"].Rows.Count > 0)
            {
                // Bill ids are collected without duplicates so that each affected bill is
                // recalculated once. For example, details received on bills 10, 10 and 12 lead to
                // two Calculate calls, one for 10 and one for 12.
                List<int> lstIdsToConsiderForCalculation = new List<int>();
                foreach (DataRow dwDetails in dsDetails.Tables["PatientBillsPrepaidItemsDetails"].Rows)
                {
                    int nPatientBillsPrepaidItemsDetailsId = Convert.ToInt32(dwDetails["Id"]);
                    int nReceivedPatientChargeDetailId = Convert.ToInt32(dwDetails["ReceivedPatientChargeDetailId"]);
                    int nReceivedPatientBillId = Convert.ToInt32(dwDetails["ReceivedPatientBillId"]);

                    List<int> lstReceivedPatientChargeDetailIds = new List<int>() { nReceivedPatientChargeDetailId };
                    // Each charge detail is cleared on its own, using a one-element list and the
                    // bill it was received on.
                    Client.PatientChargeDetail.ClearReceivedByIds(lstReceivedPatientChargeDetailIds, nReceivedPatientBillId, false, computerName, computerUserName, false);

                    // Setting the link to 0 detaches this detail from the charge detail it was
                    // applied to.
                    Client.PatientBillsPrepaidItemsDetails.UpdateReceivedPatientChargeDetailIdById(nPatientBillsPrepaidItemsDetailsId, 0);

                    if (!lstIdsToConsiderForCalculation.Contains(nReceivedPatientBillId))
                    {
                        lstIdsToConsiderForCalculation.Add(nReceivedPatientBillId);
                    }
                }

                if (lstIdsToConsiderForCalculation.Count > 0)
                {
                    foreach (int nPatientBillId in lstIdsToConsiderForCalculation)
                    {
                        // Recalculation runs only after all details are cleared, so each bill is
                        // computed from its final state.
                        Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, false, computerName, computerUserName);
                    }
                }
            }
        }

        public void DeleteById(int nId)
        {
            // Detail rows are deleted first so that none remain pointing at an item Id that no
            // longer exists.
            Client.PatientBillsPrepaidItemsDetails.DeleteByPatientBillsPrepaiditemId(nId);

            string strQuery = @"DELETE FROM PatientBillsPrepaidItems WHERE Id = ?Id";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?Id", nId }
            };

            Client.Execute(strQuery, dictParams);
        }

        public bool InvoiceHasPrepaidItems(int nPatientBillId)
        {
            // Grouping by item yields one count per item, and the INNER JOIN makes each count at
            // least 1. An item with no details yields no group at all. The method returns true
            // when the value read back is positive.
            string strQuery = @"SELECT COUNT(ppi.Id) 
                        FROM PatientBillsPrepaidItems AS ppi 
                        INNER JOIN PatientBillsPrepaidItemsDetails AS det ON(det.PatientBillsPrepaiditemId = ppi.Id) 
                        WHERE ppi.PatientBillId = ?PatientBillId   
                        GROUP BY ppi.Id";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId }
            };

            return Client.GetValue<int>(strQuery, dictParams) > 0;
        }

    }
}
