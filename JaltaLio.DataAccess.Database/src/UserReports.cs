/*
 * Stores a value for each report and object pair, keyed by report type, report name, object type
 * and object id. Writes first remove the rows they replace and then insert new ones, and each step
 * refreshes the "UserReports" data set cache that Get reads and clears the shared cache.
 * UpdateAllUserReportValuesByObjectId sets one value for an object across every enabled report at
 * once.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database {
  public class UserReports : DataAccessObject, IUserReports, IDataAccessCacheObject {
    public DataSet Get() {
      return Client.GetDataSetByName("UserReports");
    }

    public int Insert(int nReportType, string strReportName, int nObjectId, int nObjectType, bool bValue) {
      // Removing any row with the same type, name and object first makes this insert replace the
      // entry rather than add a second one; the delete goes through Client.UserReports and
      // refreshes the caches by itself.
      Client.UserReports.Delete(nReportType, strReportName, nObjectId, nObjectType);

      string strSql = @"INSERT INTO UserReports (reporttype,reportname, ObjectType, ObjectId, Value) VALUES (?reporttype, ?reportname, ?ObjectType, ?ObjectId, ?Value);";
      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?ObjectId", nObjectId }, { "?reporttype", nReportType }, { "?reportname", strReportName }, { "?ObjectType", nObjectType }, { "?Value", bValue } };

      int nReturnValue = Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserReports");
      Client.CacheClient?.ClearCache("UserReports");
      return nReturnValue;
    }

    /// <summary>
    /// For example, with three enabled reports the object ends up with exactly three rows, each
    /// holding nObjectValue.
    /// </summary>
    public void UpdateAllUserReportValuesByObjectId(int nObjectType, int nObjectId, int nObjectValue) {
      // All of the object's rows are removed first, so reports that are disabled keep no row after
      // this call.
      deleteByObjectIdAndObjectType(nObjectId, nObjectType);

      // A report gets a row only when both the report and its type in the shared ReportTypes table
      // are enabled; the ORDER BY only sets the order in which the rows are inserted.
      string strSql = @"
                           INSERT INTO UserReports (ReportType, ReportName, ObjectType, ObjectId, Value)
                           SELECT
                                ReportTypes.ReportTypeId,
                                Reports35.ReportName,
                                ?ObjectType As ObjectType,
                                ?ObjectId As ObjectId,
                                ?ObjectValue As Value
                            FROM Reports35
                                INNER JOIN jaltalio_sharedtables.ReportTypes ON (Reports35.ReportType = ReportTypes.ReportTypeId)
                                WHERE Reports35.Disabled = 0
                                AND ReportTypes.Disabled = 0
                            ORDER BY ReportTypes.Order, Reports35.ReportName";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> {
                { "?ObjectType", nObjectType },
                { "?ObjectId", nObjectId },
                { "?ObjectValue", nObjectValue }
            };
      Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserReports");
      Client.CacheClient?.ClearCache("UserReports");
    }

    public void Delete(int nReportType, string strReportName, int nObjectId, int nObjectType) {
      string strSql = @"DELETE FROM UserReports WHERE ObjectId=?ObjectId AND reportname=?reportname AND ObjectType = ?ObjectType AND reporttype = ?reporttype;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?ObjectId", nObjectId }, { "?reporttype", nReportType }, { "?reportname", strReportName }, { "?ObjectType", nObjectType } };
      Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserReports");
      Client.CacheClient?.ClearCache("UserReports");
    }

    /// <summary>
    /// Refreshes the caches here as well, so until the following insert runs they show the object
    /// with no report rows.
    /// </summary>
    void deleteByObjectIdAndObjectType(int nObjectId, int nObjectType) {
      string strSql = @"DELETE FROM UserReports WHERE ObjectId=?objectid AND ObjectType = ?ObjectType";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?objectid", nObjectId }, { "?ObjectType", nObjectType } };
      Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserReports");
      Client.CacheClient?.ClearCache("UserReports");
    }
  }
}
