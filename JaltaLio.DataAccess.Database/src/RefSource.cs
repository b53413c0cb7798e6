/*
 * Reads and writes rows of the RefSource table through the inherited Client, passing values as
 * ?-prefixed named parameters in a dictionary. Lookups hand back a DataSet, DataRow, single value
 * or DataTable straight from Client, and GetTypeById and GetLabelById build on GetById, falling
 * back to 0 or an empty string when no row comes back. After running its statement, every write
 * method calls DataSetCaching.Update and then CacheClient.ClearCache for "RefSource", so readers
 * of the named data set see the change. CacheClient may be absent, hence the null-conditional
 * call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace JaltaLio.DataAccess.Database
{
  [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Ignoring this rule due to meldarel code conventions")]
  public class RefSource : DataAccessObject, IRefSource
  {
    /// <summary>
    /// Keyed by nameof, which yields "RefSource", the same name the write methods refresh after
    /// each change.
    /// </summary>
    public DataSet Get()
    {
      return Client.GetDataSetByName($"{nameof(RefSource)}");
    }

    /// <summary>
    /// GetTypeById and GetLabelById treat a null result from this method as "not found".
    /// </summary>
    public DataRow GetById(int nRefSourceId)
    {
      var strQuery = @"SELECT * FROM RefSource WHERE refsourceid = ?refsourceid";

      var parameters = new Dictionary<string, object>
      {
        { "?refsourceid", nRefSourceId }
      };

      return Client.GetDataRow(strQuery, parameters);
    }

    public int GetIdByLabel(string strLabel)
    {
      var strQuery = @"SELECT refsourceid 
                            FROM RefSource
                            WHERE Label = ?Label";

      var parameters = new Dictionary<string, object>
      {
        { "?Label", strLabel }
      };

      // GetValue<int> reads a single scalar. If several rows share a label, or none match, the
      // result is whatever Client returns for that case.
      return Client.GetValue<int>(strQuery, parameters);
    }

    public bool ExistsById(int nRefSourceId)
    {
      var strQuery = @"SELECT COUNT(*) FROM RefSource WHERE RefSourceId = ?nRefSourceId";

      var parameters = new Dictionary<string, object>
      {
        { "?nRefSourceId", nRefSourceId }
      };
      // COUNT(*) always yields exactly one row, so any match gives a count above zero and returns
      // true.
      return Client.GetValue<int>(strQuery, parameters) > 0;
    }

    public int Insert(string strLabel, string strDesc, int nReferralType, bool bDisabled)
    {
      var strQuery = "INSERT INTO RefSource (Label, Description, RefSourceType, Disabled) VALUES (?label,?description,?refsourcetype,?disabled)";

      var parameters = new Dictionary<string, object>
      {
        { "?label", strLabel },
        { "?description", strDesc },
        { "?refsourcetype", nReferralType },
        { "?disabled", bDisabled }
      };
      // Execute's result is returned unchanged. If Execute throws, the exception skips the two
      // cache calls below.
      var nRes = Client.Execute(strQuery, parameters);

      Client.DataSetCaching.Update("RefSource");
      Client.CacheClient?.ClearCache("RefSource");
      return nRes;
    }

    /// <summary>
    /// Overwrites all four editable columns. An id with no row changes nothing, yet the caches are
    /// still refreshed.
    /// </summary>
    public void Update(int nRefSourceId, string strLabel, string strDesc, int nReferralType, bool bDisabled)
    {
      var strQuery = "UPDATE RefSource SET Label=?label, Description=?description, RefSourceType=?refsourcetype, Disabled=?disabled WHERE RefSourceId=?refsourceid";

      var parameters = new Dictionary<string, object>
      {
        { "?label", strLabel },
        { "?description", strDesc },
        { "?refsourcetype", nReferralType },
        { "?disabled", bDisabled },
        { "?refsourceid", nRefSourceId },
      };

      Client.Execute(strQuery, parameters);

      Client.DataSetCaching.Update("RefSource");
      Client.CacheClient?.ClearCache("RefSource");
    }

    /// <summary>
    /// Same as the five-argument Update, except the Description column keeps its stored value.
    /// </summary>
    public void Update(int nRefSourceId, string strLabel, int nReferralType, bool bDisabled)
    {
      var strQuery = "UPDATE RefSource SET Label=?label, RefSourceType=?refsourcetype, Disabled=?disabled WHERE RefSourceId=?refsourceid";

      var parameters = new Dictionary<string, object>
      {
        { "?label", strLabel },
        { "?refsourcetype", nReferralType },
        { "?disabled", bDisabled },
        { "?refsourceid", nRefSourceId },
      };

      Client.Execute(strQuery, parameters);

      Client.DataSetCaching.Update("RefSource");
      Client.CacheClient?.ClearCache("RefSource");
    }

    /// <summary>
    /// Works in two steps: first clears SyncToRamp on every row of the table, then sets it only on
    /// the listed ids, so afterwards exactly the listed rows are flagged. With a null or empty
    /// list, the table ends with no row flagged. The two statements run as separate Execute calls.
    /// </summary>
    public void UpdateAsSyncedToRamp(List<int> lstIds)
    {
      var strQuery = "UPDATE RefSource SET SyncToRamp = ?SyncToRamp";

      var parameters = new Dictionary<string, object>
      {
        { "?SyncToRamp", false }
      };

      Client.Execute(strQuery, parameters);

      if (lstIds != null && lstIds.Count > 0)
      {
        // The ??-prefixed key is given the whole list for the IN clause, unlike the single-value
        // ?-prefixed keys.
        strQuery = "UPDATE RefSource SET SyncToRamp = ?SyncToRamp WHERE RefSourceId IN(??Ids)";

        parameters = new Dictionary<string, object>
        {
          { "?SyncToRamp", true },
          { "??Ids", lstIds }
        };

        Client.Execute(strQuery, parameters);
      }

      Client.DataSetCaching.Update("RefSource");
      Client.CacheClient?.ClearCache("RefSource");
    }


    /// <summary>
    /// Returns 0 when GetById finds no row, so 0 also stands for "not found".
    /// </summary>
    public int GetTypeById(int id)
    {
      var row = GetById(id);
      if (row != null)
      {
        return Convert.ToInt32(row["refsourcetype"]);
      }
      return 0;
    }
    public string GetLabelById(int id)
    {
      var row = GetById(id);
      if (row != null)
      {
        // Convert.ToString turns a DBNull label into an empty string, so a missing row and a null
        // label both give "".
        return Convert.ToString(row["Label"]);
      }
      return "";
    }

    /// <summary>
    /// Builds one flat list from both tables, limited to sources of type 4 or 5. A flagged source
    /// appears with RefSourceItemId 0 and its own label. A flagged item appears with its real item
    /// id and the name "Label - ItemName", whether or not its source is flagged. Example: source
    /// "Web" with flagged item "Ads" gives (id, itemId, "Web - Ads"), plus (id, 0, "Web") if the
    /// source is flagged too. The outer query sorts the union by Name.
    /// </summary>
    public DataTable GetSyncedToRamp()
    {
      var strQuery = @"
            SELECT * FROM
            (
                SELECT r.RefSourceId AS RefSourceId, 0 AS RefSourceItemId, r.Label AS Name
                FROM RefSource AS r
                WHERE r.SyncToRamp = 1 AND r.RefSourceType IN(4,5)

                UNION ALL

                SELECT r.RefSourceId AS RefSourceId, i.RefSourceItemId AS RefSourceItemId, CONCAT(r.Label, ' - ', i.ItemName) AS Name
                FROM RefSource AS r
                INNER JOIN RefSourceItems AS i ON(i.RefSourceId = r.RefSourceId)
                WHERE i.SyncToRamp = 1 AND r.RefSourceType IN(4,5)
            ) AS Table1
            ORDER BY Name
            ";

      return Client.GetDataTable(strQuery);
    }
  }
}
