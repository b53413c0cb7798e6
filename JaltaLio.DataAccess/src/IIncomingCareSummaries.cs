/*
 * Handles incoming care summaries for a direct account user: list them, record who assigned one,
 * pull the message list for an address, and download one message, which returns an int.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IIncomingCareSummaries : IDataAccessObject
    {
        DataSet GetByUserForListView(int nDirectAccountUserId);
        void UpdateAssignedBy(int nIncomingCareSummaryId, int nAssignedByUserId);
        void DownloadDirectMessagesList(int nDirectAccountUserId, string strTo);
        int DownloadDirectMailMessage(int nIncomingCareSummaryId, int nExternalId);
    }
}
