/*
 * Upper-case Cherry balance status texts, compared against input that has been upper-cased.
 */
namespace JaltaLio.DataAccess
{
	public class CherryBalanceStatuses
	{
		public const string Valid = "VALID";
		public const string Invalid = "INVALID";
		public const string Pending = "PENDING";
		public const string Expired = "EXPIRED";
	}
}
