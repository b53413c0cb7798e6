namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Products.ProductType values. Clinical product lists leave out 3, the educational handouts.
	/// </summary>
	public enum ProductType
	{
		Implants = 1,
		TissueExpanders = 2,
		EducationalMaterials = 3,
		Products = 4
	}
}
