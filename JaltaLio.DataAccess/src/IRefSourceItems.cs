/*
 * Declares items under a referral source. GetById needs both source and item ids, Insert takes the
 * source id, and Update takes only the item id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IRefSourceItems : IDataAccessObject, IDataAccessCacheObject
    {
        DataRow GetById(int nRefSourceId, int nRefSourceItemId);
        int Insert(int nRefSourceId, string strItemName, int nOrderNum, bool bDisabled, int contactId, string conversation);
        void Update(int nRefSourceItemId, string strItemName, int nOrderNum, bool bDisabled, int contactId, string conversation);
    }
}
