/*
 * Converts discount type names to the integer codes 0, 1 and 2, and converts those codes back to
 * names.
 */
namespace JaltaLio.DataAccess
{
	public static class BillingDiscountTypes
	{
		private const string Percent = "Percent";
		private const string Amount = "Amount";
		private const string AmountPerItem = "AmountPerItem";

		/// <summary>
		/// Matching is exact and case-sensitive: "Percent" gives 0, while "percent", null or any
		/// other text throws.
		/// </summary>
		public static int GetJaltaLioDiscountType(string discountType)
		{
			switch (discountType)
			{
				case Percent:
					return 0;
				case Amount:
					return 1;
				case AmountPerItem:
					return 2;
				default:
					throw new System.Exception("Discount type not supported");
			}
		}

		/// <summary>
		/// Inverse of GetJaltaLioDiscountType; codes outside 0 to 2 throw.
		/// </summary>
		public static string GetBillingDiscountType(int discountType)
		{
			switch (discountType)
			{
				case 0:
					return Percent;
				case 1:
					return Amount;
				case 2:
					return AmountPerItem;
				default:
					throw new System.Exception("Discount type not supported");
			}
		}

		/// <summary>
		/// Listed in code order, so each name's index equals its integer code.
		/// </summary>
		public static string[] Values = new string[]
		{
			Percent,
			Amount,
			AmountPerItem
		};
	}
}
