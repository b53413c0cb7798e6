/*
 * Stores and reads secure messages and message users in the myjaltaliomessage schema through
 * parameterised SQL sent to the inherited Client. Messages are never removed: a Deleted flag hides
 * them, and the reads and the clear only look at rows where FromPatient = 1 and Deleted = 0. A
 * caller can read a patient's pending messages, then pass the highest Id it handled to
 * ClearMessagesFromPatient so later reads skip them. SyncUsers disables every user for a practice
 * and then re-enables or inserts each user in the supplied table, so it depends on running
 * DisabledUsersByPracticeId first.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
  public class MyJaltaLioMessages : DataAccessObject, IMyJaltaLioMessages
  {
    /// <summary>
    /// New messages always start with Deleted = 0. The two direction flags are stored as given, so
    /// nothing stops both or neither from being set. The result is whatever Client.Execute returns.
    /// </summary>
    public int InsertMessage(int nPracticeId, int nMyJaltaLioId, DateTime dtDate, string strSubject, string strSecureMessage, int nUserId, string strUserName,
                             bool bFromPatient, bool bFromPractice)
    {
      const string strSql =
        @"INSERT INTO myjaltaliomessage.messages
                          (PracticeId, PatientId, Date, Subject, MessageContent, UserId, UserName, FromPatient, FromPractice, Deleted)
                          VALUES (?nPracticeId, ?nMyJaltaLioId, ?dtDate, ?strSubject, ?strSecureMessage, ?nUserId, ?strUserName, ?bFromPatient, ?bFromPractice, 0)";

      var parameters = new Dictionary<string, object>
      {
        {"?nPracticeId", nPracticeId},
        {"?nMyJaltaLioId", nMyJaltaLioId},
        {"?dtDate", dtDate},
        {"?strSubject", strSubject},
        {"?strSecureMessage", strSecureMessage},
        {"?nUserId", nUserId},
        {"?strUserName", strUserName},
        {"?bFromPatient", bFromPatient},
        {"?bFromPractice", bFromPractice},
      };
      return Client.Execute(strSql, parameters);
    }

    /// <summary>
    /// Returns at most 100 pending patient messages, oldest Id first, so a caller working through a
    /// backlog gets the lowest Ids and can clear them with ClearMessagesFromPatient.
    /// </summary>
    public DataSet GetMessagesFromPatient(int nPracticeId, int nMyJaltaLioId)
    {
      const string strSql =
        @"SELECT Id, Date, Subject, MessageContent, UserId, UserName 
                          FROM myjaltaliomessage.messages
                          WHERE PracticeId = ?nPracticeId
                            AND PatientId = ?nMyJaltaLioId
                            AND FromPatient = 1
                            AND Deleted = 0
                          ORDER BY Id
                          LIMIT 100";

      var parameters = new Dictionary<string, object>
      {
        {"?nPracticeId", nPracticeId},
        {"?nMyJaltaLioId", nMyJaltaLioId}
      };
      return Client.GetDataSet(strSql, parameters);
    }

    /// <summary>
    /// Flags every pending patient message with Id up to and including nLastMessageId as deleted.
    /// For example, with pending Ids 5, 7 and 12 and nLastMessageId 7, rows 5 and 7 are hidden and
    /// 12 stays visible.
    /// </summary>
    public void ClearMessagesFromPatient(int nPracticeId, int nMyJaltaLioId, int nLastMessageId)
    {
      // The Ids are picked in a derived table and joined back, so the UPDATE does not filter
      // directly on the table it is changing.
      const string strSql =
        @"UPDATE myjaltaliomessage.messages AS MessagesFromPatient,
                            (SELECT Id
                            FROM myjaltaliomessage.messages
                            WHERE PracticeId = ?nPracticeId
                                AND PatientId = ?nMyJaltaLioId
                                AND FromPatient = 1
                                AND Deleted = 0
                                AND Id <= ?nLastMessageId
                            ORDER BY Id) AS MessagesTemp
                        SET MessagesFromPatient.Deleted = 1
                        WHERE MessagesFromPatient.Id = MessagesTemp.Id;";

      var parameters = new Dictionary<string, object>
      {
        {"?nPracticeId", nPracticeId},
        {"?nMyJaltaLioId", nMyJaltaLioId},
        {"?nLastMessageId", nLastMessageId},
      };
      Client.Execute(strSql, parameters);
    }

    /// <summary>
    /// Users missing from the supplied table end up disabled. With a null DataSet or one with no
    /// tables, every user with a positive JaltaLioId for the practice stays disabled.
    /// </summary>
    public void SyncUsers(int nPracticeId, DataSet dataSetUsersSecureMessages)
    {
      // Must run before the loop; if it ran after, it would disable the users the loop has just
      // re-enabled.
      DisabledUsersByPracticeId(nPracticeId);
      if (dataSetUsersSecureMessages != null && dataSetUsersSecureMessages.Tables.Count > 0)
      {
        // Only the first table is read, and each row needs JaltaLioId and Name columns.
        foreach (DataRow rowUser in dataSetUsersSecureMessages.Tables[0].Rows)
        {
          var nJaltaLioId = Convert.ToInt32(rowUser["JaltaLioId"]);
          var strName = Convert.ToString(rowUser["Name"]);
          var nUserId = GetUserIdByJaltaLioId(nPracticeId, nJaltaLioId);

          // A result of zero or less is taken to mean no user row exists yet for this JaltaLioId.
          if (nUserId > 0)
          {
            // UpdateUser also clears Disabled, which undoes the blanket disable for this user.
            UpdateUser(nUserId, strName);
          }
          else
          {
            InsertUser(nPracticeId, nJaltaLioId, strName);
          }
        }
      }
    }

    public void DisabledUsersByPracticeId(int nPracticeId)
    {
      // Only rows with a positive JaltaLioId are disabled; rows with zero or a negative value keep
      // their Disabled flag.
      const string strSql = @"UPDATE myjaltaliomessage.users AS MyJaltaLioUsers,
                            (SELECT Id
                            FROM myjaltaliomessage.users
                            WHERE PracticeId = ?nPracticeId
                                AND JaltaLioId > 0) AS UsersTemp
                            SET MyJaltaLioUsers.Disabled = 1
                            WHERE MyJaltaLioUsers.Id = UsersTemp.Id;";

      var parameters = new Dictionary<string, object>
      {
        {"?nPracticeId", nPracticeId}
      };
      Client.Execute(strSql, parameters);
    }

    /// <summary>
    /// Looks up the row Id for a practice and JaltaLioId pair; SyncUsers uses it to choose between
    /// update and insert.
    /// </summary>
    public int GetUserIdByJaltaLioId(int nPracticeId, int nJaltaLioId)
    {
      const string strSql = @"SELECT Id 
                          FROM myjaltaliomessage.users
                          WHERE PracticeId = ?nPracticeId
                          AND JaltaLioId = ?nJaltaLioId";

      var parameters = new Dictionary<string, object>
      {
        {"?nPracticeId", nPracticeId},
        {"?nJaltaLioId", nJaltaLioId}
      };
      return Client.GetValue<int>(strSql, parameters);
    }

    public void UpdateUser(int nId, string strName)
    {
      const string strSql = @"UPDATE myjaltaliomessage.users
                          SET Name = ?strName, Disabled = 0
                          WHERE Id = ?nId";
      
      var parameters = new Dictionary<string, object>
      {
        {"?nId", nId},
        {"?strName", strName}
      };
      Client.Execute(strSql, parameters);
    }

    /// <summary>
    /// Inserts the user as enabled and returns the Client.Execute result, not the new row's Id.
    /// </summary>
    public int InsertUser(int nPracticeId, int nJaltaLioId, string strName)
    {
      const string strSql = @"INSERT INTO myjaltaliomessage.users
                          (PracticeId, JaltaLioId, Name, Disabled)
                          VALUES (?nPracticeId, ?nJaltaLioId, ?strName, 0)";
      
      var parameters = new Dictionary<string, object>
      {
        {"?nPracticeId", nPracticeId},
        {"?nJaltaLioId", nJaltaLioId},
        {"?strName", strName}
      };

      return Client.Execute(strSql, parameters);
    }

    /// <summary>
    /// Lists up to 100 distinct patients that have pending messages, in ascending PatientId order.
    /// Rows with a PatientId of zero or less are skipped.
    /// </summary>
    public DataSet GetPatientsWithMessagesFromPatient(int nPracticeId)
    {
      const string strSql = @"SELECT DISTINCT PatientId FROM myjaltaliomessage.messages
                          WHERE PracticeId = ?nPracticeId
                          AND FromPatient = 1
                          AND Deleted = 0
                          AND PatientId > 0
                          ORDER BY PatientId
                          LIMIT 100";

      var parameters = new Dictionary<string, object>
      {
        {"?nPracticeId", nPracticeId}
      };
      return Client.GetDataSet(strSql, parameters);
    }
  }
}
