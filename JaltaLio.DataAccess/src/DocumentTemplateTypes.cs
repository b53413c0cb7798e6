namespace JaltaLio.DataAccess
{
	/// <summary>
	/// DocumentTemplates.TemplateType values; 2 is the clinical document template.
	/// </summary>
	public enum DocumentTemplateTypes
	{
		Document = 2,
		SyncToMyJaltaLio = 14
	}
}
