/*
 * Reads the Surveys table by name. Update changes a survey's document type and tab value with a
 * PUT, then clears the "Surveys" cache entry that Get's name refers to.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Surveys : DataAccessObject, ISurveys, IDataAccessCacheObject
    {
        /// <summary>
        /// Gets Surveys.
        /// </summary>
        /// <returns></returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("Surveys");
        }

        /// <summary>
        /// Updates an existing Surveys.
        /// </summary>
        /// <param name="nSurveyId"></param>
        /// <param name="strDocumentType"></param>
        /// <param name="strTabValue"></param>
        public void Update(int nSurveyId, string strDocumentType, string strTabValue)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nSurveyId", nSurveyId},
                    {"strDocumentType", strDocumentType},
                    {"strTabValue", strTabValue}
                };
            this.Client.Execute("Surveys", "PUT", param);
            // Runs only after Execute returns; when there is no cache client, the ?. operator
            // skips it.
            this.Client.CacheClient?.ClearCache("Surveys");
        }
    }
}
