
/*
 * Loads the Cities data set by name, passing the {SharedTablesPrefix} placeholder through to
 * Client.
 */
namespace JaltaLio.DataAccess.Database
{
  public class Cities : DataAccessObject, ICities
  {
    public System.Data.DataSet Get()
    {
      return Client.GetDataSetByName("{SharedTablesPrefix}Cities");
    }
  }
}
