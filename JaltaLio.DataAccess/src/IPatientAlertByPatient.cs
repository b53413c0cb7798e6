/*
 * Declares insert-or-update of a patient's alert strings for a date, and reading all alerts with
 * two tab-renamed flags.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface IPatientAlertByPatient : IDataAccessObject
    {
        void InsertUpdate(int nPatientId, DateTime dtDate, List<string> lstAlerts);
        System.Data.DataTable GetPatientAllAlerts(int nPatientId, bool bProblemsTabRenamed, bool bDiagnosisTabRenamed);
    }
}
