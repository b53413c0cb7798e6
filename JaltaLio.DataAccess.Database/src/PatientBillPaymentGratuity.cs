/*
 * Keeps the per-provider split of a bill payment's gratuity. The candidate providers for a bill
 * are the bill's own provider plus any provider whose linked user is the income user on a
 * procedure or product charge line of that bill. GetToAddByPatientBillId lists these candidates
 * with zero amounts. GetToEditByPatientBillPaymentId also includes providers already holding
 * gratuity on the payment, with their stored amounts, and adds the payment's total gratuity.
 * Update replaces a payment's rows by deleting and re-inserting them. GetByPatientBillId sums the
 * amounts across the bill's non-deleted payments.
 */
using JaltaLio.DataAccess.Database.Common;
using System.Collections.Generic;
using System.Data;
namespace JaltaLio.DataAccess.Database
{
    public class PatientBillPaymentGratuity : DataAccessObject, IPatientBillPaymentGratuity
    {
        #region public methods

        /// <see cref="IPatientBillPaymentGratuity.GetByPatientBillPaymentId(int)" />
        public DataTable GetByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            // Returns every stored split row for one payment; there is one row per insert, because
            // Insert never merges rows.
            string strCommand = @"SELECT * FROM PatientBillPaymentGratuity WHERE PatientBillPaymentId = ?PatientBillPaymentId";
            Dictionary<string, object> saParameters = new Dictionary<string, object>()
                                                  {
                                                      { "?PatientBillPaymentId", nPatientBillPaymentId }
                                                  };

            return this.Client.GetDataTable(strCommand, saParameters);
        }

        /// <see cref="IPatientBillPaymentGratuity.GetToAddByPatientBillId(int)"/>
        public DataSet GetToAddByPatientBillId(int nPatientBillId)
        {
            // 0.00 AS Amount gives the caller a zero-filled column to edit. UserId > 0 stops
            // providers without a linked user from matching. The bill id is compared with
            // PatientBillQuoteId, and BillQuoteFlag limits the match to bill lines.
            string strCommand = @"SELECT ProviderId, Provider, 0.00 AS Amount
                            FROM Providers
                            WHERE
                                ProviderId = (SELECT ProviderId FROM PatientBills WHERE PatientBillId = ?PatientBillId) OR
                                (UserId > 0 AND UserId IN(SELECT IncomeUserId FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillId AND BillQuoteFlag = ?BillQuoteFlag AND (ChargeTypeId = ?ChargeTypeProcedure OR ChargeTypeId = ?ChargeTypeProduct)))
                            ORDER BY Provider
                            ";
            Dictionary<string, object> saParameters = new Dictionary<string, object>()
                                                  {
                                                      { "?PatientBillId", nPatientBillId },
                                                      { "?BillQuoteFlag", BillQuoteFlags.Bill },
                                                      { "?ChargeTypeProcedure", ChargeTypes.Procedure },
                                                      { "?ChargeTypeProduct", ChargeTypes.Product }
                                                  };

            return this.Client.GetDataSet(strCommand, saParameters);
        }

        /// <see cref="IPatientBillPaymentGratuity.GetToEditByPatientBillPaymentId(int)"/>
        public DataSet GetToEditByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            // The bill id is looked up first because the candidate conditions are keyed by bill,
            // while the stored amounts are keyed by payment.
            int nPatientBillId = this.Client.PatientBillPayments.GetPatientBillIdById(nPatientBillPaymentId);
            // The payment condition sits in the ON clause, so the LEFT JOIN keeps candidate
            // providers with no stored row, and IFNULL gives them 0.00. The first WHERE branch
            // keeps providers with saved gratuity even if they are no longer candidates.
            string strCommand = @"SELECT Providers.ProviderId, Provider, IFNULL(PatientBillPaymentGratuity.Amount, 0.00) AS Amount
                            FROM Providers
                            LEFT JOIN PatientBillPaymentGratuity ON PatientBillPaymentGratuity.ProviderId = Providers.ProviderId AND PatientBillPaymentGratuity.PatientBillPaymentId = ?PatientBillPaymentId
                            WHERE 
                                PatientBillPaymentGratuity.ProviderId = Providers.ProviderId OR
                                Providers.ProviderId = (SELECT ProviderId FROM PatientBills WHERE PatientBillId = ?PatientBillId) OR
                                (UserId > 0 AND UserId IN(SELECT IncomeUserId FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillId AND BillQuoteFlag = ?BillQuoteFlag AND (ChargeTypeId = ?ChargeTypeProcedure OR ChargeTypeId = ?ChargeTypeProduct)))
                            ORDER BY Provider
                            ";
            Dictionary<string, object> saParameters = new Dictionary<string, object>()
                                                  {
                                                      { "?PatientBillId", nPatientBillId },
                                                      { "?PatientBillPaymentId", nPatientBillPaymentId },
                                                      { "?BillQuoteFlag", BillQuoteFlags.Bill },
                                                      { "?ChargeTypeProcedure", ChargeTypes.Procedure },
                                                      { "?ChargeTypeProduct", ChargeTypes.Product }
                                                  };
            // The payment's total gratuity is wrapped into a one-row table named "Result". The
            // returned dataset therefore holds two tables, "Result" and "Providers".
            double dTipAmount = this.Client.PatientBillPayments.GetGratuityById(nPatientBillPaymentId);
            ValueWrapper<double> result = new ValueWrapper<double>(dTipAmount);
            DataSet ds = new DataSet();
            ds.AddDataTables(result.ToDataRow(), "Result");
            ds.AddDataTables(this.Client.GetDataTable(strCommand, saParameters), "Providers");
            return ds;
        }

        /// <see cref="IPatientBillPaymentGratuity.Insert(int, DataTable)"/>
        public void Insert(int nPatientBillPaymentId, DataTable dtGratuityDetails)
        {
            // A null or empty table inserts nothing; through Update, this leaves the payment with
            // no split rows.
            if (dtGratuityDetails != null && dtGratuityDetails.Rows.Count > 0)
            {
                foreach (DataRow drGratuityDetail in dtGratuityDetails.Rows)
                {
                    // Each row needs ProviderId and Amount columns; a DBNull in either makes the
                    // conversion throw. Rows with a zero amount are inserted as well.
                    Insert(nPatientBillPaymentId, System.Convert.ToInt32(drGratuityDetail["ProviderId"]), System.Convert.ToDouble(drGratuityDetail["Amount"]));
                }
            }
        }

        /// <see cref="IPatientBillPaymentGratuity.Insert(int, int, double)"/>
        public void Insert(int nPatientBillPaymentId, int nProviderId, double dAmount)
        {
            string strCommand = @"INSERT INTO PatientBillPaymentGratuity(PatientBillPaymentId, ProviderId, Amount) VALUES (?PatientBillPaymentId, ?ProviderId, ?Amount)";
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
            {
                { "?PatientBillPaymentId", nPatientBillPaymentId },
                { "?ProviderId", nProviderId },
                { "?Amount", dAmount }
            };
            // No check is made for an existing row for the same provider; Update avoids duplicates
            // by deleting first.
            this.Client.Execute(strCommand, dictionary);
        }

        /// <see cref="IPatientBillPaymentGratuity.Update(int, DataTable)"/>
        public void Update(int nPatientBillPaymentId, DataTable dtGratuityDetails)
        {
            // Delete must come before insert, or the new rows would be removed too. For example,
            // passing a table with two rows leaves the payment with exactly those two rows.
            this.DeleteByPatientBillPaymentId(nPatientBillPaymentId);
            this.Insert(nPatientBillPaymentId, dtGratuityDetails);
        }

        /// <see cref="IPatientBillPaymentGratuity.DeleteByPatientBillPaymentId(int)" />
        public void DeleteByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            string strCommand = @"DELETE FROM PatientBillPaymentGratuity WHERE PatientBillPaymentId = ?PatientBillPaymentId";
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
                                                  {
                                                      { "?PatientBillPaymentId", nPatientBillPaymentId }
                                                  };
            this.Client.Execute(strCommand, dictionary);
        }

        /// <see cref="IPatientBillPaymentGratuity.DeleteByPatientBillId(int)"/>
        public void DeleteByPatientBillId(int nPatientBillId)
        {
            // In this multi-table DELETE only PatientBillPaymentGratuity rows are removed; the
            // joins just tie them to the bill. Payments with a nonzero DeletedUserId keep their
            // gratuity rows.
            string strCommand = @"DELETE PatientBillPaymentGratuity FROM PatientBillPaymentGratuity 
                        INNER JOIN PatientBillPayments ON(PatientBillPayments.PatientBillPaymentId = PatientBillPaymentGratuity.PatientBillPaymentId) 
                        INNER JOIN PatientBills ON(PatientBills.PatientBillId = PatientBillPayments.PatientBillId) 
                        WHERE PatientBills.PatientBillId = ?PatientBillId AND PatientBillPayments.DeletedUserId = 0";
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
                                                  {
                                                      { "?PatientBillId", nPatientBillId }
                                                  };
            this.Client.Execute(strCommand, dictionary);
        }

        /// <see cref="IPatientBillPaymentGratuity.GetByPatientBillId(int)"/>
        public DataSet GetByPatientBillId(int nPatientBillId)
        {
            // The first UNION branch brings the real amounts from non-deleted payments. The second
            // adds a zero row for each candidate, so candidates without gratuity still appear.
            // GROUP BY ProviderId then sums them. For example, if the bill's provider has 10 and 5
            // on two payments, its rows are 10, 5 and 0, giving 15, while a charge-line provider
            // with no gratuity gets 0.
            string strCommand = @"SELECT ProviderId, Provider, IFNULL(SUM(Gratuity), 0) AS TotalGratuity
                            FROM
                            (
                              SELECT Providers.ProviderId, Providers.Provider, PatientBillPaymentGratuity.Amount AS Gratuity
                              FROM PatientBillPaymentGratuity
                              INNER JOIN PatientBillPayments ON(PatientBillPayments.PatientBillPaymentId = PatientBillPaymentGratuity.PatientBillPaymentId)
                              INNER JOIN Providers ON(Providers.ProviderId = PatientBillPaymentGratuity.ProviderId)
                              WHERE PatientBillPayments.PatientBillId = ?PatientBillId
                                AND PatientBillPayments.DeletedUserId = 0
                              UNION ALL
                              SELECT Providers.ProviderId, Providers.Provider, 0 AS Gratuity
                              FROM Providers
                              WHERE (Providers.ProviderId = (SELECT ProviderId FROM PatientBills WHERE PatientBillId = ?PatientBillId) OR
                                (Providers.UserId > 0 AND Providers.UserId IN(SELECT IncomeUserId FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillId AND BillQuoteFlag = ?BillFlag AND (ChargeTypeId = ?ChargeTypeProcedure OR ChargeTypeId = ?ChargeTypeProduct))))
                            )
                            AS InvoiceGratuity
                            GROUP BY ProviderId
                            ORDER BY Provider
                            ";
            // ?PatientBillId appears three times in the query, but it is bound once by name.
            Dictionary<string, object> saParameters = new Dictionary<string, object>()
                                                  {
                                                      { "?PatientBillId", nPatientBillId },
                                                      { "?BillFlag", BillQuoteFlags.Bill },
                                                      { "?ChargeTypeProcedure", ChargeTypes.Procedure },
                                                      { "?ChargeTypeProduct", ChargeTypes.Product }
                                                  };

            return this.Client.GetDataSet(strCommand, saParameters);
        }
        #endregion
    }
}
