/*
 * Declares cancel reason insert and update with a label, disabled flag, order value and template
 * id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IReasonApptCancel : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strLabel, bool bDisabled, int order, int nTemplateId);
        void Update(int nReasonApptCancelID, string strLabel, bool bDisabled, int order, int nTemplateId);
    }
}
