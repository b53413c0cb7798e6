/*
 * Declares a list view of a package's products and deletion by package id.
 */
using System.Collections.Generic;
using System.Data;
namespace JaltaLio.DataAccess
{
    public interface IPackageProducts : IDataAccessObject, IDataAccessCacheObject
    {
        System.Data.DataSet GetForListView(int nPackageId);
        void DeleteByPackageId(int nPackageID);
    }
}
