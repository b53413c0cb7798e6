/*
 * Declares provider photo access keyed only by provider id: reading a storage id, inserting and
 * deleting.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProviderPhotos : IDataAccessObject
    {
        int GetStorageIdByProviderId(int nProviderId);
        void InsertByProviderId(int nProviderId);
        void DeleteByProviderId(int nProviderId);
    }
}
