/*
 * Third-party services known to the code: one member, valued 1, with no 0 member.
 */
namespace JaltaLio.DataAccess
{
    public enum ThirdParties
    {
        GoToMeeting = 1
    }
}
