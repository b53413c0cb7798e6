/*
 * Tracks which workstations have a patient bill open, validates and locks bills, and prints,
 * sends, resends and checks the status of their insurance claims. The open-workstation record is
 * one OpenedOnComputers text field of names joined by "; ". It is read through
 * GetOpenedOnComputersById and written through UpdateOpenedOnComputersById, with names upper-cased
 * before they are added or removed here. Batch methods load bills through getByIds, whose
 * HasProducts and HasProcedures flags feed CanBeLockedByDataRow. SendClaims and PrintClaims lock
 * unlocked bills with LockInvoiceProcess before claim work, while ResendClaims locks only after a
 * successful send. Claim results come back from the ENS interface as a DataSet with Status and
 * Conflicts tables; the status text is stored as claim result 1 or 2 and turned into a boolean
 * Result row for callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;


namespace JaltaLio.DataAccess.Database
{
    public partial class PatientBills : DataAccessObject, IPatientBills
    {

        /// <summary>
        /// Copies a sales package's facilities, staff, insurance and recovery nights onto one bill
        /// with a single multi-table UPDATE joined only through the WHERE clause, so if either id
        /// matches no row nothing changes.
        /// </summary>
        private void updatePatientBillBySalesPackage(int nPatientBillId, int nSalesPackagesId)
        {
            // The provider is overwritten only when the package has one (providerid > 0); the
            // other listed columns are copied as they are, and comments are appended after a space
            // rather than replaced, e.g. "left knee" plus "follow-up" becomes "left knee
            // follow-up".
            string strSql = @"
                UPDATE PatientBills, SalesPackages SET
                    PatientBills.procfacilityId = SalesPackages.procfacilityId,
                    PatientBills.recoveryfacilityId = SalesPackages.recoveryfacilityId,
                    PatientBills.nurseid = SalesPackages.nurseid,
                    PatientBills.providerid = IF(SalesPackages.providerid > 0, SalesPackages.providerid, PatientBills.providerid),
                    PatientBills.anesthesiologistid = SalesPackages.anesthesiologistid,
                    PatientBills.productfacilityid = SalesPackages.productfacilityid,
                    PatientBills.IncomeFacilityId = SalesPackages.IncomeFacilityId,
                    PatientBills.insurance = SalesPackages.insurance,
                    PatientBills.comments = CONCAT(PatientBills.comments,' ',SalesPackages.comments),
                    PatientBills.recoveryfacilitynights = SalesPackages.recoveryfacilitynights
                WHERE PatientBills.PatientbillId = ?patientbillid
                    AND SalesPackages.SalesPackageId = ?salespackageid;";

            // The dictionary keys must match the ?patientbillid and ?salespackageid placeholders
            // in the SQL text exactly.
            var lstSqlParameters = new Dictionary<string, object> { { "?patientbillid", nPatientBillId }, { "?salespackageid", nSalesPackagesId } };
            Client.Execute(strSql, lstSqlParameters);
        }

        #region Delphi calls

        /// <summary>
        /// Releases every bill that the open-invoice query reports for this workstation, one at a
        /// time through ClosePatientBillOnComputer, so each bill's list is read and rewritten
        /// separately.
        /// </summary>
        public void CloseAllOpenInvoicesOnComputer(string strComputerName)
        {
            DataSet dsOpenInvoices = GetAllOpenInvoicesOnComputer(strComputerName);
            if (dsOpenInvoices != null && dsOpenInvoices.Tables.Count > 0 && dsOpenInvoices.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drInvoice in dsOpenInvoices.Tables[0].Rows)
                {
                    // The first column of each row is taken as the bill id.
                    this.ClosePatientBillOnComputer(Convert.ToInt32(drInvoice[0]), strComputerName);
                }
            }
        }

        /// <summary>
        /// Removes one workstation from a bill's OpenedOnComputers list and writes the remaining
        /// names back; the other workstations stay recorded.
        /// </summary>
        public void ClosePatientBillOnComputer(int nPatientBillId, string strComputerName)
        {
            // Upper-casing matches the form AddComputerToOpenedOnComputers stores, since
            // List.Contains and List.Remove compare strings case-sensitively.
            strComputerName = strComputerName.ToUpper();

            // The ComputerName column of each returned row becomes one entry in the working list.
            var dsOpenedComputersById = GetOpenedOnComputersById(nPatientBillId, "");

            var lstOpenedOnComputers = new List<string>();
            if (dsOpenedComputersById != null && dsOpenedComputersById.Tables.Count > 0 && dsOpenedComputersById.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drComputer in dsOpenedComputersById.Tables[0].Rows)
                {
                    lstOpenedOnComputers.Add(drComputer["ComputerName"].ToString());
                }
            }

            // If the name is absent nothing is written. Remove drops only the first occurrence;
            // e.g. "A; B; C" without B is stored as "A; C".
            if (lstOpenedOnComputers.Contains(strComputerName))
            {
                lstOpenedOnComputers.Remove(strComputerName);
                string strComputers = string.Join("; ", lstOpenedOnComputers);
                UpdateOpenedOnComputersById(nPatientBillId, strComputers);
            }
        }

        #endregion

        /// <summary>
        /// Recomputes which invoice diagnoses each procedure in the date range points to, as a bit
        /// mask per procedure code, and writes the masks to the bill's procedure charge details.
        /// </summary>
        private void UpdateCPTsRelationsICD9(int nPatientId, int nPatientBillId, DateTime dtStart, DateTime dtEnd, List<ICD9cm.Diagnosis> lstInvoiceDiagnoses)
        {
            // DiagCode holds bit flags: value 1 for the first invoice diagnosis, 2 for the second,
            // 4 for the third, up to 128 for the eighth.
            DataTable dtProcedures = new DataTable();
            dtProcedures.Columns.Add(new DataColumn("ProcCode", typeof(string)));
            dtProcedures.Columns.Add(new DataColumn("DiagCode", typeof(int)));

            DataSet dsProceduresXMIDAndDates = Client.ClinicalProcedures.GetForCPTsRelationsICD9(nPatientId, dtStart, dtEnd);
            if (dsProceduresXMIDAndDates != null && dsProceduresXMIDAndDates.Tables.Count > 0)
            {
                foreach (DataRow drProcedureXMIDAndDate in dsProceduresXMIDAndDates.Tables[0].Rows)
                {
                    // Columns are read by position: 0 is the XMID, 1 the procedure code and 2 the
                    // procedure date, which must already be a DateTime for the cast to succeed.
                    int nXMID = Int32.Parse(drProcedureXMIDAndDate[0].ToString());
                    string strProcedure = drProcedureXMIDAndDate[1].ToString();
                    DateTime dtProcDate = (DateTime)drProcedureXMIDAndDate[2];

                    int nICDCode = 0;

                    DataTable dtICD9CodesForProcedure = Client.ClinicalProceduresICD9cm_codes.GetForProcedure(nPatientId, dtProcDate, strProcedure, nXMID).Tables[0];
                    // Each ICD code linked to the procedure is matched on both its code text and
                    // its ICD version against the invoice diagnoses in list order.
                    foreach (DataRow drICD9CodesForProcedure in dtICD9CodesForProcedure.Rows)
                    {
                        for (int i = 0; i < lstInvoiceDiagnoses.Count; i++)
                        {
                            if (drICD9CodesForProcedure[1].ToString() == lstInvoiceDiagnoses[i].Code && Convert.ToInt32(drICD9CodesForProcedure[2]) == lstInvoiceDiagnoses[i].IcdVersion)
                            {
                                // The list position picks the bit, doubling per slot; a match
                                // beyond the eighth diagnosis adds nothing. Example: a procedure
                                // linked to the invoice's first and third diagnoses gets 1 + 4 =
                                // 5.
                                switch (i + 1)
                                {
                                    case 1:
                                        nICDCode += 1;
                                        break;
                                    case 2:
                                        nICDCode += 2;
                                        break;
                                    case 3:
                                        nICDCode += 4;
                                        break;
                                    case 4:
                                        nICDCode += 8;
                                        break;
                                    case 5:
                                        nICDCode += 16;
                                        break;
                                    case 6:
                                        nICDCode += 32;
                                        break;
                                    case 7:
                                        nICDCode += 64;
                                        break;
                                    case 8:
                                        nICDCode += 128;
                                        break;
                                }
                                // Stops at the first matching diagnosis position for this ICD code
                                // and moves on to the procedure's next code.
                                break;
                            }
                        }
                    }

                    // A procedure with no matching diagnosis is pointed at the first diagnosis
                    // (mask 1) instead of being left at 0.
                    if (nICDCode == 0)
                    {
                        nICDCode = 1;
                    }

                    dtProcedures.Rows.Add(strProcedure, nICDCode);
                }
            }

            // When no procedures fall in the range, the charge detail update is not called at all.
            if (dtProcedures.Rows.Count > 0)
            {
                Client.PatientChargeDetail.UpdateDiagCodeByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure, dtProcedures);
            }
        }

        /// <summary>
        /// Loads the listed bills with the fields the lock and claim routines read, plus two 0/1
        /// flags telling whether the bill has product or procedure charges.
        /// </summary>
        private DataSet getByIds(List<int> lstPatientBillIds)
        {
            // Each flag counts bill charge details of one type: products count when unpaid, paid
            // but added back to inventory, or marked as a refund trade; procedures count when
            // unpaid or a refund trade. With no matching rows the grouped subquery yields NULL,
            // which IFNULL turns into 0 and so a flag of 0.
            string strSql = @"SELECT PatientBillId, patientid, InvoiceType, BillDate, locked, EnsAccountId, PatientInsuranceId, PatientInsuranceId2, totalcost,
                            OpenedOnComputers, IncomeFacilityId, providerid, productfacilityid, procfacilityid,
                            IF(IFNULL((SELECT COUNT(pcd.PatientChargeDetailId) FROM PatientChargeDetail AS pcd WHERE pcd.PatientBillQuoteId = pb.PatientBillId
                                AND pcd.BillQuoteFlag = ?BillQuoteFlag AND pcd.Chargetypeid = ?ChargeTypeProduct AND (pcd.PatientBillPaymentId = 0
                                OR (pcd.PatientBillPaymentId != 0 AND pcd.AddBackInventory)
                                OR IFNULL(pcd.RefundTrade, 0) = 1) GROUP BY pcd.patientbillquoteid), 0) > 0, 1, 0) AS HasProducts,
                            IF(IFNULL((SELECT COUNT(pcd.PatientChargeDetailId) FROM PatientChargeDetail AS pcd WHERE pcd.PatientBillQuoteId = pb.PatientBillId
                                AND pcd.BillQuoteFlag = ?BillQuoteFlag AND pcd.Chargetypeid = ?ChargeTypeProcedure AND (pcd.PatientBillPaymentId = 0
                                OR IFNULL(pcd.RefundTrade, 0) = 1) GROUP BY pcd.patientbillquoteid), 0) > 0, 1, 0) AS HasProcedures
                          FROM PatientBills pb WHERE PatientBillId IN (??lstPatientBillIds);";

            // The ??-prefixed entry carries the whole id list for the IN clause; the other entries
            // fill the single-value placeholders.
            var lstParameters = new Dictionary<string, object> {
                { "??lstPatientBillIds", lstPatientBillIds },
                { "?BillQuoteFlag", BillQuoteFlags.Bill },
                { "?ChargeTypeProduct", ChargeTypes.Product },
                { "?ChargeTypeProcedure", ChargeTypes.Procedure },
            };

            return Client.GetDataSet(strSql, lstParameters);
        }

        /// <summary>
        /// Validates and locks each listed bill that passes CanBeLockedByDataRow; a failing bill
        /// does not stop the remaining bills from being locked.
        /// </summary>
        public bool LockInvoices(List<int> lstPatientBillId, int nBillQuoteFlag, bool bUpdateAwardPoints, string strComputerName, string strUserName, bool bAwardPointsForInsuranceInvoices)
        {
            bool bLocked = true;

            DataSet dsResult = getByIds(lstPatientBillId);
            if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drPatientBill in dsResult.Tables[0].Rows)
                {
                    // Any Result of false drops the overall return value to false.
                    if (!Convert.ToBoolean(CanBeLockedByDataRow(drPatientBill)["Result"]))
                    {
                        bLocked = false;
                    }
                    else
                    {
                        int nPatientBillId = Convert.ToInt32(drPatientBill["PatientBillId"]);
                        int nInvoiceType = Convert.ToInt32(drPatientBill["InvoiceType"]);
                        int nPatientId = Convert.ToInt32(drPatientBill["patientid"]);
                        DateTime dtInvoiceDate = Convert.ToDateTime(drPatientBill["BillDate"]);

                        LockInvoiceProcess(nPatientId, nPatientBillId, nInvoiceType, dtInvoiceDate, bUpdateAwardPoints, strComputerName, strUserName, bAwardPointsForInsuranceInvoices);
                    }
                }
            }

            // Returns true when every loaded bill passed; ids that load no row are not counted, so
            // an empty or unmatched list also returns true.
            return bLocked;
        }

        /// <summary>
        /// Records this workstation on the bill unless other workstations already hold it, and
        /// returns a row with OpenedOnAnotherComputer and Message.
        /// </summary>
        public DataRow AddComputerToOpenedOnComputers(int nPatientBillId, string strComputerName)
        {
            string strMessage = "";

            strComputerName = strComputerName.ToUpper();

            List<string> lstOpenedOnComputers = null;

            bool bOpenedOnAnotherComputer = IsPatientBillOpenedOnAnotherComputer(nPatientBillId, strComputerName, out lstOpenedOnComputers);

            // When another workstation is listed, the field is left untouched and the message
            // names those workstations.
            if (lstOpenedOnComputers.Count > 0)
            {
                strMessage = String.Format("This invoice is currently open at another workstation ({0}), thus it cannot be edited at this time because it may result in data corruption.", String.Join("; ", lstOpenedOnComputers));
            }
            else
            {
                // The list is empty here, so the field is rewritten to hold only this
                // workstation's name.
                lstOpenedOnComputers.Add(strComputerName);
                UpdateOpenedOnComputersById(nPatientBillId, String.Join("; ", lstOpenedOnComputers));
            }

            // The anonymous object becomes a one-row table named ResultFields, and that single row
            // is returned.
            DataRow drRow = (new { OpenedOnAnotherComputer = bOpenedOnAnotherComputer, Message = strMessage }).ToDataRow();
            DataSet dsResult = new DataSet();
            dsResult.AddDataTables(drRow, "ResultFields");

            return dsResult.Tables["ResultFields"].Rows[0];
        }

        /// <summary>
        /// Checks only the workstation list, not the field rules of CanBeLockedByDataRow.
        /// </summary>
        public bool CanPatientBillBeLocked(int nPatientBillId, string strComputerName)
        {
            return !IsPatientBillOpenedOnAnotherComputer(nPatientBillId, strComputerName);
        }

        /// <summary>
        /// Same check as CanPatientBillBeLocked but returns Result and Message, with the message
        /// naming the workstations that hold the bill; the computer name is passed on without
        /// upper-casing.
        /// </summary>
        public DataRow CanBeLockedById(int nPatientBillId, string strComputerName)
        {
            bool bResult = true;
            string strMessage = "";

            List<string> lstOpenedOnComputers = null;
            if (Client.PatientBills.IsPatientBillOpenedOnAnotherComputer(nPatientBillId, strComputerName, out lstOpenedOnComputers))
            {
                bResult = false;
                strMessage = string.Format("Invoice is currently open on another workstation ({0}). Clear Patient on the other workstation and attempt \"Lock\" again.", String.Join("; ", lstOpenedOnComputers));
            }

            return (new { Result = bResult, Message = strMessage }).ToDataRow("Result");
        }
        
        /// <summary>
        /// Runs the full CanBeLockedByDataRow rules on one bill loaded through getByIds; when no
        /// row is found it returns Result true with an empty message.
        /// </summary>
        public DataRow CanBeLockedById2(int nPatientBillId, string strComputerName)
        {
            bool bResult = true;
            string strMessage = "";

            var lstPatientBillIds = new List<int> { nPatientBillId };

            DataSet dsResult = getByIds(lstPatientBillIds);
            if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
            {
                // A single id loads at most one row in practice; if several came back, the last
                // row's verdict would be the one returned.
                foreach (DataRow drPatientBill in dsResult.Tables[0].Rows)
                {
                    DataRow drValidAndMessage = CanBeLockedByDataRow(drPatientBill);
                    bResult = Convert.ToBoolean(drValidAndMessage["Result"]);
                    strMessage = Convert.ToString(drValidAndMessage["Message"]);
                }
            }

            return (new { Result = bResult, Message = strMessage }).ToDataRow("Result");
        }

        /// <summary>
        /// Gathers every failed rule for a row from getByIds into one message so all problems are
        /// shown together; Result is false when any rule failed.
        /// </summary>
        public DataRow CanBeLockedByDataRow(DataRow dataRow)
        {
            bool bResult = true;
            StringBuilder strMessage = new StringBuilder();

            int nIncomeFacilityId = Convert.ToInt32(dataRow["IncomeFacilityId"]);
            int nProviderId = Convert.ToInt32(dataRow["providerid"]);
            int nInvoiceType = Convert.ToInt32(dataRow["InvoiceType"]);
            int nProductFacilityId = Convert.ToInt32(dataRow["productfacilityid"]);
            int nProcFacilityId = Convert.ToInt32(dataRow["procfacilityid"]);
            bool bHasProducts = Convert.ToBoolean(dataRow["HasProducts"]);
            bool bHasProcedures = Convert.ToBoolean(dataRow["HasProcedures"]);
            string strOpenedOnComputers = Convert.ToString(dataRow["OpenedOnComputers"]);

            // Zero or negative ids count as missing.
            if (nIncomeFacilityId <= 0)
            {
                strMessage = strMessage.AppendLine("- The invoice must have an Income Facility.");
            }

            if (nProviderId <= 0)
            {
                strMessage = strMessage.AppendLine("- The invoice must have a Provider.");
            }

            // Invoice type 3 is exempt from the product location rule, which otherwise applies
            // only when the bill has product charges.
            if (nInvoiceType != 3 && nProductFacilityId == 0 && bHasProducts)
            {
                strMessage = strMessage.AppendLine("- The invoice must have a Product Location.");
            }

            // Invoice type 6 is exempt from needing at least one procedure or product charge.
            if (nInvoiceType != 6 && !bHasProducts && !bHasProcedures)
            {
                strMessage = strMessage.AppendLine("- The invoice must have at least one procedure or product.");
            }

            // Any non-empty OpenedOnComputers value blocks the lock, whichever workstation it
            // names.
            if (strOpenedOnComputers != "")
            {
                strMessage = strMessage.AppendLine("- The invoice must not be open on another workstation.");
            }

            // The heading is prepended only when a rule failed. Example: no provider and no
            // charges gives the heading followed by two lines starting with "- ".
            if (strMessage.ToString() != string.Empty)
            {
                bResult = false;
                strMessage.Insert(0, "The invoice cannot be locked due the following:" + Environment.NewLine);
            }

            return (new { Result = bResult, Message = strMessage.ToString() }).ToDataRow("Result");
        }

        private bool IsPatientBillOpenedOnAnotherComputer(int nPatientBillId, string strComputerName)
        {
            List<string> lstOpenedOnComputers = null;
            return this.IsPatientBillOpenedOnAnotherComputer(nPatientBillId, strComputerName, out lstOpenedOnComputers);
        }
        /// <summary>
        /// Fills lstOpenedOnComputers from the ComputerName column of the returned rows and returns
        /// true whenever any row comes back; the list is never null after the call.
        /// </summary>
        public bool IsPatientBillOpenedOnAnotherComputer(int nPatientBillId, string strComputerName, out List<string> lstOpenedOnComputers)
        {
            lstOpenedOnComputers = new List<string>();

            var dsOpenedComputersById = GetOpenedOnComputersById(nPatientBillId, strComputerName);
            if (dsOpenedComputersById != null && dsOpenedComputersById.Tables.Count > 0 && dsOpenedComputersById.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drComputer in dsOpenedComputersById.Tables[0].Rows)
                {
                    lstOpenedOnComputers.Add(drComputer["ComputerName"].ToString());
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether a bill can be printed as a claim: at least one diagnosis slot filled, no
        /// mix of ICD-9 and ICD-10 across the eight slots, and every procedure charge linked to a
        /// diagnosis.
        /// </summary>
        public DataRow CanPrintClaimById(int nPatientBillId)
        {
            bool bResult = true;
            string strMessage = "";

            DataRow dr = Client.PatientBills.GetById(nPatientBillId);

            //Validación #1: verifica que haya por lo menos un diagnostico asociado a la factura
            bool bOneDiagnosisVerified = false;

            // Slots diagcode1 through diagcode8 are scanned; a value that is only whitespace
            // counts as empty.
            for (int i = 1; i <= 8; i++)
            {
                if (Convert.ToString(dr["diagcode" + i.ToString()]).Trim() != "")
                {
                    bOneDiagnosisVerified = true;
                    break;
                }
            }

            // The checks do not return early: each failure overwrites strMessage, so the text of
            // the last failing check is returned. Example: an ICD mix plus an unlinked procedure
            // returns only the diagnosis message.
            if (!bOneDiagnosisVerified)
            {
                strMessage = "Each procedure must be associated with at least one diagnosis.";
                bResult = false;
            }

            //Validación #2: verifica que los diagnósticos asociados a la factura no pertenezcan a ICD-9 y ICD-10 al mismo tiempo.
            bool bDiagnosisCodeIcd9 = false;
            bool bDiagnosisCodeIcd10 = false;

            for (int i = 1; i <= 8; i++)
            {
                // Slot version values other than 9 or 10 are ignored by this check.
                int nIcdVersion = Convert.ToInt32(dr["diagCode" + i.ToString() + "IcdVersion"]);

                if (nIcdVersion == 9)
                {
                    bDiagnosisCodeIcd9 = true;
                }
                else if (nIcdVersion == 10)
                {
                    bDiagnosisCodeIcd10 = true;
                }
            }

            if ((bDiagnosisCodeIcd9 == true) && (bDiagnosisCodeIcd10 == true))
            {
                strMessage = "ICD-9 codes and ICD-10 codes cannot be submitted on the same form. Please correct the invoice and try again.";
                bResult = false;
            }

            //Validación #3: verifica que todos los procedimientos tengan >= 1 diagnostico asociado
            bool bProceduresHaveDiagnose = true;

            // Reads the Bill charge details; a value of 0 or below means a procedure has no
            // diagnosis, and an empty list passes.
            List<int> lstDiagCodes = Client.PatientChargeDetail.GetDiagCodesByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
            foreach (int nDiagCode in lstDiagCodes)
            {
                if (nDiagCode <= 0)
                {
                    bProceduresHaveDiagnose = false;
                    break;
                }
            }

            if (!bProceduresHaveDiagnose)
            {
                strMessage = "Each procedure must be associated with at least one diagnosis.";
                bResult = false;
            }

            return (new { Result = bResult, Message = strMessage }).ToDataRow("Result");
        }

        /// <summary>
        /// Records a printed claim for the chosen insurance: sets that insurance's claim result to
        /// Printed, logs a successful Print entry with the bill's total cost, and marks the claim
        /// as sent.
        /// </summary>
        public void UpdateAsClaimPrintedById(int nPatientBillId, int nInsuranceType)
        {
            DataRow dr = Client.PatientBills.GetById(nPatientBillId);

            double dAmount = Convert.ToDouble(dr["TotalCost"]);
            int nInsuranceId = 0;

            // For an insurance type other than these two, no claim result is set and the log entry
            // is written with insurance id 0.
            if (nInsuranceType == InsuranceTypes.PatientInsurance)
            {
                nInsuranceId = Convert.ToInt32(dr["PatientInsuranceId"]);
                Client.PatientBills.UpdateClaimResult1ById(nPatientBillId, ClaimResults.Printed);

            }
            else if (nInsuranceType == InsuranceTypes.PatientInsurance2)
            {
                nInsuranceId = Convert.ToInt32(dr["PatientInsuranceId2"]);
                Client.PatientBills.UpdateClaimResult2ById(nPatientBillId, ClaimResults.Printed);
            }

            // The log entry is written as Success with method Print whichever insurance type was
            // given.
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, nInsuranceId, dAmount, ClaimStatuses.Success, 0, "", "", ClaimMethods.Print, "");

            Client.PatientBills.MarkClaimAsSentById(nPatientBillId);
        }

        /// <summary>
        /// Asks the ENS interface for the claim status of the bill's first or second insurance,
        /// stores the returned status in the matching claim result, and returns a Result table plus
        /// the ENS Conflicts table.
        /// </summary>
        public DataSet CheckClaimStatus(int nPatientBillId, int nInsuranceNumber, int nDefaultEnsAccountId)
        {
            DataRow dr = Client.PatientBills.GetById(nPatientBillId);

            int nInsuranceId = 0;
            int nEnsAccountId = 0;

            if (nInsuranceNumber == InsuranceTypes.PatientInsurance)
            {
                nInsuranceId = Convert.ToInt32(dr["PatientInsuranceId"]);
                nEnsAccountId = Convert.ToInt32(dr["EnsAccountId"]);

            }
            else if (nInsuranceNumber == InsuranceTypes.PatientInsurance2)
            {
                nInsuranceId = Convert.ToInt32(dr["PatientInsuranceId2"]);
                nEnsAccountId = Convert.ToInt32(dr["EnsAccountId2"]);
            }

            DataSet dsResult = Client.ENSInterface.RequestProfessionalClaimStatus(nPatientBillId, nInsuranceId, nEnsAccountId, nDefaultEnsAccountId);

            // Expects the ENS result to hold a Status table with at least one row; the status text
            // is saved exactly as returned.
            string strStatus = Convert.ToString(dsResult.Tables["Status"].Rows[0]["Status"]);

            if (nInsuranceNumber == InsuranceTypes.PatientInsurance)
            {
                Client.PatientBills.UpdateClaimResult1ById(nPatientBillId, strStatus);
            }
            else if (nInsuranceNumber == InsuranceTypes.PatientInsurance2)
            {
                Client.PatientBills.UpdateClaimResult2ById(nPatientBillId, strStatus);
            }

            bool bResult = false;

            // Only a status equal to "error", in any letter case, counts as failure; any other
            // text gives Result true.
            if (strStatus.ToLower() != "error")
            {
                bResult = true;
            }

            DataRow drRow = new { Result = bResult }.ToDataRow();

            DataSet dsPatientBills = new DataSet();
            dsPatientBills.AddDataTables(drRow, "Result");
            dsPatientBills.AddDataTables(dsResult.Tables["Conflicts"], "Conflicts");

            return dsPatientBills;
        }
        /// <summary>
        /// Locks an unlocked bill when no other workstation holds it, then requests claim status
        /// using the insurance and ENS account stored with the given claim processing record.
        /// </summary>
        public DataSet CheckClaimStatus(int nPatientId, int nPatientBillId, int nBillQuoteFlag, bool bUpdateAwardPoints, int nPatientBillClaimProcessingId, int nDefaultEnsAccountId, string strComputerName, bool bAwardPointsForInsuranceInvoices)
        {
            bool bSuccess = true;
            bool bInvoiceLocked = false;

            // An already locked bill skips the lock step and goes straight to the status request.
            if (!this.IsLockedById(nPatientBillId))
            {
                if (!this.CanPatientBillBeLocked(nPatientBillId, strComputerName))
                {
                    bSuccess = false;
                }
                else
                {
                    // These defaults, server time and invoice type 0, are used when the bill's
                    // fields cannot be read.
                    int nInvoiceType = 0;
                    DateTime dtInvoiceDate = Client.JaltaLioClock.GetServerDateTime();

                    DataRow drResult = this.GetFieldsValuesById(nPatientBillId, "BillDate, InvoiceType");
                    if (drResult != null)
                    {
                        dtInvoiceDate = Convert.ToDateTime(drResult["BillDate"]);
                        nInvoiceType = Convert.ToInt32(drResult["InvoiceType"]);
                    }

                    LockInvoiceProcess(nPatientId, nPatientBillId, nInvoiceType, dtInvoiceDate, bUpdateAwardPoints, strComputerName, Client.LoggedUserName, bAwardPointsForInsuranceInvoices);
                    bInvoiceLocked = true;
                }
            }

            DataSet dsResult = new DataSet();

            if (bSuccess)
            {
                int nEnsAccountId = 0;
                int nPatientInsuranceId = 0;

                // A missing processing record leaves the insurance and account ids at 0 for the
                // status request.
                DataRow drPatientBillClaimProcessingResult = Client.PatientBillsClaimProcessing.GetById(nPatientBillClaimProcessingId);
                if (drPatientBillClaimProcessingResult != null)
                {
                    nPatientInsuranceId = Convert.ToInt32(drPatientBillClaimProcessingResult["patientinsuranceid"]);
                    nEnsAccountId = Convert.ToInt32(drPatientBillClaimProcessingResult["ensaccountid"]);
                }

                dsResult = Client.ENSInterface.RequestProfessionalClaimStatus(nPatientBillId, nPatientInsuranceId, nEnsAccountId, nDefaultEnsAccountId);
            }

            // If the bill could not be locked, no status request is made and the returned set
            // holds only this Result table with Result false.
            var drdataRows = new[] { new { Result = bSuccess, InvoiceLocked = bInvoiceLocked } };
            dsResult.AddDataTables(drdataRows.ToDataSet(), "Result");

            return dsResult;
        }

        /// <summary>
        /// Sends one claim for the bill's first or second insurance in a new claim batch, passing
        /// the invoice validation conflicts to the sender, and reports Result and Conflicts.
        /// </summary>
        public DataSet SendClaim(int nPatientBillId, int nInsuranceNumber, bool bSendAsOriginalClaim, int nDefaultEnsAccountId, bool bRenameProblemsTab, string strComputerName)
        {
            DataRow dr = Client.PatientBills.GetById(nPatientBillId);

            int nPatientInsuranceId = 0;
            int nEnsAccountId = 0;

            if (nInsuranceNumber == InsuranceTypes.PatientInsurance)
            {
                nPatientInsuranceId = Convert.ToInt32(dr["PatientInsuranceId"]);
                nEnsAccountId = Convert.ToInt32(dr["EnsAccountId"]);
            }
            else if (nInsuranceNumber == InsuranceTypes.PatientInsurance2)
            {
                nPatientInsuranceId = Convert.ToInt32(dr["PatientInsuranceId2"]);
                nEnsAccountId = Convert.ToInt32(dr["EnsAccountId2"]);
            }

            // A fresh batch is created and assigned to the bill before sending, so each call gets
            // its own batch.
            int nClaimBatchId = Client.ClaimBatch.Insert();
            Client.PatientBills.UpdateClaimBatchIdById(nPatientBillId, nClaimBatchId);

            // Conflicts found here are handed to the send call; they do not stop the send.
            DataTable dtConflicts = Client.ENSInterface.ValidateInvoice(nPatientBillId, strComputerName);

            DataSet dsResult = Client.ENSInterface.SendProfessionalClaim(nPatientBillId, nPatientInsuranceId, nEnsAccountId, nInsuranceNumber, bSendAsOriginalClaim, nDefaultEnsAccountId, bRenameProblemsTab, dtConflicts);

            // The status is stored under claim result 1 or 2 to match the insurance number; other
            // numbers store nothing.
            string strClaimResult = Convert.ToString(dsResult.Tables["Status"].Rows[0]["Status"]);

            if (nInsuranceNumber == InsuranceTypes.PatientInsurance)
            {
                Client.PatientBills.UpdateClaimResult1ById(nPatientBillId, strClaimResult);
            }
            else if (nInsuranceNumber == InsuranceTypes.PatientInsurance2)
            {
                Client.PatientBills.UpdateClaimResult2ById(nPatientBillId, strClaimResult);
            }

            // As in CheckClaimStatus, only a status equal to "error" in any letter case fails.
            bool bResult = false;

            if (strClaimResult.ToLower() != "error")
            {
                bResult = true;
            }

            DataRow drRow = new { Result = bResult }.ToDataRow();

            DataSet dsPatientBills = new DataSet();
            dsPatientBills.AddDataTables(drRow, "Result");
            dsPatientBills.AddDataTables(dsResult.Tables["Conflicts"], "Conflicts");

            return dsPatientBills;
        }

        /// <summary>
        /// Sends claims for several bills in one shared batch, always for the first insurance as an
        /// original claim, locking unlocked bills first.
        /// </summary>
        public DataSet SendClaims(List<int> lstPatientBillIds, int nBillQuoteFlag, bool bUpdateAwardPoints, int nDefaultEnsAccountId, bool bRenameProblemsTab, string strComputerName, string strUserName, bool bAwardPointsForInsuranceInvoices)
        {
            bool bPatientBillLocked = false;
            bool bResult = true;

            int nClaimBatchId = Client.ClaimBatch.Insert();

            DataSet dsPatientBillsResult = this.getByIds(lstPatientBillIds);
            if (dsPatientBillsResult != null && dsPatientBillsResult.Tables.Count > 0 && dsPatientBillsResult.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drPatientBill in dsPatientBillsResult.Tables[0].Rows)
                {
                    int nPatientBillId = Convert.ToInt32(drPatientBill["PatientBillId"]);
                    int nEnsAccountId = Convert.ToInt32(drPatientBill["EnsAccountId"]);
                    int nPatientInsuranceId = Convert.ToInt32(drPatientBill["PatientInsuranceId"]);
                    int nPatientInsuranceId2 = Convert.ToInt32(drPatientBill["PatientInsuranceId2"]);

                    if (!Convert.ToBoolean(drPatientBill["locked"]))
                    {
                        // A bill held by another workstation is skipped without batch assignment
                        // or sending, and the overall Result becomes false.
                        if (!this.CanPatientBillBeLocked(nPatientBillId, strComputerName))
                        {
                            bResult = false;
                            continue;
                        }

                        int nPatientId = Convert.ToInt32(drPatientBill["patientid"]);
                        int nInvoiceType = Convert.ToInt32(drPatientBill["InvoiceType"]);
                        DateTime dtInvoiceDate = Convert.ToDateTime(drPatientBill["BillDate"]);
                        LockInvoiceProcess(nPatientId, nPatientBillId, nInvoiceType, dtInvoiceDate, bUpdateAwardPoints, strComputerName, strUserName, bAwardPointsForInsuranceInvoices);

                        // InvoiceLocked ends up true when at least one bill was locked during this
                        // call.
                        bPatientBillLocked = true;
                    }

                    this.UpdateClaimBatchIdById(nPatientBillId, nClaimBatchId);

                    string strClaimResult = "";

                    // No conflicts table is passed, since this method runs no invoice validation
                    // before sending.
                    DataSet dsClaimResult = Client.ENSInterface.SendProfessionalClaim(nPatientBillId, nPatientInsuranceId, nEnsAccountId, InsuranceTypes.PatientInsurance, true, nDefaultEnsAccountId, bRenameProblemsTab, null);
                    // When no status row comes back, an empty claim result is stored for the bill.
                    if (dsClaimResult != null && dsClaimResult.Tables.Count > 0 && dsClaimResult.Tables[0] != null && dsClaimResult.Tables[0].Rows.Count > 0)
                    {
                        strClaimResult = dsClaimResult.Tables[0].Rows[0]["Status"].ToString();
                    }

                    this.UpdateClaimResult1ById(nPatientBillId, strClaimResult);
                }
            }

            // A single row summarizes the whole batch rather than each bill.
            var drdataRows = new[] { new { Result = bResult, InvoiceLocked = bPatientBillLocked } };
            return drdataRows.ToDataSet();
        }
        /// <summary>
        /// Resends claims for each bill's first insurance, one new batch per bill, and returns one
        /// row per bill with display details, a success flag, error text and whether it was locked
        /// here.
        /// </summary>
        public DataTable ResendClaims(List<int> lstPatientBillIds, int nDefaultEnsAccountId, bool bRenameProblemsTab, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            DataTable dtPatientBills = new DataTable();
            dtPatientBills.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("PatientBillId", typeof(int)),
                new DataColumn("PatientId", typeof(int)),
                new DataColumn("InvoiceDate", typeof(DateTime)),
                new DataColumn("InvoiceName", typeof(string)),
                new DataColumn("InvoiceAmount", typeof(double)),
                new DataColumn("PatientName", typeof(string)),
                new DataColumn("Payer", typeof(string)),
                new DataColumn("Result", typeof(bool)),
                new DataColumn("Error", typeof(string)),
                new DataColumn("InvoiceLocked", typeof(bool))
            });

            foreach (var nPatientBillId in lstPatientBillIds)
            {
                DataRow dr = Client.PatientBills.GetDetailsById(nPatientBillId);

                int nPatientId = Convert.ToInt32(dr["PatientId"]);
                DateTime dtInvoiceDate = Convert.ToDateTime(dr["InvoiceDate"]);
                string strInvoiceName = Convert.ToString(dr["InvoiceName"]);
                double dInvoiceAmount = Convert.ToDouble(dr["InvoiceTotalCost"]);
                // The patient name is formatted as "Last, First".
                string strPatientName = string.Format("{0}, {1}", Convert.ToString(dr["PatientLasName"]), Convert.ToString(dr["PatientFirstName"]));
                int nInvoiceType = Convert.ToInt16(dr["InvoiceType"]);
                int nPatientInsuranceId = Convert.ToInt32(dr["PatientInsuranceId"]);
                int nEnsAccountId = Convert.ToInt32(dr["EnsAccountId"]);
                bool bWasLocked = Convert.ToBoolean(dr["Locked"]);

                // The payer shown is the plan company, falling back to the patient insurance
                // company when the plan company is blank.
                string strPatInsCompany = Convert.ToString(dr["PatInsCompany"]);
                string strInsPlanCompany = Convert.ToString(dr["InsPlanCompany"]);
                if (strInsPlanCompany.Trim() == string.Empty)
                {
                    strInsPlanCompany = strPatInsCompany;
                }

                // Bills with validation conflicts are not sent: they get an error row and
                // RESEND_ERROR, and processing moves to the next bill.
                DataTable dtConflicts = Client.ENSInterface.ValidateInvoice(nPatientBillId, strComputerName);
                if (dtConflicts.Rows.Count > 0)
                {
                    dtPatientBills.Rows.Add(nPatientBillId, nPatientId, dtInvoiceDate, strInvoiceName, dInvoiceAmount, strPatientName, strInsPlanCompany, false, "There are some conflicts which need to be solved before resending the claim.", false);
                    Client.PatientBills.UpdateResendStatusById(nPatientBillId, (int)ResendClaimStatus.RESEND_ERROR);
                    continue;
                }

                int nClaimBatchId = Client.ClaimBatch.Insert();
                Client.PatientBills.UpdateClaimBatchIdById(nPatientBillId, nClaimBatchId);
                // Sent with the original-claim flag false, for the first insurance only.
                DataSet dsClaimResult = Client.ENSInterface.SendProfessionalClaim(nPatientBillId, nPatientInsuranceId, nEnsAccountId, InsuranceTypes.PatientInsurance, false, nDefaultEnsAccountId, bRenameProblemsTab, dtConflicts);
                string strClaimResult = Convert.ToString(dsClaimResult.Tables["Status"].Rows[0]["Status"]);

                Client.PatientBills.UpdateClaimResult1ById(nPatientBillId, strClaimResult);
                // A status containing "error" anywhere, in any letter case, fails the resend,
                // whereas SendClaim fails only on a status equal to "error"; the status text
                // becomes the Error column.
                if (dtConflicts.Rows.Count > 0 || strClaimResult.ToLower().Contains("error"))
                {
                    if (dtConflicts.Rows.Count > 0)
                    {
                        dtPatientBills.Rows.Add(nPatientBillId, nPatientId, dtInvoiceDate, strInvoiceName, dInvoiceAmount, strPatientName, strInsPlanCompany, false, "There are some conflicts which need to be solved before resending the claim.", false);
                    }
                    else
                    {
                        dtPatientBills.Rows.Add(nPatientBillId, nPatientId, dtInvoiceDate, strInvoiceName, dInvoiceAmount, strPatientName, strInsPlanCompany, false, strClaimResult, false);
                    }
                    Client.PatientBills.UpdateResendStatusById(nPatientBillId, (int)ResendClaimStatus.RESEND_ERROR);
                    continue;
                }

                bool bInvoiceLocked = false;

                // Locking happens only after a successful send, with award points updated, and
                // only for bills that were not already locked.
                if (!bWasLocked)
                {
                    this.LockInvoiceProcess(nPatientId, nPatientBillId, nInvoiceType, dtInvoiceDate, true, strComputerName, strComputerUserName, bAwardPointsForInsuranceInvoices);
                    bInvoiceLocked = true;
                }

                dtPatientBills.Rows.Add(nPatientBillId, nPatientId, dtInvoiceDate, strInvoiceName, dInvoiceAmount, strPatientName, strInsPlanCompany, true, "", bInvoiceLocked);
                Client.PatientBills.UpdateResendStatusById(nPatientBillId, (int)ResendClaimStatus.RESEND_SUCCESS);
            }

            return dtPatientBills;
        }

        /// <summary>
        /// Runs the same three checks as CanPrintClaimById but returns at the first failure with
        /// that message and uses the caller's bill-quote flag; a bill that cannot be loaded passes
        /// with an empty message.
        /// </summary>
        private bool CanInsurancePatientBillBePrinted(int nPatientBillId, int nBillQuoteFlag, out string strMessage)
        {
            strMessage = "";

            var dr = this.GetById(nPatientBillId);
            if (dr != null)
            {
                bool bOneDiagnosisVerified = false;

                for (int i = 1; i <= 8; i++)
                {
                    if (Convert.ToString(dr["diagcode" + i.ToString()]).Trim() != "")
                    {
                        bOneDiagnosisVerified = true;
                        break;
                    }
                }

                if (!bOneDiagnosisVerified)
                {
                    strMessage = "Each procedure must be associated with at least one diagnosis.";
                    return false;
                }

                bool bDiagnosisCodeIcd9 = false;
                bool bDiagnosisCodeIcd10 = false;

                for (int i = 1; i <= 8; i++)
                {
                    int nIcdVersion = Convert.ToInt32(dr["diagCode" + i.ToString() + "IcdVersion"]);

                    if (nIcdVersion == 9)
                    {
                        bDiagnosisCodeIcd9 = true;
                    }
                    else if (nIcdVersion == 10)
                    {
                        bDiagnosisCodeIcd10 = true;
                    }
                }

                if ((bDiagnosisCodeIcd9 == true) && (bDiagnosisCodeIcd10 == true))
                {
                    strMessage = "ICD-9 codes and ICD-10 codes cannot be submitted on the same form. Please correct the invoice and try again.";
                    return false;
                }

                bool bProceduresHaveDiagnose = true;

                List<int> lstDiagCodes = Client.PatientChargeDetail.GetDiagCodesByPatientBillQuoteId(nPatientBillId, nBillQuoteFlag);
                foreach (var nDiagCode in lstDiagCodes)
                {
                    if (nDiagCode <= 0)
                    {
                        bProceduresHaveDiagnose = false;
                        break;
                    }
                }

                if (!bProceduresHaveDiagnose)
                {
                    strMessage = "Each procedure must be associated with at least one diagnosis.";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Prepares several bills for claim printing: locks unlocked ones when no other workstation
        /// holds them, then runs the print checks, collecting printable ids and the distinct
        /// failure messages.
        /// </summary>
        public DataSet PrintClaims(List<int> lstPatientBillIds, int nBillQuoteFlag, bool bUpdateAwardPoints, string strComputerName, bool bAwardPointsForInsuranceInvoices)
        {
            bool bPatientBillLocked = false;
            bool bResult = true;
            List<string> lstMessages = new List<string>();

            DataTable dtLockedPatientBillIds = new DataTable("LockedPatientBillIds");
            dtLockedPatientBillIds.Columns.Add("PatientBillId", typeof(int));

            DataTable dtCannotBePrintedMessages = new DataTable("CannotBePrintedMessages");
            dtCannotBePrintedMessages.Columns.Add("Message", typeof(string));

            DataSet dsPatientBillsResult = getByIds(lstPatientBillIds);
            if (dsPatientBillsResult != null && dsPatientBillsResult.Tables.Count > 0 && dsPatientBillsResult.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drPatientBill in dsPatientBillsResult.Tables[0].Rows)
                {
                    int nPatientBillId = Convert.ToInt32(drPatientBill["PatientBillId"]);
                    bool bLocked = Convert.ToBoolean(drPatientBill["locked"]);
                    DateTime dtInvoiceDate = Convert.ToDateTime(drPatientBill["BillDate"]);

                    if (!bLocked)
                    {
                        // A bill held elsewhere is skipped entirely, neither listed as printable
                        // nor given a message, and Result becomes false.
                        if (!this.CanPatientBillBeLocked(nPatientBillId, strComputerName))
                        {
                            bResult = false;
                            continue;
                        }

                        int nPatientId = Convert.ToInt32(drPatientBill["patientid"]);
                        int nInvoiceType = Convert.ToInt32(drPatientBill["InvoiceType"]);
                        LockInvoiceProcess(nPatientId, nPatientBillId, nInvoiceType, dtInvoiceDate, bUpdateAwardPoints, strComputerName, Client.LoggedUserName, bAwardPointsForInsuranceInvoices);

                        bPatientBillLocked = true;
                    }

                    string strMessage = "";
                    if (!this.CanInsurancePatientBillBePrinted(nPatientBillId, nBillQuoteFlag, out strMessage))
                    {
                        // Each message text is kept once, so ten bills missing diagnoses produce a
                        // single line.
                        if (lstMessages.Contains(strMessage) == false)
                        {
                            lstMessages.Add(strMessage);

                            dtCannotBePrintedMessages.Rows.Add(strMessage);
                        }
                    }
                    else
                    {
                        // Every bill passing the checks is listed here, whether it was locked in
                        // this call or already locked before.
                        dtLockedPatientBillIds.Rows.Add(nPatientBillId);
                    }
                }
            }

            var drdataRows = new[] { new { Result = bResult, InvoiceLocked = bPatientBillLocked } };

            // The returned set holds the Result table (with InvoiceLocked), LockedPatientBillIds
            // and CannotBePrintedMessages.
            DataSet dsPatientBills = new DataSet();
            dsPatientBills.AddDataTables(drdataRows.ToDataSet(), "Result");
            dsPatientBills.Tables.Add(dtLockedPatientBillIds);
            dsPatientBills.Tables.Add(dtCannotBePrintedMessages);
            return dsPatientBills;
        }
    }
}
