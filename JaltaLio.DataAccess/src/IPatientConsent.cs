/*
 * Declares the data-access contract for patient contact consent. One wide Update takes every
 * consent flag, and narrower methods change single groups: preferred method, email consent, photo
 * limits, phone flags, or removing all consents. Reads return the row by patient id and yes/no
 * checks for marketing email and text-page unsubscribes.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPatientConsent : IDataAccessObject
    {
        /// <summary>
        /// Takes every consent value at once plus a bool array named changed. The narrower methods
        /// below each repeat a subset of these values; UpdatePhoneNumbers, for example, repeats the
        /// home, cell and work flags and their BTC ids.
        /// </summary>
        void Update(int nPatientId, int nMailAddressType, bool bMail, bool bEmail, bool bHome, bool bCell, bool bWork, bool bEmailReminder, bool bEmailOtherInfo,
            bool bWorkVoicemail, bool bWorkMessage, bool bCellVoicemail, bool bCellMessage, bool bHomeVoicemail, bool bHomeMessage,
            int nPreferredContactMethod, int nWorkBTCId, int nHomeBTCId, int nCellBTCId, bool bEmailMarketing, bool bTextPage, bool bTextPageReminder, bool bTextPageMarketing,
            bool bConsentMedical, bool bConsentOffice, bool bConsentInternet, DateTime dateConsent, string strPhotoLimitation, bool bTextMedicalAndScheduling, bool[] changed);

        void UpdatePreferredContactMethod(int nPatientId, int nPreferredContactMethod);

        void UpdateConsentEmail(int nPatientId, bool bConsentToEmail);

        void UpdatePhotoLimitation(int nPatientId, bool bConsentMedical, bool bConsentOffice, bool bConsentInternet, string strPhotoLimitation);

        void UpdatePhoneNumbers(int nPatientId, bool bHome, bool bCell, bool bWork, int nWorkBTCId, int nHomeBTCId, int nCellBTCId);

        /// <summary>
        /// Takes only the patient id, so the caller cannot choose which consents are removed.
        /// </summary>
        void UpdateRemoveConsents(int nPatientId);

        DataRow GetById(int nPatientId);

        bool HasEmailConsentForMarketing(int nPatientId);

        bool IsTextPageCorrespondenceUnsubscribed(int nPatientId);

        bool IsTextPageMarketingUnsubscribed(int nPatientId);
    }
}
