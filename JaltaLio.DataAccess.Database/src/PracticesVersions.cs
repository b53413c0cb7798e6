/*
 * Reads and writes the PracticesVersions table, which links a practice and a program to a version
 * id. Lookups take a practice id, sometimes with a program id, and return one version id, all
 * program/version pairs of the practice, or the JaltaLio version name. Update works as an upsert:
 * a private query finds the row Id for the practice/program pair, then either the insert or the
 * update helper runs. IsValidVersionToUpgrade compares sortable version names in SQL and reports
 * only whether a row came back.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database 
{
	public class PracticesVersions : DataAccessObject, IPracticesVersions 
	{
		public int GetVersionIdByPracticeIdAndProgramId(int practiceId, int programId)
		{
			string strSQL = @"SELECT VersionId FROM {PracticesPrefix}PracticesVersions WHERE PracticeId = ?practiceid AND ProgramId = ?programid;";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?practiceid", practiceId);
			p.Add("?programid", programId);
			
			return Client.GetValue<int>(strSQL, p, null, null);
		}

        /// <summary>
        /// Get all program and version ids of the given practice
        /// </summary>
        public DataSet GetVersionIdByPracticeId(int practiceId)
        {
            string strSQL = "SELECT ProgramId, VersionId FROM {PracticesPrefix}PracticesVersions WHERE PracticeId = ?practiceid";
            var p = new Dictionary<string, object>
            {
                { "?practiceid", practiceId }
            };

            return Client.GetDataSet(strSQL, p);
        }

		public void Update(int nPracticeId, int nProgramId, int nVersionId)
		{
			// An id of zero or less counts as no row for this pair, so a new row is inserted;
			// otherwise the existing row is rewritten by its Id. Example: practice 5, program 2
			// with no row leads to an insert of (5, 2, nVersionId).
			int nId = GetIdByPracticeIdAndProgramId(nPracticeId, nProgramId);
			if(nId <= 0) insert(nPracticeId, nProgramId, nVersionId);
			else update(nId, nPracticeId, nProgramId, nVersionId);
		}

		/// <summary>
		/// Unlike the other queries, this one names the jaltalio_practices schema directly rather
		/// than using the {PracticesPrefix} placeholder.
		/// </summary>
		public string GetJaltaLioVersionByPracticeId(int nPracticeId)
		{	
			// Rows whose program has no matching Programs entry are treated as the JaltaLio program
			// by the IFNULL, so a missing program link still yields a version.
			string strSQL = "SELECT Versions.Name\r\n" +
				"FROM jaltalio_practices.PracticesVersions\r\n" +
				"LEFT JOIN jaltalio_practices.Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id)\r\n" +
				"LEFT JOIN jaltalio_practices.Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id)\r\n" +
				"WHERE IFNULL(Programs.Name, 'JaltaLio') = 'JaltaLio' AND\r\n" +
				"" + "PracticesVersions.PracticeId = ?PracticeId";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?PracticeId", nPracticeId);
			return Client.GetValue<string>(strSQL, p, null, true);
		}

		private int GetIdByPracticeIdAndProgramId(int nPracticeId, int nProgramId)
		{	
			string strSQL = "SELECT Id FROM {PracticesPrefix}PracticesVersions WHERE PracticeId = ?PracticeId AND ProgramId = ?ProgramId";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?PracticeId", nPracticeId);
			p.Add("?ProgramId", nProgramId);
			// Returns the row Id for the pair; Update uses it to choose between insert and update.
			return Client.GetValue<int>(strSQL, p, null, null);
		}

		private void insert(int nPracticeId, int nProgramId, int nVersionId)
		{
			string strSQL = "INSERT INTO {PracticesPrefix}PracticesVersions (PracticeId, ProgramId, VersionId) values (?PracticeId, ?ProgramId, ?VersionId)";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?PracticeId", nPracticeId);
			p.Add("?ProgramId", nProgramId);
			p.Add("?VersionId", nVersionId);
			Client.Execute(strSQL, p);
		}

		private void update(int nId, int nPracticeId, int nProgramId, int nVersionId)
		{
			// PracticeId and ProgramId are written back with the same values they were looked up
			// by, so in effect only VersionId changes.
			string strSQL = "UPDATE {PracticesPrefix}PracticesVersions SET PracticeId = ?PracticeId, ProgramId = ?ProgramId, VersionId = ?VersionId WHERE Id = ?Id";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?PracticeId", nPracticeId);
			p.Add("?ProgramId", nProgramId);
			p.Add("?VersionId", nVersionId);
			p.Add("?Id", nId);
			Client.Execute(strSQL, p);
		}
        /// <summary>
        /// Determine if a practice is able to upgrade its JaltaLio version.
        /// True only if the practice's current version sorts before the given version.
        /// </summary>
        public bool IsValidVersionToUpgrade(int practiceId, string strVersion)
        {
            // A row comes back only when the practice's JaltaLio version sorts strictly before the
            // SortableName of the named version. If the name matches no version, the subquery is
            // NULL and the comparison fails. A practice with no version row also gets a NULL
            // Versions.SortableName, so the result is false.
            string strSQL = @"SELECT Versions.Name FROM {PracticesPrefix}Practices AS Practices 
                            LEFT JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId)
                            LEFT JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id)
                            LEFT JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id)
                          WHERE Practices.PracticeId = ?practiceid AND IFNULL(Programs.Name, 'JaltaLio') = 'JaltaLio'
                            AND Versions.SortableName < (SELECT DISTINCT SortableName FROM {PracticesPrefix}Versions WHERE name = ?version);";
            Dictionary<string, object> p = new Dictionary<string, object>();
            p.Add("?practiceid", practiceId);
            p.Add("?version", strVersion);
            // Any returned row means the upgrade is allowed; the version name in it is not used.
            return Client.GetDataRow(strSQL, p) != null;
        }

	}
}
