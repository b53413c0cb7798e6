/*
 * Sends patient, prescription and refill-request calls to routes under "Prescriptions/", building
 * a name-keyed argument dictionary for each one that takes inputs. History and single-prescription
 * reads return DataSets through GET, and the most recent id comes back as an int. The download and
 * refill calls use POST. The class keeps no fields, so the calls can be made in any order.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;


namespace JaltaLio.DataAccess.Web
{
	public class Prescriptions: DataAccessObject, IPrescriptions
	{
#region Methods
		public DataSet GetHistoryByPatientId(int nPatientId, bool bShowDeleted)
		{
			var args = new Dictionary<string, object>();
            args.Add("nPatientId", nPatientId);
            args.Add("bShowDeleted", bShowDeleted);
			return Client.GetDataSet("Prescriptions/GetHistoryByPatientId", "GET", args);
		}		
		
		public int GetMostRecentIdByPatientId(int nPatientId)
		{
			var args = new Dictionary<string, object>();
            args.Add("nPatientId", nPatientId);
			return Client.Execute<int>("Prescriptions/GetMostRecentIdByPatientId", "GET", args);
		}		
		
		public DataSet GetByPrescriptionId(int nPrescriptionId)
		{
			var args = new Dictionary<string, object>();
            args.Add("nPrescriptionId", nPrescriptionId);
			return Client.GetDataSet("Prescriptions/GetByPrescriptionId", "GET", args);
		}		
		
		/// <summary>
		/// Sends the same two arguments as GetHistoryByPatientId but with POST, and reads no reply.
		/// </summary>
		public void DownloadPrescriptions(int nPatientId, bool bShowDeleted)
		{
			var args = new Dictionary<string, object>();
            args.Add("nPatientId", nPatientId);
            args.Add("bShowDeleted", bShowDeleted);
			Client.Execute("Prescriptions/DownloadPrescriptions", "POST", args);
		}		
		
		public int DownloadRefillRequest(int nPatientId, string strRefillRequestGuid)
		{
			var args = new Dictionary<string, object>();
            args.Add("nPatientId", nPatientId);
            args.Add("strRefillRequestGuid", strRefillRequestGuid);
			return Client.Execute<int>("Prescriptions/DownloadRefillRequest", "POST", args);
		}		
		
		/// <summary>
		/// This overload takes no arguments, so it posts to the separate route
		/// "DownloadRefillRequest2" and reads a bool. The two-argument overload posts to
		/// "DownloadRefillRequest" and reads an int.
		/// </summary>
		public bool DownloadRefillRequest()
		{
			return Client.Execute<bool>("Prescriptions/DownloadRefillRequest2", "POST");
		}		
		
		public void UpdateRefillRequestStatus(string strRefillRequestGuid)
		{
			var args = new Dictionary<string, object>();
            args.Add("strRefillRequestGuid", strRefillRequestGuid);
			Client.Execute("Prescriptions/UpdateRefillRequestStatus", "POST", args);
		}		

#endregion
	} // class
} // namespace
