/*
 * Reads and writes EventType rows through the inherited Client, using SQL whose ?-named
 * placeholders are filled from a dictionary, and filters whole-table datasets in memory for the
 * combo box list. Every write method follows the same order: run the statement, refresh the
 * dataset kept under the name 'EventType' (the same name Get loads), then clear that name in the
 * optional cache client. Insert and Update also send an appointment-type request to the booking
 * service after the database write. Several bulk setters have no WHERE clause and change every row
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// All SQL runs through Client from DataAccessObject, and each placeholder in a statement must
    /// be spelled exactly like a key in that method's dictionary.
    /// </summary>
    public class EventType : DataAccessObject, IEventType
    {
        /// <summary>
        /// Returns the whole table as the dataset registered under 'EventType'; every write method
        /// below refreshes this same name after it changes the table.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("EventType");
        }

        /// <summary>
        /// Selects every column of the row whose EventTypeId equals id; ExistsById,
        /// IsPatientAppointment and IsOfficeAppointment test the same kind of GetDataRow result
        /// against null to tell whether a row matched.
        /// </summary>
        public DataRow GetById(int id)
        {
            var sql = @"SELECT * 
                            FROM EventType
                            WHERE EventTypeId = ?Id";

            var parameters = new Dictionary<string, object> { { "?Id", id } };

            return Client.GetDataRow(sql, parameters);
        }

        /// <summary>
        /// Name is not the row key, and the query does not limit itself to one row, so when names
        /// repeat, which row's code comes back depends on the database and GetValue.
        /// </summary>
        public string GetCodeByName(string apptTypeText)
        {
            var sql = @"SELECT code 
                            FROM EventType
                            WHERE Name = ?Name";

            var parameters = new Dictionary<string, object> { { "?Name", apptTypeText } };

            return Client.GetValue<string>(sql, parameters);
       }

        /// <summary>
        /// Creates a row from the full set of settings and returns the value Client.Execute gives
        /// back, which is also sent as the id in the booking request. Most arguments map straight
        /// onto a column, but some go through differing names, such as nTemplateId to ?ntemplateid
        /// to documenttemplateid, and bProcedure to ?Proc to Proc.
        /// </summary>
        public int Insert(string strCode, string strName, int nDefaultDuration, string strDefaultNote, bool bTimeless, bool bConflictWithCallCoverage, string strBackgroundColor, string strTextColor, int nTreatmentPlanId, int nCreationTriggerId, int nCheckInTriggerId, bool bDisabled, bool bSurgery, bool bConsult, int nApptType, Boolean nEmailNotification, int nEmailDocumentTemplateId, Boolean bPrintNotification, int nPrintDocumentTemplateId, String strDefaultPrinter, String strPrinterTray, Boolean bTextNotification, String strTextContents, int nEmailDays, int nTextDays, int nTextHours, DateTime dtTextFrom, DateTime dtTextTo, int nPrintDays, String strPrintPaper, int nPrintEnvelope, String strPrintEnvelopePrinter, String strPrintEnvelopeSource, String strPrintEnvelopePaper, int nTemplateId, Boolean printincludereturnaddress, bool bProcedure, int nSurveyCheckOutTemplateId, int eSurveyCheckOutTimePriorToSendType, int nSurveyCheckOutTimePriorToSendValue, string strEmailSubject, int nCancelTriggerId, int nNoShowTriggerId, bool bTelehealth, int nAppointmentCategoryId)
        {
            // The column list and the VALUES list are matched by position, so a new field needs an
            // entry at the same place in both lists plus a dictionary key with the same ?name.
            var sql =
                @"INSERT INTO EventType (Code, Name, DefaultDuration, DefaultNote, Timeless, ConflictWithCallCoverage, BackgroundColor, TextColor, 
                            TreatmentPlanId, CreationTriggerId, CheckInTriggerId, Disabled, Surgery, Consult, ApptType, emailnotification, emaildocumenttemplateid, 
                            printnotification, printdocumenttemplateid, defaultprinter, defaultprintertray, textnotification, textcontents, emaildays, textdays, texthours, 
                            textfrom, textto, printdays, printpaper, printenvelope, printenvelopeprinter, printenvelopesource, printenvelopepaper, documenttemplateid, 
                            printincludereturnaddress, Proc, SurveyCheckOutTemplateId, SurveyCheckOutTimePriorToSendType, SurveyCheckOutTimePriorToSendValue, EmailSubject, 
                            CancelTriggerId, NoShowTriggerId, Telehealth, AppointmentCategoryId) 
                        VALUES (?code,?name,?defaultduration,?defaultnote,?timeless,?conflictwithcoverage,?backgroundcolor,?textcolor,?TreatmentPlanId,?creationtriggerid,
                            ?checkintriggerid,?disabled,?surgery,?consult,?appttype,?emailnotification, ?emaildocumenttemplateid, ?printnotification, ?printdocumenttemplateid,
                            ?defaultprinter, ?defaultprintertray, ?textnotification, ?textcontents, ?emaildays, ?textdays, ?texthours, ?textfrom, ?textto, ?printdays, 
                            ?printpaper, ?printenvelope, ?printenvelopeprinter, ?printenvelopesource, ?printenvelopepaper, ?ntemplateid, ?printincludereturnaddress, ?Proc, 
                            ?surveyCheckOutTemplateId, ?SurveyCheckOutTimePriorToSendType, ?SurveyCheckOutTimePriorToSendValue, ?EmailSubject, ?CancelTriggerId, 
                            ?NoShowTriggerId, ?Telehealth, ?AppointmentCategoryId)";
            
            // A collection initializer calls Add for each pair, so a key listed twice throws
            // ArgumentException at runtime instead of one value replacing the other. ?Telehealth
            // is capitalised here while Update uses ?telehealth; each method's key must match its
            // own SQL.
            var parameters = new Dictionary<string, object> {
                                                    {"?code", strCode}, 
                                                    {"?name", strName},
                                                    {"?defaultduration", nDefaultDuration},
                                                    {"?defaultnote", strDefaultNote},
                                                    {"?timeless", bTimeless},
                                                    {"?conflictwithcoverage", bConflictWithCallCoverage},
                                                    {"?backgroundcolor", strBackgroundColor},
                                                    {"?textcolor", strTextColor},
                                                    {"?TreatmentPlanId", nTreatmentPlanId},
                                                    {"?creationtriggerid", nCreationTriggerId},
                                                    {"?checkintriggerid", nCheckInTriggerId},
                                                    {"?disabled", bDisabled},
                                                    {"?surgery", bSurgery},
                                                    {"?consult", bConsult},
						    { "?appttype",nApptType },
                                                    { "?emailnotification",nEmailNotification },
                                                        {"?emaildocumenttemplateid",nEmailDocumentTemplateId },
                                                        {"?printnotification",bPrintNotification},
                                                        { "?printdocumenttemplateid",nPrintDocumentTemplateId},
                                                               {"?defaultprinter", strDefaultPrinter },
                                                        {"?defaultprintertray", strPrinterTray },   
                                                        {"?textnotification", bTextNotification },
                                                          {"?textcontents", strTextContents},
                                                    {"?emaildays", nEmailDays },
                                                        {"?textdays", nTextDays},
                                                        {"?texthours", nTextHours},
                                                        {"?textfrom",dtTextFrom},
                                                        { "?textto",dtTextTo},
                                                        { "?printdays", nPrintDays},
                                                        {"?printpaper", strPrintPaper },
                                                        {"?printenvelope", nPrintEnvelope},
                                                        { "?printenvelopeprinter",strPrintEnvelopePrinter},
                                                        {"?printenvelopesource", strPrintEnvelopeSource },
                                                        {"?printenvelopepaper", strPrintEnvelopePaper },
                                                        {"?ntemplateid",nTemplateId },
                                                        { "?printincludereturnaddress",printincludereturnaddress },
                                                        { "?Proc",bProcedure },
                                                        { "?surveyCheckOutTemplateId",nSurveyCheckOutTemplateId },
                                                        { "?SurveyCheckOutTimePriorToSendType",eSurveyCheckOutTimePriorToSendType },
                                                        { "?SurveyCheckOutTimePriorToSendValue",nSurveyCheckOutTimePriorToSendValue },
                                                        { "?EmailSubject",strEmailSubject },
                                                        { "?CancelTriggerId", nCancelTriggerId },
                                                        { "?NoShowTriggerId", nNoShowTriggerId },
                                                        { "?Telehealth", bTelehealth },
                                                        { "?AppointmentCategoryId", nAppointmentCategoryId }
                                                    };
            // The value Execute returns is kept as id, passed to the booking request and returned;
            // the caches are refreshed only after the row is written.
            var id= Client.Execute(sql, parameters);
            // Refreshes the dataset kept under 'EventType' before clearing the optional cache
            // client; CacheClient may be null, and the ?. then skips the clear without error.
            Client.DataSetCaching.Update("EventType");
            Client.CacheClient?.ClearCache("EventType");

            // Runs after the database write and cache refresh, so if this request throws, the row
            // and caches have already changed. Only the logged user name, id, code, name, default
            // duration, telehealth and disabled values are sent; the other settings stay in the
            // table.
            Client.BookingServiceInterface.InsertAppointmentTypeRequest(
                Client.LoggedPracticeMembershipUserName, 
                id, 
                strCode, 
                strName, 
                nDefaultDuration, 
                "", 
                bTelehealth, 
                bDisabled);
            return id;
        }

        /// <summary>
        /// Overwrites every setting of the row with EventTypeId nEventTypeId, taking the same
        /// arguments as Insert after the id. An id with no row updates nothing, but the cache
        /// refresh and the booking request still run.
        /// </summary>
        public void Update(int nEventTypeId, string strCode, string strName, int nDefaultDuration, string strDefaultNote, bool bTimeless, bool bConflictWithCallCoverage, string strBackgroundColor, string strTextColor, int nTreatmentPlanId, int nCreationTriggerId, int nCheckInTriggerId, bool bDisabled, bool bSurgery, bool bConsult, int nApptType, Boolean nEmailNotification, int nEmailDocumentTemplateId, Boolean bPrintNotification, int nPrintDocumentTemplateId, String strDefaultPrinter, String strPrinterTray, Boolean bTextNotification, String strTextContents, int nEmailDays, int nTextDays, int nTextHours, DateTime dtTextFrom, DateTime dtTextTo, int nPrintDays, String strPrintPaper, int nPrintEnvelope, String strPrintEnvelopePrinter, String strPrintEnvelopeSource, String strPrintEnvelopePaper, int nTemplateId, Boolean printincludereturnaddress, bool bProcedure, int nSurveyCheckOutTemplateId, int eSurveyCheckOutTimePriorToSendType, int nSurveyCheckOutTimePriorToSendValue, string strEmailSubject, int nCancelTriggerId, int nNoShowTriggerId, bool bTelehealth, int nAppointmentCategoryId)
        {
            // Sets the same columns Insert writes, with the id used only in the WHERE clause;
            // documenttemplateid again takes ?ntemplateid.
            var sql =
                @"UPDATE EventType SET Code=?code, Name=?name, DefaultDuration=?defaultduration, DefaultNote=?defaultnote, Timeless=?timeless, 
                            ConflictWithCallCoverage=?conflictwithcoverage, BackgroundColor=?backgroundcolor, TextColor=?textcolor, TreatmentPlanId=?TreatmentPlanId, 
                            CreationTriggerId=?creationtriggerid, CheckInTriggerId=?checkintriggerid, Disabled=?disabled, Surgery=?surgery, Consult=?consult, 
                            ApptType=?appttype, emailnotification = ?emailnotification, emaildocumenttemplateid = ?emaildocumenttemplateid, printnotification = ?printnotification, 
                            printdocumenttemplateid = ?printdocumenttemplateid, defaultprinter = ?defaultprinter, defaultprintertray = ?defaultprintertray, 
                            textnotification =?textnotification, textcontents = ?textcontents, emaildays = ?emaildays, textdays = ?textdays, texthours = ?texthours, 
                            textfrom = ?textfrom, textto = ?textto, printdays = ?printdays, printpaper = ?printpaper, printenvelope = ?printenvelope, 
                            printenvelopeprinter = ?printenvelopeprinter, printenvelopesource = ?printenvelopesource, printenvelopepaper=?printenvelopepaper, 
                            documenttemplateid=?ntemplateid, printincludereturnaddress=?printincludereturnaddress, Proc = ?Proc, SurveyCheckOutTemplateId=?surveyCheckOutTemplateId, 
                            SurveyCheckOutTimePriorToSendType =?SurveyCheckOutTimePriorToSendType, SurveyCheckOutTimePriorToSendValue =?SurveyCheckOutTimePriorToSendValue, 
                            EmailSubject=?EmailSubject, CancelTriggerId = ?CancelTriggerId, NoShowTriggerId = ?NoShowTriggerId, telehealth = ?telehealth,
                            AppointmentCategoryId = ?AppointmentCategoryId
                        WHERE EventTypeId=?eventtypeid";
            
            // ?eventtypeid feeds only the WHERE clause; every other key mirrors Insert's
            // dictionary except the lowercase ?telehealth.
            var parameters = new Dictionary<string, object> {
                                                    {"?code", strCode}, 
                                                    {"?name", strName},
                                                    {"?defaultduration", nDefaultDuration},
                                                    {"?defaultnote", strDefaultNote},
                                                    {"?timeless", bTimeless},
                                                    {"?conflictwithcoverage", bConflictWithCallCoverage},
                                                    {"?backgroundcolor", strBackgroundColor},
                                                    {"?textcolor", strTextColor},
                                                    {"?TreatmentPlanId", nTreatmentPlanId},
                                                    {"?creationtriggerid", nCreationTriggerId},
                                                    {"?checkintriggerid", nCheckInTriggerId},
                                                    {"?disabled", bDisabled},
                                                    {"?surgery", bSurgery},
                                                    {"?consult", bConsult},
                                                    {"?eventtypeid", nEventTypeId},
                                                    {"?appttype",nApptType },
                                                    { "?emailnotification",nEmailNotification },
                                                        {"?emaildocumenttemplateid",nEmailDocumentTemplateId },
                                                        {"?printnotification",bPrintNotification},
                                                        { "?printdocumenttemplateid",nPrintDocumentTemplateId},
                                                               {"?defaultprinter", strDefaultPrinter },
                                                        {"?defaultprintertray", strPrinterTray },   
                                                        {"?textnotification", bTextNotification },
                                                          {"?textcontents", strTextContents},
                                                    {"?emaildays", nEmailDays },
                                                        {"?textdays", nTextDays},
                                                        {"?texthours", nTextHours},
                                                        {"?textfrom",dtTextFrom},
                                                        { "?textto",dtTextTo},
                                                        { "?printdays", nPrintDays},
                                                        {"?printpaper", strPrintPaper },
                                                        {"?printenvelope", nPrintEnvelope},
                                                        { "?printenvelopeprinter",strPrintEnvelopePrinter},
                                                        {"?printenvelopesource", strPrintEnvelopeSource },
                                                        {"?printenvelopepaper", strPrintEnvelopePaper },
                                                        {"?ntemplateid",nTemplateId },
                                                        { "?printincludereturnaddress",printincludereturnaddress },
                                                        { "?Proc",bProcedure },
                                                        { "?surveyCheckOutTemplateId",nSurveyCheckOutTemplateId },
                                                        { "?SurveyCheckOutTimePriorToSendType",eSurveyCheckOutTimePriorToSendType },
                                                        { "?SurveyCheckOutTimePriorToSendValue",nSurveyCheckOutTimePriorToSendValue },
                                                        { "?EmailSubject",strEmailSubject},
                                                        { "?CancelTriggerId",nCancelTriggerId },
                                                        { "?NoShowTriggerId",nNoShowTriggerId },
                                                            {"?telehealth",bTelehealth },
                                                        { "?AppointmentCategoryId", nAppointmentCategoryId }
                                                    };

            Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("EventType");
            Client.CacheClient?.ClearCache("EventType");

            // Calls the same booking method as Insert, with the existing nEventTypeId in place of
            // a new id, so the booking service receives this row's code, name, duration,
            // telehealth and disabled values after every update.
            Client.BookingServiceInterface.InsertAppointmentTypeRequest(
                Client.LoggedPracticeMembershipUserName, 
                nEventTypeId, 
                strCode, 
                strName, 
                nDefaultDuration, 
                "", 
                bTelehealth, 
                bDisabled);
        }

        /// <summary>
        /// Turns the given ids into a flag across the whole table: listed rows get SyncToMyApptNow
        /// true and all others false, because the SET value is the IN test itself and there is no
        /// WHERE clause.
        /// </summary>
        public void UpdateSyncToMyApptNow(List<int> nTypeIds)
        {
            // A null or empty list leaves the IN list as '0', which avoids writing 'IN ()',
            // invalid SQL, and sets the flag false on every row whose id is not 0.
            var strTypeIds = "0";
            if (nTypeIds != null && nTypeIds.Count > 0)
            {
                // Example: ids [3, 7, 12] join to '3,7,12', giving SET SyncToMyApptNow =
                // (EventTypeId IN (3,7,12)); only int values are concatenated into the statement.
                strTypeIds = string.Join(",",
                    (nTypeIds.ToArray()
                        .Select(i => i.ToString())
                        .ToArray()));
            }
            var sql =
                @"UPDATE EventType SET SyncToMyApptNow = (EventTypeId IN (" + strTypeIds + "))";

            // An empty dictionary is passed because the statement has no placeholders.
            var parameters = new Dictionary<string, object>();

            Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("EventType");
            Client.CacheClient?.ClearCache("EventType");
        }

        /// <summary>
        /// Same whole-table pattern as UpdateSyncToMyApptNow, applied to RequireCreditCard: listed
        /// ids become true, every other row false, and a null or empty list leaves the IN list as
        /// '0'.
        /// </summary>
        public void UpdateRequireCreditCard(List<int> nTypeIds)
        {
            var strTypeIds = "0";
            if (nTypeIds != null && nTypeIds.Count > 0)
            {
                strTypeIds = string.Join(",",
                    (nTypeIds.ToArray()
                        .Select(i => i.ToString())
                        .ToArray()));
            }
            var sql =
                @"UPDATE EventType SET RequireCreditCard = (EventTypeId IN (" + strTypeIds + "))";

            // Uses the Execute overload without parameters, as the statement carries none.
            Client.Execute(sql);
            Client.DataSetCaching.Update("EventType");
            Client.CacheClient?.ClearCache("EventType");
        }

        /// <summary>
        /// Applies the email reminder settings to every EventType row, since the statement has no
        /// WHERE clause. It also writes nReferToFriendEmailDocumentTemplateId to
        /// ReminderActionReferToFriendDocumentTemplateId on all rows, so calling it after
        /// UpdateReminderActionReferToFriendDocumentTemplateId replaces any per-type value that
        /// method set.
        /// </summary>
        public void UpdateEmailNotification(Boolean nEmailNotification, int nEmailDocumentTemplateId, int nEmailDays, int nReferToFriendEmailDocumentTemplateId)
        {
            var sql = @"UPDATE EventType SET emailnotification = ?emailnotification, emaildocumenttemplateid = ?emaildocumenttemplateid, emaildays = ?emaildays, ReminderActionReferToFriendDocumentTemplateId = ?ReminderActionReferToFriendDocumentTemplateId";

            var parameters = new Dictionary<string, object> {{"?emailnotification", nEmailNotification},
                                                                    {"?emaildocumenttemplateid", nEmailDocumentTemplateId},
                                                                    {"?emaildays", nEmailDays},
                                                                    {"?ReminderActionReferToFriendDocumentTemplateId", nReferToFriendEmailDocumentTemplateId}
                                                                };
                                                        
            Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("EventType");
            Client.CacheClient?.ClearCache("EventType");
        }

        /// <summary>
        /// Sets the refer-to-friend template on the one row matched by EventTypeId; a per-type
        /// value survives only if this runs after UpdateEmailNotification, which writes the same
        /// column for all rows.
        /// </summary>
        public void UpdateReminderActionReferToFriendDocumentTemplateId(int nEventType, int ndocumentTemplateId)
        {
            var sql = @"UPDATE EventType SET ReminderActionReferToFriendDocumentTemplateId = ?ndocumentTemplateId WHERE EventTypeId=?nEventType";

            var parameters = new Dictionary<string, object> { { "?nEventType", nEventType },
                                                              { "?ndocumentTemplateId", ndocumentTemplateId}
                                                            };

            Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("EventType");
            Client.CacheClient?.ClearCache("EventType");
        }

        /// <summary>
        /// Writes the six text reminder columns to all rows at once, with no WHERE clause; Insert
        /// and Update set the same columns for a single row.
        /// </summary>
        public void UpdateTextNotification(Boolean bTextNotification, String strTextContents, int nTextDays, int nTextHours, DateTime dtTextFrom, DateTime dtTextTo)
        {
            var sql = @"UPDATE EventType SET textnotification =?textnotification, textcontents = ?textcontents, textdays = ?textdays, texthours = ?texthours, textfrom = ?textfrom, textto = ?textto";

            var parameters = new Dictionary<string, object> {
                                                                    {"?textnotification", bTextNotification},
                                                          {"?textcontents", strTextContents},
                                                    {"?textdays", nTextDays},
                                                        {"?texthours", nTextHours},
                                                        {"?textfrom",dtTextFrom},
                                                        { "?textto",dtTextTo}
                                                        };

            Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("EventType");
            Client.CacheClient?.ClearCache("EventType");
        }

        /// <summary>
        /// Writes the print reminder columns that Insert and Update also set, but for every row,
        /// since there is no WHERE clause.
        /// </summary>
        public void UpdatePrintNotification(Boolean bPrintNotification, int nPrintDocumentTemplateId, String strDefaultPrinter, String strPrinterTray, int nPrintDays, String strPrintPaper, int nPrintEnvelope, String strPrintEnvelopePrinter, String strPrintEnvelopeSource, String strPrintEnvelopePaper,Boolean printincludereturnaddress)
        {
            var sql = @"UPDATE EventType SET printnotification = ?printnotification, printdocumenttemplateid = ?printdocumenttemplateid, defaultprinter = ?defaultprinter, defaultprintertray = ?defaultprintertray, printdays = ?printdays, printpaper = ?printpaper, printenvelope = ?printenvelope, printenvelopeprinter = ?printenvelopeprinter, printenvelopesource = ?printenvelopesource, printenvelopepaper = ?printenvelopepaper, printincludereturnaddress = ?printincludereturnaddress";

            var parameters = new Dictionary<string, object> {
                                                          {"?printnotification",bPrintNotification},
                                                        { "?printdocumenttemplateid",nPrintDocumentTemplateId},
                                                               {"?defaultprinter", strDefaultPrinter },
                                                        {"?defaultprintertray", strPrinterTray },
                                                        { "?printdays", nPrintDays},
                                                        {"?printpaper", strPrintPaper },
                                                        {"?printenvelope", nPrintEnvelope},
                                                        { "?printenvelopeprinter",strPrintEnvelopePrinter},
                                                        {"?printenvelopesource", strPrintEnvelopeSource },
                                                        {"?printenvelopepaper", strPrintEnvelopePaper },
                                                        { "?printincludereturnaddress",printincludereturnaddress },
                                                        };

            Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("EventType");
            Client.CacheClient?.ClearCache("EventType");
        }

        /// <summary>
        /// Each of these by-id lookups reads one column of the matching row through GetValue; what
        /// comes back for an unknown id or a NULL column depends on GetValue.
        /// </summary>
        public int GetTreatmentPlanIdById(int nEventTypeId)
        {
            var sql = @"SELECT TreatmentPlanId FROM EventType WHERE EventTypeId = ?eventtypeid";

            var parameters = new Dictionary<string, object> { {"?eventtypeid", nEventTypeId }};

            return Client.GetValue<int>(sql, parameters);
        }

        public int GetDefaultDurationById(int nEventTypeId)
        {
            var sql = @"SELECT DefaultDuration FROM EventType WHERE EventTypeId = ?eventtypeid";

            var parameters = new Dictionary<string, object> { { "?eventtypeid", nEventTypeId } };

            return Client.GetValue<int>(sql, parameters);
        }

        public string GetNameById(int nEventTypeId)
        {
            var sql = @"SELECT Name FROM EventType WHERE EventTypeId = ?eventtypeid";

            var parameters = new Dictionary<string, object> { { "?eventtypeid", nEventTypeId } };

            return Client.GetValue<string>(sql, parameters);
        }

        /// <summary>
        /// Returns ids of every type whose ApptType is not 2, the value IsOfficeAppointment tests
        /// for; rows with a NULL ApptType are left out too, because a SQL comparison with NULL is
        /// not true.
        /// </summary>
        public List<int> GetIdsWhereReminderIsSent()
        {
            var sql = @"SELECT EventTypeId FROM EventType WHERE ApptType != 2";

            return Client.GetList<int>(sql);
        }

        /// <summary>
        /// Selects the constant 1 only to learn whether a matching row exists; any non-null row
        /// from GetDataRow means true.
        /// </summary>
        public bool ExistsById(int EventTypeId)
        {
            var sql = @"SELECT 1 FROM EventType WHERE EventTypeId = ?EventTypeId";

            var parameters = new Dictionary<string, object> { { "?EventTypeId", EventTypeId } };

            if (Client.GetDataRow(sql, parameters) != null)
                return true;

            return false;
        }

        /// <summary>
        /// Renames the code on every row carrying oldCode, so repeated codes change together;
        /// unlike Update it sends nothing to the booking service and only writes the table and
        /// refreshes the caches.
        /// </summary>
        public void UpdateCode(string oldCode, string newCode)
        {
            var sql = @"UPDATE EventType SET Code = ?newCode WHERE Code=?oldCode";

            var parameters = new Dictionary<string, object> { { "?newCode", newCode },
                                                              { "?oldCode", oldCode}
                                                            };
                                                        
            Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("EventType");
            Client.CacheClient?.ClearCache("EventType");
        }

        /// <summary>
        /// Builds the combo box list of enabled event types linked to all of the given resources,
        /// of type nType (or also nType2 when it is not -1), ordered by code then name. Both
        /// sources are the datasets returned by Client.EventTypeResources.Get and
        /// Client.EventType.Get. nApptResourceIds must not be null, since its Contains and Count
        /// are used inside the filters.
        /// </summary>
        public DataSet GetForComboBoxByApptResourceId(List<int> nApptResourceIds, int nType, int nType2 = -1,
            bool nIsTeleHealthType = false, int nEventTypeId = -1, bool bIsTeleHealthEnabled = false)
        {
            // Collects the EventTypeId of every link row whose ApptResourceId is in the list; a
            // type linked to several listed resources appears once per link.
            var eventTypeIds = 
                Client.EventTypeResources.Get()
                    .Tables[0].AsEnumerable().Where(rowEventTypeResources =>
                        nApptResourceIds.Contains(Convert.ToInt32(rowEventTypeResources["ApptResourceId"]))).Select(
                        rowEventTypeResources =>
                        Convert.ToInt32(rowEventTypeResources["EventTypeId"])).ToList();

            // Keeps ids that appear as many times as there are listed resources, meaning linked to
            // each of them. Example: resources [4, 5] with links (10,4), (10,5), (11,4) give [10,
            // 10, 11]; 10 counts 2 and stays, 11 counts 1 and drops. An empty list yields no ids,
            // and a resource repeated in the list raises the required count above what its links
            // can reach.
            var commonIds = eventTypeIds.GroupBy(x => x)
                .Where(g => g.Count() == nApptResourceIds.Count)
                .Select(y => y.Key).ToList();

            // Keeps rows that are not Disabled, whose id is in commonIds and whose ApptType
            // matches. The telehealth test hides a row only when TeleHealth is true and
            // bIsTeleHealthEnabled is false; such a row stays only if nIsTeleHealthType is set and
            // its id equals nEventTypeId. Example: telehealth off, nIsTeleHealthType true,
            // nEventTypeId 10 keeps telehealth type 10 but hides telehealth type 12. Convert
            // throws on DBNull, so these columns must be non-null.
            var items = Client.EventType.Get().Tables[0].AsEnumerable()
                .Where(row => (!Convert.ToBoolean(row["Disabled"])) &&
                              ((commonIds != null) && commonIds.Contains(Convert.ToInt32(row["EventTypeId"]))) &&
                              ((nType2 != -1)
                                  ? Convert.ToInt32(row["ApptType"]) == nType || Convert.ToInt32(row["ApptType"]) == nType2
                                  : Convert.ToInt32(row["ApptType"]) == nType) &&
                              ((Convert.ToBoolean(row["TeleHealth"]) &&
                                Convert.ToBoolean(row["TeleHealth"]) != bIsTeleHealthEnabled)
                                  ? (nIsTeleHealthType
                                      ? Convert.ToInt32(row["EventTypeId"]) == nEventTypeId
                                      : false)
                                  : true))
                .OrderBy(row => row["Code"]).ThenBy(row => row["name"])
                .Select(row => new
                {
                    EventTypeId = Convert.ToInt32(row["EventTypeId"]),
                    Name = $"{ Convert.ToString(row["code"])} - { Convert.ToString(row["name"]) }"
                });

            // Each item carries EventTypeId plus a display Name of the form 'code - name', e.g.
            // code 'NP' and name 'New patient' give 'NP - New patient'; the filters and ordering
            // run only when ToDataSet enumerates the query.
            return items.ToDataSet();
        }

        /// <summary>
        /// True only when the row exists and its ApptType is 0 or 1; an unknown id gives false,
        /// just like a row of another type.
        /// </summary>
        public bool IsPatientAppointment(int EventTypeId)
        {
            var sql = @"SELECT 1 FROM EventType WHERE EventTypeId = ?EventTypeId AND ApptType IN (0,1)";

            var parameters = new Dictionary<string, object> { { "?EventTypeId", EventTypeId } };

            if (Client.GetDataRow(sql, parameters) != null)
                return true;

            return false;
        }

        /// <summary>
        /// True only for an existing row with ApptType 2, the one value GetIdsWhereReminderIsSent
        /// leaves out; an unknown id gives false.
        /// </summary>
        public bool IsOfficeAppointment(int EventTypeId)
        {
            var sql = @"SELECT 1 FROM EventType WHERE EventTypeId = ?EventTypeId AND ApptType = 2";

            var parameters = new Dictionary<string, object> { { "?EventTypeId", EventTypeId } };

            if (Client.GetDataRow(sql, parameters) != null)
                return true;

            return false;
        }
    }
}
