/*
 * Declares question template insert and update. The template type is set only on Insert, since
 * Update takes no type.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IQuestionTemplates : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nTemplateType, string strTemplateName, string strDisplayName, bool bDisabled);
        void Update(int nQuestionTemplateID, string strTemplateName, string strDisplayName, bool bDisabled);
    }
}
