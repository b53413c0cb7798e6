/*
 * Joins IDataAccessObject and IDataAccessCacheObject under one name and declares no members
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IListLabResultAbnormalFlags : IDataAccessObject, IDataAccessCacheObject
    {
    }
}
