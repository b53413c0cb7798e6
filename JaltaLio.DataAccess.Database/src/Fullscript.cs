/*
 * Links a practice user to a remote clinic account by storing an access token, its expiry and a
 * refresh token, then uses those tokens for remote calls made through Client.FullscriptInterface.
 * Authorization exchanges an access code for tokens and looks up the clinic. It then revokes any
 * token rows for that clinic held by other practices, upserts the user's row and writes the
 * tokens. Later calls obtain a token through GetAccessToken, which refreshes and persists the
 * tokens when they are close to expiry. GetTreatmentPlanLink gathers local patient details, reuses
 * or records the local-to-remote patient mapping and returns the link URL.
 */
#region Using

using System;
using System.Data;

#endregion

namespace JaltaLio.DataAccess.Database
{
    public class Fullscript : DataAccessObject, IFullscript
    {
        /// <summary>
        /// Wraps the two URLs from the remote interface in one DataRow tagged "Result", with
        /// AuthorizationCodesUrl and TreatmentsUrl columns.
        /// </summary>
        public DataRow GetAuthorizationUrls()
        {
            Client.FullscriptInterface.GetAuthorizationUrls(out var authorizationCodesUrl, out var treatmentsUrl);
            return new { AuthorizationCodesUrl = authorizationCodesUrl, TreatmentsUrl = treatmentsUrl }.ToDataRow("Result");
        }

        public DataRow AuthorizeByLoggedUserId(string strAccessCode)
        {
            return AuthorizeByUserId(Client.LoggedUserId, strAccessCode);
        }

        /// <summary>
        /// Order matters here: GetClinic needs the access token that CreateToken returns, and the
        /// clinic id it yields drives both the cross-practice revocation and the stored row. The
        /// row is always written under Client.LoggedPracticeId, whatever practice the user belongs
        /// to.
        /// </summary>
        public DataRow AuthorizeByUserId(int nUserId, string strAccessCode)
        {
            Client.FullscriptInterface.CreateToken(strAccessCode, out string accessToken, out DateTime accessTokenExpiration, out string refreshToken);
            Client.FullscriptInterface.GetClinic(accessToken, out string clinicId, out string name);

            // Rows in any other practice that reference this clinic id are revoked and deleted
            // before the logged practice's row is stored.
            var dtRows = Client.FullscriptTokens.GetByFullscriptClinicIdAndNotInPractice(clinicId, Client.LoggedPracticeId);
            if (dtRows != null)
            {
                if (dtRows.Rows.Count > 0)
                {
                    foreach (DataRow drRow in dtRows.Rows)
                    {
                        // Each revoke may first refresh that row's token through GetAccessToken.
                        // An error other than invalid_grant propagates and ends this method before
                        // the new tokens are saved.
                        RevokeByPracticeIdAndUserId(Convert.ToInt32(drRow["PracticeId"]), Convert.ToInt32(drRow["UserId"]));
                    }
                }
            }

            // A value of zero or less means the practice and user have no row yet. Insert leaves
            // the token columns unset, so UpdateTokens must follow; it matches by practice and
            // user and therefore finds the row whether it was inserted or updated.
            int nId = Client.FullscriptTokens.GetIdByUserId(Client.LoggedPracticeId, nUserId);
            if (nId <= 0)
            {
                Client.FullscriptTokens.Insert(Client.LoggedPracticeId, nUserId, name, clinicId);
            }
            else
            {
                Client.FullscriptTokens.Update(nId, Client.LoggedPracticeId, nUserId, name, clinicId);
            }
            Client.FullscriptTokens.UpdateTokens(Client.LoggedPracticeId, nUserId, accessToken, accessTokenExpiration, refreshToken);

            return new { Name = name, FullscriptClinicId = clinicId }.ToDataRow("Result");
        }

        public void RevokeByLoggedUserId()
        {
            RevokeByUserId(Client.LoggedUserId);
        }

        public void RevokeByUserId(int nUserId)
        {
            RevokeByPracticeIdAndUserId(Client.LoggedPracticeId, nUserId);
        }
        /// <summary>
        /// The remote revoke runs before the local delete. If the remote service rejects the grant
        /// (message starting "invalid_grant"), the row is still deleted. Other errors leave the row
        /// in place, including "Practitioner not found" and "Practitioner refresh token is empty"
        /// from GetAccessToken.
        /// </summary>
        public void RevokeByPracticeIdAndUserId(int nPracticeId, int nUserId)
        {
            try
            {
                string accessToken = GetAccessToken(nPracticeId, nUserId);
                Client.FullscriptInterface.RevokeToken(accessToken);
            }
            catch (Exception exc)
            {
                if (!exc.Message.StartsWith("invalid_grant"))
                {
                    throw;
                }
            }
            Client.FullscriptTokens.Delete(nPracticeId, nUserId);
        }

        /// <summary>
        /// Reads only the stored name and clinic id for the logged user in the logged practice; no
        /// remote call is made.
        /// </summary>
        public DataRow GetAccount()
        {
            return Client.FullscriptTokens.GetAccountByLoggedUserId();
        }

        public DataSet GetPractitioners()
        {
            string accessToken = GetAccessToken(Client.LoggedPracticeId, Client.LoggedUserId);
            return Client.FullscriptInterface.GetPractitioners(accessToken).ToDataSet();
        }

        /// <summary>
        /// The token is fetched first, so a missing or unrefreshable token fails before any patient
        /// lookup. Its clinic id scopes the patient mapping.
        /// </summary>
        public string GetTreatmentPlanLink(int nPatientId, string strFullscriptPractitionerId)
        {
            string accessToken = GetAccessToken(Client.LoggedPracticeId, Client.LoggedUserId, out string strFullscriptClinicId);

            var drPatient = Client.Patients.GetById(nPatientId, true);
            if (drPatient == null)
            {
                throw new Exception("Patient not found");
            }

            string strLastName = Convert.ToString(drPatient["LastName"]);
            string strFirstName = Convert.ToString(drPatient["FirstName"]);
            // DOB must hold a value; Convert.ToDateTime throws on a database null.
            DateTime dtBirthDate = Convert.ToDateTime(drPatient["DOB"]);

            // These stay null when the related rows are absent. Convert.ToString turns a database
            // null into an empty string, so a present row yields "" instead.
            string strEmailAddress = null;
            string strSex = null;
            string strPhoneNumber = null;
            var drPatientPersonalInfo = Client.PatientPersonalInfo.GetEmailAndSexByPatientId(nPatientId);
            if (drPatientPersonalInfo != null)
            {
                strEmailAddress = Convert.ToString(drPatientPersonalInfo["Email"]);
                strSex = Convert.ToString(drPatientPersonalInfo["Sex"]);
            }
            var drPatientPresentAddress = Client.PatientPresentAddress.GetByPatientId(nPatientId, false);
            if (drPatientPresentAddress != null)
            {
                var cell = Convert.ToString(drPatientPresentAddress["cell"]);
                var cellintl = Convert.ToString(drPatientPresentAddress["cellintl"]);
                // The phone is sent only when the cell value has exactly ten characters, and an
                // empty prefix defaults to "+1". For example, cell "0123456789" with an empty
                // cellintl gives "+10123456789", while an eleven-character cell sends no phone.
                if (cellintl.Length == 0)
                {
                    cellintl = "+1";
                }
                if (cell.Length == 10)
                {
                    strPhoneNumber = cellintl + cell;
                }
            }

            // The mapping key includes the email, so the same patient with a different email finds
            // no mapping, and a new remote patient is recorded.
            string fullscriptPatientId = Client.FullscriptPatients.GetFullscriptPatientIdByPatientAndEmail(Client.LoggedPracticeId, nPatientId, strEmailAddress, strFullscriptClinicId);
            if (!string.IsNullOrEmpty(fullscriptPatientId))
            {
                // An already mapped remote patient has its details pushed before the link is
                // created.
                Client.FullscriptInterface.UpdatePatient(accessToken, fullscriptPatientId, strFirstName, strLastName, strEmailAddress, dtBirthDate, strPhoneNumber, strSex);
            }
            // This call also returns a remote patient id. That id is used only when no mapping
            // existed beforehand.
            Client.FullscriptInterface.CreateDraftTreatmentPlanLink(accessToken, strFirstName, strLastName, strEmailAddress, dtBirthDate, strPhoneNumber, strSex, true, strFullscriptPractitionerId, out string newFullscriptPatientId, out string url);
            if (string.IsNullOrEmpty(fullscriptPatientId))
            {
                // The new mapping is stored first, and the details are then pushed to the newly
                // created remote patient.
                Client.FullscriptPatients.Insert(Client.LoggedPracticeId, nPatientId, strEmailAddress, strFullscriptClinicId, newFullscriptPatientId);
                Client.FullscriptInterface.UpdatePatient(accessToken, newFullscriptPatientId, strFirstName, strLastName, strEmailAddress, dtBirthDate, strPhoneNumber, strSex);
            }

            return url;
        }

        /// <summary>
        /// The token comes from the logged practice but the given user; the clinic id it returns is
        /// not used here.
        /// </summary>
        public void GetVariantName(int nUserId, string strFullscriptVariantId, out string name, out string brand)
        {
            string accessToken = GetAccessToken(Client.LoggedPracticeId, nUserId, out string strFullscriptClinicId);
            Client.FullscriptInterface.GetVariant(accessToken, strFullscriptVariantId, out name, out brand);
        }


        #region Private Methods

        private string GetAccessToken(int nPracticeId, int nUserId)
        {
            return GetAccessToken(nPracticeId, nUserId, out string strFullscriptClinicId);
        }

        /// <summary>
        /// Reads the stored row, returns the access token while it stays valid, and otherwise
        /// refreshes. Throws when the practice and user have no row, or when a refresh is needed
        /// but no refresh token is stored.
        /// </summary>
        private string GetAccessToken(int nPracticeId, int nUserId, out string strFullscriptClinicId)
        {
            var drPractitioner = Client.FullscriptTokens.GetByUserId(nPracticeId, nUserId);
            if (drPractitioner == null)
            {
                throw new Exception("Practitioner not found");
            }

            DateTime dtAccessTokenExpiration = Convert.ToDateTime(drPractitioner["AccessTokenExpiration"]);
            string strAccessToken = Convert.ToString(drPractitioner["AccessToken"]);
            string strRefreshToken = Convert.ToString(drPractitioner["RefreshToken"]);
            strFullscriptClinicId = Convert.ToString(drPractitioner["FullscriptClinicId"]);

            if (!string.IsNullOrEmpty(strAccessToken))
            {
                // The expiry is compared with UtcNow, so the stored value is treated as UTC. The
                // token must have at least five minutes left. For example, expiry 10:03 at 10:00
                // fails, because 10:05 is later than 10:03, and the token is refreshed.
                if (dtAccessTokenExpiration >= DateTime.UtcNow.AddMinutes(5))
                {
                    return strAccessToken;
                }
            }

            if (string.IsNullOrEmpty(strRefreshToken))
            {
                throw new Exception("Practitioner refresh token is empty");
            }

            Client.FullscriptInterface.RefreshToken(strRefreshToken, out string strNewAccessToken, out DateTime dtNewAccessTokenExpiration, out string strNewRefreshToken);

            // The new tokens are persisted before returning, so the next call uses the new refresh
            // token.
            Client.FullscriptTokens.UpdateTokens(nPracticeId, nUserId, strNewAccessToken, dtNewAccessTokenExpiration, strNewRefreshToken);

            return strNewAccessToken;
        }

        #endregion
    }
}
