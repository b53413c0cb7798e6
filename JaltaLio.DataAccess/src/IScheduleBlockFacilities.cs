/*
 * Declares the insert of a block's facilities, given as an untyped ArrayList for one block id.
 */
using System.Collections;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface IScheduleBlockFacilities : IDataAccessObject, IDataAccessCacheObject
    {
        void Insert(int nScheduleBlockId, ArrayList lstFacilities);
    }
}
