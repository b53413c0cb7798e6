/*
 * Reads and writes a patient's medication list in the ClinicalMedications table through
 * parameterised SQL run by the inherited Client. Rows are soft-deleted by setting DeletedUserId,
 * and most reads skip rows where it is non-zero. Two placeholder entries, "None Indicated" and "Up
 * to date", are kept in line with real medications: after inserts, edits and deletes,
 * UpdateUpToDateActive leaves an "Up to date" row active only when it is the newest entry, and
 * UpdateNoneIndicatedNKDANNMAIfNeeded switches "None Indicated" on or off from the counts that
 * GetCountsByPatientId returns. Full write paths run in this order: write the row, add a clinical
 * audit entry, recompute the placeholder flags, optionally save a clinical reminder, then create
 * ADT messages for the patient. The many Insert and InsertInfo overloads fill in defaults and
 * funnel into two full Insert methods, one for prescriptions and one for directly entered
 * medications.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.Cryptography;
using JaltaLio.Log;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database {
  /// <summary>
  /// Holds no state of its own; every query and follow-up call goes through Client, so each method
  /// acts at once on the database it is connected to.
  /// </summary>
  public class ClinicalMedications : DataAccessObject, IClinicalMedications {
    /// <summary>
    /// Rows come back active first, then by entry day newest first, with the higher id first among
    /// entries on the same day, because DATE() drops the time of day.
    /// </summary>
    public DataSet GetByPatientForListView(int nPatientId, bool bGetDataForMainWindowIcons = false) {
      string strQuery = @"SELECT cmedicationid, 
                                DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                medname,
                                IF(IFNULL(medname,'')='none indicated','', Instructions) AS Instructions,
                                prescriber,
                                NDC,
                                Active,
                                DrugId,
                                DrugDBTypeId
                            FROM ClinicalMedications 
                            WHERE PatientId = ?patientid AND DeletedUserId=0 
                            ORDER BY Active DESC, DATE(EntryDate) DESC, CMedicationId DESC";
      var cmdParams = new Dictionary<string, object> {
        {"?patientid", nPatientId}
      };
      DataSet medsDataSet = Client.GetDataSet(strQuery, cmdParams);
      // When asked, the tables returned by the patient icon query are added to the same DataSet,
      // so callers find the medication rows first and the icon data after them.
      if (bGetDataForMainWindowIcons) {
        medsDataSet.AddDataTables(Client.Patients.GetDataForMainWindowIcons(nPatientId, 0, 0, false, true, false, false, false, false, false, false));
      }
      return medsDataSet;
    }

    /// <summary>
    /// Gives at most the six newest non-deleted entries, each labelled as the entry date in
    /// month/day/year form, a dash, and the medication name.
    /// </summary>
    public DataSet GetByPatientForMenu(int nPatientId) {
      // The id is cast to a signed integer, which fixes the type of the returned column.
      string strQuery = @"SELECT CAST(CMedicationId AS SIGNED) AS CMedicationId, 
                                 CONCAT(DATE_FORMAT(entrydate,'%m/%d/%Y'), ' - ', MedName) as label
                          FROM ClinicalMedications 
                          WHERE PatientId = ?patientid 
                          AND DeletedUserId=0
                          ORDER BY DATE(EntryDate) DESC, CMedicationId DESC LIMIT 6";

      var cmdParams = new Dictionary<string, object> {{"?patientid", nPatientId}};

      return Client.GetDataSet(strQuery, cmdParams);
    }

    /// <summary>
    /// Returns whole rows for active, non-deleted medications, leaving out the two placeholder
    /// names and capping the result at sixty rows, newest entry day first.
    /// </summary>
    public DataSet GetByPatientIdForNewPrescription(int nPatientId) {
      string strQuery = "SELECT * FROM ClinicalMedications WHERE PatientId = ?patientid AND DeletedUserId = 0 AND Active = 1 AND MedName NOT IN ('None Indicated', 'Up to Date') ORDER BY DATE(EntryDate) DESC, CMedicationId DESC LIMiT 60";
      var cmdParams = new Dictionary<string, object> {
        {"?patientid", nPatientId}
      };
      return Client.GetDataSet(strQuery, cmdParams);
    }

    /// <summary>
    /// With bActiveOnly left true only active rows are returned; passing false also returns
    /// inactive ones, though deleted rows and the three placeholder names are always excluded.
    /// </summary>
    public DataSet GetByPatientId(int nPatientId, bool bActiveOnly = true) {
      // The LEFT JOIN keeps medications whose ProviderId has no match in Providers, and IFNULL
      // gives them an empty provider name.
      string strQuery = @"SELECT ClinicalMedications.*, IFNULL(Providers.provider,'') AS provider 
                            FROM ClinicalMedications 
                            LEFT JOIN Providers ON (Providers.providerId = ClinicalMedications.providerId)
                            WHERE ClinicalMedications.PatientId = ?patientid AND ClinicalMedications.DeletedUserId = 0 AND 
                            LOWER(ClinicalMedications.medname)!='up to date' AND 
                            LOWER(ClinicalMedications.medname)!='none indicated' AND 
                            LOWER(ClinicalMedications.medname)!='reconciliation' ";
      // The clause ends with a trailing space so that the ORDER BY appended next stays a separate
      // token.
      if (bActiveOnly)
        strQuery += "AND ClinicalMedications.Active=1 ";
      strQuery += "ORDER BY DATE(ClinicalMedications.EntryDate) DESC, ClinicalMedications.CMedicationId DESC";

      var cmdParams = new Dictionary<string, object>() {{"?patientid", nPatientId}};
      return Client.GetDataSet(strQuery, cmdParams);
    }

    /// <summary>
    /// The first row counts non-deleted rows that are active or named "none indicated" in any case,
    /// active or not; the second counts only active "none indicated" rows.
    /// UpdateNoneIndicatedNKDANNMAIfNeeded reads these rows by position, so their order must stay
    /// as written.
    /// </summary>
    public DataTable GetCountsByPatientId(int nPatientId) {
      string strQuery = @"SELECT 'Medications' As Description, COUNT(cmedicationid) FROM ClinicalMedications WHERE PatientId = ?patientid AND DeletedUserId = 0 AND (Active=1 OR LOWER(medname)='none indicated')
                           UNION ALL
                          SELECT 'Medications None Indicated Active' As Description, COUNT(cmedicationid) FROM ClinicalMedications WHERE PatientId = ?patientid AND medname = 'none indicated' AND DeletedUserId = 0 AND Active = 1";
      var cmdParams = new Dictionary<string, object>() {{"?patientid", nPatientId}};
      return Client.GetDataTable(strQuery, cmdParams);
    }

    /// <summary>
    /// Same filter as the active-only GetByPatientId, but without the provider join, and it returns
    /// a single table.
    /// </summary>
    public DataTable GetForHL7(int nPatientId) {
      string strQuery = @"SELECT * FROM ClinicalMedications 
                                           WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND 
                                           LOWER(medname)!='up to date' AND 
                                           LOWER(medname)!='none indicated' AND 
                                           LOWER(medname)!='reconciliation' AND Active=1 
                                           ORDER BY DATE(EntryDate) DESC, CMedicationId DESC";
      var dictionary = new Dictionary<string, object> {{"?PatientId", nPatientId}};
      return Client.GetDataTable(strQuery, dictionary);
    }

    /// <summary>
    /// Looks up by primary key alone, so a soft-deleted row is still returned.
    /// </summary>
    public DataRow GetById(int nCMedicationID) {
      string strQuery = "SELECT * FROM ClinicalMedications WHERE CMedicationId=?cmedicationid";
      var cmdParams = new Dictionary<string, object>() {{"?cmedicationid", nCMedicationID}};
      return Client.GetDataRow(strQuery, cmdParams);
    }

    /// <summary>
    /// Collects ids of active, non-deleted rows, newest entry date and time first; "None Indicated"
    /// rows are kept, since only "up to date" is filtered out.
    /// </summary>
    public List<int> GetIdsByPatientId(int nPatientId) {
      List<int> list = new List<int>();

      string strQuery = @"SELECT CMedicationId 
                        FROM ClinicalMedications 
                        WHERE patientid = ?patientid 
                        AND active = 1
                        AND LOWER(MedName) != 'up to date'
                        AND deleteduserid = 0 ORDER BY entrydate DESC";

      var cmdParams = new Dictionary<string, object>() {{"?patientid", nPatientId}};
      DataSet dataSet = Client.GetDataSet(strQuery, cmdParams);

      // A null DataSet or one with no tables gives an empty list rather than an exception.
      if (dataSet != null && dataSet.Tables.Count > 0) {
        foreach (DataRow entry in dataSet.Tables[0].Rows) {
          list.Add(Convert.ToInt32(entry["CMedicationId"]));
        }
      }
      return list;
    }

    /// <summary>
    /// A call with only a patient id binds to this overload, because C# prefers the candidate that
    /// needs no omitted optional argument, so the bool overload is reached only when its flag is
    /// passed explicitly.
    /// </summary>
    public DataSet GetByPatientId(int nPatientId) {
      string strQuery = @"SELECT * 
                        FROM ClinicalMedications 
                        WHERE patientid = ?patientid 
                        AND active = 1
                        AND LOWER(MedName) != 'up to date'
                        AND deleteduserid = 0 ORDER BY entrydate DESC";
      var cmdParams = new Dictionary<string, object>() {{"?patientid", nPatientId}};
      return Client.GetDataSet(strQuery, cmdParams);
    }

    /// <summary>
    /// Counts non-deleted rows whose expiration is today or later on the database server's date, or
    /// which carry the no-expiration or long-term flag; the Active flag is not checked.
    /// </summary>
    public DataRow GetDataRowCurrentCountByPatientId(int nPatientId) {
      string strQuery = @"SELECT COUNT(*) as CurrentCount FROM ClinicalMedications WHERE PatientId = ?patientid AND DeletedUserId = 0 AND (ExpirationDate >= CURDATE() OR NoExpiration = 1 OR Longterm = 1) AND LOWER(medname) != 'none indicated'";
      var cmdParams = new Dictionary<string, object>() {{"?patientid", nPatientId}};
      return Client.GetDataRow(strQuery, cmdParams);
    }

    /// <summary>
    /// Picks the newest entry by day, with the higher id winning ties within the same day;
    /// UpdateUpToDateActive relies on this ordering.
    /// </summary>
    public int GetMostRecentIdByPatientId(int nPatientId) {
      string strQuery = "SELECT cmedicationid FROM ClinicalMedications WHERE PatientId = ?patientid AND DeletedUserId = 0 ORDER BY DATE(EntryDate) DESC, CMedicationId DESC LIMIT 1";
      var cmdParams = new Dictionary<string, object> {{"?patientid", nPatientId}};
      return Client.GetValue<int>(strQuery, cmdParams);
    }

    /// <summary>
    /// Only the date part of EntryDate is compared, so the time of day in dtEntryDate does not
    /// affect the match.
    /// </summary>
    public int GetIdByPatientIdAndDateAndName(int nPatientId, DateTime dtEntryDate, string strMedName) {
      string strQuery = "SELECT cmedicationid FROM ClinicalMedications WHERE PatientId=?patientid AND DATE(EntryDate)=?entrydate AND MedName=?medication AND DeletedUserId=0";
      var cmdParams = new Dictionary<string, object>() {{"?patientid", nPatientId}, {"?entrydate", dtEntryDate}, {"?medication", strMedName}};
      return Client.GetValue<int>(strQuery, cmdParams);
    }

    public int GetIdByPatientIdAndGuid(int nPatientId, string strGuid) {
      string strQuery = "SELECT cmedicationid FROM ClinicalMedications WHERE PatientId=?patientid AND Guid=?guid AND DeletedUserId=0";
      var cmdParams = new Dictionary<string, object>() {{"?patientid", nPatientId}, {"?guid", strGuid}};
      return Client.GetValue<int>(strQuery, cmdParams);
    }

    /// <summary>
    /// Matches a row whose PrescriptionGuid or OriginalPrescriptionGuid equals either passed value,
    /// so a record is found from either guid of the pair; deleted rows are not filtered out.
    /// </summary>
    public int GetIdByPatientIdAndOriginalGuid(int nPatientId, string strPrescriptionGuid, string strOriginalPrescriptionGuid) {
      string strQuery = "SELECT cmedicationid FROM ClinicalMedications WHERE PatientId = ?PatientId AND (PrescriptionGuid IN(?PrescriptionGuid, ?OriginalPrescriptionGuid) OR OriginalPrescriptionGuid IN (?PrescriptionGuid, ?OriginalPrescriptionGuid))";
      var dictionary = new Dictionary<string, object> {
        {"?PatientId", nPatientId},
        {"?PrescriptionGuid", strPrescriptionGuid},
        {"?OriginalPrescriptionGuid", strOriginalPrescriptionGuid}
      };
      DataRow dataRow = Client.GetDataRow(strQuery, dictionary);
      if (dataRow != null) {
        return Convert.ToInt32(dataRow["cmedicationid"]);
      }
      // Zero is returned when no row matches.
      return 0;
    }

    /// <summary>
    /// True when at least one prescription of this patient with the given refill request guid is
    /// joined to a medication row through a shared prescription guid.
    /// </summary>
    public bool ExistsWithRefillGuid(int nPatientId, string strRefillRequestGuid) {
      string strQuery = @"SELECT COUNT(*) AS COUNT
                            FROM Prescriptions JOIN clinicalmedications ON clinicalmedications.prescriptionguid = Prescriptions.prescriptionguid
                            WHERE Prescriptions.patientid = ?PatientId AND Prescriptions.refillrequestguid = ?strRefillRequestGuid; ";
      var dictionary = new Dictionary<string, object>() {{"?PatientId", nPatientId}, {"?strRefillRequestGuid", strRefillRequestGuid}};
      return Client.GetValue<int>(strQuery, dictionary) > 0;
    }

    /// <summary>
    /// PrescriptionGuid = '' matches only an empty string; under SQL rules a NULL guid does not
    /// satisfy it, so such a row counts as not found.
    /// </summary>
    public bool ExistsWithIdAndEmptyGuid(int nPatientId, int nCMedicationId) {
      string strQuery = "SELECT count(*) as count FROM ClinicalMedications WHERE PatientId = ?PatientId AND CMedicationId = ?CMedicationId AND PrescriptionGuid = ''";
      var dictionary = new Dictionary<string, object> {
        {"?PatientId", nPatientId},
        {"?CMedicationId", nCMedicationId}
      };
      return Client.GetValue<int>(strQuery, dictionary) > 0;
    }

    /// <summary>
    /// Returns the record's Guid, first creating and storing a new one when the stored value is
    /// missing or not a valid GUID.
    /// </summary>
    public string GetGuidById(int nCMedicationId) {
      string strQuery = "SELECT Guid FROM ClinicalMedications WHERE CMedicationId=?recordid";
      var cmdParams = new Dictionary<string, object> {
        {"?recordid", nCMedicationId}
      };
      DataRow dataRow = Client.GetDataRow(strQuery, cmdParams);
      string strGuid = "";
      if (dataRow != null) {
        strGuid = Convert.ToString(dataRow["Guid"]);
      }
      // The Guid constructor is used only as a format check; any parse exception clears the value
      // so that a replacement is generated below.
      try {
        new Guid(strGuid);
      } catch (Exception) {
        strGuid = "";
      }
      // When no row has the given id the UPDATE changes nothing, but the freshly generated value
      // is still returned.
      if (strGuid.Length == 0) {
        strGuid = Guid.NewGuid().ToString();
        strQuery = "UPDATE ClinicalMedications SET Guid=?guid WHERE CMedicationId=?recordid";
        cmdParams = new Dictionary<string, object> {
          {"?guid", strGuid},
          {"?recordid", nCMedicationId}
        };
        Client.Execute(strQuery, cmdParams);
      }
      return strGuid;
    }

    /// <summary>
    /// Prescription insert without a DrugDBTypeId; the empty string is passed on to the full
    /// prescription Insert.
    /// </summary>
    public int Insert(int nPatientId, DateTime dtPrescribed, bool bActive, string strMedication, string strDispense, string strInstructions, string strAdditionalInstructions, string strRefills, string strPrescriber, int nProviderId, int nDrugId, string strPrescriptionGuid, string strOriginalPrescriptionGuid, int nPrescriptionDetailId, string strNDC) {
      return Insert(nPatientId, dtPrescribed, bActive, strMedication, strDispense, strInstructions, strAdditionalInstructions, strRefills, strPrescriber, nProviderId, nDrugId, strPrescriptionGuid, strOriginalPrescriptionGuid, nPrescriptionDetailId, strNDC, "");
    }

    /// <summary>
    /// Fills in the reminder defaults: no reminder change, reminder id 0, a due date of 1 January
    /// 1900, user 0 and empty summary and status; the full Insert then receives an empty
    /// DrugDBTypeId.
    /// </summary>
    public int InsertInfo(int nPatientId, DateTime dtEntryDate, bool bActive, string strMedication, string strInstructions, string strAdditionalInstructions, string strPrescriber, int nProviderId, int nDrugId, bool bAdministeredInOffice, string strNDC, string strRxNormCode) {
      return Insert(nPatientId, dtEntryDate, bActive, strMedication, strInstructions, strAdditionalInstructions, strPrescriber, nProviderId, nDrugId, bAdministeredInOffice, strNDC, strRxNormCode, false, 0, new DateTime(1900, 1, 1), 0, "", "");
    }

    public int Insert(int nPatientId, DateTime dtEntryDate, bool bActive, string strMedication, string strInstructions, string strAdditionalInstructions, string strPrescriber, int nProviderId, int nDrugId, bool bAdministeredInOffice, string strNDC, string strRxNormCode, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus) {
      return Insert(nPatientId, dtEntryDate, bActive, strMedication, strInstructions, strAdditionalInstructions, strPrescriber, nProviderId, nDrugId, bAdministeredInOffice, strNDC, strRxNormCode, bClinicalReminderChanged, nPatientClinicalReminderId, dateClinicalReminderDueDate, nClinicalReminderUserId, strClinicalReminderSummary, strStatus, "");
    }

    /// <summary>
    /// Stamps the placeholder with the server's time, not the local clock, inserts it active, then
    /// creates ADT messages for the patient.
    /// </summary>
    public int InsertNoneIndicated(int nPatientId) {
      int result = InsertInfo(nPatientId, Client.JaltaLioClock.GetServerDateTime(), true, "None Indicated", "", "", "", 0, 0, false, "", "");
      Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
      return result;
    }

    /// <summary>
    /// Because the new row is the newest, UpdateUpToDateActive inside the insert keeps it active
    /// and turns off every older "Up to date" row.
    /// </summary>
    public int InsertUpToDate(int nPatientId) {
      int result = InsertInfo(nPatientId, Client.JaltaLioClock.GetServerDateTime(), true, "Up to date", "", "", "", 0, 0, false, "", "");
      Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
      return result;
    }

    /// <summary>
    /// RxNormCode and DrugDBTypeID are not written here; strStatus is only passed to the reminder
    /// save.
    /// </summary>
    public void Update(int nPatientId, int nCMedicationID, DateTime dtEntryDate, bool bActive, string strMedication, string strInstructions, string strAdditionalInstructions, string strPrescriber, int nProviderId, int nDrugId, bool bAdministeredInOffice, string strNDC, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus) {
      string strQuery = @"UPDATE ClinicalMedications SET EntryDate=?entrydate, Active=?active, MedName=?medication, Instructions = ?Instructions, AdditionalInstructions = ?AdditionalInstructions, Prescriber=?prescriber, ProviderId=?providerid, DrugId=?drugid, AdministeredInOffice = ?AdministeredInOffice, NDC = ?NDC WHERE CMedicationId=?cmedicationid";
      var cmdParams = new Dictionary<string, object>() {{"?entrydate", dtEntryDate}, {"?active", bActive}, {"?medication", strMedication}, {"?Instructions", strInstructions}, {"?AdditionalInstructions", strAdditionalInstructions}, {"?prescriber", strPrescriber}, {"?providerid", nProviderId}, {"?cmedicationid", nCMedicationID}, {"?drugid", nDrugId}, {"?AdministeredInOffice", bAdministeredInOffice}, {"?NDC", strNDC}};
      Client.Execute(strQuery, cmdParams);

      // The placeholder flags are recomputed after the write because a changed EntryDate or Active
      // value can change which row is newest and what the counts show.
      Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMedications, nCMedicationID, (int)Actions.ActionEdit, "");
      UpdateUpToDateActive(nPatientId);
      UpdateNoneIndicatedNKDANNMAIfNeeded(nPatientId);
      // The reminder is saved only when the caller flags a change, and it is keyed to this
      // medication's id.
      if (bClinicalReminderChanged) {
        Client.PatientClinicalReminders.SaveClinicalReminder(nPatientId, (int)Tables.TableClinicalMedications, nCMedicationID, nPatientClinicalReminderId, dateClinicalReminderDueDate, nClinicalReminderUserId, strClinicalReminderSummary, strStatus);
      }
      Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
    }

    public void UpdatePrescriptions(int nPatientId, int nCMedicationId, string strInstructions, string strAdditionalInstructions, bool bActive, string strPrescriptionGuid, string strOriginalPrescriptionGuid, string strNDC) {
      UpdatePrescriptions(nPatientId, nCMedicationId, strInstructions, strAdditionalInstructions, bActive, strPrescriptionGuid, strOriginalPrescriptionGuid, strNDC, "");
    }

    /// <summary>
    /// Writes core fields and an audit entry only; unlike Update it does not recompute the
    /// placeholder flags, save reminders or create ADT messages.
    /// </summary>
    public void UpdateInfo(int nPatientId, int nCMedicationID, DateTime dtEntryDate, bool bActive, string strMedication, string strInstructions, string strPrescriber, int nProviderId, int nDrugId) {
      string strQuery = "UPDATE ClinicalMedications SET EntryDate=?entrydate, Active=?active, MedName=?medication, Instructions=?Instructions, Prescriber=?prescriber, ProviderId=?providerid, DrugId=?drugid WHERE CMedicationId=?cmedicationid";
      var cmdParams = new Dictionary<string, object> {
        {
          "?entrydate",
          dtEntryDate
        },
        {
          "?active",
          bActive
        },
        {
          "?medication",
          strMedication
        },
        {
          "?Instructions",
          strInstructions
        },
        {
          "?prescriber",
          strPrescriber
        },
        {
          "?providerid",
          nProviderId
        },
        {
          "?cmedicationid",
          nCMedicationID
        },
        {
          "?drugid",
          nDrugId
        }
      };
      Client.Execute(strQuery, cmdParams);
      Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMedications, nCMedicationID, (int)Actions.ActionEdit);
    }

    /// <summary>
    /// Changes only the Active flag and records an audit entry, with no placeholder recompute.
    /// </summary>
    public void UpdateActive(int nPatientId, int nCMedicationId, bool bActive) {
      string strQuery = "UPDATE ClinicalMedications SET Active = ?Active WHERE CMedicationId = ?CMedicationId";
      var cmdParams = new Dictionary<string, object> {
        {"?Active", bActive},
        {"?CMedicationId", nCMedicationId}
      };
      Client.Execute(strQuery, cmdParams);
      Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMedications, nCMedicationId, (int)Actions.ActionEdit);
    }

    /// <summary>
    /// The name is compared in lower case and only rows with DrugId 0 are touched; DeletedUserId is
    /// not in the WHERE clause, so soft-deleted placeholder rows change too.
    /// </summary>
    public void UpdateNoneIndicatedActive(int nPatientId, bool bActive) {
      string strQuery = "UPDATE ClinicalMedications SET Active = ?active WHERE PatientId = ?patientId AND LOWER(medname) = 'none indicated' AND drugid = 0";
      // On activation the Replace puts ",entrydate = NOW()" before WHERE, giving "SET Active =
      // ?active ,entrydate = NOW() WHERE ...", so a reactivated placeholder also moves to the
      // current time.
      if (bActive)
        strQuery = strQuery.Replace("WHERE", ",entrydate = NOW() WHERE");
      var cmdParams = new Dictionary<string, object> {{"?patientId", nPatientId}, {"?active", bActive}};
      Client.Execute(strQuery, cmdParams);
    }

    public void UpdateRxNormCode(int nPatientId, int nCMedicationId, string strRxNormCode) {
      string strQuery = "UPDATE ClinicalMedications SET RxNormCode = ?RxNormCode WHERE CMedicationId = ?CMedicationId";
      var cmdParams = new Dictionary<string, object> {{"?RxNormCode", strRxNormCode}, {"?CMedicationId", nCMedicationId}};
      Client.Execute(strQuery, cmdParams);
      Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMedications, nCMedicationId, (int)Actions.ActionEdit);
    }

    /// <summary>
    /// Moves the placeholder's date, then recomputes "Up to date", since the date change can alter
    /// which row is newest.
    /// </summary>
    public void UpdateNoneIndicated(int nPatientId, int nCMedicationID, DateTime dtEntryDate) {
      UpdateEntryDate(nPatientId, nCMedicationID, dtEntryDate);
      UpdateUpToDateActive(nPatientId);
      Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
    }

    /// <summary>
    /// Runs the None Indicated check as well, because a date change can change which row is newest
    /// and so the Active flags the counts read.
    /// </summary>
    public void UpdateUpToDate(int nPatientId, int nCMedicationID, DateTime dtEntryDate) {
      UpdateEntryDate(nPatientId, nCMedicationID, dtEntryDate);
      UpdateUpToDateActive(nPatientId);
      UpdateNoneIndicatedNKDANNMAIfNeeded(nPatientId);
      Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
    }

    /// <summary>
    /// Private helper shared by UpdateNoneIndicated and UpdateUpToDate; it changes only EntryDate
    /// and records the edit in the audit trail.
    /// </summary>
    private void UpdateEntryDate(int nPatientId, int nCMedicationID, DateTime dtEntryDate) {
      string strQuery = "UPDATE ClinicalMedications SET EntryDate=?entrydate WHERE CMedicationId=?cmedicationid";
      var cmdParams = new Dictionary<string, object> {
        {"?entrydate", dtEntryDate},
        {"?cmedicationid", nCMedicationID}
      };
      Client.Execute(strQuery, cmdParams);
      Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMedications, nCMedicationID, (int)Actions.ActionEdit);
    }

    /// <summary>
    /// Example: one active drug plus an active "None Indicated" row gives counts 2 and 1, so the
    /// placeholder is switched off. Only an inactive "None Indicated" row gives counts 1 and 0, so
    /// it is switched on and re-dated.
    /// </summary>
    public void UpdateNoneIndicatedNKDANNMAIfNeeded(int nPatientId) {
      DataTable countsByPatientId = GetCountsByPatientId(nPatientId);
      // Nothing changes when the first count is zero or the table is missing or empty.
      if (countsByPatientId != null && countsByPatientId.Rows.Count > 0 && Convert.ToInt32(countsByPatientId.Rows[0][1]) > 0) {
        // With more than one qualifying row, the placeholder is switched off only if an active one
        // exists.
        if (Convert.ToInt32(countsByPatientId.Rows[0][1]) > 1) {
          if (Convert.ToInt32(countsByPatientId.Rows[1][1]) > 0) {
            UpdateNoneIndicatedActive(nPatientId, false);
          }
        } else if (Convert.ToInt32(countsByPatientId.Rows[1][1]) == 0) {
          UpdateNoneIndicatedActive(nPatientId, true);
        }
      }
    }

    /// <summary>
    /// Finds the newest non-deleted entry of any kind, then sets Active on every "Up to date" row
    /// to whether its id equals that one. Example: if id 42 is newest and is "Up to date", it stays
    /// active; after a drug with id 50 is added, all "Up to date" rows become inactive.
    /// </summary>
    public void UpdateUpToDateActive(int nPatientId) {
      int mostRecentIdByPatientId = GetMostRecentIdByPatientId(nPatientId);
      // The comparison CMedicationId = ?mostRecentId yields 1 or 0, so one statement both sets the
      // newest row and clears all others.
      string strQuery = "UPDATE ClinicalMedications SET active = (CMedicationId = ?mostRecentId) WHERE PatientId=?patientid AND MedName = 'Up to date'";
      var cmdParams = new Dictionary<string, object>() {{"?patientid", nPatientId}, {"?mostRecentId", mostRecentIdByPatientId}};
      Client.Execute(strQuery, cmdParams);
    }

    /// <summary>
    /// With bRestore false the row is soft-deleted with the logged-in user's id and the current
    /// time; with true DeletedUserId is reset to 0 and DeletedDate is left as it was.
    /// </summary>
    public void Delete(int nPatientId, int nCMedicationID, bool bRestore = false) {
      // The audit event id differs between delete and restore and is passed to the audit trail as
      // a raw number.
      int auditEventId = 3;
      string strQuery = "UPDATE ClinicalMedications SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CMedicationId = ?cmedicationid";
      if (bRestore) {
        auditEventId = 9;
        strQuery = "UPDATE ClinicalMedications SET DeletedUserId = 0 WHERE CMedicationId = ?cmedicationid";
      }
      // ?userid is bound in both cases, even though the restore statement does not reference it.
      var cmdParams = new Dictionary<string, object> {
        {"?userid", Client.LoggedUserId},
        {"?cmedicationid", nCMedicationID}
      };
      Client.Execute(strQuery, cmdParams);
      Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMedications, nCMedicationID, auditEventId);
      // Deleting or restoring can change the newest row and the counts, so both placeholder flags
      // are recomputed before messages are sent.
      UpdateUpToDateActive(nPatientId);
      UpdateNoneIndicatedNKDANNMAIfNeeded(nPatientId);
      Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
    }

    /// <summary>
    /// Soft-deletes every row of the patient, including ones already deleted, and writes a single
    /// audit entry with record id -1 in place of a per-row entry.
    /// </summary>
    public void DeleteByPatientId(int nPatientId) {
      int auditEventId = 3;
      string strQuery = "UPDATE ClinicalMedications SET DeletedUserId = 1, DeletedDate = NOW() WHERE patientid = ?patientid;";
      var cmdParams = new Dictionary<string, object>() {{"?patientid", nPatientId}};
      Client.Execute(strQuery, cmdParams);
      Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMedications, -1, auditEventId);
    }

    /// <summary>
    /// strCMedicationIds is a comma-separated id list whose rows are kept; every other row of the
    /// patient is soft-deleted. A null list makes Trim throw a NullReferenceException.
    /// </summary>
    public void DeleteByPatientIdAndNotInIds(int nPatientId, string strCMedicationIds) {
      int auditEventId = 3;
      if (strCMedicationIds.Trim().Length > 0) {
        var cmdParams = new Dictionary<string, object> {
          {"?patientId", nPatientId}
        };
        var idParams = new List<string>();
        foreach (string strId in strCMedicationIds.Split(',')) {
          int nId;
          // Each piece is trimmed of spaces and single quotes before parsing; pieces that are not
          // integers are skipped. Example: "12, '15',x" binds ?cmedicationid0 = 12 and
          // ?cmedicationid1 = 15.
          if (int.TryParse(strId.Trim().Trim('\''), out nId)) {
            // Each id gets its own numbered parameter, so the values are bound rather than spliced
            // into the SQL text.
            string strParam = "?cmedicationid" + idParams.Count;
            idParams.Add(strParam);
            cmdParams.Add(strParam, nId);
          }
        }
        // A non-empty list without a single valid id returns without deleting anything, unlike an
        // empty list, which deletes all of the patient's rows.
        if (idParams.Count == 0)
          return;
        // With the example above the clause reads "CMedicationId NOT IN (?cmedicationid0,
        // ?cmedicationid1)".
        string strQuery = "UPDATE ClinicalMedications SET DeletedUserId = 1, DeletedDate = NOW() WHERE PatientId = ?patientId AND CMedicationId NOT IN (" + string.Join(", ", idParams) + ");";
        Client.Execute(strQuery, cmdParams);
        Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMedications, -1, auditEventId);
      } else {
        DeleteByPatientId(nPatientId);
      }
    }

    /// <summary>
    /// Overwrites the Guid without validation and without an audit entry.
    /// </summary>
    public void UpdateGuid(int nCMedicationID, string strGuid) {
      string strQuery = "UPDATE ClinicalMedications SET Guid = ?guid WHERE CMedicationId=?recordid";
      var cmdParams = new Dictionary<string, object> {
        {
          "?guid",
          strGuid
        },
        {
          "?recordid",
          nCMedicationID
        }
      };
      Client.Execute(strQuery, cmdParams);
    }

    /// <summary>
    /// Full prescription insert: dtPrescribed is written to both Prescribed and EntryDate. Unlike
    /// the other full Insert it creates no ADT messages.
    /// </summary>
    public int Insert(int nPatientId, DateTime dtPrescribed, bool bActive, string strMedication, string strDispense, string strInstructions, string strAdditionalInstructions, string strRefills, string strPrescriber, int nProviderId, int nDrugId, string strPrescriptionGuid, string strOriginalPrescriptionGuid, int nPrescriptionDetailId, string strNDC, string strDrugDBTypeId) {
      string strQuery = "INSERT INTO ClinicalMedications (PatientId, Prescribed, Active, MedName, Dispense, Instructions, AdditionalInstructions, Refills, Prescriber, ProviderId, UserID, EntryDate, DrugId, PrescriptionGuid, OriginalPrescriptionGuid, PrescriptionDetailId, NDC, DrugDBTypeID) VALUES (?patientid, ?prescribed, ?active, ?medname, ?dispense, ?Instructions, ?AdditionalInstructions, ?refills, ?prescriber, ?providerid, ?userid, ?entrydate, ?drugid, ?prescriptionGuid, ?originalPrescriptionGuid, ?prescriptionDetailId, ?NDC, ?DrugDBTypeID)";
      var cmdParams = new Dictionary<string, object> {
        {
          "?patientid",
          nPatientId
        },
        {
          "?prescribed",
          dtPrescribed
        },
        {
          "?active",
          bActive
        },
        {
          "?medname",
          strMedication
        },
        {
          "?Dispense",
          strDispense
        },
        {
          "?Instructions",
          strInstructions
        },
        {
          "?AdditionalInstructions",
          strAdditionalInstructions
        },
        {
          "?refills",
          strRefills
        },
        {
          "?prescriber",
          strPrescriber
        },
        {
          "?providerid",
          nProviderId
        },
        {
          "?userid",
          Client.LoggedUserId
        },
        {
          "?entrydate",
          dtPrescribed
        },
        {
          "?drugid",
          nDrugId
        },
        {
          "?prescriptionGuid",
          strPrescriptionGuid
        },
        {
          "?originalPrescriptionGuid",
          strOriginalPrescriptionGuid
        },
        {
          "?prescriptionDetailId",
          nPrescriptionDetailId
        },
        {
          "?NDC",
          strNDC
        },
        {
          "?DrugDBTypeID",
          strDrugDBTypeId
        }
      };
      // The value returned by Client.Execute is taken as the new row's id and used for the audit
      // entry and as the return value.
      int nCMedicationId = Client.Execute(strQuery, cmdParams);
      Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMedications, nCMedicationId, (int)Actions.ActionAdd);
      // The new row may now be the newest, so "Up to date" flags are recomputed after the insert
      // and before the None Indicated change.
      UpdateUpToDateActive(nPatientId);
      // The names are compared exactly and case-sensitively in C#, so a real drug insert
      // deactivates any "None Indicated" placeholder while the placeholders themselves do not.
      if (strMedication != "None Indicated" && strMedication != "Up to date") {
        UpdateNoneIndicatedActive(nPatientId, false);
      }
      return nCMedicationId;
    }

    /// <summary>
    /// Same defaults as the twelve-argument InsertInfo, but the caller's DrugDBTypeId is passed
    /// through.
    /// </summary>
    public int InsertInfo(int nPatientId, DateTime dtEntryDate, bool bActive, string strMedication, string strInstructions, string strAdditionalInstructions, string strPrescriber, int nProviderId, int nDrugId, bool bAdministeredInOffice, string strNDC, string strRxNormCode, string strDrugDBTypeId) {
      return Insert(nPatientId, dtEntryDate, bActive, strMedication, strInstructions, strAdditionalInstructions, strPrescriber, nProviderId, nDrugId, bAdministeredInOffice, strNDC, strRxNormCode, false, 0, new DateTime(1900, 1, 1), 0, "", "", strDrugDBTypeId);
    }

    /// <summary>
    /// Full insert for directly entered medications: it writes RxNormCode and AdministeredInOffice
    /// but no Prescribed date or prescription guids, and ends with the ADT messages.
    /// </summary>
    public int Insert(int nPatientId, DateTime dtEntryDate, bool bActive, string strMedication, string strInstructions, string strAdditionalInstructions, string strPrescriber, int nProviderId, int nDrugId, bool bAdministeredInOffice, string strNDC, string strRxNormCode, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus, string strDrugDBTypeId) {
      string strQuery = "INSERT INTO ClinicalMedications (PatientId, EntryDate, Active, MedName, Instructions, AdditionalInstructions, Prescriber, ProviderId, UserID, DrugId, AdministeredInOffice, NDC, RxNormCode, DrugDBTypeID) VALUES (?patientid, ?entrydate, ?active, ?medname, ?Instructions, ?AdditionalInstructions, ?prescriber, ?providerid, ?userid, ?drugid, ?AdministeredInOffice, ?NDC, ?RxNormCode, ?DrugDBTypeID)";
      var cmdParams = new Dictionary<string, object> {
        {
          "?patientid",
          nPatientId
        },
        {
          "?entrydate",
          dtEntryDate
        },
        {
          "?active",
          bActive
        },
        {
          "?medname",
          strMedication
        },
        {
          "?Instructions",
          strInstructions
        },
        {
          "?AdditionalInstructions",
          strAdditionalInstructions
        },
        {
          "?prescriber",
          strPrescriber
        },
        {
          "?providerid",
          nProviderId
        },
        {
          "?userid",
          Client.LoggedUserId
        },
        {
          "?drugid",
          nDrugId
        },
        {
          "?AdministeredInOffice",
          bAdministeredInOffice
        },
        {
          "?NDC",
          strNDC
        },
        {
          "?RxNormCode",
          strRxNormCode
        },
        {
          "?DrugDBTypeID",
          strDrugDBTypeId
        }
      };
      // The returned value is treated as the new id, as in the prescription insert, and is also
      // the key for any reminder saved below.
      int nCMedicationId = Client.Execute(strQuery, cmdParams);
      Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMedications, nCMedicationId, (int)Actions.ActionAdd);
      UpdateUpToDateActive(nPatientId);
      if (strMedication != "None Indicated" && strMedication != "Up to date") {
        UpdateNoneIndicatedActive(nPatientId, false);
      }
      if (bClinicalReminderChanged) {
        Client.PatientClinicalReminders.SaveClinicalReminder(nPatientId, (int)Tables.TableClinicalMedications, nCMedicationId, nPatientClinicalReminderId, dateClinicalReminderDueDate, nClinicalReminderUserId, strClinicalReminderSummary, strStatus);
      }
      Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
      return nCMedicationId;
    }

    /// <summary>
    /// Updates a record from a prescription; every listed column is overwritten except
    /// Instructions, and no placeholder recompute or ADT message follows.
    /// </summary>
    public void UpdatePrescriptions(int nPatientId, int nCMedicationId, string strInstructions, string strAdditionalInstructions, bool bActive, string strPrescriptionGuid, string strOriginalPrescriptionGuid, string strNDC, string strDrugDBTypeId) {
      // Instructions is replaced only when the new text is non-empty, so passing an empty string
      // keeps the stored instructions while the other columns still take the passed values.
      string strQuery = "UPDATE ClinicalMedications SET Instructions = IF(LENGTH(?Instructions) > 0, ?Instructions, Instructions), AdditionalInstructions = ?AdditionalInstructions, Active = ?Active, PrescriptionGuid = ?PrescriptionGuid, OriginalPrescriptionGuid = ?OriginalPrescriptionGuid, NDC=?NDC, DrugDBTypeID=?DrugDBTypeID WHERE CMedicationId = ?CMedicationId";
      var cmdParams = new Dictionary<string, object> {
        {
          "?Instructions",
          strInstructions
        },
        {
          "?AdditionalInstructions",
          strAdditionalInstructions
        },
        {
          "?Active",
          bActive
        },
        {
          "?PrescriptionGuid",
          strPrescriptionGuid
        },
        {
          "?OriginalPrescriptionGuid",
          strOriginalPrescriptionGuid
        },
        {
          "?NDC",
          strNDC
        },
        {
          "?DrugDBTypeID",
          strDrugDBTypeId
        },
        {
          "?CMedicationId",
          nCMedicationId
        }
      };
      Client.Execute(strQuery, cmdParams);
      Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMedications, nCMedicationId, (int)Actions.ActionEdit);
    }
  }
}
