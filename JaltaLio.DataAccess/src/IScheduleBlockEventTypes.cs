/*
 * Declares the insert of a block's event types, given as an untyped ArrayList for one block id.
 */
using System.Collections;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface IScheduleBlockEventTypes : IDataAccessObject, IDataAccessCacheObject
    {
        void Insert(int nScheduleBlockId, ArrayList lstEventTypes);
    }
}
