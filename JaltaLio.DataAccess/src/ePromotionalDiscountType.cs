namespace JaltaLio.DataAccess
{
	/// <summary>
	/// PromotionalDiscounts.Type: a percent of the price, a flat amount, or a flat amount per unit.
	/// </summary>
	public enum ePromotionalDiscountType
	{
		Percent = 0,
		Flat = 1,
		FlatEach = 2
	}
}
