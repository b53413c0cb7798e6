namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Settings of the document views.
    /// </summary>
    public static class SettingsView
    {
        /// <summary>
        /// Where document headers come from (GlobalSettings.UseDocumentHeadersFrom); 0, what a
        /// missing or negative setting reads as, uses the default header.
        /// </summary>
        public enum EUsedBy
        {
            None = 0,
            Provider = 1,
            Facility = 2
        }
    }
}
