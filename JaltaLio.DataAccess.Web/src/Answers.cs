/*
 * Wraps the Answers routes of Client: Get reads by name, and Insert, Update, the two move calls
 * and Delete each send a nameof-keyed dictionary and then clear the "Answers" cache entry if a
 * cache client exists. Insert carries the question ID and order number, while Update only changes
 * the name and the two text forms. Reordering and deletion all take the same three values:
 * question ID, answer ID and order number. GetHolaMundo sends no parameters and touches no cache.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Answers : DataAccessObject, IAnswers
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Answers");
        }

        /// <summary>
        /// Sends the answer with its question and position via POST and returns the int from
        /// Execute&lt;int&gt;.
        /// </summary>
        public int Insert(int nQuestionId, int nOrderNum, string strAnswerName, string strAnswerText, string strAnswerTextRtf)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nQuestionId), nQuestionId },
                { nameof(nOrderNum), nOrderNum },
                { nameof(strAnswerName), strAnswerName },
                { nameof(strAnswerText), strAnswerText },
                { nameof(strAnswerTextRtf), strAnswerTextRtf }
            };

            var result = Client.Execute<int>("Answers", "POST", parameters);

            Client.CacheClient?.ClearCache("Answers");

            return result;
        }

        /// <summary>
        /// Changes only the name and text fields; question and order are not sent, so this call
        /// cannot move an answer.
        /// </summary>
        public void Update(int nAnswerID, string strAnswerName, string strAnswerText, string strAnswerTextRtf)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nAnswerID), nAnswerID },
                { nameof(strAnswerName), strAnswerName },
                { nameof(strAnswerText), strAnswerText },
                { nameof(strAnswerTextRtf), strAnswerTextRtf }
            };

            Client.Execute("Answers", "PUT", parameters);

            Client.CacheClient?.ClearCache("Answers");
        }

        /// <summary>
        /// Passes the question, answer and current order number to the "UpdateMoveUp" route; any
        /// renumbering happens on the receiving side.
        /// </summary>
        public void UpdateMoveUp(int nQuestionId, int nAnswerID, int nOrderNum)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nQuestionId), nQuestionId },
                { nameof(nAnswerID), nAnswerID },
                { nameof(nOrderNum), nOrderNum }
            };

            Client.Execute("Answers/UpdateMoveUp", "PUT", parameters);

            Client.CacheClient?.ClearCache("Answers");
        }

        /// <summary>
        /// Mirrors UpdateMoveUp with the same three values but targets the "UpdateMoveDown" route.
        /// </summary>
        public void UpdateMoveDown(int nQuestionId, int nAnswerID, int nOrderNum)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nQuestionId), nQuestionId },
                { nameof(nAnswerID), nAnswerID },
                { nameof(nOrderNum), nOrderNum }
            };

            Client.Execute("Answers/UpdateMoveDown", "PUT", parameters);

            Client.CacheClient?.ClearCache("Answers");
        }

        /// <summary>
        /// Sends the same three values as the move calls, with the DELETE verb on the base route.
        /// </summary>
        public void Delete(int nQuestionId, int nAnswerID, int nOrderNum)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nQuestionId), nQuestionId },
                { nameof(nAnswerID), nAnswerID },
                { nameof(nOrderNum), nOrderNum }
            };

            Client.Execute("Answers", "DELETE", parameters);

            Client.CacheClient?.ClearCache("Answers");
        }

        public string GetHolaMundo()
        {
            // Null is passed for the parameters, and the string result is returned unchanged
            // without clearing any cache.
            return Client.Execute<string>("Answers/GetHolaMundo", "GET", null);
        }
    }
}
