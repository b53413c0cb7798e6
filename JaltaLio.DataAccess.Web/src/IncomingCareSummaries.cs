/*
 * Forwards calls about incoming care summaries to the web service through the inherited Client,
 * and keeps no state between calls. Each method packs its arguments into a name-to-value
 * dictionary. It then passes a route under IncomingCareSummaries, an HTTP verb and that dictionary
 * to Client. The list read comes back as a DataSet, and the mail download returns an int from the
 * service.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

using TimeZoneConverter;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class IncomingCareSummaries : DataAccessObject, IIncomingCareSummaries, IDataAccessObject
	{
		#region IIncomingCareSummaries Methods
		public DataSet GetByUserForListView(int nDirectAccountUserId)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nDirectAccountUserId", nDirectAccountUserId);

			DataSet retVal = Client.GetDataSet("IncomingCareSummaries/GetByUserForListView", "GET", prms);
			return retVal;
		}

		/// <summary>
		/// PUT with both ids and no result; unlike the cached lookup classes, nothing here clears a
		/// cache after the write.
		/// </summary>
		public void UpdateAssignedBy(int nIncomingCareSummaryId,int nAssignedByUserId)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nIncomingCareSummaryId", nIncomingCareSummaryId);
			prms.Add("nAssignedByUserId", nAssignedByUserId);

			Client.Execute("IncomingCareSummaries/UpdateAssignedBy", "PUT", prms);
		}

		public void DownloadDirectMessagesList(int nDirectAccountUserId, string strTo)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nDirectAccountUserId", nDirectAccountUserId);
			prms.Add("strTo", strTo);

			Client.Execute("IncomingCareSummaries/DownloadDirectMessagesList", "POST", prms);
		}

		public int DownloadDirectMailMessage(int nIncomingCareSummaryId, int nExternalId)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nIncomingCareSummaryId", nIncomingCareSummaryId);
			prms.Add("nExternalId", nExternalId);

			// The int is whatever Client.Execute<int> returns; it is passed back unchanged and not
			// checked here.
			int retVal = Client.Execute<int>("IncomingCareSummaries/DownloadDirectMailMessage", "POST", prms);
			return retVal;
		}
		#endregion
	}
}
