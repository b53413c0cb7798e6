/*
 * Contract for online booking. It queries open appointment times for a location and type, either
 * across several providers or from a start date for one provider. It saves an appointment from
 * full patient details, from a cellphone or from an existing patient id, and blocks a slot for a
 * duration. Every call is scoped by PracticeId, and all but the secure pay-now check also pass a
 * DeviceId.
 */
using System;

namespace JaltaLio.DataAccess
{
	public interface IBooking : IDataAccessObject
	{
		BookingAvailabilityResponse GetAvailableApptTimes(string PracticeId, string DeviceId, int LocationId, int AppointmentTypeId, int[] ProviderIds);

		BookingAvailabilityByProviderResponse GetAvailableApptTimesByProvider(string PracticeId, string DeviceId, int LocationId, int AppointmentTypeId, int ProviderId, DateTime StartDate);

		BookingAppointmentResponse SaveAppointment(string PracticeId, string DeviceId, int AppointmentTypeId, string FirstName,
			string LastName, DateTime DOB, string Gender, bool Transgender, string Cellphone, string Email, string PreferredContactMethod,
			int LocationId, int ProviderId, DateTime SlotDate);

		BookingAppointmentResponse SaveAppointmentByCellphone(string PracticeId, string DeviceId, int AppointmentTypeId, string Cellphone,
			int LocationId, int ProviderId, DateTime SlotDate);

		BookingAppointmentResponse SaveAppointmentByPatientId(string PracticeId, string DeviceId, int AppointmentTypeId, int PatientId,
			int LocationId, int ProviderId, DateTime SlotDate);

		BookingBlockSlotResponse BlockSlot(string PracticeId, string DeviceId, int LocationId, int AppointmentTypeId, int ProviderId, DateTime SlotDate, int Duration);

		CreditCardSecurePayNowEnabledResponse IsCreditCardSecurePayNowEnabled(string PracticeId);
	}
}
