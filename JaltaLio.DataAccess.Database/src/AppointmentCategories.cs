/*
 * Reads and writes appointment category rows through the shared Client and keeps its cached copies
 * in step. Get serves the whole set by the name "AppointmentCategories". Both writers refresh that
 * dataset and clear the cache under the same name after their SQL runs, so later reads do not
 * return stale rows.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class AppointmentCategories : DataAccessObject, IAppointmentCategories
    {
        #region Getters

        public DataSet Get()
        {
            return Client.GetDataSetByName("AppointmentCategories");
        }

        /// <summary>
        /// Returns the Name column for one row through a parameterized query. Update calls it to
        /// capture the name before changing it.
        /// </summary>
        public string GetNameById(int nAppointmentCategoryId)
        {
            string strQuery = @"SELECT Name FROM AppointmentCategories WHERE id = ?id";
            Dictionary<string, object> dictParams = new Dictionary<string, object>() {
                { "?id", nAppointmentCategoryId }
            };

            return Client.GetValue<string>(strQuery, dictParams);
        }

        #endregion

        #region Inserters, Updaters, and Deleters

        public int Insert(string Name, bool Disabled)
        {
            string strQuery = @"INSERT INTO AppointmentCategories (Name, Disabled) VALUES (?Name, ?Disabled)";
            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?Name", Name },
                { "?Disabled", Disabled }
            };

            int nNewId = Client.Execute(strQuery, dictParams);

            // The cache refresh runs only after the insert. When CacheClient is null, only the
            // dataset cache is updated.
            Client.DataSetCaching.Update("AppointmentCategories");
            Client.CacheClient?.ClearCache("AppointmentCategories");

            return nNewId;
        }

        public void Update(int AppointmentCategoryId, string Name, bool Disabled)
        {
            // The old name must be read before the UPDATE runs, because afterwards only the new
            // name is stored and a rename could not be detected below.
            string currentName = GetNameById(AppointmentCategoryId);            
            string strQuery = @"UPDATE AppointmentCategories SET Name=?Name, Disabled=?Disabled WHERE Id=?AppointmentCategoryId";
            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?Name", Name },
                { "?Disabled", Disabled },
                { "?AppointmentCategoryId", AppointmentCategoryId },
            };
            Client.Execute(strQuery, dictParams);

            Client.DataSetCaching.Update("AppointmentCategories");
            Client.CacheClient?.ClearCache("AppointmentCategories");

            // The comparison is ordinal, so a case-only rename such as "Exam" to "exam" still
            // calls EventType.UpdateCode with the old and new names.
            if (currentName != Name)
            {
                Client.EventType.UpdateCode(currentName, Name);
            }
        }

        #endregion
    }
}
