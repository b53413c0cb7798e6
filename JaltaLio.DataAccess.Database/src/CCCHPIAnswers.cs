/*
 * Stores and removes the question-and-answer rows linked to a chief complaint id in the
 * CCCHPIAnswers table. Insert adds one row and Delete removes every row for one complaint id; both
 * refresh the "CCCHPIAnswers" data set and clear its cache entry.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class CCCHPIAnswers : DataAccessObject, ICCCHPIAnswers
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("CCCHPIAnswers");
        }

        public int Insert(int nCChiefComplaintID, int nQuestionId, int nAnswerId, int nOrderNum, string strComment)
        {
            string strSql =
                "INSERT INTO CCCHPIAnswers (CChiefComplaintId, QuestionId, AnswerId, OrderNum, Comment) VALUES (?cchiefcomplaintid,?questionid,?answerid,?ordernum,?comment)";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?cchiefcomplaintid", nCChiefComplaintID},
                {"?questionid", nQuestionId},
                {"?answerid", nAnswerId},
                {"?ordernum", nOrderNum},
                {"?comment", strComment}
            };

            // The value from Execute is kept so the refresh and cache clear can run before it is
            // returned.
            int rowId = Client.Execute(strSql, dictionaryParams);

            Client.DataSetCaching.Update("CCCHPIAnswers");
            Client.CacheClient?.ClearCache("CCCHPIAnswers");

            return rowId;
        }

        public void Delete(int nCChiefComplaintID)
        {
            // Removes every answer row for the complaint id at once, not a single answer.
            string strSql = "DELETE FROM CCCHPIAnswers WHERE CChiefComplaintId=?cchiefcomplaintid";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?cchiefcomplaintid", nCChiefComplaintID},
            };

            Client.Execute(strSql, dictionaryParams);

            Client.DataSetCaching.Update("CCCHPIAnswers");
            Client.CacheClient?.ClearCache("CCCHPIAnswers");
        }
    }
}
