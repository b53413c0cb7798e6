/*
 * Declares adding a sales package to a procedure and deleting that link by its own id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProcedureSalesPackages : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nProcedureId, int nsalesPackageId);
        void Delete(int nProcedureSalesPackageId);
    }
}
