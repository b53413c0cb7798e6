/*
 * Reads and writes questions through the shared Client. Get fetches the "Questions" data set.
 * Insert POSTs and returns the int from Execute<int>. Update, UpdateMoveUp, UpdateMoveDown and
 * Delete send PUT or DELETE to "Questions" or one of its subroutes. The move and delete calls all
 * send the same three values: template id, question id and order number. Every write clears the
 * "Questions" cache entry afterwards, but only when Execute returned without throwing and
 * CacheClient is not null.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This is the Web Data Access Client version for Questions
    /// </summary>
    public class Questions : DataAccessObject, IQuestions
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Questions");
        }

        /// <summary>
        /// Places the new question in the template at nOrderNum. Nothing here checks that the
        /// number is unique, contiguous or in range within that template.
        /// </summary>
        public int Insert(int nQuestionTemplateId, int nOrderNum, string strQuestionName, int nQuestionType, string strAnswerText, bool bInsertLineBreak, string strAnswerTextRtf)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nQuestionTemplateId"] = nQuestionTemplateId;
            parameters["nOrderNum"] = nOrderNum;
            parameters["strQuestionName"] = strQuestionName;
            parameters["nQuestionType"] = nQuestionType;
            parameters["strAnswerText"] = strAnswerText;
            parameters["bInsertLineBreak"] = bInsertLineBreak;
            parameters["strAnswerTextRtf"] = strAnswerTextRtf;

            int result = Client.Execute<int>("Questions", "POST", parameters);

            Client.CacheClient?.ClearCache("Questions");
            return result;
        }

        /// <summary>
        /// Sends the question id and its text and type fields only. Neither the template id nor the
        /// order number is sent, so position changes go through UpdateMoveUp or UpdateMoveDown
        /// instead.
        /// </summary>
        public void Update(int nQuestionID, string strQuestionName, int nQuestionType, string strAnswerText, bool bInsertLineBreak, string strAnswerTextRtf)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nQuestionID"] = nQuestionID;
            parameters["strQuestionName"] = strQuestionName;
            parameters["nQuestionType"] = nQuestionType;
            parameters["strAnswerText"] = strAnswerText;
            parameters["bInsertLineBreak"] = bInsertLineBreak;
            parameters["strAnswerTextRtf"] = strAnswerTextRtf;

            Client.Execute("Questions", "PUT", parameters);

            Client.CacheClient?.ClearCache("Questions");
        }

        /// <summary>
        /// Passes the template id and the current order number along with the question id. No new
        /// position is computed here; only the route Questions/UpdateMoveUp tells this call apart
        /// from a move down.
        /// </summary>
        public void UpdateMoveUp(int nQuestionTemplateId, int nQuestionID, int nOrderNum)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nQuestionTemplateId"] = nQuestionTemplateId;
            parameters["nQuestionID"] = nQuestionID;
            parameters["nOrderNum"] = nOrderNum;

            Client.Execute("Questions/UpdateMoveUp", "PUT", parameters);

            Client.CacheClient?.ClearCache("Questions");
        }

        /// <summary>
        /// Sends the same three values as UpdateMoveUp; the only difference is the route,
        /// Questions/UpdateMoveDown.
        /// </summary>
        public void UpdateMoveDown(int nQuestionTemplateId, int nQuestionID, int nOrderNum)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nQuestionTemplateId"] = nQuestionTemplateId;
            parameters["nQuestionID"] = nQuestionID;
            parameters["nOrderNum"] = nOrderNum;

            Client.Execute("Questions/UpdateMoveDown", "PUT", parameters);

            Client.CacheClient?.ClearCache("Questions");
        }

        /// <summary>
        /// Uses the DELETE verb on the plain "Questions" route, so the verb, not the path,
        /// separates it from Insert and Update. The order number is sent along with both ids.
        /// </summary>
        public void Delete(int nQuestionTemplateId, int nQuestionID, int nOrderNum)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nQuestionTemplateId"] = nQuestionTemplateId;
            parameters["nQuestionID"] = nQuestionID;
            parameters["nOrderNum"] = nOrderNum;

            Client.Execute("Questions", "DELETE", parameters);

            Client.CacheClient?.ClearCache("Questions");
        }
    }
}
