/*
 * Declares a single insert of one exception date for a block; it returns an int.
 */
using System;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface IScheduleBlockExceptions : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nScheduleBlockId, DateTime dtException);
    }
}
