/*
 * Reads component version strings from the versions table and compares the running version against
 * a required one. Each accessor re-runs Get, picks one column, and returns an empty string when
 * the table has no row. IsVersionOrMajor takes the current version from
 * Client.LoggedPracticeVersion, or from the jaltalio column through Client.Versions when that is
 * null.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Versions : DataAccessObject, IVersions
    {
        public DataRow Get()
        {
            // LIMIT 1 with no ORDER BY returns whichever row the database yields first.
            string strQuery = "SELECT * FROM versions LIMIT 1;";

            return Client.GetDataRow(strQuery);
        }

        public string GetJaltaLio()
        {
            DataRow drVersions = Get();

            if (drVersions != null)
                return drVersions["jaltalio"].ToString();

            return "";
        }

        public string GetPNOutlookPlugin()
        {
            DataRow drVersions = Get();

            if (drVersions != null)
                return drVersions["pnoutlookplugin"].ToString();

            return "";
        }

        public string GetPNReminderService()
        {
            DataRow drVersions = Get();

            if (drVersions != null)
                return drVersions["pnreminderservice"].ToString();

            return "";
        }

        public string GetPNHl7messageservice2()
        {
            DataRow drVersions = Get();

            if (drVersions != null)
                return drVersions["pnhl7messageservice2"].ToString();

            return "";
        }

        public bool ExistsTable()
        {
            // LIKE without wildcards matches only a table named exactly versions.
            string strQuery = @"SHOW TABLES LIKE 'versions';";

            DataTable dt = Client.GetDataTable(strQuery);

            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// Compares the third and fourth dot-separated parts of the current version with the first
        /// and second parts of the argument. For a current value whose third and fourth parts are
        /// 35 and 7, the argument 35.4 gives true (35 equals 35, 7 ≥ 4) and 36.0 gives false. The
        /// current version needs at least four numeric parts and the argument at least two, or the
        /// indexing and Convert calls throw.
        /// </summary>
        public bool IsVersionOrMajor(string version)
        {
            string strCurrentVersion = Client.LoggedPracticeVersion ?? Client.Versions.GetJaltaLio();

            string[] parts = version.Split('.');
            string[] currentVersionParts = strCurrentVersion.Split('.');
            // Compare the build numbers first.
            if (System.Convert.ToInt32(currentVersionParts[2]) >= System.Convert.ToInt32(parts[0]))
            {
                if (System.Convert.ToInt32(currentVersionParts[2]) == System.Convert.ToInt32(parts[0]))
                {
                    // Compare the minor version if the builds are the same.
                    if (System.Convert.ToInt32(currentVersionParts[3]) >= System.Convert.ToInt32(parts[1]))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
