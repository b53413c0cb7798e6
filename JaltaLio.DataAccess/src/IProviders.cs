/*
 * Declares provider data access with three write shapes. Insert ends with HL7 settings and gender.
 * Update takes the same core fields with gender but without HL7. UpdateDetails drops gender and
 * adds account, document header, notes, country and taxonomy values.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProviders : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// The parameter is spelled nDeafultProcedureId here and in both update methods, so named
        /// arguments must use that spelling.
        /// </summary>
        int Insert(string strName, string strLicense, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nProviderUserId, int nApptResourceId, int nDeafultProcedureId, int nDefaultProductFacilityId, string strNpi, string strTaxID, string strDEA, string strCellPhone, string strHomePhone, string strAltWorkPhone, int nProviderCredId, int nSupervisingProviderId, bool bSupervisingProviderRequired, string strHL7Outgoing, string strHL7Incoming, bool bHL7Outgoing, bool bHL7Incoming, string strGender);
        void Update(int nProviderId, string strName, string strLicense, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nProviderUserId, int nApptResourceId, int nDeafultProcedureId, int nDefaultProductFacilityId, string strNpi, string strTaxID, string strDEA, string strCellPhone, string strHomePhone, string strAltWorkPhone, int nProviderCredId, int nSupervisingProviderId, bool bSupervisingProviderRequired, string strGender);
        /// <summary>
        /// Its parameters up to bSupervisingProviderRequired match Update's. It passes no gender,
        /// so callers choose between this and Update by which extra fields they hold.
        /// </summary>
        void UpdateDetails(int nProviderId, string strName, string strLicense, string strFirstName, string strMiddle, string strLastName, string strEmail, string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, int nProviderUserId, int nApptResourceId, int nDeafultProcedureId, int nDefaultProductFacilityId, string strNpi, string strTaxID, string strDEA, string strCellPhone, string strHomePhone, string strAltWorkPhone, int nProviderCredId, int nSupervisingProviderId, bool bSupervisingProviderRequired, int nENSAccountID, int nDocumentHeaderID, string strNotes, int ncountryid, int nTaxonomyId);
        /// <summary>
        /// Takes only a provider id.
        /// </summary>
        void BookingServiceUpdate(int nProviderId);
    }
}
