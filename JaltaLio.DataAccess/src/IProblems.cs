/*
 * Joins IDataAccessObject and IDataAccessCacheObject and adds insert, conditional insert, update
 * and delete operations.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProblems : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strProblem, string strICD9, string strSnomed, string strLOINC, bool bDisabled, bool bClinicalReminder, int nRemindeUserId, int RemindedTime, int RemindedInterval, bool bSyncToMPN, int nDiagCodeIcdVersion);
        /// <summary>
        /// Takes only the problem text and returns an int, unlike Insert, which needs the full
        /// field list.
        /// </summary>
        int InsertIfNotExists(string strProblem);
        /// <summary>
        /// Takes the same fields in the same order as Insert, with nProblemID added in front.
        /// </summary>
        void Update(int nProblemID, string strProblem, string strICD9, string strSnomed, string strLOINC, bool bDisabled, bool bClinicalReminder, int nRemindeUserId, int RemindedTime, int RemindedInterval, bool bSyncToMPN, int nDiagCodeIcdVersion);
        void Delete(int nProblemId);
    }
}
