/*
 * Stores one benefit entry of an insurance verification. Insert packs a verification id and
 * fifteen strings into a named-parameter dictionary, POSTs it through the inherited Client, and
 * returns the int result.
 */
namespace JaltaLio.DataAccess.Web
{
	using JaltaLio.DataAccess;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	public class PatientInsuranceBenefits : DataAccessObject, IPatientInsuranceBenefits, IDataAccessObject
	{
		public int Insert(int nPatientInsuranceVerificationId, string strBenefit, string strCoverage, string strServiceType, string strInsuranceType, string strPlanCoverageDescription, string strTimePeriod, string strAmount, string strPercent, string strQuantity, string strAuthorization, string strInPlanNetwork, string strProcedure, string strMessage, string strEntity, string strContactInfo)
		{
			// Amount, percent and quantity travel as strings, so whatever text the caller holds is
			// passed on unparsed. nPatientInsuranceVerificationId is the only int key, and every
			// other key is always sent even when its string is null.
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientInsuranceVerificationId", nPatientInsuranceVerificationId },
				{ "strBenefit", strBenefit },
				{ "strCoverage", strCoverage },
				{ "strServiceType", strServiceType },
				{ "strInsuranceType", strInsuranceType },
				{ "strPlanCoverageDescription", strPlanCoverageDescription },
				{ "strTimePeriod", strTimePeriod },
				{ "strAmount", strAmount },
				{ "strPercent", strPercent },
				{ "strQuantity", strQuantity },
				{ "strAuthorization", strAuthorization },
				{ "strInPlanNetwork", strInPlanNetwork },
				{ "strProcedure", strProcedure },
				{ "strMessage", strMessage },
				{ "strEntity", strEntity },
				{ "strContactInfo", strContactInfo }
			};
			return this.Client.Execute<int>("PatientInsuranceBenefits", "POST", dictionary, 0);
		}
	}
}
