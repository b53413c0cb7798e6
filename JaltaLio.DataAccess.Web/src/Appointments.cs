/*
 * Wraps the remote scheduling service. It covers lookups for resources, locations, providers,
 * appointment types and reasons, range and daily appointment queries, and insert, update, delete
 * and status calls for patient and office appointments. Each method copies its arguments into a
 * fresh dictionary and hands that dictionary, a route, the verb and WebExecuteType.BLL to the
 * inherited Client. It then returns the typed result, or returns nothing for the void calls. The
 * inherited Client is the only shared state: no method keeps a field or reuses another method's
 * result, so the calls have no required order. Every request carries practiceMembershipUserName
 * and user.
 */
using System;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	/// <summary>
	/// Every method builds a name-keyed input dictionary and posts it to a "Scheduling/..." route
	/// through the inherited Client with WebExecuteType.BLL. The dictionary keys are the wire
	/// names, so renaming a parameter is harmless but renaming a key changes what the service
	/// receives.
	/// </summary>
	public class Scheduling : DataAccessObject, IScheduling
	{
		/// <summary>
		/// Returns whatever the client deserialises for the route; this method adds no null or
		/// empty-list handling of its own.
		/// </summary>
		public List<SchedulingResourcesResponse> GetResources (string practiceMembershipUserName, string user)
		{
			// Each call builds a new dictionary, so no value from an earlier request can carry
			// over into this one.
			Dictionary<string, object> inputs = new Dictionary<string, object> ();
            // Entries are set through the indexer rather than Add, so assigning the same key twice
            // overwrites the first value instead of throwing. A duplicated key line would
            // therefore go unnoticed.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user;
			// The generic argument fixes the type the result is read into, while the route string
			// alone selects the server operation. Both must change together if the route's reply
			// shape changes.
			var response = this.Client.Execute<List<SchedulingResourcesResponse>> ( "Scheduling/GetResources", "POST", inputs, WebExecuteType.BLL );
				return response;
		}
        /// <summary>
        /// The two Show flags and both id lists are forwarded as given; a null list is sent as null
        /// rather than as an empty list, and the service decides what either means.
        /// </summary>
        public List<SchedulingAppointmentsResponse> GetByDatesAndResourceAndLocation (string practiceMembershipUserName, string user, System.DateTime StartDate, System.DateTime EndDate, bool ShowKeepApptCancel, bool ShowKeepApptDeleted, List<int> ApptResourceIds, List<int> LocationIds)
        {
            // The two bools are value types boxed into the object dictionary, so a false flag is
            // still present as a key rather than being left out.
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            // Keys here use the parameter casing (StartDate, EndDate); the office variant further
            // down sends dtStart and dtEnd instead, so the two are not interchangeable.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["StartDate"] = StartDate; inputs["EndDate"] = EndDate; inputs["ShowKeepApptCancel"] = ShowKeepApptCancel; inputs["ShowKeepApptDeleted"] = ShowKeepApptDeleted; inputs["ApptResourceIds"] = ApptResourceIds; inputs["LocationIds"] = LocationIds;
            // The response type here is a list of appointments. GetByRange below sends the same
            // range and id keys but reads a different element type.
            var response = this.Client.Execute<List<SchedulingAppointmentsResponse>> ( "Scheduling/GetByDatesAndResourceAndLocation", "POST", inputs, WebExecuteType.BLL );
            return response;
        }
        /// <summary>
        /// Same range and filter inputs as the appointment query, but without the cancel and delete
        /// flags.
        /// </summary>
        public List<SchedulingApptResourceSchedule> GetByRange (string practiceMembershipUserName, string user, System.DateTime StartDate, System.DateTime EndDate, List<int> ApptResourceIds, List<int> LocationIds)
        {
            // ApptResourceIds and LocationIds are stored by reference, not copied, so the
            // dictionary holds the caller's own list objects.
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["StartDate"] = StartDate; inputs["EndDate"] = EndDate; inputs["ApptResourceIds"] = ApptResourceIds; inputs["LocationIds"] = LocationIds;
            // StartDate and EndDate go out as given, with no check that the start comes before the
            // end.
            var response = this.Client.Execute<List<SchedulingApptResourceSchedule>> ( "Scheduling/GetByRange", "POST", inputs, WebExecuteType.BLL );
            return response;
        }
        /// <summary>
        /// Filters appointment types for one LocationId. LocationId is a non-nullable int, so a
        /// location value is always sent, and 0 goes out as 0 rather than as an absent key.
        /// </summary>
        public List<SchedulingAppointmentTypesResponse> GetAppointmentTypes (string practiceMembershipUserName, string user, int LocationId, List<int> Types, List<int> ApptResourceIds)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            // Types and ApptResourceIds are forwarded as lists, with no empty or null check here.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["LocationId"] = LocationId; inputs["Types"] = Types; inputs["ApptResourceIds"] = ApptResourceIds;
            var response = this.Client.Execute<List<SchedulingAppointmentTypesResponse>> ( "Scheduling/GetAppointmentTypes", "POST", inputs, WebExecuteType.BLL );
            return response;
        }
        /// <summary>
        /// Type is nullable and is stored as a boxed null when absent, so the key is always present
        /// in the request.
        /// </summary>
        public List<SchedulingAppointmentCategoriesResponse> GetAppointmentCategories (string practiceMembershipUserName, string user, string Substring, int? Type, int LocationId, List<int> ApptResourceIds)
        {
            // Substring is forwarded as given, so a null or empty string reaches the service
            // unchanged.
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            // When Type has a value, boxing yields a plain boxed int rather than a Nullable
            // wrapper. For example, Type = 3 stores the int 3, and Type = null stores null.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["Substring"] = Substring; inputs["Type"] = Type; inputs["LocationId"] = LocationId; inputs["ApptResourceIds"] = ApptResourceIds;
            var response = this.Client.Execute<List<SchedulingAppointmentCategoriesResponse>> ( "Scheduling/GetAppointmentCategories", "POST", inputs, WebExecuteType.BLL );
            return response;
        }
        /// <summary>
        /// Sends only AppointmentTypeId besides the two identity values. Its element type is shared
        /// with GetProviders, so changing SchedulingAppointmentTypeProvidersResponse affects both
        /// calls.
        /// </summary>
        public List<SchedulingAppointmentTypeProvidersResponse> GetAppointmentTypeProviders (string practiceMembershipUserName, string user, int AppointmentTypeId)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            // AppointmentTypeId is a non-nullable int, so there is no way to ask for all types
            // through this method.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["AppointmentTypeId"] = AppointmentTypeId;
            var response = this.Client.Execute<List<SchedulingAppointmentTypeProvidersResponse>> ( "Scheduling/GetAppointmentTypeProviders", "POST", inputs, WebExecuteType.BLL );
            return response;
        }
        /// <summary>
        /// Returns resources for one appointment type, narrowed by the Types list.
        /// GetAppointmentTypeResourcesAvailability takes the same two inputs plus Date, Duration
        /// and LocationId.
        /// </summary>
        public List<SchedulingAppointmentTypeResourcesResponse> GetAppointmentTypeResources (string practiceMembershipUserName, string user, int AppointmentTypeId, List<int> Types)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            // Types is stored by reference and may be null; the method does not replace it with an
            // empty list.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["AppointmentTypeId"] = AppointmentTypeId; inputs["Types"] = Types;
            var response = this.Client.Execute<List<SchedulingAppointmentTypeResourcesResponse>> ( "Scheduling/GetAppointmentTypeResources", "POST", inputs, WebExecuteType.BLL );
            return response;
        }
        /// <summary>
        /// Takes no filter beyond the two identity values.
        /// </summary>
        public List<SchedulingLocationsResponse> GetLocations (string practiceMembershipUserName, string user)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user;
            var response = this.Client.Execute<List<SchedulingLocationsResponse>> ( "Scheduling/GetLocations", "POST", inputs, WebExecuteType.BLL );
            return response;
        }
        /// <summary>
        /// Returns the int the service answers with for the insert. Every one of the many arguments
        /// is copied into the request, so adding a parameter means adding both the argument and its
        /// matching key.
        /// </summary>
        public int InsertPatientAppointment (string practiceMembershipUserName, string user, int PatientId, System.DateTime AppointmentDate, int Duration, bool Approved, string CreateSystem, string Comments, int AppointmentTypeId, int PatientTreatmentPlanId, System.DateTime ConfirmedDate, int ReasonId, int LocationId, int ConfirmedUserId, string ComputerName, string ComputerUserName, int ProviderId, int CoordinatorId, bool SettingProcAppt, int OldCoordinatorId, List<int> AssignedPersonIds, List<int> AssignedRoomIds, List<int> AssignedEquipmentIds, List<int> ProcedureCategoryIds, int FormPatientTreatmentPlanId, int NextAppointmentId, bool IsEventTypeTelehealth, bool OverrideSchedulingConflicts)
        {
            // Every id here is a non-nullable int, so an id cannot be sent as null. Whatever the
            // caller passes, including 0, reaches the service as a number.
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            // ConfirmedDate is a non-nullable DateTime, so it is always sent; callers without a
            // confirmation still pass some date value.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["PatientId"] = PatientId; inputs["AppointmentDate"] = AppointmentDate; inputs["Duration"] = Duration; inputs["Approved"] = Approved; inputs["CreateSystem"] = CreateSystem; inputs["Comments"] = Comments; inputs["AppointmentTypeId"] = AppointmentTypeId; inputs["PatientTreatmentPlanId"] = PatientTreatmentPlanId; inputs["ConfirmedDate"] = ConfirmedDate; inputs["ReasonId"] = ReasonId; inputs["LocationId"] = LocationId; inputs["ConfirmedUserId"] = ConfirmedUserId; inputs["ComputerName"] = ComputerName; inputs["ComputerUserName"] = ComputerUserName; inputs["ProviderId"] = ProviderId; inputs["CoordinatorId"] = CoordinatorId; inputs["SettingProcAppt"] = SettingProcAppt; inputs["OldCoordinatorId"] = OldCoordinatorId; inputs["AssignedPersonIds"] = AssignedPersonIds; inputs["AssignedRoomIds"] = AssignedRoomIds; inputs["AssignedEquipmentIds"] = AssignedEquipmentIds; inputs["ProcedureCategoryIds"] = ProcedureCategoryIds; inputs["FormPatientTreatmentPlanId"] = FormPatientTreatmentPlanId; inputs["NextAppointmentId"] = NextAppointmentId; inputs["IsEventTypeTelehealth"] = IsEventTypeTelehealth; inputs["OverrideSchedulingConflicts"] = OverrideSchedulingConflicts;
            // The int from Execute is passed back without any check, so this method applies no
            // rule of its own to tell success from failure.
            var response = this.Client.Execute<int> ( "Scheduling/InsertPatientAppointment", "POST", inputs, WebExecuteType.BLL );
            return response;
        }
        /// <summary>
        /// Carries the same field set as the insert plus ApptId. The Execute&lt;int&gt; result is
        /// discarded, so the caller gets no id or status back.
        /// </summary>
        public void UpdatePatientAppointment (string practiceMembershipUserName, string user, int ApptId, int PatientId, System.DateTime AppointmentDate, int Duration, bool Approved, string CreateSystem, string Comments, int AppointmentTypeId, int PatientTreatmentPlanId, System.DateTime ConfirmedDate, int ReasonId, int LocationId, int ConfirmedUserId, string ComputerName, string ComputerUserName, int ProviderId, int CoordinatorId, bool SettingProcAppt, int OldCoordinatorId, List<int> AssignedPersonIds, List<int> AssignedRoomIds, List<int> AssignedEquipmentIds, List<int> ProcedureCategoryIds, int FormPatientTreatmentPlanId, int NextAppointmentId, bool IsEventTypeTelehealth, bool OverrideSchedulingConflicts)
        {
            // When a field is added to InsertPatientAppointment, it also has to be added to this
            // dictionary; otherwise the update request will simply lack that key.
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            // The record is identified under the key ApptId, the same key that
            // DeletePatientAppointment and GetPatientAppointmentById send.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["ApptId"] = ApptId; inputs["PatientId"] = PatientId; inputs["AppointmentDate"] = AppointmentDate; inputs["Duration"] = Duration; inputs["Approved"] = Approved; inputs["CreateSystem"] = CreateSystem; inputs["Comments"] = Comments; inputs["AppointmentTypeId"] = AppointmentTypeId; inputs["PatientTreatmentPlanId"] = PatientTreatmentPlanId; inputs["ConfirmedDate"] = ConfirmedDate; inputs["ReasonId"] = ReasonId; inputs["LocationId"] = LocationId; inputs["ConfirmedUserId"] = ConfirmedUserId; inputs["ComputerName"] = ComputerName; inputs["ComputerUserName"] = ComputerUserName; inputs["ProviderId"] = ProviderId; inputs["CoordinatorId"] = CoordinatorId; inputs["SettingProcAppt"] = SettingProcAppt; inputs["OldCoordinatorId"] = OldCoordinatorId; inputs["AssignedPersonIds"] = AssignedPersonIds; inputs["AssignedRoomIds"] = AssignedRoomIds; inputs["AssignedEquipmentIds"] = AssignedEquipmentIds; inputs["ProcedureCategoryIds"] = ProcedureCategoryIds; inputs["FormPatientTreatmentPlanId"] = FormPatientTreatmentPlanId; inputs["NextAppointmentId"] = NextAppointmentId; inputs["IsEventTypeTelehealth"] = IsEventTypeTelehealth; inputs["OverrideSchedulingConflicts"] = OverrideSchedulingConflicts;
            // This calls the typed Execute<int> overload, whereas the office update and both
            // deletes use the untyped one.
            this.Client.Execute<int> ( "Scheduling/UpdatePatientAppointment", "POST", inputs, WebExecuteType.BLL );

        }
        /// <summary>
        /// Uses the untyped Execute overload because the route returns nothing the caller reads.
        /// </summary>
        public void DeletePatientAppointment (string practiceMembershipUserName, string user, int ApptId, string ComputerName, string ComputerUserName)
        {
            // Identifies the appointment by ApptId alone. It also sends the ComputerName and
            // ComputerUserName pair that the insert and update carry.
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["ApptId"] = ApptId; inputs["ComputerName"] = ComputerName; inputs["ComputerUserName"] = ComputerUserName;
            this.Client.Execute ( "Scheduling/DeletePatientAppointment", "POST", inputs, WebExecuteType.BLL );

        }
        /// <summary>
        /// Fetches one appointment by ApptId and returns a single SchedulingAppointmentResponse
        /// rather than a list.
        /// </summary>
        public SchedulingAppointmentResponse GetPatientAppointmentById (string practiceMembershipUserName, string user, int ApptId)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["ApptId"] = ApptId;
            // A response the client yields as null is passed straight back, because nothing here
            // substitutes a default object.
            var response = this.Client.Execute<SchedulingAppointmentResponse> ( "Scheduling/GetPatientAppointmentById", "POST", inputs, WebExecuteType.BLL );
            return response;
        }
        /// <summary>
        /// Search is the only filter and goes out as given. This wrapper applies no trimming,
        /// length or empty-string rule.
        /// </summary>
        public List<SchedulingPatientSearchResponse> GetPatientSearch(string practiceMembershipUserName, string user, string Search)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["Search"] = Search; 
            var response = this.Client.Execute<List<SchedulingPatientSearchResponse>>("Scheduling/GetPatientSearch", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// Reads the cancel reasons using only the two identity values.
        /// </summary>
        public List<SchedulingReasonApptCancelResponse> GetReasonApptCancel(string practiceMembershipUserName, string user)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; 
            var response = this.Client.Execute<List<SchedulingReasonApptCancelResponse>>("Scheduling/GetReasonApptCancel", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// Reads the confirm reasons using only the two identity values, in the same way as the
        /// cancel reasons above.
        /// </summary>
        public List<SchedulingReasonApptConfirmsResponse> GetReasonApptConfirms(string practiceMembershipUserName, string user)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; 
            var response = this.Client.Execute<List<SchedulingReasonApptConfirmsResponse>>("Scheduling/GetReasonApptConfirms", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// Combines the appointment-type resource inputs with a Date, Duration and LocationId to
        /// ask about availability.
        /// </summary>
        public List<SchedulingAppointmentTypeResourcesAvailabilityResponse> GetAppointmentTypeResourcesAvailability(string practiceMembershipUserName, string user, int AppointmentTypeId, List<int> Types, DateTime Date, int Duration, int LocationId)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            // Date keeps its full DateTime value, time of day included, because nothing here
            // truncates it. Duration is forwarded with no positivity check.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName;inputs["user"] = user;inputs["AppointmentTypeId"] = AppointmentTypeId;inputs["Types"] = Types;inputs["Date"] = Date;inputs["Duration"] = Duration;inputs["LocationId"] = LocationId; 
            var response = this.Client.Execute<List<SchedulingAppointmentTypeResourcesAvailabilityResponse>>("Scheduling/GetAppointmentTypeResourcesAvailability", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// The office insert has no patient, provider, approval or confirmation fields; it returns
        /// the int the service answers with.
        /// </summary>
        public int InsertOfficeAppointment(string practiceMembershipUserName, string user, DateTime AppointmentDate, int Duration, string CreateSystem, string Comments, int AppointmentTypeId, int LocationId, string ComputerName, string ComputerUserName, List<int> AssignedPersonIds, List<int> AssignedRoomIds, List<int> AssignedEquipmentIds)
        {
            // AppointmentDate, Duration and the three assignment lists go out exactly as the
            // patient insert sends them, under the same keys.
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            // Nothing here checks that Duration is positive or that the id lists are non-empty;
            // any validation is left to the service.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName;inputs["user"] = user;inputs["AppointmentDate"] = AppointmentDate;inputs["Duration"] = Duration;inputs["CreateSystem"] = CreateSystem;inputs["Comments"] = Comments;inputs["AppointmentTypeId"] = AppointmentTypeId;inputs["LocationId"] = LocationId;inputs["ComputerName"] = ComputerName;inputs["ComputerUserName"] = ComputerUserName;inputs["AssignedPersonIds"] = AssignedPersonIds;inputs["AssignedRoomIds"] = AssignedRoomIds;inputs["AssignedEquipmentIds"] = AssignedEquipmentIds;
            // Returns the service's int unchanged, in the same way InsertPatientAppointment does.
            var response = this.Client.Execute<int>("Scheduling/InsertOfficeAppointment", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// Unlike the office insert, this sends no CreateSystem.
        /// </summary>
        public void UpdateOfficeAppointment(string practiceMembershipUserName, string user, int AppointmentId, DateTime AppointmentDate, int Duration, string Comments, int AppointmentTypeId, int LocationId, string ComputerName, string ComputerUserName, List<int> AssignedPersonIds, List<int> AssignedRoomIds, List<int> AssignedEquipmentIds)
        {
            // The office update identifies its record under the key AppointmentId, whereas the
            // patient update uses ApptId. The two keys are not interchangeable.
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName;inputs["user"] = user;inputs["AppointmentId"] = AppointmentId;inputs["AppointmentDate"] = AppointmentDate;inputs["Duration"] = Duration;inputs["Comments"] = Comments;inputs["AppointmentTypeId"] = AppointmentTypeId;inputs["LocationId"] = LocationId;inputs["ComputerName"] = ComputerName;inputs["ComputerUserName"] = ComputerUserName;inputs["AssignedPersonIds"] = AssignedPersonIds;inputs["AssignedRoomIds"] = AssignedRoomIds;inputs["AssignedEquipmentIds"] = AssignedEquipmentIds;
            // The untyped Execute is used here, so no reply value is read.
            this.Client.Execute("Scheduling/UpdateOfficeAppointment", "POST", inputs, WebExecuteType.BLL);
        }
        /// <summary>
        /// Takes one AppointmentId despite the plural method and route name.
        /// </summary>
        public void DeleteOfficeAppointments(string practiceMembershipUserName, string user, int AppointmentId)
        {
            // Unlike DeletePatientAppointment, no ComputerName or ComputerUserName is sent here;
            // the request carries only the identity values and the id.
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["AppointmentId"] = AppointmentId;
            this.Client.Execute("Scheduling/DeleteOfficeAppointments", "POST", inputs, WebExecuteType.BLL);
        }
        /// <summary>
        /// Returns a single SchedulingOfficeAppointmentResponse for AppointmentId, the same key the
        /// office update and delete use.
        /// </summary>
        public SchedulingOfficeAppointmentResponse GetOfficeAppointmentById(string practiceMembershipUserName, string user, int AppointmentId)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["AppointmentId"] = AppointmentId; 
            var response = this.Client.Execute<SchedulingOfficeAppointmentResponse>("Scheduling/GetOfficeAppointmentById", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// Page is sent under the key "AppointmePagentId", not "Page"; the service reads the page
        /// number from that key, so changing either side alone breaks paging.
        /// </summary>
        public SchedulingRecentAppointmentsResponse GetRecentAppointments(string practiceMembershipUserName, string user, int PatientId, int Page, int PageSize, bool IncludePastAppointments)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            // For example, with Page = 2 and PageSize = 20, the dictionary holds AppointmePagentId
            // = 2 and PageSize = 20. Nothing here converts the page into an offset or checks that
            // either number is positive.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName;inputs["user"] = user;inputs["PatientId"] = PatientId;inputs["AppointmePagentId"] = Page;inputs["PageSize"] = PageSize;inputs["IncludePastAppointments"] = IncludePastAppointments; 
            // Returns one SchedulingRecentAppointmentsResponse object rather than a list.
            var response = this.Client.Execute<SchedulingRecentAppointmentsResponse>("Scheduling/GetRecentAppointments", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// Returns a list for one AppointmentId, sent under the same key that
        /// UpdatePatientAppointmentStatus uses.
        /// </summary>
        public List<SchedulingPatientAppointmentChangesResponse> GetPatientAppointmentChanges(string practiceMembershipUserName, string user, int AppointmentId)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["AppointmentId"] = AppointmentId; 
            var response = this.Client.Execute<List<SchedulingPatientAppointmentChangesResponse>>("Scheduling/GetPatientAppointmentChanges", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// Status is the PatientAppointmentChangeStatus enum boxed into the dictionary; how it is
        /// serialised depends on the client. ValueId is sent alongside it unchanged.
        /// </summary>
        public void UpdatePatientAppointmentStatus(string practiceMembershipUserName, string user, int AppointmentId, string ComputerName, string ComputerUserName, PatientAppointmentChangeStatus Status, int ValueId)
        {
            // Sends the ComputerName and ComputerUserName pair with the AppointmentId, as
            // DeletePatientAppointment does.
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName;inputs["user"] = user;inputs["AppointmentId"] = AppointmentId;inputs["ComputerName"] = ComputerName;inputs["ComputerUserName"] = ComputerUserName;inputs["Status"] = Status;inputs["ValueId"] = ValueId;
            // The untyped Execute is used, so the caller learns nothing from the reply.
            this.Client.Execute("Scheduling/UpdatePatientAppointmentStatus", "POST", inputs, WebExecuteType.BLL);
        }
        /// <summary>
        /// Start and end go out under the keys dtStart and dtEnd, matching the parameter names.
        /// </summary>
        public List<SchedulingOfficeAppointmentsResponse> GetOfficeAppointmentsByDatesAndResourceAndLocation(string practiceMembershipUserName, string user, DateTime dtStart, DateTime dtEnd, List<int> ApptResourceIds, List<int> LocationIds)
        {
            // Unlike GetByDatesAndResourceAndLocation, this query has no show flags.
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            // dtStart and dtEnd are passed as the caller's DateTime values with no ordering check,
            // so a start later than the end is sent as is.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName;inputs["user"] = user;inputs["dtStart"] = dtStart;inputs["dtEnd"] = dtEnd;inputs["ApptResourceIds"] = ApptResourceIds;inputs["LocationIds"] = LocationIds;
            var response = this.Client.Execute<List<SchedulingOfficeAppointmentsResponse>>("Scheduling/GetOfficeAppointmentsByDatesAndResourceAndLocation", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// Reads the date and time from the service rather than the local clock, so callers can
        /// line scheduling up with the server.
        /// </summary>
        public DateTime GetServerDateTime(string practiceMembershipUserName, string user)
        {
            // Sends only the two identity values.
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; 
            // DateTime is a value type, so this method can never return null; whatever value the
            // client yields is returned unchanged.
            var response = this.Client.Execute<DateTime>("Scheduling/GetServerDateTime", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// Covers a single Day at one LocationId; ShowAll is forwarded without interpretation.
        /// </summary>
        public List<SchedulingDailyAppointmentsResponse> GetDailyPatientAppointments(string practiceMembershipUserName, string user, System.DateTime Day, int LocationId, bool ShowAll)
        {
            // Covers a single day at one location.
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            // Day keeps any time component the caller gives it, because nothing here resets it to
            // midnight.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName;inputs["user"] = user;inputs["Day"] = Day;inputs["LocationId"] = LocationId;inputs["ShowAll"] = ShowAll;
            var response = this.Client.Execute<List<SchedulingDailyAppointmentsResponse>>("Scheduling/GetDailyPatientAppointments", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// Shares its response type with GetAppointmentTypeProviders but takes no appointment type
        /// filter.
        /// </summary>
        public List<SchedulingAppointmentTypeProvidersResponse> GetProviders(string practiceMembershipUserName, string user)
        {
            // Sends only the two identity values, with no appointment-type id.
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; 
            var response = this.Client.Execute<List<SchedulingAppointmentTypeProvidersResponse>>("Scheduling/GetProviders", "POST", inputs, WebExecuteType.BLL);
            return response;
        }
        /// <summary>
        /// Returns a single widgets object for one PatientId rather than a list.
        /// </summary>
        public SchedulingPatientAppointmentsHistoryWidgetsResponse GetPatientAppointmentsHistoryWidgets(string practiceMembershipUserName, string user, int PatientId)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["PatientId"] = PatientId; 
            var response = this.Client.Execute<SchedulingPatientAppointmentsHistoryWidgetsResponse>("Scheduling/GetPatientAppointmentsHistoryWidgets", "POST", inputs, WebExecuteType.BLL);
            return response;
        }

        /// <summary>
        /// The keys here are lowerCamel (patientId, appointmentDate), unlike the PascalCase keys
        /// used by the other methods.
        /// </summary>
        public List<PatientAppointment> GetPatientAppointments(string practiceMembershipUserName, string user, int patientId, System.DateTime appointmentDate)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            // The patient id goes out under patientId, so it does not match the PatientId key that
            // the other methods send. appointmentDate is forwarded with its time of day intact.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName; inputs["user"] = user; inputs["patientId"] = patientId; inputs["appointmentDate"] = appointmentDate;
            var response = this.Client.Execute<List<PatientAppointment>>("Scheduling/GetPatientAppointments", "POST", inputs, WebExecuteType.BLL);
            return response;
        }

        /// <summary>
        /// The whole request object goes under a single "request" key instead of being flattened
        /// into separate fields.
        /// </summary>
        public List<AppointmentsResourcesResponse> GetAppointmentsResources(string practiceMembershipUserName, string user, GetAppointmentsResourcesRequest request)
        {
            // The request object is not unpacked here, so its own field names decide what the
            // service sees inside the "request" entry.
            Dictionary<string, object> inputs = new Dictionary<string, object> ();
            // The request is stored by reference. If it is null, the "request" key still exists
            // and holds a null value.
            inputs["practiceMembershipUserName"] = practiceMembershipUserName;inputs["user"] = user; inputs["request"] = request;
            // The list type returned here is AppointmentsResourcesResponse, which is separate from
            // the SchedulingResourcesResponse that GetResources returns.
            var response = this.Client.Execute<List<AppointmentsResourcesResponse>> ( "Scheduling/GetAppointmentsResources", "POST", inputs, WebExecuteType.BLL );
            return response;
        }
    }
}
