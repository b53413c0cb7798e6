/*
 * Reads and updates PatientBills rows for one invoice or one patient through this.Client, which
 * runs parameterized SQL and exposes the other data objects used here. The OpenedOnComputers
 * column holds a semicolon-separated list of computer names. The readers here upper-case that list
 * and split it into one-column tables, and GetForSelectionById either writes the current computer
 * into it or only checks it. Unlocking clears the lock fields, logs the unlock, can reverse
 * inventory and then recomputes the amount paid. Patient balances are summed only after any bills
 * flagged with CalculateDues have had UpdateTotals and UpdateTotalPaidById run on them.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Identity;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Web;

#endregion

namespace JaltaLio.DataAccess.Database {
    public partial class PatientBills : DataAccessObject, IPatientBills {
        #region Public Methods

        /// <summary>
        /// Runs two UPDATE statements that copy the bill's own providerid column into the attending
        /// and the ordering provider columns. Each copy happens only where the target column is
        /// below 1 (0 or negative), so a provider already set to 1 or more is kept. Both statements
        /// share the single ?patientbillid parameter, and an id that matches no row changes
        /// nothing.
        /// </summary>
        public void UpdateAttendingAndOrderingProviderDefaultById( Int32 nPatientBillId ) {
            string strQuery = @"UPDATE PatientBills SET AttendingPhysicianCOtherProviderId = providerid WHERE AttendingPhysicianCOtherProviderId < 1 AND PatientBillId = ?patientbillid;  
                            UPDATE PatientBills SET OrderingPhysicianCOtherProviderId = providerid WHERE OrderingPhysicianCOtherProviderId < 1 AND PatientBillId = ?patientbillid;";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?patientbillid", nPatientBillId } };

            this.Client.Execute( strQuery, parameters );
        }

        /// <summary>
        ///     Gets the open computers string separated for the bill given
        /// </summary>
        /// <returns>Open on computers string</returns>
        public String GetOpenedOnComputersById( Int32 nPatientBillId ) {
            // UPPER is applied in SQL, so the caller gets the list in upper case but still as one
            // unsplit semicolon-separated string.
            string strQuery = @"SELECT UPPER(OpenedOnComputers) AS OpenedOnComputers FROM PatientBills WHERE PatientBillId = ?PatientBillId;";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?PatientBillId", nPatientBillId } };

            return this.Client.GetValue<String>( strQuery, parameters );
        }

        /// <summary>
        /// Gets the opened on computer separated values and fills a datatable with it excluding the paramter passed
        /// </summary>
        /// <param name="nPatientBillId">Invoice id to fetch data of</param>
        /// <param name="strComputerExcluded">Computer name to exclude</param>
        /// <returns>Returns a datatable</returns>
        public DataSet GetOpenedOnComputersById( Int32 nPatientBillId, String strComputerExcluded ) {
            // Same query as the one-argument overload. Splitting and filtering of the list happen
            // in C# below rather than in SQL.
            string strQuery = @"SELECT UPPER(OpenedOnComputers) AS OpenedOnComputers FROM PatientBills WHERE PatientBillId = ?PatientBillId;";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?PatientBillId", nPatientBillId } };

            string strComputers = this.Client.GetValue<String>( strQuery, parameters );

            //Populate DataTable
            DataSet dsComputers = new DataSet();
            // The result always has exactly one table with a single string column named
            // ComputerName, even when the bill has no list.
            DataTable dtComputers = new DataTable();
            dtComputers.Columns.Add( "ComputerName", typeof( String ) );

            // A null or empty column skips the split entirely, which leaves the ComputerName table
            // with no rows.
            if ( !String.IsNullOrEmpty( strComputers ) ) {
                strComputers = strComputers.ToUpper();

                // Only the exact two-character sequence "; " is collapsed, and RemoveEmptyEntries
                // drops empty pieces. Example: "PC1; PC2;;PC3;" becomes "PC1;PC2;;PC3;", which
                // splits into PC1, PC2 and PC3. A name with other spaces keeps them.
                String[] arrComputers = strComputers.Replace( "; ", ";" ).Split( new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries );

                foreach ( string strComputerName in arrComputers ) {
                    // The comparison is case-sensitive against upper-cased names, so
                    // strComputerExcluded only matches if the caller passes it in upper case. A
                    // null or empty value excludes nothing. Duplicates are kept: the list "A;B;A"
                    // with "B" excluded gives the rows A and A.
                    if ( String.IsNullOrEmpty( strComputerExcluded ) || strComputerName != strComputerExcluded ) {
                        dtComputers.Rows.Add( strComputerName );
                    }
                }
            }
            // The table is added even when it is empty, so callers can always read Tables[0].
            dsComputers.Tables.Add( dtComputers );

            return dsComputers;
        }

        /// <summary>
        /// Gets all the open invoices that have the computer given opened
        /// </summary>
        /// <param name="strComputer">Computer name to look for</param>
        /// <returns>Returns a datatable</returns>
        public DataSet GetAllOpenInvoicesOnComputer( String strComputer ) {
            // The name is upper-cased and trimmed so it can be compared with the upper-cased list
            // below. A null strComputer throws NullReferenceException at this call.
            strComputer = strComputer.ToUpper().Trim();
            // LIKE with surrounding % is only a coarse filter: searching for PC1 also returns
            // bills opened on PC10. Any % or _ inside the computer name also acts as a LIKE
            // wildcard.
            string strQuery = @"SELECT PatientBillId, UPPER(OpenedOnComputers) AS OpenedOnComputers FROM PatientBills WHERE UPPER(OpenedOnComputers) LIKE ?Computer;";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?Computer", "%" + strComputer + "%" } };

            DataSet ds = this.Client.GetDataSet( strQuery, parameters );

            //Populate DataTable
            DataSet dsComputers = new DataSet();
            DataTable dtComputers = new DataTable();
            // The returned table holds only bill ids as Int32, one row per match.
            dtComputers.Columns.Add( new DataColumn( "PatientBillId", typeof( Int32 ) ) );

            // When the query finds no rows, the method still returns one table with the
            // PatientBillId column and no rows.
            if ( ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 ) {

                List<string> lstStrSpittedComputers = new List<string>();

                foreach ( DataRow row in ds.Tables[0].Rows ) {
                    // The same list is reused for every row, so it is cleared first; otherwise
                    // names from the previous bill would match against this bill's id.
                    lstStrSpittedComputers.Clear();
                    // The split uses the same rule as GetOpenedOnComputersById: "; " is collapsed
                    // to ";" and empty pieces are dropped.
                    lstStrSpittedComputers.AddRange( row["OpenedOnComputers"].ToString().Replace( "; ", ";" ).Split( new[] { ';' }, StringSplitOptions.RemoveEmptyEntries ) );

                    foreach ( String strComputerName in lstStrSpittedComputers ) {
                        // Exact equality removes the substring matches that LIKE let through.
                        // Example: a row "PC10;PC2" searched for "PC1" passes LIKE but adds
                        // nothing here. A name listed twice in one bill adds that bill id twice.
                        if ( strComputerName == strComputer ) {
                            var dr = dtComputers.NewRow();
                            dr[0] = Convert.ToInt32( row["PatientBillId"] );

                            dtComputers.Rows.Add( dr );
                        }
                    }
                }
            }

            // The queried DataSet is emptied and disposed once the ids have been copied out,
            // because only dsComputers is returned.
            if ( ds != null ) {
                ds.Tables.Clear();
                ds.Dispose();
                ds = null;
            }

            dsComputers.Tables.Add( dtComputers );

            return dsComputers;
        }

        /// <summary>
        ///     Updates the  open computers string separated for the bill given
        /// </summary>
        /// <param name="nPatientBillId">Patient bill id for which to update the Open on computers</param>
        /// <param name="strOpenedOnComputers">string cotaining list of all Opened on computer seperated by ; </param>
        private void UpdateOpenedOnComputersById( Int32 nPatientBillId, String strOpenedOnComputers ) {
            // Overwrites the whole column with the string given, so the caller must pass the
            // complete list, including every name to keep.
            string strQuery = @"UPDATE PatientBills SET OpenedOnComputers = ?OpenedOnComputers WHERE PatientBillId = ?PatientBillId;";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?OpenedOnComputers", strOpenedOnComputers }, { "?PatientBillId", nPatientBillId } };

            this.Client.Execute( strQuery, parameters );
        }

        /// <summary>
        ///     Gets the seller id from a given patient bill id
        /// </summary>
        /// <param name="nPatientBillId">Patient bill id to get the seller id</param>
        /// <returns>Seller id</returns>
        public Int32 GetSellerIdById( Int32 nPatientBillId ) {
            // Returns 0 when the bill does not exist.
            Int32 nSellerId = 0;

            DataRow row = this.Client.PatientBills.GetById( nPatientBillId );

            if ( row != null ) {
                // The lowercase name "sellerid" still resolves, because DataTable column lookup
                // falls back to a case-insensitive match. A NULL value makes Convert.ToInt32 throw
                // InvalidCastException.
                nSellerId = Convert.ToInt32( row["sellerid"] );
            }

            return nSellerId;
        }

        /// <summary>
        ///     Unlocks an invoice, returns items to inventory
        /// </summary>
        /// <param name="nPatientBillId">Invoice id to unlock</param>
        public void UnlockById( Int32 nPatientBillId, Boolean bAwardPointsForInsuranceInvoices, String strComputerName, String strComputerUserName ) {
            // Convenience overload that always returns items to inventory, by passing true for
            // bAddBackToInventory.
            UnlockById( nPatientBillId,
                        bAwardPointsForInsuranceInvoices,
                        strComputerName,
                        strComputerUserName,
                        true );
        }

        /// <summary>
        ///     Unlocks an invoice, returns items to inventory
        /// </summary>
        /// <param name="nPatientBillId">Invoice id to unlock</param>
        /// <param name="bAddBackToInventory">Should adjust the inventory back</param>
        public void UnlockById( Int32 nPatientBillId,
                                Boolean bAwardPointsForInsuranceInvoices,
                                String strComputerName,
                                String strComputerUserName,
                                Boolean bAddBackToInventory ) {
            // The row is read before any change so that the patient, invoice type and bill date
            // are captured for the steps below. An unknown id throws before anything is written.
            DataRow row = this.Client.PatientBills.GetById( nPatientBillId );

            if ( row == null ) {
                throw new Exception( "Invoice not found" );
            }

            Int32 nPatientId = Convert.ToInt32( row["PatientId"] );
            Int32 nInvoiceType = Convert.ToInt32( row["InvoiceType"] );
            // Convert.ToDateTime throws if BillDate is NULL, which stops the unlock before the
            // lock is cleared.
            DateTime dtBillDate = Convert.ToDateTime( row["BillDate"] );

            // The lock is cleared and logged first. No transaction is opened in this method, so if
            // an inventory step below throws, the bill stays unlocked and logged without the
            // reversal.
            this.Client.PatientBills.UpdateAsNotLockedById( nPatientBillId, strComputerName );

            if ( bAddBackToInventory ) {
                // Only sale invoices return stock items. InsertIfNeeded supplies the adjustment
                // reason ids labelled "Unlock Invoice" and "Refund", which UpdateInventory uses to
                // record the movements.
                if ( nInvoiceType == InvoiceTypes.Sale) {
                    Int32 nUnlockAdjTypeId = this.Client.AdjOnHandReasons.InsertIfNeeded( "Unlock Invoice", true, false );
                    Int32 nRefundAdjTypeId = this.Client.AdjOnHandReasons.InsertIfNeeded( "Refund", true, false );

                    this.Client.PatientChargeDetail.UpdateInventory( nPatientBillId, false, nUnlockAdjTypeId, nRefundAdjTypeId, false, strComputerName, strComputerUserName );
                }

                // Clinical inventory is reversed for the invoice types whose lock adds it (sales,
                // prepaid packages, surgery and membership). It is keyed by patient, bill and bill date.
                if ( nInvoiceType == InvoiceTypes.Sale || nInvoiceType == InvoiceTypes.SalesPackage || nInvoiceType == InvoiceTypes.Service || nInvoiceType == InvoiceTypes.Membership) {
                    //Update the Clinical inventory
                    this.Client.ClinicalProducts.DecreaseFromInvoice( nPatientId, nPatientBillId, dtBillDate, this.Client.LoggedUserId );
                }
            }

            // The amount paid is recomputed for every invoice type, even when bAddBackToInventory
            // is false. The fourth argument is true here; GetPatientBalancesByPatientId fills that
            // same position with its bCalculateAwardPoints flag.
            this.Client.PatientBills.UpdateTotalPaidById( nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices );
        }

        /// <summary>
        ///     Marks an invoice as not locked and logs the unlock
        /// </summary>
        /// <param name="nPatientBillId">Invoice id to unlock</param>
        private void UpdateAsNotLockedById( Int32 nPatientBillId, String strComputerName ) {
            // All three lock fields are reset in one statement, so a bill is never left with
            // Locked = 0 but still holding a lock owner.
            string strQuery = @"UPDATE PatientBills SET Locked = 0, LockedUserId = 0, LockedDate = '2000-01-01' WHERE PatientBillId = ?patientbillid;";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?patientbillid", nPatientBillId } };

            // The log entry is written only after the update has run, and it records the computer
            // name passed in by the caller.
            this.Client.Execute( strQuery, parameters );

            //Insert it on the log table
            this.Client.PatientBillsLocksLog.Insert( nPatientBillId, strComputerName, (Int32)PatientBillsLocksLogAction.Unlock );
        }

        /// <summary>
        ///     Get a row by id from the patientbills table in the database
        /// </summary>
        /// <param name="nPatientBillId">Value of id to get row from</param>
        /// <returns>Datarow with the info from the PatientBills table</returns>
        public DataRow GetById( Int32 nPatientBillId ) {
            // SELECT * returns every column. Callers in this class read PatientId, InvoiceType,
            // BillDate, IncomeFacilityId, sellerid and version from this row by name, and check
            // the result for null.
            string strQuery = @"SELECT * FROM PatientBills WHERE PatientBillId = ?patientbillid;";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?patientbillid", nPatientBillId } };

            return this.Client.GetDataRow( strQuery, parameters );
        }

        /// <summary>
        ///     Check if an ivoice exists in the database
        /// </summary>
        /// <param name="nPatientBillId">Value of id to check if exists</param>
        /// <returns>Boolean if exists</returns>
        public Boolean ExistsById( Int32 nPatientBillId ) {
            string strQuery = @"SELECT PatientBillId FROM PatientBills WHERE PatientBillId = ?PatientBillId";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?PatientBillId", nPatientBillId } };

            // Existence is judged by the returned id being above zero, so an id of 0 or below
            // reads as not existing.
            return this.Client.GetValue<Int32>( strQuery, parameters ) > 0;
        }

        /// <summary>
        ///     Gets fields in a single row from a patient bill id
        /// </summary>
        /// <param name="nPatientBillId">Patient bill id to retrieve the information of</param>
        /// <param name="strFields">String (separated with commas) of fields to retrieve</param>
        /// <returns>DataRow that stores the fields retrieved from a patient bill id</returns>
        public DataRow GetFieldsValuesById( Int32 nPatientBillId, String strFields ) {
            // strFields is placed into the SQL text as given and is not a bound parameter, so it
            // must be a comma-separated list of valid column names or expressions. Only the bill
            // id is bound.
            string strQuery = string.Format(@"SELECT {0} FROM PatientBills WHERE PatientBillId = ?PatientBillId;",
                                             strFields );

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?PatientBillId", nPatientBillId } };

            return this.Client.GetDataRow( strQuery, parameters );
        }

        /// <summary>
        ///     Get invoice info when it needs to be selected. Get all the tables with all the needed data
        /// </summary>
        /// <returns>Dataset of all relevant DataTables</returns>
        public DataSet GetForSelectionById( Int32 nPatientBillId, Boolean bAwardPointsForInsuranceInvoices, Boolean bAddComputerToOpenedOnComputers, String strComputerName ) {

            #region Pending Walnut payments

            // Pending payment checks run before any table is read, so whatever these checks change
            // in the database is seen by the reads below. Any exception is swallowed so the
            // invoice still loads; a failure partway leaves the remaining payments unchecked.
            try {
                DataTable dtPatientBillPayments = this.Client.PatientBillPayments.GetPendingWalnutPaymentsByPatientBillId( nPatientBillId );

                if ( dtPatientBillPayments != null && dtPatientBillPayments.Rows.Count > 0 ) {
                    foreach ( DataRow row in dtPatientBillPayments.Rows ) {
                        // Runs one status check per pending payment row, keyed by its
                        // WalnutJaltaLioId value.
                        this.Client.Walnut.CheckBillStatusById( Convert.ToInt32( row["WalnutJaltaLioId"] ) );
                    }
                }
            }
            catch {
                //Ignore error
            }

            #endregion

            // Each AddDataTables call stores a result under a fixed table name, and callers look
            // the tables up by these names. Renaming one breaks the readers.
            DataSet ds = new DataSet();

            #region Patient Bills

            // Every table after this one depends on the bill row. When no row is found, the
            // DataSet is returned without adding any further tables.
            ds.AddDataTables( this.Client.PatientBills.GetById( nPatientBillId ), "PatientBills" );

            #endregion

            #region PatientChargeDetail

            //If find any line in the datatable PatientBills
            if ( ds.Tables["PatientBills"].Rows.Count > 0 ) {
                // Ids for the patient, both insurances and the income facility are taken once from
                // the bill row and reused by all the lookups below.
                DataRow dr = ds.Tables["PatientBills"].Rows[0];

                Int32 nPatientId = Convert.ToInt32( dr["PatientId"] );
                Int32 nInvoiceType = Convert.ToInt32( dr["InvoiceType"] );

                // Convert.ToInt32 throws if any of these columns is NULL, so the row must hold
                // numbers for them; 0 means no insurance is attached.
                Int32 nPatInsid = Convert.ToInt32( dr["PatientInsuranceId"] );
                Int32 nPatInsid2 = Convert.ToInt32( dr["PatientInsuranceId2"] );

                Int32 nServiceFacilityId = Convert.ToInt32( dr["IncomeFacilityId"] );

                // The plan ids stay 0 when the bill has no matching patient insurance. The default
                // ENS account lookups below still run with 0.
                Int32 nInsuranceId1 = 0;
                Int32 nInsuranceId2 = 0;

                // The patient insurance id is mapped to its insurance plan id, because the default
                // ENS account is stored per plan.
                if ( nPatInsid > 0 ) {
                    nInsuranceId1 = this.Client.PatientInsurance.GetInsuranceIdById( nPatInsid );
                }

                if ( nPatInsid2 > 0 ) {
                    nInsuranceId2 = this.Client.PatientInsurance.GetInsuranceIdById( nPatInsid2 );
                }

                //To get dues and totals for the patient or patient bill selected
                ds.AddDataTables( this.Client.PatientBills.GetPatientInsuranceDue( nPatientBillId ), "InvoicePatientInsuranceDues" );

                #region PatientChargeDetail

                //Get details of selected patientbill
                ds.AddDataTables( this.Client.PatientChargeDetail.GetByPatientBillIdForListView( nPatientBillId ), "PatientChargeDetail" );

                #endregion

                #region PatientInsuranceBalances

                ds.AddDataTables( this.Client.PatientInsurance.GetBalances( nPatientId, nPatientBillId ), "PatientInsuranceBalances" );

                #endregion

                #region Tx Plans

                ds.AddDataTables( this.Client.PatientTreatmentPlans.GetPatientIdForComboBox( nPatientId ), "PatientTreatmentPlans" );

                #endregion

                #region PatientInsurance

                // The primary and secondary insurance combos come from the same method, called
                // with the boolean pair false, true and then true, false. Each result is stored
                // under its own table name.
                ds.AddDataTables( this.Client.PatientInsurance.GetPatientAndPatientInsuranceForComboBox( nPatientId, nPatInsid, false, true ), "PatientInsurance1" );
                ds.AddDataTables( this.Client.PatientInsurance.GetPatientAndPatientInsuranceForComboBox( nPatientId, nPatInsid2, true, false ), "PatientInsurance2" );

                #endregion

                #region PatientBillsClaimProcessing

                ds.AddDataTables( this.Client.PatientBillsClaimProcessing.GetByPatientBillId( nPatientBillId, false ), "PatientBillsClaimProcessing" );

                #endregion

                #region PatientBillPayments

                ds.AddDataTables( this.Client.PatientBillPayments.GetByPatientBillId( nPatientBillId ), "PatientBillPayments" );

                #endregion

                #region PatientBillsLocksLog

                //Patient bill locks log
                ds.AddDataTables( this.Client.PatientBillsLocksLog.GetByPatientBillId( nPatientBillId ), "PatientBillsLocksLog" );

                #endregion

                #region PackageItems

                //Package Items
                ds.AddDataTables( this.Client.PatientChargeDetail.GetPackageItemsByPatientBillId( nPatientBillId ), "PackageItems" );

                #endregion

                #region Total Modifications

                //Totals
                ds.AddDataTables( this.Client.PatientChargeTotals.GetByPatientBillQuoteId( nPatientBillId, BillQuoteFlags.Bill ), "PatientChargeTotals" );

                #endregion

                #region Patient Dues

                //To get dues and totals for the patient or patient bill selected
                ds.AddDataTables( this.Client.PatientBills.GetPatientBalancesByPatientId( nPatientId, false, bAwardPointsForInsuranceInvoices ), "AllInvoicesDues" );

                #endregion

                #region Patient Summary Toolbar Data

                // The patient's own id is passed together with zeros, and only the award-points
                // flag and the last flag are not fixed values.
                ds.AddDataTables( this.Client.Patients.GetDataForMainWindowIcons( nPatientId,
                                                                                  0,
                                                                                  0,
                                                                                  bAwardPointsForInsuranceInvoices,
                                                                                  false,
                                                                                  false,
                                                                                  false,
                                                                                  false,
                                                                                  false,
                                                                                  false,
                                                                                  true )
                    );

                #endregion

                #region Patient Membership Code

                ds.AddDataTables( this.Client.Patients.GetDataToUpdateMembershipCodeTextById( nPatientId ), "Patient" );

                #endregion

                #region Patient membership plan

                ds.AddDataTables( this.Client.PatientMembershipPlans.GetInfoById( BillQuoteFlags.Bill, nPatientBillId ), "PatientMembershipPlans" );

                #endregion

                #region patient active memberships

                ds.AddDataTables( this.Client.PatientMembershipPlans.GetActiveByPatientId( nPatientId ), "PatientActiveMemberships" );

                #endregion

                #region AdditionalFields

                // The plan's default ENS account is used when it is 1 or more; otherwise the
                // global default is used. Example: a plan returning 0 falls back to the global id,
                // and a bill with no insurance (plan id 0) takes the same path.
                Int32 nGlobalDefaultEnsAccountId = this.Client.GlobalSettings.GetDefaultEnsAccountIdById();
                Int32 nDefaultEnsAccountId1 = this.Client.InsurancePlans.GetDefaultEnsAccountIdById( nInsuranceId1 );

                if ( nDefaultEnsAccountId1 < 1 ) {
                    nDefaultEnsAccountId1 = nGlobalDefaultEnsAccountId;
                }

                String strDefaultEnsAccName1 = this.Client.EnsAccounts.GetNameById( nDefaultEnsAccountId1 );
                // Only an empty string is replaced by "None"; a null name does not equal "" and is
                // passed on as null.
                if ( strDefaultEnsAccName1 == "" ) {
                    strDefaultEnsAccName1 = "None";
                }

                // The second insurance follows the same fallback rule as the first.
                Int32 nDefaultEnsAccountId2 = this.Client.InsurancePlans.GetDefaultEnsAccountIdById( nInsuranceId2 );

                if ( nDefaultEnsAccountId2 < 1 ) {
                    nDefaultEnsAccountId2 = nGlobalDefaultEnsAccountId;
                }

                String strDefaultEnsAccName2 = this.Client.EnsAccounts.GetNameById( nDefaultEnsAccountId2 );
                if ( strDefaultEnsAccName2 == "" ) {
                    strDefaultEnsAccName2 = "None";
                }

                Boolean bHasGiftCardPayments = false;
                // Gift card usage is only checked for gift card invoices. The payment method id is
                // resolved by its label at each call.
                if ( nInvoiceType == InvoiceTypes.GiftCard) {
                    bHasGiftCardPayments = this.Client.PatientBillPayments.HasPatientBillGiftCardBeenUsed( nPatientBillId, this.Client.PaymentMethods.GetIdByLabel( "Gift Card", "Gift Card", false, false, true ) );
                }

                Boolean bIsOnMembershipPlan = false;
                // The Contains check covers the case where no membership plan table was added.
                // Only the first row's Active column decides the flag.
                if ( ds.Tables.Contains( "PatientMembershipPlans" ) && ds.Tables["PatientMembershipPlans"].Rows.Count > 0 ) {
                    bIsOnMembershipPlan = Convert.ToBoolean( ds.Tables["PatientMembershipPlans"].Rows[0]["Active"] );
                }

                Boolean bSynced = false;
                // The bill counts as synced when a mapping exists for the logged-in practice and
                // the bill's income facility.
                if ( this.Client.Walnut.GetProviderLocationJaltaLioMappingByPracticeIdAndServiceFacilityId( this.Client.LoggedPracticeId, nServiceFacilityId ) != null ) {
                    bSynced = true;
                }

                // The anonymous object gathers one value per lookup, and ToDataRow turns it into a
                // single row. Every lookup here runs each time an invoice is selected, so each
                // added property adds a database call to opening an invoice.
                DataRow row = new {
                    PatientEmail = this.Client.PatientPersonalInfo.GetEmailByPatientId( nPatientId ),
                    InsuranceCount = this.Client.PatientInsurance.GetCountByPatientId( nPatientId ),
                    PaymentPlansCount = this.Client.PatientBillPayments.GetPatientBillInsurancePaymentsCount( nPatientBillId ),
                    HasDiscount = this.Client.PatientDiscounts.HasDiscount( nPatientBillId, BillQuoteFlags.Bill ),
                    HasReceivedProducts = this.Client.PatientChargeDetail.HasReceivedProducts( nPatientBillId, BillQuoteFlags.Bill ),
                    DefaultEnsAccountName1 = strDefaultEnsAccName1,
                    DefaultEnsAccountName2 = strDefaultEnsAccName2,
                    DiscountValue = this.Client.PatientChargeDetail.GetTotalDiscountByPatientBillQuoteId( nPatientBillId, BillQuoteFlags.Bill ),
                    PatientAdjTotal = this.Client.PatientBillPaymentDetailAdjustments.GetAdjustmentByPatientBillId( nPatientBillId ),
                    WriteoffTotal = this.Client.PatientBillPayments.GetPatientBillWriteOffsSum( nPatientBillId ),
                    HasPatientPayments = this.Client.PatientBillPayments.HasPatientBillPayments( nPatientBillId ),
                    PatientLifetimeValue = this.Client.PatientBillPayments.GetPatientLifetimeByPatientId( nPatientId ),
                    PatientStartDate = this.Client.PatientBills.GetEarliestBillDateByPtientId( nPatientId ),
                    HasGiftCardPayments = bHasGiftCardPayments,
                    HasProducts = this.Client.PatientChargeDetail.HasProductItems( nPatientBillId, BillQuoteFlags.Bill ),
                    HasNotReceivedItems = this.Client.PatientChargeDetail.HasNotReceivedItems( nPatientBillId, BillQuoteFlags.Bill ),
                    ServiceFacilityName = this.Client.ServiceFacilities.GetNameById( nServiceFacilityId ),
                    ProviderName = this.Client.Providers.GetNameById( Convert.ToInt32( dr["ProviderId"] ) ),
                    TotalCredit = this.Client.PatientCreditDetail.GetTotalCredit( nPatientBillId ),
                    IsUsingMembershipPlan = bIsOnMembershipPlan,
                    HasProcedures = this.Client.PatientChargeDetail.HasProcedureItems( nPatientBillId, BillQuoteFlags.Bill ),
                    IsSynced = bSynced
                }.ToDataRow();

                // Stored under AdditionalFields; each property name of the anonymous object is
                // what readers of that table use.
                ds.AddDataTables( row, "AdditionalFields" );

                #endregion

                #region OpenedOnComputers

                //It can be a scenario in which we don't want to update the database with the computer name and just need to return the strig of computers that have the invoice opened
                if ( bAddComputerToOpenedOnComputers ) {
                    // This branch writes strComputerName into the bill's list. The other branch
                    // only reports whether another computer has the bill open. Both results are
                    // stored as OpenedOnComputers but hold different data, so the reader must know
                    // which flag it passed.
                    ds.AddDataTables( this.AddComputerToOpenedOnComputers( nPatientBillId, strComputerName ), "OpenedOnComputers" );
                }
                else {
                    ds.AddDataTables( new {
                        IsOpenedOnAnotherComputer = this.IsPatientBillOpenedOnAnotherComputer( nPatientBillId, strComputerName )
                    }
                    .ToDataRow(), "OpenedOnComputers" );
                }

                #endregion
            }
            #endregion

            // Callers get an empty-but-present PatientBills table when the id is unknown, not an
            // exception.
            return ds;
        }

        /// <summary>
        ///     Gets the Bill details
        /// </summary>
        /// <param name="nPatientBillId">id of the invoice to get</param>
        /// <returns>datarow with the requested data</returns>
        public DataRow GetDetailsById( Int32 nPatientBillId ) {
            // INNER JOIN to Patients means a bill whose patient row is missing returns no row at
            // all. The LEFT JOINs keep bills without insurance, and IFNULL turns the missing names
            // into empty strings.
            string strQuery = @"
                        SELECT
                            PatientBills.BillDate AS InvoiceDate,
                            IFNULL(PatientBills.BillName,'') AS InvoiceName, 
                            PatientBills.TotalCost AS InvoiceTotalCost, 
                            PatientBills.InvoiceType AS InvoiceType,
                            PatientBills.PatientId AS PatientId,
                            IFNULL(Patients.LastName,'') AS PatientLasName,
                            IFNULL(Patients.FirstName,'') AS PatientFirstName,
                            PatientBills.PlaceOfServiceId AS PlaceOfServiceId,
                            PatientBills.PatientInsuranceId AS PatientInsuranceId,
                            PatientBills.Locked AS Locked,
                            IFNULL(PatientInsurance.Company,'') AS PatInsCompany,
                            IFNULL(InsurancePlans.Company,'') AS InsPlanCompany,
                            PatientBills.EnsAccountId AS EnsAccountId
                        FROM PatientBills
                            INNER JOIN Patients ON(PatientBills.PatientId = Patients.PatientId)
                            LEFT JOIN ClaimBatch ON ClaimBatch.ClaimBatchId=PatientBills.ClaimBatchId
                            LEFT JOIN PatientInsurance ON PatientBills.PatientInsuranceId = PatientInsurance.PatientInsuranceId
                            LEFT JOIN InsurancePlans ON PatientInsurance.InsuranceId = InsurancePlans.InsurancePlanId
                        WHERE
                            PatientBills.PatientBillId = ?PatientBillId;";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?PatientBillId", nPatientBillId } };

            // Returns at most the single bill identified by ?PatientBillId, with column aliases
            // that differ from the table's own names.
            return this.Client.GetDataRow( strQuery, parameters );
        }

        /// <summary>
        ///     Gets version of patientbill row by id of a patientbill
        /// </summary>
        /// <param name="nPatientBillId">Id of the patientbill to get the version</param>
        /// <returns>Returns the version integer of the patientbill</returns>
        public Int32 GetVersionById( Int32 nPatientBillId ) {
            // Returns 0 when the bill does not exist.
            Int32 nVersion = 0;

            DataRow row = this.Client.PatientBills.GetById( nPatientBillId );

            if ( row != null ) {
                // "version" resolves through the same case-insensitive column lookup as sellerid
                // above.
                nVersion = Convert.ToInt32( row["version"] );
            }

            return nVersion;
        }

        /// <summary>
        ///     Updates a invoice's resend status
        /// </summary>
        /// <param name="nPatientBillId">Invoice id to update</param>
        /// <param name="nResendStatus">New resend status</param>
        public void UpdateResendStatusById( Int32 nPatientBillId, Int32 nResendStatus ) {
            // The status value is stored as given, with no range check.
            string strQuery = @"UPDATE PatientBills SET ResendStatus = ?ResendStatus WHERE PatientBillId = ?PatientBillId;";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?ResendStatus", nResendStatus }, { "?PatientBillId", nPatientBillId } };

            this.Client.Execute( strQuery, parameters );
        }

        /// <summary>
        ///     Updates the attribute informing whether a bill should bill to patient
        /// </summary>
        /// <param name="nPatientBillId">ID of the patientbill we need to check</param>
        /// <param name="bBillToPatient">True or false if the invoice should bill to patient</param>
        public void UpdateBillToPatientById( Int32 nPatientBillId, Boolean bBillToPatient, Boolean bAwardPointsForInsuranceInvoices ) {
            string strQuery = @"UPDATE PatientBills SET BillToPatient = ?BillToPatient WHERE PatientBillId = ?PatientBillId;";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?BillToPatient", bBillToPatient }, { "?PatientBillId", nPatientBillId } };

            // The flag is written first so that the recalculation below sees the new BillToPatient
            // value.
            this.Client.Execute( strQuery, parameters );

            // Dues are recalculated before the amount paid is updated. The patient id is looked up
            // again by bill id, and award points are not calculated here (false).
            this.Client.PatientBills.UpdateCalculateDues( nPatientBillId, true );
            this.Client.PatientBills.UpdateTotalPaidById( nPatientBillId,
                                                          this.Client.PatientBills.GetPatientIdById( nPatientBillId ),
                                                          BillQuoteFlags.Bill,
                                                          false,
                                                          bAwardPointsForInsuranceInvoices );
        }

        /// <summary>
        ///     Get patient balances by patient id
        /// </summary>
        /// <param name="nPatientId">Patient id to get the balances of</param>
        /// <returns>Datarow with the patient balance requested</returns>
        public DataRow GetPatientBalancesByPatientId( Int32 nPatientId, Boolean bCalculateAwardPoints, Boolean bAwardPointsForInsuranceInvoices ) {
            // Recalculation is lazy: it runs only when at least one non-deleted, non-voided bill
            // of this patient has CalculateDues = 1.
            if ( this.DuesHasNotBeenCalculated( nPatientId ) ) {
                //Recalculate the Dues of the patientbills flagged for calculation and store them in the db
                DataTable dtRows = this.GetIdsForCalculateDues( nPatientId );

                // A null or empty id table skips the loop. For each bill, totals are refreshed
                // before the amount paid is updated, and both use this method's two flags.
                if ( dtRows != null && dtRows.Rows.Count > 0 ) {
                    foreach ( DataRow drPatientBills in dtRows.Rows ) {
                        Int32 nPatientBillId = Convert.ToInt32( drPatientBills["PatientBillId"] );
                        this.UpdateTotals( nPatientBillId, BillQuoteFlags.Bill );
                        this.UpdateTotalPaidById( nPatientBillId, nPatientId, BillQuoteFlags.Bill, bCalculateAwardPoints, bAwardPointsForInsuranceInvoices );
                    }
                }
            }

            //Declare and initialize variables
            Double dPatientBalance = 0;
            // The balances default to 0 when no dues row is returned. The dues are summed over all
            // the patient's non-deleted, non-voided bills, and the award points, gift card and
            // credit balances come from their own data objects.
            Double dInsuranceBalance = 0;
            // The six values go into a new one-row table in the column order PatientBalance,
            // InsuranceBalance, TotalBalance, AwardPointsBalance, GiftCardBalance, CreditBalance.
            // The row returned stays attached to that table.
            Double dTotalBalance = 0;

            //Call GetTotalDuesByPatientId to get patient balance 
            DataRow patientBalance = this.GetTotalDuesByPatientId( nPatientId, BillQuoteFlags.Bill );

            //If get some row
            if ( patientBalance != null ) {
                //Get PatientBalance 
                dPatientBalance = Convert.ToDouble( patientBalance["TotalPatientDue"] );

                //Get InsuranceBalance 
                dInsuranceBalance = Convert.ToDouble( patientBalance["TotalInsuranceDue"] );

                //Get TotalBalance 
                dTotalBalance = Convert.ToDouble( patientBalance["TotalBalanceDue"] );
            }

            //Get points remaining
            Double dAwardPointsBalance = this.Client.PatientAwardPoints.GetAmountRemainingByPatientId( nPatientId );

            //Get Sum of Gift Card
            Double dGiftCardBalance = this.Client.GiftCards.GetBalanceAllByPatientId( nPatientId );

            //Get Credit
            Double dCreditBalance = this.Client.PatientCreditDetail.GetCreditBalance( nPatientId );

            //Create a DataTable
            DataTable dtPatientBalances = new DataTable();

            //Add columns to DataTable
            dtPatientBalances.Columns.AddRange( new DataColumn[]{
                new DataColumn("PatientBalance" , typeof(Double)),
                new DataColumn("InsuranceBalance" , typeof(Double)),
                new DataColumn("TotalBalance" , typeof(Double)),
                new DataColumn("AwardPointsBalance" , typeof(Double)),
                new DataColumn("GiftCardBalance", typeof(Double)),
                new DataColumn("CreditBalance", typeof(Double))
            } );

            //Create new row in variable dtPatientBalances
            return dtPatientBalances.Rows.Add( new Object[]{
                dPatientBalance,
                dInsuranceBalance,
                dTotalBalance,
                dAwardPointsBalance,
                dGiftCardBalance,
                dCreditBalance
            } );
        }

        /// <summary>
        ///     Get the patient dues by patient id
        /// </summary>
        /// <param name="nPatientId">Patient id to get the balances of</param>
        /// <returns>Datarow with the patient balance requested</returns>
        private DataRow GetTotalDuesByPatientId( Int32 nPatientId, Int32 nBillQuoteFlag ) {
            // An aggregate without GROUP BY yields one row, and IFNULL(SUM(...), 0) turns a
            // patient with no bills into zeros instead of NULLs. Example: bills with PatientDue 10
            // and 5 give totalpatientdue 15. The lowercase aliases are read as TotalPatientDue and
            // so on through the case-insensitive column lookup.
            var strQuery = "SELECT IFNULL(SUM(PatientDue), 0) AS totalpatientdue, IFNULL(SUM(InsuranceDue), 0) AS totalinsurancedue, IFNULL(SUM(balancedue), 0) AS totalbalancedue FROM patientbills WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND Voided = 0;";
            var parameters = new Dictionary<string, Object>() { { "?PatientId", nPatientId } };

            return this.Client.GetDataRow( strQuery, parameters );
        }

        /// <summary>
        ///     Gets the patient weight counceling diagnosed
        /// </summary>
        /// <param name="iPatientID">Patient id</param>
        /// <param name="iProvider">Provider id</param>
        /// <param name="dtApptDate">Appointment date</param>
        /// <returns>Row with the info requested</returns>
        public DataRow GetPatientWeightCounceling( int iPatientID, int iProvider, DateTime dtApptDate ) {
            // The appointment day is formatted as yyyy-MM-dd and compared directly against the
            // charge line's StartDate.
            string strDate = string.Format( "{0:yyyy-MM-dd}", dtApptDate );
            //Select the list of diagnosis performed by the provider defined in the appointment that matches the day of the appointment
            string strQuery = "SELECT startdate, diagcode, patientid";
            // The join links each charge line to its bill through Patientbillquoteid, and only
            // bills of InvoiceType 4 are kept.
            strQuery = strQuery + " FROM patientbills INNER JOIN patientchargedetail ON patientbills.patientbillid = patientchargedetail.Patientbillquoteid";
            strQuery = strQuery + " WHERE patientbills.InvoiceType=4";
            strQuery = strQuery + " AND ";
            strQuery = strQuery + "patientbills.providerid=";
            // Provider and patient ids are integers, so their ToString text goes straight into the
            // SQL without quotes.
            strQuery = strQuery + iProvider.ToString();
            strQuery = strQuery + " AND patientbills.patientid = " + iPatientID.ToString();
            strQuery = strQuery + " AND patientchargedetail.StartDate='";
            strQuery = strQuery + strDate;
            strQuery = strQuery + "'";
            strQuery = strQuery + " AND ";
            strQuery = strQuery + "(";
            // Builds eight groups, one per column diagcode1 to diagcode8. Each group requires the
            // column to be in the first code list and not in the second, and the groups are joined
            // by OR. The i < 8 test leaves no OR after the last group. Example: i = 1 gives
            // "(patientbills.diagcode1 IN(...) AND patientbills.diagcode1 NOT IN(...)) OR ".
            for ( int i = 1; i <= 8; i++ ) {
                strQuery = strQuery + "(";
                strQuery = strQuery + "patientbills.diagcode" + i.ToString();
                strQuery = strQuery + " IN(\"v85.5\",\"v85.51\",\"v85.52\",\"v85.53\",\"v85.54\")";
                strQuery = strQuery + " AND ";
                strQuery = strQuery + "patientbills.diagcode" + i.ToString();
                strQuery = strQuery + " NOT IN(\"630\",\"631\",\"632\",\"633\",\"633.0\",\"633.00\",\"633.01\",\"633.1\",\"633.10\",\"633.11\",\"633.2\",\"633.20\",\"633.21\",\"633.8\",\"633.80\",\"633.81\",\"633.9\",\"633.90\",\"633.91\")";
                strQuery = strQuery + ")";

                if ( i < 8 ) {
                    strQuery = strQuery + " OR ";
                }
            }
            // A last OR adds a group that matches the charge line's own Diagcode against the first
            // list, or its ProcCode against the procedure list. The outer parentheses opened
            // before the loop keep the whole OR chain under the earlier AND conditions.
            strQuery = strQuery + " OR ";
            strQuery = strQuery + "(patientchargedetail.Diagcode IN(\"v85.5\",\"v85.51\",\"v85.52\",\"v85.53\",\"v85.54\")";
            strQuery = strQuery + " OR ";
            strQuery = strQuery + " patientchargedetail.ProcCode IN(\"97802\",\"97803\",\"97804\")";
            strQuery = strQuery + ")";
            strQuery = strQuery + ")";

            // Runs the query with no bound parameters. The caller gets one DataRow rather than a
            // table of matches.
            return this.Client.GetDataRow( strQuery );
        }

        /// <summary>
        ///     Gets the patient hypertension diagnoses from the invoice data
        /// </summary>
        /// <param name="iPatientID">Patient id</param>
        /// <param name="iProvider">Provider id</param>
        /// <param name="dtApptDate">Appointment date</param>
        /// <returns>Row with the info requested</returns>
        public DataRow GetPatientHyperTensionDiagnosesFromInvoiceData( int iPatientID, int iProvider, DateTime dtApptDate ) {
            // The day is formatted once and used for both ends of the StartDate range below.
            string strDate = string.Format( "{0:yyyy-MM-dd}", dtApptDate );
            //Select the list of diagnosos for hypertension
            string strQuery = "SELECT CD.StartDate, CD.proccode,CD.diagcode, PB.patientid,PB.diagcode1,PB.diagcode2,PB.diagcode3,PB.diagcode5,PB.diagcode6,PB.diagcode7,PB.diagcode8";
            strQuery = strQuery + " FROM patientbills PB INNER JOIN patientchargedetail CD ON PB.patientbillid = CD.Patientbillquoteid";
            strQuery = strQuery + " WHERE PB.InvoiceType=4";
            strQuery = strQuery + " AND ";
            strQuery = strQuery + "PB.providerid=";
            strQuery = strQuery + iProvider.ToString();
            strQuery = strQuery + " AND PB.patientid = " + iPatientID.ToString();
            // The range runs from the start of the appointment day to its last second, so charge
            // lines with a time of day on that date still match.
            strQuery = strQuery + " AND CD.StartDate>='";
            strQuery = strQuery + strDate;
            strQuery = strQuery + " 00:00:00'";
            strQuery = strQuery + " AND CD.StartDate<='";
            strQuery = strQuery + strDate;
            strQuery = strQuery + " 23:59:59'";
            strQuery = strQuery + " AND ";
            strQuery = strQuery + "(";
            // Each of the eight diagnosis columns is tested against the same code list, joined by
            // OR. The chain is then widened by the charge line's own Diagcode and by one procedure
            // code.
            for ( int i = 1; i <= 8; i++ ) {
                strQuery = strQuery + "PB.diagcode" + i.ToString();
                strQuery = strQuery + " IN(\"401.0\",\"401.1\",\"401.9\",\"402.00\",\"402.01\",\"402.10\",\"402.11\",\"402.91\",\"403.00\",\"403.01\",\"403.10\",\"403.11\",\"403.91\",\"404.00\",\"404.01\",\"404.02\",\"404.03\",\"404.10\",\"404.11\",\"404.12\",\"404.13\",\"404.90\",\"404.91\",\"404.92\",\"404.93\")";

                if ( i < 8 ) {
                    strQuery = strQuery + " OR ";
                }
            }
            strQuery = strQuery + " OR ";
            strQuery = strQuery + "CD.Diagcode IN(\"401.0\",\"401.1\",\"401.9\",\"402.00\",\"402.01\",\"402.10\",\"402.11\",\"402.91\",\"403.00\",\"403.01\",\"403.10\",\"403.11\",\"403.91\",\"404.00\",\"404.01\",\"404.02\",\"404.03\",\"404.10\",\"404.11\",\"404.12\",\"404.13\",\"404.90\",\"404.91\",\"404.92\",\"404.93\")";
            strQuery = strQuery + " OR ";
            strQuery = strQuery + "CD.ProcCode=\"99205\"";
            strQuery = strQuery + ")";

            // Runs with no bound parameters and returns a single DataRow to the caller.
            return this.Client.GetDataRow( strQuery );
        }

        /// <summary>
        ///     Get patients population for eCQM
        /// </summary>
        /// <returns>DataSet with the information</returns>
        public DataSet GetInitialPatientPopulationByInvoice( Int32 nProviderId, DateTime dtStart, DateTime dtEnd, Int32 iAgeMin, Int32 iAgeMax ) {
            // With an age limit of -1, these far-future and far-past bounds let every date of
            // birth pass the DOB filter.
            string strDOBmin = "3000-01-01";
            string strDOBmax = "1800-01-01";
            string strCptList = "";

            // Ages are measured from the server's clock, not the local machine's.
            DateTime dtNow = this.Client.JaltaLioClock.GetServerDateTime();
            // The minimum age puts the upper bound on DOB. Example: iAgeMin 18 keeps only patients
            // born on or before the server date minus 18 years.
            if ( iAgeMin != -1 ) {
                //Calculate the date for iAgeMin
                strDOBmin = string.Format( "{0:yyyy-MM-dd}", dtNow.AddYears( -iAgeMin ) );
            }

            // Subtracting iAgeMax + 1 years and keeping births on or after that day includes
            // everyone still aged iAgeMax. Example: iAgeMax 64 uses the date 65 years back, so a
            // patient aged 64 and 364 days is included.
            if ( iAgeMax != -1 ) {
                strDOBmax = string.Format( "{0:yyyy-MM-dd}", dtNow.AddYears( -( iAgeMax + 1 ) ) );
            }

            // The procedure codes are spliced into the IN clause as plain text, so each becomes a
            // separate numeric literal.
            strCptList = "99201, 99202, 99203, 99204, 99205, 99212, 99213, 99214, 99215, 96150, 96152, 97003, 97004, 99411, 99412, 99420, 99429, 99385, 99386, 99387, 99395, 99396, 99397, 99401, 99402, 99403, 99404, 90801, 90802, 90804, 90805, 90806, 90807, 90808, 90809, 90810, 90811, 90812, 90813, 90814, 90815, 90845, 90862";

            // ?DOBMin, ?DOBMax and ?CptCodes are text markers that are replaced before execution;
            // the quotes around the DOB markers surround the dates substituted in. ?ProviderId,
            // ?Date1 and ?Date2 stay bound parameters.
            string strQuery = @"SELECT
                                PatientBills.PatientId,
                                PatientBills.InvoiceType, 
                                PatientChargeDetail.StartDate, 
                                PatientBills.ProviderId, 
                                Patients.Dob, 
                                Patients.Lastname, 
                                Patients.Firstname
                            FROM
                                PatientChargeDetail
                                INNER JOIN PatientBills ON (PatientChargeDetail.PatientBillQuoteId = PatientBills.PatientBillId AND BillQuoteFlag = 0)
                                INNER JOIN Patients ON (PatientBills.PatientId = Patients.PatientId)
                            WHERE
                                PatientBills.InvoiceType IN(4,5) 
                                AND PatientBills.DeletedUserId = 0 
                                AND PatientBills.Voided = 0 
                                AND PatientBills.ProviderId = ?ProviderId 
                                AND Patients.Dob <= '?DOBMin' AND Patients.Dob >= '?DOBMax' 
                                AND PatientBillPaymentId = 0 
                                AND DATE(PatientChargeDetail.StartDate) BETWEEN DATE(?Date1) AND DATE(?Date2) 
                                AND PatientChargeDetail.ProcCode IN (?CptCodes)
                            ORDER BY 
                                PatientChargeDetail.StartDate
                        ";


            // The markers must be replaced before the query runs, so the client never treats them
            // as parameters. ?DOBMin and ?DOBMax differ after "?DOBM", so neither replacement
            // touches the other.
            strQuery = strQuery.Replace( "?DOBMin", strDOBmin );
            strQuery = strQuery.Replace( "?DOBMax", strDOBmax );
            strQuery = strQuery.Replace( "?CptCodes", strCptList );

            // Passing only the date part of each value, together with DATE() in SQL, makes the
            // range whole days inclusive at both ends.
            Dictionary<string, Object> parameters = new Dictionary<string, Object>() { { "?ProviderId", nProviderId }, { "?Date1", dtStart.Date }, { "?Date2", dtEnd.Date } };

            return this.Client.GetDataSet( strQuery, parameters );
        }

        /// <summary>
        /// If there is any invoice to calculate then return true . The tag CalculateDues is modified when Im adding a new charge to an invoice
        /// </summary>
        /// <param name="nPatientId">Patient id to retrieve the invoices to calculate the dues from </param>
        /// <returns>Returns boolean if there is any need to calculate</returns>
        private Boolean DuesHasNotBeenCalculated( Int32 nPatientId ) {
            // Counts non-deleted, non-voided bills still flagged with CalculateDues = 1 and
            // returns true for a count above zero. These filters match the dues sums, so a flagged
            // bill that is deleted or voided neither triggers recalculation nor counts in the
            // balances.
            string strQuery = "SELECT COUNT(PatientBillId) AS count FROM PatientBills WHERE PatientId = ?PatientId AND CalculateDues = 1 AND DeletedUserId = 0 AND Voided = 0;";
            var parameters = new Dictionary<string, Object>() { { "?PatientId", nPatientId } };

            return this.Client.GetValue<Int32>( strQuery, parameters ) > 0;
        }
        #endregion
    }
}
