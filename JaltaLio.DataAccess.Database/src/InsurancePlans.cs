/*
 * Reads and writes rows of the InsurancePlans table through the shared Client, building each
 * statement as parameterized SQL with a dictionary of ?-named values. Reads either pull the whole
 * table as a named cached DataSet or run targeted lookups by id, code or company address. Most
 * writes follow the same order: run the statement, then refresh the "InsurancePlans" dataset cache
 * and clear the external cache if one exists, so later calls to Get see the change. Detail updates
 * also copy the LabCorp payer code to patient insurance records, and one variant then builds ADT
 * messages for every patient on the plan.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class InsurancePlans : DataAccessObject, IInsurancePlans
    {
        /// <summary>
        /// Returns the full table from the dataset cache under the name "InsurancePlans"; the
        /// writers refresh that exact name, so the string must stay identical in both places.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("InsurancePlans");
        }

        /// <summary>
        /// Fetches one complete row by primary key through GetDataRow; the ?Id placeholder in the
        /// SQL must match the dictionary key exactly.
        /// </summary>
        public DataRow GetById(int id)
        {
            var strSql =
                @"SELECT * 
                            FROM InsurancePlans
                            WHERE InsurancePlanId = ?Id";

            var param = new Dictionary<string, Object> { { "?Id", id } };

            return Client.GetDataRow(strSql, param);
        }

        /// <summary>
        /// Looks up a plan by the exact combination of company, address and city; all three must
        /// match, so the same company at another address is not found.
        /// </summary>
        public int GetIdByCompany(string strCompany, string strAddress, string strCity)
        {
            var strSql =
                @"SELECT InsurancePlanId 
                            FROM InsurancePlans
                            WHERE Company = ?Company AND
                                    Address = ?Address AND
                                    City = ?City";

            var param = new Dictionary<string, Object> { { "?Company", strCompany }, { "?Address", strAddress }, { "?City", strCity } };

            return Client.GetValue<Int32>(strSql, param);
        }

        /// <summary>
        /// Maps plan ids to company names. The whole list goes under the "??lstIds" key, the form
        /// used here to fill the IN(...) list. Names come back in the order the database returns
        /// them, not the order of lstIds, so callers cannot pair names with ids by position.
        /// </summary>
        public List<string> GetNamesByIds(List<int> lstIds)
        {
            const string strSql = "SELECT Company FROM InsurancePlans WHERE InsurancePlanId IN(??lstIds)";

            var param = new Dictionary<string, Object> { { "??lstIds", lstIds } };

            return Client.GetList<string>(strSql, param);
        }

        /// <summary>
        /// Adds a plan with every column the table holds. The value returned is whatever
        /// Client.Execute yields for the insert, handed back only after both caches are refreshed.
        /// </summary>
        public Int32 Insert(string strCompany, string strCode, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, string strExtension, string strEnterAs, string strType, bool bMedicare, bool bForceRenderingProvider, string strIngenixPlanID, int nDefaultEnsAccountId, int eMedicareType, Int32 nInsurancePlanClassificationId, Int32 nProviderAcceptAssignId, bool bNotSendHCPCSClaim, bool bSendOriginalClaim, string strLabCorpPayerCode)
        {
            const string strSql = @"INSERT INTO InsurancePlans (Company, Code, Address, City, State, Zip, Zip4, Phone, Extension,
                                                                Fax, Disabled, enteras, typeins, Medicare, ForceRenderingProvider,
                                                                IngenixPlanID, DefaultEnsAccountId, MedicareType, InsurancePlanClassificationId,
                                                                ProviderAcceptAssignId, NotSendHCPCSClaim, SendOriginalClaim, LabCorpPayerCode) 
                                                                VALUES (?company,?code,?address,?city,?state,?zip,?zip4,?phone,?extension,?fax,?disabled, 
                                                                ?enteras, ?typeins, ?Medicare, ?ForceRenderingProvider, ?IngenixPlanID, ?DefaultEnsAccountId,
                                                                ?MedicareType, ?InsurancePlanClassificationId, ?ProviderAcceptAssignId, ?NotSendHCPCSClaim, 
                                                                ?SendOriginalClaim, ?LabCorpPayerCode)";

            // Short state values are upper-cased, so "ca" is stored as "CA", while a value of four
            // or more characters such as "Calif" is kept as given. A null strState throws here
            // before any SQL runs.
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }

            // Keys must match the placeholders in strSql, including their case, such as ?Medicare
            // beside ?company; eMedicareType is passed as a plain int.
            var param = new Dictionary<string, Object> { { "?company", strCompany }, { "?code", strCode }
                , { "?address", strAddress }, { "?city", strCity }, { "?state", strState }, { "?zip", strZip }
                , { "?zip4", strZip4 }, { "?phone", strPhone }, { "?extension", strExtension }, { "?fax", strFax }
                , { "?disabled", bDisabled }, { "?enteras", strEnterAs }, { "?typeins", strType }, { "?Medicare", bMedicare }
                , { "?ForceRenderingProvider", bForceRenderingProvider }, { "?IngenixPlanID", strIngenixPlanID }
                , { "?DefaultEnsAccountId", nDefaultEnsAccountId }
                , { "?MedicareType", eMedicareType }
                , { "?InsurancePlanClassificationId", nInsurancePlanClassificationId}
                , { "?ProviderAcceptAssignId", nProviderAcceptAssignId}
                , { "?NotSendHCPCSClaim" , bNotSendHCPCSClaim}
                , { "?SendOriginalClaim" , bSendOriginalClaim}
                , { "?LabCorpPayerCode", strLabCorpPayerCode}
            };

            var nInsertId = Client.Execute(strSql, param);

	        // The cache refresh runs only after Execute returns, so an insert that throws leaves
	        // the caches untouched. The external cache client is optional, hence the
	        // null-conditional call.
	        Client.DataSetCaching.Update("InsurancePlans");
	        Client.CacheClient?.ClearCache("InsurancePlans");

            return nInsertId;
        }

        /// <summary>
        /// Changes only the name, address and contact columns; code, flags, Medicare settings and
        /// payer codes keep their stored values, which only UpdateDetails rewrites.
        /// </summary>
        public void Update(int nInsurancePlanId, string strCompany, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax)
        {
            const string strSql = @"UPDATE InsurancePlans 
                                       SET Company=?company,
                                           Address=?address,
                                           City=?city,
                                           State=?state,
                                           Zip=?zip,
                                           Zip4=?zip4,
                                           Phone=?phone,
                                           Fax=?fax
                                     WHERE InsurancePlanId=?insuranceplanid";

            // Same short-state upper-casing as in Insert, e.g. "tx" becomes "TX".
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }

            var param = new Dictionary<string, Object> { { "?company", strCompany }
                , { "?address", strAddress }, { "?city", strCity }, { "?state", strState }, { "?zip", strZip }
                , { "?zip4", strZip4 }, { "?phone", strPhone }, { "?fax", strFax }, { "?insuranceplanid", nInsurancePlanId }
            };

            Client.Execute(strSql, param);

	        // Refresh both caches so that Get reflects the edited address.
	        Client.DataSetCaching.Update("InsurancePlans");
			Client.CacheClient?.ClearCache("InsurancePlans");
        }

        /// <summary>
        /// Rewrites every editable column of one plan. The bForceRenderingProviderLoop argument is
        /// stored in the ForceRenderingProvider column.
        /// </summary>
        public void UpdateDetails(int nInsurancePlanId, string strCompany, string strCode, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled,
            string strExtension, string strEnterAs, string strType, bool bMedicare, bool bForceRenderingProviderLoop, string strIngenixPlanID, int nDefaultEnsAccountId, int eMedicareType, Int32 nInsurancePlanClassificationId, Int32 nProviderAcceptAssignId, bool bNotSendHCPCSClaim, bool bSendOriginalClaim, string strLabCorpPayerCode)
        {
            const string strSql = @"UPDATE InsurancePlans SET Company=?company, 
                                                            Code=?code, 
                                                            Address=?address, 
                                                            City=?city,
                                                            State=?state, 
                                                            Zip=?zip,
                                                            Zip4=?zip4,
                                                            Phone=?phone,
                                                            Extension=?extension,
                                                            Fax=?fax, 
                                                            Disabled=?disabled, 
                                                            enteras=?enteras,
                                                            typeins=?typeins,
                                                            Medicare=?Medicare,
                                                            ForceRenderingProvider=?ForceRenderingProvider,
                                                            IngenixPlanID = ?IngenixPlanID, DefaultEnsAccountId = ?DefaultEnsAccountId, MedicareType = ?MedicareType,
                                                            InsurancePlanClassificationId = ?InsurancePlanClassificationId, ProviderAcceptAssignId = ?ProviderAcceptAssignId
                                                            , NotSendHCPCSClaim = ?NotSendHCPCSClaim, SendOriginalClaim = ?SendOriginalClaim, LabCorpPayerCode = ?LabCorpPayerCode
                                WHERE InsurancePlanId=?insuranceplanid";

            // Same short-state upper-casing as in Insert and Update.
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }

            var param = new Dictionary<string, Object> { { "?company", strCompany }, { "?code", strCode }
                , { "?address", strAddress }
                , { "?city", strCity }, { "?state", strState }, { "?zip", strZip }
                , { "?zip4", strZip4 }, { "?phone", strPhone }, { "?extension", strExtension }, { "?fax", strFax }
                , { "?disabled", bDisabled }, { "?insuranceplanid", nInsurancePlanId }, { "?enteras", strEnterAs }
                , { "?typeins", strType }, {"?Medicare", bMedicare}, {"?ForceRenderingProvider", bForceRenderingProviderLoop}
                , { "?IngenixPlanID", strIngenixPlanID }
                , { "?DefaultEnsAccountId", nDefaultEnsAccountId }
                , { "?MedicareType", eMedicareType }
                , { "?InsurancePlanClassificationId", nInsurancePlanClassificationId}
                , { "?ProviderAcceptAssignId", nProviderAcceptAssignId}
                , { "?NotSendHCPCSClaim" , bNotSendHCPCSClaim}
                , { "?SendOriginalClaim" , bSendOriginalClaim}
                , { "?LabCorpPayerCode", strLabCorpPayerCode}
            };

            Client.Execute(strSql, param);

            Client.DataSetCaching.Update("InsurancePlans");
            Client.CacheClient?.ClearCache("InsurancePlans");
            // After the plan row and caches are updated, the new LabCorp payer code is copied onto
            // patient insurance records tied to this plan id, keeping them in step with the plan.
            Client.PatientInsurance.UpdateLabCorpPayerID(nInsurancePlanId, strLabCorpPayerCode);
        }

        /// <summary>
        /// Runs UpdateDetails first, so the plan row and the patients' LabCorp codes are saved
        /// before any message is built. Then one CreateADTMessagesForMyJaltaLio call is made per
        /// patient id linked to the plan. If no patients use the plan, only the update happens.
        /// </summary>
        public void UpdateDetailsAndCreateADTMessages(int nInsurancePlanId, string strCompany, string strCode, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled,
            string strExtension, string strEnterAs, string strType, bool bMedicare, bool bForceRenderingProviderLoop, string strIngenixPlanID, int nDefaultEnsAccountId, int eMedicareType, Int32 nInsurancePlanClassificationId, Int32 nProviderAcceptAssignId, bool bNotSendHCPCSClaim, bool bSendOriginalClaim, string strLabCorpPayerCode)
        {
            UpdateDetails(nInsurancePlanId, strCompany, strCode, strAddress, strCity, strState, strZip, strZip4, strPhone,
                strFax, bDisabled, strExtension, strEnterAs, strType, bMedicare, bForceRenderingProviderLoop, strIngenixPlanID, nDefaultEnsAccountId, eMedicareType, nInsurancePlanClassificationId, nProviderAcceptAssignId, bNotSendHCPCSClaim, bSendOriginalClaim, strLabCorpPayerCode);
            var lstPatientIds = Client.PatientInsurance.GetPatientIdsById(nInsurancePlanId);
            foreach (var nPatientId in lstPatientIds)
            {
                Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
            }
        }

        /// <summary>
        /// The statement has no WHERE clause, so it sets Disabled to 1 on every row in the table,
        /// then refreshes the caches.
        /// </summary>
        public void Disable()
        {
            const string strSql = @"UPDATE InsurancePlans SET Disabled = 1";

            var param = new Dictionary<string, Object>();

            Client.Execute(strSql, param);

	        Client.DataSetCaching.Update("InsurancePlans");
            Client.CacheClient?.ClearCache("InsurancePlans");
        }

        /// <summary>
        /// Reads only DefaultEnsAccountId for one plan instead of the full row that GetById loads.
        /// </summary>
        public int GetDefaultEnsAccountIdById(int id)
        {
            const string strSql = "SELECT DefaultEnsAccountId FROM InsurancePlans WHERE InsurancePlanId = ?Id";
            var param = new Dictionary<string, Object> { { "?Id", id } };

            return Client.GetValue<Int32>(strSql, param);
        }

        public int GetInsurancePlanIdByCode(string strCode)
        {
            const string strSql = "SELECT insuranceplanid FROM InsurancePlans WHERE Code = ?Code";

            var param = new Dictionary<string, Object> { { "?Code", strCode } };

            return Client.GetValue<Int32>(strSql, param);
        }

        /// <summary>
        /// Returns each non-empty code once; rows whose Code is NULL are also left out, because
        /// NULL != '' is never true in SQL.
        /// </summary>
        public List<string> GetCodes()
        {
            const string strSql = "SELECT DISTINCT Code FROM InsurancePlans WHERE Code != '';";

            return Client.GetList<string>(strSql);
        }

        /// <summary>
        /// Sets the LabCorp payer code on every plan sharing the given Code, which can be more than
        /// one row. Unlike UpdateDetails, it does not touch the caches or the patient insurance
        /// records.
        /// </summary>
        public void UpdateLabcorpPayerCode(string Code, string LabCorpPayerCode)
        {
            const string strSql = "UPDATE InsurancePlans SET LabCorpPayerCode=?LabCorpPayerCode WHERE Code=?Code";

            var param = new Dictionary<string, Object> {{ "?LabCorpPayerCode", LabCorpPayerCode},{"?Code", Code}};

            Client.Execute(strSql, param);
        }
    }
}
