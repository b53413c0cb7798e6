/*
 * Declares referring doctor data access. Insert and Update take the same twenty-five fields, with
 * Update adding the id first. UpdateRecipient is a narrower update of names, email, address, phone
 * and fax. Merge joins records.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IReferringDoctors : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strName, string strExternalId, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, string strFirstName, string strMI, string strLastName, string strNPI, string strCellPhone, string strHomePhone, string strAltWkPhone, string strNotes, string strPagerPhone, bool bPrimarycarePhysician, int nSupervisingReferringDoctorId, int nCountryId, int nTaxonomyId);
        void Update(int nReferringDoctorId, string strName, string strExternalId, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, string strFirstName, string strMI, string strLastName, string strNPI, string strCellPhone, string strHomePhone, string strAltWkPhone, string strNotes, string strPagerPhone, bool bPrimarycarePhysician, int nSupervisingReferringDoctorId, int nCountryId, int nTaxonomyId);
        /// <summary>
        /// Passes no flags, phones beyond phone and fax, NPI or other ids besides the doctor id.
        /// </summary>
        void UpdateRecipient(int nReferringDoctorId, string strName, string strEmail, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strFirstName, string strMI, string strLastName);
        /// <summary>
        /// Takes the new id as an int and the old ids together in one string, not a list.
        /// </summary>
        void Merge(int nNewId, string strOldIds);
    }
}
