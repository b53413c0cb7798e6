/*
 * Reads a shared list of lab result abnormal flags through Client, either as the whole named data
 * set or as the ID of the row whose Code matches exactly, with the {SharedTablesPrefix} token in
 * the table name.
 */
namespace JaltaLio.DataAccess.Database
{
  using System.Collections.Generic;
  using System.Data;

  public class ListLabResultAbnormalFlags : Database.DataAccessObject, IListLabResultAbnormalFlags
  {
    public DataSet Get()
    {
      return Client.GetDataSetByName("{SharedTablesPrefix}ListLabResultAbnormalFlags");
    }

    public int GetIdByCode(string strCode)
    {
      var query = $"SELECT ListLabResultAbnormalFlagsId from {{SharedTablesPrefix}}ListLabResultAbnormalFlags Where Code = ?Code";
      var parameters = new Dictionary<string, object>
      {
        {"?Code", strCode }
      };
      return Client.GetValue<int>(query, parameters);
    }

  }

}
