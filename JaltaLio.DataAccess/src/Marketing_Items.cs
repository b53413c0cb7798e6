/*
 * Row selectors for marketing data; None at 0 is what an unset field holds.
 */
namespace JaltaLio.DataAccess
{
    public enum Marketing_Items
    {
        None = 0,
        New = 1,
        Active = 2,
        Total = 3,
        All = 4,
        ReceivedOfferedStarted = 5,
        ReceivedOffered = 6,
        Evaluation = 7,
        ODP = 8,
        ASP = 9
    }
}
