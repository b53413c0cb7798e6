/*
 * Reads and maintains the PaymentTypes lookup table, including whether a type is sent over HL7 and
 * its HL7 code. Get serves the cached named data set, GetIdByLabel queries by exact label, and
 * GetIdOrCreateByLabel returns an existing id or inserts a new row. Insert and Update both refresh
 * that cached data set and clear the optional cache client afterwards, so Get reflects the write.
 */
using System;
using System.Collections.Generic;
using System.Data;


using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public class PaymentTypes : DataAccessObject, IPaymentTypes, IDataAccessCacheObject
    {
        public PaymentTypes() { }

        public DataSet Get()
        {
            return Client.GetDataSetByName("PaymentTypes");
        }

        public int GetIdByLabel(string strLabel)
        {
            // The \r\n breaks only format the SQL text; the query is the same as it would be on
            // one line.
            var strSQL = "SELECT PaymentTypeId \r\n" +
                             "FROM PaymentTypes\r\n" +
                            "WHERE Label = ?Label";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?Label", strLabel }
            };

            return Client.GetValue<int>(strSQL, strSQLParams);
        }

        public int Insert(string strLabel, int nOrderNum, bool bDisabled, bool SendHL7, string CodeHL7)
        {
            string strSQL = "INSERT INTO PaymentTypes (Label, OrderNum, Disabled, SendHL7, CodeHL7) VALUES (?label, ?ordernum, ?disabled, ?SendHL7, ?CodeHL7)";

            // Like the other methods here, these keys carry the leading '?' so they bind
            // to the ?-prefixed placeholders above.
            var insertParams = new Dictionary<string, object>()
            {
                {"?label", strLabel},
                {"?ordernum", nOrderNum},
                {"?disabled", bDisabled},
                {"?SendHL7", SendHL7},
                {"?CodeHL7", CodeHL7},
            };

            int nRetVal = Client.Execute(strSQL, insertParams);
            //additional update to prevent an error in Dataset history caching staying after table update
            Client.DataSetCaching.Update("PaymentTypes");
            Client.CacheClient?.ClearCache("PaymentTypes");
            return nRetVal;
        }

        public void Update(int nPaymentTypeId, string strLabel, int nOrderNum, bool bDisabled, bool SendHL7, string CodeHL7)
        {
            // All five columns are overwritten from the arguments. Parameters bind by name, so
            // their order in the dictionary need not match the SQL.
            string strSQL = "UPDATE PaymentTypes SET Label=?label, OrderNum=?ordernum, Disabled=?disabled, SendHL7 = ?SendHL7, CodeHL7 = ?CodeHL7 WHERE PaymentTypeId=?paymenttypeid";


            var strSQLParams = new Dictionary<string, object>()
            {
                {"?label", strLabel},
                {"?ordernum", nOrderNum},
                {"?disabled", bDisabled},
                {"?paymenttypeid", nPaymentTypeId},
                {"?SendHL7", SendHL7},
                {"?CodeHL7", CodeHL7},
            };

            Client.Execute(strSQL, strSQLParams);
            Client.DataSetCaching.Update("PaymentTypes");
            Client.CacheClient?.ClearCache("PaymentTypes");
        }

        public int GetIdOrCreateByLabel(string strLabel)
        {
            int nRetValue = -1;

            string strSQL = "SELECT PaymentTypeId FROM PaymentTypes WHERE Label=?label";

            var strSQLParams = new Dictionary<string, object>()
            {
                {"?label", strLabel}
            };

            DataRow row = Client.GetDataRow(strSQL, strSQLParams);
            // The id is read from the column by name and converted with Convert.ToInt32, which
            // accepts whichever integer type the provider returns.
            if (row != null)
                nRetValue = Convert.ToInt32(row["PaymentTypeId"]);
            else
            {
                // A type created here starts disabled, with order 0, SendHL7 false and an empty
                // HL7 code. The value Insert returns is used as the id.
                nRetValue = Insert(strLabel, 0, true, false, "");
                //additional update to prevent an error in Dataset history caching staying after table update
                Client.DataSetCaching.Update("PaymentTypes");
                Client.CacheClient?.ClearCache("PaymentTypes");
            }

            return nRetValue;
        }
    }
}
