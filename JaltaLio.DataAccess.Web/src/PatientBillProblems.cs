/*
 * Links and unlinks clinical problems on a patient bill through the inherited Client. Both methods
 * send the same bill-and-problem id pair to the bare "PatientBillProblems" route, using POST to
 * add and DELETE to remove.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
	public class PatientBillProblems : DataAccessObject, JaltaLio.DataAccess.IPatientBillProblems
	{
		public int Insert (int nPatientBillId, int nClinicalProblemId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillId", nPatientBillId },
				{ "nClinicalProblemId", nClinicalProblemId }
			};
			return Client.Execute<int> ("PatientBillProblems", "POST", parameters);
		}

		public void Delete (int nPatientBillId, int nClinicalProblemId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillId", nPatientBillId },
				{ "nClinicalProblemId", nClinicalProblemId }
			};
			Client.Execute ("PatientBillProblems", "DELETE", parameters);
		}
	}
}
