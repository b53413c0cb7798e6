/*
 * Joins IDataAccessObject and IDataAccessCacheObject, and adds Insert, which takes a type, a code
 * and a disable flag and returns an int.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IAllergyTypes : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strType, string strCode, bool bDisable);
    }
}
