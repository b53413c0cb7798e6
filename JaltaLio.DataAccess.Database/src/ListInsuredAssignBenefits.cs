/*
 * Serves a shared lookup table of insured assign benefit entries, each row holding a code, a
 * description and a Disabled flag. Single values and rows are read by ID or by code, and lists
 * come whole, as a count, as an in-memory page or as a page of recently updated rows. Every query
 * names the table through the {SharedTablesPrefix} token, which Client resolves, and each write is
 * followed by a refresh of the shared data set cache and a clear of the cache client entry.
 */
namespace JaltaLio.DataAccess.Database
{
  using MySql.Data.MySqlClient;
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;

  public class ListInsuredAssignBenefits : DataAccessObject, IListInsuredAssignBenefits
  {
    public DataSet Get()
    {
      return Client.GetDataSetByName("{SharedTablesPrefix}ListInsuredAssignBenefits");

    }
    public int GetCount()
    {
      var query = "SELECT Count(*) FROM {SharedTablesPrefix}ListInsuredAssignBenefits";
      return Client.GetValue<int>(query);
    }

    public string GetCodeById(int id)
    {
      var query = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListInsuredAssignBenefits
                            WHERE InsuredAssignBenefitId = ?Id";

      var parameters = new Dictionary<string, object>
      {
        { "?Id", id }
      };

      return Client.GetValue<string>(query, parameters);
    }

    /// <summary>
    /// Returns whatever row Client.GetDataRow yields for the code; this lookup uses exact equality,
    /// not LIKE as in GetPage.
    /// </summary>
    public DataRow GetByCode(string strCode)
    {
      var query = @"SELECT * 
                            FROM {SharedTablesPrefix}ListInsuredAssignBenefits
                            WHERE Code = ?Code";

      var parameters = new Dictionary<string, object>
      {
        { "?Code", strCode }
      };

      return Client.GetDataRow(query, parameters);
    }

    public DataRow GetById(int id)
    {
      var query = @"SELECT * 
                            FROM {SharedTablesPrefix}ListInsuredAssignBenefits
                            WHERE InsuredAssignBenefitId = ?Id";

      var parameters = new Dictionary<string, object>
      {
        { "?Id", id }
      };

      return Client.GetDataRow(query, parameters);
    }

    public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0, bool orderAscending = true)
    {
      var where = "";
      var parameters = new Dictionary<string, object>();
      if (filter != null)
      {
        where = @"WHERE Code LIKE ?filter OR
                                Description LIKE ?filter";
        parameters.Add("?filter", "%" + filter + "%");
      }

      var orderBy = "Code";

      // Only indices 1 to 3 change the sort; 0 and any other value keep Code.
      switch (nSortColumnIndex)
      {
        case 1:
          orderBy = "Code";
          break;
        case 2:
          orderBy = "Description";
          break;
        case 3:
          orderBy = "Disabled";
          break;
      }

      if (!orderAscending) { orderBy += " DESC"; }

      // The doubled braces survive interpolation as the literal {SharedTablesPrefix} token, while
      // where and orderBy are inserted as plain SQL text.
      var selectQuery = $@"SELECT * 
                            FROM {{SharedTablesPrefix}}ListInsuredAssignBenefits 
                            {where}
                            ORDER BY {orderBy}";

      var dataTable = Client.GetDataTable(selectQuery, parameters);

      filterCount = dataTable.Rows.Count;

      // Without ToList this sequence is lazy, so Any and CopyToDataTable below each run Skip and
      // Take over the table again.
      var pageRows = dataTable.AsEnumerable().Skip(page * pageSize).Take(pageSize);
      var resultDataTable = filterCount < pageSize ? dataTable.Copy() : (pageRows.Any() ? pageRows.CopyToDataTable() : dataTable.Clone());

      return new DataSet
      {
        Tables = { resultDataTable }
      };
    }

    public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
    {
      // The offset and count go straight into LIMIT: page 3 with pageSize 25 gives LIMIT 75, 25.
      // Ordering by ID makes successive pages follow one fixed order.
      var query = string.Format(@"SELECT * FROM {{SharedTablesPrefix}}ListInsuredAssignBenefits WHERE LastUpdate >= ?lastUpdate ORDER BY InsuredAssignBenefitId LIMIT {0}, {1}", page * pageSize, pageSize);
      if (!lastUpdate.HasValue)
      {
        query = query.Replace("WHERE LastUpdate >= ?lastUpdate ", "");
      }
      // The ?lastUpdate parameter is added even when its condition was removed and its value is
      // null.
      var parameters = new Dictionary<string, object>
      {
        { "?lastUpdate", lastUpdate }
      };
      return Client.GetDataSet(query, parameters);
    }

    public void Insert(int nInsuredAssignBenefitId, string strCode, string strDescription, bool bDisabled)
    {
      var insertQuery = @"INSERT INTO {SharedTablesPrefix}listinsuredassignbenefits
                            (InsuredAssignBenefitId, Code, Description, Disabled, LastUpdate)
                        VALUES
                            (?InsuredAssignBenefitId, ?Code, ?Description, ?Disabled, NOW())";
      var parameters = new Dictionary<string, object>
      {
        { "?InsuredAssignBenefitId", nInsuredAssignBenefitId },
        { "?Code", strCode },
        { "?Description", strDescription },
        { "?Disabled", bDisabled }
      };

      // The caches are touched only after Execute returns; if the insert throws, they are left as
      // they were.
      Client.Execute(insertQuery, parameters);

      // cache must always reflect database
      Client.SharedDataSetCaching.Update("ListInsuredAssignBenefits");
      // CacheClient may be null, and then only the shared data set cache is refreshed.
      Client.CacheClient?.ClearCache("ListInsuredAssignBenefits");
    }

    public void Update(int nId, string strColumnName, object columnValue)
    {
      var updateQuery = "UPDATE {SharedTablesPrefix}listinsuredassignbenefits SET `" + strColumnName?.Replace("`", "``") + "`= ?columnValue WHERE InsuredAssignBenefitId=?id";
      var parameters = new Dictionary<string, object>
      {
        { "?columnValue", columnValue },
        { "?id", nId }
      };

      Client.Execute(updateQuery, parameters);

      // cache must always reflect database
      Client.SharedDataSetCaching.Update("ListInsuredAssignBenefits");
      Client.CacheClient?.ClearCache("ListInsuredAssignBenefits");
    }
  }
}
