/*
 * Payment method keys and their display labels.
 */
namespace JaltaLio.DataAccess
{
	public static class BillingPaymentMethods
	{
		public const string Credit = "Credit";
		public const string PayrixCardOnFile = "PayrixCardOnFile";
		public const string CreditCard = "CreditCard";
		public const string PayrixCardInHand = "PayrixCardInHand";
		public const string Cash = "Cash";
		public const string Check = "Check";
		public const string Other = "Other";
		public const string WriteOff = "Write-Off";

		/// <summary>
		/// CreditCard and PayrixCardInHand both give "Card", while Cash, Check and Other return
		/// their own key. "Write-Off" becomes "Write Off / Adjustment", and a null or unknown key
		/// throws.
		/// </summary>
		public static string GetLabel(string paymentMethod)
		{
			switch (paymentMethod)
			{
				case Credit:
					return "Account Credit";
				case PayrixCardOnFile:
					return "Card on File";
				case CreditCard:
					return "Card";
				case PayrixCardInHand:
					return "Card";
				case Cash:
					return Cash;
				case Check:
					return Check;
				case Other:
					return Other;
				case WriteOff:
					return "Write Off / Adjustment";
				default:
					throw new System.Exception("Payment method not supported");
			}
		}

		/// <summary>
		/// All eight keys, in the same order as the GetLabel cases.
		/// </summary>
		public static string[] Values = new string[]
		{
			Credit,
			PayrixCardOnFile,
			CreditCard,
			PayrixCardInHand,
			Cash,
			Check,
			Other,
			WriteOff
		};
	}
}
