/*
 * Reads and writes a patient's clinical product usage records in the ClinicalProducts table
 * through the shared Client's query helpers, and logs each change to the clinical audit trail.
 * Nothing is removed physically: Delete stamps DeletedUserId, and every patient-level read filters
 * on DeletedUserId = 0, so a stamped row disappears from lists until UpdateUndoDelete clears it.
 * The invoice methods keep usage in step with a bill. For each product charge, they find the
 * patient's live record for that product on the invoice day, then insert it, add or subtract the
 * charged quantity, or zero it and soft-delete it once the total drops to zero or below.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalProducts : DataAccessObject, IClinicalProducts
    {

        /// <summary>
        /// Builds the patient's product grid with display-ready text: the date as mm/dd/yyyy and
        /// Qty formatted to two decimals. Only manufacturer recipients join, and product type 3 is
        /// left out. GROUP_CONCAT folds several provider rows for the same income user into one
        /// Provider value. Seller falls back to UserName when the first and last names are both
        /// empty, since the concatenation then equals a single space. It shows 'None' when
        /// SellerUserId is 0 or less. Rows from the same day are ordered newest CProductId first.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            string strCommand = @"SELECT ClinicalProducts.CProductId,
                                DATE_FORMAT(ClinicalProducts.DateUsed,'%m/%d/%Y') as DateUsed,
                                format(ClinicalProducts.Qty, 2) as Qty,
                                Products.ProductName, 
                                Products.Style, 
                                IFNULL(Recipients.RecipientOrganization,'') as RecipientOrganization,
                                ClinicalProducts.LotNumber, 
                                ClinicalProducts.SerialNumber, 
                                GROUP_CONCAT(IFNULL(Providers.provider, '') ORDER BY Providers.provider) AS Provider,
                                IF(ClinicalProducts.SellerUserId > 0, IF(concat(users.FirstName, ' ', users.LastName) <> ' ', concat(users.FirstName, ' ', users.LastName), users.UserName), 'None') Seller
                            FROM (Products, ClinicalProducts) 
                                LEFT JOIN Recipients ON (Recipients.RecipientID=Products.ManufacturerId AND Recipients.Manufacturer = 1) 
                                LEFT JOIN providers ON (providers.userid = ClinicalProducts.incomeuserid) 
                                LEFT JOIN users ON (users.UserId = ClinicalProducts.SellerUserId) 
                            WHERE ClinicalProducts.PatientID=?patientid AND ClinicalProducts.DeletedUserId=0 AND Products.ProductID=ClinicalProducts.ProductID AND Products.ProductType<>3 
                            GROUP BY ClinicalProducts.CProductId, Products.ProductName, Products.Style, IFNULL(Recipients.RecipientOrganization,''), Products.Disabled, ClinicalProducts.Qty, ClinicalProducts.Cost, ClinicalProducts.DateUsed, ClinicalProducts.LotNumber, ClinicalProducts.SerialNumber
                            ORDER BY DATE(ClinicalProducts.DateUsed) DESC, ProductName, RecipientOrganization, ClinicalProducts.CProductId DESC";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["?patientid"] = nPatientId;
            return Client.GetDataSet(strCommand, parameters);
        }

        /// <summary>
        /// Returns at most six recent entries for a menu. Each label reads like "date - raw Qty -
        /// ProductName". The Recipients.Manufacturer = 1 test sits in WHERE rather than in the
        /// join, so a product with no matching recipient row is not listed.
        /// </summary>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            string strCommand = @"SELECT ClinicalProducts.CProductId, 
                                 CONCAT(DATE_FORMAT(ClinicalProducts.DateUsed,'%m/%d/%Y'), ' - ',ClinicalProducts.Qty, ' - ', Products.ProductName) AS label
                            FROM (Products, ClinicalProducts) 
                            LEFT JOIN Recipients ON Recipients.RecipientId=Products.ManufacturerId 
                            WHERE ClinicalProducts.PatientID=?patientid 
                            AND ClinicalProducts.DeletedUserId=0 
                            AND Products.ProductID=ClinicalProducts.ProductID 
                            AND Products.ProductType<>3 
                            AND Recipients.Manufacturer = 1 
                            ORDER BY DateUsed DESC, ProductName, Recipients.RecipientOrganization LIMIT 6";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["?patientid"] = nPatientId;
            return Client.GetDataSet(strCommand, parameters);
        }

        /// <summary>
        /// Fetches one live record joined to its product and manufacturer details. A soft-deleted
        /// id matches no row here.
        /// </summary>
        public DataRow GetInfoById(int nCProductID)
        {
            string strCommand = @"SELECT ClinicalProducts.CProductId, Products.ProductName, Products.Style, Recipients.RecipientOrganization, Products.Disabled, ClinicalProducts.Qty, ClinicalProducts.Cost, ClinicalProducts.DateUsed, ClinicalProducts.LotNumber, ClinicalProducts.SerialNumber FROM (Products, ClinicalProducts) LEFT JOIN Recipients ON Recipients.RecipientId=Products.ManufacturerId WHERE ClinicalProducts.CProductId=?cproductid AND ClinicalProducts.DeletedUserId=0 AND Products.ProductID=ClinicalProducts.ProductID";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["?cproductid"] = nCProductID;
            return Client.GetDataRow(strCommand, parameters);
        }

        /// <summary>
        /// Returns the raw row whether or not it is soft-deleted. The quantity arithmetic in the
        /// invoice methods relies on this lookup.
        /// </summary>
        public DataRow GetById(int nCProductID)
        {
            string strCommand = @"SELECT * FROM ClinicalProducts WHERE CProductId=?cproductid";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["?cproductid"] = nCProductID;
            return Client.GetDataRow(strCommand, parameters);
        }

        /// <summary>
        /// Picks the live record with the latest DateUsed for the patient. The generic GetValue
        /// helper determines the result when the patient has none.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId)
        {
            string strCommand = @"SELECT CProductId FROM ClinicalProducts WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY DateUsed Desc LIMIT 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["?patientid"] = nPatientId;
            return Client.GetValue<int>(strCommand, parameters);
        }

        /// <summary>
        /// The value "current" selects today's records. Any other value, including null, selects
        /// records dated strictly before today's midnight, so a record from 23:59 yesterday counts
        /// as past and one from 00:01 today does not.
        /// </summary>
        public List<int> GetIdByPatientId(int nPatientId, string strType)
        {
            List<int> result = new List<int>();
            string strCommand = "SELECT CProductId FROM ClinicalProducts WHERE PatientId=?patientid AND DeletedUserId=0 ";
            if (strType == "current")
            {
                strCommand += "AND DATE(DateUsed) = CURDATE() ";
            }
            else
            {
                strCommand += "AND DateUsed < CURDATE() ";
            }
            strCommand += "ORDER BY DateUsed Desc";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["?patientid"] = nPatientId;
            DataSet ds = Client.GetDataSet(strCommand, parameters);
            // Guards against a null result or an empty table collection before reading rows, so
            // the caller gets an empty list rather than an exception.
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    result.Add(Convert.ToInt32(dr["CProductId"]));
                }
            }
            return result;
        }


        /// <summary>
        /// Uses the same today/past split as GetIdByPatientId but returns detail columns. Unlike
        /// the list and menu queries, it does not exclude product type 3.
        /// </summary>
        public DataSet  GetByPatientId(int nPatientId, string strType)
        {
            string strCommand = @"SELECT ClinicalProducts.CProductId, Products.ProductName, Products.Style, Recipients.RecipientOrganization, Products.Disabled, ClinicalProducts.Qty, ClinicalProducts.Cost, 
                            ClinicalProducts.DateUsed, ClinicalProducts.LotNumber, ClinicalProducts.SerialNumber 
                         FROM (Products, ClinicalProducts) 
                         LEFT JOIN Recipients ON Recipients.RecipientId=Products.ManufacturerId 
                         WHERE ClinicalProducts.PatientId=?patientid AND ClinicalProducts.DeletedUserId=0 AND Products.ProductID=ClinicalProducts.ProductID ";
            if (strType == "current")
            {
                strCommand += "AND DATE(DateUsed) = CURDATE() ";
            }
            else
            {
                strCommand += "AND DateUsed < CURDATE() ";
            }
            strCommand += "ORDER BY DateUsed Desc";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["?patientid"] = nPatientId;
            return Client.GetDataSet(strCommand, parameters);
        }

        /// <summary>
        /// Matches on the calendar day only, so any time on the invoice date finds the record.
        /// Passing bDeleted = true looks among soft-deleted rows instead of live ones. LIMIT 1
        /// means that when several records share the product and day, only one id comes back.
        /// </summary>
        public int GetIdByProductIdAndDateUsed(int nPatientId, DateTime dtUsed, int nProductId, bool bDeleted = false)
        {
            string strCommand = "SELECT CProductId FROM ClinicalProducts WHERE PatientId = ?PatientId AND DATE(DateUsed) = DATE(?DateUsed) AND ProductId = ?ProductId ";
            if (!bDeleted)
            {
                strCommand += "AND DeletedUserId = 0 LIMIT 1";
            }
            else
            {
                strCommand += "AND DeletedUserId > 0 LIMIT 1";
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["?patientid"] = nPatientId;
            parameters["?DateUsed"] = dtUsed;
            parameters["?ProductId"] = nProductId;
            return Client.GetValue<int>(strCommand, parameters);
        }

        /// <summary>
        /// Stamps the logged-in user as the creator. Lot and serial numbers are stored as given.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtUsed, int nProductID, double dQuantity, double dCost, string strLotNumber, string strSerialNumber, int nIncomeUserId, int nSellerUserId)
        {
            string strCommand = @"INSERT INTO ClinicalProducts (PatientId, DateUsed, ProductId, Qty, Cost, LotNumber, SerialNumber, UserId, IncomeUserId, SellerUserId) VALUES (?patientid,?dateused,?productid,?qty,?cost,?lotnumber,?serialnumber,?userid, ?nIncomeUserId, ?nSellerUserId)";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["?patientid"] = nPatientId;
            parameters["?dateused"] = dtUsed;
            parameters["?productid"] = nProductID;
            parameters["?qty"] = dQuantity;
            parameters["?cost"] = dCost;
            parameters["?lotnumber"] = strLotNumber;
            parameters["?serialnumber"] = strSerialNumber;
            parameters["?userid"] = Client.LoggedUserId;
            parameters["?nIncomeUserId"] = nIncomeUserId;
            parameters["?nSellerUserId"] = nSellerUserId;
            // The value returned by Execute is both logged as the audited record id and returned
            // to the caller.
            int nLastId = Client.Execute(strCommand, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProducts, nLastId, (int)Actions.ActionAdd, "");
            return nLastId;

        }

        /// <summary>
        /// Copies every enabled, non-type-3 product of a package into the patient's usage in one
        /// statement, each with Qty 1 and the current time. The cost comes from Products.ClientCost
        /// by default, or from the package's own PackageProducts.Cost when bUsePackagePricing is
        /// set. One audit entry is written for the whole statement.
        /// </summary>
        public int InsertFromProductPackage(int nPatientId, int nPackageId, bool bUsePackagePricing)
        {
            string strCommand = @"INSERT INTO ClinicalProducts (PatientId, DateUsed, ProductId, Qty, Cost, UserId) SELECT ?PatientId, NOW(), Products.ProductId, 1, Products.ClientCost, ?UserId FROM Products WHERE Products.ProductType<>3 AND Products.Disabled=0 AND Products.ProductID IN (SELECT ProductID FROM PackageProducts WHERE PackageID=?packageid)";
            if (bUsePackagePricing)
            {
                strCommand = @"INSERT INTO ClinicalProducts (PatientId, DateUsed, ProductId, Qty, Cost, UserId) SELECT ?PatientId, NOW(), Products.ProductId, 1, PackageProducts.Cost, ?UserId FROM Products, PackageProducts WHERE PackageProducts.PackageID=?packageid AND Products.ProductID=PackageProducts.ProductID AND Products.ProductType<>3 AND Products.Disabled=0";
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["?PatientId"] = nPatientId;
            parameters["?UserId"] = Client.LoggedUserId;
            parameters["?packageid"] = nPackageId;
            int nLastId = Client.Execute(strCommand, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProducts, nLastId, (int)Actions.ActionAdd, "");
            return nLastId;
        }

        /// <summary>
        /// Overwrites the editable fields but leaves IncomeUserId, SellerUserId and the deleted
        /// stamp untouched. The caller supplies the patient id for the audit entry only.
        /// </summary>
        public void Update(int nPatientId, int nCProductID, DateTime dtUsed, int nProductID, double dQuantity, double dCost, string strLotNumber, string strSerialNumber)
        {
            string strCommand = @"UPDATE ClinicalProducts SET DateUsed=?dateused, ProductId=?productid, Qty=?qty, Cost=?cost, LotNumber=?lotnumber, SerialNumber=?serialnumber WHERE CProductId=?cproductid";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["?dateused"] = dtUsed;
            parameters["?productid"] = nProductID;
            parameters["?qty"] = dQuantity;
            parameters["?cost"] = dCost;
            parameters["?lotnumber"] = strLotNumber;
            parameters["?serialnumber"] = strSerialNumber;
            parameters["?cproductid"] = nCProductID;
            Client.Execute(strCommand, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProducts, nCProductID, (int)Actions.ActionEdit, "");
        }

        /// <summary>
        /// Qty is added rather than replaced, so a stored 2 with dQuantity 3 becomes 5. The income
        /// and seller users are replaced, and lot and serial numbers are kept.
        /// </summary>
        public void UpdateFromInvoice(int nPatientId, int nCProductID, DateTime dtUsed, int nProductID, double dQuantity, double dCost, int nIncomeUserId, int nSellerUserId)
        {
            string strCommand = @"UPDATE ClinicalProducts SET DateUsed=?dateused, ProductId=?productid, Qty = Qty + ?qty, Cost=?cost, IncomeUserId = ?IncomeUserId, SellerUserId = ?SellerUserId WHERE CProductId=?cproductid";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["?dateused"] = dtUsed;
            parameters["?productid"] = nProductID;
            parameters["?qty"] = dQuantity;
            parameters["?cost"] = dCost;
            parameters["?cproductid"] = nCProductID;
            parameters["?IncomeUserId"] = nIncomeUserId;
            parameters["?SellerUserId"] = nSellerUserId;
            Client.Execute(strCommand, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProducts, nCProductID, (int)Actions.ActionEdit, "");
        }

        /// <summary>
        /// Sets an absolute quantity, unlike UpdateFromInvoice, which adds to the stored value.
        /// </summary>
        public void UpdateQuantity(int nClinicalProductId, int nPatientId, double dQuantity)
        {
            string strCommand = @"UPDATE ClinicalProducts SET Qty = ?Qty WHERE CProductId = ?CProductId";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["?Qty"] = dQuantity;
            parameters["?CProductId"] = nClinicalProductId;
            Client.Execute(strCommand, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProducts, nClinicalProductId, (int)Actions.ActionEdit, "");
        }

        /// <summary>
        /// Clearing DeletedUserId to 0 makes the row visible again to every query that filters on
        /// it. DeletedDate is overwritten with a fixed constant.
        /// </summary>
        public void UpdateUndoDelete(int nClinicalProductId, int nPatientId)
        {
            string strCommand = @"UPDATE ClinicalProducts SET DeletedUserId = ?DeletedUserId, DeletedDate = ?DeletedDate WHERE CProductId = ?CProductId";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["?DeletedUserId"] = 0;
            parameters["?DeletedDate"] = new DateTime(2000, 1, 1);
            parameters["?CProductId"] = nClinicalProductId;
            Client.Execute(strCommand, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProducts, nClinicalProductId, (int)Actions.ActionEdit, "");
        }

        /// <summary>
        /// Acts only on a bill that has been locked. For each product charge on it, it soft-deletes
        /// the patient's live record for that product on the invoice date. Charges with no matching
        /// record are skipped.
        /// </summary>
        public void DeleteByPatientBillId(int nPatientBillId, int nPatientId, DateTime dtInvoiceDate)
        {
            if (Client.PatientBillsLocksLog.HasPatientBillBeenLocked(nPatientBillId))
            {
                List<int> lstPatientChargeDetailProductIds = Client.PatientChargeDetail.GetProcedureProductIdsByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product);
                if (lstPatientChargeDetailProductIds.Count > 0)
                {
                    foreach (int id in lstPatientChargeDetailProductIds)
                    {
                        int nClinicalProductId = Client.ClinicalProducts.GetIdByProductIdAndDateUsed(nPatientId, dtInvoiceDate, id);
                        if (nClinicalProductId > 0)
                        {
                            Client.ClinicalProducts.Delete(nPatientId, nClinicalProductId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Soft-deletes by recording who deleted the row and when. The row stays in the table and
        /// GetById still returns it.
        /// </summary>
        public void Delete(int nPatientId, int nCProductID)
        {
            string strCommand = @"UPDATE ClinicalProducts SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CProductId = ?cproductid";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["?userid"] = Client.LoggedUserId;
            parameters["?cproductid"] = nCProductID;
            Client.Execute(strCommand, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProducts, nCProductID, (int)Actions.ActionDelete, "");
        }

        /// <summary>
        /// Reconciles usage with a bill's product charges. An unpaid charge (PatientBillPaymentId 0
        /// or less) creates the day's record, or adds its quantity to the existing one. A paid
        /// charge changes an existing record only when AddBackInventory is set. Paid charges
        /// without that flag, or without a record, change nothing.
        /// </summary>
        public void InsertFromInvoice(int nPatientId, int nPatientBillId, DateTime dtUsed, int nUserId)
        {
            DataTable dtPatientChargeDetail = Client.PatientChargeDetail.GetProcedureProductItemsByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product).Tables[0];
            foreach (DataRow drChargeDetail in dtPatientChargeDetail.Rows)
            {
                int nProductId = Convert.ToInt32(drChargeDetail["ProcedureProductId"]);
                double dQuantity = Convert.ToDouble(drChargeDetail["Quantity"]);
                double dCost = Convert.ToDouble(drChargeDetail["Cost"]);
                int nPatientBillPaymentId = Convert.ToInt32(drChargeDetail["PatientBillPaymentId"]);
                int nIncomeUserId = Convert.ToInt32(drChargeDetail["IncomeUserId"]);
                bool bAddBackInventory = Convert.ToBoolean(drChargeDetail["AddBackInventory"]);
                int nSellerUserId = Convert.ToInt32(drChargeDetail["SellerUserId"]);

                // The lookup ignores soft-deleted rows, so a charge whose earlier record was
                // deleted leads to a fresh insert.
                int nClinicalProductId = GetIdByProductIdAndDateUsed(nPatientId, dtUsed, nProductId);
                if (nPatientBillPaymentId <= 0)
                {
                    if (nClinicalProductId <= 0)
                    {
                        Insert(nPatientId, dtUsed, nProductId, dQuantity, dCost, "", "", nIncomeUserId, nSellerUserId);
                    }
                    else
                    {
                        UpdateFromInvoice(nPatientId, nClinicalProductId, dtUsed, nProductId, dQuantity, dCost, nIncomeUserId, nSellerUserId);
                    }
                }
                else if (nClinicalProductId > 0 && bAddBackInventory)
                {
                    // Adds the charge quantity to the stored one. For example, a stored 2 with a
                    // charge of -2 gives 0, so the record is zeroed and soft-deleted, while a
                    // charge of 1 gives 3.
                    double dOldQuantity = 0;
                    DataRow drClinicalProduct = GetById(nClinicalProductId);
                    if (drClinicalProduct != null)
                    {
                        dOldQuantity = Convert.ToDouble(drClinicalProduct["qty"]);
                    }
                    double dNewQuantity = dOldQuantity + dQuantity;
                    if(dNewQuantity <= 0)
                    {
                        // Zeroing before the soft delete leaves a quantity of 0 on the deleted
                        // row. It also writes a separate audit edit ahead of the delete entry.
                        UpdateQuantity(nClinicalProductId, nPatientId, 0);
                        Delete(nPatientId, nClinicalProductId);
                    }
                    else
                    {
                        UpdateQuantity(nClinicalProductId, nPatientId, dNewQuantity);
                    }
                }
            }
        }

        /// <summary>
        /// Reverses an invoice's effect on usage. An unpaid charge subtracts its quantity, and a
        /// paid one adds it back. Charges with no live record on the day are skipped.
        /// </summary>
        public void DecreaseFromInvoice(int nPatientId, int nPatientBillId, DateTime dtUsed, int nUserId)
        {
            DataTable dtPatientChargeDetail = Client.PatientChargeDetail.GetProcedureProductItemsByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product).Tables[0];
            foreach (DataRow drChargeDetail in dtPatientChargeDetail.Rows)
            {
                int nProductId = Convert.ToInt32(drChargeDetail["ProcedureProductId"]);
                double dQuantity = Convert.ToDouble(drChargeDetail["Quantity"]);
                int nPatientBillPaymentId = Convert.ToInt32(drChargeDetail["PatientBillPaymentId"]);

                int nClinicalProductId = GetIdByProductIdAndDateUsed(nPatientId, dtUsed, nProductId);
                if (nClinicalProductId > 0)
                {
                    double dOldQuantity = 0;
                    DataRow drClinicalProduct = GetById(nClinicalProductId);
                    if (drClinicalProduct != null)
                    {
                        dOldQuantity = Convert.ToDouble(drClinicalProduct["qty"]);
                    }
                    double dNewQuantity = 0;
                    // For example, a stored 5 with an unpaid charge of 2 leaves 3. An unpaid
                    // charge of 5 leaves 0, so the record is zeroed and soft-deleted in the branch
                    // below.
                    if (nPatientBillPaymentId <= 0)
                    {
                        dNewQuantity = dOldQuantity - dQuantity;
                    }
                    else
                    {
                        dNewQuantity = dOldQuantity + dQuantity;
                    }
                    if (dNewQuantity <= 0)
                    {
                        UpdateQuantity(nClinicalProductId, nPatientId, 0);
                        Delete(nPatientId, nClinicalProductId);
                    }
                    else
                    {
                        UpdateQuantity(nClinicalProductId, nPatientId, dNewQuantity);
                    }
                }
            }
        }
    }
}
