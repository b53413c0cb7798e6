/*
 * Declares one Insert that takes a patient id and returns an int.
 */
namespace JaltaLio.DataAccess
{
    public interface IMyJaltaLioSyncHistory : IDataAccessObject
    {
        int Insert(int nPatientId);
    }
}
