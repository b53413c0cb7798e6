/*
 * Reads the cached "Surveys" data set and updates a survey's DocumentType and TabValue columns.
 * After each update it refreshes that named data set and clears its CacheClient entry, so that Get
 * returns the new values.
 */
using NodaTime;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    
    public class Surveys : DataAccessObject, ISurveys
    {
        #region Get Methods

        public DataSet Get()
        {
            return Client.GetDataSetByName("Surveys");
        }

        #endregion Get Methods

        #region Insert / Update Methods


        public void Update(int nSurveyId, string strDocumentType, string strTabValue)
        {
            // Only DocumentType and TabValue change; all other columns of the matched row stay as
            // stored.
            string strQuery = "UPDATE Surveys " +
                        "SET DocumentType=?documenttype, " +
                        "TabValue=?tabvalue " +
                        "WHERE SurveyId=?Surveyid";

            var values = new Dictionary<string, object>()
            {
                { "?documenttype", strDocumentType },
                { "?tabvalue", strTabValue },
                { "?surveyid", nSurveyId }
            };

            Client.Execute(strQuery, values);

            Client.DataSetCaching.Update("Surveys");
            Client.CacheClient?.ClearCache("Surveys");

        }


        #endregion Insert / Update Methods
    }
}
