/*
 * Reads and writes RefSourceItems, the child rows tied to a RefSource through RefSourceId, using
 * the inherited Client and ?-named parameters. Items are looked up by the pair of ids, by source
 * and name, by a set of ids under one source, or by item id alone. Most writes run their statement
 * and then refresh the "RefSourceItems" data set and clear the optional cache client.
 * InsertNoCache and UpdateNoCache skip both steps and leave any later refresh to the caller.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace JaltaLio.DataAccess.Database
{
  [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Ignoring this rule due to meldarel code conventions")]
  public class RefSourceItems : DataAccessObject, IRefSourceItems
  {
    public DataSet Get()
    {
      return Client.GetDataSetByName($"{nameof(RefSourceItems)}");
    }

    /// <summary>
    /// Matches on both ids, so an item id paired with the wrong source id finds no row.
    /// </summary>
    public DataRow GetById(int nRefSourceId, int nRefSourceItemId)
    {
      var strQuery = "SELECT * FROM RefSourceItems WHERE RefSourceId = ?RefSourceId AND RefSourceItemId = ?RefSourceItemId";

      var parameters = new Dictionary<string, object>
      {
        { "?RefSourceId", nRefSourceId },
        { "?RefSourceItemId", nRefSourceItemId }
      };

      return Client.GetDataRow(strQuery, parameters);
    }

    /// <summary>
    /// Returns the id of the item with this exact name under the given source. The result for
    /// several matches or none depends on Client's GetValue.
    /// </summary>
    public int GetIdByRefSourceIdAndItemName(int nRefSourceId, string strItemName)
    {
      var strQuery = @"SELECT refsourceitemid 
                            FROM RefSourceItems
                            WHERE RefSourceId = ?RefSourceId AND
                                    ItemName = ?ItemName";

      var parameters = new Dictionary<string, object>
      {
        { "?RefSourceId", nRefSourceId },
        { "?ItemName", strItemName }
      };

      return Client.GetValue<int>(strQuery, parameters);
    }

    /// <summary>
    /// Filters the given item ids down to those stored under this source, dropping ids that belong
    /// to another source or do not exist. Example: source 3 owning items 10 and 11, with input {10,
    /// 12}, gives [10].
    /// </summary>
    public List<int> GetIdsByIds(int nRefSourceId, IEnumerable<int> itemIds)
    {
      var strQuery = @"SELECT RefSourceItemId FROM RefSourceItems WHERE RefSourceId = ?RefSourceId AND RefSourceItemId IN (??ItemIds)";

      var parameters = new Dictionary<string, object>
      {
        { "?RefSourceId", nRefSourceId },
        { "??ItemIds", itemIds }
      };

      return Client.GetList<int>(strQuery, parameters);
    }

    /// <summary>
    /// Looks the item up by its id alone, without checking which source it belongs to.
    /// </summary>
    public string GetNameById(int nId)
    {
      var strQuery = @"SELECT ItemName FROM RefSourceItems WHERE RefSourceItemId = ?RefSourceItemId";

      var parameters = new Dictionary<string, object>
      {
        { "?RefSourceItemId", nId }
      };

      return Client.GetValue<string>(strQuery, parameters);
    }

    /// <summary>
    /// Stores the mkt contact id and conversation together with the item, then refreshes both
    /// caches. Returns Execute's result unchanged.
    /// </summary>
    public int Insert(int nRefSourceId, string strItemName, int nOrderNum, bool bDisabled, int contactId, string conversation)
    {
      var strQuery = "INSERT INTO RefSourceItems (RefSourceId, ItemName, OrderNum, Disabled, mktContactId, mktConversation) VALUES (?refsourceid,?itemname,?ordernum,?disabled, ?mktContactId, ?mktConversation)";

      var parameters = new Dictionary<string, object>
      {
        { "?refsourceid", nRefSourceId },
        { "?itemname", strItemName },
        { "?ordernum", nOrderNum },
        { "?disabled", bDisabled },
        { "?mktContactId", contactId},
        { "?mktConversation", conversation}
      };

      var nRes = Client.Execute(strQuery, parameters);

      Client.DataSetCaching.Update("RefSourceItems");
      Client.CacheClient?.ClearCache("RefSourceItems");
      return nRes;
    }

    /// <summary>
    /// Sets every editable column except RefSourceId, so an item cannot move to another source
    /// through this method.
    /// </summary>
    public void Update(int nRefSourceItemId, string strItemName, int nOrderNum, bool bDisabled, int contactId, string conversation)
    {
      var strQuery = "UPDATE RefSourceItems SET ItemName=?itemname, OrderNum=?ordernum, Disabled=?disabled, mktContactId=?mktContactId, mktConversation=?mktConversation WHERE RefSourceItemId=?refsourceitemid";

      var parameters = new Dictionary<string, object>
      {
        { "?itemname", strItemName },
        { "?ordernum", nOrderNum },
        { "?disabled", bDisabled },
        {"?mktContactId",contactId },
        {"?mktConversation", conversation },
        { "?refsourceitemid", nRefSourceItemId }

      };

      Client.Execute(strQuery, parameters);

      Client.DataSetCaching.Update("RefSourceItems");
      Client.CacheClient?.ClearCache("RefSourceItems");
    }

    /// <summary>
    /// Uses the same reset-then-flag pattern as RefSource: every item loses SyncToRamp, then only
    /// the listed item ids get it back. A null or empty list leaves no item flagged.
    /// </summary>
    public void UpdateAsSyncedToRamp(List<int> lstIds)
    {
      var strQuery = "UPDATE RefSourceItems SET SyncToRamp = ?SyncToRamp";

      var parameters = new Dictionary<string, object>
      {
        { "?SyncToRamp", false }
      };

      Client.Execute(strQuery, parameters);

      if (lstIds != null && lstIds.Count > 0)
      {
        strQuery = "UPDATE RefSourceItems SET SyncToRamp = ?SyncToRamp WHERE RefSourceItemId IN(??Ids)";

        parameters = new Dictionary<string, object>
        {
          { "?SyncToRamp", true },
          { "??Ids", lstIds }
        };

        Client.Execute(strQuery, parameters);
      }

      Client.DataSetCaching.Update("RefSourceItems");
      Client.CacheClient?.ClearCache("RefSourceItems");
    }

    /// <summary>
    /// Runs the same statement as Insert but calls neither DataSetCaching nor CacheClient.
    /// </summary>
    public int InsertNoCache(int nRefSourceId, string strItemName, int nOrderNum, bool bDisabled, int contactId, string conversation)
    {
      var strQuery = "INSERT INTO RefSourceItems (RefSourceId, ItemName, OrderNum, Disabled, mktContactId, mktConversation) VALUES (?refsourceid,?itemname,?ordernum,?disabled, ?mktContactId, ?mktConversation)";

      var parameters = new Dictionary<string, object>
      {
        { "?refsourceid", nRefSourceId },
        { "?itemname", strItemName },
        { "?ordernum", nOrderNum },
        { "?disabled", bDisabled },
        { "?mktContactId", contactId},
        { "?mktConversation", conversation}
      };

      return Client.Execute(strQuery, parameters);
    }

    /// <summary>
    /// Writes only ItemName and Disabled, so OrderNum and the mkt columns keep their values. No
    /// cache is refreshed.
    /// </summary>
    public void UpdateNoCache(int nRefSourceItemId, string strItemName, bool bDisabled)
    {
      var strQuery = "UPDATE RefSourceItems SET ItemName=?itemname, Disabled=?disabled  WHERE RefSourceItemId=?refsourceitemid";

      var parameters = new Dictionary<string, object>
      {
        { "?itemname", strItemName },
        { "?disabled", bDisabled },
        { "?refsourceitemid", nRefSourceItemId }

      };

      Client.Execute(strQuery, parameters);
    }

    /// <summary>
    /// Disables every item of the given source except the listed ones. Items already disabled stay
    /// disabled, and listed items are not re-enabled. Example: source 5 with items 1, 2 and 3 and
    /// the list {2} disables items 1 and 3. The list must not be null, because Count is read before
    /// anything runs.
    /// </summary>
    public void DisableNotIn(int referralSourceId, List<int> updatedReferralSourceIds)
    {
      string strQuery = "UPDATE RefSourceItems SET disabled = 1 WHERE RefSourceId = ?nRefSourceId";
      // The NOT IN clause is added only for a non-empty list, which avoids an empty "NOT IN ()".
      // With no ids the update covers the whole source, while the unused list parameter is still
      // passed below.
      if (updatedReferralSourceIds.Count > 0)
      {
        strQuery += " AND RefSourceItemId NOT IN (??nRefSourceItemIds)";
      }

      var parameters = new Dictionary<string, object>
      {
        { "?nRefSourceId", referralSourceId },
        { "??nRefSourceItemIds", updatedReferralSourceIds }
      };

      Client.Execute(strQuery, parameters);

      Client.DataSetCaching.Update("RefSourceItems");
      Client.CacheClient?.ClearCache("RefSourceItems");
    }
  }
}
