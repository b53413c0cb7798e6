/*
 * Reads and writes rows of the QuestionTemplates table through the inherited Client. Get returns
 * the data set Client holds under the name "QuestionTemplates". Insert and Update run
 * parameterized SQL and then call DataSetCaching.Update and CacheClient.ClearCache, in that order,
 * with that same name, so later reads through Get pick up the change.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class QuestionTemplates : DataAccessObject, IQuestionTemplates
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("QuestionTemplates");
        }

        /// <summary>
        /// The four arguments are bound to named ?-parameters rather than written into the SQL
        /// text. The method returns whatever Client.Execute yields for the insert.
        /// </summary>
        public int Insert(int nTemplateType, string strTemplateName,
                              string strDisplayName, Boolean bDisabled)
        {
            string statement = "INSERT INTO QuestionTemplates (TemplateType, TemplateName, DisplayName, Disabled) VALUES (?templatetype,?templatename,?displayname,?disabled)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?templatetype", nTemplateType },
                                                            { "?templatename", strTemplateName },
                                                            { "?displayname", strDisplayName },
                                                            { "?disabled", bDisabled }
                                                        };

            var nQuestionTemplateId = Client.Execute(statement, parameters);
            // The cache refresh runs only after Execute returns, so if Execute throws, neither
            // cache call is reached. The ?. operator skips ClearCache when no CacheClient is set.
            Client.DataSetCaching.Update("QuestionTemplates");
            Client.CacheClient?.ClearCache("QuestionTemplates");
            return nQuestionTemplateId;
        }

        /// <summary>
        /// TemplateType is not in the SET list, so a template keeps the type it was inserted with.
        /// Only the name, the display name and the disabled flag change.
        /// </summary>
        public void Update(int nQuestionTemplateID, string strTemplateName,
            string strDisplayName, Boolean bDisabled)
        {
            string statement = "UPDATE QuestionTemplates SET TemplateName=?templatename, DisplayName=?displayname, Disabled=?disabled WHERE QuestionTemplateId=?questiontemplateid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?templatename", strTemplateName },
                                                            { "?displayname", strDisplayName },
                                                            { "?disabled", bDisabled },
                                                            { "?questiontemplateid", nQuestionTemplateID }
                                                        };

            Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("QuestionTemplates");
            Client.CacheClient?.ClearCache("QuestionTemplates");
        }
    }
}
