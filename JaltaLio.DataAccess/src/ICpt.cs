/*
 * Joins IDataAccessObject and IDataAccessCacheObject, and adds GetByCTPCode, which returns a
 * single DataRow for a code string.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface ICpt : IDataAccessObject, IDataAccessCacheObject
    {
        DataRow GetByCTPCode(string strCPTCode);
    }
}
