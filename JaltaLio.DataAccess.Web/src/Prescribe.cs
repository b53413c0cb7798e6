/*
 * Forwards prescribing calls to the "Prescribe/..." routes of the shared Client. Each method packs
 * its arguments into a dictionary keyed by the parameter names. It then calls Execute, Execute<T>,
 * GetDataTable or GetDataRow to match the result type it returns. UpdatePractice uses PUT.
 * Registration, the script builders, most searches and the id-array lookups use POST, and the rest
 * use GET. No method holds state or checks its arguments, so nulls, nullable ints and DataSets go
 * into the dictionary as given.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace JaltaLio.DataAccess.Web
{
    public class Prescribe : DataAccessObject, IPrescribe
    {
        #region IPrescribe Members

        /// <summary>
        /// Sends nine address and contact strings with PUT. Nothing is returned.
        /// </summary>
        public void UpdatePractice(string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strCountry, string strPhone, string strFax)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"strAddress", strAddress},
                {"strApt", strApt},
                {"strCity", strCity},
                {"strState", strState},
                {"strZip", strZip},
                {"strZip4", strZip4},
                {"strCountry", strCountry},
                {"strPhone", strPhone},
                {"strFax", strFax}
            };
            Client.Execute("Prescribe/UpdatePractice", "PUT", data, WebExecuteType.NoFaultException);
        }

        /// <summary>
        /// bReturnStatusAsFaultException is only a value in the dictionary. This method passes no
        /// WebExecuteType, so the flag does not change local error handling.
        /// </summary>
        public DataRow RegisterPrescriberLocation(DataSet dataSetPrescriberLocationScript, bool bReturnStatusAsFaultException)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"dataSetPrescriberLocationScript", dataSetPrescriberLocationScript},
                {"bReturnStatusAsFaultException", bReturnStatusAsFaultException}
            };
            return Client.GetDataRow("Prescribe/RegisterPrescriberLocation", "POST", data);
        }

        /// <summary>
        /// POSTs the prescriber, location and staff ids, the prescription DataSet and the pharmacy
        /// code, and returns the string the service yields.
        /// </summary>
        public string GetNewPrescriptionNewCropScript(int nLicensedPrescriberId, int nSupervisingPrescriberId, int nMidLevelPrescriberId, int nLocationId, int nStaffUserId, DataSet dataSetNewPrescriptionInfo, string strPharmacyNCPDP)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nLicensedPrescriberId", nLicensedPrescriberId},
                {"nSupervisingPrescriberId", nSupervisingPrescriberId},
                {"nMidLevelPrescriberId", nMidLevelPrescriberId},
                {"nLocationId", nLocationId},
                {"nStaffUserId", nStaffUserId},
                {"dataSetNewPrescriptionInfo", dataSetNewPrescriptionInfo},
                {"strPharmacyNCPDP", strPharmacyNCPDP}
            };
            return Client.Execute<string>("Prescribe/GetNewPrescriptionNewCropScript", "POST", data, WebExecuteType.NoFaultException);
        }

        /// <summary>
        /// Has the same shape as GetNewPrescriptionNewCropScript, but with a refill DataSet and a
        /// refill request id in place of the supervising and staff ids and the pharmacy code.
        /// </summary>
        public string GetRefillResponseNewCropScript(int nLicensedPrescriberId, int nMidLevelPrescriberId, int nLocationId, DataSet dataSetRefillResponseInfo, string strRefillRequestId)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nLicensedPrescriberId", nLicensedPrescriberId},
                {"nMidLevelPrescriberId", nMidLevelPrescriberId},
                {"nLocationId", nLocationId},
                {"dataSetRefillResponseInfo", dataSetRefillResponseInfo},
                {"strRefillRequestId", strRefillRequestId}
            };
            return Client.Execute<string>("Prescribe/GetRefillResponseNewCropScript", "POST", data, WebExecuteType.NoFaultException);
        }

        public DataTable SearchPharmacies(string strStatus, string strNCPDP, string strStoreName, string strAddress1, string strAddress2, string strTelephone, string strFax, string strCity, string strZip, string strStateAbbr, int? nTypeID, int? nDetailTypeID, string strOrderBy, int nPage)
        {
            // nTypeID and nDetailTypeID may be null and are still sent under their keys. nPage
            // chooses the page of results.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"strStatus", strStatus},
                {"strNCPDP", strNCPDP},
                {"strStoreName", strStoreName},
                {"strAddress1", strAddress1},
                {"strAddress2", strAddress2},
                {"strTelephone", strTelephone},
                {"strFax", strFax},
                {"strCity", strCity},
                {"strZip", strZip},
                {"strStateAbbr", strStateAbbr},
                {"nTypeID", nTypeID},
                {"nDetailTypeID", nDetailTypeID},
                {"strOrderBy", strOrderBy},
                {"nPage", nPage}
            };
            return Client.GetDataTable("Prescribe/SearchPharmacies", "POST", data);
        }

        public DataTable SearchAllergies(string strDescription, string strConceptType, string strStatus, string strOrderBy, int nPage)
        {
            // Same paging arguments, strOrderBy and nPage, as the other POST searches.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"strDescription", strDescription},
                {"strConceptType", strConceptType},
                {"strStatus", strStatus},
                {"strOrderBy", strOrderBy},
                {"nPage", nPage}
            };
            return Client.GetDataTable("Prescribe/SearchAllergies", "POST", data);
        }

        /// <summary>
        /// bNameStartsWith is sent next to strName as a separate flag.
        /// </summary>
        public DataTable SearchMedications(string strName, bool bNameStartsWith, string strRoute, string strDosage, string strStatus, string strOrderBy, int nPage)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"strName", strName},
                {"bNameStartsWith", bNameStartsWith},
                {"strRoute", strRoute},
                {"strDosage", strDosage},
                {"strStatus", strStatus},
                {"strOrderBy", strOrderBy},
                {"nPage", nPage}
            };
            return Client.GetDataTable("Prescribe/SearchMedications", "POST", data);
        }

        /// <summary>
        /// Uses GET and takes a page size but no page number, unlike SearchMedications.
        /// </summary>
        public DataTable SearchMedicationsInfo(string strName, string strStatus, int nPageSize)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"strName", strName},
                {"strStatus", strStatus},
                {"nPageSize", nPageSize}
            };
            return Client.GetDataTable("Prescribe/SearchMedicationsInfo", "GET", data);
        }

        /// <summary>
        /// The GUID array travels under a single key in one POST.
        /// </summary>
        public DataTable GetPharmaciesByGuid(string[] pharmacyGuids)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"pharmacyGuids", pharmacyGuids}
            };
            return Client.GetDataTable("Prescribe/GetPharmaciesByGuid", "POST", data);
        }

        public DataRow GetPharmacyByNCPDP(string strPharmacyNCPDP)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"strPharmacyNCPDP", strPharmacyNCPDP}
            };
            return Client.GetDataRow ("Prescribe/GetPharmacyByNCPDP", "GET", data);
        }

        /// <summary>
        /// The method and route name are both spelled "GetAllergiesByld". A rename must change both
        /// together, or the two will no longer match.
        /// </summary>
        public DataTable GetAllergiesByld(int[] allergyIds)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"allergyIds", allergyIds}
            };
            return Client.GetDataTable("Prescribe/GetAllergiesByld", "POST", data);
        }

        public DataTable GetMedicationsById(int[] medicationIds)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"medicationIds", medicationIds}
            };
            return Client.GetDataTable("Prescribe/GetMedicationsById", "POST", data);
        }

        /// <summary>
        /// No arguments. Returns the DateTime from Execute&lt;DateTime&gt;.
        /// </summary>
        public DateTime GetNewCropDateTime()
        {
            return Client.Execute<DateTime>("Prescribe/GetNewCropDateTime", "GET", null, WebExecuteType.NoFaultException);
        }

        /// <summary>
        /// Fetches prescriptions for the one date given.
        /// </summary>
        public DataTable GetPrescriptions(DateTime dtDate)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"dtDate", dtDate}
            };
            return Client.GetDataTable("Prescribe/GetPrescriptions", "GET",data);
        }

        /// <summary>
        /// The date range is sent as two separate values, and there is no check that dtStart comes
        /// before dtEnd.
        /// </summary>
        public DataTable GetPrescriptionDetails(int nPatientId, DateTime dtStart, DateTime dtEnd)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"dtStart", dtStart},
                {"dtEnd", dtEnd}
            };
            return Client.GetDataTable("Prescribe/GetPrescriptionDetails", "GET", data);
        }

        public DataTable GetPatientAllergies(int nPatientId)
        {
            // The trailing comma after the single entry is valid in a C# collection initializer.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
            };
            return Client.GetDataTable("Prescribe/GetPatientAllergies", "GET", data);
        }

        public DataTable GetPatientFreeTextAllergies(int nPatientId)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId}
            };
            return Client.GetDataTable("Prescribe/GetPatientFreeTextAllergies", "GET", data);
        }

        /// <summary>
        /// Passes null data because the route takes no parameters.
        /// </summary>
        public DataTable GetRefillRequests()
        {
            return Client.GetDataTable("Prescribe/GetRefillRequests", "GET", null);
        }
        #endregion
    }
}
