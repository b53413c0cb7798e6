/*
 * Declares reading change history by appointment id and inserting a change, with bIsSync
 * defaulting to false.
 */
namespace JaltaLio.DataAccess
{
    public interface IPatientAppointmentChanges : IDataAccessObject
    {
        System.Data.DataSet GetByApptId(int nApptId);
        void Insert(int nApptId, bool bDeleted, string strComputerName, string strUserName, bool bIsSync = false);
    }
}
