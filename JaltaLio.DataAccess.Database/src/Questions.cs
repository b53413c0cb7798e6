/*
 * Manages the Questions table, whose rows belong to a question template and are placed by OrderNum
 * within that template. Insert and Update write single rows. UpdateMoveUp and UpdateMoveDown swap
 * a question with its neighbour by running two updates in a fixed order. Delete closes the gap in
 * the order, removes the question's answers through Client.Answers and then removes the row
 * itself. Every write path ends, after its last statement, by calling DataSetCaching.Update and
 * CacheClient.ClearCache for "Questions".
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class Questions : DataAccessObject, IQuestions
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Questions");
        }

        /// <summary>
        /// nOrderNum is stored as given, and no other question is shifted, so the caller picks the
        /// position within the template.
        /// </summary>
        public int Insert(int nQuestionTemplateId, int nOrderNum, string strQuestionName,
                              int nQuestionType, string strAnswerText, Boolean bInsertLineBreak, string strAnswerTextRtf) //strAnswerTextRtf may be null
        {
            // An empty RTF string is stored as null, so blank and absent RTF look the same in the
            // table. Any other value, whitespace included, is kept.
            if (strAnswerTextRtf != null && strAnswerTextRtf == "") strAnswerTextRtf = null;
            string statement = "INSERT INTO Questions (QuestionTemplateId, OrderNum, QuestionName, QuestionType, AnswerText, InsertLineBreak, AnswerTextRtf) VALUES (?id,?ordernum,?questionname,?questiontype,?answertext, ?InsertLineBreak, ?AnswerTextRtf)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?id", nQuestionTemplateId },
                                                            { "?ordernum", nOrderNum },
                                                            { "?questionname", strQuestionName },
                                                            { "?questiontype", nQuestionType },
                                                            { "?answertext", strAnswerText },
                                                            { "?InsertLineBreak", bInsertLineBreak},
                                                            { "?AnswerTextRtf", strAnswerTextRtf }
                                                        };

            int nQuestionID = Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("Questions");
            Client.CacheClient?.ClearCache("Questions");
            return nQuestionID;
        }

        /// <summary>
        /// Neither the template nor OrderNum changes here; positions change only through
        /// UpdateMoveUp, UpdateMoveDown and Delete. Unlike Insert, this method writes an empty
        /// strAnswerTextRtf as given.
        /// </summary>
        public void Update(int nQuestionID, string strQuestionName, int nQuestionType,
                               string strAnswerText, Boolean bInsertLineBreak, string strAnswerTextRtf)  //strAnswerTextRtf may be null
        {
            string statement = "UPDATE Questions SET QuestionName=?questionname, QuestionType=?questiontype, AnswerText=?answertext, InsertLineBreak = ?InsertLineBreak, AnswerTextRtf = ?AnswerTextRtf WHERE QuestionID=?questionid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?questionname", strQuestionName },
                                                            { "?questiontype", nQuestionType },
                                                            { "?answertext", strAnswerText },
                                                            { "?InsertLineBreak", bInsertLineBreak},
                                                            { "?AnswerTextRtf", strAnswerTextRtf },
                                                            { "?questionid", nQuestionID }
                                                        };

            Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("Questions");
            Client.CacheClient?.ClearCache("Questions");
        }

        /// <summary>
        /// nOrderNum must be the question's current position. First the neighbour at nOrderNum - 1
        /// in the same template moves to nOrderNum; then the question itself, matched by id, takes
        /// nOrderNum - 1. Example: moving the question at 3 up turns the row at 2 into 3 and the
        /// question into 2. The order of the two steps matters: setting the question to 2 first
        /// would leave two rows at 2, and the OrderNum-based update would then move both of them.
        /// When no row holds nOrderNum - 1, the first statement changes nothing.
        /// </summary>
        public void UpdateMoveUp(int nQuestionTemplateId, int nQuestionID, int nOrderNum) 
        {
            string statement = "UPDATE Questions SET OrderNum=?ordernum WHERE OrderNum=?oldordernum AND QuestionTemplateId=?questiontemplateid"; 
            Dictionary<string,object> parameters = new Dictionary<string, object>
            {
                {"?ordernum", nOrderNum},
                {"?oldordernum", nOrderNum - 1},
                {"?questiontemplateid", nQuestionTemplateId}
            };
            Client.Execute(statement, parameters);

            statement =
                   "UPDATE Questions SET OrderNum=?ordernum WHERE QuestionId=?id AND QuestionTemplateId=?questiontemplateid";
            parameters = new Dictionary<string, object>
                {
                    {"?ordernum", nOrderNum - 1},
                    {"?id", nQuestionID},
                    {"?questiontemplateid", nQuestionTemplateId}
                };
            Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("Questions");
            Client.CacheClient?.ClearCache("Questions");
        }

        /// <summary>
        /// Mirrors UpdateMoveUp. The neighbour at nOrderNum + 1 drops to nOrderNum, then the
        /// question, matched by id, rises to nOrderNum + 1. For a question at 3, the row at 4
        /// becomes 3 and the question becomes 4. The neighbour must move first so that the OrderNum
        /// match never catches two rows.
        /// </summary>
        public void UpdateMoveDown(int nQuestionTemplateId, int nQuestionID, int nOrderNum)
        {
            string statement = "UPDATE Questions SET OrderNum=?ordernum WHERE OrderNum=?oldordernum AND QuestionTemplateId=?questiontemplateid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?ordernum", nOrderNum},
                {"?oldordernum", nOrderNum +  1},
                {"?questiontemplateid", nQuestionTemplateId}
            };
            Client.Execute(statement, parameters);
            statement =
                    "UPDATE Questions SET OrderNum=?ordernum WHERE QuestionId=?id AND QuestionTemplateId=?questiontemplateid";
            parameters = new Dictionary<string, object>
                {
                    {"?ordernum", nOrderNum + 1},
                    {"?id", nQuestionID },
                    {"?questiontemplateid", nQuestionTemplateId}
                };
            Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("Questions");
            Client.CacheClient?.ClearCache("Questions");
        }

        /// <summary>
        /// nOrderNum should be the position of the question being deleted. Example with positions 1
        /// to 4, deleting 2: updateOrderNum turns 3 and 4 into 2 and 3, while the question itself
        /// stays at 2 because 2 is not greater than 2. Its answers and then its row are then
        /// removed by id.
        /// </summary>
        public void Delete(int nQuestionTemplateId, int nQuestionID, int nOrderNum)
        {
            updateOrderNum(nQuestionTemplateId, nOrderNum);
            Client.Answers.DeleteByQuestionId(nQuestionID);
            this.delete(nQuestionTemplateId, nQuestionID);
            Client.DataSetCaching.Update("Questions");
            Client.CacheClient?.ClearCache("Questions");
        }

        /// <summary>
        /// Moves every question of the template placed after nOrderNum back by one; rows at or
        /// before nOrderNum stay as they are.
        /// </summary>
        private void updateOrderNum(int nQuestionTemplateId, int nOrderNum)
        {
            string statement =
                "UPDATE Questions SET OrderNum=OrderNum-1 WHERE OrderNum>?ordernum AND QuestionTemplateId=?questiontemplateid";
            var parameters = new Dictionary<string, object>
                                 {{"?ordernum", nOrderNum}, {"?questiontemplateid", nQuestionTemplateId}};
            Client.Execute(statement, parameters);
        }
        /// <summary>
        /// Matches on both id and template, so an id paired with the wrong template deletes
        /// nothing.
        /// </summary>
        private void delete(int nQuestionTemplateId, int nQuestionID)
        {
            string statement = "DELETE FROM Questions WHERE QuestionID=?questionid AND QuestionTemplateId=?questiontemplateid";
            var parameters = new Dictionary<string, object>
                                 {
                                     {"?questionid", nQuestionID},
                                     {"?questiontemplateid", nQuestionTemplateId}
                                 };
            Client.Execute(statement, parameters);
        }
    }
}
