/*
 * Declares the data-access contract for a patient's treatment plans. It covers reads returning
 * DataSet, DataRow or bare int ids, two Insert overloads, field and stage updates, delete, and
 * per-step operations, all on top of IDataAccessObject. Most insert, update and delete members
 * carry JaltaLio.Tracing attributes that tie CurrentPatientId and CurrentPatientTreatmentPlanId to
 * a named argument. Close and the step methods from DeleteStep to AfterPerformStep carry none.
 * Only the two Insert overloads use the Set form, naming no argument for the plan id.
 */
using System;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>PatientTreatmentPlans</c> DAO interface
	/// </summary>
	public interface IPatientTreatmentPlans : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		/// <summary>
		/// None of the four bool flags has a default, so every caller chooses explicitly how much
		/// the returned DataSet carries, judging by the flag names.
		/// </summary>
		DataSet GetByPatientTreatmentPlanId(int nPatientTreatmentPlanId, bool bDisplayAllNotes, bool bShowAllTPSteps, bool bAddPatientAppointments, bool bAddPatientAppointmentProcedures);
		/// <summary>
		/// eTaskList is typed as a plain int, so a caller holding an enum must cast it. The two
		/// dates bound the next-step window by name, and nPatientTPStepIdToSelect travels with the
		/// filters rather than being one.
		/// </summary>
		DataSet GetForUltraGrid(int eTaskList, DateTime dtNextStepStartDate, DateTime dtNextStepEndDate, int nTreatmentPlanId, int nTreatmentStageId, int nTreatmentStepId, int nProviderId, int nCoordinatorId, int nAssignedUserId, int nPatientTPStepIdToSelect);
		DataSet GetPatientIdForListView(int nPatientId);
		DataSet GetPatientIdForComboBox(int nPatientId);
		/// <summary>
		/// Returns a single DataRow rather than a DataSet, so callers read columns directly without
		/// picking a table.
		/// </summary>
		DataRow GetById(int nPatientTreatmentPlanId);
		DataSet GetByPatientTPStepId(int nPatientTPStepId);
		DataSet GetByPatientIdIdAndTreatmentPlanId(int nPatientId, int nTreatmentPlanId);
		/// <summary>
		/// Takes the same two ids as Delete but carries no tracing attributes.
		/// </summary>
		void Close(int nPatientId, int nPatientTreatmentPlanId);
		/// <summary>
		/// These getters return a bare int, so the signature offers no separate not-found result;
		/// callers must agree with the implementation on what value means absent.
		/// </summary>
		int GetProcedureDateIdById(int nPatientTreatmentPlanId);
		int GetTreatmentStageIdById(int nPatientTreatmentPlanId);
		int GetTreatmentPlanIdById(int nPatientTreatmentPlanId);
		int GetLatestEnteredForPatientByPatientId(int nPatientId);
		int GetLastIdByPatientId(int nPatientId);
		int GetMRIdByPatientId(int nPatientId);
		#endregion

		#region Insert Methods
		/// <summary>
		/// Uses the Set form with no argument name for the plan id, while CurrentPatientId is tied
		/// to nPatientId. Every parameter after strUserName is optional, defaulting to an empty
		/// name, zero ids and false, so short calls stay valid. srtTreatmentPlanName is spelled
		/// this way here and in UpdateDetail.
		/// </summary>
		[TracingParameterSet(TracingParameter.CurrentPatientTreatmentPlanId)]
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		int Insert(int nPatientId, DateTime dtEntry, int nTreatmentPlanId, string strExternalId, string strComputerName, string strUserName, string srtTreatmentPlanName = "", int nCoordinatorId = 0, bool bUpdateRefSourceObjId = false, int nReferralDetailObjId = 0, int nUserId = 0);
		#endregion

		#region Update Methods
		/// <summary>
		/// All 31 parameters are positional with no defaults, and many neighbours are ints, so a
		/// swapped pair still compiles. Named arguments guard against that. Referral data comes in
		/// three parallel sets (source id, detail text, updated flag, obj id) suffixed with
		/// nothing, 2 and 3.
		/// </summary>
		[TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanId")]
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateDetail(int nPatientId, int nPatientTreatmentPlanId, int nProviderId, int nAnesthId, int nNurseId, int nCoordinatorId, int nFacilityId, int nProcFacilityId, int nRecoveryFacilityId, int nTreatmentStageId, int nReferralSourceId, int nNextAppointmentDateId, int nProcedureDateId, string strReferralSourceDetail, int nReferralSourceId2, string strReferralSourceDetail2, int nReferralSourceId3, string strReferralSourceDetail3, string srtTreatmentPlanName, bool bReferralDetailUpdated, int nReferralDetailObjId, bool bReferralDetailUpdated2,  int nReferralDetailObjId2, bool bReferralDetailUpdated3, int nReferralDetailObjId3, bool bReferralDetailUpdatedPersonalInfo, bool bChangeStage, int nCancelReasonId, string strCancelComment, string strComputerName, string strUserName);
		/// <summary>
		/// The attribute string uses the capital-ID spelling nPatientTreatmentPlanID, matching this
		/// parameter exactly. Renaming the parameter means changing the string with it.
		/// </summary>
		[TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanID")]
		void UpdatePrintSettings(int nPatientTreatmentPlanID, string strPrinterName, string strPrinterTry);
		/// <summary>
		/// Both attribute strings must keep matching the parameter spellings nPatientId and
		/// nPatientTreatmentPlanID.
		/// </summary>
		[TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanID")]
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateStatus(int nPatientId, int nPatientTreatmentPlanID, int nStatus);
		/// <summary>
		/// Like UpdateStatus, this uses the capital-ID parameter spelling, which the attribute
		/// string repeats.
		/// </summary>
		[TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanID")]
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateEntryAndTemplateName(int nPatientId, int nPatientTreatmentPlanID, DateTime dtEntry, int nTreatmentPlanId, string strTreatmentPlanName, bool bMarkAsSkipped, int nTreatmentStageId, string strComputerName, string strUserName);
		/// <summary>
		/// Only the plan id is traced, since no patient id is passed.
		/// </summary>
		[TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanId")]
		void UpdateNextActionDate(int nPatientTreatmentPlanId, int nTPStepId, DateTime dtNextAction);
		/// <summary>
		/// UpdateRefSourceObjId, UpdateRefSourceObjId2 and UpdateRefSourceObjId3 share one
		/// signature and differ only by the suffix, which lines up with the three referral sets in
		/// UpdateDetail. bInsertPatientReferral defaults to false.
		/// </summary>
		[TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanId")]
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateRefSourceObjId(int nPatientId, int nPatientTreatmentPlanId, int nRefSourceObjId, bool bInsertPatientReferral = false);
		[TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanId")]
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateRefSourceObjId2(int nPatientId, int nPatientTreatmentPlanId, int nRefSourceObjId, bool bInsertPatientReferral = false);
		[TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanId")]
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateRefSourceObjId3(int nPatientId, int nPatientTreatmentPlanId, int nRefSourceObjId, bool bInsertPatientReferral = false);
		#endregion

		#region Delete Methods
		/// <summary>
		/// Tracing ties both ids to their arguments, as in the update methods.
		/// </summary>
		[TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanId")]
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void Delete(int nPatientId, int nPatientTreatmentPlanId);
		#endregion

		/// <summary>
		/// The overloads cannot clash: this one takes an int second, while the other takes a
		/// DateTime second.
		/// </summary>
		[TracingParameterSet(TracingParameter.CurrentPatientTreatmentPlanId)]
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		int Insert(int nPatientId, int nTreatmentPlanId, int nProviderId, int nFacilityId, int nCoordinatorId, string strComputerName, string strUserName);

		/// <summary>
		/// The dictionary defaults to null, nApptId to 0 and bAvoidSkipOnAdd to false. Callers may
		/// therefore omit all three, and implementations must accept a null dictionary.
		/// </summary>
		[TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanId")]
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void ChangePatientTreatmentStage(int nPatientId, int nPatientTreatmentPlanId, int nTreatmentStageId, bool bRecordStageChange, bool bAskCancelReason, string strComputerName, string strUserName, System.Collections.Generic.Dictionary<int, Tuple<int, string>> dictionary = null, int nApptId = 0, bool bAvoidSkipOnAdd = false);

		/// <summary>
		/// The middle parameter name contains an underscore and is kept as spelled.
		/// </summary>
		DataSet GetPlanCancelTypes(int nAppointmentId, int nPatientCommunicationControl_nTreatmentPlanID, int nTriggerType);

		DataSet GetForPatientCommunicationControl(int nPatientTreatmentPlanId, int nPatientId, bool bRefreshTreatmentPlans, bool bAddProcedureOfInterest);

		void DeleteStep(int nPatientId, int nPatientTreatmentPlanId, int nTPStepId);

		void SkipStep(int nPatientId, int nPatientTreatmentPlanId, int nTPStepId);

		void PostponeStep(int nPatientId, int nPatientTreatmentPlanId, int nTPStepId, DateTime dtEntryDate, int nPostponeReasonId);

		void AddStep(int nPatientId, int nPatientTreatmentPlanId, int nTPStepId);

		/// <summary>
		/// Unlike the other step methods, this takes a list of patient step ids and no patient or
		/// plan id, so one call can cover several steps.
		/// </summary>
		void ResetStep(System.Collections.Generic.List<int> lstPatientTPStepIDs, int nAssignedToUserId);

		void SkipStepsAndAssignNextActionDate(int nPatientId, int nPatientTreatmentPlanId, int nTPStepId);

		void AfterPerformStep(int nPatientId, int nPatientTreatmentPlanId, int nTreatmentPlanId, int nPatientTPStepId, int nTreatmentStageId, string strComputerName, string strUserName);

		/// <summary>
		/// Takes a quote id and a step appointment id besides the patient and plan ids, and returns
		/// one DataRow.
		/// </summary>
		DataRow GetInfoForPerformStep(int nPatientId, int nPatientTreatmentPlanId, int nPatientQuoteId, int nStepApptId);


		#endregion
	}
}
