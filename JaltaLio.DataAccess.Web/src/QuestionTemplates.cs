/*
 * Reads and writes question templates through the shared Client. Get fetches the
 * "QuestionTemplates" data set by name. Insert POSTs a new template and returns the int from
 * Execute<int>, and Update PUTs changes to the same route. Both writes then clear the
 * "QuestionTemplates" cache entry; the clear is skipped when CacheClient is null and is not
 * reached if Execute throws.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This is the Web Data Access Client version for QuestionTemplates
    /// </summary>
    public class QuestionTemplates : DataAccessObject, IQuestionTemplates
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("QuestionTemplates");
        }

        public int Insert(int nTemplateType, string strTemplateName, string strDisplayName, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nTemplateType"] = nTemplateType;
            parameters["strTemplateName"] = strTemplateName;
            parameters["strDisplayName"] = strDisplayName;
            parameters["bDisabled"] = bDisabled;

            int result = Client.Execute<int>("QuestionTemplates", "POST", parameters);

            Client.CacheClient?.ClearCache("QuestionTemplates");
            return result;
        }

        /// <summary>
        /// Sends the template id but not nTemplateType. The type given at Insert therefore cannot
        /// be changed through this method.
        /// </summary>
        public void Update(int nQuestionTemplateID, string strTemplateName, string strDisplayName, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nQuestionTemplateID"] = nQuestionTemplateID;
            parameters["strTemplateName"] = strTemplateName;
            parameters["strDisplayName"] = strDisplayName;
            parameters["bDisabled"] = bDisabled;

            Client.Execute("QuestionTemplates", "PUT", parameters);

            Client.CacheClient?.ClearCache("QuestionTemplates");
        }
    }
}
