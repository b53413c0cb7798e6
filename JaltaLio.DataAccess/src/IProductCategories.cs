/*
 * Declares insert and update of product categories, each carrying only a name and a disabled flag.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProductCategories : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strName, bool bDisabled);
        void Update(int nProductCategoryId, string strName, bool bDisabled);
    }
}
