/*
 * Kind of object a patient communication is linked to; None at 0 means no link.
 */
namespace JaltaLio.DataAccess
{
    public enum PatientCommunicationsRelatedToObjectType
    {
        None = 0,
        PatientBillReceipt = 1,
        PatientRegistration = 2,
        PatientServiceBill = 3
    }
}
