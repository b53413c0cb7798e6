/*
 * Holds per-practice third-party keys. GetGoToMeetingKey returns the logged-in practice's stored
 * GoToMeeting key; when none is found, it creates a group through GoToMeetingInterface and saves
 * that group's key, so later calls reuse the stored value.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PracticeThirdParties : DataAccessObject
    {
        #region SELECTS
        public string GetGoToMeetingKey()
        {
            string strQuery =
                @"SELECT GoToMeetingKey FROM {PracticesPrefix}practicethirdparties WHERE PracticeId = ?PracticeId";

            Dictionary<string, object> diPars = new Dictionary<string, object>() { { "?PracticeId", Client.LoggedPracticeId } };

            string strGoToMeetingKey = Client.GetValue<string>(strQuery, diPars);

            // Null and empty both count as missing and lead to creating a group.
            if (string.IsNullOrEmpty(strGoToMeetingKey))
            {
                GoToMeetingInterface goToMeetingInterface = new GoToMeetingInterface(Client);
                // The group is created under the practice's membership user name, and its key is
                // saved before it is returned.
                strGoToMeetingKey = goToMeetingInterface.CreateGroup(Client.LoggedPracticeMembershipUserName);
                // Updates the existing row when one is stored, otherwise adds a new row.
                Insert(strGoToMeetingKey);
            }

            return strGoToMeetingKey;
        }
        #endregion SELECTS
        #region INSERTS
        /// <summary>
        /// The INSERT selects from DUAL so that its WHERE NOT EXISTS guard can apply; it adds
        /// nothing when the UPDATE has already found the practice's row.
        /// </summary>
        private void Insert(string strGoToMeetingKey)
        {
            string strQuery =
                @"UPDATE {PracticesPrefix}practicethirdparties SET GoToMeetingKey = ?GoToMeetingKey WHERE PracticeId = ?PracticeId;
                  INSERT INTO {PracticesPrefix}practicethirdparties(PracticeId, GoToMeetingKey) SELECT ?PracticeId, ?GoToMeetingKey FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM {PracticesPrefix}practicethirdparties WHERE PracticeId = ?PracticeId);";

            var diPars = new Dictionary<string, object>()
            {
                {"?PracticeId", Client.LoggedPracticeId},
                {"?GoToMeetingKey", strGoToMeetingKey}
            };

            Client.Execute(strQuery, diPars);
        }
        #endregion INSERTS



    }
}
