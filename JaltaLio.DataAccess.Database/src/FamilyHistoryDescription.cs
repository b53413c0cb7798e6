/*
 * Reads and writes the FamilyHistoryDescription lookup table through Client: reads go by id or by
 * label, and writes are an insert, two update overloads and a disable toggle. Each write runs its
 * SQL first, then refreshes the cached "FamilyHistoryDescription" data set and clears the shared
 * cache entry when a cache client is set, so Get() and other cached readers see the change. Get()
 * and every refresh use the same name string, so changing it in one place leaves readers with
 * stale data. Parameters go in a dictionary whose keys must match the ?placeholders in each SQL
 * string exactly.
 */
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
#pragma warning disable 1591
    #region IFamilyHistoryDescription


    #endregion

    /// <summary>
    /// Family history description lookup list; each write refreshes the "FamilyHistoryDescription"
    /// data set and clears the shared cache when one is set.
    /// </summary>
    public class FamilyHistoryDescription : DataAccessObject, IFamilyHistoryDescription
    {
        #region IFamilyHistoryDescription Members

        public DataSet Get()
        {
            // The data set comes from the cache that the write methods below refresh, so it
            // reflects writes made through this class.
            return Client.GetDataSetByName("FamilyHistoryDescription");
        }

        public DataRow GetById(int id)
        {
            // This select leaves out snomed, so callers of GetById cannot read it.
            string strSQL = "SELECT FamilyHistoryDescriptionId, Label, Disabled, SyncToMpn FROM FamilyHistoryDescription WHERE FamilyHistoryDescriptionId = ?Id";
            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?Id"] = id;

            return Client.GetDataRow(strSQL, dicParameterValues);
        }

        public bool ExistsById(int id)
        {
            // COUNT(*) makes this always return one row, so the answer is just "greater than
            // zero".
            string strSQL = "SELECT COUNT(*) FROM FamilyHistoryDescription WHERE FamilyHistoryDescriptionId = ?Id";
            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?Id"] = id;

            return Client.GetValue<int>(strSQL, dicParameterValues) > 0;
        }

        public string GetDescriptionById(int id)
        {
            // The text is split across lines with CRLF and padding, which has no effect on the
            // query; only the label column is read, filtered by id alone.
            string strSQL =
            "SELECT label \r\n" +
            "                            FROM FamilyHistoryDescription\r\n" +
            "                            WHERE familyhistorydescriptionid = ?Id";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?Id"] = id;

            return Client.GetValue<string>(strSQL, dicParameterValues);
        }

        /// <summary>
        /// If more than one row has the same label, only one id comes back.
        /// </summary>
        public int GetIdByDescription(string strDescription)
        {
            string strSQL =
            "SELECT familyhistorydescriptionid\r\n" +
            "                            FROM FamilyHistoryDescription\r\n" +
            "                            WHERE label = ?label";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?label"] = strDescription;

            // The match is on label alone, with no Disabled filter, so a disabled description can
            // still supply the id.
            return Client.GetValue<int>(strSQL, dicParameterValues);
        }

        public int Insert(string strDescription, bool bDisabled, string strSnomed, bool bSyncToMPN)
        {
            // Insert writes all four columns, including snomed, which GetById does not read back.
            string strSQL = "INSERT INTO familyhistorydescription (label, disabled, snomed, synctompn) VALUES (?label, ?bDisabled, ?snomed, ?synctompn)";
            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?label"] = strDescription;
            dicParameterValues["?bDisabled"] = bDisabled;
            dicParameterValues["?snomed"] = strSnomed;
            dicParameterValues["?synctompn"] = bSyncToMPN;
            int nResult = Client.Execute(strSQL, dicParameterValues);

            // The refresh must follow Execute so the reloaded data set includes the new row; the
            // null check below lets inserts work when no cache client is set.
            Client.DataSetCaching.Update("FamilyHistoryDescription");
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("FamilyHistoryDescription");
            }

            // This is Client.Execute's result, not the id of the new row; use GetIdByDescription
            // to look the id up by label.
            return nResult;
        }

        public void Update(int nfamilyhistorydescriptionid, string strlabel, bool bDisabled, string strSnomed, bool bSyncToMPN)
        {
            // This overload also overwrites snomed, so passing null or an empty string replaces
            // any stored code.
            string strSQL = "UPDATE familyhistorydescription SET label=?strlabel, disabled=?bDisabled, snomed = ?snomed, synctompn=?synctompn WHERE familyhistorydescriptionid=?nfamilyhistorydescriptionid";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            // Each key here must equal a placeholder in strSQL, such as "?strlabel"; a mismatch
            // leaves that placeholder unbound.
            dicParameterValues["?nfamilyhistorydescriptionid"] = nfamilyhistorydescriptionid;
            dicParameterValues["?strlabel"] = strlabel;
            dicParameterValues["?bDisabled"] = bDisabled;
            dicParameterValues["?snomed"] = strSnomed;
            dicParameterValues["?synctompn"] = bSyncToMPN;

            Client.Execute(strSQL, dicParameterValues);

            Client.DataSetCaching.Update("FamilyHistoryDescription");
            Client.CacheClient?.ClearCache("FamilyHistoryDescription");
        }

        public void Update(int nfamilyhistorydescriptionid, string strlabel, bool bDisabled, bool bSyncToMPN)
        {
            // This overload leaves snomed out of the SET list, so the stored code stays as it was;
            // use it when the caller has no code to send.
            string strSQL = "UPDATE familyhistorydescription SET label=?strlabel, disabled=?bDisabled, synctompn=?synctompn WHERE familyhistorydescriptionid=?nfamilyhistorydescriptionid";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?nfamilyhistorydescriptionid"] = nfamilyhistorydescriptionid;
            dicParameterValues["?strlabel"] = strlabel;
            dicParameterValues["?bDisabled"] = bDisabled;
            dicParameterValues["?synctompn"] = bSyncToMPN;

            Client.Execute(strSQL, dicParameterValues);

            Client.DataSetCaching.Update("FamilyHistoryDescription");
            Client.CacheClient?.ClearCache("FamilyHistoryDescription");
        }

        /// <summary>
        /// This does not delete anything. It flips Disabled, so a second call enables the row
        /// again.
        /// </summary>
        public void Delete(int nFamilyHistoryDescriptionId)
        {
            // For example, disabled 0 becomes 1, and any nonzero value becomes 0.
            string strSQL = "UPDATE familyhistorydescription SET disabled = (case when disabled = 0 then 1 else 0 end) WHERE familyhistorydescriptionid=?nfamilyhistorydescriptionid";
            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?nfamilyhistorydescriptionid"] = nFamilyHistoryDescriptionId;
            Client.Execute(strSQL, dicParameterValues);

            // The cache is refreshed even though no row is removed, because Disabled changed and
            // cached readers would otherwise still see the old flag.
            Client.DataSetCaching.Update("FamilyHistoryDescription");
            Client.CacheClient?.ClearCache("FamilyHistoryDescription");
        }

        /// <summary>
        /// Runs the same query as GetIdByDescription.
        /// </summary>
        public int GetFamilyHistoryDescriptionIdByDescription(string strDescription)
        {
            string strSQL = "SELECT familyhistorydescriptionid FROM familyhistorydescription WHERE label=?label";
            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?label"] = strDescription;

            return Client.GetValue<int>(strSQL, dicParameterValues);
        }

        #endregion
    }

#pragma warning restore 1591
}
