/*
 * SMS provider choice; the first provider is 0, so it is the default.
 */
namespace JaltaLio.DataAccess
{
    public enum SmsMessagesInterfaceType
    {
        Twilio = 0,
        Telnyx = 1
    }
}
