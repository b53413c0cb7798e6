namespace JaltaLio.DataAccess.Web.Common {
    /// <summary>
    /// The HTTP verbs the area classes send through DataAccessBaseClient.
    /// </summary>
    public static class HttpMethods {
        public const string GET = "GET";
        public const string POST = "POST";
        public const string PUT = "PUT";
        public const string DELETE = "DELETE";
    }
}
