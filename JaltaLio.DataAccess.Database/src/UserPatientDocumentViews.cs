/*
 * Keeps each user's ordered list of patient document views, where OrderNum gives each view's
 * position. Delete closes the gap left by a removed view, and MoveUp and MoveDown swap a view with
 * its neighbour by editing OrderNum in two steps. Every write then refreshes the
 * "UserPatientDocumentViews" data set cache and clears the shared cache, since Get reads from that
 * cached data set.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database {
  public class UserPatientDocumentViews : DataAccessObject, IUserPatientDocumentViews, IDataAccessCacheObject {
    public DataSet Get() {
      return Client.GetDataSetByName("UserPatientDocumentViews");
    }

    /// <summary>
    /// nOrderNum must be the removed view's position: the row is matched by view and user only, and
    /// the number is used just to shift the views after it.
    /// </summary>
    public void Delete(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum) {
      string strSql = @"DELETE FROM UserPatientDocumentViews WHERE PatientDocumentViewId = ?patientdocumentviewid AND UserId = ?userid;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?patientdocumentviewid", nPatientDocumentViewId }, { "?userid", nUserPatientId } };
      Client.Execute(strSql, dictParameters);

      // Closes the gap; for example with views at 1, 2, 3, 4, deleting position 2 moves 3 to 2 and
      // 4 to 3.
      strSql = @"UPDATE UserPatientDocumentViews SET OrderNum = OrderNum - 1 WHERE OrderNum > ?ordernum AND UserId = ?userid;";
      dictParameters = new Dictionary<string, object> { { "?ordernum", nOrderNum }, { "?userid", nUserPatientId } };
      Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserPatientDocumentViews");
      Client.CacheClient?.ClearCache("UserPatientDocumentViews");
    }

    /// <summary>
    /// The caller chooses OrderNum; the existing rows are not shifted to make room.
    /// </summary>
    public int Insert(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum) {
      string strSql = @"INSERT INTO UserPatientDocumentViews (UserId, PatientDocumentViewId, OrderNum) VALUES (?id, ?patientdocumentviewid, ?ordernum);";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?id", nUserPatientId }, { "?patientdocumentviewid", nPatientDocumentViewId }, { "?ordernum", nOrderNum } };

      int nReturnValue = Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserPatientDocumentViews");
      Client.CacheClient?.ClearCache("UserPatientDocumentViews");
      return nReturnValue;
    }

    public void MoveUp(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum) {
      // Example with the view at 3: the neighbour at 2 is moved to 3 first, so two rows briefly
      // share 3.
      string strSql = @"UPDATE UserPatientDocumentViews SET OrderNum = ?ordernum WHERE OrderNum = ?oldordernum AND UserId = ?id;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?ordernum", nOrderNum }, { "?oldordernum", nOrderNum - 1 }, { "?id", nUserPatientId } };
      Client.Execute(strSql, dictParameters);

      // The moved view is then matched by its id rather than its position, which sets it to 2
      // without touching the neighbour; running the steps the other way round would make the
      // position match catch both rows.
      strSql = @"UPDATE UserPatientDocumentViews SET OrderNum = ?ordernum WHERE PatientDocumentViewId = ?patientdocumentviewid AND UserId = ?id;";
      dictParameters = new Dictionary<string, object> { { "?ordernum", nOrderNum - 1 }, { "?patientdocumentviewid", nPatientDocumentViewId }, { "?id", nUserPatientId } };
      Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserPatientDocumentViews");
      Client.CacheClient?.ClearCache("UserPatientDocumentViews");
    }

    public void MoveDown(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum) {
      // The mirror of MoveUp: the neighbour at nOrderNum + 1 takes nOrderNum, then the view itself
      // is set to nOrderNum + 1 by its id.
      string strSql = @"UPDATE UserPatientDocumentViews SET OrderNum = ?ordernum WHERE OrderNum = ?oldordernum AND UserId = ?id;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?ordernum", nOrderNum }, { "?oldordernum", nOrderNum + 1 }, { "?id", nUserPatientId } };
      Client.Execute(strSql, dictParameters);

      strSql = @"UPDATE UserPatientDocumentViews SET OrderNum = ?ordernum WHERE PatientDocumentViewId = ?patientdocumentviewid AND UserId = ?id;";
      dictParameters = new Dictionary<string, object> { { "?ordernum", nOrderNum + 1 }, { "?patientdocumentviewid", nPatientDocumentViewId }, { "?id", nUserPatientId } };
      Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserPatientDocumentViews");
      Client.CacheClient?.ClearCache("UserPatientDocumentViews");
    }
  }
}
