namespace JaltaLio.DataAccess.TeamManagement
{
	/// <summary>
	/// UserCommissions.Category: what a commission rule pays on.
	/// </summary>
	public enum CommissionCategory
	{
		Services,
		Products,
		Memberships,
		Gift_Cards
	}
}
