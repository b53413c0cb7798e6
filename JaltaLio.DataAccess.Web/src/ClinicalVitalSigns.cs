/*
 * Turns vital-sign reads and writes into service calls: each method packs its arguments into a
 * string-keyed dictionary and passes it, with a route and an HTTP verb, to the Client inherited
 * from DataAccessObject. Results come back as a DataSet, a single DataRow, an int or a bool, while
 * Update and Delete return nothing. GetById, Insert, Update and Delete all use the bare
 * "ClinicalVitalSigns" route and differ only by verb. The list, chart, id and info queries and
 * WasBloodPressureTaken add a sub-path. No state is kept between calls, so the methods can be
 * called in any order.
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
	/// <summary>
	/// Declares no fields; every method reaches the service through the inherited Client.
	/// </summary>
	public class ClinicalVitalSigns : DataAccessObject, IClinicalVitalSigns
	{
		/// <summary>
		/// Unlike the chart and id queries, this one also forwards a culture code alongside the
		/// patient id.
		/// </summary>
		public DataSet GetByPatientForListView (int nPatientId, string strCultureCode)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId },
				{ "strCultureCode", strCultureCode }
			};

			return Client.GetDataSet("ClinicalVitalSigns/GetByPatientForListView", "GET", parameters); 			
		} // End GetByPatientForListView 


		public DataSet GetByPatientForChart (int nPatientId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId }
			};

			return Client.GetDataSet("ClinicalVitalSigns/GetByPatientForChart", "GET", parameters); 			
		} // End GetByPatientForChart 


		public DataSet GetByPatientId (int nPatientId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId }
			};

			return Client.GetDataSet("ClinicalVitalSigns/GetByPatientId", "GET", parameters); 			
		} // End GetByPatientId 


		/// <summary>
		/// Sends dt as its own parameter next to the patient id and culture code, so the caller
		/// chooses the reference moment.
		/// </summary>
		public DataSet GetInfoByPatientId (int nPatientId, DateTime dt, string strCultureCode)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId },
				{ "dt", dt },
				{ "strCultureCode", strCultureCode }
			};

			return Client.GetDataSet("ClinicalVitalSigns/GetInfoByPatientId", "GET", parameters); 			
		} // End GetInfoByPatientId

		/// <summary>
		/// Only the record id is sent, not the patient id, and the answer is one DataRow rather
		/// than a DataSet.
		/// </summary>
		public DataRow GetById (int nCVitalSignID)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nCVitalSignID", nCVitalSignID }
			};

			// Insert, Update and Delete use this same bare route, so the GET verb alone marks this
			// call as the read.
			return Client.GetDataRow("ClinicalVitalSigns", "GET", parameters); 			
		} // End GetById 


		/// <summary>
		/// Every measurement arrives ready-made: BMI and BSA are forwarded as given, not computed
		/// here. Height and weight are passed both as nHeight/dWeight and as dHeightCm/dWeightKg,
		/// and no conversion between them happens in this method. The returned int is whatever
		/// Execute&lt;int&gt; yields for the POST.
		/// </summary>
		public int Insert (
			int nPatientId,
			DateTime dtEntry,
			int nHeight,
			double dWeight,
			int nBPSystolic,
			int nBPDiastolic,
			int nPulse,
			int nRespiratory,
			double dTemp,
			string strTempMethod,
			double dBMI,
			double dBSA,
			double dHemoglobine,
			double dHeightCm,
			double dWeightKg,
			double dBFPercent,
			int ageYears,
			int ageInMonths,
			double head,
			double waist,
			double ph,
			int nSkinTypeId,
			double dOSPercent
		)
		{
			// Each key appears once; a repeated key in this collection initializer would make
			// Dictionary.Add throw ArgumentException before any request is built.
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId },
				{ "dtEntry", dtEntry },
				{ "nHeight", nHeight },
				{ "dWeight", dWeight },
				{ "nBPSystolic", nBPSystolic },
				{ "nBPDiastolic", nBPDiastolic },
				{ "nPulse", nPulse },
				{ "nRespiratory", nRespiratory },
				{ "dTemp", dTemp },
				{ "strTempMethod", strTempMethod },
				{ "dBMI", dBMI },
				{ "dBSA", dBSA },
				{ "dHemoglobine", dHemoglobine },
				{ "dHeightCm", dHeightCm },
				{ "dWeightKg", dWeightKg },
				{ "dBFPercent", dBFPercent },
				{ "ageYears", ageYears },
				{ "ageInMonths", ageInMonths },
				{ "head", head },
				{ "waist", waist },
				{ "ph", ph },
				{ "nSkinTypeId", nSkinTypeId },
				{ "dOSPercent", dOSPercent }
			};

			// default(WebExecuteType) passes the enum's zero value, whereas
			// ComplianceDashboardStage20142.Insert names WebExecuteType.INSERT_OR_UPDATE_OR_DELETE
			// explicitly.
			return Client.Execute<int>("ClinicalVitalSigns", "POST", parameters, default(WebExecuteType));
		} // End Insert 


		/// <summary>
		/// The patient key is spelled "iPatientID" here, not "nPatientId" as in the other methods;
		/// the key text is what is sent, not the C# parameter name.
		/// </summary>
		public bool WasBloodPressureTaken(int iPatientID, DateTime dtCheck)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>()
			{
				{"iPatientID", iPatientID},
				{ "dtCheck", dtCheck}
			};

			return Client.Execute<bool>("ClinicalVitalSigns/WasBloodPressureTaken", "GET", parameters, default(WebExecuteType)); 			
		} 


		/// <summary>
		/// Takes the same arguments as Insert plus nCVitalSignID, which picks the row to change.
		/// Every measurement field is sent on each call, whichever ones changed.
		/// </summary>
		public void Update (
			int nPatientId,
			int nCVitalSignID,
			DateTime dtEntry,
			int nHeight,
			double dWeight,
			int nBPSystolic,
			int nBPDiastolic,
			int nPulse,
			int nRespiratory,
			double dTemp,
			string strTempMethod,
			double dBMI,
			double dBSA,
			double dHemoglobine,
			double dHeightCm,
			double dWeightKg,
			double dBFPercent,
			int ageYears,
			int ageInMonths,
			double head,
			double waist,
			double ph,
			int nSkinTypeId,
			double dOSPercent
		)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId },
				{ "nCVitalSignID", nCVitalSignID },
				{ "dtEntry", dtEntry },
				{ "nHeight", nHeight },
				{ "dWeight", dWeight },
				{ "nBPSystolic", nBPSystolic },
				{ "nBPDiastolic", nBPDiastolic },
				{ "nPulse", nPulse },
				{ "nRespiratory", nRespiratory },
				{ "dTemp", dTemp },
				{ "strTempMethod", strTempMethod },
				{ "dBMI", dBMI },
				{ "dBSA", dBSA },
				{ "dHemoglobine", dHemoglobine },
				{ "dHeightCm", dHeightCm },
				{ "dWeightKg", dWeightKg },
				{ "dBFPercent", dBFPercent },
				{ "ageYears", ageYears },
				{ "ageInMonths", ageInMonths },
				{ "head", head },
				{ "waist", waist },
				{ "ph", ph },
				{ "nSkinTypeId", nSkinTypeId },
				{ "dOSPercent", dOSPercent }
			};

			Client.Execute("ClinicalVitalSigns", "PUT", parameters); 			
		} // End Update 


		/// <summary>
		/// Sends the patient id together with the record id under the DELETE verb on the shared
		/// route.
		/// </summary>
		public void Delete (int nPatientId, int nCVitalSignID)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nPatientId", nPatientId },
				{ "nCVitalSignID", nCVitalSignID }
			};

			Client.Execute("ClinicalVitalSigns", "DELETE", parameters); 			
		} // End Delete 

	}	// End ClinicalVitalSigns class
} // End JaltaLio namespace
