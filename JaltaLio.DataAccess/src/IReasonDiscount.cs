/*
 * Declares discount reason insert and update, each carrying only a label and a disabled flag.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IReasonDiscount : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strLabel, bool bDisabled);
        void Update(int nReasonDiscountId, string strLabel, bool bDisabled);
    }
}
