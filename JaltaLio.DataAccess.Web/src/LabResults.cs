/*
 * Reads and writes lab results through the inherited Client. List and grid reads return DataSets,
 * GetById returns one DataRow, and GetByRequisition returns an int. Writes go to the LabResults
 * route with POST, PUT or DELETE, plus a separate route that marks a result viewed. The class is
 * not a cache object, and no write here clears a cache.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

using TimeZoneConverter;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class LabResults : DataAccessObject, ILabResults, IDataAccessObject
	{
		#region ILabResults Methods
		public DataSet GetForListView()
		{			
			// No filters are taken, so null is passed in place of a parameter dictionary.
			Dictionary<string, object> prms = null;

			DataSet retVal = Client.GetDataSet("LabResults/GetForListView", "GET", prms);
			return retVal;
		}

		public DataSet GetByPatientForUltraGrid(int nPatientId)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nPatientId", nPatientId);

			DataSet retVal = Client.GetDataSet("LabResults/GetByPatientForUltraGrid", "GET", prms);
			return retVal;
		}

		public DataRow GetById(int nLabResultId)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nLabResultId", nLabResultId);

			// Uses the bare LabResults route with GET and Client.GetDataRow, so one row comes back
			// rather than a DataSet.
			DataRow retVal = Client.GetDataRow("LabResults", "GET", prms);
			return retVal;
		}

		public int GetByRequisition(string strRequisition)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("strRequisition", strRequisition);

			// Looks up by requisition text and returns the int from Execute<int> unchanged;
			// nothing here handles a missing match.
			int retVal = Client.Execute<int>("LabResults/GetByRequisition", "GET", prms);
			return retVal;
		}

		/// <summary>
		/// The three DateTime values are added boxed as DateTime and are not formatted to strings
		/// here; the new row's int id is returned from Execute&lt;int&gt;.
		/// </summary>
		public int Insert
			(
			int nPatientId,
			string strSpecimen,
			string strRequisition,
			DateTime dtCollected,
			DateTime dtReceived,
			DateTime dtReported,
			string strOrderPhysician,
			string strLaboratory,
			int nLaboratoryId,
			int nPlaceofServiceId,
			int nSpecimenTypeId,
			int nSpecimenRejectionReasonId,
			int nSpecimenConditionId,
			int nOrderPhysicianId,
			string strNotes,
			int iRead,
			int iDeletedFromTaskList
			)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nPatientId", nPatientId);
			prms.Add("strSpecimen", strSpecimen);
			prms.Add("strRequisition", strRequisition);
			prms.Add("dtCollected", dtCollected);
			prms.Add("dtReceived", dtReceived);
			prms.Add("dtReported", dtReported);
			prms.Add("strOrderPhysician", strOrderPhysician);
			prms.Add("strLaboratory", strLaboratory);
			prms.Add("nLaboratoryId", nLaboratoryId);
			prms.Add("nPlaceofServiceId", nPlaceofServiceId);
			prms.Add("nSpecimenTypeId", nSpecimenTypeId);
			prms.Add("nSpecimenRejectionReasonId", nSpecimenRejectionReasonId);
			prms.Add("nSpecimenConditionId", nSpecimenConditionId);
			prms.Add("nOrderPhysicianId", nOrderPhysicianId);
			prms.Add("strNotes", strNotes);
			prms.Add("?Read", iRead);
			prms.Add("?DeletedFromTaskList", iDeletedFromTaskList);

			int retVal = Client.Execute<int>("LabResults", "POST", prms);
			return retVal;
		}

		/// <summary>
		/// Update sends the same fields as Insert, adds nLabResultId and leaves out the read and
		/// task-list flags, so those flags are not part of this request.
		/// </summary>
		public void Update
			(
			int nLabResultId,
			int nPatientId,
			string strSpecimen,
			string strRequisition,
			DateTime dtCollected,
			DateTime dtReceived,
			DateTime dtReported,
			string strOrderPhysician,
			string strLaboratory,
			int nLaboratoryId,
			int nPlaceofServiceId,
			int nSpecimenTypeId,
			int nSpecimenRejectionReasonId,
			int nSpecimenConditionId,
			int nOrderPhysicianId,
			string strNotes
			)
		{			
			// Keys are added in a different order than in Insert, with nLabResultId in the middle;
			// the order of Add calls does not change which value a key holds.
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("strSpecimen", strSpecimen);
			prms.Add("nPatientId", nPatientId);
			prms.Add("strRequisition", strRequisition);
			prms.Add("dtCollected", dtCollected);
			prms.Add("dtReceived", dtReceived);
			prms.Add("dtReported", dtReported);
			prms.Add("strOrderPhysician", strOrderPhysician);
			prms.Add("strLaboratory", strLaboratory);
			prms.Add("nLabResultId", nLabResultId);
			prms.Add("nLaboratoryId", nLaboratoryId);
			prms.Add("nPlaceofServiceId", nPlaceofServiceId);
			prms.Add("nSpecimenTypeId", nSpecimenTypeId);
			prms.Add("nSpecimenRejectionReasonId", nSpecimenRejectionReasonId);
			prms.Add("nSpecimenConditionId", nSpecimenConditionId);
			prms.Add("nOrderPhysicianId", nOrderPhysicianId);
			prms.Add("strNotes", strNotes);

			Client.Execute("LabResults", "PUT", prms);
		}

		/// <summary>
		/// Only the id is sent, to its own route with PUT; Update sends no read flag, so marking a
		/// result as viewed goes through this call instead.
		/// </summary>
		public void UpdateAsViewed(int nLabResultId)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nLabResultId", nLabResultId);

			Client.Execute("LabResults/UpdateAsViewed", "PUT", prms);
		}

		/// <summary>
		/// DELETE sends the patient id alongside the result id, so callers must supply both.
		/// </summary>
		public void Delete(int nLabResultId,int nPatientId)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nLabResultId", nLabResultId);
			prms.Add("nPatientId", nPatientId);

			Client.Execute("LabResults", "DELETE", prms);
		}
		#endregion
	}
}
