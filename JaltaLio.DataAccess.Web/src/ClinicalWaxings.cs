/*
 * Maps waxing-note records onto service calls. Each method builds a parameter dictionary and hands
 * it, with a route and a verb, to the inherited Client. Records are identified by nCWaxingID:
 * Insert returns an int from the POST, and Update and Delete send the patient id together with
 * that record id. GetLastIdByPatientId returns an int through Execute<int> on its own sub-route,
 * unlike the DataSet and DataRow reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;
using System.Runtime.CompilerServices;



#pragma warning disable CS1591

namespace JaltaLio.DataAccess.Web
{
	public class ClinicalWaxings : DataAccessObject, IClinicalWaxings
	{
		public DataSet GetByPatientForListView (int nPatientId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId }
			};

			return Client.GetDataSet("ClinicalWaxings/GetByPatientForListView", "GET", parameters); 			
		} // End GetByPatientForListView 


		/// <summary>
		/// The int comes straight from Execute&lt;int&gt;; this method adds no checking of its own.
		/// </summary>
		public int GetLastIdByPatientId (int nPatientId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId }
			};

			return Client.Execute<int>("ClinicalWaxings/GetLastIdByPatientId", "GET", parameters, default(WebExecuteType)); 			
		} // End GetLastIdByPatientId 


		/// <summary>
		/// Sends only nCWaxingID on the bare route; GET is what separates this call from the POST,
		/// PUT and DELETE on the same path.
		/// </summary>
		public DataRow GetById (int nCWaxingID)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nCWaxingID", nCWaxingID }
			};

			return Client.GetDataRow("ClinicalWaxings", "GET", parameters); 			
		} // End GetById 


		/// <summary>
		/// The free-text areas and comments are forwarded exactly as given, with no trimming or
		/// null handling here.
		/// </summary>
		public int Insert (int nPatientId, DateTime dtEntry, string strAreasOfFocus, string strComments)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId },
				{ "dtEntry", dtEntry },
				{ "strAreasOfFocus", strAreasOfFocus },
				{ "strComments", strComments }
			};

			return Client.Execute<int>("ClinicalWaxings", "POST", parameters, default(WebExecuteType));
		} // End Insert 


		/// <summary>
		/// Takes the same fields as Insert plus nCWaxingID, which names the record to change.
		/// </summary>
		public void Update (int nPatientId, int nCWaxingID, DateTime dtEntry, string strAreasOfFocus, string strComments)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId },
				{ "nCWaxingID", nCWaxingID },
				{ "dtEntry", dtEntry },
				{ "strAreasOfFocus", strAreasOfFocus },
				{ "strComments", strComments }
			};

			Client.Execute("ClinicalWaxings", "PUT", parameters); 			
		} // End Update 


		public void Delete (int nPatientId, int nCWaxingID)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId },
				{ "nCWaxingID", nCWaxingID }
			};

			Client.Execute("ClinicalWaxings", "DELETE", parameters); 			
		} // End Delete 

	}	// End ClinicalWaxings class
} // End JaltaLio namespace
