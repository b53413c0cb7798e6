/*
 * Names of the Walnut request kinds as string constants: two token requests, two provider lookups,
 * and creating, fetching, voiding and refunding a bill.
 */
namespace JaltaLio.DataAccess
{
	public class WalnutRequestTypes
	{
		public const string GetJaltaLioToken = "GetJaltaLioToken";
		public const string GetPracticeToken = "GetPracticeToken";
		public const string GetProviderByPublicKey = "GetProviderByPublicKey";
		public const string GetProviderById = "GetProviderById";
		public const string CreateBill = "CreateBill";
		public const string FetchBill = "FetchBill";
		public const string VoidBill = "VoidBill";
		public const string RefundBill = "RefundBill";

		public WalnutRequestTypes()
		{
		}
	}
}
