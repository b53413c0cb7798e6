/*
 * Holds one appointment record as plain settable properties with no behavior. Category, Type and
 * Location each come as an int id beside text fields, and nothing here keeps the id and text in
 * agreement.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingAppointment
	{
		public int Id { get; set; }
		public DateTime ApptDateTime { get; set; }
		public int CategoryId { get; set; }
		public string Category { get; set; }
		public int TypeId { get; set; }
		public string Type { get; set; }
		public int LocationId { get; set; }
		public string LocationCode { get; set; }
		public string LocationName { get; set; }
		public string Provider { get; set; }
		public int TreatmentPathwayId { get; set; }
		public string Status { get; set; }
	}
}
