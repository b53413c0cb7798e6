/*
 * Defines the TracingParameter enumeration and three method attributes that each carry one of its
 * members, all derived from one empty base attribute. Because the base holds no data, reflection
 * that asks for the base type can find all three kinds at once. Replace also pairs the member with
 * a string, while Reset and Set carry only the member. Each value is assigned once in a
 * constructor and exposed through a property with a private setter.
 */
using System;

namespace JaltaLio.Tracing
{
    /// <summary>
    /// AllowMultiple lets several of these attributes sit on the same method. Inherited lets
    /// reflection called with inherit set to true also see them on overrides. The class is not
    /// abstract, so it can also be applied on its own, with no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class TracingParameterAttribute : System.Attribute
    {
        public TracingParameterAttribute()
        { 
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class TracingParameterReplaceAttribute : TracingParameterAttribute
    {
        /// <summary>
        /// Both properties are assigned only by the constructor below. An attribute instance built
        /// by reflection therefore keeps these values unchanged.
        /// </summary>
        public TracingParameter TracingParameter { get; private set; }
        public string Parameter { get; private set; }

        /// <summary>
        /// Attribute arguments must be compile-time constants at the usage site, and an enum member
        /// and a string literal both qualify. Nothing checks parameter, so null or empty is stored
        /// as given.
        /// </summary>
        public TracingParameterReplaceAttribute(TracingParameter tracingParameter, string parameter)
        {
            TracingParameter = tracingParameter;
            Parameter = parameter;
        }
    }

    /// <summary>
    /// Carries one TracingParameter and nothing else. Stacking several on a method names several
    /// members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class TracingParameterResetAttribute : TracingParameterAttribute
    {
        public TracingParameter TracingParameter { get; private set; }

        public TracingParameterResetAttribute(TracingParameter tracingParameter)
        {
            TracingParameter = tracingParameter;
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class TracingParameterSetAttribute : TracingParameterAttribute
    {
        public TracingParameter TracingParameter { get; private set; }

        public TracingParameterSetAttribute(TracingParameter tracingParameter)
        {
            TracingParameter = tracingParameter;
        }
    }

    /// <summary>
    /// Every member has an explicit value. Attribute arguments are compiled into metadata as the
    /// underlying int, so renumbering a member silently changes what already-compiled usages point
    /// to. C# also accepts duplicate values without error, and a duplicate makes turning a number
    /// back into a name ambiguous.
    /// </summary>
    public enum TracingParameter
    {
        /// <summary>
        /// Zero, so this is what an unassigned TracingParameter field or a
        /// default(TracingParameter) holds.
        /// </summary>
        None = 0,
        /// <summary>
        /// From here each value is one more than the one before, running 1 through 148 with no gaps
        /// or repeats. For example, CurrentTaskId is 53.
        /// </summary>
        LoggedUserId = 1,
        CurrentPatientId = 2,
        CurrentClinicalAllergyId = 3,
        CurrentClinicalChiefComplaintId = 4,
        CurrentClinicalDiagnosisId = 5,
        CurrentClinicalProblemId = 6,
        CurrentClinicalProcedureId = 7,
        CurrentClinicalCarePlanId = 8,
        CurrentClinicalCareTeamId = 9,
        CurrentClinicalCognitiveFunctioningStatusId = 10,
        CurrentClinicalDiagTestsPendingId = 11,
        CurrentClinicalFacialId = 12,
        CurrentClinicalFamilyHistoryId = 13,
        CurrentClinicalFutureScheduledTestId = 14,
        CurrentClinicalHospitalizationId = 15,
        CurrentClinicalImmunizationId = 16,
        CurrentClinicalImplantId = 17,
        CurrentClinicalInjectableId = 18,
        CurrentClinicalInjectableLotId = 19,
        CurrentClinicalInjectionSiteId = 20,
        CurrentClinicalInstructionId = 21,
        CurrentClinicalLaserTreatmentId = 22,
        CurrentClinicalLaserTreatmentAreaId = 23,
        CurrentClinicalLipoMeasurementId = 24,
        CurrentClinicalMassageId = 25,
        CurrentClinicalMedicationId = 26,
        CurrentClinicalMicrodermId = 27,
        CurrentClinicalOtherProviderId = 28,
        CurrentClinicalPastSurgerieId = 29,
        CurrentClinicalPeelId = 30,
        CurrentClinicalProceduresICD9cm_codeId = 31,
        CurrentClinicalProductId = 32,
        CurrentClinicalReferralsOtherProviderId = 33,
        CurrentClinicalReminderId = 34,
        CurrentClinicalRemindersDetailId = 35,
        CurrentClinicalSocialHistoryId = 36,
        CurrentClinicalSurgerieId = 37,
        CurrentClinicalSurgeryDiagnosiId = 38,
        CurrentClinicalSurgeryProcedureId = 39,
        CurrentClinicalTEFillVolumeRecordId = 40,
        CurrentClinicalTissueExpanderId = 41,
        CurrentClinicalVitalSignId = 42,
        CurrentClinicalWaxingId = 43,
        CurrentClinicalDocumentId = 44,
        CurrentClinicalDocumentAmendmentId = 45,
        CurrentClinicalDocumentsPageId = 46,
        CurrentPatientCommunicationId = 47,
        CurrentPatientNoteId = 48,
        CurrentPatientProceduresOfInterest2Id = 49,
        CurrentPatientAppointmentId = 50,
        CurrentPatientTreatmentPlanId = 51,
        CurrentPatientTPStepId = 52,
        CurrentTaskId = 53,
        CurrentPatientPreCertificationId = 54,
        CurrentPatientPreCertificationProcedureId = 55,
        CurrentPatientPrintOutId = 56,
        CurrentPatientHandoutId = 57,
        CurrentPatientSecureMessageId = 58,
        CurrentPatientPreCertificationCommunicationId = 59,
        CurrentPatientBillId = 60,
        CurrentPatientBillPaymentId = 61,
        CurrentPatientBillPaymentDetailId = 62,
        CurrentPatientChargeDetailId = 63,
        /// <summary>
        /// The Traded suffix makes a separate member with its own value, 64, right after the 63 of
        /// CurrentPatientChargeDetailId.
        /// </summary>
        CurrentPatientChargeDetailIdTraded = 64,
        CurrentPatientBillQuoteId = 65,
        CurrentPatientMembershipPlanId = 66,
        CurrentPatientBillsClaimProcessingId = 67,
        CurrentPatientTypeId = 68,
        CurrentPatientFamilyId = 69,
        CurrentPatientChargeId = 70,
        CurrentPatientChargeProcedureId = 71,
        CurrentPatientBillsLocksLogId = 72,
        CurrentPatientCreditDetailId = 73,
        CurrentPatientBillIdApplied = 74,
        CurrentGroupedSalesPackageId = 75,
        CurrentPatientDiscountId = 76,
        CurrentPatientInsuranceId = 77,
        /// <summary>
        /// Differs from the member above only by the plural s, yet it is a distinct value: 78
        /// against 77.
        /// </summary>
        CurrentPatientInsuranceIds = 78,
        CurrentPatientInsuranceVerificationId = 79,
        CurrentClaimBatchId = 80,
        CurrentPatientReferralId = 81,
        CurrentRefSourceItemId = 82,
        CurrentAccessRightsId = 83,
        CurrentRoleId = 84,
        CurrentAdjOnHandReasonId = 85,
        CurrentAllergyTypeId = 86,
        CurrentAnesthesiologistId = 87,
        CurrentAnswerId = 88,
        CurrentQuestionId = 89,
        CurrentQuestionTemplateId = 90,
        CurrentOfficeAppointmentId = 91,
        CurrentApptFlowStatuseId = 92,
        CurrentApptResourceId = 93,
        CurrentBatchCheckId = 94,
        CurrentBatchMessageDetailId = 95,
        CurrentBatchMessageId = 96,
        CurrentBillingPriceId = 97,
        CurrentBillingPriceModeId = 98,
        CurrentBookerEmployeeId = 99,
        CurrentBookerTreatmentId = 100,
        CurrentCareCreditAccountId = 101,
        CurrentCashDrawerId = 102,
        CurrentCCCHPIAnswerId = 103,
        CurrentCCCROSAnswerId = 104,
        CurrentCDSRuleId = 105,
        CurrentCDSRuleDetailId = 106,
        CurrentCDSRulesAuditTrailId = 107,
        CurrentChiefComplaintLocationId = 108,
        CurrentChiefComplaintId = 109,
        CurrentChiefComplaintSizeId = 110,
        CurrentClinicalDocumentTagId = 111,
        /// <summary>
        /// This To variant takes the very next number after its base member, 112 after 111, as the
        /// QuickPick pair does with 114 after 113.
        /// </summary>
        CurrentClinicalDocumentTagIdTo = 112,
        CurrentConfigProcedureCategoryQuickPickId = 113,
        CurrentConfigProcedureCategoryQuickPickIdTo = 114,
        CurrentCoordinatorId = 115,
        CurrentCountrieId = 116,
        CurrentCultureId = 117,
        CurrentCustomCptId = 118,
        CurrentCustomICD9Id = 119,
        CurrentDataPointRightId = 120,
        CurrentDeletedPhotoId = 121,
        CurrentDocumentHeaderId = 122,
        CurrentDocumentRetentionRuleId = 123,
        CurrentDocumentStatuseId = 124,
        CurrentBookerLocationId = 125,
        CurrentDocumentTemplateId = 126,
        CurrentDocumentTypeId = 127,
        CurrentEnsAccountId = 128,
        CurrentEthnicId = 129,
        CurrentEventTypeId = 130,
        CurrentEventTypeAutobookId = 131,
        CurrentEventTypeReminderId = 132,
        CurrentEventTypeRemindersSentId = 133,
        CurrentEventTypeResourceId = 134,
        CurrentFacialTypeId = 135,
        CurrentFamilyHistoryDescriptionId = 136,
        CurrentFaxId = 137,
        CurrentFaxesDownloadId = 138,
        CurrentFlatDiscountPctId = 139,
        CurrentGiftCardId = 140,
        CurrentHL7ErrorId = 141,
        CurrentHL7MessageServerLimitByProviderId = 142,
        CurrentHL7MessageServerOutgoingMessageId = 143,
        CurrentHL7MessageServerPracticeId = 144,
        CurrentHL7MessageServerId = 145,
        CurrentImageCategorieId = 146,
        CurrentEventTypeServiceFacilityId = 147,
        /// <summary>
        /// Last member, at 148. Adding the next member as 149 keeps the sequence contiguous and
        /// leaves every existing value untouched.
        /// </summary>
        CurrentServiceFacilityId = 148 
    }
}
