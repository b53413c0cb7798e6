/*
 * Reads the clinical reminder list and writes reminders through the inherited Client, keeping an
 * optional cache in step with writes. Get asks for the data set by the name "ClinicalReminders".
 * Insert and Update pass that same name to CacheClient.ClearCache once their write returns. The
 * null-conditional call lets writes work when no CacheClient is set; the clear is then skipped.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalReminders : DataAccessObject, IClinicalReminders
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ClinicalReminders");
        }
        
        public int Insert(string Name, string Summary, int UserId, int RemindedTime, int RemindedInterval, bool Disabled, bool ComplianceDashboard, int AddTime, int AddInterval, bool RequirePrevious24months)
        {
            var parameters = new Dictionary<string, object>
            {
                { "Name", Name }, { "Summary", Summary }, { "UserId", UserId }, { "RemindedTime", RemindedTime }, { "RemindedInterval", RemindedInterval }, { "Disabled", Disabled }, { "ComplianceDashboard", ComplianceDashboard }, { "AddTime", AddTime }, { "AddInterval", AddInterval }, { "RequirePrevious24months", RequirePrevious24months }
            };

            var result = Client.Execute<int>("ClinicalReminders", "POST", parameters);
            // The clear runs only after Execute returns. If Execute throws, the exception leaves
            // before this line and nothing is cleared. The result is held in a local so the clear
            // can run before it is returned.
            Client.CacheClient?.ClearCache("ClinicalReminders");
            return result;
        }

        public void Update(int ClinicalReminderId, string Name, string Summary, int UserId, int RemindedTime, int RemindedInterval, bool Disabled, bool ComplianceDashboard, int AddTime, int AddInterval, bool RequirePrevious24months)
        {
            // Sends the same fields as Insert, plus ClinicalReminderId to name the reminder being
            // changed.
            var parameters = new Dictionary<string, object>
            {
                { "Name", Name }, { "Summary", Summary }, { "UserId", UserId }, { "RemindedTime", RemindedTime }, { "RemindedInterval", RemindedInterval }, { "Disabled", Disabled }, { "ClinicalReminderId", ClinicalReminderId }, { "ComplianceDashboard", ComplianceDashboard }, { "AddTime", AddTime }, { "AddInterval", AddInterval }, { "RequirePrevious24months", RequirePrevious24months }
            };

            Client.Execute("ClinicalReminders", "PUT", parameters);
            Client.CacheClient?.ClearCache("ClinicalReminders");
        }
    }
}
