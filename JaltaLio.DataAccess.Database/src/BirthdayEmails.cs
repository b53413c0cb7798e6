/*
 * Manages a one-row settings table for birthday emails, addressed as Id 1 in every statement here.
 * Get makes sure that row exists by inserting defaults when it is absent. Update rewrites the row,
 * and GetTemplateInformation reads it together with the names of the chosen female and male
 * templates.
 */
namespace JaltaLio.DataAccess.Database
{
    using System.Data;
    using System.Collections.Generic;

    /// <summary>
    /// BirthdayEmails columns:
    /// Id, TimePriorToSendType, TimePriorToSendValue, FemaleTemplateId, MaleTemplateId
    /// </summary>
    public class BirthdayEmails : DataAccessObject, IBirthdayEmails
    {
        #region Public Members

        public DataSet Get()
        {
            DataSet result = Client.GetDataSetByName("BirthdayEmails");

            // Rows.Find needs a primary key and throws MissingPrimaryKeyException without one, so
            // the first column is made the key when the loaded table has none.
            if (result.Tables[0].PrimaryKey == null || result.Tables[0].PrimaryKey.Length == 0)
            {
                result.Tables[0].PrimaryKey = new DataColumn[] { result.Tables[0].Columns[0] };
            }

            // If row 1 is missing, a default row is written and the table is fetched again. Insert
            // refreshes the named data set before that second fetch runs.
            if (result == null || result.Tables.Count == 0 || result.Tables[0].Rows.Count == 0 || result.Tables[0].Rows.Find(1) == null)
            {
                //Insert default row.
                Insert();
                return Client.GetDataSetByName("BirthdayEmails");
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Writes the default settings row with Id 1: send timing in days with value 0, and both
        /// template ids 0. EmailSubject and Disabled are not supplied, so they take the table's
        /// defaults. It is private, and Get is its caller here.
        /// </summary>
        private int Insert()
        {
            string strSql = "INSERT INTO BirthdayEmails (Id, TimePriorToSendType, TimePriorToSendValue, FemaleTemplateId, MaleTemplateId) " +
                            "VALUES(1, ?TimePriorToSendType, ?TimePriorToSendValue, ?FemaleTemplateId, ?MaleTemplateId)";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?TimePriorToSendType", (int)TimePriorToSendType.Days },
                { "?TimePriorToSendValue", 0 },
                { "?FemaleTemplateId", 0 },
                { "?MaleTemplateId", 0 }
            };

            int result = Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("BirthdayEmails");
            Client.CacheClient?.ClearCache("BirthdayEmails");
            return result;
        }

        /// <summary>
        /// Overwrites the settings row. Because of WHERE Id = 1, the call changes nothing if Get
        /// has not yet created that row.
        /// </summary>
        public void Update(int eTimePriorToSendType,
                           int nTimePriorToSendValue,
                           int nFemaleTemplateId,
                           int nMaleTemplateId,
                           string strEmailSubject,
                           bool bDisabled)
        {
            string strSql = "UPDATE BirthdayEmails SET TimePriorToSendType = ?TimePriorToSendType, TimePriorToSendValue = ?TimePriorToSendValue, FemaleTemplateId = ?FemaleTemplateId, MaleTemplateId = ?MaleTemplateId, EmailSubject = ?EmailSubject, Disabled = ?Disabled " +
                            "WHERE Id = 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?TimePriorToSendType", eTimePriorToSendType },
                { "?TimePriorToSendValue", nTimePriorToSendValue },
                { "?FemaleTemplateId", nFemaleTemplateId },
                { "?MaleTemplateId", nMaleTemplateId },
                { "?EmailSubject", strEmailSubject },
                { "?Disabled", bDisabled }
            };

            Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("BirthdayEmails");
            Client.CacheClient?.ClearCache("BirthdayEmails");
        }

        public DataRow GetTemplateInformation()
        {
            // Template names come from LEFT JOINs, so a template id of 0, or one with no
            // DocumentTemplates row, yields a NULL name while the rest of the row is still
            // returned.
            string strSql = "SELECT\r\n" +
                            "\t                            TimePriorToSendType,\r\n" +
                            "\t                            TimePriorToSendValue,\r\n" +
                            "\t                            FemaleTemplateId,\r\n" +
                            "\t                            MaleTemplateId,\r\n" +
                            "\t                            FemaleTemplate.TemplateName AS FemaleTemplateName,\r\n" +
                            "\t                            MaleTemplate.TemplateName AS MaleTemplateName,\r\n" +
                            "\t                            EmailSubject,\r\n" +
                            "\t                            BirthdayEmails.Disabled\r\n" +
                            "                            FROM BirthdayEmails\r\n" +
                            "                            LEFT JOIN DocumentTemplates AS FemaleTemplate ON BirthdayEmails.FemaleTemplateId = FemaleTemplate.DocumentTemplateId\r\n" +
                            "                            LEFT JOIN DocumentTemplates AS MaleTemplate ON BirthdayEmails.MaleTemplateId = MaleTemplate.DocumentTemplateId\r\n" +
                            "                            WHERE BirthdayEmails.Id = 1";

            return Client.GetDataRow(strSql, null);
        }

        #endregion Public Members
    }
}
