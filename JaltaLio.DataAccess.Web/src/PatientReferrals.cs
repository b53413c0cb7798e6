/*
 * Reads a patient's referrals as a DataSet and adds one referral through Client. Each call builds
 * a new dictionary and keeps no state.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
	#region class PatientReferrals

	public class PatientReferrals : DataAccessObject, IPatientReferrals
	{
		#region Constructors
		public PatientReferrals()
		{
		}
		#endregion

		#region Methods

		public DataSet GetByPatientForListView(int nPatientId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			return Client.GetDataSet("PatientReferrals/GetByPatientForListView", "GET", parameters);
		}

		public int Insert(int nPatientReferredId, int nPatientId, int nPatientTreatmentPlanId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// nPatientReferredId and nPatientId are both ints in adjacent positions, so swapping
			// them at the call site still compiles and sends each id under the other's key.
			parameters.Add("nPatientReferredId", nPatientReferredId);
			parameters.Add("nPatientId", nPatientId);
			parameters.Add("nPatientTreatmentPlanId", nPatientTreatmentPlanId);
			return Client.Execute<int>("PatientReferrals", "POST", parameters);
		}

		#endregion
	}

	#endregion
}
