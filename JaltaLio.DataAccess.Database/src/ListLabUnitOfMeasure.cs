/*
 * Reads a shared list of lab units of measure through Client, either as the whole named data set
 * or by mapping between an abbreviation and its ID in either direction.
 */
namespace JaltaLio.DataAccess.Database
{
  using System.Collections.Generic;
  using System.Data;

  public class ListLabUnitOfMeasure : Database.DataAccessObject, IListLabUnitOfMeasure
  {
    public DataSet Get()
    {
      return Client.GetDataSetByName("{SharedTablesPrefix}ListLabUnitOfMeasure");
    }

    public int GetIdByAbbrevation(string strAbbrevation)
    {
      var query = $"SELECT ListLabUnitofMeasureId from {{SharedTablesPrefix}}ListLabUnitOfMeasure Where Abbrevation = ?Abbrevation";
      var parameters = new Dictionary<string, object>
      {
        {"?Abbrevation", strAbbrevation }
      };
      return Client.GetValue<int>(query, parameters);
    }

    public string GetAbbrevationById(int nUnitOfMeasureId)
    {
      // Both lookups use exact equality, so this method and GetIdByAbbrevation are each other's
      // inverse when abbreviations are unique.
      var query = $"SELECT Abbrevation from {{SharedTablesPrefix}}ListLabUnitOfMeasure Where ListLabUnitofMeasureId = ?nUnitOfMeasureId";
      var parameters = new Dictionary<string, object>
      {
        {"?nUnitOfMeasureId", nUnitOfMeasureId }
      };
      return Client.GetValue<string>(query, parameters);
    }
  }

}
