/*
 * Extends IDataAccessObject with one method, GetIdsById, which returns an int array for two int
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IAllergiesFromPrescribeService : IDataAccessObject
    {
        int[] GetIdsById(int nLastAllergyId, int maxItems);
    }
}
