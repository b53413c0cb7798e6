/*
 * Declares plan cancel reason insert and update, each carrying a label and a disabled flag.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IReasonPlanCancel : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strLabel, bool bDisabled);
        void Update(int nReasonPlanCancelId, string strLabel, bool bDisabled);
    }
}
