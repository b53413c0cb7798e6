/*
 * Declares two calls for a package's types: InsertTypes takes an untyped ArrayList, and
 * ValidateSalesPackageTypes takes a List<int> of ids and returns a string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface ISalesPackagesTypes : IDataAccessObject, IDataAccessCacheObject
    {
        void InsertTypes(int nSalesPackageId, ArrayList aList);
        String ValidateSalesPackageTypes(int nSalesPackageId, List<int> listNewSalesPackageTypesIds);

    }
}
