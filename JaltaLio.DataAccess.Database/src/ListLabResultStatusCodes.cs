/*
 * Reads a shared list of lab result status codes through Client: Get returns the named data set,
 * and GetIdByCode runs a parameterised exact-match query on Code and returns the ID as an int.
 */
namespace JaltaLio.DataAccess.Database
{
  using System.Collections.Generic;
  using System.Data;

  public class ListLabResultStatusCodes : Database.DataAccessObject, IListLabResultStatusCodes
  {
    public DataSet Get()
    {
      return Client.GetDataSetByName("{SharedTablesPrefix}ListLabResultStatusCodes");
    }

    public int GetIdByCode(string strCode)
    {
      var query = $"SELECT ListLabResultStatusCodesId from {{SharedTablesPrefix}}ListLabResultStatusCodes Where Code = ?Code";
      var parameters = new Dictionary<string, object>
      {
        {"?Code", strCode }
      };
      return Client.GetValue<int>(query, parameters);
    }

  }

}
