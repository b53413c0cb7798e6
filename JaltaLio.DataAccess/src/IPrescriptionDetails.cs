/*
 * Extends IDataAccessObject with UpdateProvider, whose arguments come new provider first and old
 * second, and with GetPrescribedMedications.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPrescriptionDetails : IDataAccessObject
    {
        void UpdateProvider(string strNewProvider, string strOldProvider);
        DataSet GetPrescribedMedications();
    }
}
