/*
 * Rebuilds report cache tables in the database by sending ordered SQL statements through the
 * shared Client, each with nCommandTimeout. Inventory adjustments are copied into a sorted working
 * table. A second pass walks that order with session variables to rebuild each adjustment's
 * on-hand quantity before and after. The patient balance refresh reloads a set of z tables from
 * matching v views, then replaces only the logged user's rows.
 * RefreshPatientChargeDetailTotalBalanceDues reads those rows, so it gives current figures only
 * after that refresh has run. The charges, payments and adjustments cache is pruned by bill id,
 * and the prune also reads the last-generated time.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports
    {
        /// <summary>
        /// Returns the value under key converted to T, or default(T) when the dictionary is null,
        /// the key is absent or its value is null. For example, "5" with T = int gives 5, and a
        /// missing key gives 0. A value that cannot be converted makes Convert.ChangeType throw
        /// rather than fall back to the default.
        /// </summary>
        public T GetValue<T>(Dictionary<string, object> parameters, string key)
        {
            if (parameters != null && parameters.ContainsKey(key) && parameters[key] != null)
            {
                return (T)Convert.ChangeType(parameters[key], typeof(T));
            }

            return default(T);
        }

        public void UpdateZInsuranceActivityDetail(int nUserId, DateTime dtStart, DateTime dtEnd, int nPatientId)
        {
            // VALUES is positional, so the four parameters must follow the table's column order.
            // In MySQL, REPLACE removes any existing row that clashes on a primary or unique key
            // before inserting.
            var query = @"REPLACE zinsuranceactivitydetail VALUES(?user, ?start, ?end, ?patientId);";
            var parameters = new Dictionary<string, object>{
                {"?user", nUserId},
                {"?start", dtStart},
                {"?end", dtEnd},
                {"?patientId", nPatientId},
            };

            Client.Execute(query, parameters, nCommandTimeout);
        }
        /// <summary>
        /// A null startDate rebuilds from the fallback date in the query below. Each table is
        /// dropped and recreated, so any earlier contents are discarded.
        /// </summary>
        public void RefreshInventoryAdjustmentsCache(DateTime? startDate = null)
        {
            string query = "";

            query = @"DROP TABLE IF EXISTS tInventoryAdjustmentsOrdered";
            Client.Execute(query, null, nCommandTimeout);
            // IFNULL falls back to the fixed early date when ?startDate is null, because ADDDATE
            // of NULL yields NULL. Otherwise the window starts one day before startDate. Rows with
            // a nonzero DeletedUserId are left out. The inner join drops adjustments that have no
            // InventoryByLocation row. The sort puts each product and facility together, newest
            // first with ties broken by id descending, and the next step depends on that order.
            query = @"CREATE TABLE tInventoryAdjustmentsOrdered
                        SELECT
                          a1.ProductId AS ProductId,
                          a1.ServiceFacilityId AS ServiceFacilityId,
                          a1.AdjustDateTime AS AdjustDateTime,
                          a1.InventoryAdjustmentId AS InventoryAdjustmentId,
                          a1.AdjustUserId AS AdjustUserId,
                          a1.AdjOnHandId AS AdjOnHandId,
                          a1.QuantityOnOrderBefore AS QuantityOnOrderBefore,
                          a1.QuantityOnOrderNew AS QuantityOnOrderNew,
                          a1.Quantity AS Quantity,
                          InventoryByLocation.OnOrder AS OnOrder,
                          InventoryByLocation.OnHand
                        FROM
                          InventoryByLocation
                          INNER JOIN
                          (
                            SELECT
                              InventoryAdjustmentId,
                              ProductID,
                              ServiceFacilityId,
                              AdjustDateTime,
                              AdjUstuserId,
                              AdjOnHandId,
                              QuantityOnOrderBefore,
                              QuantityOnOrderNew,
                              Quantity
                            FROM
                              InventoryAdjustments
                            WHERE
                              DeletedUserId = 0
                              AND AdjustDateTime >= IFNULL(ADDDATE( ?startDate, -1), _utf8'2001-01-01')
                          ) AS a1 ON (InventoryByLocation.ProductId = a1.ProductId AND InventoryByLocation.ServiceFacilityId = a1.ServiceFacilityId)
                        ORDER BY
                          a1.ProductID, a1.ServiceFacilityId, a1.Adjustdatetime DESC, a1.InventoryAdjustmentId DESC";

            var parameters = new Dictionary<string, object>{
              {"?startDate", startDate},
            };
            Client.Execute(query, parameters, nCommandTimeout);

            // Indexes are added after the bulk load instead of being kept up during the insert.
            query = @"ALTER TABLE tInventoryAdjustmentsOrdered
                        ADD INDEX Index_InventoryAdjustmentId(InventoryAdjustmentId),
                        ADD INDEX Index_ProductId(ProductId),
                        ADD INDEX Index_ServiceFacilityId(ServiceFacilityId),
                        ADD INDEX Index_AdjustDateTime(AdjustDateTime),
                        ADD INDEX Index_AdjustUserId(AdjustUserId),
                        ADD INDEX Index_AdjOnHandId(AdjOnHandId)";
            Client.Execute(query, null, nCommandTimeout);

            query = @"DROP TABLE IF EXISTS tInventoryAdjustments";
            Client.Execute(query, null, nCommandTimeout);
            // Reads the ordered rows with user variables carrying the previous row, so the
            // comparisons see the prior product and facility before they are reassigned later in
            // the select list. The first row of a group starts from the live OnHand, and each
            // later row starts from the previous row's before value. For example, with OnHand 10
            // and newest quantities 3 then 2, the rows give after 10, before 7, then after 7,
            // before 5, with ProdFacRow 1 and 2. The vars join sets every variable to 0 before the
            // scan.
            query = @"CREATE TABLE tInventoryAdjustments
                        SELECT
                          InventoryAdjustmentId AS InventoryAdjustmentId,
                          ProductId AS ProductId,
                          ServiceFacilityId AS ServiceFacilityId,
                          AdjustDateTime AS AdjustDateTime,
                          AdjustUserId AS AdjustUserId,
                          AdjOnHandId AS AdjOnHandId,
                          QuantityOnOrderBefore AS QuantityOnOrderBefore,
                          QuantityOnOrderNew AS QuantityOnOrderNew,
                          Quantity AS Quantity,
                          OnOrder AS OnOrder,
                          OnHand AS OnHand,

                          IF(@LastProductId = ProductID AND @LastFacilityId = ServiceFacilityId, @LastBeforeAdjustment - Quantity, OnHand - Quantity) AS BeforeAdjustment,
                          IF(@LastProductId = ProductID AND @LastFacilityId = ServiceFacilityId, @LastBeforeAdjustment, OnHand) AS AfterAdjustment,

                          @row := IF(@LastProductId = ProductID AND @LastFacilityId = ServiceFacilityId, @row + 1, 1) AS ProdFacRow,
                          @LastBeforeAdjustment := IF(@LastProductId = ProductID AND @LastFacilityId = ServiceFacilityId, @LastBeforeAdjustment - Quantity, OnHand - Quantity) AS LastBeforeAdjustment,
                          @LastProductId := ProductID AS LastProductId,
                          @LastFacilityId := ServiceFacilityId AS LastFacilityId

                        FROM
                          tInventoryAdjustmentsOrdered
                          INNER JOIN (SELECT @row:=0, @LastBeforeAdjustment:=0, @LastProductId:=0, @LastFacilityId:=0) AS vars";
            Client.Execute(query, null, nCommandTimeout);

            // These indexes match the ones on the ordered table.
            query = @"ALTER TABLE tInventoryAdjustments
                          ADD INDEX Index_InventoryAdjustmentId(InventoryAdjustmentId),
                          ADD INDEX Index_ProductId(ProductId),
                          ADD INDEX Index_ServiceFacilityId(ServiceFacilityId),
                          ADD INDEX Index_AdjustDateTime(AdjustDateTime),
                          ADD INDEX Index_AdjustUserId(AdjustUserId),
                          ADD INDEX Index_AdjOnHandId(AdjOnHandId)";
            Client.Execute(query, null, nCommandTimeout);
        }

        /// <summary>
        /// Reloads the shared z tables from their views and then rebuilds the logged user's balance
        /// rows. The date range and patient are recorded through UpdateZInsuranceActivityDetail
        /// under user id 1, not under the logged user.
        /// </summary>
        public void RefreshPatientChargeDetailTotalPatientInsuranceBalanceDues(DateTime dtStart, DateTime dtEnd, int nPatientId)
        {
            UpdateZInsuranceActivityDetail(1, dtStart, dtEnd, nPatientId);

            var query = "";
            var parameters = new Dictionary<string, object>
                {
                    {"?currentuserid", Client.LoggedUserId},
                };

            // The z tables are emptied and refilled for every user, not per user, so concurrent
            // runs share their contents.
            query = @"TRUNCATE TABLE zpatientinsurancescount";
            Client.Execute(query, null, nCommandTimeout);

            query = @"TRUNCATE TABLE zpatientbillinsurancepaymentscount";
            Client.Execute(query, null, nCommandTimeout);

            query = @"TRUNCATE TABLE zpatientchargedetaillastmaxsuminsurancedues";
            Client.Execute(query, null, nCommandTimeout);

            query = @"TRUNCATE TABLE zPatientChargeDetailPatientInsurancePaymentRefundTotal";
            Client.Execute(query, null, nCommandTimeout);

            query = @"TRUNCATE TABLE zPatientChargeDetailCreditUsed";
            Client.Execute(query, null, nCommandTimeout);

            query = @"TRUNCATE TABLE zpatientchargedetailpatientinsuranceduesbeforewriteoffs";
            Client.Execute(query, null, nCommandTimeout);

            query = @"TRUNCATE TABLE zpatientchargedetailpatientinsuranceduesafterwriteoffs";
            Client.Execute(query, null, nCommandTimeout);


            // SELECT * copies by position, so each z table's columns must match its view's column
            // order. The inserts follow the same order as the truncates.
            query = @"INSERT INTO zpatientinsurancescount SELECT * FROM vpatientinsurancescount";
            Client.Execute(query, null, nCommandTimeout);

            query = @"INSERT INTO zpatientbillinsurancepaymentscount SELECT * FROM vpatientbillinsurancepaymentscount";
            Client.Execute(query, null, nCommandTimeout);

            query = @"INSERT INTO zpatientchargedetaillastmaxsuminsurancedues SELECT * FROM vpatientchargedetaillastmaxsuminsurancedues";
            Client.Execute(query, null, nCommandTimeout);

            query = @"INSERT INTO zPatientChargeDetailPatientInsurancePaymentRefundTotal SELECT * FROM vPatientChargeDetailPatientInsurancePaymentRefundTotal";
            Client.Execute(query, null, nCommandTimeout);

            query = @"INSERT INTO zPatientChargeDetailCreditUsed SELECT * FROM vPatientChargeDetailCreditUsed";
            Client.Execute(query, null, nCommandTimeout);

            query = @"INSERT INTO zpatientchargedetailpatientinsuranceduesbeforewriteoffs SELECT * FROM vpatientchargedetailpatientinsuranceduesbeforewriteoffs";
            Client.Execute(query, null, nCommandTimeout);

            query = @"INSERT INTO zpatientchargedetailpatientinsuranceduesafterwriteoffs SELECT * FROM vpatientchargedetailpatientinsuranceduesafterwriteoffs";
            Client.Execute(query, null, nCommandTimeout);


            // Only the current user's rows are deleted and reinserted. Rows tagged with other user
            // ids stay as they were.
            query = @"DELETE FROM zPatientChargeDetailTotalPatientInsuranceBalanceDues WHERE UserId = ?currentuserid";
            Client.Execute(query, parameters, nCommandTimeout);

            query = @"INSERT INTO zPatientChargeDetailTotalPatientInsuranceBalanceDues (UserId, PatientId, PatientBillId, PatientChargeDetailId, InsuranceBalanceDue, PatientBalanceDue) SELECT ?currentuserid, PatientId, PatientBillId, PatientChargeDetailId, InsuranceBalanceDue, PatientBalanceDue FROM vPatientChargeDetailTotalPatientInsuranceBalanceDues";
            Client.Execute(query, parameters, nCommandTimeout);
        }

        /// <summary>
        /// Splits each charge detail's two balances from the current user's rows into separate
        /// rows. Type 0 is Insurance and type 1 is Patient, and zero balances are skipped. For
        /// example, insurance 0 and patient 25 give one row of type 1 for 25, while both nonzero
        /// give two rows. The user's earlier rows are deleted first so the insert does not
        /// duplicate them.
        /// </summary>
        public void RefreshPatientChargeDetailTotalBalanceDues()
        {
            var query = "";
            var parameters = new Dictionary<string, object>
                {
                    {"?currentuserid", Client.LoggedUserId},
                };

            query = @"DELETE FROM zPatientChargeDetailTotalBalanceDues WHERE UserId = ?currentuserid";
            Client.Execute(query, parameters, nCommandTimeout);

            query = @"
                INSERT INTO zPatientChargeDetailTotalBalanceDues (UserId, PatientChargeDetailId, BalanceType, BalanceTypeText, BalanceDue) 
                SELECT * FROM
                (
                    SELECT UserId, PatientChargeDetailId, 0 AS BalanceType, 'Insurance' AS BalanceTypeText, InsuranceBalanceDue AS BalanceDue 
                    FROM zPatientChargeDetailTotalPatientInsuranceBalanceDues 
                    WHERE UserId = ?currentuserid 
                        AND InsuranceBalanceDue != 0

                    UNION ALL

                    SELECT UserId, PatientChargeDetailId, 1 AS BalanceType, 'Patient'   AS BalanceTypeText, PatientBalanceDue   AS BalanceDue 
                    FROM zPatientChargeDetailTotalPatientInsuranceBalanceDues 
                    WHERE UserId = ?currentuserid 
                        AND PatientBalanceDue != 0

                ) AS Temp ORDER BY UserId, PatientChargeDetailId, BalanceType";
            Client.Execute(query, parameters, nCommandTimeout);
        }

        public void ClearChargesPaymentsAdjustments()
        {
        }

        public void AddIndexChargesPaymentsAdjustments()
        {
        }

        /// <summary>
        /// A dtLastGenerated in year 2000 empties the whole table. After that step, only rows for
        /// bills touched since dtLastGenerated are removed, so they can be regenerated.
        /// </summary>
        public void DeleteTmp_ChargesPaymentsAdjustmentsTable(DateTime dtLastGenerated)
        {
            string query;

            // First Time, Truncate the table
            if (dtLastGenerated.Year == 2000)
            {
                query = @"TRUNCATE TABLE tmp_ChargesPaymentsAdjustments";
                Client.Execute(query, null, nCommandTimeout);
            }

            // Delete Charges
            query = @"
                SELECT patientbillid
                FROM patientbills
                WHERE LastModified > ?LastGenerated

                UNION

                SELECT PatientBillId
                FROM patientbillpayments
                    JOIN paymentmethods ON paymentmethods.paymentmethodid = patientbillpayments.paymentmethodid
                WHERE paymentmethods.LastModified > ?LastGenerated
            ";
            var parameters = new Dictionary<string, object>
              {
                {"?practiceid", Client.LoggedPracticeId},
                {"?LastGenerated", dtLastGenerated},
              };
            List<int> lstPatientBillIds = Client.GetList<int>(query, parameters);
            // The delete is skipped when no bills qualify, because an empty IN () list is not
            // valid SQL. Ids 4 and 9 give IN (4,9). The values are integers from the query, joined
            // directly into the text.
            if (lstPatientBillIds.Count > 0)
            {
                string str = string.Join(",", lstPatientBillIds);
                query = @"DELETE FROM tmp_ChargesPaymentsAdjustments WHERE PatientBillId IN (" + str + ")";
                Client.Execute(query, null, nCommandTimeout);
            }
        }

        /// <summary>
        /// Reads the single record of global values (Now, LastGenerated and LastCheckVal) and
        /// passes them with the segment index to RefreshChargesPaymentsAdjustments2.
        /// Convert.ToDateTime throws if either date field cannot be converted.
        /// </summary>
        public void RefreshChargesPaymentsAdjustments(int nIndexSegment)
        {
            // Get Global Values
            var dr = Client.ChargesPaymentsAdjustmentsReportLastGenerated.Get();
            DateTime dtNow = Convert.ToDateTime(dr["Now"]);
            DateTime dtLastGenerated = Convert.ToDateTime(dr["LastGenerated"]);
            string strLastCheckVal = Convert.ToString(dr["LastCheckVal"]);

            RefreshChargesPaymentsAdjustments2(nIndexSegment, dtNow, dtLastGenerated, strLastCheckVal);
        }
    }
}
