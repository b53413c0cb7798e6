using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// This class defines methods for handle Patient Languages.
    /// </summary>
    public class PatientLanguages : DataAccessObject, IPatientLanguages
    {
        #region Get
        /// <summary>
        /// Return all Patient Languages.
        /// </summary>
        /// <returns>Data set.</returns>
        public DataSet Get()
        {
            // {SharedTablesPrefix} is a placeholder that the client replaces, so languages come
            // from the shared tables rather than per-tenant ones. This is unlike the rule tables
            // in this assembly.
            return Client.GetDataSetByName("{SharedTablesPrefix}PatientLanguages");
        }
        #endregion

        #region GetByLanguage
        /// <summary> 
        /// Return a Language by its name. 
        /// </summary> 
        /// <param name="strLanguage">Language.</param> 
        /// <returns>Data row.</returns> 
        public DataRow GetByLanguage(string strLanguage)
        {
            // The same prefix placeholder must be used here so the lookup reads the same table as
            // Get.
            string strSql = @"SELECT * 
                            FROM {SharedTablesPrefix}PatientLanguages
                            WHERE Language = ?Language";
            Dictionary<string, object> oParams = new Dictionary<string, object>()
            {
                { "?Language", strLanguage }
            };

            // A language that does not exist returns whatever GetDataRow gives for no match. If
            // names repeat, only one row comes back.
            return Client.GetDataRow(strSql, oParams);
        }
        #endregion
    }
}
