/*
 * Reads and maintains the PaymentMethods lookup table, whose rows carry flags for credit-card,
 * other and refund use. Get serves the cached named data set, while the filtered lists and id and
 * label lookups query directly. The two-label GetIdByLabel overload and GetIdOrCreateByLabel find
 * a method by either of two labels. When nothing matches, they insert one under the first label,
 * so callers get an id either way. Insert and Update end by refreshing the cached data set and
 * clearing the optional cache client.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public class PaymentMethods : DataAccessObject, IPaymentMethods, IDataAccessCacheObject
    {
        public PaymentMethods() { }

        public DataSet Get()
        {
            return Client.GetDataSetByName("PaymentMethods");
        }

        public DataRow GetById(int id)
        {
            string strSQL2 = "SELECT PaymentMethodId, Label, Disabled, CreditCardPaymentMethod, OtherPaymentMethod, RefundPaymentMethod FROM PaymentMethods WHERE PaymentMethodId = ?id";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?id", id}
            };

            return Client.GetDataRow(strSQL2, strSQLParams);
        }

        public int GetIdByLabel(string strCCType, string strCCType2, bool bCreditCard = false, bool bDisabled = false, bool bIsOther = true)
        {
            // A result of zero or less counts as not found. A new row is then created with order
            // number 0 under strCCType only; strCCType2 is used just for matching. The value
            // Insert returns is handed back as the id.
            int nPaymentMethodId = getIdByLabel(strCCType, strCCType2);
            if (nPaymentMethodId <= 0)
            {
                nPaymentMethodId = Insert(strCCType, 0, bDisabled, bCreditCard, bIsOther, false);
            }

            return nPaymentMethodId;
        }

        private int getIdByLabel(string strCCType, string strCCType2)
        {
            // This query has no ORDER BY, so when both labels match different rows the database
            // decides which id comes back. GetIdOrCreateByLabel orders by id instead.
            string strSQL2 = "SELECT PaymentMethodId FROM PaymentMethods WHERE Label = ?CCType OR Label = ?CCType2";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?CCType", strCCType},
                {"?CCType2", strCCType2}
            };

            return Client.GetValue<int>(strSQL2, strSQLParams);
        }

        public int GetIdByLabel(string strLabel)
        {
            // The match ignores case because the column is lowered in SQL and the argument in C#,
            // so 'Check' and 'CHECK' find the same row. A null strLabel throws
            // NullReferenceException at ToLower, before any query runs.
            string strSQL2 = "SELECT PaymentMethodId FROM PaymentMethods WHERE LOWER(Label) = ?Label";
            var strSQLParams = new Dictionary<string, object>()
            {
                {"?Label", strLabel.ToLower()}
            };

            return Client.GetValue<int>(strSQL2, strSQLParams);
        }

        internal string GetLabelById(int id)
        {
            string strSQL2 = "SELECT label FROM PaymentMethods WHERE PaymentMethodId = ?id";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?id", id}
            };

            return Client.GetValue<string>(strSQL2, strSQLParams);
        }

        public DataSet GetOthers()
        {
            // Lists only enabled methods flagged as other payment methods, sorted alphabetically,
            // with two labels excluded by name.
            string strSQL = "SELECT PaymentMethodId, Label FROM PaymentMethods WHERE Disabled = 0 AND OtherPaymentMethod = 1 AND Label != 'SecurePayNOW' AND Label != 'Walnut (PN)' ORDER BY Label";
            return Client.GetDataSet(strSQL);
        }

        public bool ExistsOther(string strLabel)
        {
            string strSQL = "SELECT PaymentMethodId FROM PaymentMethods WHERE Label = ?Label AND OtherPaymentMethod = 1";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?Label", strLabel}
            };

            // Returns true when the id found is above zero. The label must also be flagged
            // OtherPaymentMethod, so a label stored only as a credit card gives false.
            return (Client.GetValue<int>(strSQL, strSQLParams) > 0);
        }

        public DataSet GetCreditCards()
        {
            // Enabled credit-card methods, sorted by OrderNum first, with Label breaking ties.
            string strSQL = "SELECT PaymentMethodId, Label FROM PaymentMethods WHERE Disabled = 0 AND CreditCardPaymentMethod = 1 ORDER BY OrderNum, Label";

            return Client.GetDataSet(strSQL);
        }

        public int GetCreditCardId(string strLabel)
        {
            string strSQL = "SELECT PaymentMethodId FROM PaymentMethods WHERE Label = ?Label AND CreditCardPaymentMethod = 1";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?Label", strLabel}
            };

            return Client.GetValue<int>(strSQL, strSQLParams);
        }

        public int Insert(string strLabel, int nOrderNum, bool bDisabled, bool bIsCreditCard, bool bIsOther, bool bIsRefund)
        {
            string strSQL = "INSERT INTO PaymentMethods (Label, OrderNum, Disabled, CreditCardPaymentMethod, OtherPaymentMethod, RefundPaymentMethod) VALUES (?label, ?ordernum, ?disabled, ?CreditCardPaymentMethod, ?OtherPaymentMethod, ?RefundPaymentMethod)";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?label", strLabel},
                {"?ordernum", nOrderNum},
                {"?disabled", bDisabled},
                {"?CreditCardPaymentMethod", bIsCreditCard},
                {"?OtherPaymentMethod", bIsOther},
                {"?RefundPaymentMethod", bIsRefund}
            };

            int nRetVal = Client.Execute(strSQL, strSQLParams);
            //additional update to prevent an error in Dataset history caching staying after table update
            Client.DataSetCaching.Update("PaymentMethods");
            Client.CacheClient?.ClearCache("PaymentMethods");
            return nRetVal;
        }

        /// <summary>
        /// Every column is overwritten, so callers must pass the current values of any fields they
        /// mean to keep.
        /// </summary>
        public void Update(int nPaymentMethodId, string strLabel, int nOrderNum, bool bDisabled, bool bIsCreditCard, bool bIsOther, bool bIsRefund)
        {
            string strSQL = "UPDATE PaymentMethods SET Label=?label, OrderNum=?ordernum, Disabled=?disabled, CreditCardPaymentMethod=?CreditCardPaymentMethod, OtherPaymentMethod=?OtherPaymentMethod, RefundPaymentMethod=?RefundPaymentMethod WHERE PaymentMethodId=?paymentmethodid";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?label", strLabel},
                {"?ordernum", nOrderNum},
                {"?disabled", bDisabled},
                {"?CreditCardPaymentMethod", bIsCreditCard},
                {"?OtherPaymentMethod", bIsOther},
                {"?RefundPaymentMethod", bIsRefund},
                {"?paymentmethodid", nPaymentMethodId}
            };

            Client.Execute(strSQL, strSQLParams);
            Client.DataSetCaching.Update("PaymentMethods");
            Client.CacheClient?.ClearCache("PaymentMethods");
        }

        public int GetIdOrCreateByLabel(string strCCType, string strCCType2, bool bIsOther = true)
        {
            int nRetValue = -1;

            // Ordering by id puts the earliest-created match first when both labels, or duplicate
            // labels, match.
            string strSQL = "SELECT paymentmethodid FROM PaymentMethods WHERE (label=?cctype OR label=?cctype2) ORDER BY PaymentMethodId";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?cctype", strCCType},
                {"?cctype2", strCCType2}
            };

            DataRow row = Client.GetDataRow(strSQL, strSQLParams);

            if (row != null)
                nRetValue = Convert.ToInt32(row["paymentmethodid"]);
            else
            {
                // Rows created here are enabled, not credit cards, not refund methods and have
                // order 0. They are flagged as other only when bIsOther is true.
                nRetValue = Insert(strCCType, 0, false, false, bIsOther, false);
                //additional update to prevent an error in Dataset history caching staying after table update
                Client.DataSetCaching.Update("PaymentMethods");
                Client.CacheClient?.ClearCache("PaymentMethods");
            }


            return nRetValue;
        }

        public DataSet GetRefundMethods(bool bIncludeCreditCard)
        {
            // When ?IncludeCreditCard is false, the IF adds label != 'Credit Card' and drops that
            // row. When it is true, the condition becomes 1=1 and nothing extra is filtered. For
            // example, with false, an enabled refund method labelled Credit Card is left out.
            string strSQL = @"SELECT PaymentMethodId, Label, CreditCardPaymentMethod, OtherPaymentMethod 
                        FROM PaymentMethods 
                        WHERE RefundPaymentMethod = 1 
                            AND Disabled = 0 
                            AND IF(?IncludeCreditCard = 0, label != 'Credit Card', 1=1) 
                        ORDER BY Label";


            var strSQLParams = new Dictionary<string, object>()
            {
                {"?IncludeCreditCard", bIncludeCreditCard }
            };

            return Client.GetDataSet(strSQL, strSQLParams);
        }

        public int GetWalnutPaymentMethodId()
        {
            // Looks up a fixed label through Client.PaymentMethods rather than this instance,
            // passing it as both labels. If it is missing, it is created enabled and flagged
            // neither credit card nor other.
            return Client.PaymentMethods.GetIdByLabel("Walnut (PN)", "Walnut (PN)", false, false, false);
        }
    }
}
