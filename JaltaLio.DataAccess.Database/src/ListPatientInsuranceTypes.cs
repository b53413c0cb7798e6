/*
 * Handles a shared lookup table of patient insurance types, where each row has a code, a
 * description and a Disabled flag. Besides the whole data set, a count and paged reads, it maps
 * between ID, code and description, and the string lookups return an empty string instead of null.
 * Insert and Update change a row through Client and then refresh the shared data set cache and
 * clear the cache client entry under the table name.
 */
namespace JaltaLio.DataAccess.Database
{
  using MySql.Data.MySqlClient;
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;

  public class ListPatientInsuranceTypes : DataAccessObject, IListPatientInsuranceTypes
  {
    public DataSet Get()
    {
      return Client.GetDataSetByName("{SharedTablesPrefix}ListPatientInsuranceTypes");
    }
    public int GetCount()
    {
      var query = "SELECT Count(*) FROM {SharedTablesPrefix}ListPatientInsuranceTypes";
      return Client.GetValue<int>(query);
    }

    public string GetCodeById(int id)
    {
      var query = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListPatientInsuranceTypes
                            WHERE PatientInsuranceTypeId = ?Id";

      var parameters = new Dictionary<string, object>
      {
        { "?Id", id }
      };

      // The ?? turns a null from Client.GetValue into an empty string, so callers can compare or
      // concatenate the result without a null check.
      return Client.GetValue<string>(query, parameters) ?? "";
    }

    public string GetDescriptionById(int id)
    {
      var query = @"SELECT Description 
                            FROM {SharedTablesPrefix}ListPatientInsuranceTypes
                            WHERE PatientInsuranceTypeId = ?Id";

      var parameters = new Dictionary<string, object>
      {
        { "?Id", id }
      };

      return Client.GetValue<string>(query, parameters) ?? "";
    }

    /// <summary>
    /// Matches Description exactly; it is the reverse of GetDescriptionById.
    /// </summary>
    public int GetIdByDescription(string strDescription)
    {
      var query = @"SELECT PatientInsuranceTypeId 
                            FROM {SharedTablesPrefix}ListPatientInsuranceTypes
                            WHERE Description = ?Description";

      var parameters = new Dictionary<string, object>
      {
        { "?Description", strDescription }
      };

      return Client.GetValue<int>(query, parameters);
    }

    public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0, bool orderAscending = true)
    {
      var where = "";
      var parameters = new Dictionary<string, object>();
      // The WHERE text is built only when a filter is given, and its single ?filter parameter
      // serves both LIKE conditions.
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

      // Sorting descending appends DESC, so index 2 with orderAscending false orders by
      // Description DESC.
      if (!orderAscending) { orderBy += " DESC"; }

      var selectQuery = $@"SELECT * 
                            FROM {{SharedTablesPrefix}}ListPatientInsuranceTypes 
                            {where}
                            ORDER BY {orderBy}";

      var dataTable = Client.GetDataTable(selectQuery, parameters);

      // Every matching row is loaded before paging, so filterCount is the total across all pages.
      filterCount = dataTable.Rows.Count;

      var pageRows = dataTable.AsEnumerable().Skip(page * pageSize).Take(pageSize).ToList();
      // With 45 matches and pageSize 20, page 1 gives rows 20 to 39, page 2 gives rows 40 to 44,
      // and page 3 gives an empty clone. With 15 matches, every page returns all 15.
      var resultDataTable = filterCount < pageSize ? dataTable.Copy() : pageRows.Count == 0 ? dataTable.Clone() : pageRows.CopyToDataTable();

      return new DataSet
      {
        Tables = { resultDataTable }
      };
    }

    public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
    {
      // For page 0 and pageSize 100 the clause is LIMIT 0, 100, and rows come in
      // PatientInsuranceTypeId order.
      var query = string.Format(@"SELECT * FROM {{SharedTablesPrefix}}ListPatientInsuranceTypes WHERE LastUpdate >= ?lastUpdate ORDER BY PatientInsuranceTypeId LIMIT {0}, {1}", page * pageSize, pageSize);
      if (!lastUpdate.HasValue)
      {
        // A null lastUpdate drops the LastUpdate condition, so the pages cover the whole table.
        query = query.Replace("WHERE LastUpdate >= ?lastUpdate ", "");
      }
      var parameters = new Dictionary<string, object>
      {
        { "?lastUpdate", lastUpdate }
      };
      return Client.GetDataSet(query, parameters);
    }

    public void Insert(int nPatientInsuranceTypeId, string strCode, string strDescription, bool bDisabled)
    {
      var insertQuery = @"INSERT INTO {SharedTablesPrefix}listpatientinsurancetypes
                                (PatientInsuranceTypeId, Code, Description, Disabled, LastUpdate)
                            VALUES
                                (?PatientInsuranceTypeId, ?Code, ?Description, ?Disabled, NOW())";
      var parameters = new Dictionary<string, object>
      {
        { "?PatientInsuranceTypeId", nPatientInsuranceTypeId },
        { "?Code", strCode },
        { "?Description", strDescription },
        { "?Disabled", bDisabled }
      };

      // The caches change only after Execute succeeds; an exception from Execute skips both cache
      // steps.
      Client.Execute(insertQuery, parameters);

      // cache must always reflect database
      Client.SharedDataSetCaching.Update("ListPatientInsuranceTypes");
      Client.CacheClient?.ClearCache("ListPatientInsuranceTypes");
    }
    /// <summary>
    /// Looks up by exact match on Code and returns the ID through Client.GetValue&lt;int&gt;.
    /// </summary>
    public int GetPatientInsuranceTypeIdByCode(string strCode)
    {
      var query = @"SELECT PatientInsuranceTypeId 
                            FROM {SharedTablesPrefix}ListPatientInsuranceTypes
                            WHERE Code = ?Code";

      var parameters = new Dictionary<string, object>
      {
        { "?Code", strCode }
      };

      return Client.GetValue<int>(query, parameters);

    }

    public void Update(int nId, string strColumnName, object columnValue)
    {
      // The column name is wrapped in backticks, with any backtick inside doubled, so it stays one
      // identifier; the new value and the ID go in as parameters.
      var updateQuery = "UPDATE {SharedTablesPrefix}listpatientinsurancetypes SET `" + strColumnName?.Replace("`", "``") + "`= ?columnValue WHERE PatientInsuranceTypeId=?id";
      var parameters = new Dictionary<string, object>
      {
        { "?columnValue", columnValue },
        { "?id", nId }
      };

      Client.Execute(updateQuery, parameters);

      // cache must always reflect database
      Client.SharedDataSetCaching.Update("ListPatientInsuranceTypes");
      Client.CacheClient?.ClearCache("ListPatientInsuranceTypes");
    }
  }
}
