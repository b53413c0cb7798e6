namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Names and values the area classes share: cached table names, column names, and the
    /// external document id that is exempt from the uniqueness check.
    /// </summary>
    public static class Constant
    {
        public static class Tables
        {
            public const string Nurses = "Nurses";
            public const string Occupation = "Occupation";
        }

        public static class Columns
        {
            public const string FirstName = "FirstName";
            public const string LastName = "LastName";
        }

        public static class ClinicalDocument
        {
            /// <summary>
            /// An ExternalDocId of this value, like 0, is not checked for an existing document.
            /// </summary>
            public const int ExternalDocIdMustUnique = -1;
        }
    }
}
