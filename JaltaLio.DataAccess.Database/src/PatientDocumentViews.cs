namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Creates to PatientDocumentViews table access layer
    /// </summary>
    public class PatientDocumentViews : DataAccessObject, IPatientDocumentViews
    {
        #region methods
        /// <summary>
        /// Gets PatientDocumentViews info
        /// </summary>
        /// <returns>PatientDocumentViews DataSet</returns>
        public DataSet Get()
        {
            // Returns the whole table through the cached data set named "PatientDocumentViews", so
            // Insert and Update refresh that same name to keep this result current.
            return this.Client.GetDataSetByName("PatientDocumentViews");
        }

        /// <summary>
        /// Gets PatientDocumentViews row by id
        /// </summary>
        /// <param name="id">id for the PatientDocumentViews</param>
        /// <returns>PatientDocumentViews DataRow</returns>
        public DataRow GetById(int id)
        {
            // The id goes in as a parameter rather than being spliced into the SQL text.
            string query = @"SELECT *
                            FROM PatientDocumentViews
                            WHERE patientdocumentviewid = ?Id";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>
            {
                { "?Id",                  id }
            };

            // The row comes from the client directly, bypassing the "PatientDocumentViews" data
            // set that Get reads.
            return this.Client.GetDataRow(query, parameters);
        }

        /// <summary>
        /// Inserts new patient document view
        /// </summary>
        /// <param name="strViewName">Name of a view</param>
        /// <param name="strTabName">Name of a tab</param>
        /// <param name="strTabColor">Color for a tab</param>
        /// <param name="strDocTypes">Document Types</param>
        /// <param name="bAndOr">Use AND or OR</param>
        /// <param name="strTabValues">valuesDefault selected in the GUI. AND or OR</param>
        /// <param name="bPhotos">If we include photos or not</param>
        public int Insert(string strViewName, string strTabName, string strTabColor, string strDocTypes,
            bool bAndOr, string strTabValues, bool bPhotos)
        {
            // Every column is written in one statement, so callers must pass all values, including
            // ones that did not change.
            string query = "INSERT INTO PatientDocumentViews (ViewName, TabName, TabColor, DocTypes, And_Or, TabValues, Photos) " +
                "VALUES (?viewname, ?tabname, ?tabcolor, ?doctypes, ?and_or, ?tabvalues, ?photos)";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>
            {
                { "?viewname", strViewName },
                { "?tabname", strTabName },
                { "?tabcolor", strTabColor },
                { "?doctypes", strDocTypes },
                { "?and_or", bAndOr },
                { "?tabvalues", strTabValues },
                { "?photos", bPhotos }
            };

            // Whatever Execute returns is handed back unchanged as the new view's id.
            int nLastId = this.Client.Execute(query, parameters);
            // The cached data set is refreshed only after the insert has run, so it includes the
            // new row.
            this.Client.DataSetCaching.Update("PatientDocumentViews");
            // The cache client is optional, and when it is null only the data set refresh above
            // runs.
            this.Client.CacheClient?.ClearCache("PatientDocumentViews");

            return nLastId;
        }

        /// <summary>
        /// Updates patient document view row
        /// </summary>
        /// <param name="nPatientDocumentViewID">patient document view id</param>
        /// <param name="strViewName">Name of a view</param>
        /// <param name="strTabName">Name of a tab</param>
        /// <param name="strTabColor">Color for a tab</param>
        /// <param name="strDocTypes">Document Types</param>
        /// <param name="bAndOr">Use AND or OR</param>
        /// <param name="strTabValues">valuesDefault selected in the GUI. AND or OR</param>
        /// <param name="bPhotos">If we include photos or not</param>
        public void Update(int nPatientDocumentViewID, string strViewName, string strTabName, string strTabColor, string strDocTypes,
            bool bAndOr, string strTabValues, bool bPhotos)
        {
            // Unlike the patient updates, every column is overwritten here, and no row is created
            // when the id does not match.
            string query = "UPDATE PatientDocumentViews SET ViewName=?viewname, TabName=?tabname, TabColor=?tabcolor, DocTypes=?doctypes, And_Or=?and_or, TabValues=?tabvalues, Photos=?photos " +
                "WHERE PatientDocumentViewId=?patientdocumentviewid";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>
            {
                { "?viewname",  strViewName },
                { "?tabname", strTabName },
                { "?tabcolor", strTabColor },
                { "?doctypes", strDocTypes },
                { "?and_or", bAndOr },
                { "?tabvalues", strTabValues },
                { "?photos", bPhotos },
                { "?patientdocumentviewid", nPatientDocumentViewID }
            };

            this.Client.Execute(query, parameters);
            // The same two cache steps as Insert follow, so both the data set and the cache client
            // drop stale views.
            this.Client.DataSetCaching.Update("PatientDocumentViews");
            this.Client.CacheClient?.ClearCache("PatientDocumentViews");
        }
        #endregion methods
    }
}
