/*
 * Extends IDataAccessObject with GetByDate, which returns a DataSet, and with Insert and Update,
 * which both take a patient id and an entry date.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPatientPrescriptionDownloads : IDataAccessObject
    {
        DataSet GetByDate();
        void Insert(int nPatientId, System.DateTime dtEntryDate);
        void Update(int nPatientId, System.DateTime dtEntryDate);
    }
}
