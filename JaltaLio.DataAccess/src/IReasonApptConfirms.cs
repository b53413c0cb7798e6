/*
 * Declares confirmation reason insert and update with a label, disabled flag, order value and
 * color string.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IReasonApptConfirms : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strLabel, bool bDisabled, int order, string strColor);
        void Update(int nReasonApptConfirmId, string strLabel, bool bDisabled, int order, string strColor);
    }
}
