/*
 * Stores and reads the benefit rows that belong to one patient insurance verification. Insert
 * writes one row from sixteen values and binds each one as a named parameter through the inherited
 * Client. The list-view query reads back every row that carries a given verification identifier.
 * The verification identifier is the only value the two methods share, so rows written by Insert
 * are found again by passing that same identifier to the query.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// This class defines methods for handle patient insurance VOB benefits.
    /// </summary>
    public class PatientInsuranceBenefits : DataAccessObject, IPatientInsuranceBenefits
    {
        #region Insert
        /// <summary>
        /// Register a new patient insurance benefit.
        /// </summary>
        /// <param name="nPatientInsuranceVerificationId">Patient insurance verification identifier.</param>
        /// <param name="strBenefit">Benefit.</param>
        /// <param name="strCoverage">Coverage.</param>
        /// <param name="strServiceType">Service type.</param>
        /// <param name="strInsuranceType">Insurance type.</param>
        /// <param name="strPlanCoverageDescription">Plan coverage description.</param>
        /// <param name="strTimePeriod">Time period.</param>
        /// <param name="strAmount">Amount.</param>
        /// <param name="strPercent">Percent.</param>
        /// <param name="strQuantity">Quantity.</param>
        /// <param name="strAuthorization">Authorization.</param>
        /// <param name="strInPlanNetwork">In plan network.</param>
        /// <param name="strProcedure">Procedure.</param>
        /// <param name="strMessage">Message.</param>
        /// <param name="strEntity">Entity.</param>
        /// <param name="strContactInfo">Contact info.</param>
        /// <returns>Patient insurance benefit identifier.</returns>
        public int Insert(int nPatientInsuranceVerificationId, string strBenefit, string strCoverage, 
            string strServiceType, string strInsuranceType, string strPlanCoverageDescription, 
            string strTimePeriod, string strAmount, string strPercent, string strQuantity, string strAuthorization,
            string strInPlanNetwork, string strProcedure, string strMessage, string strEntity, string strContactInfo)
        {
            // Procedure is a reserved word in SQL, so the column is qualified with its table name
            // here, while the read query quotes it with backticks; an unqualified name would break
            // parsing.
            string strSql = @"INSERT INTO PatientInsuranceBenefits(PatientInsuranceVerificationId, Benefit,
                Coverage, ServiceType, InsuranceType, PlanCoverageDescription, TimePeriod, Amount, Percent, 
                Quantity, Authorization,InPlanNetwork,PatientInsuranceBenefits.Procedure,Message,Entity,ContactInfo) 
                VALUES (?PatientInsuranceVerificationId, ?Benefit, ?Coverage, ?ServiceType, ?InsuranceType, 
                ?PlanCoverageDescription, ?TimePeriod, ?Amount, ?Percent, ?Quantity, ?Authorization,
                ?InPlanNetwork,?Procedure,?Message,?Entity,?ContactInfo)";
            // Each key must match its placeholder in the SQL exactly, including the leading
            // question mark. A key that does not match leaves its placeholder unbound. Since
            // binding is by name, the order of entries does not matter.
            Dictionary<string, object> oParams = new Dictionary<string, object>()
            {
                { "?PatientInsuranceVerificationId", nPatientInsuranceVerificationId },
                { "?Benefit", strBenefit},
                { "?Coverage", strCoverage },
                { "?ServiceType", strServiceType},
                { "?InsuranceType", strInsuranceType},
                { "?PlanCoverageDescription", strPlanCoverageDescription},
                { "?TimePeriod", strTimePeriod},
                { "?Amount", strAmount},
                { "?Percent", strPercent},
                { "?Quantity", strQuantity},
                { "?Authorization", strAuthorization},
                {"?InPlanNetwork",strInPlanNetwork},
                {"?Procedure",strProcedure },
                {"?Message",strMessage },
                {"?Entity",strEntity},
                {"?ContactInfo",strContactInfo }
            };
            // The value from Client.Execute is returned unchanged as this method's result.
            return Client.Execute(strSql, oParams);
        }
        #endregion

        #region GetByPatientInsuranceVerificationForListView
        /// <summary>
        /// Return the benefits of a patient insurance verification.
        /// </summary>
        /// <param name="nPatientInsuranceVerificationId">Patient insurance verification identifier.</param>
        /// <returns>Data table.</returns>
        public DataTable GetByPatientInsuranceVerificationForListView(int nPatientInsuranceVerificationId)
        {
            // The parent PatientInsuranceVerificationId is left out of the column list because
            // every returned row shares the value passed in. PatientInsuranceBenefitId is kept so
            // each list row can still be told apart.
            string strSql = @"
                SELECT 
	                PatientInsuranceBenefitId, Benefit, Coverage, ServiceType, InsuranceType, PlanCoverageDescription, TimePeriod, 
                    Amount, Percent, Quantity, Authorization,InPlanNetwork,`Procedure`,Message,Entity,ContactInfo
                FROM PatientInsuranceBenefits 
                WHERE PatientInsuranceVerificationId = ?PatientInsuranceVerificationId";
            // The verification identifier is the only filter, so all benefits recorded for that
            // verification come back together.
            Dictionary<string, object> oParams = new Dictionary<string, object>()
            {
                { "?PatientInsuranceVerificationId", nPatientInsuranceVerificationId }
            };

            // The query has no ORDER BY clause, so rows come back in whatever order the database
            // returns them.
            return Client.GetDataTable(strSql, oParams);
        }
        #endregion
    }
}
