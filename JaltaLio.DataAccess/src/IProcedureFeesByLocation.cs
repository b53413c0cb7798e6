/*
 * Declares inserting a procedure fee for a provider and location, and a Delete that takes only a
 * procedure id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProcedureFeesByLocation : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nProcedureID, int intProviderID, int intLocationID, double dblFeeToPatient, bool bTax, bool bDisabled, double dblHours);
        void Delete(int nProcedureID);
    }
}
