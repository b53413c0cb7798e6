using MySql.Data.MySqlClient;
using JaltaLio.DataAccess.Database.Common;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class Backups : DataAccessObject, IBackups
    {
        /// <summary>
        /// Update the backups folder for record id = 1 only when the current folder is empty.
        /// </summary>
        /// <param name="strBackupFolder">The new folder</param>
        public void UpdateBackupFolder(string strBackupFolder)
        {
            // The folder is set only for row 1 and only when the stored value is blank or spaces;
            // an existing folder is never overwritten, and a NULL value is also left unchanged.
            string sql = "UPDATE backups SET backupfolder = ?backupfolder WHERE id = 1 AND LENGTH(TRIM(backupfolder)) = 0;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?backupfolder", strBackupFolder }
            };

            Client.Execute(sql, parameters);
        }

    }
}
