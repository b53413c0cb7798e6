/*
 * Declares saving a list of appointment resource ids for one user.
 */
namespace JaltaLio.DataAccess
{
    using System.Collections.Generic;

    public interface IUserSyncAppointmentResources : IDataAccessObject, IDataAccessCacheObject
    {
        void Insert(int nUserId, List<int> nResourceIds);


    }
}
