namespace JaltaLio.DataAccess.Web.Common {
    /// <summary>
    /// How DataAccessBaseClient builds a request; the value is also stored with each trace record.
    /// Default sends a JSON call with the token (parameters in the query for GET, in the body
    /// otherwise), GetToken posts the sign-in form, Content uploads the "Request.Content" stream,
    /// and GetFromPreSignedURL reads an absolute URL as it is. The other values are the names the
    /// area classes give their calls: each is built like one of the four above.
    /// </summary>
    public enum WebExecuteType {
        Default = 0,
        GetToken = 1,
        Content = 2,
        GetFromPreSignedURL = 3,
        BLL = 4,
        Data = 5,
        ExecuteScalar = 6,
        NoFaultException = 7,
        INSERT_OR_UPDATE_OR_DELETE = 8,
        Post = 9,
        GetOne = 10,
        Secure = 11,
        Loud = 12,
        Stream = 13,
        Request = 14,
        Get = 15,
        AwsDownload = 16
    }
}
