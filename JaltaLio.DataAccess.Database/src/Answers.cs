using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Database methods for returning all records in the Answers table 
    /// or returning the records associated with a specific Question.
    /// </summary>
    public class Answers : DataAccessObject, IAnswers
    {
        /// <summary>
        /// Retrieves all Answers.
        /// </summary>
        /// <strongpreturns>DataSet objects being returned.</strongpreturns>
        public DataSet Get()
        {
            // Returns the answers for all questions. Filtering by question is left to the caller.
            return Client.GetDataSetByName("Answers");
        }

        /// <summary>
        /// Inserts a new record in the Answers table.
        /// </summary>
        /// <param name="nQuestionId">The Question in which the answer will be associated with.</param>
        /// <param name="nOrderNum">Order Number of the answer.</param>
        /// <param name="strAnswerName">The name that the answer can be referenced by.</param>
        /// <param name="strAnswerText">The text that will be returned to display for the answer.</param>
        /// <strongpreturns>The new record's primary key ID.</strongpreturns>
        public int Insert(int nQuestionId, int nOrderNum, string strAnswerName, string strAnswerText, string strAnswerTextRtf)
        {
            // An empty RTF string is stored as NULL, so "no formatted text" always has one
            // representation on insert. Update does not apply this rule and stores an empty string
            // as given.
            if (strAnswerTextRtf != null && strAnswerTextRtf == "")
                strAnswerTextRtf = null;

            // OrderNum is stored exactly as given. Nothing here shifts the existing answers, so
            // the caller must pick a number that keeps the sequence for the question unbroken.
            string strInsert = @"INSERT INTO Answers (QuestionId, OrderNum, AnswerName, AnswerText, AnswerTextRtf)
	                            VALUES (?id,?ordernum,?answername,?answertext, ?AnswerTextRtf)";

            var strParams = new Dictionary<string, object>
                           {
                               { "?id", nQuestionId },
                               { "?ordernum", nOrderNum},
                               {"?answername", strAnswerName},
                               {"?answertext", strAnswerText},
                               { "?AnswerTextRtf", strAnswerTextRtf },
                           };

            var nNewID = Client.Execute(strInsert, strParams);
            Client.DataSetCaching.Update("Answers");
            Client.CacheClient?.ClearCache("Answers");
            return nNewID;
        }

        /// <summary>
        /// Updates an existing record in the Answers table.
        /// </summary>
        /// <param name="nAnswerID">The ID of the Answer to update.</param>
        /// <param name="strAnswerName">The name that the answer can be referenced by.</param>
        /// <param name="strAnswerText">The text that will be returned to display for the answer.</param>
        public void Update(int nAnswerID, string strAnswerName, string strAnswerText, string strAnswerTextRtf)
        {
            // OrderNum and QuestionId are not changed here. Reordering is done only by the move
            // methods.
            string strSave = @"UPDATE Answers SET	
                               AnswerName=?answername,
                               AnswerText=?answertext,
                               AnswerTextRtf = ?AnswerTextRtf
                               WHERE AnswerID=?answerid";

            var strParams = new Dictionary<string, object>
                           {
                               { "?answername", strAnswerName },
                               { "?answertext", strAnswerText },
                               { "?AnswerTextRtf", strAnswerTextRtf },
                               { "?answerid", nAnswerID }
                           };

            Client.Execute(strSave, strParams);
            Client.DataSetCaching.Update("Answers");
            Client.CacheClient?.ClearCache("Answers");
        }

        /// <summary>
        /// Moves the order number of a record up in the sort order.
        /// </summary>
        /// <param name="nQuestionId">Toe Question that the answer is associated with.</param>
        /// <param name="nAnswerID">The Id of the Answer to move up.</param>
        /// <param name="nOrderNum">The current order number to move up.</param>
        public void UpdateMoveUp(int nQuestionId, int nAnswerID, int nOrderNum)
        {
            // Step one moves the neighbour sitting just above down into this answer's slot. It is
            // matched by order number within the question, so it must run before the answer itself
            // moves. Otherwise both rows would hold n-1 and this statement would match both.
            string strSave = @"UPDATE Answers SET OrderNum=?ordernum WHERE OrderNum=?oldordernum AND QuestionId=?questionid";

            var strParams = new Dictionary<string, object>
                           {
                               { "?ordernum", nOrderNum },
                               { "?oldordernum", (nOrderNum - 1) },
                               { "?questionid", nQuestionId }
                           };

            // Worked example with an answer at 3: the row at 2 becomes 3, then the answer becomes
            // 2 below. That leaves one row at each position.
            Client.Execute(strSave, strParams);


            // The answer is matched by id rather than by OrderNum, because after step one two rows
            // share nOrderNum.
            strSave = @"UPDATE Answers SET OrderNum=?ordernum WHERE AnswerId=?id AND QuestionId=?questionid";

            strParams = new Dictionary<string, object>
                           {
                               { "?ordernum", (nOrderNum - 1)},
                               { "?id", nAnswerID},
                               { "?questionid", nQuestionId }
                           };
            Client.Execute(strSave, strParams);

            // The caches are refreshed once, after both statements, because the intermediate state
            // briefly holds a duplicate order number.
            Client.DataSetCaching.Update("Answers");
            Client.CacheClient?.ClearCache("Answers");
        }

        /// <summary>
        /// Moves the order number of a record down in the sort order.
        /// </summary>
        /// <param name="nQuestionId">The Question that the answer is associated with.</param>
        /// <param name="nAnswerID">The Id of the Answer to move down.</param>
        /// <param name="nOrderNum">The current order number to move down.</param>
        public void UpdateMoveDown(int nQuestionId, int nAnswerID, int nOrderNum)
        {
            // This mirrors UpdateMoveUp. The neighbour just below, at n+1, is moved into slot n
            // first, and must be moved before the answer is.
            string strSave = @"UPDATE Answers SET OrderNum=?ordernum WHERE OrderNum=?oldordernum AND QuestionId=?questionid";

            var strParams = new Dictionary<string, object>
                           {
                               { "?ordernum", nOrderNum },
                               { "?oldordernum", (nOrderNum + 1) },
                               { "?questionid", nQuestionId }
                           };

            // Worked example with an answer at 3: the row at 4 becomes 3, then the answer becomes
            // 4 below.
            Client.Execute(strSave, strParams);
            

            // The answer is matched by id because two rows share nOrderNum at this point.
            strSave = @"UPDATE Answers SET OrderNum=?ordernum WHERE AnswerId=?id AND QuestionId=?questionid";

            strParams = new Dictionary<string, object>
                           {
                               { "?ordernum", (nOrderNum + 1)},
                               { "?id", nAnswerID},
                               { "?questionid", nQuestionId }
                           };

            Client.Execute(strSave, strParams);
            

            Client.DataSetCaching.Update("Answers");
            Client.CacheClient?.ClearCache("Answers");
        }

        /// <summary>
        /// Deletes an existing record in the Answers table.
        /// </summary>
        /// <param name="nQuestionId">The Question the Answer is associated with.</param>
        /// <param name="nAnswerID">The ID of the Answer to delete.</param>
        /// <param name="nOrderNum">The current order number to delete.</param>
        public void Delete(int nQuestionId, int nAnswerID, int nOrderNum)
        {

            // Closes the gap before deleting. With answers at 1 to 4 and the one at 2 removed,
            // rows 3 and 4 become 2 and 3. The strict > leaves the deleted row's own number alone,
            // so the delete below still finds it by id.
            string strSave = "UPDATE Answers SET OrderNum=OrderNum-1 WHERE OrderNum>?ordernum AND QuestionId=?questionid";

            var strParams = new Dictionary<string, object>
                           {
                               { "?ordernum", nOrderNum },
                               { "?questionid", nQuestionId }
                           };

            Client.Execute(strSave, strParams);
            

            // The delete is matched by both id and question. An id belonging to another question
            // deletes nothing, although the renumbering above has already run.
            strSave = "DELETE FROM Answers WHERE AnswerID=?answerid AND QuestionId=?questionid";
            
            strParams = new Dictionary<string, object>
                           {
                               { "?answerid", nAnswerID },
                               { "?questionid", nQuestionId }
                           };

            Client.Execute(strSave, strParams);
            

            // The caches are refreshed only after both statements have run.
            Client.DataSetCaching.Update("Answers");
            Client.CacheClient?.ClearCache("Answers");
        }

        /// <summary>
        /// Deletes all of the answers that are matched by a given Question.
        /// </summary>
        /// <param name="nQuestionId">The questionid to be matched with.</param>
        public void DeleteByQuestionId(int nQuestionId)
        {
            // Removes every answer for the question, so no renumbering is needed.
            string strSave = "DELETE FROM Answers WHERE QuestionID=?questionid";

            var strParams = new Dictionary<string, object>
                           {
                               { "?questionid", nQuestionId }
                           };

            Client.Execute(strSave, strParams);
            Client.DataSetCaching.Update("Answers");
            Client.CacheClient?.ClearCache("Answers");
        }

        /// <summary>
        /// Returns a fixed greeting text.
        /// </summary>
        public string GetHolaMundo()
        {
            return "Hola Mundo";
        }
    }
}
