/*
 * Reads and writes gift card history rows. GetForListView turns each row tied to a bill into a
 * display line with the bill name, the patient name, a signed amount, the balance and a text label
 * for the action code. Insert records one event stamped with the database server's time. The two
 * meet in the amount column: Insert stores the amount as given, and the sign is applied only when
 * GetForListView reads it.
 */
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class GiftCardsHistory : DataAccessObject, IGiftCardsHistory
    {
        public DataSet GetForListView(string strGiftCardId)
        {
            // Actions 1, 6 and 7 are listed with the amount negated, so a purchase stored as 25
            // shows as -25.0 while an Add Funds of 25 stays 25. Codes outside 0 to 10 get an empty
            // label, and the raw Action column is returned alongside it. The LEFT JOINs keep
            // history rows whose patient or bill row is missing, with those columns null. Rows
            // with a patientbillid of zero or below are left out.
            StringBuilder sbCommand = new StringBuilder(@"
                            SELECT 
                                gch.GiftCardHistoryId, 
                                gch.date, 
                                pb.billname, 
                                CONCAT(p.lastname, ', ', p.firstname), 
                                IF(gch.Action = 1 OR gch.Action = 6 or gch.Action = 7, gch.amount * -1.0, gch.amount) AS amount,
                                gch.balance,
                                CASE gch.Action
                                    WHEN 0 THEN 'Created'
                                    WHEN 1 THEN 'Purchase'
                                    WHEN 2 THEN 'Add Funds'
                                    WHEN 3 THEN 'Delete'
                                    WHEN 4 THEN 'Activated'
                                    WHEN 5 THEN 'Edited'
                                    WHEN 6 THEN 'Refund'
                                    WHEN 7 THEN 'Refund'
                                    WHEN 8 THEN 'Balance Reduced - Payment Deleted'
                                    WHEN 9 THEN 'Balance Increased - Payment Edited'
                                    WHEN 10 THEN 'Balance Increased - Payment Added'
                                    ELSE ''
                                END As GiftCardActionString,
                                gch.Action
                            FROM giftcardshistory gch
                                LEFT JOIN patients p ON gch.patientid = p.patientid
                                LEFT JOIN patientbills pb ON gch.patientbillid = pb.patientbillid
                            WHERE gch.moneygiftcertificateid = ?strGiftCardID AND gch.patientbillid > 0;");

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?strGiftCardID", strGiftCardId }
            };

            return Client.GetDataSet(sbCommand.ToString(), parameters);
        }

        public Int32 Insert(string strMoneyGiftCerticateId, double dAmount, double dBalance, Int32 nPatientId, Int32 nPatientBillId, Int32 nGiftCardHistoryAction, Int32 nUserId)
        {
            // Date and EntryDate both take NOW() from the database server, so within one row they
            // hold the same time and do not depend on the application machine's clock.
            string strSQL = @"INSERT INTO GiftCardsHistory (MoneyGiftCertificateId, Date, Amount, Balance, PatientId, PatientBillId, Action, UserId, EntryDate) VALUES (?MoneyGiftCerticateId, NOW(), ?Amount, ?Balance, ?PatientId, ?PatientBillId, ?Action, ?UserId, NOW());";

            System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>() {
                { "?MoneyGiftCerticateId", strMoneyGiftCerticateId },
                { "?Amount", dAmount },
                { "?Balance", dBalance },
                { "?PatientId", nPatientId },
                { "?PatientBillId", nPatientBillId },
                { "?Action", nGiftCardHistoryAction },
                { "?UserId", nUserId }
            };

            return Client.Execute(strSQL, parameters);
        }
    }
}
