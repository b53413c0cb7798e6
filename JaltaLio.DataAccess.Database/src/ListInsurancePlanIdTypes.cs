/*
 * Wraps a shared lookup table of insurance plan ID types, whose rows carry a code, a description
 * and Disabled, Provider and Facility flags. Reads go through Client in several forms: the whole
 * named data set, a row count, one code by ID, a filtered and sorted page cut in memory, or a page
 * of rows changed since a given time. Insert and Update write through Client and then refresh both
 * caches under the table name, so later reads see the change.
 */
namespace JaltaLio.DataAccess.Database
{
  using MySql.Data.MySqlClient;
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;

  public class ListInsurancePlanIdTypes : DataAccessObject, IListInsurancePlanIdTypes
  {
    public DataSet Get()
    {
      return Client.GetDataSetByName("{SharedTablesPrefix}ListInsurancePlanIdTypes");

    }
    public int GetCount()
    {
      var query = "SELECT Count(*) FROM {SharedTablesPrefix}ListInsurancePlanIdTypes";
      return Client.GetValue<int>(query);
    }

    public string GetCodeById(int id)
    {
      var query = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListInsurancePlanIdTypes
                            WHERE InsurancePlanIdTypeId = ?Id";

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
      if (filter != null)
      {
        where = @"WHERE Code LIKE ?filter OR
                                Description LIKE ?filter";
        // The % on each side makes the filter match anywhere in Code or Description, and any % or
        // _ the caller passes also acts as a wildcard.
        parameters.Add("?filter", "%" + filter + "%");
      }

      // Index 0, index 1 and any unlisted value all sort by Code, and only the fixed column names
      // below ever reach ORDER BY.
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

        case 4:
          orderBy = "Provider";
          break;

        case 5:
          orderBy = "Facility";
          break;
      }

      // For example, index 4 with orderAscending false gives ORDER BY Provider DESC.
      if (!orderAscending) { orderBy += " DESC"; }

      var selectQuery = $@"SELECT * 
                            FROM {{SharedTablesPrefix}}ListInsurancePlanIdTypes 
                            {where}
                            ORDER BY {orderBy}";

      var dataTable = Client.GetDataTable(selectQuery, parameters);

      filterCount = dataTable.Rows.Count;

      // page counts from zero: with 120 matching rows and pageSize 50, page 2 skips 100 rows and
      // takes the last 20.
      var pageRows = dataTable.AsEnumerable().Skip(page * pageSize).Take(pageSize).ToList();
      // If fewer rows match than pageSize, the whole filtered table comes back for any page
      // number. A page past the end gets Clone, an empty table with the same columns, because
      // CopyToDataTable throws on an empty sequence.
      var resultDataTable = filterCount < pageSize ? dataTable.Copy() : pageRows.Any() ? pageRows.CopyToDataTable() : dataTable.Clone();

      return new DataSet
      {
        Tables = { resultDataTable }
      };
    }

    public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
    {
      var query = string.Format(@"SELECT * FROM {{SharedTablesPrefix}}ListInsurancePlanIdTypes WHERE LastUpdate >= ?lastUpdate ORDER BY InsurancePlanIdTypeId LIMIT {0}, {1}", page * pageSize, pageSize);
      // With no lastUpdate, the Replace cuts the date condition out of the SQL, so every row is
      // paged. The search text must match the format string exactly, trailing space included.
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

    public void Insert(int nInsurancePlanIdTypeId, string strCode, string strDescription, bool bDisabled, bool bProvider, bool bFacility)
    {
      var insertQuery = @"INSERT INTO {SharedTablesPrefix}listinsuranceplanidtypes
                                (InsurancePlanIdTypeId, Code, Description, Disabled, Provider, Facility, LastUpdate)
                            VALUES
                                (?InsurancePlanIdTypeId, ?Code, ?Description, ?Disabled, ?Provider, ?Facility, NOW())";
      var parameters = new Dictionary<string, object>
      {
        { "?InsurancePlanIdTypeId", nInsurancePlanIdTypeId },
        { "?Code", strCode },
        { "?Description", strDescription },
        { "?Disabled", bDisabled },
        { "?Provider", bProvider },
        { "?Facility", bFacility }
      };

      Client.Execute(insertQuery, parameters);

      // cache must always reflect database
      Client.SharedDataSetCaching.Update("ListInsurancePlanIdTypes");
      Client.CacheClient?.ClearCache("ListInsurancePlanIdTypes");
    }

    public void Update(int nId, string strColumnName, object columnValue)
    {
      // Doubling each backtick keeps the caller's column name inside one quoted identifier, while
      // the value and the ID travel as parameters.
      var updateQuery = "UPDATE {SharedTablesPrefix}listinsuranceplanidtypes SET `" + strColumnName?.Replace("`", "``") + "`= ?columnValue WHERE InsurancePlanIdTypeId=?id";
      var parameters = new Dictionary<string, object>
      {
        { "?columnValue", columnValue },
        { "?id", nId }
      };

      Client.Execute(updateQuery, parameters);

      // cache must always reflect database
      Client.SharedDataSetCaching.Update("ListInsurancePlanIdTypes");
      Client.CacheClient?.ClearCache("ListInsurancePlanIdTypes");

    }
  }
}
