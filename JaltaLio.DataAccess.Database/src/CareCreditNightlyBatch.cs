/*
 * Tracks nightly batch runs as rows in the CareCreditNightlyBatch table. Insert adds a row stamped
 * with its request time, and the UpdateAs methods later stamp Started, PrefillStarted,
 * PullbackStarted and Completed on that row by Id, using the database's NOW(). GetLastRequested
 * returns the row with the highest Id. Each update sets only its own column, so this code does not
 * enforce any order between the stamps.
 */
using System.Data;

using JaltaLio.Tracing;



namespace JaltaLio.DataAccess.Database
{
  public class CareCreditNightlyBatch : DataAccessObject, ICareCreditNightlyBatch
  {
    public DataRow GetLastRequested()
    {
      // The latest row is the one with the highest Id, not the latest Requested time. LIMIT 1 is
      // MySQL syntax.
      string sqlCommand = "SELECT * FROM CareCreditNightlyBatch ORDER BY Id DESC LIMIT 1";
      return Client.GetDataRow(sqlCommand);
    }

    public int Insert()
    {
      string sqlCommand = "INSERT INTO CareCreditNightlyBatch (Requested) VALUES (NOW())";
      // Returns Client.Execute's result. No Id is read back here, so a caller needing the new
      // row's Id must query for it, for example with GetLastRequested.
      return Client.Execute(sqlCommand);
    }

    public void UpdateAsStarted(int nId)
    {
      // If no row has this Id, the statement updates nothing.
      string sqlCommand = "UPDATE CareCreditNightlyBatch SET Started = NOW() WHERE Id = ?Id";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?Id", nId }
      };
      Client.Execute(sqlCommand, parameters);
    }

    public void UpdateAsPrefillStarted(int nId)
    {
      string sqlCommand = "UPDATE CareCreditNightlyBatch SET PrefillStarted = NOW() WHERE Id = ?Id";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?Id", nId }
      };
      Client.Execute(sqlCommand, parameters);
    }

    public void UpdateAsPullbackStarted(int nId)
    {
      string sqlCommand = "UPDATE CareCreditNightlyBatch SET PullbackStarted = NOW() WHERE Id = ?Id";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?Id", nId }
      };
      Client.Execute(sqlCommand, parameters);
    }

    public void UpdateAsCompleted(int nId)
    {
      string sqlCommand = "UPDATE CareCreditNightlyBatch SET Completed = NOW() WHERE Id = ?Id";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?Id", nId }
      };
      Client.Execute(sqlCommand, parameters);
    }
  }
}
