/*
 * Tracks cash drawers per machine: opening one with a balance, moving its running balance with
 * each payment, and closing it. Status 1 marks an open drawer and UpdateClose sets it to 0, which
 * takes it out of GetIdByStatus, since that lookup only accepts status above zero. Update reads
 * the stored running balance through the private GetRunningBalanceById, computes the new value in
 * C#, and writes it back. Insert, Update and UpdateClose each refresh the "CashDrawer" data set
 * and clear its cache entry.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class CashDrawer : DataAccessObject, ICashDrawer
    {
        public DataRow GetById(int nCashDrawerId)
        {
            string strSql = "SELECT * FROM cashdrawer WHERE cashdrawerid = ?cashdrawerid";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?cashdrawerid", nCashDrawerId}
            };

            return Client.GetDataRow(strSql, dictionaryParams);
        }

        public int GetIdByStatus(bool bAutoCloseCashDrawer, string strMachineName)
        {
            // With auto close, only a drawer dated today counts; the newest matching cashdrawerid
            // wins because of the descending order and LIMIT 1.
            string strSql =
                "SELECT cashdrawerid FROM cashdrawer WHERE DATE(cashdrawerdate) = CURDATE() AND machinename = ?machinename AND status > 0 ORDER BY cashdrawerid DESC LIMIT 1";
            
            // Without auto close, any open cash drawer of the machine is found, not only today's.
            if (!bAutoCloseCashDrawer)
                strSql = "SELECT cashdrawerid FROM cashdrawer WHERE machinename = ?machinename AND status > 0 ORDER BY cashdrawerid DESC LIMIT 1";


            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?machinename", strMachineName}
            };

            return Client.GetValue<int>(strSql, dictionaryParams);
        }

        public int Insert(string strCashOpen, string strMachineName)
        {
            // Open date and drawer date come from the database clock, not the machine's, and
            // status starts at 1.
            string strSql =
                @"INSERT INTO cashdrawer (cashdraweropendate, openbalance, runningbalance, openuserid, status, cashdrawerdate, machinename) VALUES (NOW(), ?openbalance, ?runningbalance, ?openuserid, ?status, CURDATE(), ?machinename)";


            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?openbalance", strCashOpen.Replace("$", "") },
                {"?runningbalance", strCashOpen.Replace("$", "") },
                {"?openuserid", Client.LoggedUserId },
                {"?status", 1},
                {"?machinename", strMachineName},
            };

            int rowId = Client.Execute(strSql, dictionaryParams);

            Client.DataSetCaching.Update("CashDrawer");
            Client.CacheClient?.ClearCache("CashDrawer");

            return rowId;
        }

        /// <summary>
        /// A type of 1 adds the payment and takes off the cash back; any other type subtracts the
        /// payment and ignores dCashBack. Example: balance 100, type 1, payment 50, cash back 20
        /// gives 130; balance 100, type 2, payment 30 gives 70.
        /// </summary>
        public void Update(int nCashDrawerId, int nType, double dPaymentAmount, double dCashBack)
        {
            double dTempRunningBalance = 0.0;
            // The new balance is built from the stored value, so this read must come before the
            // UPDATE below.
            double dAmount = this.GetRunningBalanceById(nCashDrawerId);
            if (nType == 1)
            {
                dTempRunningBalance = dAmount + dPaymentAmount - dCashBack;
            }
            else
            {
                dTempRunningBalance = dAmount - dPaymentAmount;
            }

            string strSql = "UPDATE cashdrawer SET runningbalance=?runningbalance WHERE cashdrawer.cashdrawerid=?cashdrawerid";


            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?runningbalance", dTempRunningBalance },
                {"?cashdrawerid", nCashDrawerId },
            };

            Client.Execute(strSql, dictionaryParams);

            Client.DataSetCaching.Update("CashDrawer");
            Client.CacheClient?.ClearCache("CashDrawer");
        }

        public void UpdateClose(int nCashDrawerId, string strCloseAmount, string strAdjustAmount)
        {
            // Sets status to 0, which stops GetIdByStatus from returning this drawer afterwards.
            string strSql =
                @"UPDATE cashdrawer SET cashdrawerclosedate=NOW(), closebalance=?closebalance, closeduserid=?userid, adjustmentamount=?adjust, status=0 WHERE cashdrawer.cashdrawerid=?cashdrawerid";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?closebalance", System.Convert.ToDouble(strCloseAmount) },
                {"?adjust", System.Convert.ToDouble(strAdjustAmount) },
                {"?userid", Client.LoggedUserId },
                {"?cashdrawerid", nCashDrawerId },
            };

            Client.Execute(strSql, dictionaryParams);

            Client.DataSetCaching.Update("CashDrawer");
            Client.CacheClient?.ClearCache("CashDrawer");
        }

        /// <summary>
        /// Supplies the base value for Update's balance arithmetic.
        /// </summary>
        private double GetRunningBalanceById(int nCashDrawerId)
        {
            string strSql = "SELECT cd.runningbalance FROM cashdrawer as cd WHERE cd.cashdrawerid=?cashdrawerid";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?cashdrawerid", nCashDrawerId },
            };

            return Client.GetValue<double>(strSql, dictionaryParams);
        }
    }
}
