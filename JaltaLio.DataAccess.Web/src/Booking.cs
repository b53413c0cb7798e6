/*
 * Sends booking requests to the server: availability lookups, slot blocking, three ways of saving
 * an appointment, and a pay-now setting check. Each method puts its arguments into a dictionary
 * keyed by the parameter names. It POSTs that dictionary to a fixed "Booking/..." route on Client
 * and returns the typed result that Execute produces. No state is kept between calls, and no cache
 * is cleared, so any order between these calls is left to the caller.
 */
using System;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;
namespace JaltaLio.DataAccess.Web
{
    public class Booking : DataAccessObject, IBooking
    {
		/// <summary>
		/// Interface to method: GetAvailableApptTimes(System.String PracticeId,System.String DeviceId,System.Int32 LocationId,System.Int32 AppointmentTypeId,System.Int32[] ProviderIds)
		/// </summary>
		public BookingAvailabilityResponse GetAvailableApptTimes(System.String PracticeId,System.String DeviceId,System.Int32 LocationId,System.Int32 AppointmentTypeId,System.Int32[] ProviderIds) 
		{
			// The keys are taken verbatim from the parameter names, so renaming one changes what
			// the server receives. A duplicate key in this initializer throws ArgumentException
			// when the dictionary is built. ProviderIds goes in as a single value holding the
			// whole array; for example, {3, 5} stays one entry rather than becoming two.
			Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
			{
				{ "PracticeId", PracticeId },
				{ "DeviceId", DeviceId },
				{ "LocationId", LocationId },
				{ "AppointmentTypeId", AppointmentTypeId },
				{ "ProviderIds", ProviderIds }
			};

			// The route and verb are fixed strings. The response is returned as Execute gives it,
			// with no checks or caching here.
			return Client.Execute<BookingAvailabilityResponse>(
				"Booking/GetAvailableApptTimes", 
				"POST",
				hashWebRequestParams, WebExecuteType.Default
				);
		}
		/// <summary>
		/// Interface to method: GetAvailableApptTimesByProvider(System.String PracticeId,System.String DeviceId,System.Int32 LocationId,System.Int32 AppointmentTypeId,System.Int32 ProviderId,System.DateTime StartDate)
		/// </summary>
		public BookingAvailabilityByProviderResponse GetAvailableApptTimesByProvider(System.String PracticeId,System.String DeviceId,System.Int32 LocationId,System.Int32 AppointmentTypeId,System.Int32 ProviderId,System.DateTime StartDate) 
		{
			// This differs from the plain availability call in two ways: it takes one ProviderId
			// instead of an array, and it adds StartDate.
			Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
			{
				{ "PracticeId", PracticeId },
				{ "DeviceId", DeviceId },
				{ "LocationId", LocationId },
				{ "AppointmentTypeId", AppointmentTypeId },
				{ "ProviderId", ProviderId },
				{ "StartDate", StartDate }
			};

			// This method returns BookingAvailabilityByProviderResponse, a different type from the
			// multi-provider call, so callers cannot swap one result for the other.
			return Client.Execute<BookingAvailabilityByProviderResponse>(
				"Booking/GetAvailableApptTimesByProvider", 
				"POST",
				hashWebRequestParams, WebExecuteType.Default
				);
		}
		/// <summary>
		/// Interface to method: SaveAppointment(System.String PracticeId,System.String DeviceId,System.Int32 AppointmentTypeId,System.String FirstName,System.String LastName,System.DateTime DOB,System.String Gender,System.Boolean Transgender,System.String Cellphone,System.String Email,System.String PreferredContactMethod,System.Int32 LocationId,System.Int32 ProviderId,System.DateTime SlotDate)
		/// </summary>
		public BookingAppointmentResponse SaveAppointment(System.String PracticeId,System.String DeviceId,System.Int32 AppointmentTypeId,System.String FirstName,System.String LastName,System.DateTime DOB,System.String Gender,System.Boolean Transgender,System.String Cellphone,System.String Email,System.String PreferredContactMethod,System.Int32 LocationId,System.Int32 ProviderId,System.DateTime SlotDate) 
		{
			// The full-details variant sends fourteen entries. They carry the patient's name,
			// birth date, gender fields and contact preferences, alongside the practice, device,
			// appointment type, location, provider and slot.
			Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
			{
				{ "PracticeId", PracticeId },
				{ "DeviceId", DeviceId },
				{ "AppointmentTypeId", AppointmentTypeId },
				{ "FirstName", FirstName },
				{ "LastName", LastName },
				{ "DOB", DOB },
				{ "Gender", Gender },
				{ "Transgender", Transgender },
				{ "Cellphone", Cellphone },
				{ "Email", Email },
				{ "PreferredContactMethod", PreferredContactMethod },
				{ "LocationId", LocationId },
				{ "ProviderId", ProviderId },
				{ "SlotDate", SlotDate }
			};

			// All three save methods return BookingAppointmentResponse, so their results can be
			// handled the same way.
			return Client.Execute<BookingAppointmentResponse>(
				"Booking/SaveAppointment", 
				"POST",
				hashWebRequestParams, WebExecuteType.Default
				);
		}
		/// <summary>
		/// Interface to method: SaveAppointmentByCellphone(System.String PracticeId,System.String DeviceId,System.Int32 AppointmentTypeId,System.String Cellphone,System.Int32 LocationId,System.Int32 ProviderId,System.DateTime SlotDate)
		/// </summary>
		public BookingAppointmentResponse SaveAppointmentByCellphone(System.String PracticeId,System.String DeviceId,System.Int32 AppointmentTypeId,System.String Cellphone,System.Int32 LocationId,System.Int32 ProviderId,System.DateTime SlotDate) 
		{
			// Identifies the patient by Cellphone alone. It sends the same routing keys as
			// SaveAppointment but drops the name, DOB, gender, email and contact-preference
			// entries.
			Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
			{
				{ "PracticeId", PracticeId },
				{ "DeviceId", DeviceId },
				{ "AppointmentTypeId", AppointmentTypeId },
				{ "Cellphone", Cellphone },
				{ "LocationId", LocationId },
				{ "ProviderId", ProviderId },
				{ "SlotDate", SlotDate }
			};

			return Client.Execute<BookingAppointmentResponse>(
				"Booking/SaveAppointmentByCellphone", 
				"POST",
				hashWebRequestParams, WebExecuteType.Default
				);
		}
		/// <summary>
		/// Interface to method: SaveAppointmentByPatientId(System.String PracticeId,System.String DeviceId,System.Int32 AppointmentTypeId,System.Int32 PatientId,System.Int32 LocationId,System.Int32 ProviderId,System.DateTime SlotDate)
		/// </summary>
		public BookingAppointmentResponse SaveAppointmentByPatientId(System.String PracticeId,System.String DeviceId,System.Int32 AppointmentTypeId,System.Int32 PatientId,System.Int32 LocationId,System.Int32 ProviderId,System.DateTime SlotDate) 
		{
			// Identifies the patient by PatientId instead. The remaining six keys match the
			// cellphone variant one for one.
			Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
			{
				{ "PracticeId", PracticeId },
				{ "DeviceId", DeviceId },
				{ "AppointmentTypeId", AppointmentTypeId },
				{ "PatientId", PatientId },
				{ "LocationId", LocationId },
				{ "ProviderId", ProviderId },
				{ "SlotDate", SlotDate }
			};

			return Client.Execute<BookingAppointmentResponse>(
				"Booking/SaveAppointmentByPatientId", 
				"POST",
				hashWebRequestParams, WebExecuteType.Default
				);
		}
		/// <summary>
		/// Interface to method: BlockSlot(System.String PracticeId,System.String DeviceId,System.Int32 LocationId,System.Int32 AppointmentTypeId,System.Int32 ProviderId,System.DateTime SlotDate,System.Int32 Duration)
		/// </summary>
		public BookingBlockSlotResponse BlockSlot(System.String PracticeId,System.String DeviceId,System.Int32 LocationId,System.Int32 AppointmentTypeId,System.Int32 ProviderId,System.DateTime SlotDate,System.Int32 Duration) 
		{
			// Uses the same keys as the by-provider lookup, except that SlotDate replaces
			// StartDate and Duration is added. Duration is sent as given, with no range check
			// here.
			Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
			{
				{ "PracticeId", PracticeId },
				{ "DeviceId", DeviceId },
				{ "LocationId", LocationId },
				{ "AppointmentTypeId", AppointmentTypeId },
				{ "ProviderId", ProviderId },
				{ "SlotDate", SlotDate },
				{ "Duration", Duration }
			};

			// The block result comes back as BookingBlockSlotResponse and is not linked to any
			// later save call in this class.
			return Client.Execute<BookingBlockSlotResponse>(
				"Booking/BlockSlot", 
				"POST",
				hashWebRequestParams, WebExecuteType.Default
				);
		}
		/// <summary>
		/// Interface to method: IsCreditCardSecurePayNowEnabled(System.String PracticeId)
		/// </summary>
		public CreditCardSecurePayNowEnabledResponse IsCreditCardSecurePayNowEnabled(System.String PracticeId) 
		{
			// Only PracticeId is sent; no device, location or provider is part of this check.
			Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
			{
				{ "PracticeId", PracticeId }
			};

			return Client.Execute<CreditCardSecurePayNowEnabledResponse>(
				"Booking/IsCreditCardSecurePayNowEnabled", 
				"POST",
				hashWebRequestParams, WebExecuteType.Default
				);
		}
    }
}
