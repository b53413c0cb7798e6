/*
 * Declares operations on ordered answers within a question. Insert takes the question id and an
 * order number. The move calls and Delete take the question id, the answer id and the answer's
 * order number together. The mutating calls carry tracing attributes for the current answer and
 * question ids.
 */
namespace JaltaLio.DataAccess
{
    using JaltaLio.Tracing;

    public interface IAnswers : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentAnswerId)]
        [TracingParameterReplace(TracingParameter.CurrentQuestionId, "nQuestionId")]
        int Insert(int nQuestionId, int nOrderNum, string strAnswerName, string strAnswerText, string strAnswerTextRtf);

        [TracingParameterReplace(TracingParameter.CurrentAnswerId, "nAnswerID")]
        [TracingParameterReplace(TracingParameter.CurrentQuestionId, "nQuestionId")]
        void Update(int nAnswerID, string strAnswerName, string strAnswerText, string strAnswerTextRtf);

        /// <summary>
        /// UpdateMoveUp and UpdateMoveDown share one signature, so passing arguments meant for one
        /// to the other still compiles. The question id comes before the answer id in both.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentAnswerId, "nAnswerID")]
        [TracingParameterReplace(TracingParameter.CurrentQuestionId, "nQuestionId")]
        void UpdateMoveUp(int nQuestionId, int nAnswerID, int nOrderNum);

        [TracingParameterReplace(TracingParameter.CurrentAnswerId, "nAnswerID")]
        [TracingParameterReplace(TracingParameter.CurrentQuestionId, "nQuestionId")]
        void UpdateMoveDown(int nQuestionId, int nAnswerID, int nOrderNum);

        /// <summary>
        /// Delete takes the same three ints, in the same order, as the move calls.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentAnswerId, "nAnswerID")]
        [TracingParameterReplace(TracingParameter.CurrentQuestionId, "nQuestionId")]
        void Delete(int nQuestionId, int nAnswerID, int nOrderNum);
        string GetHolaMundo();
    }
}
