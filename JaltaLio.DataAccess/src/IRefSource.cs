/*
 * Declares reading a referral source by id, plus insert and update with label, description,
 * referral type and disabled flag.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IRefSource : IDataAccessObject, IDataAccessCacheObject
    {
        DataRow GetById(int nRefSourceId);
        int Insert(string strLabel, string strDesc, int nReferralType, bool bDisabled);
        void Update(int nRefSourceId, string strLabel, string strDesc, int nReferralType, bool bDisabled);
    }
}
