/*
 * Reads and writes a single clock settings record through the shared Client. Get fetches it by
 * name and GetServerDateTime asks for the server's current time. Update sends enabled, server and
 * frequency with PUT, then clears the cache entry under the same name Get reads.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
  /// <summary>
  /// Implements the DAO interface for this class
  /// </summary>
  public class JaltaLioClock : DataAccessObject, IJaltaLioClock
  {
    #region Queries
    public DataSet Get()
    {
      return Client.GetDataSetByName("JaltaLioClock");
    }

    public DateTime GetServerDateTime()
    {
      return Client.Execute<DateTime>("JaltaLioClock/GetServerDateTime", "GET");
    }
    #endregion

    #region Commands
    public void Update(bool enabled, string server, double frequency)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "enabled", enabled },
        { "server", server },
        { "frequency", frequency },
      };

      Client.Execute("JaltaLioClock", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioClock", null);
    }
    #endregion
  }
}
