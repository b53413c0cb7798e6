/*
 * Returns the ListPatientInsuranceType data set from Client by name, without the
 * {SharedTablesPrefix} token.
 */
namespace JaltaLio.DataAccess.Database
{
  using System.Data;

  public class ListPatientInsuranceType: DataAccessObject, IListPatientInsuranceType
  {
    public DataSet Get()
    {
      return Client.GetDataSetByName("ListPatientInsuranceType");
    }

  }
}
