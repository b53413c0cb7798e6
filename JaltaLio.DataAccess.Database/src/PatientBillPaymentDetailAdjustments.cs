/*
 * Reads and writes rows of the PatientBillPaymentDetailAdjustments table through the inherited
 * Client, each method building one SQL statement whose values travel as ?-prefixed named
 * parameters in a dictionary. Single adjustments are found by their own id for fetch, update and
 * delete, while listings are keyed by a payment id plus a charge detail id. An adjustment's value
 * is Units multiplied by Amount. GetTotal sums that value in memory over the listing, while the
 * two GetAdjustment methods sum it in SQL and count only payments whose deleteduserid is 0.
 * GetTotal and HasByPatientBillPaymentId reuse the listing query through Client instead of issuing
 * their own SQL.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Gets Client and DEFAULT_TIMEOUT from DataAccessObject and holds no state of its own, so each
    /// call is one independent round trip.
    /// </summary>
    public class PatientBillPaymentDetailAdjustments : DataAccessObject, IPatientBillPaymentDetailAdjustments
    {
        /// <summary>
        /// Lists the adjustments on one charge detail line of one payment, exposing the key as
        /// RecordId. The LEFT JOIN keeps adjustments with no matching reason row; for those, IFNULL
        /// turns the missing Description into an empty string, and a NULL reason id also comes back
        /// as ''.
        /// </summary>
        public DataSet GetByPatientBillPaymentId(int nPatientBillPaymentID, int nPatientChargeDetailId)
        {
            string strQuery = @"SELECT 
                            PatientBillPaymentDetailAdjustments.PatientBillPaymentDetailAdjustmentId AS RecordId, 
                            IFNULL(ListClaimAdjustmentReasons.Description,'') AS Description,
                            PatientBillPaymentDetailAdjustments.Units, 
                            PatientBillPaymentDetailAdjustments.Amount,
                            IFNULL(PatientBillPaymentDetailAdjustments.ClaimAdjustmentReasonId,'') AS ClaimAdjustmentReasonId
                        FROM PatientBillPaymentDetailAdjustments 
                        LEFT JOIN {SharedTablesPrefix}ListClaimAdjustmentReasons ON ListClaimAdjustmentReasons.ClaimAdjustmentReasonId = PatientBillPaymentDetailAdjustments.ClaimAdjustmentReasonId 
                        WHERE 
                            PatientBillPaymentDetailAdjustments.PatientBillPaymentId = ?PatientBillPaymentId AND 
                            PatientBillPaymentDetailAdjustments.PatientChargeDetailId = ?PatientChargeDetailId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientBillPaymentId", nPatientBillPaymentID },
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };

            // The final argument passes the default command timeout, 30 seconds, to Client.GetDataSet.
            return Client.GetDataSet(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Adds one adjustment to a charge detail line of a payment and passes back whatever
        /// Client.Execute returns for the statement.
        /// </summary>
        public int Insert(int nPatientBillPaymentID, int nPatientChargeDetailId, double dUnits, double dAmount, int nClaimAdjustmentReasonId)
        {
            string strQuery = "INSERT INTO PatientBillPaymentDetailAdjustments (PatientBillPaymentID, PatientChargeDetailId, Units, Amount, ClaimAdjustmentReasonId) VALUES (?PatientBillPaymentID, ?PatientChargeDetailId, ?Units, ?Amount, ?ClaimAdjustmentReasonId);";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientBillPaymentID", nPatientBillPaymentID },
                { "?PatientChargeDetailId", nPatientChargeDetailId },
                { "?Units", dUnits },
                { "?Amount", dAmount },
                { "?ClaimAdjustmentReasonId", nClaimAdjustmentReasonId }
            };

            return Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Rewrites units, amount and reason of a single adjustment located by its own id; the
        /// payment and charge detail it belongs to stay as they are.
        /// </summary>
        public void Update(int nPatientBillPaymentDetailAdjustmentId, double dUnits, double dAmount, int nClaimAdjustmentReasonId)
        {
            string strQuery = "UPDATE PatientBillPaymentDetailAdjustments SET Units = ?Units, Amount = ?Amount, ClaimAdjustmentReasonId = ?ClaimAdjustmentReasonId WHERE PatientBillPaymentDetailAdjustmentId = ?PatientBillPaymentDetailAdjustmentId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Units", dUnits },
                { "?Amount", dAmount },
                { "?ClaimAdjustmentReasonId", nClaimAdjustmentReasonId },
                { "?patientbillpaymentdetailadjustmentid", nPatientBillPaymentDetailAdjustmentId }
            };

            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Removes exactly one adjustment, matched by its own id; an id with no row simply deletes
        /// nothing.
        /// </summary>
        public void Delete(int nPatientBillPaymentDetailAdjustmentId)
        {
            string strQuery = "DELETE FROM PatientBillPaymentDetailAdjustments WHERE PatientBillPaymentDetailAdjustmentId = ?patientbillpaymentdetailadjustmentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientbillpaymentdetailadjustmentid", nPatientBillPaymentDetailAdjustmentId }
            };

            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Removes every adjustment of the payment across all of its charge detail lines, not just
        /// one line; to clear a single line, delete its rows by id instead.
        /// </summary>
        public void DeleteByPatientBillPaymentId(int nPatientBillPaymentID)
        {
            string strQuery = "DELETE FROM PatientBillPaymentDetailAdjustments WHERE PatientBillPaymentId = ?patientbillpaymentid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientbillpaymentid", nPatientBillPaymentID }
            };

            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// SELECT * returns every stored column of the matching row, unlike the listing queries,
        /// which rename and filter columns.
        /// </summary>
        public DataRow GetById(int nPatientBillPaymentDetailAdjustmentId)
        {
            string strQuery = "SELECT * FROM PatientBillPaymentDetailAdjustments WHERE PatientBillPaymentDetailAdjustmentId = ?PatientBillPaymentDetailAdjustmentId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientBillPaymentDetailAdjustmentId", nPatientBillPaymentDetailAdjustmentId }
            };

            return Client.GetDataRow(strQuery, parameters);
        }

        /// <summary>
        /// Totals the adjustments of one charge detail line in memory and returns 0 when the
        /// listing is null, has no table or has no rows.
        /// </summary>
        public double GetTotal(int nPatientBillPaymentID, int nPatientChargeDetailId)
        {
            double dTotal = 0;
            var dsPatientBillPaymentDetailAdjustment = Client.PatientBillPaymentDetailAdjustments.GetByPatientBillPaymentId(nPatientBillPaymentID, nPatientChargeDetailId);

            // All three checks are needed before Tables[0] is read, since Sum would not be reached
            // on a missing table without an exception.
            if ((dsPatientBillPaymentDetailAdjustment != null) && (dsPatientBillPaymentDetailAdjustment.Tables.Count > 0) &&
                (dsPatientBillPaymentDetailAdjustment.Tables[0].Rows.Count > 0))
            {
                // Each row contributes Units times Amount; rows of Units 2, Amount 15.5 and Units
                // 1, Amount 4 give 31 + 4 = 35. Field<double> expects both columns to hold
                // doubles.
                dTotal = dsPatientBillPaymentDetailAdjustment.Tables[0].AsEnumerable().Sum(r => r.Field<double>("Units") * r.Field<double>("Amount"));
            }

            return dTotal;
        }

        /// <summary>
        /// True only when the listing came back non-null with a first table holding at least one
        /// row; the whole listing is fetched just to make this test.
        /// </summary>
        public bool HasByPatientBillPaymentId(int nPatientBillPaymentID, int nPatientChargeDetailId)
        {
            bool bRet = false;
            var dsPatientBillPaymentDetailAdjustment = Client.PatientBillPaymentDetailAdjustments.GetByPatientBillPaymentId(nPatientBillPaymentID, nPatientChargeDetailId);

            if ((dsPatientBillPaymentDetailAdjustment != null) && (dsPatientBillPaymentDetailAdjustment.Tables.Count > 0) &&
                (dsPatientBillPaymentDetailAdjustment.Tables[0].Rows.Count > 0))
            {
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Sums Units times Amount over every adjustment on every payment of the bill in a single
        /// query and reads the lone value with GetValue&lt;double&gt;.
        /// </summary>
        public double GetAdjustmentByPatientBillId(int nPatientBillId)
        {
            // The inner IFNULL turns a NULL product into 0, and the outer one turns the NULL that
            // SUM gives over no rows into 0. The inner joins drop adjustments whose payment has a
            // nonzero deleteduserid or whose charge detail row cannot be found.
            string strQuery = @"SELECT IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0) AS Ajustment
                            FROM PatientBillPaymentDetailAdjustments 
                                INNER JOIN patientbillpayments ON (PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpayments.patientbillpaymentid AND patientbillpayments.deleteduserid = 0 )
                                INNER JOIN PatientChargeDetail ON (PatientBillPaymentDetailAdjustments.patientchargedetailid = PatientChargeDetail.patientchargedetailid)
                            WHERE patientbillpayments.patientbillid = ?PatientBillId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientBillId", nPatientBillId }
            };

            return Client.GetValue<double>(strQuery, parameters);
        }

        /// <summary>
        /// Same sum as GetAdjustmentByPatientBillId but limited to one payment; a payment whose
        /// deleteduserid is not 0, or one with no adjustments, yields 0.
        /// </summary>
        public double GetAdjustmentByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            string strQuery = @"SELECT IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0) AS Ajustment
                            FROM PatientBillPaymentDetailAdjustments 
                                INNER JOIN patientbillpayments ON (PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpayments.patientbillpaymentid AND patientbillpayments.deleteduserid = 0 )
                                INNER JOIN PatientChargeDetail ON (PatientBillPaymentDetailAdjustments.patientchargedetailid = PatientChargeDetail.patientchargedetailid)
                            WHERE patientbillpayments.patientbillpaymentId = ?patientbillpaymentId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientbillpaymentId", nPatientBillPaymentId }
            };

            return Client.GetValue<double>(strQuery, parameters);
        }

        /// <summary>
        /// Lists the same rows as GetByPatientBillPaymentId but with the reason's group code and
        /// code in place of its description; an adjustment with no matching reason gets '' for
        /// both.
        /// </summary>
        public DataSet GetAdjustmentsByPaymentId(int nPatientBillPaymentId, int nPatientChargeDetailId)
        {
            string strQuery = @"SELECT IFNULL(ListClaimAdjustmentReasons.GroupCode, '') AS group_code, IFNULL(ListClaimAdjustmentReasons.Code, '') AS code,
                                    PatientBillPaymentDetailAdjustments.units, PatientBillPaymentDetailAdjustments.amount
                            FROM PatientBillPaymentDetailAdjustments 
                                LEFT JOIN {SharedTablesPrefix}ListClaimAdjustmentReasons ON (PatientBillPaymentDetailAdjustments.ClaimAdjustmentReasonId = ListClaimAdjustmentReasons.ClaimAdjustmentReasonId)
                            WHERE PatientBillPaymentDetailAdjustments.patientbillpaymentId = ?patientbillpaymentId
                                AND PatientBillPaymentDetailAdjustments.patientchargedetailId = ?patientchargedetailId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientbillpaymentId", nPatientBillPaymentId },
                { "?patientchargedetailId", nPatientChargeDetailId }
            };

            return Client.GetDataSet(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }
    }
}
