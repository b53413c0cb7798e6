/*
 * Declares recipient data access in which contacts, vendors and manufacturers share one interface,
 * each with its own insert and update shape. Parameter orders differ between matching insert and
 * update methods, so every call must follow its own signature.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IRecipients : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Ends with strPagerPhone, then nExternalId, then strContactType.
        /// </summary>
        int Insert(string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strFirstName, string strMiddle, string strLastName, string strAddress, bool bDisabled, string strExtension, string strAltWorkPhone, string strHomePhone, string strCellPhone, string strNotes, string strCity, string strState, string strZip, string strZip4, string strPagerPhone, int nExternalId, string strContactType);
        /// <summary>
        /// Adds separate address, city, state, zip, zip4, phone and fax sets with Order and Return
        /// suffixes. Unlike Insert, it takes no contact type or extension-free variant.
        /// </summary>
        int InsertManufacturer(string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strFirstName, string strMiddle, string strLastName, string strAddress, bool bDisabled, string strExtension, string strAltWorkPhone, string strHomePhone, string strCellPhone, string strNotes, string strCity, string strState, string strZip, string strZip4, string strPagerPhone, int nExternalId, string strAddressOrder, string strCityOrder, string strStateOrder, string strZipOrder, string strZip4Order, string strPhoneOrder, string strFaxOrder, string strAddressReturn, string strCityReturn, string strStateReturn, string strZipReturn, string strZip4Return, string strPhoneReturn, string strFaxReturn);
        /// <summary>
        /// Takes no first, middle or last name, no extension, no pager phone and no contact type.
        /// </summary>
        int InsertVendor(string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strAddress, bool bDisabled, string strAltWorkPhone, string strHomePhone, string strCellPhone, string strNotes, string strCity, string strState, string strZip, string strZip4, int nExternalId);
        /// <summary>
        /// Unlike Insert, this puts strContactType before strPagerPhone and takes no external id.
        /// </summary>
        void UpdateContact(int nRecipientId, string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strFirstName, string strMiddle, string strLastName, string strAddress, bool bDisabled, string strExtension, string strAltWorkPhone, string strHomePhone, string strCellPhone, string strNotes, string strCity, string strState, string strZip, string strZip4, string strContactType, string strPagerPhone);
        /// <summary>
        /// A shorter update with names, address, phone, fax and contact type, but no disabled flag,
        /// notes or other phones.
        /// </summary>
        void Update(int nRecipientId, string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strFirstName, string strMiddle, string strLastName, string strAddress, string strCity, string strState, string strZip, string strZip4, string strContactType);
        /// <summary>
        /// Orders fields differently from InsertVendor, with nExternalId third. It takes a
        /// strContact value that InsertVendor lacks, and no organization.
        /// </summary>
        void UpdateVendor(int nVendorId, string strName, int nExternalId, string strEmail, string strContact, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, string strHomePhone, string strAltWkPhone, string strCellPhone, string strNotes);
        /// <summary>
        /// Uses the same leading layout as UpdateVendor, with strRepresentative in the fifth
        /// position. The Order and Return sets follow in the same order as InsertManufacturer.
        /// </summary>
        void UpdateManufacturer(int nManufacturerId, string strName, int nExternalId, string strEmail, string strRepresentative, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, string strHomePhone, string strAltWkPhone, string strCellPhone, string strNotes, string strAddressOrder, string strCityOrder, string strStateOrder, string strZipOrder, string strZip4Order, string strPhoneOrder, string strFaxOrder, string strAddressReturn, string strCityReturn, string strStateReturn, string strZipReturn, string strZip4Return, string strPhoneReturn, string strFaxReturn);
        /// <summary>
        /// Takes only the recipient id, with no flag value passed.
        /// </summary>
        void UpdateDisabled(int nRecipientId);
    }
}
