/*
 * Sends data for a bill with an event string and reports whether a patient bill has been sent.
 */
namespace JaltaLio.DataAccess
{
    public interface IPatientCoverWell : IDataAccessObject
    {
        void SendData(int nBillId, string strEvent);

        bool IsSentByPatientBillId(int nPatientBillId);
    }
}
