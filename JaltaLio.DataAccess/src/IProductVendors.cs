/*
 * Declares linking a vendor recipient to a product. Delete is keyed by both ids, not by a link id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProductVendors : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nProductID, int nRecipientId, bool bDefault);
        void Delete(int nProductID, int nRecipientID);
    }
}
