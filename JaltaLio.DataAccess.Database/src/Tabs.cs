/*
 * Reads and maintains the Tabs table and keeps other tables that store a tab by its name in step
 * with it. Update first reads the stored name and then writes the new values. When the name has
 * changed, it rewrites matching values in ClinicalDocuments, DocumentTemplates and
 * PatientDocumentViews before refreshing caches. Insert and Update both refresh the "Tabs" named
 * data set and clear its CacheClient entry.
 */
using NodaTime;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    
    public class Tabs : DataAccessObject, ITabs
    {
        #region Get Methods

        public DataSet Get()
        {
            return Client.GetDataSetByName("Tabs");
        }

        /// <summary>
        /// Returns the name currently stored for the id; Update calls it before rewriting the row.
        /// </summary>
        public string GetOldTabNameById(int nTabID)
        {
            string strQuery = @"SELECT tabname 
                            FROM Tabs
                            WHERE tabID = ?nTabID";

            var values = new Dictionary<string, object>() { { "?nTabID", nTabID } };

            return Client.GetValue<string>(strQuery, values);
        }

        public int GetIdByName(string strTabName)
        {
            string strQuery = @"SELECT tabid 
                            FROM Tabs
                            WHERE TabName = ?TabName";

            var values = new Dictionary<string, object>() { { "?TabName", strTabName } };

            return Client.GetValue<int>(strQuery, values);
        }

        #endregion Get Methods

        #region Insert / Update Methods

        public int Insert(string strTabName, bool bDisabled, string strExternalId)
        {
            string strQuery = "INSERT INTO Tabs (TabName, Disabled, ExternalId) VALUES (?tabname,?disabled,?externalId)";

            var values = new Dictionary<string, object>()
            {
                { "?tabname", strTabName },
                { "?disabled", bDisabled },
                { "?externalId", strExternalId }
            };

            int nRetVal = Client.Execute(strQuery, values);

            Client.DataSetCaching.Update("Tabs");
            Client.CacheClient?.ClearCache("Tabs");
            return nRetVal;
        }

        public void Update
        (
            int nTabID,
            string strTabName,
            bool bDisabled,
            string strExternalId
        )
        {
            // Must run before the UPDATE below; afterwards the row already holds the new name and
            // no rename could be detected.
            string strOldTabName = GetOldTabNameById(nTabID);


            string strQuery = "UPDATE Tabs SET TabName=?tabname, Disabled=?disabled, ExternalId = ?externalId " +
                "WHERE TabID=?tabid";

            var values = new Dictionary<string, object>()
            {
                { "?tabname", strTabName },
                { "?disabled", bDisabled },
                { "?tabid", nTabID },
                {"?externalId", strExternalId}
            };

            Client.Execute(strQuery, values);

            // Example: renaming "Labs" to "Results" rewrites every ClinicalDocuments.TabName,
            // DocumentTemplates.TabValue and PatientDocumentViews.TabValues equal to "Labs";
            // values that merely contain it are left alone.
            if (strOldTabName != strTabName)
            {
                //clinicaldocument
                strQuery = "UPDATE ClinicalDocuments SET TabName = ?tabname WHERE TabName = ?oldtabname;";

                // This dictionary is reused unchanged by the next two queries, which bind the same
                // ?tabname and ?oldtabname names.
                values = new Dictionary<string, object>()
                {
                    { "?oldtabname", strOldTabName },
                    { "?tabname", strTabName }
                };

                Client.Execute(strQuery, values);



                //documenttemplate
                strQuery = "UPDATE DocumentTemplates SET TabValue=?tabname WHERE TabValue=?oldtabname";

                Client.Execute(strQuery, values);

                //documentview
                strQuery = "UPDATE PatientDocumentViews SET TabValues=?tabname WHERE TabValues=?oldtabname";

                Client.Execute(strQuery, values);

                // Only the two tables with named data sets are refreshed; ClinicalDocuments gets
                // no cache step here.
                Client.DataSetCaching.Update("DocumentTemplates");
                Client.CacheClient?.ClearCache("DocumentTemplates");
                Client.DataSetCaching.Update("PatientDocumentViews");
                Client.CacheClient?.ClearCache("PatientDocumentViews");
            }

            // Runs whether or not the name changed, since Disabled and ExternalId may have
            // changed.
            Client.DataSetCaching.Update("Tabs");
            Client.CacheClient?.ClearCache("Tabs");
        }

        #endregion Insert / Update Methods
    }
}
