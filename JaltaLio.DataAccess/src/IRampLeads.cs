/*
 * Declares lead access: checking for new leads and getting the last new id, date-ranged grid reads
 * filtered by three status flags, selecting a lead with a computer name, and marking, dismissing,
 * accepting or accepting and merging into a patient.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IRampLeads : IDataAccessObject
    {
        bool AreThereNew();
        int GetLastNewId();
        DataSet GetForUltraGrid(DateTime dtStartDate, DateTime dtEndDate, bool bIncludeNew, bool bIncludeAccept, bool bIncludeDismissed);
        DataSet GetPatientsToAcceptLeadById(int nId);
        DataTable GetForRamp();
        DataRow SelectById(int nId, string strComputer);
        void UpdateAsNotOpenedByLoggedUserAndComputer(int nId, string strComputer);
        /// <summary>
        /// MarkAsNew and Dismiss take arrays of ids, unlike the single-id accept calls.
        /// </summary>
        void MarkAsNew(int[] nIds);
        void Dismiss(int[] nIds);
        void AcceptById(int nId, string strComputerName, string strUserName);
        void AcceptAndMerge(int nId, int nPatientId, string strComputerName, string strUserName);
    }
}
