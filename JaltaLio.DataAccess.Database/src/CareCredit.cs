/*
 * Builds what a caller needs to open a hosted financing application for a patient and later read
 * its outcome. It resolves a provider and facility from a bill, an appointment or the patient
 * record. It loads or refreshes the stored merchant credentials and assembles a validated prefill
 * request from the patient row. It then asks Client.CareCreditService for a reference id and home
 * URL. GetCredentials is the step shared by the pullback paths: it maps provider and facility to a
 * merchant service row, renews the bearer token when TokenValidUntil is missing or past, and saves
 * the new token. Results return as DataSets holding one named table built from an anonymous
 * object. The remaining members maintain the practice and merchant service tables for the
 * logged-in practice.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;


namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Database work goes through Client; HTTP work is delegated to Client.CareCreditService, which
    /// also logs each remote call.
    /// </summary>
    public class CareCredit : DataAccessObject, ICareCredit
    {
        // Step 1
        public DataSet GetDataForPullback(int nPatientId, int nPatientBillId, string landingPage, string serviceType, string purchaseAmt, string refundAmt, Double? estimatedFeeAmount, int nApptId)
        {
            // Every branch below overwrites these through out parameters; when a bill id is given,
            // nPatientId is replaced as well, by the bill's own patient.
            int nProviderId = 0;
            int nFacilityId = 0;

            // If pateint bill id is provided -> get patient id and main provider id and main facility id by patient bill id
            if (nPatientBillId > 0)
            {
                // A bill id wins over an appointment id, and the provider and facility come from
                // the bill's ProviderId and IncomeFacilityId; a missing bill throws.
                GetPatientIdAndProviderIdAndFacilityIdByPatientBillId(nPatientBillId, out nPatientId, out nProviderId, out nFacilityId);
            }
            // If appointment id is provided -> get provider id and facility id by appointment id
            else if (nApptId > 0)
            {
                // The appointment path keeps the caller's nPatientId unchanged.
                Client.PatientAppointments.GetProviderIdAndFacilityIdById(nApptId, out nProviderId, out nFacilityId);
            }
            else // Else -> get main provider id and main facility id by patient id
            {
                // Fallback: the patient's main provider and facility; throws when the patient row
                // is not found.
                GetProviderIdAndFacilityIdByPatientId(nPatientId, out nProviderId, out nFacilityId);
            }

            // The patient data is validated before credentials are read, so a record missing a
            // required field throws before any token refresh or remote call.
            PrefillRequest prefillRequest = GetGeneralPrefillRequest(nPatientId);
            // The "0000" format pads to at least four digits: bill 7 becomes "0007", 12345 stays
            // "12345", and the appointment and patient paths (bill id 0) send "0000".
            prefillRequest.invoiceNumber = nPatientBillId.ToString("0000");
            prefillRequest.purchaseAmt = purchaseAmt;
            prefillRequest.refundAmt = refundAmt;
            prefillRequest.estimatedFeeAmount = estimatedFeeAmount;
            prefillRequest.landingPage = landingPage;
            prefillRequest.serviceType = serviceType;
            // This call may request a new token remotely and write it to carecredit.Services
            // before returning; the Credentials table holds a single row.
            DataRow drCredentials = GetCredentials(nPatientId, nProviderId, nFacilityId).Tables["Credentials"].Rows.FirstOrDefault();
            prefillRequest.merchantNumber = Convert.ToString(drCredentials["MerchantNumber"]);
            prefillRequest.partnerCode = Convert.ToString(drCredentials["PartnerCode"]);
            // The same token is used for the prefill call and is also returned below.
            string strPrefillReferenceId = Client.CareCreditService.GetPrefillReferenceId(Convert.ToString(drCredentials["AuthToken"]), prefillRequest, nPatientId);

            // Get CareCredit home url
            string strCareCreditHomeUrl = Client.CareCreditService.GetCareCreditHomeUrl(strPrefillReferenceId, nPatientId);

            // Returning the token lets a caller pass it to the GetPullbackResponse overload that
            // takes a token, which skips the credentials lookup.
            var drDataForPullback = new { AuthToken = Convert.ToString(drCredentials["AuthToken"]), strPrefillReferenceId, strCareCreditHomeUrl }.ToDataRow();

            DataSet dsDataForPullback = new DataSet();
            dsDataForPullback.AddDataTables(drDataForPullback, "DataForPullback");

            return dsDataForPullback;
        }

        /// <summary>
        /// Same prefill request as GetDataForPullback, but the caller supplies provider and
        /// facility and only the reference id is returned; no home URL is built. Credentials are
        /// read first here, so a token refresh can happen even when patient validation then throws.
        /// </summary>
        public string GetPrefillReferenceId(int nPatientId, int nPatientBillId, string landingPage, string serviceType, string purchaseAmt, string refundAmt, Double? estimatedFeeAmount, int nProviderId, int nFacilityId)
        {
            DataRow drCredentials = GetCredentials(nPatientId, nProviderId, nFacilityId).Tables["Credentials"].Rows.FirstOrDefault();

            PrefillRequest prefillRequest = GetGeneralPrefillRequest(nPatientId);
            prefillRequest.merchantNumber = Convert.ToString(drCredentials["MerchantNumber"]);
            prefillRequest.partnerCode = Convert.ToString(drCredentials["PartnerCode"]);
            // A bill id of 0 produces "0000".
            prefillRequest.invoiceNumber = nPatientBillId.ToString("0000");
            prefillRequest.purchaseAmt = purchaseAmt;
            prefillRequest.refundAmt = refundAmt;
            prefillRequest.estimatedFeeAmount = estimatedFeeAmount;
            prefillRequest.landingPage = landingPage;
            prefillRequest.serviceType = serviceType;

            return Client.CareCreditService.GetPrefillReferenceId(Convert.ToString(drCredentials["AuthToken"]), prefillRequest, nPatientId);

        }

        // Step 4
        public DataSet GetPullbackResponse(string strReferenceId, int nPatientId)
        {
            // Step 4 always resolves credentials from the patient's main provider and facility,
            // whichever key step 1 used.
            int nProviderId = 0;
            int nFacilityId = 0;

            GetProviderIdAndFacilityIdByPatientId(nPatientId, out nProviderId, out nFacilityId);

            // Only the token is needed; GetCredentials may still refresh and save it first.
            string authToken = Convert.ToString(GetCredentials(nPatientId, nProviderId, nFacilityId).Tables["Credentials"].Rows[0]["AuthToken"]);
            return GetPullbackResponse(authToken, strReferenceId, nPatientId);
        }

        /// <summary>
        /// Skips the database: the token is used as given.
        /// </summary>
        public DataSet GetPullbackResponse(string strAuthToken, string strReferenceId, int nPatientId)
        {
            var pullbackResponse = Client.CareCreditService.GetPullbackResponse(strAuthToken, strReferenceId, nPatientId);

            DataSet dsPullbackResponse = new DataSet();
            // Top-level response fields go into a PullbackResponse table; nested transaction
            // details are handled separately below.
            dsPullbackResponse.AddDataTables(pullbackResponse.ToDataRow(), "PullbackResponse");

            if (pullbackResponse.transactionDetails != null && pullbackResponse.transactionDetails.Any())
            {
                // Only the first transaction detail is copied into the result; an empty array
                // adds no table.
                dsPullbackResponse.AddDataTables(pullbackResponse.transactionDetails[0].ToDataRow(), "TransactionDetails");
            }

            return dsPullbackResponse;
        }

        /// <summary>
        /// Turns a provider/facility pair into a token, merchant number and partner code, renewing
        /// the token when needed; throws when no merchant mapping or no active service exists.
        /// </summary>
        private DataSet GetCredentials(int nPatientId, int nProviderId, int nFacilityId)
        {
            string strAuthorizeToken = string.Empty;
            string strMerchantNumber = string.Empty;
            string strPracticeCode = string.Empty;

            // A result of zero or less means no merchant is mapped for this provider and facility
            // on this platform.
            int nPracticeMerchantsMappingInfoId = Client.MerchantsMapping.GetMerchantIdByPlatformProviderIdAndFacilityId(MerchantsMappingPlatform.CareCredit, nProviderId, nFacilityId); ;
            if (nPracticeMerchantsMappingInfoId <= 0)
            {
                throw new Exception("CareCredit merchant mapping not found");
            }

            // GetServicesById filters on an enabled practice and a non-deleted service, so a
            // disabled practice or deleted service ends in the "No services found" exception
            // below.
            DataSet dsCareCredit = GetServicesById(nPracticeMerchantsMappingInfoId);
            if (dsCareCredit != null && dsCareCredit.Tables[0].Rows.Count > 0)
            {
                DataRow drCareCredit = dsCareCredit.Tables[0].Rows.FirstOrDefault();

                int nId = Convert.ToInt32(drCareCredit["id"]);
                strAuthorizeToken = Convert.ToString(drCareCredit["AuthorizeToken"]);
                strMerchantNumber = Convert.ToString(drCareCredit["MerchantNumber"]);
                strPracticeCode = Convert.ToString(drCareCredit["PracticeCode"]);

                // If token not exist or expired -> get new token
                if (drCareCredit.IsNull("TokenValidUntil") || DateTime.Now >= Convert.ToDateTime(drCareCredit["TokenValidUntil"]))
                {

                    // The token request uses the application-wide client credentials from
                    // configuration, not the merchant row.
                    var authResponse = Client.CareCreditService.RequestNewAuthToken(nPatientId);
                    strAuthorizeToken = authResponse.access_token;
                    // expires_in is read as whole seconds: "3600" gives a token valid until one
                    // hour from now.
                    TimeSpan ts = new TimeSpan(0, 0, Convert.ToInt32(authResponse.expires_in));
                    DateTime tokenValidUntil = DateTime.Now + ts; // value of "expires_in" is second, add to now

                    // Save newly generated token
                    InsertOrUpdateService(nId, strMerchantNumber, strAuthorizeToken, strPracticeCode, tokenValidUntil);
                }
            }
            else
            {
                throw new Exception("No services found. Practice is not configured properly.");
            }

            // PartnerCode is filled from the row's PracticeCode column.
            var receivedCredentials = new { AuthToken = strAuthorizeToken, MerchantNumber = strMerchantNumber, PartnerCode = strPracticeCode };

            DataSet dsCredentials = new DataSet();
            dsCredentials.AddDataTables(receivedCredentials.ToDataRow(), "Credentials");

            return dsCredentials;
        }

        /// <summary>
        /// Looks up the practice row by membership user name; with bValidateEnable true only
        /// enabled practices match. Callers treat a result of zero or less as not found.
        /// </summary>
        private int getPracticeIdByMembershipUserName(String membershipUserName, bool bValidateEnable)
        {
            string strSql = "SELECT Id FROM carecredit.Practices WHERE MembershipUserName = ?membershipUserName AND Enable = 1";
            if (!bValidateEnable)
            {
                // Dropping the filter lets UpdateEnable find a disabled practice and update it
                // instead of inserting a second row.
                strSql = strSql.Replace(" AND Enable = 1", "");
            }
            Dictionary<string, Object> dictionary = new Dictionary<string, object>
            {
                { "?membershipUserName", membershipUserName }
            };

            return Client.GetValue<Int32>(strSql, dictionary);
        }

        // Get Credentials
        private DataSet GetServicesById(int Id)
        {
            // Joins the service to its practice so that only enabled practices and non-deleted
            // services are returned for the given service id.
            string strSql = "SELECT Services.Id, Services.MerchantNumber, Services.AuthorizeToken, Services.MerchantNumber, Services.PracticeCode, Services.AuthorizeToken, Services.TokenValidUntil\r\n                            FROM carecredit.Practices \r\n                            JOIN carecredit.Services ON Practices.Id = Services.PracticeId\r\n                            WHERE Practices.Enable = 1\r\n                                AND Services.Deleted = 0\r\n                                AND Services.Id = ?Id ";

            Dictionary<string, Object> dictionary = new Dictionary<string, Object> {
                    { "?Id", Id }
                };

            return Client.GetDataSet(strSql, dictionary);
        }

        /// <summary>
        /// The id comes from a row just read, so the update path is the usual one; the insert path
        /// is taken when no row with that id exists at check time.
        /// </summary>
        private void InsertOrUpdateService(int id, string strMerchantNumber, string strAuthorizeToken, string strPracticeCode, DateTime dtTokenValidUntil)
        {
            if (ExistServiceById(id))
            {
                UpdateService(id, strMerchantNumber, strAuthorizeToken, strPracticeCode, dtTokenValidUntil);
            }
            else
            {
                InsertService(strMerchantNumber, strAuthorizeToken, strPracticeCode, dtTokenValidUntil);
            }
        }

        private bool ExistServiceById(int id)
        {
            string strSql = "SELECT id FROM carecredit.Services WHERE id = ?id";
            Dictionary<string, Object> dictionary = new Dictionary<string, Object>
            {
                { "?id", id }
            };

            // The check has no Deleted filter, so a soft-deleted row still counts as existing.
            return Client.GetValue<Int32>(strSql, dictionary) > 0;
        }

        /// <summary>
        /// The practice id is taken from Client.Practices.getIdFromPracticesDB, not generated by
        /// this table; name and membership user name come from the logged-in practice.
        /// </summary>
        public int InsertPractice(bool bEnable)
        {
            string strSql = "INSERT INTO carecredit.Practices (Id, Name, MembershipUserName, Enable) VALUES(?Id, ?Name, ?MembershipUserName, ?Enable) ";
            int nPracticesDBId = Client.Practices.getIdFromPracticesDB();
            Dictionary<string, Object> dictionary = new Dictionary<string, Object>
            {
                { "?Id", nPracticesDBId },
                { "?Name", Client.LoggedPracticeName },
                { "?MembershipUserName", Client.LoggedPracticeMembershipUserName },
                { "?Enable", bEnable }
            };

            return Client.Execute(strSql, dictionary);
        }

        /// <summary>
        /// A new service starts with an empty token valid until 2000-01-01, a date already past, so
        /// the first GetCredentials call for it requests and stores a real token. The practice code
        /// comes from the CareCreditPracticeCode app setting.
        /// </summary>
        public int InsertService(string strMerchantNumber)
        {
            string strPracticeCode = System.Configuration.ConfigurationManager.AppSettings["CareCreditPracticeCode"].ToString();
            return InsertService(strMerchantNumber, string.Empty, strPracticeCode, new DateTime(2000, 1, 1));
        }

        public int InsertService(string strMerchantNumber, string strAuthorizeToken, string strPracticeCode, DateTime dtTokenValidUntil)
        {
            // The service is attached to the logged-in practice, which must exist and be enabled.
            int nPracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName, true);
            if (nPracticeId <= 0)
            {
                throw new Exception("Practice not found");
            }

            // Twelve asterisks plus the last four characters: "9876543210" gives
            // "************3210". The merchant number needs at least four characters for
            // Substring.
            string strMerchantNumberMasked = String.Empty.PadLeft(12, '*') + strMerchantNumber.Substring(strMerchantNumber.Length - 4); ;

            string strSql = "INSERT INTO carecredit.Services (PracticeId, MerchantNumber, MerchantNumberMasked, PracticeCode, AuthorizeToken, TokenValidUntil) \r\n                                VALUES(?practiceId, ?MerchantNumber, ?strMerchantNumberMasked, ?PracticeCode, ?AuthorizeToken, ?TokenValidUntil) ";
            Dictionary<string, Object> dictionary = new Dictionary<string, Object>
            {
                { "?practiceId", nPracticeId },
                { "?MerchantNumber", strMerchantNumber },
                { "?strMerchantNumberMasked", strMerchantNumberMasked },
                { "?AuthorizeToken", strAuthorizeToken },
                { "?PracticeCode", strPracticeCode },
                { "?TokenValidUntil", dtTokenValidUntil }
            };

            return Client.Execute(strSql, dictionary);
        }

        /// <summary>
        /// Rewrites every stored field, recomputing the mask from the merchant number passed in.
        /// </summary>
        private void UpdateService(int nId, string strMerchantNumber, string strAuthorizeToken, string strPracticeCode, DateTime dtTokenValidUntil)
        {
            string strMerchantNumberMasked = String.Empty.PadLeft(12, '*') + strMerchantNumber.Substring(strMerchantNumber.Length - 4); ;
            string strSql = @"UPDATE carecredit.Services SET MerchantNumber = ?strMerchantNumber, 
                                                             MerchantNumberMasked = ?strMerchantNumberMasked, 
                                                             PracticeCode = ?strPracticeCode, 
                                                             AuthorizeToken = ?strAuthorizeToken, 
                                                             TokenValidUntil = ?dtTokenValidUntil
                            WHERE Id = ?Id";
            Dictionary<string, Object> dictionary = new Dictionary<string, Object>
            {
                { "?Id", nId },
                { "?strMerchantNumber", strMerchantNumber },
                { "?strMerchantNumberMasked", strMerchantNumberMasked },
                { "?strPracticeCode", strPracticeCode },
                { "?strAuthorizeToken", strAuthorizeToken },
                { "?dtTokenValidUntil", dtTokenValidUntil }
            };

            Client.Execute(strSql, dictionary);
        }

        /// <summary>
        /// Soft delete: rows stay and are excluded by the Deleted = 0 filters in the service
        /// queries. The whole list goes in as the single ??Ids parameter, and Client.Execute
        /// handles it.
        /// </summary>
        public void DeleteServices(List<int> lstIds)
        {
            string strSql = "UPDATE carecredit.Services SET Deleted = 1 WHERE Id IN(??Ids)";
            Dictionary<string, Object> dictionary = new Dictionary<string, Object>
            {
                { "??Ids", lstIds }
            };

            Client.Execute(strSql, dictionary);
        }

        /// <summary>
        /// Reads the first patient row, validates the required fields, and maps them into a
        /// PrefillRequest with character stripping and length limits.
        /// </summary>
        private PrefillRequest GetGeneralPrefillRequest(int nPatientId)
        {
            DataRow drPatient = Client.Patients.GetForCareCreditById(nPatientId).Rows[0];

            // Zipcode to very our bussiness validation rule
            string zipcode = drPatient["zip"].ToString();
            // Zip and zip4 are joined only when both are present: "12345" and "6789" give
            // "12345-6789". A zip4 without a zip leaves the zip empty, and "Zip is missing" is
            // thrown.
            string zip4 = drPatient["zip4"].ToString();
            if (zipcode != "" && zip4 != "")
            {
                zipcode = zipcode + "-" + zip4;
            }

            // Validations
            if (System.String.IsNullOrEmpty(Convert.ToString(drPatient["firstname"])))
            {
                throw new Exception("First name is missing");
            }
            if (System.String.IsNullOrEmpty(Convert.ToString(drPatient["lastname"])))
            {
                throw new Exception("Last name is missing");
            }
            if (System.String.IsNullOrEmpty(Convert.ToString(drPatient["address"])))
            {
                throw new Exception("Address is missing");
            }
            if (System.String.IsNullOrEmpty(zipcode))
            {
                throw new Exception("Zip is missing");
            }
            if (System.String.IsNullOrEmpty(Convert.ToString(drPatient["city"])))
            {
                throw new Exception("City is missing");
            }
            if (System.String.IsNullOrEmpty(Convert.ToString(drPatient["state"])))
            {
                throw new Exception("State is missing");
            }
            // One phone is enough; the request fills a missing home phone from the cell number
            // below.
            if (System.String.IsNullOrEmpty(Convert.ToString(drPatient["homePhone"])) && System.String.IsNullOrEmpty(Convert.ToString(drPatient["cell"])))
            {
                throw new Exception("Phone is missing");
            }
            // Digit checks follow the presence checks, so an empty name reports as missing, not as
            // containing digits.
            if (Convert.ToString(drPatient["firstname"]).Any(char.IsDigit))
            {
                throw new Exception("First name contains digits");
            }
            if (Convert.ToString(drPatient["lastname"]).Any(char.IsDigit))
            {
                throw new Exception("Last name contains digits");
            }

            string strLoggedUserName = Client.LoggedUserName;

            // Limits: address and apartment 25, city 20, state 2, zip 10 (which fits "12345-6789"
            // exactly), phones 10. Only names get hyphens turned into spaces. Empty values become
            // null, and the service's JSON formatter omits null fields.
            var prefillRequest = new PrefillRequest
            {
                clientLName = GetValueOfField(drPatient["lastname"].ToString(), true),
                clientFName = GetValueOfField(drPatient["firstname"].ToString(), true),
                clientMName = GetFirstLetterOfField(drPatient["middleinitial"].ToString().Trim(), true),
                dateOfBirth = GetValueOfField(Convert.ToDateTime(drPatient["dob"]).ToString("yyyy-MM-dd"), false),
                mailingAddress1 = GetValueOfField(drPatient["address"].ToString(), false, 25),
                aptNumber = GetValueOfField(drPatient["apt"].ToString(), false, 25),
                city = GetValueOfField(drPatient["city"].ToString(), false, 20),
                state = GetValueOfField(drPatient["state"].ToString(), false, 2),
                zipcode = GetValueOfField(zipcode, false, 10),
                homePhone = GetValueOfField(drPatient["homephone"].ToString(), false, 10),
                cellPhone = GetValueOfField(drPatient["cell"].ToString(), false, 10),
                email = GetValueOfField(drPatient["email"].ToString(), false),
                ssnITIN = GetValueOfField(drPatient["ssn"].ToString(), false),
                recordID = GetValueOfField(Convert.ToInt32(drPatient["PatientId"]).ToString("0000"), false),
                userName = strLoggedUserName
            };

            // This fallback runs after truncation, so the copied cell number is already at most 10
            // characters.
            if (String.IsNullOrEmpty(prefillRequest.homePhone) && !String.IsNullOrEmpty(prefillRequest.cellPhone))
            {
                prefillRequest.homePhone = prefillRequest.cellPhone;
            }

            return prefillRequest;
        }

        /// <summary>
        /// Empty input becomes null; otherwise hyphens are optionally replaced, disallowed
        /// characters stripped, then the result is cut to nMaxChars. For example, "O'Neil-Smith"
        /// with hyphen replacement becomes "ONeil Smith". A value that is empty only after
        /// stripping stays "" rather than null.
        /// </summary>
        private string GetValueOfField(string s, bool bReplaceHyphen, int nMaxChars = -1)
        {
            string strValue = s;
            if (strValue.Equals(""))
            {
                strValue = null;
            }
            else
            {
                if (bReplaceHyphen)
                {
                    strValue = strValue.Replace("-", " ");
                }
                strValue = ReplaceCharactersNotPermitted(strValue);

                if (nMaxChars > 0 && strValue.Length > nMaxChars)
                {
                    strValue = strValue.Substring(0, nMaxChars);
                }
            }
            return strValue;
        }

        /// <summary>
        /// The hyphen replacement runs before the first character is taken, so a leading "-" yields
        /// a space; unlike GetValueOfField, disallowed characters are not stripped.
        /// </summary>
        private string GetFirstLetterOfField(string s, bool bReplaceHyphen)
        {
            string strValue = s;
            if (strValue.Equals(""))
            {
                strValue = null;
            }
            else
            {
                if (bReplaceHyphen)
                {
                    strValue = strValue.Replace("-", " ");
                }

                strValue = strValue.Substring(0, 1);
            }
            return strValue;
        }

        private string ReplaceCharactersNotPermitted(string s)
        {
            // Removes apostrophe, ampersand, caret, asterisk, both parentheses, plus, pipe and
            // double quote.
            return Regex.Replace(s, @"['&\^*()+|""]", "");
        }

        /// <summary>
        /// Lists the logged-in practice's active services with a display text of merchant number, "
        /// - ", practice code.
        /// </summary>
        public DataSet GetServicesForComboBox()
        {
            int nPracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName, true);

            string strSql = "SELECT Services.Id, CONCAT(Services.MerchantNumber, ' - ', Services.PracticeCode) AS MerchantId\r\n                            FROM carecredit.Practices \r\n                            INNER JOIN carecredit.Services ON Practices.Id = Services.PracticeId\r\n                            WHERE Practices.Enable = 1\r\n                                AND Services.Deleted = 0\r\n                                AND Services.PracticeId = ?practiceId;";

            Dictionary<string, Object> dictionary = new Dictionary<string, Object>
            {
                { "?practiceId", nPracticeId }
            };

            return Client.GetDataSet(strSql, dictionary);
        }

        /// <summary>
        /// Resolves the patient, provider and facility from a bill; throws when the bill row is
        /// null.
        /// </summary>
        private void GetPatientIdAndProviderIdAndFacilityIdByPatientBillId(int nPatientBillId, out int nPatientId, out int nProviderId, out int nFacilityId)
        {
            DataRow drPatientBill = Client.PatientBills.GetById(nPatientBillId);

            if (drPatientBill == null)
            {
                throw new Exception(String.Format("PatientBill {0} not found", nPatientBillId));
            }

            nPatientId = Convert.ToInt32(drPatientBill["PatientId"]);
            nProviderId = Convert.ToInt32(drPatientBill["ProviderId"]);
            nFacilityId = Convert.ToInt32(drPatientBill["IncomeFacilityId"]);

        }

        /// <summary>
        /// Reads the patient's main provider and main facility; throws when the row is null.
        /// </summary>
        private void GetProviderIdAndFacilityIdByPatientId(int nPatientId, out int nProviderId, out int nFacilityId)
        {
            DataRow drPatient = Client.PatientPersonalInfo.GetMainProviderIdAndMainFacilityIdByPatientId(nPatientId);
            if (drPatient == null)
            {
                throw new Exception(String.Format("Patient {0} not found", nPatientId));
            }

            nProviderId = Convert.ToInt32(drPatient["MainProviderId"]);
            nFacilityId = Convert.ToInt32(drPatient["MainFacilityId"]);
        }

        /// <summary>
        /// Same filter as GetServicesForComboBox, but it returns merchant number and practice code
        /// as separate columns.
        /// </summary>
        public DataSet GetServicesForListView()
        {
            int nPracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName, true);

            string strSql = "SELECT Services.Id, Services.MerchantNumber, Services.PracticeCode\r\n                            FROM carecredit.Practices\r\n                            INNER JOIN carecredit.Services ON Practices.Id = Services.PracticeId\r\n                            WHERE Practices.Enable = 1\r\n                                AND Services.Deleted = 0\r\n                                AND Services.PracticeId = ?practiceId;";

            Dictionary<string, Object> dictionary = new Dictionary<string, Object>
            {
                { "?practiceId", nPracticeId }
            };

            return Client.GetDataSet(strSql, dictionary);
        }

        /// <summary>
        /// The lookup ignores the Enable flag so that an existing practice is toggled rather than
        /// duplicated; the role update runs in both branches.
        /// </summary>
        public void UpdateEnable(bool bEnabled)
        {
            int nPracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName, false);

            if (nPracticeId <= 0)
            {
                InsertPractice(bEnabled);
            }
            else
            {
                UpdatePracticeEnable(nPracticeId, bEnabled);
            }
            Client.Practices.insertRole(bEnabled, "CareCredit");
        }

        private void UpdatePracticeEnable(int practiceId, bool bEnable)
        {
            string strSql = "UPDATE carecredit.Practices SET Enable = ?Enable WHERE Id = ?Id";
            Dictionary<string, Object> dictionary = new Dictionary<string, Object>
            {
                { "?Enable", bEnable },
                { "?Id", practiceId }
            };

            Client.Execute(strSql, dictionary);
        }
    }
}
