/*
 * Declares exit reason insert and update, each carrying a label and a disabled flag.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IReasonPTExit : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strLabel, bool bDisabled);
        void Update(int nReasonPtExitId, string strLabel, bool bDisabled);
    }
}
