/*
 * Reads and writes PatientAppointments rows through the shared Client: lookups turn a patient, a
 * date, an external id or a booker id into an appointment id, and single-column reads fetch one
 * field of a known appointment. Most lookups skip rows with a nonzero DeletedUserID, and many also
 * skip cancelled ones. Id lookups return -1 when nothing matches, and some fall back to the
 * patient's most recent appointment. The insert and most update methods run their SQL first, then
 * pass the patient and appointment ids to Client.Triggers and Client.SwellIntegration. Those calls
 * need the new id that Execute returns or the patient id read before the update.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
  public partial class PatientAppointments : DataAccessObject, IPatientAppointments
  {
    /// <summary>
    /// Returns every live appointment id for the patient on the calendar day of dtAppt, earliest
    /// first, or an empty list when none match.
    /// </summary>
    public List<int> GetIdsByPatientIdAndDate(int nPatientId, DateTime dtAppt)
    {
      List<int> lstAppointments = new List<int>();

      // The range is half-open. For dtAppt at 14:30 on day D, datestart is midnight of D and
      // dateend is midnight of D+1, so an appointment at midnight of D+1 belongs to the next day.
      string strSql = @"SELECT apptid FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.Cancelled = 0 AND PatientId=?patientid AND ApptDate>=?datestart AND ApptDate<?dateend ORDER BY ApptDate";
      var param = new System.Collections.Generic.Dictionary<string, object>() {
        { "?patientid", nPatientId },
        { "?datestart" , dtAppt.Date },
        { "?dateend" , dtAppt.Date.AddDays(1) },
      };
      DataSet dataSet = Client.GetDataSet(strSql, param);
      // A null DataSet or one with no tables leaves the list empty rather than throwing.
      if (dataSet != null && dataSet.Tables.Count > 0)
        foreach (DataRow row in dataSet.Tables[0].Rows)
        {
          lstAppointments.Add(Convert.ToInt32(row["apptid"]));
        }
      return lstAppointments;
    }

    /// <summary>
    /// Finds one live appointment on the day of dtAppt, using the same day window as
    /// GetIdsByPatientIdAndDate, and returns -1 when there is none.
    /// </summary>
    public int GetIdByDate(int nPatientId, DateTime dtAppt, bool bGetMostRecentIfNotFound)
    {
      int nApptId = -1;
      // ORDER BY ApptDate sorts the day's earliest appointment first, which decides the id
      // returned when the patient has several that day.
      string strSql = @"SELECT ApptId FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.Cancelled = 0 AND PatientId=?patientid AND ApptDate>=?datestart AND ApptDate<?dateend ORDER BY ApptDate";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?patientid", nPatientId },
        { "?datestart" , dtAppt.Date },
        { "?dateend" , dtAppt.Date.AddDays(1) },
      };
      DataRow row = Client.GetDataRow(strSql, param);
      if (row != null)
        nApptId = Convert.ToInt32(row["ApptId"]);
      // With the flag set, a day with no match falls back to the patient's most recent appointment
      // on any date, so the result is -1 only if the patient has no live appointment at all.
      if (bGetMostRecentIfNotFound && nApptId == -1)
        nApptId = GetMRIdByPatientId(nPatientId);
      return nApptId;
    }

    /// <summary>
    /// Latest live, non-cancelled appointment for the patient by ApptDate, past or future, or -1
    /// when none exist. GetIdByDate and GetTodayOrNextIdByPatientId use it as their fallback.
    /// </summary>
    public int GetMRIdByPatientId(int nPatientId)
    {
      // Descending order puts the appointment with the latest ApptDate first, so a future booking
      // wins over a past one.
      string strSql = @"SELECT ApptId FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.cancelled = 0 AND PatientId=?patientid ORDER BY ApptDate Desc";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?patientid", nPatientId }
      };
      DataRow row = Client.GetDataRow(strSql, param);
      if (row != null)
        return Convert.ToInt32(row["ApptId"]);
      return -1;
    }

    /// <summary>
    /// Returns a DataSet for the patient's latest live appointment, with its facility's address
    /// details attached.
    /// </summary>
    public System.Data.DataSet GetMostRecentByPatientId(int nPatientId)
    {
      // The LEFT JOIN on facility name keeps the appointment even when no ServiceFacilities row
      // has that name. The IFNULLs then turn the missing address fields into empty strings, so
      // readers never see DBNull for them. LIMIT 1 caps the result at one row.
      string strSql = @"SELECT pa.apptdate, pa.apptduration, pa.provider, pa.reason, pa.comments, pa.facility, 
                              IFNULL(sf.address,'') AS address, IFNULL(sf.city,'') AS city, IFNULL(sf.state,'') AS state, 
                              IFNULL(sf.zip,'') AS zip, IFNULL(sf.phone,'') AS phone, IFNULL(sf.fax,'') AS fax, IFNULL(sf.website,'') AS website 
                        FROM PatientAppointments pa
                        LEFT JOIN ServiceFacilities sf ON(pa.facility = sf.Name)
                        WHERE pa.DeletedUserID = 0 AND pa.cancelled = 0 AND pa.PatientId = ?PatientId 
                        ORDER BY ApptDate DESC 
                        LIMIT 1";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?PatientId", nPatientId }
      };

      return Client.GetDataSet(strSql, param);
    }

    /// <summary>
    /// Latest appointment for the patient within one treatment plan, or -1. It filters only on
    /// DeletedUserID, not on Cancelled.
    /// </summary>
    public int GetMRIdByPatientIdAndPatientTreatmentPlanId(int nPatientId, int nPatientTreatmentPlanId)
    {
      string strSql = @"SELECT ApptId FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientId=?patientid AND PatientTreatmentPlanId=?patienttreatmentid ORDER BY ApptDate Desc";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?patientid", nPatientId },
        { "?patienttreatmentid", nPatientTreatmentPlanId }
      };
      DataRow row = Client.GetDataRow(strSql, param);
      if (row != null)
        return Convert.ToInt32(row["ApptId"]);
      return -1;
    }

    /// <summary>
    /// Returns the next upcoming appointment, counting back one day from now, and falls back to the
    /// most recent one when none qualify.
    /// </summary>
    public int GetTodayOrNextIdByPatientId(int nPatientId)
    {
      // The window starts exactly 24 hours ago, not at midnight. At 10:00, anything from 10:00
      // yesterday onward qualifies, including this morning's appointments, and the earliest of
      // those sorts first.
      string strSql = @"SELECT ApptId FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.cancelled = 0 AND PatientId = ?patientid AND ApptDate > DATE_ADD(NOW(), INTERVAL -1 DAY) ORDER BY ApptDate";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?patientid", nPatientId }
      };
      int nApptId = -1;
      DataRow row = Client.GetDataRow(strSql, param);
      if (row != null)
        nApptId = Convert.ToInt32(row["ApptId"]);
      // Only a missing row leaves -1 here, so a patient with no recent or future appointment gets
      // their latest past one instead.
      if (nApptId == -1)
        nApptId = GetMRIdByPatientId(nPatientId);
      return nApptId;
    }

    /// <summary>
    /// Does the same as GetTodayOrNextIdByPatientId, limited to one treatment plan, and falls back
    /// to that plan's most recent appointment.
    /// </summary>
    public int GetTodayOrNextIdByPatientIdAndPatientTreatmentPlanId(int nPatientId, int nPatientTreatmentPlanId)
    {
      string strSql = @"SELECT ApptId FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientId = ?patientid AND PatientTreatmentPlanId = ?patienttreatmentid AND ApptDate > DATE_ADD(NOW(), INTERVAL -1 DAY) ORDER BY ApptDate";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?patientid", nPatientId },
        { "?patienttreatmentid", nPatientTreatmentPlanId }
      };
      int nApptId = -1;
      DataRow row = Client.GetDataRow(strSql, param);
      if (row != null)
        nApptId = Convert.ToInt32(row["ApptId"]);
      if (nApptId == -1)
        nApptId = GetMRIdByPatientIdAndPatientTreatmentPlanId(nPatientId, nPatientTreatmentPlanId);
      return nApptId;
    }

    /// <summary>
    /// Maps an id from an external system back to the local ApptId for this patient, or -1.
    /// </summary>
    public int GetIdByExternalApptId(int nPatientId, string strExternalApptId)
    {
      // If the same external id was stored more than once, ordering by apptid desc with LIMIT 1
      // returns the highest local id.
      string strSql = @"SELECT ApptId FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientId=?patientid AND External_ApptId=?externalapptid order by apptid desc limit 1";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?externalapptid", strExternalApptId },
        { "?patientid", nPatientId }
      };
      DataRow row = Client.GetDataRow(strSql, param);
      if (row != null)
        return Convert.ToInt32(row["ApptId"]);
      return -1;
    }

    /// <summary>
    /// Same-day lookup that compares DATE(ApptDate) to the date part of dtDate and returns the
    /// highest ApptId that day. It returns 0, not -1, when nothing matches, so callers must test
    /// for 0.
    /// </summary>
    public int GetIdByPatientIdAndDate(int nPatientId, DateTime dtDate)
    {
      string strSql = @"SELECT ApptId FROM PatientAppointments WHERE PatientId=?patientid AND DATE(ApptDate)=?apptdate AND DeletedUserId = 0 AND Cancelled = 0 ORDER BY ApptId DESC LIMIT 1";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?patientid", nPatientId },
        { "?apptdate", dtDate.Date }
      };
      DataRow row = Client.GetDataRow(strSql, param);
      if (row != null)
        return Convert.ToInt32(row["ApptId"]);
      return 0;
    }

    /// <summary>
    /// Reads the owning patient of an appointment regardless of deleted or cancelled state.
    /// UpdateInfo, UpdateConfirmed, UpdateClearConfirmed and UpdateSelectCorrectPatient call it to
    /// get the patient id their trigger calls need.
    /// </summary>
    public int GetPatientIdById(int nApptId)
    {
      string strSql = "SELECT PatientId FROM PatientAppointments WHERE ApptId = ?nApptId";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?nApptId", nApptId }
      };
      return Client.GetValue<Int32>(strSql, param);
    }

    /// <summary>
    /// Returns the ApptId stored with the given BookerId, the value written by InsertBooker.
    /// </summary>
    public int GetIdByBookerId(int bookerId)
    {
      string strSql = "SELECT ApptId FROM PatientAppointments WHERE BookerId = ?bookerId";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?bookerId", bookerId }
      };
      return Client.GetValue<Int32>(strSql, param);
    }

    /// <summary>
    /// bWithDeleted defaults to true, so by default a deleted appointment's date is still returned.
    /// Passing false appends the DeletedUserID filter to the base query.
    /// </summary>
    public DateTime GetApptDateById(int nApptId, bool bWithDeleted = true)
    {
      string strSql = "SELECT ApptDate FROM PatientAppointments WHERE ApptId = ?nApptId";
      if (!bWithDeleted)
        strSql += " AND DeletedUserID = 0";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?nApptId", nApptId }
      };
      return Client.GetValue<DateTime>(strSql, param);
    }

    /// <summary>
    /// Returns the Provider name text stored on the appointment. The optional filter works as in
    /// GetApptDateById.
    /// </summary>
    public string GetProviderById(int nApptId, bool bWithDeleted = true )
    {
      string strSql = "SELECT Provider FROM PatientAppointments WHERE ApptId = ?nApptId";
      if (!bWithDeleted)
        strSql += " AND DeletedUserID = 0";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?nApptId", nApptId }
      };
      return Client.GetValue<string>(strSql, param);
    }

    /// <summary>
    /// Returns the Facility name text stored on the appointment. The optional filter works as in
    /// GetApptDateById.
    /// </summary>
    public string GetFacilityById(int nApptId, bool bWithDeleted = true )
    {
      string strSql = "SELECT Facility FROM PatientAppointments WHERE ApptId = ?nApptId";
      if (!bWithDeleted)
        strSql += " AND DeletedUserID = 0";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?nApptId", nApptId }
      };
      return Client.GetValue<string>(strSql, param);
    }
    /// <summary>
    /// Resolves the provider and facility names stored on the appointment into their numeric ids.
    /// Both outputs stay 0 when the appointment does not exist or a name has no match.
    /// </summary>
    public void GetProviderIdAndFacilityIdById(int nApptId, out int nProviderId, out int nFacilityId)
    {
      nProviderId = 0;
      nFacilityId = 0;
      // Appointments reference providers and facilities by name, so one name can match several
      // rows. The ORDER BY sorts rows by the disabled column, with a missing match counted as 1,
      // so a row whose joined provider and facility have disabled = 0 sorts ahead of disabled or
      // unmatched ones. IFNULL maps an unmatched join to id 0.
      string strSql = @"SELECT IFNULL(providers.providerid, 0) AS providerid, IFNULL(servicefacilities.servicefacilityid, 0) AS servicefacilityid
                        FROM patientappointments 
                        LEFT JOIN providers ON patientappointments.provider = providers.provider 
                        LEFT JOIN servicefacilities ON patientappointments.facility = servicefacilities.name
                        WHERE ApptId = ?nApptId
                        ORDER BY IFNULL(providers.disabled, 1), IFNULL(servicefacilities.disabled, 1)";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?nApptId", nApptId }
      };
      DataRow row = Client.GetDataRow(strSql, param);
      if (row != null)
      {
        nProviderId = Convert.ToInt32(row["providerid"]);
        nFacilityId = Convert.ToInt32(row["servicefacilityid"]);
      }
    }

    /// <summary>
    /// Returns the facility's name and contact fields for an appointment. Because of the INNER
    /// JOIN, there is no row when the stored facility name matches no ServiceFacilities entry.
    /// Deleted appointments are not filtered out.
    /// </summary>
    public DataRow GetFacilityAddressById(int nApptId)
    {
      string strSql = @"SELECT sf.name, sf.address, sf.city, sf.state, sf.zip, sf.phone, sf.fax, sf.website
                          FROM PatientAppointments pa INNER JOIN ServiceFacilities sf ON pa.facility = sf.Name
                          WHERE ApptId=?apptid";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?apptid", nApptId }
      };
      return Client.GetDataRow(strSql, param);
    }

    /// <summary>
    /// Gives the date of the patient's latest checked-in, non-cancelled appointment that is not in
    /// the future, as a 14-digit string, or an empty string when there is none.
    /// </summary>
    public string GetApptDateByPatientId(int nPatientId)
    {
      string strSql = @"SELECT ApptDate FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1 AND PatientId=?patientid AND ApptDate <= NOW() ORDER BY ApptDate Desc";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?patientid", nPatientId }
      };
      DataRow row = Client.GetDataRow(strSql, param);
      if (row != null)
        return Convert.ToDateTime(row["ApptDate"]).ToString("yyyyMMddHHmmss");
      return string.Empty;
    }

    /// <summary>
    /// Joins a live appointment with its patient, provider and event type for one combined row.
    /// </summary>
    public DataRow GetProviderAndPatientInfoByAppointmentId(int nApptId)
    {
      // All three joins are INNER, so the row is missing when any of them has no match, for
      // example when the provider name or eventtypeid points nowhere.
      string strSql =
              @"
                SELECT
                    pappt.provider,
                    providers.providerid,
                    providers.userid,
                    pappt.patientid,
                    patients.firstname,
                    patients.lastname,
                    pappt.apptDate,
                    pappt.apptduration,
                    pappt.reason,
                    pappt.apptId,
                    e.code,
                    e.name
                FROM patientappointments pappt
                INNER JOIN patients ON (pappt.patientid = patients.patientid)
                INNER JOIN providers ON (pappt.provider = providers.provider)
                INNER JOIN eventtype e ON (pappt.eventtypeid = e.eventtypeid)
                WHERE pappt.apptid = ?apptid AND pappt.DeletedUserID = 0;";
      System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?apptid", nApptId }
      };
      return Client.GetDataRow(strSql, param);
    }

    public bool IsCancelled(int nApptId)
    {
      string strSql = "SELECT Cancelled FROM PatientAppointments WHERE PatientAppointments.DeletedUserID >= 0 AND PatientAppointments.ApptId=?apptid";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?apptid", nApptId }
      };
      DataRow row = Client.GetDataRow(strSql, param);
      return (row != null && Convert.ToBoolean(row["Cancelled"]));
    }

    /// <summary>
    /// Creates an appointment stamped with the logged-in user and NOW() for both CreateDate and
    /// lastUpdatedDate, then announces it.
    /// </summary>
    public int Insert(int nPatientId, string strExternalApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved, string strCreateSystem, string strComments, string strFacility, int nServiceFacilityId)
    {
      string strSql = "INSERT INTO PatientAppointments (PatientId, External_ApptId, ApptDate, ApptDuration, Provider, Reason, Approved, CreateUserID, CreateSystem, CreateDate, Comments, Facility, ServiceFacilityId, lastUpdatedDate) VALUES (?patientid, ?externalapptid, ?apptdt, ?duration, ?provider, ?reason, ?approved, ?userid, ?createsystem, NOW(), ?comments, ?facility, ?ServiceFacilityId, NOW())";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?patientid", nPatientId }, 
        { "?externalapptid", strExternalApptId },
        { "?apptdt", dtAppt },
        { "?duration", nDuration },
        { "?provider", strProvider },
        { "?reason", strReason },
        { "?approved", bApproved },
        { "?userid", Client.LoggedUserId },
        { "?createsystem", strCreateSystem },
        { "?comments", strComments },
        { "?facility", strFacility },
        { "?ServiceFacilityId", nServiceFacilityId }
      };
      // The int returned by Execute is used as the new appointment id. Both notifications below
      // receive it, so they must run after the insert.
      int nAppointmentID = Client.Execute(strSql, param);
      Client.Triggers.AppointmentCreated(nPatientId, nAppointmentID);
      Client.SwellIntegration.SendInsert(nPatientId, nAppointmentID);
      return nAppointmentID;
    }

    /// <summary>
    /// Does the same as Insert and also stores event type, treatment plan, confirmation time,
    /// reason and the confirming user id.
    /// </summary>
    public int InsertInfo(int nPatientId, string strExternalApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved, string strCreateSystem, string strComments, string strFacility, int nEventTypeId, int nPatientTreatmentPlanId, DateTime dtConfirmed, int nReasonId, int nServiceFacilityId, int _nConfirmedUserId)
    {
      string strSql = "INSERT INTO PatientAppointments (PatientId, External_ApptId, ApptDate, ApptDuration, Provider, Reason, Approved, CreateUserID, CreateSystem, CreateDate, Comments, Facility, EventTypeId, PatientTreatmentPlanId, Confirmed, ReasonId, ServiceFacilityId, lastUpdatedDate, ConfirmedUserID) VALUES (?patientid, ?externalapptid, ?apptdt, ?duration, ?provider, ?reason, ?approved, ?userid, ?createsystem, NOW(), ?comments, ?facility, ?eventtypeid, ?patienttreatmentplanid, ?confirmed, ?reasonid, ?ServiceFacilityId, NOW(), ?ConfirmedUserID)";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?patientid", nPatientId }, 
        { "?externalapptid", strExternalApptId },
        { "?apptdt", dtAppt },
        { "?duration", nDuration },
        { "?provider", strProvider },
        { "?reason", strReason },
        { "?approved", bApproved },
        { "?userid", Client.LoggedUserId },
        { "?createsystem", strCreateSystem },
        { "?comments", strComments },
        { "?facility", strFacility },
        { "?eventtypeid", nEventTypeId },
        { "?patienttreatmentplanid", nPatientTreatmentPlanId },
        { "?confirmed", dtConfirmed },
        { "?reasonid", nReasonId },
        { "?ServiceFacilityId", nServiceFacilityId },
        { "?ConfirmedUserID", _nConfirmedUserId }
      };
      int nAppointmentID = Client.Execute(strSql, param);
      Client.Triggers.AppointmentCreated(nPatientId, nAppointmentID);
      Client.SwellIntegration.SendInsert(nPatientId, nAppointmentID);
      return nAppointmentID;
    }

    /// <summary>
    /// Does the same as InsertInfo, but CreateUserID comes from nUserId rather than the logged-in
    /// user, and it stores bookerId for later lookup by GetIdByBookerId.
    /// </summary>
    public int InsertBooker(int nPatientId, string strExternalApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved, int nUserId, string strCreateSystem, string strComments, string strFacility, int nEventTypeId, int nPatientTreatmentPlanId, DateTime dtConfirmed, int nReasonId, int nServiceFacilityId, int _nConfirmedUserId, int bookerId)
    {
      string strSql = "INSERT INTO PatientAppointments (PatientId, External_ApptId, ApptDate, ApptDuration, Provider, Reason, Approved, CreateUserID, CreateSystem, CreateDate, Comments, Facility, EventTypeId, PatientTreatmentPlanId, Confirmed, ReasonId, ServiceFacilityId, lastUpdatedDate, ConfirmedUserID, BookerId) VALUES (?patientid, ?externalapptid, ?apptdt, ?duration, ?provider, ?reason, ?approved, ?userid, ?createsystem, NOW(), ?comments, ?facility, ?eventtypeid, ?patienttreatmentplanid, ?confirmed, ?reasonid, ?ServiceFacilityId, NOW(), ?ConfirmedUserID, ?bookerId)";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?patientid", nPatientId }, 
        { "?externalapptid", strExternalApptId },
        { "?apptdt", dtAppt },
        { "?duration", nDuration },
        { "?provider", strProvider },
        { "?reason", strReason },
        { "?approved", bApproved },
        { "?userid", nUserId },
        { "?createsystem", strCreateSystem },
        { "?comments", strComments },
        { "?facility", strFacility },
        { "?eventtypeid", nEventTypeId },
        { "?patienttreatmentplanid", nPatientTreatmentPlanId },
        { "?confirmed", dtConfirmed },
        { "?reasonid", nReasonId },
        { "?ServiceFacilityId", nServiceFacilityId },
        { "?ConfirmedUserID", _nConfirmedUserId },
        { "?bookerId", bookerId }
      };
      int nAppointmentID = Client.Execute(strSql, param);
      Client.Triggers.AppointmentCreated(nPatientId, nAppointmentID);
      Client.SwellIntegration.SendInsert(nPatientId, nAppointmentID);
      return nAppointmentID;
    }

    /// <summary>
    /// Overwrites every editable column of the appointment, including PatientId, so the caller must
    /// pass the full current values, not only the changed ones.
    /// </summary>
    public void Update(int nApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved, string strComments, string strFacility, int nEventTypeId, int nPatientTreatmentPlanId, DateTime dtConfirmed, int nReasonId, int nPatientId, int nServiceFacilityId)
    {
      string strSql = "UPDATE PatientAppointments SET ApptDate=?apptdt, ApptDuration=?duration, Provider=?provider, Reason=?reason, Approved=?approved, Comments=?comments, Facility=?facility, EventTypeId=?eventtypeid, PatientTreatmentPlanId=?patienttreatmentplanid, Confirmed=?confirmed, ReasonId=?reasonid, PatientId=?patientid, ServiceFacilityId = ?ServiceFacilityId, lastUpdatedDate = NOW()  WHERE ApptId=?apptid";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?apptdt", dtAppt },
        { "?duration", nDuration },
        { "?provider", strProvider },
        { "?reason", strReason },
        { "?approved", bApproved },
        { "?comments", strComments },
        { "?facility", strFacility },
        { "?eventtypeid", nEventTypeId },
        { "?patienttreatmentplanid", nPatientTreatmentPlanId },
        { "?confirmed", dtConfirmed },
        { "?apptid", nApptId },
        { "?reasonid", nReasonId },
        { "?patientid", nPatientId },
        { "?ServiceFacilityId", nServiceFacilityId }
      };
      Client.Execute(strSql, param);
      // The trigger and SendUpdate receive the nPatientId passed in, which is the new owner if
      // this call moved the appointment.
      Client.Triggers.AppointmentEdited(nPatientId, nApptId);
      Client.SwellIntegration.SendUpdate(nPatientId, nApptId);
    }

    /// <summary>
    /// Updates the core scheduling fields but leaves event type, treatment plan, confirmation and
    /// PatientId as they are.
    /// </summary>
    public void UpdateInfo(int nApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved, string strComments, string strFacility, int nServiceFacilityId)
    {
      // The patient id is read before the UPDATE because this method receives none, and the
      // trigger and SendUpdate need one.
      int nPatientId = GetPatientIdById(nApptId);
      string strSql = "UPDATE PatientAppointments SET ApptDate=?apptdt, ApptDuration=?duration, Provider=?provider, Reason=?reason, Approved=?approved, Comments=?comments, Facility=?facility, ServiceFacilityId = ?ServiceFacilityId, LastUpdatedDate = NOW() WHERE ApptId=?apptid";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?apptdt", dtAppt },
        { "?duration", nDuration },
        { "?provider", strProvider },
        { "?reason", strReason },
        { "?approved", bApproved },
        { "?comments", strComments },
        { "?facility", strFacility },
        { "?apptid", nApptId },
        { "?ServiceFacilityId", nServiceFacilityId }
      };
      Client.Execute(strSql, param);
      Client.Triggers.AppointmentEdited(nPatientId, nApptId);
      Client.SwellIntegration.SendUpdate(nPatientId, nApptId);
    }

    /// <summary>
    /// Renames the provider on every appointment row with the old name, including deleted and
    /// cancelled ones. This keeps the name joins in the lookups above working after a provider is
    /// renamed. No trigger or integration call is made.
    /// </summary>
    public void UpdateProviderName(string strProviderNewName, string strProviderOldName)
    {
      string strSql = "UPDATE PatientAppointments SET Provider = ?newname, LastUpdatedDate = NOW() where Provider = ?oldname";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?newname", strProviderNewName }, { "?oldname", strProviderOldName }
      };
      Client.Execute(strSql, param);
    }

    /// <summary>
    /// Renames the facility in the same way across all rows, which keeps the facility-name joins in
    /// GetMostRecentByPatientId, GetFacilityAddressById and GetProviderIdAndFacilityIdById
    /// matching.
    /// </summary>
    public void UpdateFacilityName(string strFacilityNewName, string strFacilityOldName)
    {
      string strSql = "UPDATE PatientAppointments SET Facility = ?newname, LastUpdatedDate = NOW() where Facility = ?oldname";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?newname", strFacilityNewName }, { "?oldname", strFacilityOldName }
      };
      Client.Execute(strSql, param);
    }

    /// <summary>
    /// Marks the appointment confirmed now by the logged-in user, with the given reason.
    /// </summary>
    public void UpdateConfirmed(int nApptId, int nReasonId)
    {
      int nPatientId = GetPatientIdById(nApptId);
      // ConfirmationCleared is reset to the same fixed DateTime constant that UpdateClearConfirmed
      // writes into Confirmed. Whichever of the two columns holds the real timestamp shows whether
      // the appointment was last confirmed or last cleared.
      string strSql = "UPDATE PatientAppointments SET Confirmed = NOW(), ConfirmedUserID = ?ConfirmedUserID, ReasonId = ?ReasonId, ConfirmationCleared = ?ConfirmationCleared, lastUpdatedDate = NOW() WHERE ApptId = ?ApptId";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?ReasonId", nReasonId },
        { "?ConfirmedUserID", Client.LoggedUserId },
        { "?ConfirmationCleared", new DateTime(2000, 1, 1) },
        { "?ApptId", nApptId }
      };
      Client.Execute(strSql, param);
      Client.Triggers.AppointmentConfirmed(nPatientId, nApptId);
    }

    /// <summary>
    /// Undoes a confirmation: Confirmed gets the fixed constant, ReasonId gets 0, and
    /// ConfirmationCleared is stamped with NOW().
    /// </summary>
    public void UpdateClearConfirmed(int nApptId, string strComputerName, string strUserName)
    {
      int nPatientId = GetPatientIdById(nApptId);
      string strSql = "UPDATE PatientAppointments SET Confirmed = ?Confirmed, ConfirmedUserID = ?ConfirmedUserID, ReasonId = ?ReasonId, ConfirmationCleared = NOW(), lastUpdatedDate = NOW() WHERE ApptId = ?ApptId";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?Confirmed", new DateTime(2000, 1, 1) },
        { "?ReasonId", 0 },
        { "?ConfirmedUserID", Client.LoggedUserId },
        { "?ApptId", nApptId }
      };
      Client.Execute(strSql, param);
      // The change log row is written after the update and before the trigger, with the computer
      // and user name of the caller.
      Client.PatientAppointmentChanges.Insert(nApptId, false, false, strComputerName, strUserName);
      Client.Triggers.AppointmentClearConfirm(nPatientId, nApptId);
    }

    /// <summary>
    /// Moves the appointment to nPatientID. The two parameters differ only in letter case:
    /// nPatientId is the previous owner, and nPatientID is the new one.
    /// </summary>
    public void UpdateSelectCorrectPatient(int nApptId, int nPatientID, string strComputerName, string strUserName)
    {
      // Read before the UPDATE, this holds the previous patient, and that is the id passed to the
      // trigger and SendUpdate below.
      int nPatientId = GetPatientIdById(nApptId);
      string strSql = "UPDATE patientappointments SET patientid = ?nPatientID, lastUpdatedDate = NOW() WHERE apptid = ?nApptId";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?nPatientID", nPatientID },
        { "?nApptId", nApptId }
      };
      Client.Execute(strSql, param);
      Client.PatientAppointmentChanges.Insert(nApptId, false, false, strComputerName, strUserName);
      // AppointmentSync is also told of the change, with 0 as its second argument.
      Client.AppointmentSync.UpdateLastModified(nApptId, 0);
      Client.Triggers.AppointmentEdited(nPatientId, nApptId);
      Client.SwellIntegration.SendUpdate(nPatientId, nApptId);
    }

    /// <summary>
    /// Sets the workflow status text and stamps LastWFChange and lastUpdatedDate. Only a change log
    /// entry follows, with no trigger or integration call.
    /// </summary>
    public void UpdateFlow(int nApptId, string strApptFlow, string strComputerName, string strUserName)
    {
      string strSql = "UPDATE PatientAppointments SET WFStatus = ?wfstatus, LastWFChange = NOW(), lastUpdatedDate = NOW() WHERE ApptId = ?apptid";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?wfstatus", strApptFlow },
        { "?apptid", nApptId }
      };
      Client.Execute(strSql, param);
      Client.PatientAppointmentChanges.Insert(nApptId, false, strComputerName, strUserName, false);
    }

    /// <summary>
    /// Records payment details on the appointment. No trigger, integration or change log call
    /// follows.
    /// </summary>
    public void UpdatePayment(int nApptId, double dAmountCollected, string strCollectionMethod, string strTransactionId, int nPaymentType)
    {
      string strSql = "UPDATE PatientAppointments SET AmountCollected=?amountcollected, CollectionMethod=?collectionmethod, TransactionId=?transactionid, PaymentTypeId = ?PaymentTypeId, lastUpdatedDate = NOW() WHERE ApptId=?apptid";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?amountcollected", dAmountCollected },
        { "?collectionmethod", strCollectionMethod },
        { "?transactionid", strTransactionId },
        { "?apptid", nApptId },
        { "?PaymentTypeId", nPaymentType }
      };
      Client.Execute(strSql, param);
    }

    /// <summary>
    /// Stamps when a text reminder was sent and bumps lastUpdatedDate.
    /// </summary>
    public void UpdateTextReminderDate(int nApptId)
    {
      string strSql = "UPDATE PatientAppointments SET TextReminderDate  = NOW(), lastUpdatedDate = NOW() WHERE patientappointments.apptid = ?nApptID";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?nApptID", nApptId }
      };
      Client.Execute(strSql, param);
    }

    /// <summary>
    /// Stamps when an email reminder was sent and bumps lastUpdatedDate.
    /// </summary>
    public void UpdateEmailReminderDate(int nApptId)
    {
      string strSql = "UPDATE PatientAppointments SET EmailReminderDate  = NOW(), lastUpdatedDate = NOW() WHERE patientappointments.apptid = ?nApptID";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?nApptID", nApptId }
      };
      Client.Execute(strSql, param);
    }

    /// <summary>
    /// Sets the email-sent flag to 1 without touching lastUpdatedDate, so this write does not count
    /// as an edit to anything that compares that column.
    /// </summary>
    public void UpdateMyAppointmentNowEmailSent(int nApptId)
    {
      string strSql = "UPDATE PatientAppointments SET MyAppointmentNowEmailSent = 1 WHERE ApptId = ?ApptId";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?ApptId", nApptId }
      };
      Client.Execute(strSql, param);
    }

    /// <summary>
    /// Sets the SMS-sent flag to 1, and like the email flag, leaves lastUpdatedDate unchanged.
    /// </summary>
    public void UpdateMyAppointmentNowSmsSent(int nApptId)
    {
      string strSql = "UPDATE PatientAppointments SET MyAppointmentNowSmsSent = 1 WHERE ApptId = ?ApptId";
      var param = new System.Collections.Generic.Dictionary<string, object>(){
        { "?ApptId", nApptId }
      };
      Client.Execute(strSql, param);
    }
  }
}
