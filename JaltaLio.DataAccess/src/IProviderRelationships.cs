/*
 * Declares insert and update of provider relationship values, each with a string and a disabled
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProviderRelationships : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strProviderRelationship, bool bDisabled);
        void Update(int nProviderRelationshipID, string strProviderRelationship, bool bDisabled);
    }
}
