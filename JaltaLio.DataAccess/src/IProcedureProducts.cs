/*
 * Declares procedure–product links: Insert takes a procedure id, while Update and Delete take the
 * link's own id. Quantities are doubles.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProcedureProducts : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nProcedureId, int productid, double nQuantity);
        void Update(int nProcedureProductId, int productid, double nQuantity);
        void Delete(int nProcedureProductId);
    }
}
