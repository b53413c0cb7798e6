using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Provides functionality for querying AllergyTypes tables in the sql database.
    /// </summary>
    public class AllergyTypes : DataAccessObject, IAllergyTypes
    {
        /// <summary>
        /// Retrieves an AllergyTypes table.
        /// </summary>
        /// <strongpreturns> AllergyTypes DataSet contianing a single 
        /// table.</strongpreturns>
        public DataSet Get()
        {
            // Returns the whole table through the shared named-DataSet cache rather than querying
            // directly, so callers see data as of the last cache refresh.
            return Client.GetDataSetByName("AllergyTypes");
        }

        /// <summary>
        /// Retrieves the description of a single AllergyType.
        /// </summary>
        /// <param name="id"> Id of the AllergyType.</param>
        /// <strongpreturns> Description of the AllergyType.</strongpreturns>
        public string GetDescriptionById(int id)
        {
            // Description is not a key, but this lookup still expects at most one matching row.
            string strCommand = @"SELECT Description 
                            FROM AllergyTypes
                            WHERE AllergyTypeId = ?Id";

            // The "?" prefix is the MySQL Connector/NET parameter marker. Each key must match the
            // placeholder in the command text exactly.
            var parameters = new Dictionary<string, object>
            {{"?Id", id}};


            return Client.GetValue<string>(strCommand, parameters);
        }

        /// <summary>
        /// Retrieves the id of a single AllergyType.
        /// </summary>
        /// <param name="strDescription"> Description of the AllergyType.</param>
        /// <strongpreturns> Id of the AllergyType.</strongpreturns>
        public int GetIdByDescription(string strDescription)
        {
            // If several rows share a description, which id comes back is left to the database,
            // since there is no ORDER BY.
            string strCommand = @"SELECT AllergyTypeId
                            FROM AllergyTypes
                            WHERE Description = ?Description";


            var parameters = new Dictionary<string, object>
            {{"?Description", strDescription}};

            return Client.GetValue<int>(strCommand, parameters);
        }

        /// <summary>
        /// Inserts an item into the AllergyType table.
        /// </summary>
        /// <param name="strType"> Description of the AllergyType to be
        /// inserted.</param>
        /// <param name="strCode"> External code of the AllergyType to be
        /// inserted.</param>
        /// <param name="bDisable"> disable of the AllergyType to be
        /// inserted.</param>
        /// <strongpreturns> New primary Key ID of inserted record.</strongpreturns>
        public int Insert(string strType, string strCode, bool bDisable)
        {
            // AllergyTypeId is not listed because the database assigns it on insert.
            string strCommand = @"INSERT INTO AllergyTypes ( Code, Description, Disabled )
                            VALUES ( ?Code, ?Description, ?Disabled )";

            var parameters = new Dictionary<string, object>
            {{"?Code", strCode},
             {"?Description",  strType},
             {"?Disabled", bDisable}
            };

            // The cached copies are refreshed only after the insert has run, so a failing insert
            // leaves the caches untouched.
            var nNewID = Client.Execute(strCommand, parameters);
            Client.DataSetCaching.Update("AllergyTypes");
            // The secondary cache is optional. When no CacheClient is configured, only the DataSet
            // cache is refreshed.
            Client.CacheClient?.ClearCache("AllergyTypes");
            return nNewID;
        }
    }



}
