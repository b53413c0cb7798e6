/*
 * Stores and changes one consent row per patient in the PatientConsent table, keyed by PatientId,
 * covering mail, phone, email, text and photo permissions plus a preferred contact method. Most
 * update methods first call CreateIfNeeded, which reads the row through GetById and inserts a bare
 * row when none exists, so the UPDATE that follows has a row to change. Writes that can touch the
 * email or text reminder columns clear reminder errors through Client.EventTypeRemindersSent
 * before the statement runs. Reads return the raw DataRow or boolean checks built from it. The
 * text-unsubscribe checks pair an SMS sender number with the patient's cell number. All SQL goes
 * through Client with named ?parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
	public class PatientConsent : DataAccessObject, IPatientConsent
	{
        /// <summary>
        /// Inserts a row carrying only PatientId, so every consent column takes the table's
        /// default; CreateIfNeeded is the caller that checks first whether a row already exists.
        /// </summary>
        public void Insert(int nPatientId)
        {
            string strSql = "INSERT INTO PatientConsent (PatientId) VALUES (?patientid);";

            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?patientid", nPatientId }
            };

            Client.Execute(strSql, values);
        }

        /// <summary>
        /// Read then insert: a null from GetById means there is no row, so one is created. The
        /// check and the insert are two separate statements.
        /// </summary>
        public void CreateIfNeeded(int nPatientId)
        {
            if (GetById(nPatientId) == null)
            {
                Insert(nPatientId);
            }
        }

		/// <summary>
		/// Builds a partial UPDATE from the changed array. changed[1] through changed[28] pick
		/// which of the 28 columns are written, in the same order as the parameters, and changed[0]
		/// is not read. The array therefore needs at least 29 entries, or an
		/// IndexOutOfRangeException is thrown. When no flag is set, no row is created and no SQL
		/// runs.
		/// </summary>
		public void Update(int nPatientId, int nMailAddressType, bool bMail, bool bEmail, bool bHome, bool bCell, bool bWork, bool bEmailReminder, bool bEmailOtherInfo, bool bWorkVoicemail, bool bWorkMessage, bool bCellVoicemail, bool bCellMessage, bool bHomeVoicemail, bool bHomeMessage, int nPreferredContactMethod, int nWorkBTCId, int nHomeBTCId, int nCellBTCId, bool bEmailMarketing, bool bTextPage, bool bTextPageReminder, bool bTextPageMarketing, bool bConsentMedical, bool bConsentOffice, bool bConsentInternet, DateTime dateConsent, string strPhotoLimitation, bool bTextMedicalAndScheduling, bool[] changed)
		{
			string strFields = "";
			string strSql = "";
            // Each field line takes the next flag. This list and the value list further down must
            // stay in the same order, or a column named in SET gets no matching value or is tied
            // to the wrong flag.
            int index = 1;

            if (changed[index++]) strFields += "MailAddressType=?mailaddresstype,";
            if (changed[index++]) strFields += "Mail=?mail,";
            if (changed[index++]) strFields += "Email=?email,";
            if (changed[index++]) strFields += "Home=?home,";
            if (changed[index++]) strFields += "Cell=?cell,";
            if (changed[index++]) strFields += "Work=?work,";
            if (changed[index++]) strFields += "EmailReminder=?emailreminder,";
            if (changed[index++]) strFields += "EmailOtherInfo=?emailotherinfo,";
            if (changed[index++]) strFields += "WorkVoicemail=?workvoicemail,";
            if (changed[index++]) strFields += "WorkMessage=?workmessage,";
            if (changed[index++]) strFields += "CellVoicemail=?cellvoicemail,";
            if (changed[index++]) strFields += "CellMessage=?cellmessage,";
            if (changed[index++]) strFields += "HomeVoicemail=?homevoicemail,";
            if (changed[index++]) strFields += "HomeMessage=?homemessage,";
            if (changed[index++]) strFields += "PreferredContactMethod=?preferredcontactmethod,";
            if (changed[index++]) strFields += "WorkBTCId=?workbtcid,";
            if (changed[index++]) strFields += "HomeBTCId=?homebtcid,";
            if (changed[index++]) strFields += "CellBTCId=?cellbtcid,";
            if (changed[index++]) strFields += "EmailMarketing=?emailmarketing,";
            if (changed[index++]) strFields += "TextPage=?textpage,";
            if (changed[index++]) strFields += "TextPageReminder=?textpagereminder,";
            if (changed[index++]) strFields += "TextPageMarketing=?textpagemarketing,";
            if (changed[index++]) strFields += "photosmedical=?photosmedical,";
            if (changed[index++]) strFields += "photosoffice=?photosoffice,";
            if (changed[index++]) strFields += "photosinternet=?photosinternet,";
            if (changed[index++]) strFields += "photosdate=?photosdate,";
            if (changed[index++]) strFields += "photolimitation=?photolimitation,";
            if (changed[index++]) strFields += "TextMedicalAndScheduling = ?TextMedicalAndScheduling,";

			// strFields still ends with a comma here. For example, with flags 2 and 3 set it is
			// "Mail=?mail,Email=?email,".
			if (strFields.Length > 0)
			{
                CreateIfNeeded(nPatientId);
                // Drops that trailing comma so the SET list is valid SQL, giving
                // "Mail=?mail,Email=?email" in the example above.
                strFields = strFields.Substring(0, strFields.Length - 1);
				strSql = "UPDATE PatientConsent SET " + strFields + " WHERE PatientId=?patientid";
				Dictionary<string, object> values = new Dictionary<string, object>();

                // Resets the counter so that each flag adds the value for the placeholder it put
                // into SET above.
                index = 1;
                if (changed[index++]) values.Add("?mailaddresstype", nMailAddressType);
                if (changed[index++]) values.Add("?mail", bMail);
                if (changed[index++]) values.Add("?email", bEmail);
                if (changed[index++]) values.Add("?home", bHome);
                if (changed[index++]) values.Add("?cell", bCell);
                if (changed[index++]) values.Add("?work", bWork);
                if (changed[index++]) values.Add("?emailreminder", bEmailReminder);
                if (changed[index++]) values.Add("?emailotherinfo", bEmailOtherInfo);
                if (changed[index++]) values.Add("?workvoicemail", bWorkVoicemail);
                if (changed[index++]) values.Add("?workmessage", bWorkMessage);
                if (changed[index++]) values.Add("?cellvoicemail", bCellVoicemail);
                if (changed[index++]) values.Add("?cellmessage", bCellMessage);
                if (changed[index++]) values.Add("?homevoicemail", bHomeVoicemail);
                if (changed[index++]) values.Add("?homemessage", bHomeMessage);
                if (changed[index++]) values.Add("?preferredcontactmethod", nPreferredContactMethod);
                if (changed[index++]) values.Add("?workbtcid", nWorkBTCId);
                if (changed[index++]) values.Add("?homebtcid", nHomeBTCId);
                if (changed[index++]) values.Add("?cellbtcid", nCellBTCId);
                if (changed[index++]) values.Add("?emailmarketing", bEmailMarketing);
                if (changed[index++]) values.Add("?textpage", bTextPage);
                if (changed[index++]) values.Add("?textpagereminder", bTextPageReminder);
                if (changed[index++]) values.Add("?textpagemarketing", bTextPageMarketing);
                if (changed[index++]) values.Add("?photosmedical", bConsentMedical);
                if (changed[index++]) values.Add("?photosoffice", bConsentOffice);
                if (changed[index++]) values.Add("?photosinternet", bConsentInternet);
                if (changed[index++]) values.Add("?photosdate", dateConsent);
                if (changed[index++]) values.Add("?photolimitation", strPhotoLimitation);
                if (changed[index++]) values.Add("?TextMedicalAndScheduling", bTextMedicalAndScheduling);
                // PatientId is always bound because the WHERE clause always uses it.
                values.Add("?patientid", nPatientId);

                // Checks the built SQL text, not the flags: reminder errors are cleared whenever
                // Email, EmailReminder, TextPage or TextPageReminder is in the SET list, and this
                // happens before the update runs. Contains is case-sensitive, so these checks
                // depend on the exact column spellings used above.
                if (strSql.Contains("Email=") || strSql.Contains("EmailReminder=") || strSql.Contains("TextPage=") || strSql.Contains("TextPageReminder="))
                {
                    Client.EventTypeRemindersSent.DeleteErrors(nPatientId);
                }

                Client.Execute(strSql, values);
            }
		}

        /// <summary>
        /// Writes only the preferred contact method, after making sure the row exists.
        /// </summary>
        public void UpdatePreferredContactMethod(int nPatientId, int nPreferredContactMethod)
        {
            CreateIfNeeded(nPatientId);
            string strSql = "UPDATE patientconsent SET preferredcontactmethod = ?preferredcontactmethod WHERE PatientId = ?patientid";
            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?preferredcontactmethod", nPreferredContactMethod }, { "?patientid", nPatientId }
            };
            Client.Execute(strSql, values);
        }

        /// <summary>
        /// One email flag is written to Email and to the three email detail columns, and one text
        /// flag to TextPage and its three detail columns. Each named parameter is bound once and
        /// reused in every place it appears.
        /// </summary>
        public void UpdateBooker(int nPatientId, bool bCell, bool bWork, bool bHome, bool bEmail, bool bTextPage, int nPreferredContactMethod)
        {
            CreateIfNeeded(nPatientId);
            string sql = "UPDATE PatientConsent SET Cell=?cell, Work=?work, Home=?home, Email=?email, EmailReminder=?email, EmailMarketing=?email, EmailOtherInfo=?email, TextPage=?TextPage, TextPageReminder=?TextPage, TextPageMarketing=?TextPage, TextMedicalAndScheduling=?TextPage, PreferredContactMethod=?preferredcontactmethod WHERE PatientId=?patientid";
            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?cell", bCell }, { "?work", bWork }, { "?home", bHome }, { "?email", bEmail }, { "?TextPage", bTextPage }, { "?preferredcontactmethod", nPreferredContactMethod }, { "?patientid", nPatientId }
            };
            Client.Execute(sql, values);
        }

        /// <summary>
        /// Besides the email flag, this also sets the preferred contact method to 3, whether
        /// consent is granted or withdrawn.
        /// </summary>
        public void UpdateConsentEmail(int nPatientId, bool bConsentToEmail)
        {
            CreateIfNeeded(nPatientId);
            string sql = "UPDATE patientconsent SET email = ?email, PreferredContactMethod=3 WHERE PatientId = ?patientid";
            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?email", bConsentToEmail }, { "?patientid", nPatientId }
            };
            Client.Execute(sql, values);
        }

        /// <summary>
        /// Writes Cell and every email and text column in one statement. Unlike Update, it clears
        /// reminder errors on each call, whatever the values.
        /// </summary>
        public void UpdateSendEmailText( int nPatientId, bool bCallCellPhone, bool bSendEmail,
            bool bSendEmailOkForApptReminder, bool bSendEmailOKForMedical, bool bSendEmailOkForSpecialOffers,
            bool bSendText, bool bSendTextOkForApptReminder, bool bSendTextOKForMedical, bool bSendTextOkForSpecialOffers)
        {
            CreateIfNeeded(nPatientId);

            string sql = @"UPDATE PatientConsent SET
                Cell = ?Cell,

                Email = ?Email,
                EmailReminder = ?EmailReminder,
                EmailOtherInfo = ?EmailOtherInfo,
                EmailMarketing = ?EmailMarketing,

                TextPage = ?TextPage,
                TextPageReminder = ?TextPageReminder,
                TextMedicalAndScheduling = ?TextMedicalAndScheduling,
                TextPageMarketing = ?TextPageMarketing

            WHERE PatientId = ?PatientId";
            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?PatientId", nPatientId }, { "?Cell", bCallCellPhone },
                { "?Email", bSendEmail }, { "?EmailReminder", bSendEmailOkForApptReminder }, { "?EmailOtherInfo", bSendEmailOKForMedical }, { "?EmailMarketing", bSendEmailOkForSpecialOffers },
                { "?TextPage", bSendText }, { "?TextPageReminder", bSendTextOkForApptReminder }, { "?TextMedicalAndScheduling", bSendTextOKForMedical }, { "?TextPageMarketing", bSendTextOkForSpecialOffers }
            };

            // Runs before the update, the same order that Update keeps.
            Client.EventTypeRemindersSent.DeleteErrors(nPatientId);

            Client.Execute(sql, values);
        }

        /// <summary>
        /// Writes the three photo consent flags and the limitation text together.
        /// </summary>
        public void UpdatePhotoLimitation(int nPatientId, bool bConsentMedical, bool bConsentOffice, bool bConsentInternet, string strPhotoLimitation)
        {
            CreateIfNeeded(nPatientId);
            string sql = "UPDATE PatientConsent SET photosmedical=?photosmedical, photosoffice=?photosoffice, photosinternet=?photosinternet, photolimitation=?photolimitation WHERE PatientId=?patientid";
            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?photosmedical", bConsentMedical }, { "?photosoffice", bConsentOffice }, { "?photosinternet", bConsentInternet }, { "?photolimitation", strPhotoLimitation }, { "?patientid", nPatientId }
            };
            Client.Execute(sql, values);
        }

        /// <summary>
        /// Sets the three phone flags and the three ...BTCId values in one statement.
        /// </summary>
        public void UpdatePhoneNumbers(int nPatientId, bool bHome, bool bCell, bool bWork, int nWorkBTCId, int nHomeBTCId, int nCellBTCId)
        {
            CreateIfNeeded(nPatientId);
            string sql = "UPDATE PatientConsent SET Home=?home, Cell=?cell, Work=?work, WorkBTCId=?workbtcid, HomeBTCId=?homebtcid, CellBTCId=?cellbtcid WHERE PatientId=?patientid";
            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?home", bHome }, { "?cell", bCell }, { "?work", bWork }, { "?workbtcid", nWorkBTCId }, { "?homebtcid", nHomeBTCId }, { "?cellbtcid", nCellBTCId }, { "?patientid", nPatientId }
            };
            Client.Execute(sql, values);
        }

        /// <summary>
        /// Sets every contact consent column to 0. MailAddressType, PreferredContactMethod, the
        /// ...BTCId columns and the photo columns keep their values. It does not call
        /// CreateIfNeeded, so for a patient with no row the UPDATE matches nothing.
        /// </summary>
        public void UpdateRemoveConsents(int nPatientId)
        {
            string sql = @"UPDATE PatientConsent
                            SET
                            work = 0, workvoicemail = 0, WorkMessage = 0, Cell = 0, CellVoicemail = 0, CellMessage = 0,
  	                        Home = 0, HomeVoicemail = 0, HomeMessage = 0, email = 0, emailreminder = 0, emailotherinfo = 0,
  	                        emailmarketing = 0, mail = 0, textpage = 0, textpagereminder = 0, TextMedicalAndScheduling = 0,
                            textpagemarketing = 0
                        WHERE PatientId = ?patientid";
            Dictionary<string, object> values = new Dictionary<string, object>() {
                                { "?patientid", nPatientId }
            };
            Client.Execute(sql, values);
        }

        /// <summary>
        /// Email is derived rather than passed: it is true when either detail flag is set. Reminder
        /// true with other info false writes Email=1, and both false writes Email=0.
        /// </summary>
        public void UpdateEmailConsent(int nPatientId, bool bEmailReminder, bool bEmailOtherInfo)
        {
            CreateIfNeeded(nPatientId);
            string sql = "UPDATE PatientConsent SET Email=?email , emailreminder=?emailreminder, emailotherinfo=?emailotherinfo WHERE PatientId=?patientid";
            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?email", (bEmailReminder | bEmailOtherInfo) }, { "?emailreminder", bEmailReminder }, { "?emailotherinfo", bEmailOtherInfo }, { "?patientid", nPatientId }
            };
            Client.Execute(sql, values);
        }

        /// <summary>
        /// Returns the patient's row from Client.GetDataRow; CreateIfNeeded and the Has... checks
        /// treat null as no row.
        /// </summary>
        public DataRow GetById(int nPatientId)
        {
            string strSql = "SELECT * FROM PatientConsent WHERE PatientId = ?patientid;";
            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?patientid", nPatientId }
            };
            return Client.GetDataRow(strSql, values);
        }

        /// <summary>
        /// Needs both the general email flag and EmailOtherInfo; a missing row gives false.
        /// </summary>
        public bool HasEmailMedicalScheduleConsent(int nPatientId)
        {
            DataRow row = GetById(nPatientId);
            return row != null && (Convert.ToBoolean(row["email"]) && Convert.ToBoolean(row["EmailOtherInfo"]));
        }

		/// <summary>
		/// Same pattern as above, with emailmarketing as the second flag.
		/// </summary>
		public bool HasEmailConsentForMarketing(int nPatientId)
		{
			DataRow row = GetById(nPatientId);
			return row != null && (Convert.ToBoolean(row["email"]) && Convert.ToBoolean(row["emailmarketing"]));
		}

		/// <summary>
		/// When SMS is disabled for the practice, this returns false without any lookup.
		/// </summary>
		public bool IsTextPageCorrespondenceUnsubscribed(int nPatientId)
        {
            if (!Client.Practices.IsSmsEnabled())
            {
                return false;
            }

            // The unsubscribe lookup is keyed by a pair of numbers: the practice's correspondence
            // sender and the patient's cell number.
            string sSender = Client.Sms.GetCorrespondencePhoneNumber();
            string sReceiver = Client.PatientPresentAddress.GetPatientCellNumber(nPatientId);

            return Client.TextPageUnsuscribed.GetUnsuscribedBySenderAndReceiver(sSender, sReceiver);
        }

        /// <summary>
        /// Uses the marketing sender number instead, and does not check whether SMS is enabled.
        /// </summary>
        public bool IsTextPageMarketingUnsubscribed(int nPatientId)
        {
            string sSender = Client.Sms.GetMarketingPhoneNumber();
            string sReceiver = Client.PatientPresentAddress.GetPatientCellNumber(nPatientId);

            return Client.TextPageUnsuscribed.GetUnsuscribedBySenderAndReceiver(sSender, sReceiver);
        }

        /// <summary>
        /// Counts patients in the list whose TextPage and TextPageMarketing are both 1.
        /// </summary>
        public int GetCountWithTextPageMarketingEnabled(List<int> lstPatientIds)
        {
            // An empty list gets a 0 added so the IN clause is never empty. This changes the
            // caller's list, and any rows with PatientId 0 are then counted.
            if (lstPatientIds.Count <= 0)
            {
                lstPatientIds.Add(0);
            }

            // The doubled ?? prefix marks the list parameter, which is bound to the whole
            // List<int>.
            string strSql = "SELECT COUNT(PatientId) FROM PatientConsent WHERE PatientId IN(??PatientIds) AND TextPage = 1 AND TextPageMarketing = 1";
            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "??PatientIds", lstPatientIds }
            };
            return Client.GetValue<int>(strSql, values);
        }

        /// <summary>
        /// With Mail true, the stored address type is replaced and Mail is set to 1. With Mail
        /// false, the type is kept and Mail is cleared only if the stored type equals
        /// nMailAddressType. For example, with stored type 2 the call (id, 2, false) writes Mail=0,
        /// while (id, 1, false) leaves Mail as it was.
        /// </summary>
        public void UpdateMailAddressType(int nPatientId, int nMailAddressType, bool Mail )
        {
            CreateIfNeeded( nPatientId );
            // The bool is formatted into the SQL text as True or False, so IF({0}=1, ...) compares
            // that keyword with 1 in the database instead of using a bound parameter.
            string sql = string.Format( "UPDATE patientconsent SET MailAddressType = IF({0}=1, ?MailAddressType, MailAddressType)", Mail );
            if(Mail)
            {
                sql += ", Mail = 1 ";
            }
            else
            {
                // nMailAddressType is formatted into the text as an integer; only ?MailAddressType
                // and ?patientid are bound.
                sql += string.Format( ", Mail = IF(MailAddressType = {0}, 0, Mail) ", nMailAddressType );
            }
            sql += "WHERE PatientId = ?patientid";
            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?MailAddressType", nMailAddressType }, { "?patientid", nPatientId }
            };
            Client.Execute( sql, values );
        }
    }
}
