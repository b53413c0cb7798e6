/*
 * Declares one bulk insert of selected bills from an int-to-int dictionary.
 */
using System.Collections.Generic;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IPatientBillsWithBalanceDue : IDataAccessObject
    {
        void InsertAll(Dictionary<int, int> dirSelected);
    }
}
