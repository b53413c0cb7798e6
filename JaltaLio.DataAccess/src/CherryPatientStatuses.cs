/*
 * Cherry patient status texts; FormatPatientStatus compares Pending and Inactive against the
 * upper-cased status.
 */
namespace JaltaLio.DataAccess
{
	public class CherryPatientStatuses
	{
		public const string NotApplied = "Not applied";
		public const string FetchingData = "Fetching data";
		public const string Pending = "PENDING";
		public const string Active = "ACTIVE";
		public const string Inactive = "INACTIVE";
	}
}
