namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Category object ids of the form templates in the Sources snippet category.
    /// </summary>
    public enum SnippetSource
    {
        Prescriptions = 1,
        Orders = 2
    }
}
