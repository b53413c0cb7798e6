/*
 * Declares the prescribing contract on top of IDataAccessObject. It covers a practice address
 * update, prescriber location registration, script strings built for new prescriptions and refill
 * responses, and paged searches for pharmacies, allergies and medications. It also covers lookups
 * by id list or code and fetches of prescriptions, patient allergies and refill requests. Every
 * behavior comes from implementations.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPrescribe : IDataAccessObject
    {
        void UpdatePractice(string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strCountry, string strPhone, string strFax);
        /// <summary>
        /// Takes a whole DataSet in and returns a single DataRow; the bool is passed to the
        /// implementation to choose how status is reported.
        /// </summary>
        DataRow RegisterPrescriberLocation(DataSet dataSetPrescriberLocationScript, bool bReturnStatusAsFaultException);
        string GetNewPrescriptionNewCropScript(int nLicensedPrescriberId, int nSupervisingPrescriberId, int nMidLevelPrescriberId, int nLocationId, int nStaffUserId, DataSet dataSetNewPrescriptionInfo, string strPharmacyNCPDP);
        string GetRefillResponseNewCropScript(int nLicensedPrescriberId, int nMidLevelPrescriberId, int nLocationId, DataSet dataSetRefillResponseInfo, string strRefillRequestId);
        /// <summary>
        /// nTypeID and nDetailTypeID are nullable ints, so callers may pass null for either filter
        /// while the string filters are plain strings.
        /// </summary>
        DataTable SearchPharmacies(string strStatus, string strNCPDP, string strStoreName, string strAddress1, string strAddress2, string strTelephone, string strFax, string strCity, string strZip, string strStateAbbr, int? nTypeID, int? nDetailTypeID, string strOrderBy, int nPage);
        DataTable SearchAllergies(string strDescription, string strConceptType, string strStatus, string strOrderBy, int nPage);
        DataTable SearchMedications(string strName, bool bNameStartsWith, string strRoute, string strDosage, string strStatus, string strOrderBy, int nPage);
        DataTable SearchMedicationsInfo(string strName, string strStatus, int nPageSize);
        /// <summary>
        /// Pharmacy guids are passed as strings, not Guid values, so callers supply them in text
        /// form.
        /// </summary>
        DataTable GetPharmaciesByGuid(string[] pharmacyGuids);
        DataRow GetPharmacyByNCPDP(string strPharmacyNCPDP);
        DataTable GetAllergiesByld(int[] allergyIds);
        DataTable GetMedicationsById(int[] medicationIds);
        /// <summary>
        /// Unlike the other lookups, this returns a DateTime value rather than rows.
        /// </summary>
        DateTime GetNewCropDateTime();
        DataTable GetPrescriptions(DateTime dtDate);
        DataTable GetPrescriptionDetails(int nPatientId, DateTime dtStart, DateTime dtEnd);
        DataTable GetPatientAllergies(int nPatientId);
        DataTable GetPatientFreeTextAllergies(int nPatientId);
        DataTable GetRefillRequests();
    }
}
