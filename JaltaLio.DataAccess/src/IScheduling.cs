/*
 * Declares the scheduling service contract over patient appointments, office appointments,
 * resources, locations, appointment types and lookup lists. Every member takes
 * practiceMembershipUserName and user as its first two arguments. Results come back as typed
 * response objects or lists of them, not DataSets. Parameters use PascalCase names rather than the
 * prefixed style of the sibling interfaces. It extends IDataAccessObject only.
 */
using System;
using System.Collections.Generic;

using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface IScheduling : IDataAccessObject
    {
        /// <summary>
        /// Each lookup below needs only the two leading identity strings, except where a location,
        /// type or appointment type id is added.
        /// </summary>
        List<SchedulingResourcesResponse> GetResources(string practiceMembershipUserName, string user);
        /// <summary>
        /// The flags ShowKeepApptCancel and ShowKeepApptDeleted are passed with lists of resource
        /// and location ids.
        /// </summary>
        List<SchedulingAppointmentsResponse> GetByDatesAndResourceAndLocation(string practiceMembershipUserName, string user, DateTime StartDate, DateTime EndDate, bool ShowKeepApptCancel, bool ShowKeepApptDeleted, List<int> ApptResourceIds, List<int> LocationIds);
        List<SchedulingApptResourceSchedule> GetByRange(string practiceMembershipUserName, string user, DateTime StartDate, DateTime EndDate, List<int> ApptResourceIds, List<int> LocationIds);
        List<SchedulingAppointmentTypesResponse> GetAppointmentTypes(string practiceMembershipUserName, string user, int LocationId, List<int> Types, List<int> ApptResourceIds);
        /// <summary>
        /// Type is a nullable int, while LocationId is not nullable, and a Substring string is
        /// passed in.
        /// </summary>
        List<SchedulingAppointmentCategoriesResponse> GetAppointmentCategories(string practiceMembershipUserName, string user, string Substring, int? Type, int LocationId, List<int> ApptResourceIds);
        List<SchedulingAppointmentTypeProvidersResponse> GetAppointmentTypeProviders(string practiceMembershipUserName, string user, int AppointmentTypeId);
        List<SchedulingAppointmentTypeResourcesResponse> GetAppointmentTypeResources(string practiceMembershipUserName, string user, int AppointmentTypeId, List<int> Types);
        List<SchedulingLocationsResponse> GetLocations(string practiceMembershipUserName, string user);
        /// <summary>
        /// Takes 26 arguments after the two identity strings, many of them adjacent ints and lists
        /// of ints, so argument order must match exactly. OverrideSchedulingConflicts is the last
        /// flag. Returns an int.
        /// </summary>
        int InsertPatientAppointment(
            string practiceMembershipUserName,
            string user,
            int PatientId,
            DateTime AppointmentDate,
            int Duration,
            bool Approved,
            string CreateSystem,
            string Comments,
            int AppointmentTypeId,
            int PatientTreatmentPlanId,
            DateTime ConfirmedDate,
            int ReasonId,
            int LocationId,
            int ConfirmedUserId,
            string ComputerName,
            string ComputerUserName,
            int ProviderId,
            int CoordinatorId,
            bool SettingProcAppt,
            int OldCoordinatorId,
            List<int> AssignedPersonIds,
            List<int> AssignedRoomIds,
            List<int> AssignedEquipmentIds,
            List<int> ProcedureCategoryIds,
            int FormPatientTreatmentPlanId,
            int NextAppointmentId,
            bool IsEventTypeTelehealth,
            bool OverrideSchedulingConflicts
        );

        /// <summary>
        /// Same arguments as InsertPatientAppointment, with ApptId inserted after the identity
        /// strings, and it returns nothing.
        /// </summary>
        void UpdatePatientAppointment(
            string practiceMembershipUserName,
            string user,
            int ApptId,
            int PatientId,
            DateTime AppointmentDate,
            int Duration,
            bool Approved,
            string CreateSystem,
            string Comments,
            int AppointmentTypeId,
            int PatientTreatmentPlanId,
            DateTime ConfirmedDate,
            int ReasonId,
            int LocationId,
            int ConfirmedUserId,
            string ComputerName,
            string ComputerUserName,
            int ProviderId,
            int CoordinatorId,
            bool SettingProcAppt,
            int OldCoordinatorId,
            List<int> AssignedPersonIds,
            List<int> AssignedRoomIds,
            List<int> AssignedEquipmentIds,
            List<int> ProcedureCategoryIds,
            int FormPatientTreatmentPlanId,
            int NextAppointmentId,
            bool IsEventTypeTelehealth,
            bool OverrideSchedulingConflicts
        );

        /// <summary>
        /// Needs the computer name and computer user name along with the appointment id.
        /// </summary>
        void DeletePatientAppointment(
            string practiceMembershipUserName,
            string user,
            int ApptId,
            string ComputerName,
            string ComputerUserName
        );

        SchedulingAppointmentResponse GetPatientAppointmentById(string practiceMembershipUserName, string user, int ApptId);
        List<SchedulingPatientSearchResponse> GetPatientSearch(string practiceMembershipUserName, string user, string Search);
        List<SchedulingReasonApptCancelResponse> GetReasonApptCancel(string practiceMembershipUserName, string user);
        List<SchedulingReasonApptConfirmsResponse> GetReasonApptConfirms(string practiceMembershipUserName, string user);
        /// <summary>
        /// Adds a Date, a Duration and a LocationId to the arguments of
        /// GetAppointmentTypeResources.
        /// </summary>
        List<SchedulingAppointmentTypeResourcesAvailabilityResponse> GetAppointmentTypeResourcesAvailability(string practiceMembershipUserName, string user, int AppointmentTypeId, List<int> Types, DateTime Date, int Duration, int LocationId);
        /// <summary>
        /// The office appointment insert takes CreateSystem and three lists of assigned ids, and
        /// returns an int.
        /// </summary>
        int InsertOfficeAppointment(
            string practiceMembershipUserName,
            string user,
            DateTime AppointmentDate,
            int Duration,
            string CreateSystem,
            string Comments,
            int AppointmentTypeId,
            int LocationId,
            string ComputerName,
            string ComputerUserName,
            List<int> AssignedPersonIds,
            List<int> AssignedRoomIds,
            List<int> AssignedEquipmentIds
            );

        /// <summary>
        /// Matches InsertOfficeAppointment without CreateSystem, keyed by AppointmentId.
        /// </summary>
        void UpdateOfficeAppointment(
            string practiceMembershipUserName,
            string user,
            int AppointmentId,
            DateTime AppointmentDate, 
            int Duration, 
            string Comments, 
            int AppointmentTypeId,
            int LocationId, 
            string ComputerName, 
            string ComputerUserName, 
            List<int> AssignedPersonIds, 
            List<int> AssignedRoomIds, 
            List<int> AssignedEquipmentIds);

        /// <summary>
        /// Unlike DeletePatientAppointment, this delete takes no computer name or computer user
        /// name.
        /// </summary>
        void DeleteOfficeAppointments(
            string practiceMembershipUserName,
            string user,
            int AppointmentId);

        SchedulingOfficeAppointmentResponse GetOfficeAppointmentById(
            string practiceMembershipUserName, 
            string user, 
            int AppointmentId);

        /// <summary>
        /// Paged by Page and PageSize, and IncludePastAppointments is passed as a flag.
        /// </summary>
        SchedulingRecentAppointmentsResponse GetRecentAppointments(string practiceMembershipUserName, string user, int PatientId, int Page, int PageSize, bool IncludePastAppointments);
        List<SchedulingPatientAppointmentChangesResponse> GetPatientAppointmentChanges(string practiceMembershipUserName, string user, int AppointmentId);
        /// <summary>
        /// Takes a PatientAppointmentChangeStatus and an int ValueId along with the computer
        /// details.
        /// </summary>
        void UpdatePatientAppointmentStatus(string practiceMembershipUserName, string user, int AppointmentId, string ComputerName, string ComputerUserName, PatientAppointmentChangeStatus Status, int ValueId);
        List<SchedulingOfficeAppointmentsResponse> GetOfficeAppointmentsByDatesAndResourceAndLocation(string practiceMembershipUserName, string user, DateTime dtStart, DateTime dtEnd, List<int> ApptResourceIds, List<int> LocationIds);
        /// <summary>
        /// Even the server time read takes the two identity strings.
        /// </summary>
        DateTime GetServerDateTime(string practiceMembershipUserName, string user);
        List<SchedulingDailyAppointmentsResponse> GetDailyPatientAppointments(string practiceMembershipUserName, string user, DateTime Day, int LocationId, bool ShowAll);
        /// <summary>
        /// Returns the same element type as GetAppointmentTypeProviders, but needs no appointment
        /// type id.
        /// </summary>
        List<SchedulingAppointmentTypeProvidersResponse> GetProviders(string practiceMembershipUserName, string user);
        SchedulingPatientAppointmentsHistoryWidgetsResponse GetPatientAppointmentsHistoryWidgets(
            string practiceMembershipUserName,
            string user,
            int PatientId);
        /// <summary>
        /// Returns PatientAppointment items rather than a response type, for one patient and one
        /// date.
        /// </summary>
        List<PatientAppointment> GetPatientAppointments(
            string practiceMembershipUserName,
            string user,
            int patientId, DateTime appointmentDate);
        /// <summary>
        /// The only member here whose filters come in one request object,
        /// GetAppointmentsResourcesRequest.
        /// </summary>
        List<AppointmentsResourcesResponse> GetAppointmentsResources(
            string practiceMembershipUserName,
            string user,
            GetAppointmentsResourcesRequest request);
    }
}
