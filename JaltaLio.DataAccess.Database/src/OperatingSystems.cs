using JaltaLio.Tracing;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
  public class OperatingSystems : DataAccessObject, IOperatingSystems
  {
    /// <summary>
    /// Returns Operating System id by its name
    /// </summary>
    /// <param name="name">Operation System name</param>
    /// <returns>Operation System id</returns>
    public int GetIdByName(string name)
    {
      // {PracticesPrefix} is a placeholder in the query text, filled in before the query runs.
      // Name match only; the Disabled flag is ignored here.
      string strQuery =
          "SELECT Id FROM {PracticesPrefix}OperatingSystems WHERE Name = ?name";
      var m_idParam = new Dictionary<string, object>
        {
            {"?name", name}
        };
      // The result for an unknown name depends on how GetValue handles an empty result.
      return Client.GetValue<int>(strQuery, m_idParam);
    }

    /// <summary>
    /// Checks if op. system is disabled 
    /// </summary>
    /// <param name="name">op. system name</param>
    /// <returns>true - if disabled; false - otherwise</returns>
    public bool IsDisabled(string name)
    {
      // Returns Id only for rows whose Disabled is nonzero, so an unknown name and an enabled name
      // give the same answer.
      string strQuery =
          "SELECT Id FROM {PracticesPrefix}OperatingSystems WHERE Name = ?name AND Disabled != 0";
      var m_idParam = new Dictionary<string, object>
        {
            {"?name", name}
        };
      // Any positive id means disabled; an empty result must come back as zero or less for this to
      // be false.
      return Client.GetValue<int>(strQuery, m_idParam) > 0;
    }

    /// <summary>
    /// adds record to OperatingSystems
    /// </summary>
    /// <param name="name">OperatingSystem name</param>
    /// <returns>id of inserted record </returns>
    public int Insert(string name)
    {
      string strQuery =
          "INSERT INTO {PracticesPrefix}OperatingSystems (Name) VALUES (?name)";

      var m_idParam = new Dictionary<string, object>
        {
            {"?name", name}
        };

      // Nothing here checks for an existing name first, so calling it again for the same name may
      // add a duplicate unless the table prevents it.
      return Client.Execute(strQuery, m_idParam);
    }
  }
}
