/*
 * Manages a shared lookup table of Medicare secondary indicators, whose rows hold a code, a
 * description and a Disabled flag. Reads run through Client for the whole data set, a count, a
 * code by ID, an in-memory page with filter and sort, or a LIMIT page of rows updated since a
 * given time. Insert stamps LastUpdate with NOW(), the column GetPageByLastUpdate compares
 * against, and both writes end by refreshing both caches.
 */
namespace JaltaLio.DataAccess.Database
{
  using MySql.Data.MySqlClient;
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;

  public class ListMedicareSecondaryIndicators : DataAccessObject, IListMedicareSecondaryIndicators
  {
    public DataSet Get()
    {
      return Client.GetDataSetByName("{SharedTablesPrefix}ListMedicareSecondaryIndicators");
    }
    public int GetCount()
    {
      var query = "SELECT Count(*) FROM {SharedTablesPrefix}ListMedicareSecondaryIndicators";
      return Client.GetValue<int>(query);
    }

    public string GetCodeById(int id)
    {
      var query = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListMedicareSecondaryIndicators
                            WHERE MedicareSecondaryIndicatorId = ?Id";

      var parameters = new Dictionary<string, object>
      {
        { "?Id", id }
      };

      return Client.GetValue<string>(query, parameters);
    }

    public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0, bool orderAscending = true)
    {
      var where = "";
      var parameters = new Dictionary<string, object>();
      // A null filter leaves the query unfiltered, but an empty string still adds LIKE '%%', which
      // matches every non-null value.
      if (filter != null)
      {
        where = @"WHERE Code LIKE ?filter OR
                                Description LIKE ?filter";
        parameters.Add("?filter", "%" + filter + "%");
      }

      var orderBy = "Code";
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

      // DESC is appended to the column name; for example, index 3 descending gives ORDER BY
      // Disabled DESC.
      if (!orderAscending) { orderBy += " DESC"; }

      var selectQuery = $@"SELECT * 
                            FROM {{SharedTablesPrefix}}ListMedicareSecondaryIndicators 
                            {where}
                            ORDER BY {orderBy}";

      var dataTable = Client.GetDataTable(selectQuery, parameters);

      // filterCount is the full number of matching rows, set before the page is cut, so it is the
      // same for every page.
      filterCount = dataTable.Rows.Count;

      var pageRows = dataTable.AsEnumerable().Skip(page * pageSize).Take(pageSize).ToList();
      // For example, with 30 matches, pageSize 10 and page 5, the code skips 50 rows, finds none
      // and returns an empty Clone with the table's columns. With 8 matches, the full copy is
      // returned instead.
      var resultDataTable = filterCount < pageSize ? dataTable.Copy() : pageRows.Count > 0 ? pageRows.CopyToDataTable() : dataTable.Clone();

      return new DataSet
      {
        Tables = { resultDataTable }
      };
    }

    public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
    {
      // string.Format also needs doubled braces to leave the {SharedTablesPrefix} token intact;
      // {0} and {1} become the LIMIT offset and row count.
      var query = string.Format(@"SELECT * FROM {{SharedTablesPrefix}}ListMedicareSecondaryIndicators WHERE LastUpdate >= ?lastUpdate ORDER BY MedicareSecondaryIndicatorId LIMIT {0}, {1}", page * pageSize, pageSize);
      if (!lastUpdate.HasValue)
      {
        query = query.Replace("WHERE LastUpdate >= ?lastUpdate ", "");
      }
      var parameters = new Dictionary<string, object>
      {
        { "?lastUpdate", lastUpdate }
      };
      return Client.GetDataSet(query, parameters);
    }

    public void Insert(int nMedicareSecondaryIndicatorId, string strCode, string strDescription, bool bDisabled)
    {
      // LastUpdate is set by the server's NOW(), not by a parameter.
      var insertQuery = @"INSERT INTO {SharedTablesPrefix}listmedicaresecondaryindicators
                    (MedicareSecondaryIndicatorId, Code, Description, Disabled, LastUpdate)
                VALUES
                    (?MedicareSecondaryIndicatorId, ?Code, ?Description, ?Disabled, NOW())";
      var parameters = new Dictionary<string, object>
      {
        { "?MedicareSecondaryIndicatorId", nMedicareSecondaryIndicatorId },
        { "?Code", strCode },
        { "?Description", strDescription },
        { "?Disabled", bDisabled }
      };

      Client.Execute(insertQuery, parameters);

      // cache must always reflect database
      Client.SharedDataSetCaching.Update("ListMedicareSecondaryIndicators");
      Client.CacheClient?.ClearCache("ListMedicareSecondaryIndicators");
    }

    public void Update(int nId, string strColumnName, object columnValue)
    {
      // Only the named column changes; LastUpdate is not set here, unlike in Insert.
      var updateQuery = "UPDATE {SharedTablesPrefix}listmedicaresecondaryindicators SET `" + strColumnName?.Replace("`", "``") + "`= ?columnValue WHERE MedicareSecondaryIndicatorId=?id";
      var parameters = new Dictionary<string, object>
      {
        { "?columnValue", columnValue },
        { "?id", nId }
      };

      Client.Execute(updateQuery, parameters);

      // cache must always reflect database
      Client.SharedDataSetCaching.Update("ListMedicareSecondaryIndicators");
      Client.CacheClient?.ClearCache("ListMedicareSecondaryIndicators");
    }
  }
}
