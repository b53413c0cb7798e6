/*
 * Declares the insert of a block's appointment resources, given as an untyped ArrayList for one
 * block id.
 */
using System.Collections;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface IScheduleBlockApptResources : IDataAccessObject, IDataAccessCacheObject
    {
        void Insert(int nScheduleBlockId, ArrayList lstResources);
    }
}
