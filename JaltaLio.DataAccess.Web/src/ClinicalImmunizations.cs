/*
 * Wraps web calls for a patient's immunization records. Each method copies its arguments into a
 * dictionary keyed by parameter name and passes it to Client with a resource path and an HTTP verb
 * string. It returns the client's DataSet, DataRow, bool or int unchanged. Several read sub-paths
 * return different views of one patient's immunizations, alongside a bool check and a count query.
 * Insert, Update and Delete share the ClinicalImmunizations path and differ by verb, while
 * InsertInfo and UpdateStartDate use their own sub-paths. No fields are kept, so calls can come in
 * any order.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalImmunizations : DataAccessObject, IClinicalImmunizations
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId}
            };

            var result = Client.GetDataSet("ClinicalImmunizations/GetByPatientForListView", "GET", parameters);
            return result;
        }

        /// <summary>
        /// GetByPatientForHl7 and GetByPatientForPD1 take only the patient id and differ from the
        /// list-view read only in the sub-path they call. Nothing in this class shapes the DataSet
        /// they return.
        /// </summary>
        public DataSet GetByPatientForHl7(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId}
            };

            var result = Client.GetDataSet("ClinicalImmunizations/GetByPatientForHl7", "GET", parameters);
            return result;
        }

        public DataSet GetByPatientForPD1(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId}
            };

            var result = Client.GetDataSet("ClinicalImmunizations/GetByPatientForPD1", "GET", parameters);
            return result;
        }

        /// <summary>
        /// Both flags default to false, so GetByPatientId(42) sends nPatientId = 42, bOnlyActive =
        /// false and bOrderBy = false. Each flag is always sent, even at its default.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, bool bOnlyActive = false, bool bOrderBy = false)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"bOnlyActive", bOnlyActive},
                {"bOrderBy", bOrderBy}
            };

            var result = Client.GetDataSet("ClinicalImmunizations/GetByPatientId", "GET", parameters);
            return result;
        }

        /// <summary>
        /// Unlike the other record classes' GetById, this one needs the patient id as well as
        /// nImmunizationId, and sends both on the base path with GET.
        /// </summary>
        public DataRow GetById(int nImmunizationId, int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nImmunizationId", nImmunizationId},
                {"nPatientId", nPatientId}
            };

            var result = Client.GetDataRow("ClinicalImmunizations", "GET", parameters);
            return result;
        }

        public bool HasVaccineIdByPatientId(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId}
            };

            // The bool comes straight from Execute<bool>; this method does no check of its own.
            var result = Client.Execute<bool>("ClinicalImmunizations/HasVaccineIdByPatientId", "GET", parameters, WebExecuteType.Data);
            return result;
        }

        /// <summary>
        /// All five arguments go out unchanged. For example, GetVaccineCount(7, name, dob, 0, 365)
        /// sends iPatientID = 7, iMinDays = 0 and iMaxDays = 365 as given. The count is read back
        /// with Execute&lt;int&gt;; nothing here computes it or checks the bounds.
        /// </summary>
        public int GetVaccineCount(int iPatientID, string strVaccineName, DateTime dtDOB, int iMinDays, int iMaxDays)
        {
            var parameters = new Dictionary<string, object>
            {
                {"iPatientID", iPatientID},
                {"strVaccineName", strVaccineName},
                {"dtDOB", dtDOB},
                {"iMinDays", iMinDays},
                {"iMaxDays", iMaxDays}
            };

            var result = Client.Execute<int>("ClinicalImmunizations/GetVaccineCount", "GET", parameters, WebExecuteType.Data);
            return result;
        }

        /// <summary>
        /// Insert takes 36 arguments and sends each one under a key of the same name, with the
        /// immunization under nImmunization. The three VaccineInfoStatement groups are flat
        /// numbered parameters, each an int with its own published and presented dates. A fourth
        /// group would need new parameters and new keys added here.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtExpirationDate, int nImmunization, int VaccineId, DateTime VaccineStartDate, string AdministeredAmount, string AdministeredUnit, string VaccineLotNumber, string ManufacturerName, string ManufacturerCode, bool Active, DateTime dtOrderDate, int nOrderProviderId, string strAdminStatus, int nAdminRouteId, int nAdminSiteId, int nAdminProviderId, int nRegStatusId, int nRegPublicityCodeId, bool bRegProtection, int nFundingProgramId, int nRefusalReasonId, int nEntereduserId, int nManufacturerId, DateTime RegistryStatusEffectiveDate, DateTime RegistryPublicityCodeEffectiveDate, DateTime RegistryProtectionEffectiveDate, int VaccineInfoStatement1, DateTime PublishedDate1, DateTime PresentedDate1, int VaccineInfoStatement2, DateTime PublishedDate2, DateTime PresentedDate2, int VaccineInfoStatement3, DateTime PublishedDate3, DateTime PresentedDate3)
        {
            // Every date here is a DateTime value type, so all dates are always sent; these
            // signatures cannot leave a date out.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId},
                { "dtExpirationDate", dtExpirationDate},
                { "nImmunization", nImmunization},
                { "VaccineId", VaccineId},
                { "VaccineStartDate", VaccineStartDate},
                { "AdministeredAmount", AdministeredAmount},
                { "AdministeredUnit", AdministeredUnit},
                { "VaccineLotNumber", VaccineLotNumber},
                { "ManufacturerName", ManufacturerName},
                { "ManufacturerCode", ManufacturerCode},
                { "Active", Active},
                { "dtOrderDate", dtOrderDate},
                { "nOrderProviderId", nOrderProviderId},
                { "strAdminStatus", strAdminStatus},
                { "nAdminRouteId", nAdminRouteId},
                { "nAdminSiteId", nAdminSiteId},
                { "nAdminProviderId", nAdminProviderId},
                { "nRegStatusId", nRegStatusId},
                { "nRegPublicityCodeId", nRegPublicityCodeId},
                { "bRegProtection", bRegProtection},
                { "nFundingProgramId", nFundingProgramId},
                { "nRefusalReasonId", nRefusalReasonId},
                { "nEntereduserId", nEntereduserId},
                { "nManufacturerId", nManufacturerId},
                { "RegistryStatusEffectiveDate", RegistryStatusEffectiveDate},
                { "RegistryPublicityCodeEffectiveDate", RegistryPublicityCodeEffectiveDate},
                { "RegistryProtectionEffectiveDate", RegistryProtectionEffectiveDate},
                { "VaccineInfoStatement1", VaccineInfoStatement1},
                { "PublishedDate1", PublishedDate1},
                { "PresentedDate1", PresentedDate1},
                { "VaccineInfoStatement2", VaccineInfoStatement2},
                { "PublishedDate2", PublishedDate2},
                { "PresentedDate2", PresentedDate2},
                { "VaccineInfoStatement3", VaccineInfoStatement3},
                { "PublishedDate3", PublishedDate3},
                { "PresentedDate3", PresentedDate3},
            };

            // The int from Execute<int> is returned unchanged. Nothing here catches exceptions, so
            // a failed call reaches the caller as whatever Client throws.
            var result = Client.Execute<int>("ClinicalImmunizations", "POST", parameters, WebExecuteType.Data);
            return result;
        }

        /// <summary>
        /// InsertInfo posts to its own sub-path. It sends dtDate1, dtDate2 and dtDate3, and none of
        /// the provider, registry or statement fields that Insert sends. Its order-date key is
        /// dtpOrderDate rather than Insert's dtOrderDate, so the two inserts use different keys for
        /// that value.
        /// </summary>
        public int InsertInfo(int nPatientId, DateTime dtDate1, DateTime dtDate2, DateTime dtDate3, int nImmunization, int VaccineId, DateTime VaccineStartDate, string AdministeredAmount, string AdministeredUnit, string VaccineLotNumber, string ManufacturerName, string ManufacturerCode, bool Active, DateTime dtpOrderDate)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId},
                { "dtDate1", dtDate1},
                { "dtDate2", dtDate2},
                { "dtDate3", dtDate3},
                { "nImmunization", nImmunization},
                { "VaccineId", VaccineId},
                { "VaccineStartDate", VaccineStartDate},
                { "AdministeredAmount", AdministeredAmount},
                { "AdministeredUnit", AdministeredUnit},
                { "VaccineLotNumber", VaccineLotNumber},
                { "ManufacturerName", ManufacturerName},
                { "ManufacturerCode", ManufacturerCode},
                { "Active", Active},
                { "dtpOrderDate", dtpOrderDate},
            };

            var result = Client.Execute<int>("ClinicalImmunizations/InsertInfo", "POST", parameters, WebExecuteType.Data);
            return result;
        }

        /// <summary>
        /// Update sends the same fields as Insert but carries two ids, nCImmunizationId and
        /// nImmunizationId, where Insert sends nImmunization. In the positional order, nPatientId
        /// and dtExpirationDate come before the two ids. The dictionary lists the ids first, but
        /// that order has no effect on which value goes under which key.
        /// </summary>
        public void Update(int nPatientId, DateTime dtExpirationDate, int nCImmunizationId, int nImmunizationId, int VaccineId, DateTime VaccineStartDate, string AdministeredAmount, string AdministeredUnit, string VaccineLotNumber, string ManufacturerName, string ManufacturerCode, bool Active, DateTime dtOrderDate, int nOrderProviderId, string strAdminStatus, int nAdminRouteId, int nAdminSiteId, int nAdminProviderId, int nRegStatusId, int nRegPublicityCodeId, bool bRegProtection, int nFundingProgramId, int nRefusalReasonId, int nEntereduserId, int nManufacturerId, DateTime RegistryStatusEffectiveDate, DateTime RegistryPublicityCodeEffectiveDate, DateTime RegistryProtectionEffectiveDate, int VaccineInfoStatement1, DateTime PublishedDate1, DateTime PresentedDate1, int VaccineInfoStatement2, DateTime PublishedDate2, DateTime PresentedDate2, int VaccineInfoStatement3, DateTime PublishedDate3, DateTime PresentedDate3)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCImmunizationId", nCImmunizationId},
                { "nImmunizationId", nImmunizationId},
                { "nPatientId", nPatientId},
                { "dtExpirationDate", dtExpirationDate},
                { "VaccineId", VaccineId},
                { "VaccineStartDate", VaccineStartDate},
                { "AdministeredAmount", AdministeredAmount},
                { "AdministeredUnit", AdministeredUnit},
                { "VaccineLotNumber", VaccineLotNumber},
                { "ManufacturerName", ManufacturerName},
                { "ManufacturerCode", ManufacturerCode},
                { "Active", Active},
                { "dtOrderDate", dtOrderDate},
                { "nOrderProviderId", nOrderProviderId},
                { "strAdminStatus", strAdminStatus},
                { "nAdminRouteId", nAdminRouteId},
                { "nAdminSiteId", nAdminSiteId},
                { "nAdminProviderId", nAdminProviderId},
                { "nRegStatusId", nRegStatusId},
                { "nRegPublicityCodeId", nRegPublicityCodeId},
                { "bRegProtection", bRegProtection},
                { "nFundingProgramId", nFundingProgramId},
                { "nRefusalReasonId", nRefusalReasonId},
                { "nEntereduserId", nEntereduserId},
                { "nManufacturerId", nManufacturerId},
                { "RegistryStatusEffectiveDate", RegistryStatusEffectiveDate},
                { "RegistryPublicityCodeEffectiveDate", RegistryPublicityCodeEffectiveDate},
                { "RegistryProtectionEffectiveDate", RegistryProtectionEffectiveDate},
                { "VaccineInfoStatement1", VaccineInfoStatement1},
                { "PublishedDate1", PublishedDate1},
                { "PresentedDate1", PresentedDate1},
                { "VaccineInfoStatement2", VaccineInfoStatement2},
                { "PublishedDate2", PublishedDate2},
                { "PresentedDate2", PresentedDate2},
                { "VaccineInfoStatement3", VaccineInfoStatement3},
                { "PublishedDate3", PublishedDate3},
                { "PresentedDate3", PresentedDate3},
            };

            // No result is read from the PUT, so nothing here reports whether a row changed.
            Client.Execute("ClinicalImmunizations", "PUT", parameters, WebExecuteType.Data);
        }

        /// <summary>
        /// UpdateStartDate identifies the row by nCImmunizationId, the same key Update uses, and
        /// sends only that id together with dtDate.
        /// </summary>
        public void UpdateStartDate(int nCImmunizationId, DateTime dtDate)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nCImmunizationId", nCImmunizationId},
                {"dtDate", dtDate}
            };

            Client.Execute("ClinicalImmunizations/UpdateStartDate", "PUT", parameters, WebExecuteType.Data);
        }

        /// <summary>
        /// Delete identifies the row with nImmunizationId plus nPatientId, not with
        /// nCImmunizationId. The key is sent as spelled, so it must stay exactly as it is.
        /// </summary>
        public void Delete(int nPatientId, int nImmunizationId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nImmunizationId", nImmunizationId}
            };

            Client.Execute("ClinicalImmunizations", "DELETE", parameters, WebExecuteType.Data);
        }
    }
}
