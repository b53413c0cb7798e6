/*
 * Wraps server endpoints under the PatientTreatmentPlans route as typed methods for plans, their
 * stages and their steps. Every method follows one path: it copies its arguments into a
 * string-to-object dictionary, keyed by the parameter names, and hands it to the inherited Client
 * together with a route and an HTTP verb. Table reads come back as a DataSet or DataRow through
 * GetDataSet or GetDataRow. Scalar reads and both Insert overloads go through Execute<Int32> with
 * WebExecuteType.Loud. Updates, step operations and Delete call the untyped Execute and return
 * nothing. The class declares no fields, so nothing is carried from one call to the next, and the
 * server decides what each request does.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    public class PatientTreatmentPlans : DataAccessObject, IPatientTreatmentPlans
    {
        /// <summary>
        /// Sends the plan id and four flags to GetByPatientTreatmentPlanId and returns whatever
        /// DataSet comes back. The flags are forwarded untouched, so which notes, steps and
        /// appointment tables the set contains is decided by the server, not here.
        /// </summary>
        public DataSet GetByPatientTreatmentPlanId(Int32 nPatientTreatmentPlanId,Boolean bDisplayAllNotes,Boolean bShowAllTPSteps,Boolean bAddPatientAppointments,Boolean bAddPatientAppointmentProcedures)
        {
            // Keys must match the names the endpoint reads. Dictionary.Add throws
            // ArgumentException on a repeated key, so each name may be added only once per
            // request.
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("bDisplayAllNotes",bDisplayAllNotes);
            dict.Add("bShowAllTPSteps",bShowAllTPSteps);
            dict.Add("bAddPatientAppointments",bAddPatientAppointments);
            dict.Add("bAddPatientAppointmentProcedures",bAddPatientAppointmentProcedures);
            return Client.GetDataSet(@"PatientTreatmentPlans/GetByPatientTreatmentPlanId", "GET", dict);
        }


        /// <summary>
        /// Forwards all ten filter values by name for the grid query. Nothing here checks that the
        /// start date precedes the end date or replaces zero ids with defaults, so any such
        /// handling happens on the server.
        /// </summary>
        public DataSet GetForUltraGrid(Int32 eTaskList,DateTime dtNextStepStartDate,DateTime dtNextStepEndDate,Int32 nTreatmentPlanId,Int32 nTreatmentStageId,Int32 nTreatmentStepId,Int32 nProviderId,Int32 nCoordinatorId,Int32 nAssignedUserId,Int32 nPatientTPStepIdToSelect)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("eTaskList",eTaskList);
            dict.Add("dtNextStepStartDate",dtNextStepStartDate);
            dict.Add("dtNextStepEndDate",dtNextStepEndDate);
            dict.Add("nTreatmentPlanId",nTreatmentPlanId);
            dict.Add("nTreatmentStepId",nTreatmentStepId);
            dict.Add("nTreatmentStageId",nTreatmentStageId);
            dict.Add("nProviderId",nProviderId);
            dict.Add("nCoordinatorId",nCoordinatorId);
            dict.Add("nAssignedUserId",nAssignedUserId);
            dict.Add("nPatientTPStepIdToSelect",nPatientTPStepIdToSelect);
            return Client.GetDataSet(@"PatientTreatmentPlans/GetForUltraGrid", "GET", dict);
        }


        /// <summary>
        /// Sends only nPatientId. The combo-box read below sends the same single key, so the two
        /// differ only in route, and the shape of each returned DataSet is set server-side.
        /// </summary>
        public DataSet GetPatientIdForListView(Int32 nPatientId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            return Client.GetDataSet(@"PatientTreatmentPlans/GetPatientIdForListView", "GET", dict);
        }


        public DataSet GetPatientIdForComboBox(Int32 nPatientId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            return Client.GetDataSet(@"PatientTreatmentPlans/GetPatientIdForComboBox", "GET", dict);
        }


        /// <summary>
        /// Uses the bare PatientTreatmentPlans route with GET and returns a single DataRow rather
        /// than a DataSet. Delete and the first Insert share this route but use DELETE and POST.
        /// </summary>
        public DataRow GetById(Int32 nPatientTreatmentPlanId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            return Client.GetDataRow(@"PatientTreatmentPlans", "GET", dict);
        }


        public DataSet GetByPatientTPStepId(Int32 nPatientTPStepId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientTPStepId",nPatientTPStepId);
            return Client.GetDataSet(@"PatientTreatmentPlans/GetByPatientTPStepId", "GET", dict);
        }


        /// <summary>
        /// The route string repeats "Id" twice, as does the method name. Editing it changes the
        /// path that is sent, so it has to stay exactly as written to reach the same endpoint.
        /// </summary>
        public DataSet GetByPatientIdIdAndTreatmentPlanId(Int32 nPatientId,Int32 nTreatmentPlanId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nTreatmentPlanId",nTreatmentPlanId);
            return Client.GetDataSet(@"PatientTreatmentPlans/GetByPatientIdIdAndTreatmentPlanId", "GET", dict);
        }


        /// <summary>
        /// Returns one Int32 through Execute&lt;Int32&gt; with WebExecuteType.Loud. The next five
        /// lookups follow the same pattern and differ only in route and in whether they key on the
        /// plan id or the patient id.
        /// </summary>
        public Int32 GetProcedureDateIdById(Int32 nPatientTreatmentPlanId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            return Client.Execute<Int32>(@"PatientTreatmentPlans/GetProcedureDateIdById", "GET", dict, WebExecuteType.Loud);
        }


        public Int32 GetTreatmentStageIdById(Int32 nPatientTreatmentPlanId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            return Client.Execute<Int32>(@"PatientTreatmentPlans/GetTreatmentStageIdById", "GET", dict, WebExecuteType.Loud);
        }


        public Int32 GetTreatmentPlanIdById(Int32 nPatientTreatmentPlanId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            return Client.Execute<Int32>(@"PatientTreatmentPlans/GetTreatmentPlanIdById", "GET", dict, WebExecuteType.Loud);
        }


        public Int32 GetLatestEnteredForPatientByPatientId(Int32 nPatientId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            return Client.Execute<Int32>(@"PatientTreatmentPlans/GetLatestEnteredForPatientByPatientId", "GET", dict, WebExecuteType.Loud);
        }


        public Int32 GetLastIdByPatientId(Int32 nPatientId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            return Client.Execute<Int32>(@"PatientTreatmentPlans/GetLastIdByPatientId", "GET", dict, WebExecuteType.Loud);
        }


        public Int32 GetMRIdByPatientId(Int32 nPatientId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            return Client.Execute<Int32>(@"PatientTreatmentPlans/GetMRIdByPatientId", "GET", dict, WebExecuteType.Loud);
        }


        /// <summary>
        /// Posts to the bare route and returns the server's Int32. The optional arguments are
        /// always sent. For example, a call with only the six required values still posts eleven
        /// keys, with srtTreatmentPlanName as "" and the other four as 0 or false.
        /// </summary>
        public Int32 Insert(Int32 nPatientId,DateTime dtEntry,Int32 nTreatmentPlanId,String strExternalId,String strComputerName,String strUserName,String srtTreatmentPlanName = "",Int32 nCoordinatorId = 0,Boolean bUpdateRefSourceObjId = false,Int32 nReferralDetailObjId = 0,Int32 nUserId = 0)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("dtEntry",dtEntry);
            dict.Add("nTreatmentPlanId",nTreatmentPlanId);
            dict.Add("strExternalId",strExternalId);
            dict.Add("strComputerName",strComputerName);
            dict.Add("strUserName",strUserName);
            // The key is spelled srtTreatmentPlanName, the same as the parameter.
            // UpdateEntryAndTemplateName sends the plan name under strTreatmentPlanName instead,
            // so the two keys are not interchangeable.
            dict.Add("srtTreatmentPlanName",srtTreatmentPlanName);
            dict.Add("nCoordinatorId",nCoordinatorId);
            dict.Add("bUpdateRefSourceObjId",bUpdateRefSourceObjId);
            dict.Add("nReferralDetailObjId",nReferralDetailObjId);
            dict.Add("nUserId",nUserId);
            return Client.Execute<Int32>(@"PatientTreatmentPlans", "POST", dict, WebExecuteType.Loud);
        }


        /// <summary>
        /// Sends a PUT to Close with both patient and plan ids. No value is returned, so the caller
        /// gets no result from this method beyond the call completing.
        /// </summary>
        public void Close(Int32 nPatientId,Int32 nPatientTreatmentPlanId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            Client.Execute(@"PatientTreatmentPlans/Close", "PUT", dict);
        }


        /// <summary>
        /// Sends the whole plan detail in one PUT, with every parameter added once under its own
        /// name. This includes three referral slots, each with its own source id, detail text,
        /// updated flag and object id, plus the stage-change flag, cancel reason and cancel
        /// comment. None of the arguments is optional.
        /// </summary>
        public void UpdateDetail(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nProviderId,Int32 nAnesthId,Int32 nNurseId,Int32 nCoordinatorId,Int32 nFacilityId,Int32 nProcFacilityId,Int32 nRecoveryFacilityId,Int32 nTreatmentStageId,Int32 nReferralSourceId,Int32 nNextAppointmentDateId,Int32 nProcedureDateId,String strReferralSourceDetail,Int32 nReferralSourceId2,String strReferralSourceDetail2,Int32 nReferralSourceId3,String strReferralSourceDetail3,String srtTreatmentPlanName,Boolean bReferralDetailUpdated,Int32 nReferralDetailObjId,Boolean bReferralDetailUpdated2,Int32 nReferralDetailObjId2,Boolean bReferralDetailUpdated3,Int32 nReferralDetailObjId3,Boolean bReferralDetailUpdatedPersonalInfo,Boolean bChangeStage,Int32 nCancelReasonId,String strCancelComment,String strComputerName,String strUserName)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nProviderId",nProviderId);
            dict.Add("nAnesthId",nAnesthId);
            dict.Add("nNurseId",nNurseId);
            dict.Add("nCoordinatorId",nCoordinatorId);
            dict.Add("nFacilityId",nFacilityId);
            dict.Add("nProcFacilityId",nProcFacilityId);
            dict.Add("nRecoveryFacilityId",nRecoveryFacilityId);
            dict.Add("nTreatmentStageId",nTreatmentStageId);
            dict.Add("nReferralSourceId",nReferralSourceId);
            dict.Add("nNextAppointmentDateId",nNextAppointmentDateId);
            dict.Add("nProcedureDateId",nProcedureDateId);
            dict.Add("strReferralSourceDetail",strReferralSourceDetail);
            dict.Add("nReferralSourceId2",nReferralSourceId2);
            dict.Add("strReferralSourceDetail2",strReferralSourceDetail2);
            dict.Add("nReferralSourceId3",nReferralSourceId3);
            dict.Add("strReferralSourceDetail3",strReferralSourceDetail3);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("srtTreatmentPlanName",srtTreatmentPlanName);
            dict.Add("bReferralDetailUpdated",bReferralDetailUpdated);
            dict.Add("nReferralDetailObjId",nReferralDetailObjId);
            dict.Add("bReferralDetailUpdated2",bReferralDetailUpdated2);
            dict.Add("nReferralDetailObjId2",nReferralDetailObjId2);
            dict.Add("bReferralDetailUpdated3",bReferralDetailUpdated3);
            dict.Add("nReferralDetailObjId3",nReferralDetailObjId3);
            dict.Add("bReferralDetailUpdatedPersonalInfo",bReferralDetailUpdatedPersonalInfo);
            dict.Add("bChangeStage",bChangeStage);
            dict.Add("nCancelReasonId",nCancelReasonId);
            dict.Add("strCancelComment",strCancelComment);
            dict.Add("strComputerName",strComputerName);
            dict.Add("strUserName",strUserName);
            Client.Execute(@"PatientTreatmentPlans/UpdateDetail", "PUT", dict);
        }


        /// <summary>
        /// The plan id goes out under nPatientTreatmentPlanID, with uppercase ID, unlike the
        /// nPatientTreatmentPlanId key that most methods here use. UpdateStatus and
        /// UpdateEntryAndTemplateName use the same uppercase form, and strPrinterTry is sent
        /// exactly as spelled.
        /// </summary>
        public void UpdatePrintSettings(Int32 nPatientTreatmentPlanID,String strPrinterName,String strPrinterTry)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("strPrinterName",strPrinterName);
            dict.Add("strPrinterTry",strPrinterTry);
            dict.Add("nPatientTreatmentPlanID",nPatientTreatmentPlanID);
            Client.Execute(@"PatientTreatmentPlans/UpdatePrintSettings", "PUT", dict);
        }


        /// <summary>
        /// nStatus is sent as a raw Int32, and no range or value check happens before the PUT.
        /// </summary>
        public void UpdateStatus(Int32 nPatientId,Int32 nPatientTreatmentPlanID,Int32 nStatus)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nStatus",nStatus);
            dict.Add("nPatientTreatmentPlanID",nPatientTreatmentPlanID);
            Client.Execute(@"PatientTreatmentPlans/UpdateStatus", "PUT", dict);
        }


        /// <summary>
        /// Sends the new entry date, template id and plan name in one PUT. bMarkAsSkipped and
        /// nTreatmentStageId are forwarded unchanged alongside them.
        /// </summary>
        public void UpdateEntryAndTemplateName(Int32 nPatientId,Int32 nPatientTreatmentPlanID,DateTime dtEntry,Int32 nTreatmentPlanId,String strTreatmentPlanName,Boolean bMarkAsSkipped,Int32 nTreatmentStageId,String strComputerName,String strUserName)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("dtEntry",dtEntry);
            dict.Add("nTreatmentPlanId",nTreatmentPlanId);
            dict.Add("nPatientTreatmentPlanID",nPatientTreatmentPlanID);
            dict.Add("strTreatmentPlanName",strTreatmentPlanName);
            dict.Add("bMarkAsSkipped",bMarkAsSkipped);
            dict.Add("nTreatmentStageId",nTreatmentStageId);
            dict.Add("strComputerName",strComputerName);
            dict.Add("strUserName",strUserName);
            Client.Execute(@"PatientTreatmentPlans/UpdateEntryAndTemplateName", "PUT", dict);
        }


        /// <summary>
        /// dtNextAction is added as given, time of day included. Nothing here truncates it to a
        /// date, and nTPStepId is sent next to the plan id.
        /// </summary>
        public void UpdateNextActionDate(Int32 nPatientTreatmentPlanId,Int32 nTPStepId,DateTime dtNextAction)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nTPStepId",nTPStepId);
            dict.Add("dtNextAction",dtNextAction);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            Client.Execute(@"PatientTreatmentPlans/UpdateNextActionDate", "PUT", dict);
        }


        /// <summary>
        /// UpdateRefSourceObjId, UpdateRefSourceObjId2 and UpdateRefSourceObjId3 build the same
        /// four-key payload and differ only in route. bInsertPatientReferral defaults to false and
        /// is still sent when omitted.
        /// </summary>
        public void UpdateRefSourceObjId(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nRefSourceObjId,Boolean bInsertPatientReferral = false)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nRefSourceObjId",nRefSourceObjId);
            dict.Add("bInsertPatientReferral",bInsertPatientReferral);
            Client.Execute(@"PatientTreatmentPlans/UpdateRefSourceObjId", "PUT", dict);
        }


        public void UpdateRefSourceObjId2(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nRefSourceObjId,Boolean bInsertPatientReferral = false)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nRefSourceObjId",nRefSourceObjId);
            dict.Add("bInsertPatientReferral",bInsertPatientReferral);
            Client.Execute(@"PatientTreatmentPlans/UpdateRefSourceObjId2", "PUT", dict);
        }


        public void UpdateRefSourceObjId3(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nRefSourceObjId,Boolean bInsertPatientReferral = false)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nRefSourceObjId",nRefSourceObjId);
            dict.Add("bInsertPatientReferral",bInsertPatientReferral);
            Client.Execute(@"PatientTreatmentPlans/UpdateRefSourceObjId3", "PUT", dict);
        }


        /// <summary>
        /// Uses the DELETE verb on the bare route. Removing a single step goes through DeleteStep
        /// instead, which uses PUT on its own route.
        /// </summary>
        public void Delete(Int32 nPatientId,Int32 nPatientTreatmentPlanId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            Client.Execute(@"PatientTreatmentPlans", "DELETE", dict);
        }


        /// <summary>
        /// This overload is chosen by its argument list: a second argument of type Int32 binds
        /// here, while a DateTime second argument binds to the first Insert. It posts to
        /// InsertHubInfo with provider and facility ids but no entry date, and returns the server's
        /// Int32.
        /// </summary>
        public Int32 Insert(Int32 nPatientId,Int32 nTreatmentPlanId,Int32 nProviderId,Int32 nFacilityId,Int32 nCoordinatorId,String strComputerName,String strUserName)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nTreatmentPlanId",nTreatmentPlanId);
            dict.Add("nProviderId",nProviderId);
            dict.Add("nFacilityId",nFacilityId);
            dict.Add("nCoordinatorId",nCoordinatorId);
            dict.Add("strComputerName",strComputerName);
            dict.Add("strUserName",strUserName);
            return Client.Execute<Int32>(@"PatientTreatmentPlans/InsertHubInfo", "POST", dict, WebExecuteType.Loud);
        }


        /// <summary>
        /// dictionary defaults to null and is added as a null value rather than left out, so the
        /// key is always present. nApptId (0) and bAvoidSkipOnAdd (false) are likewise sent even
        /// when not supplied, and how Client serializes the nested dictionary is up to Client.
        /// </summary>
        public void ChangePatientTreatmentStage(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nTreatmentStageId,Boolean bRecordStageChange,Boolean bAskCancelReason,String strComputerName,String strUserName,Dictionary<Int32,Tuple<Int32,String>> dictionary = null,Int32 nApptId = 0,Boolean bAvoidSkipOnAdd = false)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nTreatmentStageId",nTreatmentStageId);
            dict.Add("bRecordStageChange",bRecordStageChange);
            dict.Add("bAskCancelReason",bAskCancelReason);
            dict.Add("strComputerName",strComputerName);
            dict.Add("strUserName",strUserName);
            dict.Add("dictionary",dictionary);
            dict.Add("nApptId",nApptId);
            dict.Add("bAvoidSkipOnAdd",bAvoidSkipOnAdd);
            Client.Execute(@"PatientTreatmentPlans/ChangePatientTreatmentStage", "PUT", dict);
        }


        /// <summary>
        /// The second key carries the underscored name exactly as the parameter is spelled.
        /// nTriggerType is passed through as a raw Int32 code.
        /// </summary>
        public DataSet GetPlanCancelTypes(Int32 nAppointmentId,Int32 nPatientCommunicationControl_nTreatmentPlanID,Int32 nTriggerType)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nAppointmentId",nAppointmentId);
            dict.Add("nPatientCommunicationControl_nTreatmentPlanID",nPatientCommunicationControl_nTreatmentPlanID);
            dict.Add("nTriggerType",nTriggerType);
            return Client.GetDataSet(@"PatientTreatmentPlans/GetPlanCancelTypes", "GET", dict);
        }


        /// <summary>
        /// Both flags are only forwarded as request values. The method refreshes nothing locally
        /// and just returns the server's DataSet.
        /// </summary>
        public DataSet GetForPatientCommunicationControl(Int32 nPatientTreatmentPlanId,Int32 nPatientId,Boolean bRefreshTreatmentPlans,Boolean bAddProcedureOfInterest)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nPatientId",nPatientId);
            dict.Add("bRefreshTreatmentPlans",bRefreshTreatmentPlans);
            dict.Add("bAddProcedureOfInterest",bAddProcedureOfInterest);
            return Client.GetDataSet(@"PatientTreatmentPlans/GetForPatientCommunicationControl", "GET", dict);
        }


        /// <summary>
        /// DeleteStep, SkipStep, AddStep and SkipStepsAndAssignNextActionDate send the same three
        /// keys (patient, plan and nTPStepId) and differ only in route. All four use PUT, deletion
        /// included.
        /// </summary>
        public void DeleteStep(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nTPStepId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nTPStepId",nTPStepId);
            Client.Execute(@"PatientTreatmentPlans/DeleteStep", "PUT", dict);
        }


        public void SkipStep(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nTPStepId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nTPStepId",nTPStepId);
            Client.Execute(@"PatientTreatmentPlans/SkipStep", "PUT", dict);
        }


        /// <summary>
        /// Extends the three-key step payload with dtEntryDate and nPostponeReasonId. A zero reason
        /// id is sent as it is, without substitution.
        /// </summary>
        public void PostponeStep(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nTPStepId,DateTime dtEntryDate,Int32 nPostponeReasonId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nTPStepId",nTPStepId);
            dict.Add("dtEntryDate",dtEntryDate);
            dict.Add("nPostponeReasonId",nPostponeReasonId);
            Client.Execute(@"PatientTreatmentPlans/PostponeStep", "PUT", dict);
        }


        public void AddStep(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nTPStepId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nTPStepId",nTPStepId);
            Client.Execute(@"PatientTreatmentPlans/AddStep", "PUT", dict);
        }


        /// <summary>
        /// Works on many steps at once: the whole List&lt;Int32&gt; goes as one value, and no
        /// patient or plan id is sent. An empty or null list is forwarded unchanged, because
        /// Dictionary accepts null values.
        /// </summary>
        public void ResetStep(List<Int32> lstPatientTPStepIDs,Int32 nAssignedToUserId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("lstPatientTPStepIDs",lstPatientTPStepIDs);
            dict.Add("nAssignedToUserId",nAssignedToUserId);
            Client.Execute(@"PatientTreatmentPlans/ResetStep", "PUT", dict);
        }


        public void SkipStepsAndAssignNextActionDate(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nTPStepId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nTPStepId",nTPStepId);
            Client.Execute(@"PatientTreatmentPlans/SkipStepsAndAssignNextActionDate", "PUT", dict);
        }


        /// <summary>
        /// Sends both nTreatmentPlanId and nPatientTreatmentPlanId. The step goes under
        /// nPatientTPStepId rather than the nTPStepId key used by the other step calls, so the two
        /// key names must not be swapped.
        /// </summary>
        public void AfterPerformStep(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nTreatmentPlanId,Int32 nPatientTPStepId,Int32 nTreatmentStageId,String strComputerName,String strUserName)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nTreatmentPlanId",nTreatmentPlanId);
            dict.Add("nPatientTPStepId",nPatientTPStepId);
            dict.Add("nTreatmentStageId",nTreatmentStageId);
            dict.Add("strComputerName",strComputerName);
            dict.Add("strUserName",strUserName);
            Client.Execute(@"PatientTreatmentPlans/AfterPerformStep", "PUT", dict);
        }


        /// <summary>
        /// Returns a single DataRow. nPatientQuoteId and nStepApptId are sent with the patient and
        /// plan ids as lookup values.
        /// </summary>
        public DataRow GetInfoForPerformStep(Int32 nPatientId,Int32 nPatientTreatmentPlanId,Int32 nPatientQuoteId,Int32 nStepApptId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPatientId",nPatientId);
            dict.Add("nPatientTreatmentPlanId",nPatientTreatmentPlanId);
            dict.Add("nPatientQuoteId",nPatientQuoteId);
            dict.Add("nStepApptId",nStepApptId);
            return Client.GetDataRow(@"PatientTreatmentPlans/GetInfoForPerformStep", "GET", dict);
        }
    }
}
