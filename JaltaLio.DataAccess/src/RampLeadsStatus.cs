/*
 * Lead states; New is 0, so an unset field reads as New.
 */
namespace JaltaLio.DataAccess
{
    public enum RampLeadsStatus
    {
        New = 0,
        Accepted = 1,
        Dismissed = 2
    }
}
