
/*
 * Reads the ChiefComplaintSize list through the client's named data set and inserts new sizes.
 * After each insert it refreshes the cached set and clears the cache-client entry, so that later
 * Get calls include the new row.
 */
namespace JaltaLio.DataAccess.Database
{
  public class ChiefComplaintSize : DataAccessObject, IChiefComplaintSize
  {
    public System.Data.DataSet Get()
    {
      return Client.GetDataSetByName("ChiefComplaintSize");
    }

    public int Insert(string strSize, bool bDisable)
    {
      string sqlCommand = "INSERT INTO ChiefComplaintSize (Size,Disabled) VALUES (?strSize, ?bDisable)";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?strSize", strSize },
        { "?bDisable", bDisable }
      };
      var nResult = Client.Execute(sqlCommand, parameters);
      // The cache refresh runs only after the insert has executed. CacheClient may be null, so
      // that step is skipped when no cache client is present.
      Client.DataSetCaching.Update("ChiefComplaintSize");
      Client.CacheClient?.ClearCache("ChiefComplaintSize");
      return nResult;
    }
  }
}
