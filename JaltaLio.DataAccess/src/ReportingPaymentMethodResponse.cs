/*
 * Reporting lookup rows for payment methods, payment types, insurance plans and appointment types.
 * Each row has an id and a Disabled flag.
 */
namespace JaltaLio.DataAccess
{
	public class ReportingPaymentMethodResponse
	{
		/// <summary>
		/// Only the method and type rows carry a DisplayOrder.
		/// </summary>
		public int Id { get; set; }
		public string Method { get; set; }
		public int DisplayOrder { get; set; }
		public bool Disabled { get; set; }
	}

	public class ReportingPaymentTypeResponse
	{
		public int Id { get; set; }
		public string Type { get; set; }
		public int DisplayOrder { get; set; }
		public bool Disabled { get; set; }
	}

	public class ReportingInsurancePlanResponse
	{
		public int Id { get; set; }
		public string Company { get; set; }
		public bool Disabled { get; set; }
	}

	public class ReportingAppointmentTypesResponse
	{
		public int Id { get; set; }
		public string Type { get; set; }
		public bool Disabled { get; set; }
	}
}
