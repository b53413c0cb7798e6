/*
 * Stores and removes answer rows for a chief complaint in the CCCROSAnswers table, where each row
 * also records its ROSTemplateId. Insert adds one row and Delete drops all rows for one complaint
 * id; both refresh the "CCCROSAnswers" data set and then clear its cache entry when a cache client
 * is present.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class CCCROSAnswers : DataAccessObject, ICCCROSAnswers
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("CCCROSAnswers");
        }

        public int Insert(int nCChiefComplaintID, int nROSTemplateId, int nQuestionId, int nAnswerId, int nOrderNum,
            string strComment)
        {
            string strSql =
                "INSERT INTO CCCROSAnswers (CChiefComplaintId, ROSTemplateId, QuestionId, AnswerId, OrderNum, Comment) VALUES (?cchiefcomplaintid,?rostemplateid,?questionid,?answerid,?ordernum,?comment)";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?cchiefcomplaintid", nCChiefComplaintID},
                {"?rostemplateid", nROSTemplateId},
                {"?questionid", nQuestionId},
                {"?answerid", nAnswerId},
                {"?ordernum", nOrderNum},
                {"?comment", strComment}
            };

            // Held in a local so the cache refresh can happen before the value is returned.
            int rowId = Client.Execute(strSql, dictionaryParams);

            Client.DataSetCaching.Update("CCCROSAnswers");
            Client.CacheClient?.ClearCache("CCCROSAnswers");

            return rowId;
        }

        public void Delete(int nCChiefComplaintID)
        {
            // Deletes all of the complaint's rows, whatever their ROSTemplateId.
            string strSql = "DELETE FROM CCCROSAnswers WHERE CChiefComplaintId=?cchiefcomplaintid";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?cchiefcomplaintid", nCChiefComplaintID},
            };

            Client.Execute(strSql, dictionaryParams);

            Client.DataSetCaching.Update("CCCROSAnswers");
            Client.CacheClient?.ClearCache("CCCROSAnswers");
        }
    }
}
