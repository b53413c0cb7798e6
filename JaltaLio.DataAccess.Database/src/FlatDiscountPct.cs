/*
 * Reads and writes the FlatDiscountPct table of discount percentages, keyed by DiscountPctId. Get
 * loads the whole table by name, and GetDiscountById reads one value. Insert and Update each write
 * one row, then refresh the "FlatDiscountPct" dataset cache and clear the optional cache client.
 */
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
#pragma warning disable 1591


    public class FlatDiscountPct : DataAccessObject, IFlatDiscountPct
    {
        #region IFlatDiscountPct Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("FlatDiscountPct");
        }

        //Gets the discount percentage of a specific flatdiscountpct
        public double GetDiscountById(int id)
        {
            // Selects one column of one row, which Client.GetValue<double> converts. What comes
            // back when no row matches depends on GetValue.
            string strSQL = "SELECT discountpct FROM FlatDiscountPct WHERE discountpctid = ?discountpctid";
            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?discountpctid"] = id;

            return Client.GetValue<double>(strSQL, dicParameterValues);
        }

        /// <summary>
        /// Disabled rows are kept in the table rather than removed, and the flag is stored as
        /// given.
        /// </summary>
        public int Insert(double dDiscountPct, bool bDisabled)
        {
            string strSQL = "INSERT INTO FlatDiscountPct (DiscountPct, Disabled) VALUES (?discountpct,?disabled)";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?discountpct"] = dDiscountPct;
            dicParameterValues["?disabled"] = bDisabled;
            int nResult = Client.Execute(strSQL, dicParameterValues);

            Client.DataSetCaching.Update("FlatDiscountPct");
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("FlatDiscountPct");
            }

            return nResult;
        }

        public void Update(int nFlatDiscountPctId, double dDiscountPct, bool bDisabled)
        {
            // Overwrites both columns of the row whose DiscountPctId matches, the same key that
            // GetDiscountById reads by.
            string strSQL = "UPDATE FlatDiscountPct SET DiscountPct=?discountpct, Disabled=?disabled WHERE DiscountPctId=?flatdiscountpctid";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["discountpct"] = dDiscountPct;
            dicParameterValues["disabled"] = bDisabled;
            dicParameterValues["flatdiscountpctid"] = nFlatDiscountPctId;
            Client.Execute(strSQL, dicParameterValues);

            Client.DataSetCaching.Update("FlatDiscountPct");
            Client.CacheClient?.ClearCache("FlatDiscountPct");
        }

        #endregion
    }
#pragma warning restore 1591
}
