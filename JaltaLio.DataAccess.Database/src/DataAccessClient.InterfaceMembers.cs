/*
 * Exposes the client's many accessor objects through the IDataAccessClient interface and declares
 * a further set of public accessor properties that only the class itself can assign.
 * DataAccessClient is partial, derives from DataAccessBaseClient and lists IDataAccessClient and
 * IDisposable. In this part each interface member is an explicit implementation whose getter
 * forwards to the class's own member of the same name, so callers holding the interface and
 * callers holding the concrete class reach the same object. Nothing here depends on call order,
 * and nothing stores state beyond the auto-properties' backing fields. Each forwarded value is
 * whatever the class member yields at the moment it is read.
 */
namespace JaltaLio.DataAccess.Database
{
    using JaltaLio.DataAccess.Database.Common;
    using System;
    
    
    public partial class DataAccessClient : DataAccessBaseClient, IDataAccessClient, IDisposable
    {
        #region IDataAccessClient Members

        /// <summary>
        /// Explicit implementation of IDataAccessClient.RefSourcePayments. It is reachable only
        /// through a reference typed as IDataAccessClient, which lets the class keep a public
        /// member with the same name whose declared type can be more specific than
        /// IRefSourcePayments. For example, a caller holding an IDataAccessClient that reads
        /// client.RefSourcePayments gets this.RefSourcePayments seen as IRefSourcePayments. Code
        /// holding a DataAccessClient sees the class member with its own type. The build succeeds
        /// only while that member's type converts implicitly to the interface type.
        /// </summary>
        IRefSourcePayments IDataAccessClient.RefSourcePayments
        {
            // Only a getter is implemented, so interface callers cannot replace the accessor
            // object. It returns whatever this.RefSourcePayments yields at the moment of the call,
            // with no caching of its own, so if that member yields null, this getter returns null
            // too.
            get
            {
                // The qualifier "this." binds to the class member and not back to this explicit
                // implementation. An explicit implementation has no simple name inside the class,
                // so this line cannot recurse.
                return this.RefSourcePayments;
            }
        }

        /// <summary>
        /// Same forwarding pattern as above. Renaming the class member breaks this return statement
        /// at compile time. Renaming the interface member leaves this explicit implementation
        /// pointing at nothing and also fails the build, so the two sides can never drift apart
        /// silently.
        /// </summary>
        IReleaseCCRs IDataAccessClient.ReleaseCCRs
        {
            get
            {
                return this.ReleaseCCRs;
            }
        }

        /// <summary>
        /// Members in this region are in no particular order. An explicit implementation binds by
        /// interface name and member name, never by position, so reordering them has no effect.
        /// </summary>
        IReportSearches IDataAccessClient.ReportSearches
        {
            get
            {
                return this.ReportSearches;
            }
        }

        /// <summary>
        /// The "RX" casing must match exactly on both sides because C# names are case sensitive. A
        /// class member spelled RxOrderXmlRequests would not satisfy this return statement.
        /// </summary>
        IRXOrderXmlRequests IDataAccessClient.RXOrderXmlRequests
        {
            get
            {
                return this.RXOrderXmlRequests;
            }
        }

        /// <summary>
        /// SalesPackageDetails is one of several sales-package accessors spread across the region.
        /// The others are SalesPackageDiscounts, SalesPackages, SalesPackageTotals and
        /// SalesPackagesTypes. Each has its own interface type and its own class member.
        /// </summary>
        ISalesPackageDetails IDataAccessClient.SalesPackageDetails
        {
            get
            {
                return this.SalesPackageDetails;
            }
        }

        /// <summary>
        /// Returns the class's SalesPackageDiscounts member seen as ISalesPackageDiscounts. No new
        /// instance is created here.
        /// </summary>
        ISalesPackageDiscounts IDataAccessClient.SalesPackageDiscounts
        {
            get
            {
                return this.SalesPackageDiscounts;
            }
        }

        /// <summary>
        /// Forwards QuestionTemplates. Like every getter in this region, it has no side effects, so
        /// reading it repeatedly is harmless apart from any work the class member itself performs.
        /// </summary>
        IQuestionTemplates IDataAccessClient.QuestionTemplates
        {
            get
            {
                return this.QuestionTemplates;
            }
        }

        /// <summary>
        /// ReasonPlanCancel, ReasonPTExit, ReasonSurgCancel and ReasonDiscount are four separate
        /// members with four separate interface types. Returning one in place of another compiles
        /// only if the types happen to convert.
        /// </summary>
        IReasonPlanCancel IDataAccessClient.ReasonPlanCancel
        {
            get
            {
                return this.ReasonPlanCancel;
            }
        }

        /// <summary>
        /// ReasonPTExit forwards to the class member of the same spelling. "PT" is kept in capitals
        /// on both sides.
        /// </summary>
        IReasonPTExit IDataAccessClient.ReasonPTExit
        {
            get
            {
                return this.ReasonPTExit;
            }
        }

        IReasonSurgCancel IDataAccessClient.ReasonSurgCancel
        {
            get
            {
                return this.ReasonSurgCancel;
            }
        }

        /// <summary>
        /// SalesPackages (plural "Packages") is distinct from the singular-prefixed
        /// SalesPackageDetails, SalesPackageDiscounts and SalesPackageTotals nearby.
        /// </summary>
        ISalesPackages IDataAccessClient.SalesPackages
        {
            get
            {
                return this.SalesPackages;
            }
        }

        ISalesPackageTotals IDataAccessClient.SalesPackageTotals
        {
            get
            {
                return this.SalesPackageTotals;
            }
        }

        IReligion IDataAccessClient.Religion
        {
            get
            {
                return this.Religion;
            }
        }

        /// <summary>
        /// Slides and SlideShows are separate interface members and forward to separate class
        /// members, even though the names are close.
        /// </summary>
        ISlides IDataAccessClient.Slides
        {
            get
            {
                return this.Slides;
            }
        }

        ISlideShows IDataAccessClient.SlideShows
        {
            get
            {
                return this.SlideShows;
            }
        }

        /// <summary>
        /// SmsReceived and SmsReceivedImages are separate from the Sms and SmsMessages members
        /// further down. Each pair forwards independently.
        /// </summary>
        ISmsReceived IDataAccessClient.SmsReceived
        {
            get
            {
                return this.SmsReceived;
            }
        }

        ISmsReceivedImages IDataAccessClient.SmsReceivedImages
        {
            get
            {
                return this.SmsReceivedImages;
            }
        }

        /// <summary>
        /// SubTestNames, TestNames and TestResults sit together here, but each maps one to one onto
        /// its own class member.
        /// </summary>
        ISubTestNames IDataAccessClient.SubTestNames
        {
            get
            {
                return this.SubTestNames;
            }
        }

        ITestNames IDataAccessClient.TestNames
        {
            get
            {
                return this.TestNames;
            }
        }

        ITestResults IDataAccessClient.TestResults
        {
            get
            {
                return this.TestResults;
            }
        }

        /// <summary>
        /// The three time-clock accessors (pay rates, sessions, user facilities) each forward
        /// separately. Nothing ties their values together here.
        /// </summary>
        ITimeClockPayRates IDataAccessClient.TimeClockPayRates
        {
            get
            {
                return this.TimeClockPayRates;
            }
        }

        /// <summary>
        /// The spelling "Sesions" is used as it stands in both the interface type ITimeClockSesions
        /// and the class member. Any change has to be made on both sides at once.
        /// </summary>
        ITimeClockSesions IDataAccessClient.TimeClockSesions
        {
            get
            {
                return this.TimeClockSesions;
            }
        }

        ITimeClockUserFacilities IDataAccessClient.TimeClockUserFacilities
        {
            get
            {
                return this.TimeClockUserFacilities;
            }
        }

        /// <summary>
        /// PayeezyTransactions is one of several payment-related accessors, alongside
        /// PaymentProcessingMgmt, PaymentMethods and the Payrix members. Each forwards on its own.
        /// </summary>
        IPayeezyTransactions IDataAccessClient.PayeezyTransactions
        {
            get
            {
                return this.PayeezyTransactions;
            }
        }

        IPaymentProcessingMgmt IDataAccessClient.PaymentProcessingMgmt
        {
            get
            {
                return this.PaymentProcessingMgmt;
            }
        }

        IPendingPrescriptionMessages IDataAccessClient.PendingPrescriptionMessages
        {
            get
            {
                return this.PendingPrescriptionMessages;
            }
        }

        /// <summary>
        /// PharmaciesFromPrescribeService sits with AllergiesFromPrescribeService and
        /// MedicationsFromPrescribeService further down. All three follow the same pattern but with
        /// distinct types.
        /// </summary>
        IPharmaciesFromPrescribeService IDataAccessClient.PharmaciesFromPrescribeService
        {
            get
            {
                return this.PharmaciesFromPrescribeService;
            }
        }

        /// <summary>
        /// PivotTables35 keeps its numeric suffix as part of the name. It is unrelated at this
        /// level to UserKeyValuesPivotTables.
        /// </summary>
        IPivotTables35 IDataAccessClient.PivotTables35
        {
            get
            {
                return this.PivotTables35;
            }
        }

        /// <summary>
        /// PrescriptionDetails and Prescriptions are separate members. The detail accessor does not
        /// go through the Prescriptions object; it forwards directly.
        /// </summary>
        IPrescriptionDetails IDataAccessClient.PrescriptionDetails
        {
            get
            {
                return this.PrescriptionDetails;
            }
        }

        IPrescriptions IDataAccessClient.Prescriptions
        {
            get
            {
                return this.Prescriptions;
            }
        }

        /// <summary>
        /// Start of the user-commission group. Facilities, invoice types, procedures, products, the
        /// commissions themselves and sliding each have their own interface member and class
        /// member.
        /// </summary>
        IUserCommissionFacilities IDataAccessClient.UserCommissionFacilities
        {
            get
            {
                return this.UserCommissionFacilities;
            }
        }

        IUserCommissionInvoiceTypes IDataAccessClient.UserCommissionInvoiceTypes
        {
            get
            {
                return this.UserCommissionInvoiceTypes;
            }
        }

        IUserCommissionProcedures IDataAccessClient.UserCommissionProcedures
        {
            get
            {
                return this.UserCommissionProcedures;
            }
        }

        IUserCommissionProducts IDataAccessClient.UserCommissionProducts
        {
            get
            {
                return this.UserCommissionProducts;
            }
        }

        /// <summary>
        /// UserCommissions (plural) is distinct from the singular-prefixed UserCommission*
        /// accessors around it.
        /// </summary>
        IUserCommissions IDataAccessClient.UserCommissions
        {
            get
            {
                return this.UserCommissions;
            }
        }

        /// <summary>
        /// UserCommissionSliding is singular in its name and type, unlike most of its neighbours.
        /// </summary>
        IUserCommissionSliding IDataAccessClient.UserCommissionSliding
        {
            get
            {
                return this.UserCommissionSliding;
            }
        }

        IUserFavorites IDataAccessClient.UserFavorites
        {
            get
            {
                return this.UserFavorites;
            }
        }

        /// <summary>
        /// UserKeyValues and UserKeyValuesPivotTables are two accessors. The second is not reached
        /// through the first.
        /// </summary>
        IUserKeyValues IDataAccessClient.UserKeyValues
        {
            get
            {
                return this.UserKeyValues;
            }
        }

        IUserKeyValuesPivotTables IDataAccessClient.UserKeyValuesPivotTables
        {
            get
            {
                return this.UserKeyValuesPivotTables;
            }
        }

        IUserNotes IDataAccessClient.UserNotes
        {
            get
            {
                return this.UserNotes;
            }
        }

        /// <summary>
        /// UserPatientDocumentViews pairs by name with RolePatientDocumentViews below. They are
        /// still separate members with separate types.
        /// </summary>
        IUserPatientDocumentViews IDataAccessClient.UserPatientDocumentViews
        {
            get
            {
                return this.UserPatientDocumentViews;
            }
        }

        IUserProviders IDataAccessClient.UserProviders
        {
            get
            {
                return this.UserProviders;
            }
        }

        IUserReports IDataAccessClient.UserReports
        {
            get
            {
                return this.UserReports;
            }
        }

        IUserSettings IDataAccessClient.UserSettings
        {
            get
            {
                return this.UserSettings;
            }
        }

        /// <summary>
        /// UserSyncAppointmentResources forwards like the rest. Its value is read fresh from the
        /// class member on every access.
        /// </summary>
        IUserSyncAppointmentResources IDataAccessClient.UserSyncAppointmentResources
        {
            get
            {
                return this.UserSyncAppointmentResources;
            }
        }

        /// <summary>
        /// ReasonDiscount is placed apart from the other Reason* members but follows the identical
        /// pattern.
        /// </summary>
        IReasonDiscount IDataAccessClient.ReasonDiscount
        {
            get
            {
                return this.ReasonDiscount;
            }
        }

        /// <summary>
        /// Versions is separate from PracticesVersions, Practices_Versions, PublishedVersions and
        /// ReleasesVersions later in the region.
        /// </summary>
        IVersions IDataAccessClient.Versions
        {
            get
            {
                return this.Versions;
            }
        }

        /// <summary>
        /// Waitlist (lower-case "l") and WaitListScheduleResource (upper-case "L") differ in casing
        /// as well as in name. Each must match its interface member exactly.
        /// </summary>
        IWaitlist IDataAccessClient.Waitlist
        {
            get
            {
                return this.Waitlist;
            }
        }

        IWaitListScheduleResource IDataAccessClient.WaitListScheduleResource
        {
            get
            {
                return this.WaitListScheduleResource;
            }
        }

        IPaymentMethods IDataAccessClient.PaymentMethods
        {
            get
            {
                return this.PaymentMethods;
            }
        }

        IRaces IDataAccessClient.Races
        {
            get
            {
                return this.Races;
            }
        }

        IRefSourceItems IDataAccessClient.RefSourceItems
        {
            get
            {
                return this.RefSourceItems;
            }
        }

        /// <summary>
        /// Reports35 and the Reports member further down are distinct accessors with distinct
        /// interface types, IReports35 and IReports.
        /// </summary>
        IReports35 IDataAccessClient.Reports35
        {
            get
            {
                return this.Reports35;
            }
        }

        /// <summary>
        /// Users is distinct from PNUsers and UsersGoToMeeting further down.
        /// </summary>
        IUsers IDataAccessClient.Users
        {
            get
            {
                return this.Users;
            }
        }

        IReviewSystems IDataAccessClient.ReviewSystems
        {
            get
            {
                return this.ReviewSystems;
            }
        }

        /// <summary>
        /// RightNames, RolePatientDocumentViews, Roles and RoleWorkflowDocumentViews form a group
        /// here. UserRoles and UserWorkflowDocumentViews appear later with the same forwarding.
        /// </summary>
        IRightNames IDataAccessClient.RightNames
        {
            get
            {
                return this.RightNames;
            }
        }

        IRolePatientDocumentViews IDataAccessClient.RolePatientDocumentViews
        {
            get
            {
                return this.RolePatientDocumentViews;
            }
        }

        IRoles IDataAccessClient.Roles
        {
            get
            {
                return this.Roles;
            }
        }

        IRoleWorkflowDocumentViews IDataAccessClient.RoleWorkflowDocumentViews
        {
            get
            {
                return this.RoleWorkflowDocumentViews;
            }
        }

        /// <summary>
        /// Schedule is the first of the schedule accessors. ScheduleApptResources, ScheduleBlock
        /// and its related members, ScheduleFacilities, ScheduleBlockExceptions and
        /// ScheduleManagement each forward separately.
        /// </summary>
        ISchedule IDataAccessClient.Schedule
        {
            get
            {
                return this.Schedule;
            }
        }

        IScheduleApptResources IDataAccessClient.ScheduleApptResources
        {
            get
            {
                return this.ScheduleApptResources;
            }
        }

        /// <summary>
        /// ScheduleBlock is singular, and the ScheduleBlock* members that follow are separate
        /// accessors, not properties reached through it.
        /// </summary>
        IScheduleBlock IDataAccessClient.ScheduleBlock
        {
            get
            {
                return this.ScheduleBlock;
            }
        }

        IScheduleBlockApptResources IDataAccessClient.ScheduleBlockApptResources
        {
            get
            {
                return this.ScheduleBlockApptResources;
            }
        }

        IScheduleBlockEventTypes IDataAccessClient.ScheduleBlockEventTypes
        {
            get
            {
                return this.ScheduleBlockEventTypes;
            }
        }

        IScheduleBlockFacilities IDataAccessClient.ScheduleBlockFacilities
        {
            get
            {
                return this.ScheduleBlockFacilities;
            }
        }

        IScheduleFacilities IDataAccessClient.ScheduleFacilities
        {
            get
            {
                return this.ScheduleFacilities;
            }
        }

        IServiceFacilityProcedures IDataAccessClient.ServiceFacilityProcedures
        {
            get
            {
                return this.ServiceFacilityProcedures;
            }
        }

        IStorageLocations IDataAccessClient.StorageLocations
        {
            get
            {
                return this.StorageLocations;
            }
        }

        /// <summary>
        /// ZipCodeValidator is exposed through the interface the same way as the table accessors.
        /// Nothing here distinguishes validators from other members.
        /// </summary>
        IZipCodeValidator IDataAccessClient.ZipCodeValidator
        {
            get
            {
                return this.ZipCodeValidator;
            }
        }

        /// <summary>
        /// The treatment plan, stage and step accessors are five members: TreatmentPlanStages,
        /// TreatmentPlanSteps, TreatmentStage, TreatmentStageSteps and TreatmentSteps.
        /// TreatmentStage is singular.
        /// </summary>
        ITreatmentPlanStages IDataAccessClient.TreatmentPlanStages
        {
            get
            {
                return this.TreatmentPlanStages;
            }
        }

        ITreatmentPlanSteps IDataAccessClient.TreatmentPlanSteps
        {
            get
            {
                return this.TreatmentPlanSteps;
            }
        }

        ITreatmentStage IDataAccessClient.TreatmentStage
        {
            get
            {
                return this.TreatmentStage;
            }
        }

        ITreatmentStageSteps IDataAccessClient.TreatmentStageSteps
        {
            get
            {
                return this.TreatmentStageSteps;
            }
        }

        ITreatmentSteps IDataAccessClient.TreatmentSteps
        {
            get
            {
                return this.TreatmentSteps;
            }
        }

        /// <summary>
        /// UserApptResourceGroupResources and UserApptResourceGroups differ only by the trailing
        /// "Resources". Take care to return the matching member.
        /// </summary>
        IUserApptResourceGroupResources IDataAccessClient.UserApptResourceGroupResources
        {
            get
            {
                return this.UserApptResourceGroupResources;
            }
        }

        IUserApptResourceGroups IDataAccessClient.UserApptResourceGroups
        {
            get
            {
                return this.UserApptResourceGroups;
            }
        }

        /// <summary>
        /// UserApptViewConfiguration is singular in both the interface type and the class member.
        /// </summary>
        IUserApptViewConfiguration IDataAccessClient.UserApptViewConfiguration
        {
            get
            {
                return this.UserApptViewConfiguration;
            }
        }

        IUserRoles IDataAccessClient.UserRoles
        {
            get
            {
                return this.UserRoles;
            }
        }

        IUserWorkflowDocumentViews IDataAccessClient.UserWorkflowDocumentViews
        {
            get
            {
                return this.UserWorkflowDocumentViews;
            }
        }

        IWorkflowDocumentViews IDataAccessClient.WorkflowDocumentViews
        {
            get
            {
                return this.WorkflowDocumentViews;
            }
        }

        /// <summary>
        /// SmokingStatus, Snippets and SocialHistoryDescriptions each forward independently.
        /// </summary>
        ISmokingStatus IDataAccessClient.SmokingStatus
        {
            get
            {
                return this.SmokingStatus;
            }
        }

        ISnippets IDataAccessClient.Snippets
        {
            get
            {
                return this.Snippets;
            }
        }

        ISocialHistoryDescriptions IDataAccessClient.SocialHistoryDescriptions
        {
            get
            {
                return this.SocialHistoryDescriptions;
            }
        }

        /// <summary>
        /// Staff forwards to a class member of the same name. That member is separate from
        /// Providers, which is declared as an auto-property below and is not part of this region.
        /// </summary>
        IStaff IDataAccessClient.Staff
        {
            get
            {
                return this.Staff;
            }
        }

        ISurveys IDataAccessClient.Surveys
        {
            get
            {
                return this.Surveys;
            }
        }

        ITabs IDataAccessClient.Tabs
        {
            get
            {
                return this.Tabs;
            }
        }

        ITaxTypes IDataAccessClient.TaxTypes
        {
            get
            {
                return this.TaxTypes;
            }
        }

        IVaccines IDataAccessClient.Vaccines
        {
            get
            {
                return this.Vaccines;
            }
        }

        /// <summary>
        /// SalesPackagesTypes uses the plural "Packages", unlike SalesPackageDetails and its
        /// neighbours, and the interface type ISalesPackagesTypes matches that spelling.
        /// </summary>
        ISalesPackagesTypes IDataAccessClient.SalesPackagesTypes
        {
            get
            {
                return this.SalesPackagesTypes;
            }
        }

        /// <summary>
        /// DeletedPhotos forwards like the rest. No filtering or wrapping happens at this layer.
        /// </summary>
        IDeletedPhotos IDataAccessClient.DeletedPhotos
        {
            get
            {
                return this.DeletedPhotos;
            }
        }

        IAllergiesFromPrescribeService IDataAccessClient.AllergiesFromPrescribeService
        {
            get
            {
                return this.AllergiesFromPrescribeService;
            }
        }

        IMedicationsFromPrescribeService IDataAccessClient.MedicationsFromPrescribeService
        {
            get
            {
                return this.MedicationsFromPrescribeService;
            }
        }

        IPrescriptionDownloads IDataAccessClient.PrescriptionDownloads
        {
            get
            {
                return this.PrescriptionDownloads;
            }
        }

        /// <summary>
        /// Reports forwards to the class's Reports member, which is not Reports35.
        /// </summary>
        IReports IDataAccessClient.Reports
        {
            get
            {
                return this.Reports;
            }
        }

        /// <summary>
        /// ChiefComplaints, ChiefComplaintLocation and ChiefComplaintSize are three members. The
        /// latter two are singular in name.
        /// </summary>
        IChiefComplaints IDataAccessClient.ChiefComplaints
        {
            get
            {
                return this.ChiefComplaints;
            }
        }

        IChiefComplaintLocation IDataAccessClient.ChiefComplaintLocation
        {
            get
            {
                return this.ChiefComplaintLocation;
            }
        }

        ILaboratories IDataAccessClient.Laboratories
        {
            get
            {
                return this.Laboratories;
            }
        }

        IChiefComplaintSize IDataAccessClient.ChiefComplaintSize
        {
            get
            {
                return this.ChiefComplaintSize;
            }
        }

        IListMedicationDrugClass IDataAccessClient.ListMedicationDrugClass
        {
            get
            {
                return this.ListMedicationDrugClass;
            }
        }

        /// <summary>
        /// DBScripts keeps the capital "DB" on both sides of the mapping.
        /// </summary>
        IDBScripts IDataAccessClient.DBScripts
        {
            get
            {
                return this.DBScripts;
            }
        }

        IScheduleBlockExceptions IDataAccessClient.ScheduleBlockExceptions
        {
            get
            {
                return this.ScheduleBlockExceptions;
            }
        }

        /// <summary>
        /// CQM keeps its short name as it stands, in both IDataAccessClient.CQM and the class
        /// member.
        /// </summary>
        ICQM IDataAccessClient.CQM
        {
            get
            {
                return this.CQM;
            }
        }

        IPractices IDataAccessClient.Practices
        {
            get
            {
                return this.Practices;
            }
        }

        /// <summary>
        /// The Booker employees, locations, treatments and sync accessors come before Booker
        /// itself, which appears much later. Each forwards on its own.
        /// </summary>
        IBookerEmployees IDataAccessClient.BookerEmployees
        {
            get
            {
                return this.BookerEmployees;
            }
        }

        IBookerLocations IDataAccessClient.BookerLocations
        {
            get
            {
                return this.BookerLocations;
            }
        }

        IBookerTreatments IDataAccessClient.BookerTreatments
        {
            get
            {
                return this.BookerTreatments;
            }
        }

        IBookerSync IDataAccessClient.BookerSync
        {
            get
            {
                return this.BookerSync;
            }
        }

        IDeploymentStorage IDataAccessClient.DeploymentStorage
        {
            get
            {
                return this.DeploymentStorage;
            }
        }

        /// <summary>
        /// HL7Messages and the later HL7 member are separate accessors with types IHL7Messages and
        /// IHL7.
        /// </summary>
        IHL7Messages IDataAccessClient.HL7Messages
        {
            get
            {
                return this.HL7Messages;
            }
        }

        /// <summary>
        /// PracticesVersions and Practices_Versions below are two distinct interface members with
        /// types IPracticesVersions and IPractices_Versions. Each forwards to its own same-named
        /// class member, so they must not be merged or swapped.
        /// </summary>
        IPracticesVersions IDataAccessClient.PracticesVersions
        {
            get
            {
                return this.PracticesVersions;
            }
        }

        IPrograms IDataAccessClient.Programs
        {
            get
            {
                return this.Programs;
            }
        }

        IPublishedVersions IDataAccessClient.PublishedVersions
        {
            get
            {
                return this.PublishedVersions;
            }
        }

        /// <summary>
        /// The underscore is part of the name on both sides. Dropping it would make this return
        /// PracticesVersions and fail to compile unless the types convert.
        /// </summary>
        IPractices_Versions IDataAccessClient.Practices_Versions
        {
            get
            {
                return this.Practices_Versions;
            }
        }

        IReportTypes IDataAccessClient.ReportTypes
        {
            get
            {
                return this.ReportTypes;
            }
        }

        IUpgradeActions IDataAccessClient.UpgradeActions
        {
            get
            {
                return this.UpgradeActions;
            }
        }

        /// <summary>
        /// ENSInterface keeps the capital "ENS". EnsAccounts, declared as an auto-property further
        /// down, uses different casing and is a separate member.
        /// </summary>
        IENSInterface IDataAccessClient.ENSInterface
        {
            get
            {
                return this.ENSInterface;
            }
        }

        IOptumCodeService IDataAccessClient.OptumCodeService
        {
            get
            {
                return this.OptumCodeService;
            }
        }

        IDataPoints IDataAccessClient.DataPoints
        {
            get
            {
                return this.DataPoints;
            }
        }

        /// <summary>
        /// MyJaltaLio is separate from MyJaltaLioMessages and PatientMyJaltaLioSync further down.
        /// </summary>
        IMyJaltaLio IDataAccessClient.MyJaltaLio
        {
            get
            {
                return this.MyJaltaLio;
            }
        }

        IScheduleManagement IDataAccessClient.ScheduleManagement
        {
            get
            {
                return this.ScheduleManagement;
            }
        }

        /// <summary>
        /// Releases and ReleasesVersions are separate members, and both are distinct from
        /// ReleaseCCRs near the top.
        /// </summary>
        IReleases IDataAccessClient.Releases
        {
            get
            {
                return this.Releases;
            }
        }

        IReleasesVersions IDataAccessClient.ReleasesVersions
        {
            get
            {
                return this.ReleasesVersions;
            }
        }

        /// <summary>
        /// CdaDocument and CCDInterface differ in casing style. Each matches its interface member
        /// exactly.
        /// </summary>
        ICdaDocument IDataAccessClient.CdaDocument
        {
            get
            {
                return this.CdaDocument;
            }
        }

        ICCDInterface IDataAccessClient.CCDInterface
        {
            get
            {
                return this.CCDInterface;
            }
        }

        /// <summary>
        /// Log and LogStreams forward separately, and both are separate from CareCreditLog.
        /// </summary>
        ILog IDataAccessClient.Log
        {
            get
            {
                return this.Log;
            }
        }

        ILogStreams IDataAccessClient.LogStreams
        {
            get
            {
                return this.LogStreams;
            }
        }

        ISettings IDataAccessClient.Settings
        {
            get
            {
                return this.Settings;
            }
        }

        ITriggers IDataAccessClient.Triggers
        {
            get
            {
                return this.Triggers;
            }
        }

        IReceived IDataAccessClient.Received
        {
            get
            {
                return this.Received;
            }
        }

        /// <summary>
        /// ConfigRamp, RampLeads, RampLeadsProceduresOfInterest and the later Ramp member are four
        /// separate accessors.
        /// </summary>
        IConfigRamp IDataAccessClient.ConfigRamp
        {
            get
            {
                return this.ConfigRamp;
            }
        }

        IRampLeads IDataAccessClient.RampLeads
        {
            get
            {
                return this.RampLeads;
            }
        }

        IRampLeadsProceduresOfInterest IDataAccessClient.RampLeadsProceduresOfInterest
        {
            get
            {
                return this.RampLeadsProceduresOfInterest;
            }
        }

        IPatientBillPaymentGratuity IDataAccessClient.PatientBillPaymentGratuity
        {
            get
            {
                return this.PatientBillPaymentGratuity;
            }
        }

        /// <summary>
        /// CareCreditNightlyBatch and CareCreditNightlyBatchRequests differ only by the trailing
        /// "Requests". CareCredit and CareCreditLog appear later.
        /// </summary>
        ICareCreditNightlyBatch IDataAccessClient.CareCreditNightlyBatch
        {
            get
            {
                return this.CareCreditNightlyBatch;
            }
        }

        ICareCreditNightlyBatchRequests IDataAccessClient.CareCreditNightlyBatchRequests
        {
            get
            {
                return this.CareCreditNightlyBatchRequests;
            }
        }

        /// <summary>
        /// OfficeAppointmentChanges and OfficeApptExceptionsChanges use different abbreviations
        /// ("Appointment" and "Appt") and must be matched exactly.
        /// </summary>
        IOfficeAppointmentChanges IDataAccessClient.OfficeAppointmentChanges
        {
            get
            {
                return this.OfficeAppointmentChanges;
            }
        }

        IOfficeApptExceptionsChanges IDataAccessClient.OfficeApptExceptionsChanges
        {
            get
            {
                return this.OfficeApptExceptionsChanges;
            }
        }

        ISkinTypes IDataAccessClient.SkinTypes
        {
            get
            {
                return this.SkinTypes;
            }
        }

        IBatchScanning IDataAccessClient.BatchScanning
        {
            get
            {
                return this.BatchScanning;
            }
        }

        /// <summary>
        /// BatchScanningDocuments is not reached through BatchScanning. Both read their own class
        /// members.
        /// </summary>
        IBatchScanningDocuments IDataAccessClient.BatchScanningDocuments
        {
            get
            {
                return this.BatchScanningDocuments;
            }
        }

        IGoogleCalendarSync IDataAccessClient.GoogleCalendarSync
        {
            get
            {
                return this.GoogleCalendarSync;
            }
        }

        ILogins IDataAccessClient.Logins
        {
            get
            {
                return this.Logins;
            }
        }

        IDevices IDataAccessClient.Devices
        {
            get
            {
                return this.Devices;
            }
        }

        IOperatingSystems IDataAccessClient.OperatingSystems
        {
            get
            {
                return this.OperatingSystems;
            }
        }

        IOrderTemplateProfiles IDataAccessClient.OrderTemplateProfiles
        {
            get
            {
                return this.OrderTemplateProfiles;
            }
        }

        IPayers IDataAccessClient.Payers
        {
            get
            {
                return this.Payers;
            }
        }

        IRamp IDataAccessClient.Ramp
        {
            get
            {
                return this.Ramp;
            }
        }

        IReminderActions IDataAccessClient.ReminderActions
        {
            get
            {
                return this.ReminderActions;
            }
        }

        /// <summary>
        /// Booker is separate from the Booker* accessors above and from Booking further down.
        /// </summary>
        IBooker IDataAccessClient.Booker
        {
            get
            {
                return this.Booker;
            }
        }

        ITelnyxEvents IDataAccessClient.TelnyxEvents
        {
            get
            {
                return this.TelnyxEvents;
            }
        }

        ISms IDataAccessClient.Sms
        {
            get
            {
                return this.Sms;
            }
        }

        ISmsMessages IDataAccessClient.SmsMessages
        {
            get
            {
                return this.SmsMessages;
            }
        }

        ICareCredit IDataAccessClient.CareCredit
        {
            get
            {
                return this.CareCredit;
            }
        }

        ICareCreditLog IDataAccessClient.CareCreditLog
        {
            get
            {
                return this.CareCreditLog;
            }
        }

        IMyJaltaLioMessages IDataAccessClient.MyJaltaLioMessages
        {
            get
            {
                return this.MyJaltaLioMessages;
            }
        }

        IPatientAspire IDataAccessClient.PatientAspire
        {
            get
            {
                return this.PatientAspire;
            }
        }

        IHL7 IDataAccessClient.HL7
        {
            get
            {
                return this.HL7;
            }
        }

        IPrescribe IDataAccessClient.Prescribe
        {
            get
            {
                return this.Prescribe;
            }
        }

        /// <summary>
        /// The spelling "Unsuscribed" is used as it stands in both ITextPageUnsuscribed and the
        /// class member.
        /// </summary>
        ITextPageUnsuscribed IDataAccessClient.TextPageUnsuscribed
        {
            get
            {
                return this.TextPageUnsuscribed;
            }
        }

        ICalendar IDataAccessClient.Calendar
        {
            get
            {
                return this.Calendar;
            }
        }

        IEmailServers IDataAccessClient.EmailServers
        {
            get
            {
                return this.EmailServers;
            }
        }

        /// <summary>
        /// GoToMeetingAuthEvents and UsersGoToMeeting are two accessors with the product name
        /// placed differently in each.
        /// </summary>
        IGoToMeetingAuthEvents IDataAccessClient.GoToMeetingAuthEvents
        {
            get
            {
                return this.GoToMeetingAuthEvents;
            }
        }

        IUsersGoToMeeting IDataAccessClient.UsersGoToMeeting
        {
            get
            {
                return this.UsersGoToMeeting;
            }
        }

        IPatientAppointmentTelehealth IDataAccessClient.PatientAppointmentTelehealth
        {
            get
            {
                return this.PatientAppointmentTelehealth;
            }
        }

        /// <summary>
        /// The Payrix group covers credit cards, transactions, the Payrix member itself and
        /// PayrixMerchants, with MerchantsMapping placed between them. All five forward
        /// independently.
        /// </summary>
        IPayrixCreditCards IDataAccessClient.PayrixCreditCards
        {
            get
            {
                return this.PayrixCreditCards;
            }
        }

        IPayrixTransactions IDataAccessClient.PayrixTransactions
        {
            get
            {
                return this.PayrixTransactions;
            }
        }

        IPayrix IDataAccessClient.Payrix
        {
            get
            {
                return this.Payrix;
            }
        }

        IMerchantsMapping IDataAccessClient.MerchantsMapping
        {
            get
            {
                return this.MerchantsMapping;
            }
        }

        IPayrixMerchants IDataAccessClient.PayrixMerchants
        {
            get
            {
                return this.PayrixMerchants;
            }
        }

        IClinicalVitaminsSupplements IDataAccessClient.ClinicalVitaminsSupplements
        {
            get
            {
                return this.ClinicalVitaminsSupplements;
            }
        }

        /// <summary>
        /// Fullscript and its events, patients and tokens accessors each map one to one onto class
        /// members.
        /// </summary>
        IFullscript IDataAccessClient.Fullscript
        {
            get
            {
                return this.Fullscript;
            }
        }

        IFullscriptEvents IDataAccessClient.FullscriptEvents
        {
            get
            {
                return this.FullscriptEvents;
            }
        }

        IFullscriptPatients IDataAccessClient.FullscriptPatients
        {
            get
            {
                return this.FullscriptPatients;
            }
        }

        IFullscriptTokens IDataAccessClient.FullscriptTokens
        {
            get
            {
                return this.FullscriptTokens;
            }
        }

        IPracticesGroups IDataAccessClient.PracticesGroups
        {
            get
            {
                return this.PracticesGroups;
            }
        }

        IEventTypeServiceFacilities IDataAccessClient.EventTypeServiceFacilities
        {
            get
            {
                return this.EventTypeServiceFacilities;
            }
        }

        IFinancialReconciliations IDataAccessClient.FinancialReconciliations
        {
            get
            {
                return this.FinancialReconciliations;
            }
        }

        IEFax IDataAccessClient.EFax
        {
            get
            {
                return this.EFax;
            }
        }

        IEFaxEvents IDataAccessClient.EFaxEvents
        {
            get
            {
                return this.EFaxEvents;
            }
        }

        /// <summary>
        /// The PN-prefixed accessors (users, integrations, integration patients and exports) keep
        /// the "PN" prefix as it stands.
        /// </summary>
        IPNUsers IDataAccessClient.PNUsers
        {
            get
            {
                return this.PNUsers;
            }
        }

        IPNIntegrations IDataAccessClient.PNIntegrations
        {
            get
            {
                return this.PNIntegrations;
            }
        }

        IPNIntegrationsPatients IDataAccessClient.PNIntegrationsPatients
        {
            get
            {
                return this.PNIntegrationsPatients;
            }
        }

        /// <summary>
        /// Cherry and CherryEvents follow the same paired pattern as Fullscript and
        /// FullscriptEvents.
        /// </summary>
        ICherry IDataAccessClient.Cherry
        {
            get
            {
                return this.Cherry;
            }
        }

        ICherryEvents IDataAccessClient.CherryEvents
        {
            get
            {
                return this.CherryEvents;
            }
        }

        IPNExports IDataAccessClient.PNExports
        {
            get
            {
                return this.PNExports;
            }
        }

        IMergeTags IDataAccessClient.MergeTags
        {
            get
            {
                return this.MergeTags;
            }
        }

        IEmailSending IDataAccessClient.EmailSending
        {
            get
            {
                return this.EmailSending;
            }
        }

        /// <summary>
        /// Booking is separate from Booker. Confusing the two would fail to compile unless the
        /// types happen to convert.
        /// </summary>
        IBooking IDataAccessClient.Booking
        {
            get
            {
                return this.Booking;
            }
        }

        IRXIntegration IDataAccessClient.RXIntegration
        {
            get
            {
                return this.RXIntegration;
            }
        }

        IPatientRecord IDataAccessClient.PatientRecord
        {
            get
            {
                return this.PatientRecord;
            }
        }

        IBilling IDataAccessClient.Billing
        {
            get
            {
                return this.Billing;
            }
        }

        IScheduling IDataAccessClient.Scheduling
        {
            get
            {
                return this.Scheduling;
            }
        }

        IAppointmentCategories IDataAccessClient.AppointmentCategories
        {
            get
            {
                return this.AppointmentCategories;
            }
        }

        IPatientMyJaltaLioSync IDataAccessClient.PatientMyJaltaLioSync
        {
            get
            {
                return this.PatientMyJaltaLioSync;
            }
        }

        IPatientCoverWell IDataAccessClient.PatientCoverWell
        {
            get
            {
                return this.PatientCoverWell;
            }
        }

        IReporting IDataAccessClient.Reporting
        {
            get
            {
                return this.Reporting;
            }
        }

        ISwellIntegration IDataAccessClient.SwellIntegration
        {
            get
            {
                return this.SwellIntegration;
            }
        }

        /// <summary>
        /// The long name must match character for character between IDataAccessClient and the class
        /// member.
        /// </summary>
        IChargesPaymentsAdjustmentsReportLastGenerated IDataAccessClient.ChargesPaymentsAdjustmentsReportLastGenerated
        {
            get
            {
                return this.ChargesPaymentsAdjustmentsReportLastGenerated;
            }
        }

        IWalnut IDataAccessClient.Walnut
        {
            get
            {
                return this.Walnut;
            }
        }

        ITeamManagement IDataAccessClient.TeamManagement
        {
            get
            {
                return this.TeamManagement;
            }
        }

        IPatientsConfiguration IDataAccessClient.PatientsConfiguration
        {
            get
            {
                return this.PatientsConfiguration;
            }
        }

        IConfigurationSync IDataAccessClient.ConfigurationSync
        {
            get
            {
                return this.ConfigurationSync;
            }
        }

        ICommunications IDataAccessClient.Communications
        {
            get
            {
                return this.Communications;
            }
        }

        /// <summary>
        /// Last member of the region. A member added to IDataAccessClient needs a forwarder like
        /// these, or a matching public member, or the class no longer satisfies the interface and
        /// the build fails.
        /// </summary>
        INotifications IDataAccessClient.Notifications
        {
            get
            {
                return this.Notifications;
            }
        }

        #endregion

        /// <summary>
        /// Below the region are ordinary public auto-properties typed with concrete classes rather
        /// than interfaces. Any caller can read them, but the private setter means only code inside
        /// DataAccessClient, including its other partial declarations, can assign them. Until
        /// assigned, each holds its type's default value, which is null for a reference type. If
        /// the class later reassigns one, callers that kept the earlier value keep the old object.
        /// </summary>
        public ClinicalAuditTrail ClinicalAuditTrail { get; private set; }

        /// <summary>
        /// As with the other auto-properties, the property shares its name with its type. C# allows
        /// this, and inside the class the name resolves to the property or the type depending on
        /// how it is used.
        /// </summary>
        public ClinicalOtherProviders ClinicalOtherProviders { get; private set; }

        public ReferringDoctors ReferringDoctors { get; private set; }

        public PatientHandouts PatientHandouts { get; private set; }

        public PatientNotes PatientNotes { get; private set; }

        public PatientCommunications PatientCommunications { get; private set; }

        /// <summary>
        /// The "2" suffix is part of both the property name and the type name and is used as it
        /// stands.
        /// </summary>
        public PatientProceduresOfInterest2 PatientProceduresOfInterest2 { get; private set; }

        public PatientSecureMessages PatientSecureMessages { get; private set; }

        public PatientPrintOuts PatientPrintOuts { get; private set; }

        /// <summary>
        /// Tasks is typed as the class named Tasks in this namespace's scope. Code in the class
        /// that needs the similarly named System.Threading.Tasks namespace has to qualify it.
        /// </summary>
        public Tasks Tasks { get; private set; }

        public ClinicalFamilyHistory ClinicalFamilyHistory { get; private set; }

        public ClinicalHospitalizations ClinicalHospitalizations { get; private set; }

        public ClinicalPastSurgeries ClinicalPastSurgeries { get; private set; }

        public ClinicalSocialHistory ClinicalSocialHistory { get; private set; }

        public ClinicalVitalSigns ClinicalVitalSigns { get; private set; }

        /// <summary>
        /// Providers is an auto-property and has no forwarder in the IDataAccessClient region
        /// above. Code reaching it needs a DataAccessClient reference, not an interface reference.
        /// </summary>
        public Providers Providers { get; private set; }

        /// <summary>
        /// DataSetCaching is assigned only from inside the class, like its neighbours. Readers get
        /// the same instance until the class replaces it.
        /// </summary>
        public DataSetCaching DataSetCaching { get; private set; }

        public ClinicalProblems ClinicalProblems { get; private set; }

        public ClinicalChiefComplaints ClinicalChiefComplaints { get; private set; }

        public ClinicalImplants ClinicalImplants { get; private set; }

        public ClinicalMassages ClinicalMassages { get; private set; }

        public ClinicalTEFillVolumeRecords ClinicalTEFillVolumeRecords { get; private set; }

        public ClinicalTissueExpanders ClinicalTissueExpanders { get; private set; }

        public Anesthesiologists Anesthesiologists { get; private set; }

        public ApptFlowStatuses ApptFlowStatuses { get; private set; }

        public BestTimeToCall BestTimeToCall { get; private set; }

        public Carriers Carriers { get; private set; }

        public Cities Cities { get; private set; }

        public Countries Countries { get; private set; }

        public DocumentStatuses DocumentStatuses { get; private set; }

        public PatientPreCertifications PatientPreCertifications { get; private set; }

        public PatientFamily PatientFamily { get; private set; }

        public PatientInsuranceBenefits PatientInsuranceBenefits { get; private set; }

        public Recipients Recipients { get; private set; }

        public ReleaseHistory ReleaseHistory { get; private set; }

        public ReleaseDocuments ReleaseDocuments { get; private set; }

        /// <summary>
        /// EnsAccounts is separate from the ENSInterface accessor in the region above, and its
        /// casing differs.
        /// </summary>
        public EnsAccounts EnsAccounts { get; private set; }

        public Ethnics Ethnics { get; private set; }

        /// <summary>
        /// Start of the List-prefixed auto-properties. Each has its own concrete type and is read
        /// independently. Nothing here links them.
        /// </summary>
        public ListClaimAdjustmentReasons ListClaimAdjustmentReasons { get; private set; }

        public ListClaimFrequencies ListClaimFrequencies { get; private set; }

        public ListClaimNoteReferenceCodes ListClaimNoteReferenceCodes { get; private set; }

        public ListCommunicationMethods ListCommunicationMethods { get; private set; }

        public ListDelayReasonCodes ListDelayReasonCodes { get; private set; }

        /// <summary>
        /// ListImmPublicityCode is singular, while several Imm neighbours below are plural. Each
        /// name matches its type exactly.
        /// </summary>
        public ListImmPublicityCode ListImmPublicityCode { get; private set; }

        public ClinicalCognitiveFunctioningStatus ClinicalCognitiveFunctioningStatus { get; private set; }

        public ClinicalCarePlans ClinicalCarePlans { get; private set; }

        public ClinicalCareTeam ClinicalCareTeam { get; private set; }

        public ClinicalInstructions ClinicalInstructions { get; private set; }

        public ClinicalDiagTestsPending ClinicalDiagTestsPending { get; private set; }

        public ClinicalFutureScheduledTests ClinicalFutureScheduledTests { get; private set; }

        public ClinicalReferralsOtherProviders ClinicalReferralsOtherProviders { get; private set; }

        /// <summary>
        /// ListImmRegistryStatus, ListImmRoutes, ListImmSites, ListImmSubstanceRefusal and
        /// ListImmVaccineFundingProgram are five separate properties with five separate types.
        /// </summary>
        public ListImmRegistryStatus ListImmRegistryStatus { get; private set; }

        public ListImmRoutes ListImmRoutes { get; private set; }

        public ListImmSites ListImmSites { get; private set; }

        public ListImmSubstanceRefusal ListImmSubstanceRefusal { get; private set; }

        public ListImmVaccineFundingProgram ListImmVaccineFundingProgram { get; private set; }

        public ListInjuryTypes ListInjuryTypes { get; private set; }

        public ListInsurancePlanClassifications ListInsurancePlanClassifications { get; private set; }

        public ListInsuredAssignBenefits ListInsuredAssignBenefits { get; private set; }

        public ListLabResultAbnormalFlags ListLabResultAbnormalFlags { get; private set; }

        public ListLabResultStatusCodes ListLabResultStatusCodes { get; private set; }

        /// <summary>
        /// ClinicalFacials, ClinicalMicroderms, ClinicalPeels, ClinicalWaxings and
        /// ClinicalSurgeries are placed among the List-prefixed properties but follow the same
        /// private-set pattern.
        /// </summary>
        public ClinicalFacials ClinicalFacials { get; private set; }

        public ClinicalMicroderms ClinicalMicroderms { get; private set; }

        public ClinicalPeels ClinicalPeels { get; private set; }

        public ClinicalWaxings ClinicalWaxings { get; private set; }

        public ClinicalSurgeries ClinicalSurgeries { get; private set; }

        public ListLabUnitOfMeasure ListLabUnitOfMeasure { get; private set; }

        public ListMedicareSecondaryIndicators ListMedicareSecondaryIndicators { get; private set; }

        /// <summary>
        /// ListPatientInsuranceType and ListPatientInsuranceTypes on the next line are two distinct
        /// properties of two distinct types. Assigning or reading one in place of the other
        /// compiles only if the types happen to convert.
        /// </summary>
        public ListPatientInsuranceType ListPatientInsuranceType { get; private set; }

        public ListPatientInsuranceTypes ListPatientInsuranceTypes { get; private set; }

        /// <summary>
        /// ListPatientReleaseInformation and ListPatientReleaseInformations below are likewise
        /// separate properties with separate types, differing only by the trailing "s".
        /// </summary>
        public ListPatientReleaseInformation ListPatientReleaseInformation { get; private set; }

        public ListPatientReleaseInformations ListPatientReleaseInformations { get; private set; }

        public ListPlaceOfServices ListPlaceOfServices { get; private set; }

        public ListProviderAcceptAssigns ListProviderAcceptAssigns { get; private set; }

        public ListRelationships ListRelationships { get; private set; }

        /// <summary>
        /// Last declared auto-property. Like the others, it can be replaced only from within
        /// DataAccessClient.
        /// </summary>
        public ListSpecimenCondition ListSpecimenCondition { get; private set; }
    }
}
