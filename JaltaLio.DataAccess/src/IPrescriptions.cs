/*
 * Extends IDataAccessObject with prescription history and lookup queries, a download call per
 * patient, refill request downloads and a refill status update.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPrescriptions : IDataAccessObject
    {
        DataSet GetHistoryByPatientId(int nPatientId, bool bShowDeleted);
        int GetMostRecentIdByPatientId(int nPatientId);
        DataSet GetByPrescriptionId(int nPrescriptionId);
        void DownloadPrescriptions(int nPatientId, bool bShowDeleted);
        /// <summary>
        /// DownloadRefillRequest is overloaded: this form takes a patient id and a refill guid
        /// string and returns an int, while the one below takes nothing and returns bool.
        /// </summary>
        int DownloadRefillRequest(int nPatientId, string strRefillRequestGuid);
        bool DownloadRefillRequest();
        void UpdateRefillRequestStatus(string strRefillRequestGuid);
    }
}
