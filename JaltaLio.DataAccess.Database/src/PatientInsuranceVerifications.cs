using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// This class defines patient insurance verification methods.
    /// </summary>
    public class PatientInsuranceVerifications : DataAccessObject, IPatientInsuranceVerifications
    {
        #region GetById
        /// <summary>
        /// Return a patient insurance verification by its identifier.
        /// </summary>
        /// <param name="PatientInsuranceVerificationId">Patient insurance verification identifier.</param>
        /// <returns>Data row.</returns>
        public DataRow GetById(int PatientInsuranceVerificationId)
        {
            // Request and Response are read by name from this row, so both columns must stay in
            // the table.
            string strSql = "SELECT * FROM PatientInsuranceVerifications WHERE PatientInsuranceVerificationId = ?PatientInsuranceVerificationId";
            Dictionary<string, object> oParams = new Dictionary<string, object>()
            {
                { "?PatientInsuranceVerificationId", PatientInsuranceVerificationId }
            };

            // The caller must handle an id that matches no row. GetRequestById and GetResponseById
            // test this result for null for that case.
            return Client.GetDataRow(strSql, oParams);
        }
        #endregion

        #region GetRequestById
        /// <summary>
        /// Return the patient insurance verification Request by its identifier.
        /// </summary>
        /// <param name="PatientInsuranceVerificationId">Patient insurance verification identifier.</param>
        /// <returns>Data string.</returns>
        public string GetRequestById(int PatientInsuranceVerificationId)
        {
            var oData = GetById(PatientInsuranceVerificationId);
            // A missing verification yields an empty string rather than null. Convert.ToString
            // also turns a DBNull column into an empty string, so callers cannot tell "no row"
            // from "no stored request".
            if (oData != null)
                return Convert.ToString(oData["Request"]);
            else
                return string.Empty;
        }
        #endregion

        #region GetResponseById
        /// <summary>
        /// Return the patient insurance verification Response by its identifier.
        /// </summary>
        /// <param name="PatientInsuranceVerificationId">Patient insurance verification identifier.</param>
        /// <returns>Data string.</returns>
        public string GetResponseById(int PatientInsuranceVerificationId)
        {
            var oData = GetById(PatientInsuranceVerificationId);
            if (oData != null)
                return Convert.ToString(oData["Response"]);
            else
                return string.Empty;
        }
        #endregion

        #region Insert
        /// <summary>
        /// Register a new patient insurance verification.
        /// </summary>
        /// <param name="Request">Request.</param>
        /// <param name="Response">Response.</param>
        /// <returns>Patient insurance verification identifier.</returns>
        public int Insert(string Request, string Response)
        {
            // The user and the timestamp come from the logged-in session and the database clock,
            // not from the caller. Result and ErrorMessage are left unset here and are filled in
            // later by Update.
            string strSql = "INSERT INTO PatientInsuranceVerifications(UserId, VerificationDate, Request, Response) VALUES (?UserId, NOW(), ?Request, ?Response)";
            Dictionary<string, object> oParams = new Dictionary<string, object>()
            {
                { "?UserId", Client.LoggedUserId }, 
                { "?Request", Request }, 
                { "?Response", Response } 
            };

            // The returned id must be kept by the caller, because both Update and the benefit
            // inserts key on it.
            return Client.Execute(strSql, oParams);   
        }
        #endregion

        #region Update
        /// <summary>
        /// Updates a patient insurance verification.
        /// </summary>
        /// <param name="PatientInsuranceVerificationId">Patient insurance verification identifier.</param>
        /// <param name="Result">Result.</param>
        /// <param name="ErrorMessage">Error message.</param>
        public void Update(int PatientInsuranceVerificationId, string Result, string ErrorMessage)
        {
            // Only Result and ErrorMessage change; the stored request, response, user and date are
            // never overwritten. An unknown id updates no rows and raises nothing.
            string strSql = "UPDATE PatientInsuranceVerifications SET Result = ?Result, ErrorMessage = ?ErrorMessage WHERE PatientInsuranceVerificationId = ?PatientInsuranceVerificationId";
            Dictionary<string, object> oParams = new Dictionary<string, object>()
            {
                { "?Result", Result }, 
                { "?ErrorMessage", ErrorMessage }, 
                { "?PatientInsuranceVerificationId", PatientInsuranceVerificationId } 
            };

            Client.Execute(strSql, oParams);
        }
        #endregion
    }
}
