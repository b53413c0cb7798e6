/*
 * Returns the ListPatientReleaseInformation data set from Client by name; the name has no
 * {SharedTablesPrefix} token.
 */
namespace JaltaLio.DataAccess.Database
{
  using System.Data;

  public class ListPatientReleaseInformation : DataAccessObject, IListPatientReleaseInformation
  {

    public DataSet Get()
    {
      return Client.GetDataSetByName("ListPatientReleaseInformation");
    }

  }
}
