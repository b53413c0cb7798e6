/*
 * Declares questions that belong to a template, each with an order number. Insert takes the
 * template id and order. Update changes only content. The moves and Delete each take the template
 * id, question id and order number together.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IQuestions : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nQuestionTemplateId, int nOrderNum, string strQuestionName, int nQuestionType, string strAnswerText, bool bInsertLineBreak, string strAnswerTextRtf);
        void Update(int nQuestionID, string strQuestionName, int nQuestionType, string strAnswerText, bool bInsertLineBreak, string strAnswerTextRtf);
        void UpdateMoveUp(int nQuestionTemplateId, int nQuestionID, int nOrderNum);
        void UpdateMoveDown(int nQuestionTemplateId, int nQuestionID, int nOrderNum);
        void Delete(int nQuestionTemplateId, int nQuestionID, int nOrderNum);
    }
}
