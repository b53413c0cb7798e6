/*
 * Declares bookkeeping for downloaded faxes. Rows are inserted by fax id string with a received
 * date and sender, or in bulk from a DataTable. Updates set a file name and downloaded flag or a
 * processed flag, and queries return pending or unprocessed rows.
 */
using System;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IFaxesDownload : IDataAccessObject
    {
        [TracingParameterSet(TracingParameter.CurrentFaxesDownloadId)]
        [TracingParameterReplace(TracingParameter.CurrentFaxId, "FaxId")]
        int Insert(string FaxId, DateTime ReceivedDate, string SendingFax);
        [TracingParameterReplace(TracingParameter.CurrentFaxesDownloadId, "FaxDownloadId")]
        void Update(int FaxDownloadId, string FileName, Boolean Downloaded);
        void UpdateProcessed(int nFaxDownloadId, bool bProcessed);
        DataSet GetPending();
        DataSet GetNotProcessed();
        DataSet GetNotProcessedByFaxDownloadId(int nFaxDownloadId);
        /// <summary>
        /// Takes the fax id as a string, just as Insert does.
        /// </summary>
        bool ExistsByFaxId(string nFaxId);
        /// <summary>
        /// Bulk insert from a DataTable, with no tracing attribute.
        /// </summary>
        void InsertNewFaxes(DataTable dataTable);
    }
}
