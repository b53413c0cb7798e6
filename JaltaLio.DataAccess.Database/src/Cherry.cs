/*
 * Stores and reads the data the program keeps for its Cherry link: API keys, which local practices
 * use which key, Cherry practices, patients, payments and a log of requests. Each method builds
 * one SQL statement with named arguments and hands it to the inherited Client, whose
 * LoggedPracticeId and LoggedUserId supply the current practice and user for the overloads that
 * take no explicit ids. Those overloads first resolve the practice's active key id through
 * GetCherryApiKeyByPracticeId and then call the fuller overload, so a practice with no active link
 * yields key id 0. Links, Cherry practices and patients are soft-deleted by setting Deleted,
 * DeletedDateTime and DeletedUserId, and reads skip rows whose Deleted is non-zero, treating NULL
 * as 0. Statements name their tables with a {PracticesPrefix} token and pass it to Client as
 * written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
  public class Cherry : DataAccessObject, ICherry
  {
    /// <summary>
    /// Builds the configuration set with two tables: CherryApiKeys, made from the logged practice's
    /// active API key, and MerchantsMapping, from Client.MerchantsMapping.GetForCherry().
    /// </summary>
    public DataSet GetConfiguration()
    {
      DataSet ds = new DataSet();

      int nCherryApiKeyId;
      // The key id written to nCherryApiKeyId is not used; only ApiKey goes into the row, and it
      // holds no key text when the practice has no active link.
      ds.AddDataTables(new { ApiKey = GetCherryApiKeyByLoggedPracticeId(out nCherryApiKeyId) }.ToDataRow(), "CherryApiKeys");

      ds.AddDataTables(Client.MerchantsMapping.GetForCherry(), "MerchantsMapping");

      return ds;
    }


    /// <summary>
    /// Same as GetCherryApiKeyByPracticeId, with the logged practice as the practice.
    /// </summary>
    public string GetCherryApiKeyByLoggedPracticeId(out int nId)
    {
      return GetCherryApiKeyByPracticeId(Client.LoggedPracticeId, out nId);
    }

    /// <summary>
    /// Finds the API key a practice uses through a CherryJaltaLioPractices row that is not deleted.
    /// It returns the key text and sets nId to the key's id; with no such row, nId stays 0, and the
    /// callers in this class test nId &lt;= 0 to mean the practice is not connected.
    /// </summary>
    public string GetCherryApiKeyByPracticeId(int nPracticeId, out int nId)
    {
      var strSql = @"SELECT cak.Id, cak.ApiKey 
                        FROM {PracticesPrefix}CherryApiKeys AS cak
                        INNER JOIN {PracticesPrefix}CherryJaltaLioPractices AS cpnp ON(cpnp.CherryApiKeyId = cak.Id)
                        WHERE cpnp.PracticeId = ?PracticeId AND IFNULL(cpnp.Deleted, 0) = 0";

      // Argument keys carry the ? prefix exactly as the placeholder is written in the SQL.
      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?PracticeId"] = nPracticeId;

      // Both defaults are set before the query so the out parameter is assigned on every path,
      // including the no-row path.
      nId = 0;
      string strApiKey = "";

      var dtrCherryApiKey = Client.GetDataRow(strSql, dctSqlArgs);
      if(dtrCherryApiKey != null)
      {
        nId = Convert.ToInt32(dtrCherryApiKey["Id"]);
        strApiKey = Convert.ToString(dtrCherryApiKey["ApiKey"]);
      }

      return strApiKey;
    }

    /// <summary>
    /// Looks up a key id by its exact text, whether or not any practice is linked to it. The result
    /// comes straight from Client.GetValue&lt;int&gt;, which decides what a missing row gives.
    /// </summary>
    public int GetCherryApikeyIdByApiKey(string strApiKey)
    {
      var strSql = "SELECT Id FROM {PracticesPrefix}CherryApiKeys AS cak WHERE ApiKey = ?ApiKey";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?ApiKey"] = strApiKey;

      return Client.GetValue<int>(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Adds a key row with only ApiKey set; nothing here checks whether an equal key already
    /// exists.
    /// </summary>
    public int InsertCherryApikey(string strApiKey)
    {
      var strSql = @"INSERT INTO {PracticesPrefix}CherryApiKeys (ApiKey) VALUES (?ApiKey)";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?ApiKey"] = strApiKey;

      return Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Returns the live link for a key id, or whatever GetDataRow gives for no match; deleted links
    /// are skipped.
    /// </summary>
    public DataRow GetCherryJaltaLioPracticeByCherryApiKeyId(int nCherryApiKeyId)
    {
      var strSql = @"SELECT Id, CherryApiKeyId, PracticeId 
                        FROM {PracticesPrefix}CherryJaltaLioPractices AS cpnp 
                        WHERE cpnp.CherryApiKeyId = ?CherryApiKeyId AND IFNULL(cpnp.Deleted, 0) = 0";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;

      return Client.GetDataRow(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Records that a practice uses a key, stamping creation with the database clock NOW() and the
    /// given user.
    /// </summary>
    public int InsertCherryJaltaLioPractice(int nCherryApiKeyId, int nPracticeId, int nCreatedUserId)
    {
      var strSql = @"INSERT INTO {PracticesPrefix}CherryJaltaLioPractices (CherryApiKeyId, PracticeId, CreatedDateTime, CreatedUserId) VALUES (?CherryApiKeyId, ?PracticeId, NOW(), ?CreatedUserId)";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?PracticeId"] = nPracticeId;
      dctSqlArgs["?CreatedUserId"] = nCreatedUserId;

      return Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Soft-deletes the live link between this key and practice; rows already deleted do not match,
    /// so their first deletion time and user are kept.
    /// </summary>
    public void DeleteCherryJaltaLioPractices(int nCherryApiKeyId, int nPracticeId, int nUserId)
    {
      var strSql = @"UPDATE {PracticesPrefix}CherryJaltaLioPractices SET Deleted = ?Deleted, DeletedDateTime = NOW(), DeletedUserId = ?DeletedUserId WHERE CherryApiKeyId = ?CherryApiKeyId AND PracticeId = ?PracticeId AND IFNULL(Deleted, 0) = 0";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?Deleted"] = true;
      dctSqlArgs["?DeletedUserId"] = nUserId;
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?PracticeId"] = nPracticeId;

      Client.Execute(strSql, dctSqlArgs);
    }


    /// <summary>
    /// Reads a Cherry practice by its own row id, deleted or not; Deleted comes back as 0 when the
    /// column is NULL, so it can be read as a number.
    /// </summary>
    public DataRow GetCherryPracticeById(int nId)
    {
      var strSql = @"SELECT cp.Id, cp.CherryApiKeyId, cp.CherryPracticeId, cp.CherryPracticeName, cp.CherryPracticeKey, cp.PracticeId, IFNULL(cp.Deleted, 0) AS Deleted 
                        FROM {PracticesPrefix}CherryPractices AS cp 
                        WHERE cp.Id = ?Id";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?Id"] = nId;

      return Client.GetDataRow(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Finds a Cherry practice by key id, Cherry's practice id (a string) and local practice id,
    /// returning it whether deleted or live.
    /// </summary>
    public DataRow GetCherryPractice(int nCherryApiKeyId, string strCherryPracticeId, int nPracticeId)
    {
      var strSql = @"SELECT cp.Id, cp.CherryApiKeyId, cp.CherryPracticeId, cp.CherryPracticeName, cp.CherryPracticeKey, cp.PracticeId, IFNULL(cp.Deleted, 0) AS Deleted 
                        FROM {PracticesPrefix}CherryPractices AS cp 
                        WHERE cp.CherryApiKeyId = ?CherryApiKeyId AND cp.CherryPracticeId = ?CherryPracticeId AND cp.PracticeId = ?PracticeId";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?CherryPracticeId"] = strCherryPracticeId;
      dctSqlArgs["?PracticeId"] = nPracticeId;

      return Client.GetDataRow(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Inserts a Cherry practice for a key and local practice with creation time from NOW() and the
    /// given user.
    /// </summary>
    public int InsertCherryPractice(int nCherryApiKeyId, string strCherryPracticeId, string strCherryPracticeName, string strCherryPracticeKey, int nPracticeId, int nCreatedUserId)
    {
      var strSql = @"INSERT INTO {PracticesPrefix}CherryPractices (CherryApiKeyId, CherryPracticeId, CherryPracticeName, CherryPracticeKey, PracticeId, CreatedDateTime, CreatedUserId) 
                        VALUES (?CherryApiKeyId, ?CherryPracticeId, ?CherryPracticeName, ?CherryPracticeKey, ?PracticeId, NOW(), ?CreatedUserId)";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?CherryPracticeId"] = strCherryPracticeId;
      dctSqlArgs["?CherryPracticeName"] = strCherryPracticeName;
      dctSqlArgs["?CherryPracticeKey"] = strCherryPracticeKey;
      dctSqlArgs["?PracticeId"] = nPracticeId;
      dctSqlArgs["?CreatedUserId"] = nCreatedUserId;

      return Client.Execute(strSql, dctSqlArgs);
    }

    public void UpdateCherryPractice(int nId, string strCherryPracticeName, string strCherryPracticeKey)
    {
      // Besides name and key, this update always clears the soft delete: Deleted and DeletedUserId
      // become NULL, which the reads here treat as not deleted, and DeletedDateTime is set to a
      // fixed DateTime constant rather than NULL.
      var strSql = @"UPDATE {PracticesPrefix}CherryPractices SET CherryPracticeName = ?CherryPracticeName, CherryPracticeKey = ?CherryPracticeKey, 
                        Deleted = ?Deleted, DeletedDateTime = ?DeletedDateTime, DeletedUserId = ?DeletedUserId WHERE Id = ?Id";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryPracticeName"] = strCherryPracticeName;
      dctSqlArgs["?CherryPracticeKey"] = strCherryPracticeKey;
      dctSqlArgs["?Deleted"] = null;
      dctSqlArgs["?DeletedDateTime"] = new DateTime(2000, 1, 1);
      dctSqlArgs["?DeletedUserId"] = null;
      dctSqlArgs["?Id"] = nId;

      Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Soft-deletes every live Cherry practice for this key and practice except those whose Id is
    /// in lstNoIds, so the list holds the ids to keep. Example: live rows 4, 7 and 9 with lstNoIds
    /// {7} leave 7 and delete 4 and 9.
    /// </summary>
    public void DeleteCherryPractices(int nCherryApiKeyId, int nPracticeId, List<int> lstNoIds, int nUserId)
    {
      // An empty list gets 0 added so the NOT IN list always has a value; every live row whose Id
      // is not 0 is then deleted. The add changes the caller's own list object.
      if(lstNoIds.Count <= 0)
      {
        lstNoIds.Add(0);
      }

      var strSql = @"UPDATE {PracticesPrefix}CherryPractices SET Deleted = ?Deleted, DeletedDateTime = NOW(), DeletedUserId = ?DeletedUserId WHERE CherryApiKeyId = ?CherryApiKeyId AND PracticeId = ?PracticeId AND IFNULL(Deleted, 0) = 0 AND Id NOT IN(??NoIds)";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?Deleted"] = true;
      dctSqlArgs["?DeletedUserId"] = nUserId;
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?PracticeId"] = nPracticeId;
      // A list value goes under a key with two question marks, the form this class uses for
      // IN(??...) placeholders that take several values.
      dctSqlArgs["??NoIds"] = lstNoIds;

      Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Returns the logged practice's live patient rows, or null when the practice has no active
    /// key, so callers must tell null apart from an empty table.
    /// </summary>
    public DataSet GetCherryPatient(int nPatientId)
    {
      int nCherryApiKeyId;
      // Only the key id is wanted; the returned key text is discarded.
      GetCherryApiKeyByPracticeId(Client.LoggedPracticeId, out nCherryApiKeyId);
      if(nCherryApiKeyId <= 0)
      {
        return null;
      }

      return GetCherryPatient(nCherryApiKeyId, Client.LoggedPracticeId, nPatientId);
    }

    /// <summary>
    /// Selects live CherryPatients rows for the key, practice and patient into a table named
    /// CherryPatients; nothing here limits it to one row.
    /// </summary>
    public DataSet GetCherryPatient(int nCherryApiKeyId, int nPracticeId, int nPatientId)
    {
      var strSql = @"SELECT Id, CherryPatientId, PhoneNumber, PatientStatus, Balance, BalanceStatus, BalanceValidUntil, LastUpdatedDateTime
                        FROM {PracticesPrefix}CherryPatients
                        WHERE CherryApiKeyId = ?CherryApiKeyId AND PracticeId = ?PracticeId AND PatientId = ?PatientId AND IFNULL(Deleted, 0) = 0";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?PracticeId"] = nPracticeId;
      dctSqlArgs["?PatientId"] = nPatientId;

      return Client.GetDataSet(strSql, dctSqlArgs, 30, null, null, "CherryPatients");
    }

    /// <summary>
    /// For a batch of local patient ids, returns those with a live Cherry row for the logged
    /// practice, each row carrying the constant HasCherry = 1.
    /// </summary>
    public DataSet GetCherryIdsForPatientIds(List<int> patientIds)
    {
      var result = new DataSet();

      // A null or empty list, like a practice with no active key below, returns a DataSet with no
      // tables and runs no query.
      if (patientIds == null || patientIds.Count == 0)
      {
        return result;
      }

      int nCherryApiKeyId;
      GetCherryApiKeyByPracticeId(Client.LoggedPracticeId, out nCherryApiKeyId);
      if (nCherryApiKeyId <= 0)
      {
        return result;
      }

      string strSql = @"SELECT Id, PatientId, 1 AS HasCherry
                        FROM {PracticesPrefix}CherryPatients
                        WHERE CherryApiKeyId = ?CherryApiKeyId AND PracticeId = ?PracticeId AND PatientId IN (??PatientIds) AND IFNULL(Deleted, 0) = 0";

      var dctSqlArgs = new Dictionary<string, object>
      {
        {"?CherryApiKeyId", nCherryApiKeyId},
        {"?PracticeId", Client.LoggedPracticeId},
        {"??PatientIds", patientIds}
      };

      return Client.GetDataSet(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Inserts for the logged practice; unlike GetCherryPatient, which returns null, a practice
    /// with no active key makes this throw.
    /// </summary>
    public int InsertCherryPatient(int nPatientId, string strCherryPatientId, string strPhoneNumber, string strPatientStatus, double dBalance, string strBalanceStatus, DateTime dtBalanceValidUntil, int nUserId)
    {
      int nCherryApiKeyId;
      GetCherryApiKeyByPracticeId(Client.LoggedPracticeId, out nCherryApiKeyId);
      if(nCherryApiKeyId <= 0)
      {
        throw new Exception("Practice is not connected to Cherry.");
      }

      return InsertCherryPatient(nCherryApiKeyId, Client.LoggedPracticeId, nPatientId, strCherryPatientId, strPhoneNumber, strPatientStatus, dBalance, strBalanceStatus, dtBalanceValidUntil, nUserId);
    }

    /// <summary>
    /// Creation and last-update columns both take NOW() and the same user, so a new row starts with
    /// its last update equal to its creation.
    /// </summary>
    public int InsertCherryPatient(int nCherryApiKeyId, int nPracticeId, int nPatientId, string strCherryPatientId, string strPhoneNumber, string strPatientStatus, double dBalance, string strBalanceStatus, DateTime dtBalanceValidUntil, int nUserId)
    {
      var strSql = @"INSERT INTO {PracticesPrefix}CherryPatients (CherryApiKeyId, PracticeId, PatientId, CherryPatientId, PhoneNumber, PatientStatus, Balance, BalanceStatus, BalanceValidUntil, CreatedDateTime, CreatedUserId, LastUpdatedDateTime, LastUpdatedUserId)
                        VALUES (?CherryApiKeyId, ?PracticeId, ?PatientId, ?CherryPatientId, ?PhoneNumber, ?PatientStatus, ?Balance, ?BalanceStatus, ?BalanceValidUntil, NOW(), ?UserId, NOW(), ?UserId)";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?PracticeId"] = nPracticeId;
      dctSqlArgs["?PatientId"] = nPatientId;
      dctSqlArgs["?CherryPatientId"] = strCherryPatientId;
      dctSqlArgs["?PhoneNumber"] = strPhoneNumber;
      dctSqlArgs["?PatientStatus"] = strPatientStatus;
      dctSqlArgs["?Balance"] = dBalance;
      dctSqlArgs["?BalanceStatus"] = strBalanceStatus;
      dctSqlArgs["?BalanceValidUntil"] = dtBalanceValidUntil;
      dctSqlArgs["?UserId"] = nUserId;

      return Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Updates one row by Id, including its CherryPatientId; PhoneNumber and the soft-delete
    /// columns are not changed.
    /// </summary>
    public void UpdateCherryPatient(int nId, string strCherryPatientId, string strPatientStatus, double dBalance, string strBalanceStatus, DateTime dtBalanceValidUntil, int nUserId)
    {
      var strSql = @"UPDATE {PracticesPrefix}CherryPatients SET CherryPatientId = ?CherryPatientId, PatientStatus = ?PatientStatus, Balance = ?Balance, BalanceStatus = ?BalanceStatus, BalanceValidUntil = ?BalanceValidUntil, LastUpdatedDateTime = NOW(), LastUpdatedUserId = ?UserId WHERE Id = ?Id";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryPatientId"] = strCherryPatientId;
      dctSqlArgs["?PatientStatus"] = strPatientStatus;
      dctSqlArgs["?Balance"] = dBalance;
      dctSqlArgs["?BalanceStatus"] = strBalanceStatus;
      dctSqlArgs["?BalanceValidUntil"] = dtBalanceValidUntil;
      dctSqlArgs["?UserId"] = nUserId;
      dctSqlArgs["?Id"] = nId;

      Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Updates every row holding this Cherry patient id, with no practice, key or Deleted filter,
    /// and returns the number of rows changed, so 0 tells the caller no local row has that id.
    /// CherryPatientId itself is not rewritten.
    /// </summary>
    public int UpdateCherryPatientByCherryPatientId(string strCherryPatientId, string strPatientStatus, double dBalance, string strBalanceStatus, DateTime dtBalanceValidUntil, int nUserId)
    {
      var strSql = @"UPDATE {PracticesPrefix}CherryPatients SET PatientStatus = ?PatientStatus, Balance = ?Balance, BalanceStatus = ?BalanceStatus, BalanceValidUntil = ?BalanceValidUntil, LastUpdatedDateTime = NOW(), LastUpdatedUserId = ?UserId WHERE CherryPatientId = ?CherryPatientId";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryPatientId"] = strCherryPatientId;
      dctSqlArgs["?PatientStatus"] = strPatientStatus;
      dctSqlArgs["?Balance"] = dBalance;
      dctSqlArgs["?BalanceStatus"] = strBalanceStatus;
      dctSqlArgs["?BalanceValidUntil"] = dtBalanceValidUntil;
      dctSqlArgs["?UserId"] = nUserId;

      int nROwsAffected;
      // This Execute overload reports the affected row count through its out parameter.
      Client.Execute(strSql, dctSqlArgs, out nROwsAffected);
      return nROwsAffected;
    }

    /// <summary>
    /// Attaches a Cherry patient id and balance data to rows found by phone number, with no
    /// practice or key filter. Only rows whose CherryPatientId is empty are changed, so a row that
    /// already holds a Cherry id keeps it; no row count is returned.
    /// </summary>
    public void UpdateCherryPatientByPhoneNumber(string strCherryPatientId, string strPhoneNumber, string strPatientStatus, double dBalance, string strBalanceStatus, DateTime dtBalanceValidUntil, int nUserId)
    {
      var strSql = @"UPDATE {PracticesPrefix}CherryPatients SET CherryPatientId = ?CherryPatientId, PatientStatus = ?PatientStatus, Balance = ?Balance, BalanceStatus = ?BalanceStatus, BalanceValidUntil = ?BalanceValidUntil, LastUpdatedDateTime = NOW(), LastUpdatedUserId = ?UserId WHERE PhoneNumber = ?PhoneNumber AND CherryPatientId = ''";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryPatientId"] = strCherryPatientId;
      dctSqlArgs["?PhoneNumber"] = strPhoneNumber;
      dctSqlArgs["?PatientStatus"] = strPatientStatus;
      dctSqlArgs["?Balance"] = dBalance;
      dctSqlArgs["?BalanceStatus"] = strBalanceStatus;
      dctSqlArgs["?BalanceValidUntil"] = dtBalanceValidUntil;
      dctSqlArgs["?UserId"] = nUserId;

      Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Soft-deletes the logged practice's patient rows under the logged user. The key id is not
    /// checked: with no active key it is 0, and the update then matches only rows stored with
    /// CherryApiKeyId 0.
    /// </summary>
    public void DeleteCherryPatient(int nPatientId)
    {
      int nCherryApiKeyId;
      GetCherryApiKeyByPracticeId(Client.LoggedPracticeId, out nCherryApiKeyId);

      DeleteCherryPatient(nCherryApiKeyId, Client.LoggedPracticeId, nPatientId, Client.LoggedUserId);
    }

    void DeleteCherryPatient (int nCherryApiKeyId, int nPracticeId, int nPatientId, int nUserId)
    {
      var strSql = @"UPDATE {PracticesPrefix}CherryPatients SET Deleted = ?Deleted, DeletedDateTime = NOW(), DeletedUserId = ?UserId WHERE CherryApiKeyId = ?CherryApiKeyId AND PracticeId = ?PracticeId AND PatientId = ?PatientId AND IFNULL(Deleted, 0) = 0";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?Deleted"] = true;
      dctSqlArgs["?UserId"] = nUserId;
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?PracticeId"] = nPracticeId;
      dctSqlArgs["?PatientId"] = nPatientId;

      Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Soft-deletes all live patient rows for one key and practice, whatever their PatientId.
    /// </summary>
    public void DeleteCherryPatients(int nCherryApiKeyId, int nPracticeId, int nUserId)
    {
      var strSql = "UPDATE {PracticesPrefix}CherryPatients SET Deleted = ?Deleted, DeletedDateTime = NOW(), DeletedUserId = ?UserId WHERE CherryApiKeyId = ?CherryApiKeyId AND PracticeId = ?PracticeId AND IFNULL(Deleted, 0) = 0";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?Deleted"] = true;
      dctSqlArgs["?UserId"] = nUserId;
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?PracticeId"] = nPracticeId;

      Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Reads a payment by row id; CherryPaymentId and CherryPaymentStatus come back as '' instead
    /// of NULL, so they read as strings without DBNull checks.
    /// </summary>
    public DataRow GetCherryPaymentById(int nId)
    {
      var strSql =    @"SELECT Id, CherryApiKeyId, PracticeId, CherryPracticeId, CherryPatientId, PatientId, PatientBillId, IFNULL(CherryPaymentId, '') AS CherryPaymentId, IFNULL(CherryPaymentStatus, '') AS CherryPaymentStatus
                        FROM {PracticesPrefix}CherryPayments
                        WHERE Id = ?Id";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?Id"] = nId;

      return Client.GetDataRow(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Maps a Cherry payment id to the local practice stored on it, searching all practices.
    /// </summary>
    public int GetCherryPaymentPracticeIdByCherryPaymentId(string strCherryPaymentId)
    {
      var strSql =    @"SELECT PracticeId
                        FROM {PracticesPrefix}CherryPayments
                        WHERE CherryPaymentId = ?CherryPaymentId";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryPaymentId"] = strCherryPaymentId;

      return Client.GetValue<int>(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Returns the row id and the stored CherryPractice text, '' when NULL, for a Cherry payment
    /// id.
    /// </summary>
    public DataRow GetCherryPaymentByCherryPaymentId(string strCherryPaymentId)
    {
      var strSql =    @"SELECT Id, IFNULL(CherryPractice, '') AS CherryPractice
                        FROM {PracticesPrefix}CherryPayments
                        WHERE CherryPaymentId = ?CherryPaymentId";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryPaymentId"] = strCherryPaymentId;

      return Client.GetDataRow(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Counts this key and practice's payments still in processing: a row counts when
    /// CherryPaymentStatus is one of the listed strings or CherryPaymentResponse equals PROCESSING.
    /// Example: rows with status PROCESSING, status COMPLETE, and status NULL with response
    /// PROCESSING give 2, since NULL fails the IN test but the OR clause matches.
    /// </summary>
    public int GetCherryPaymentsInProcessingCount(int nCherryApiKeyId, int nPracticeId)
    {
      // String.Format gets no arguments, so it only turns the doubled braces into the single
      // {PracticesPrefix} token the other statements use.
      var strSql = String.Format(@"SELECT COUNT(Id) AS PaymentsCount
                        FROM {{PracticesPrefix}}CherryPayments
                        WHERE CherryApiKeyId = ?CherryApiKeyId AND PracticeId = ?PracticeId AND 
                            (CherryPaymentStatus IN(??CherryPaymentStatusProcessing) OR CherryPaymentResponse IN(?CherryPaymentResponseProcessing))
                        ");

      string[] cherryPaymentsProcessingStatuses = { "PROCESSING", "PROCESSSING" };  // Mis-spelled status in API docs

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?PracticeId"] = nPracticeId;
      // The array under the ?? key fills the IN list; the single response value below uses a plain
      // ? key.
      dctSqlArgs["??CherryPaymentStatusProcessing"] = cherryPaymentsProcessingStatuses;
      dctSqlArgs["?CherryPaymentResponseProcessing"] = "PROCESSING";

      return Client.GetValue<int>(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Inserts a payment with amount, request response and Cherry payment id; the Cherry status,
    /// date and contract columns are not set here, and UpdateCherryPayment is the method in this
    /// class that writes them.
    /// </summary>
    public int InsertCherryPayment(int nCherryApiKeyId, int nPracticeId, int nCherryPracticeId, int nCherryPatientId, int nPatientId, int nPatientBillId, int nProviderId, int nServiceFacilityId, double dAmount, string strCherryResponse, string strCherryPaymentId, int nUserId)
    {
      var strSql = @"INSERT INTO {PracticesPrefix}CherryPayments (CherryApiKeyId, PracticeId, CherryPracticeId, CherryPatientId, PatientId, PatientBillId, ProviderId, ServiceFacilityId, Amount, 
                            CherryResponse, CherryPaymentId, 
                            CreatedDateTime, CreatedUserId, LastUpdatedDateTime, LastUpdatedUserId) 
                        VALUES(?CherryApiKeyId, ?PracticeId, ?CherryPracticeId, ?CherryPatientId, ?PatientId, ?PatientBillId, ?ProviderId, ?ServiceFacilityId, ?Amount, 
                            ?CherryResponse, ?CherryPaymentId, 
                            NOW(), ?UserId, NOW(), ?UserId)";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?PracticeId"] = nPracticeId;
      dctSqlArgs["?CherryPracticeId"] = nCherryPracticeId;
      dctSqlArgs["?CherryPatientId"] = nCherryPatientId;
      dctSqlArgs["?PatientId"] = nPatientId;
      dctSqlArgs["?PatientBillId"] = nPatientBillId;
      dctSqlArgs["?ProviderId"] = nProviderId;
      dctSqlArgs["?ServiceFacilityId"] = nServiceFacilityId;
      
      dctSqlArgs["?Amount"] = dAmount;
      dctSqlArgs["?CherryResponse"] = strCherryResponse;
      dctSqlArgs["?CherryPaymentId"] = strCherryPaymentId;

      dctSqlArgs["?UserId"] = nUserId;

      return Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Stores Cherry's details for a payment by row id: raw response, practice, dates, amount as a
    /// string, status and contract id, plus update time and user. This is where CherryPaymentStatus
    /// is written, the column GetCherryPaymentsInProcessingCount reads.
    /// </summary>
    public void UpdateCherryPayment(int nId, string strCherryResponse, string strCherryPractice, DateTime dtCherryDateCreated, string strCherryPurchaseAmount, string strCherryPaymentStatus, DateTime dtCherryDateProcessed, string strCherryContractId, int nUserId)
    {
      var strSql = @"UPDATE {PracticesPrefix}CherryPayments SET CherryResponse = ?CherryResponse, CherryPractice = ?CherryPractice, 
                        CherryDateCreated = ?CherryDateCreated, CherryPurchaseAmount = ?CherryPurchaseAmount, CherryPaymentStatus = ?CherryPaymentStatus, 
                        CherryDateProcessed = ?CherryDateProcessed, CherryContractId = ?CherryContractId, 
                        LastUpdatedDateTime = NOW(), LastUpdatedUserId = ?UserId 
                        WHERE Id = ?Id";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?CherryResponse"] = strCherryResponse;
      dctSqlArgs["?CherryPractice"] = strCherryPractice;
      dctSqlArgs["?CherryDateCreated"] = dtCherryDateCreated;
      dctSqlArgs["?CherryPurchaseAmount"] = strCherryPurchaseAmount;
      dctSqlArgs["?CherryPaymentStatus"] = strCherryPaymentStatus;
      dctSqlArgs["?CherryDateProcessed"] = dtCherryDateProcessed;
      dctSqlArgs["?CherryContractId"] = strCherryContractId;

      dctSqlArgs["?UserId"] = nUserId;
      dctSqlArgs["?Id"] = nId;

      Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Logs a call's request text, method and body with NOW() as RequestDateTime; the response
    /// columns stay empty until UpdateCherryRequest is called for the row.
    /// </summary>
    public int InsertCherryRequest(int nPracticeId, int nCherryApiKeyId, int nPatientId, string strRequest, string strRequestMethod, string strRequestContent)
    {
      var strSql = @"INSERT INTO {PracticesPrefix}CherryRequests (PracticeId, CherryApiKeyId, PatientId, RequestDateTime, Request, RequestMethod, RequestContent) 
                        VALUES(?PracticeId, ?CherryApiKeyId, ?PatientId, NOW(), ?Request, ?RequestMethod, ?RequestContent)";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?PracticeId"] = nPracticeId;
      dctSqlArgs["?CherryApiKeyId"] = nCherryApiKeyId;
      dctSqlArgs["?PatientId"] = nPatientId;
      dctSqlArgs["?Request"] = strRequest;
      dctSqlArgs["?RequestMethod"] = strRequestMethod;
      dctSqlArgs["?RequestContent"] = strRequestContent;

      return Client.Execute(strSql, dctSqlArgs);
    }

    /// <summary>
    /// Completes a log row by its Id with the response body and the database time it was recorded.
    /// </summary>
    public void UpdateCherryRequest(int nId, string strResponseContent)
    {
      var strSql = @"UPDATE {PracticesPrefix}CherryRequests SET ResponseDateTime = NOW(), ResponseContent = ?ResponseContent WHERE Id = ?Id";

      var dctSqlArgs = new Dictionary<string, object>();
      dctSqlArgs["?ResponseContent"] = strResponseContent;
      dctSqlArgs["?Id"] = nId;

      Client.Execute(strSql, dctSqlArgs);
    }

    public void DeleteRequests()
    {
      // TIMESTAMPDIFF over DATE() values counts whole calendar days and ignores time of day, so a
      // request made 31 days before today is removed and one made 30 days before is kept.
      var strSql = "DELETE FROM {PracticesPrefix}CherryRequests WHERE TIMESTAMPDIFF(DAY, DATE(RequestDateTime), DATE(NOW())) > 30;";

      // The statement has no parameters, so the Execute overload without an argument dictionary is
      // used.
      Client.Execute(strSql);
    }
  }
}
