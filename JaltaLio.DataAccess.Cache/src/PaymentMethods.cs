/*
 * Answers payment method questions from cached rows as extension methods on IPaymentMethods: flag
 * checks, id lookups, and filtered, sorted DataSets for list views and combo boxes built by
 * projecting rows into anonymous objects passed to ToDataSet. The GetIdFor helpers funnel into
 * GetIdByLabel, which looks a label up through GetByLabel and, when it is missing, calls Insert on
 * the same object and returns that result, so these lookups can write as well as read. Most
 * filters drop rows flagged Disabled, and several exclude fixed labels by exact, case-sensitive
 * comparison. Column names are spelled in mixed case, which DataRow name lookup tolerates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.Web;

namespace JaltaLio.DataAccess.Cache
{
    public static class PaymentMethods
    {
        /// <summary>
        /// True only when some row has exactly this label and is both flagged as a refund method
        /// and not disabled; a disabled refund row gives false.
        /// </summary>
        public static bool IsRefundByLabel(this IPaymentMethods obj,string strLabel)
        {
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                                         .Where(row => Convert.ToString(row["Label"]) == strLabel
                                                    && Convert.ToBoolean(row["RefundPaymentMethod"]) == true
                                                    && Convert.ToBoolean(row["Disabled"]) == false)
                select row).Any();

            //-------------------------------------------------------------
        }

        /// <summary>
        /// Passes the label twice because GetByLabel matches either of two spellings. The credit
        /// card, disabled and other flags are all false here, and they only matter if the row must
        /// be inserted.
        /// </summary>
        public static int GetIdForCredit(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return obj.GetIdByLabel("Credit", "Credit", false, false, false);
            //---------------------------------------------
        }

        public static int GetIdForGiftCard(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return obj.GetIdByLabel("Gift Card", "Gift Card", false, false, false);
            //---------------------------------------------
        }

        public static int GetIdForSecurePayNow(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return obj.GetIdByLabel("SecurePayNOW", "SecurePayNOW", false, false, false);
            //---------------------------------------------
        }

        public static int GetIdForOnlinePayment(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return obj.GetIdByLabel("Online Payment", "Online Payment", false, false, false);
            //---------------------------------------------
        }

        public static int GetIdForCareCredit(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return obj.GetIdByLabel("CareCredit", "CareCredit", false, false, false);
            //---------------------------------------------
        }

        public static int GetIdForCherry(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return obj.GetIdByLabel("Cherry", "Cherry", false, false, false);
            //---------------------------------------------
        }

        /// <summary>
        /// Unlike the other helpers, this passes true for the disabled flag, so a Forfeit row
        /// created here through Insert is disabled; an existing row is returned whatever its flag.
        /// </summary>
        public static int GetIdForForfeit(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return obj.GetIdByLabel("Forfeit", "Forfeit",false,true,false);
            //---------------------------------------------
        }

        public static int GetIdForWalnut(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return obj.GetIdByLabel("Walnut (PN)", "Walnut (PN)", false, false, false);
            //---------------------------------------------
        }

        /// <summary>
        /// The defaults differ from the GetIdFor helpers: with only labels given, bIsOther is true.
        /// A found row's id is returned as is, even if disabled. Otherwise Insert receives the
        /// first label, 0, the disabled, credit card and other flags in that order, and false.
        /// </summary>
        public static int GetIdByLabel(this IPaymentMethods obj, string strCCType, string strCCType2,bool bCreditCard = false,bool bDisabled = false,bool bIsOther = true)
        {
            //---------------------------------------------
            var data = GetByLabel(obj, strCCType, strCCType2);
            if (data != null)
            {
                return Convert.ToInt32(data["paymentmethodid"]);
            }
            return obj.Insert(strCCType, 0, bDisabled, bCreditCard, bIsOther, false);

            //---------------------------------------------
        }

        /// <summary>
        /// Either label may match. Ordering by PaymentMethodId makes the lowest id win when both
        /// spellings or duplicates exist; for example, rows 7 and 3 both labelled Credit give row
        /// 3. Disabled rows are not filtered out.
        /// </summary>
        public static DataRow GetByLabel(this IPaymentMethods obj, string strCCType, string strCCType2)
        {
            //-------------------------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => Convert.ToString(row["label"]) == strCCType
                                  || Convert.ToString(row["label"]) == strCCType2)
                    .OrderBy(row=>row["PaymentMethodId"])
                select row).FirstOrDefault();
            //-------------------------------------------------------------
        }

        /// <summary>
        /// A row counts as credit card when its CreditCardPaymentMethod flag is set or, regardless
        /// of that flag, its label is exactly SecurePayNOW. An unknown id gives false, and disabled
        /// rows are not excluded.
        /// </summary>
        public static bool IsCreditCardType(this IPaymentMethods obj, int nPaymentMethodId)
        {
            //---------------------------------------------
            var data = (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => Convert.ToInt32(row["PaymentMethodId"]) == nPaymentMethodId
                                    && (Convert.ToBoolean(row["CreditCardPaymentMethod"]) || Convert.ToString(row["Label"]) == "SecurePayNOW")
                    )
                select row).FirstOrDefault();
            if (data != null)
            {
                return true;
            }
            return false;
            //---------------------------------------------
        }

        /// <summary>
        /// With bShowDisabled true every row is kept; with false only enabled ones are. Rows sort
        /// by the raw OrderNum value, then by label, and OrderNum is emitted as a string.
        /// </summary>
        public static DataSet GetForListView(this IPaymentMethods obj,bool bShowDisabled)
        {
            //---------------------------------------------
            return (
                from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => bShowDisabled ? true : Convert.ToBoolean(row["Disabled"]) == false)
                    .OrderBy(row => row["OrderNum"])
                    .ThenBy(row => row["Label"])
                select new
                {
                    Id = Convert.ToInt32(row["paymentmethodid"]),
                    Name = Convert.ToString(row["label"]),
                    OrderNum = Convert.ToString(row["OrderNum"]),
                    Disabled = Convert.ToBoolean(row["disabled"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }

        /// <summary>
        /// This overload lists only enabled rows, sorted by label, and prefixes other methods; for
        /// example, an OtherPaymentMethod row labelled Check shows as Other - Check. Id and Name
        /// are its only columns.
        /// </summary>
        public static DataSet GetForListView(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                                         .Where(row=>!Convert.ToBoolean(row["Disabled"]))
                                         .OrderBy(row=>row["label"])
                select new
                {
                    Id = Convert.ToInt32(row["PaymentMethodID"]),
                    Name = Convert.ToBoolean(row["OtherPaymentMethod"]) ? $"Other - {Convert.ToString(row["label"])}" : Convert.ToString(row["label"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }

        /// <summary>
        /// Get Payment Methods For Combo
        /// </summary>
        public static DataSet GetForComboBox(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => !Convert.ToBoolean(row["Disabled"]))
                    .OrderBy(row => row["OrderNum"])
                    .ThenBy(row=>row["Label"])
                select new
                {
                    Id = Convert.ToInt32(row["paymentmethodid"]),
                    Name = Convert.ToString(row["label"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }

        /// <summary>
        /// Get Payment Methods For Combo Credit Card Allowed
        /// </summary>
        public static DataSet GetForComboBoxCreditCardType(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => !Convert.ToBoolean(row["Disabled"])
                    && Convert.ToBoolean(row["CreditCardPaymentMethod"]))
                    .OrderBy(row => row["OrderNum"])
                    .ThenBy(row => row["Label"])
                select new
                {
                    // Only the CreditCardPaymentMethod flag decides membership here, so a
                    // SecurePayNOW row appears only if flagged, unlike in IsCreditCardType.
                    Id = Convert.ToInt32(row["paymentmethodid"]),
                    Name = Convert.ToString(row["label"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }

        /// <summary>
        /// Get Payment Methods For Combo Other Type Only
        /// </summary>
        public static DataSet GetForComboBoxOtherType(this IPaymentMethods obj)
        {
            //---------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => !Convert.ToBoolean(row["Disabled"])
                    && Convert.ToBoolean(row["OtherPaymentMethod"])
                    && Convert.ToString(row["label"]) != "SecurePayNOW"
                    && Convert.ToString(row["label"]) != "Walnut (PN)"
                    )
                    .OrderBy(row => row["Label"])
                select new
                {
                    // SecurePayNOW and Walnut (PN) are left out even when flagged as other
                    // methods, and ordering is by label alone rather than by OrderNum.
                    Id = Convert.ToInt32(row["paymentmethodid"]),
                    Name = Convert.ToString(row["label"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }

        /// <summary>
        /// Rows must be enabled refund methods, and Walnut (PN) is always excluded. The label
        /// filter then follows the two flags: with bCloverRefund true, only the Credit Card row
        /// survives and bIsCreditCardAllowed is ignored. With both flags false, every label except
        /// Credit Card is kept. With only bIsCreditCardAllowed true, there is no label restriction.
        /// </summary>
        public static DataSet GetForComboBoxRefundType(this IPaymentMethods obj, bool bCloverRefund, bool bIsCreditCardAllowed)
        {
            //---------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => !Convert.ToBoolean(row["Disabled"])
                                  && Convert.ToBoolean(row["RefundPaymentMethod"])
                                  && ( bCloverRefund ? Convert.ToString(row["label"]) == "Credit Card" : (!bIsCreditCardAllowed ? Convert.ToString(row["label"]) != "Credit Card" : true) )
                                  && Convert.ToString(row["label"]) != "Walnut (PN)")
                    .OrderBy(row => row["Label"])
                select new
                {
                    Id = Convert.ToInt32(row["paymentmethodid"]),
                    Name = Convert.ToString(row["label"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }

        public static DataSet GetForComboBoxCancelPatientMembershipPlan(this IPaymentMethods obj)
        {
            // These labels are excluded by exact, case-sensitive match. Rows must also be enabled,
            // be refund methods and not be flagged as credit card.
            string[]arrayLabels = { "Credit Card", "Award Points", "Gift Card","Batch" };

            //---------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => !Convert.ToBoolean(row["Disabled"]) 
                                  && !Convert.ToBoolean(row["CreditCardPaymentMethod"])
                                  && Convert.ToBoolean(row["RefundPaymentMethod"])
                                  && !arrayLabels.Contains(Convert.ToString(row["Label"]))
                           )
                    .OrderBy(row => row["Label"])
                select new
                {
                    Id = Convert.ToInt32(row["paymentmethodid"]),
                    Name = Convert.ToString(row["label"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }

        /// <summary>
        /// Returns an empty string when the id is not in the cache.
        /// </summary>
        public static string GetLabelById(this IPaymentMethods obj, int id)
        {
            //---------------------------------------------
            var row = obj.GetById(id);
            if (row != null)
            {
               return Convert.ToString(row["label"]);
            }
            return "";
            //---------------------------------------------
        }

        public static DataRow GetById(this IPaymentMethods obj, int id)
        {
            var dt = DataAccessCacheObject.GetCacheDataTable(obj);
            // Find uses the cached table's primary key; a missing or empty table yields null.
            if (dt != null && dt.Rows.Count>0)
            {
                return dt.Rows.Find(id);
            }
            return null;
        }

        /// <summary>
        /// Ids absent from the cache or belonging to disabled rows are skipped silently, rows keep
        /// cache order, and Id is emitted as a string rather than an int.
        /// </summary>
        public static DataSet GetByIds(this IPaymentMethods obj, List<int> nIds)
        {
            //---------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => !Convert.ToBoolean(row["Disabled"])
                        && nIds.Contains(Convert.ToInt32(row["PaymentMethodID"])))
                select new
                {
                    Id = Convert.ToString(row["PaymentMethodID"]),
                    Name = Convert.ToBoolean(row["OtherPaymentMethod"]) ? $"Other - {Convert.ToString(row["LABEL"])}" : Convert.ToString(row["LABEL"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }
    }
}
