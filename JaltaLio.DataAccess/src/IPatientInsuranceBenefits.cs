/*
 * Declares the insertion of one benefit line for an insurance verification. Every detail is passed
 * as a string, including amount, percent and quantity, and the call returns an int.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientInsuranceBenefits : IDataAccessObject
    {
        int Insert(int nPatientInsuranceVerificationId, string strBenefit, string strCoverage, string strServiceType, string strInsuranceType, string strPlanCoverageDescription, string strTimePeriod, string strAmount, string strPercent, string strQuantity, string strAuthorization, string strInPlanNetwork, string strProcedure, string strMessage, string strEntity, string strContactInfo);
    }
}
