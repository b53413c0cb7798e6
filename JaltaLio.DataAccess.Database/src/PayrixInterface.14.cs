namespace JaltaLio.DataAccess.Database
{
    internal partial class PayrixInterface : DataAccessObject
    {
    }
}
