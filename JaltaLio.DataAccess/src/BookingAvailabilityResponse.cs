/*
 * Booking results: open slots for each provider, slots for a single provider, and the outcomes of
 * blocking a slot or booking an appointment. Each result reports failure through an Error flag and
 * an ErrorMessage.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BookingAvailabilityResponse
	{
		/// <summary>
		/// No constructor sets the slot lists, so they are null until assigned.
		/// </summary>
		public List<BookingProviderSlots> ProviderSlots { get; set; }
		public bool Error { get; set; }
		public string ErrorMessage { get; set; }
	}

	public class BookingAvailabilityByProviderResponse
	{
		public List<DateTime> Slots { get; set; }
		public bool Error { get; set; }
		public string ErrorMessage { get; set; }
	}

	public class BookingProviderSlots
	{
		public int ProviderId { get; set; }

		public List<DateTime> Slots { get; set; }

		public bool MoreSlots { get; set; }

		public bool Error { get; set; }
		public string ErrorMessage { get; set; }
	}

	public class BookingBlockSlotResponse
	{
		public bool Error { get; set; }
		public string ErrorMessage { get; set; }
	}

	public class BookingAppointmentResponse
	{
		public bool Error { get; set; }
		public string ErrorMessage { get; set; }
		public string TelehealthLink { get; set; }
	}
}
