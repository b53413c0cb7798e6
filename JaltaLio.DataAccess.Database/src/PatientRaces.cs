/*
 * Reads and writes the links between a patient and race entries, joining a shared race lookup
 * table whose name is built from the {SharedTablesPrefix} placeholder. The readers return the same
 * links in different shapes: a full DataSet, a single row, a list of ids, a caret-joined header
 * string, one description, or a comma-separated list of descriptions. Writes go through Insert,
 * and InsertRaces replaces a patient's whole set by calling Delete and then inserting each id.
 * Every query is run through Client with the patient id passed as a parameter rather than built
 * into the SQL text.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientRaces : DataAccessObject, IPatientRaces
    {
        /// <summary>
        /// Returns one row per linked race with its link id, race id, value and description; the
        /// inner join drops any link whose RaceId has no row in the lookup table.
        /// </summary>
        public DataSet GetFieldsByPatientId(int nPatientId)
        {
            string strQuery = @"SELECT
                              PatientRaces.PatientRaceId, PatientRaces.PatientId, PatientRaces.RaceId, Races.RaceValue, Races.Description
                            FROM PatientRaces
                            INNER JOIN {SharedTablesPrefix}Races ON(Races.RaceId = PatientRaces.RaceId)
                            WHERE PatientRaces.PatientId = ?PatientId";

            Dictionary<string, object> keyParams = new Dictionary<string, object> {{"?PatientId", nPatientId}};
            return Client.GetDataSet(strQuery, keyParams, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Returns only one race, and only one whose RaceValue is not empty; LIMIT 1 has no ORDER
        /// BY, so when several qualify the database picks which row comes back.
        /// </summary>
        public DataRow GetByPatientId(int nPatientId)
        {
            string strQuery = @"
                SELECT  Races.Description, Races.RaceValue, Races.CompassCode 
                FROM PatientRaces 
                    INNER JOIN {SharedTablesPrefix}Races ON(PatientRaces.RaceId = Races.RaceId) 
                WHERE PatientId = ?PatientId AND Races.RaceValue != '' LIMIT 1";

            Dictionary<string, object> keyParams = new Dictionary<string, object> { { "?PatientId", nPatientId } };
            return Client.GetDataRow(strQuery, keyParams);
        }

        /// <summary>
        /// Reads PatientRaces on its own without the lookup join, so ids with no matching race row
        /// are still returned; an empty list comes back when the patient has no links or the
        /// DataSet has no tables.
        /// </summary>
        public List<int> GetIdsByPatientId(int nPatientId)
        {
            List<int> lstRaceIds = new List<int>();

            string strQuery = "SELECT * FROM PatientRaces WHERE PatientId = ?PatientId";
            Dictionary<string, object> paramDic = new Dictionary <string, object>{{"?PatientId", nPatientId}};
            DataSet dsPatientRaces = Client.GetDataSet(strQuery, paramDic, DataAccessObject.DEFAULT_TIMEOUT);
            if (dsPatientRaces != null && dsPatientRaces.Tables.Count > 0)
            {
                foreach(DataRow dtrRace in dsPatientRaces.Tables[0].Rows)
                {
                    if (dtrRace["RaceId"] != null)
                        lstRaceIds.Add(System.Convert.ToInt32(dtrRace["RaceId"]));
                }
            }

            return lstRaceIds;
        }

        /// <summary>
        /// Builds one string of the form value^description^HL70005, so a race with value X and
        /// description Y yields X^Y^HL70005. Unlike GetByPatientId, the filter trims RaceValue, so
        /// values made only of spaces are skipped too.
        /// </summary>
        public string GetRaceHeaderByPatientId(int nPatientId)
        {
            string strQuery = @"
                SELECT concat(racevalue, '^', description, '^HL70005') as RaceHeader 
                FROM patientraces 
                    INNER JOIN {SharedTablesPrefix}races ON (races.raceid = patientraces.raceid) 
                WHERE patientid=?patientid AND trim(racevalue) != '' 
                LIMIT 1";

            Dictionary<string, object> keyParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetValue<string>(strQuery, keyParams);
        }

        /// <summary>
        /// Returns the first linked description with no filter on RaceValue and no ORDER BY, so the
        /// result can differ from the race picked by GetRaceHeaderByPatientId.
        /// </summary>
        public string GetRaceByPatientId(int nPatientId)
        {
            string strQuery = @"
                SELECT description as Race
                FROM patientraces
                    INNER JOIN {SharedTablesPrefix}races ON (races.raceid = patientraces.raceid) 
                WHERE patientid=?patientid
                LIMIT 1";

            Dictionary<string, object> keyParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetValue<string>(strQuery, keyParams);
        }

        /// <summary>
        /// GROUP_CONCAT sorts the descriptions and joins them with a comma and a space, so linked
        /// races B and A give "A, B". The result is a single value whatever the number of links.
        /// </summary>
        public string GetRacesByPatientId(int nPatientId)
        {
            string strQuery = @"
                SELECT GROUP_CONCAT(Races.Description ORDER BY Races.Description SEPARATOR ', ') AS races 
                FROM PatientRaces 
                    INNER JOIN {SharedTablesPrefix}Races ON(PatientRaces.RaceId = Races.RaceId) 
                WHERE PatientId = ?PatientId";

            Dictionary<string, object> keyParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetValue<string>(strQuery, keyParams);
        }

        /// <summary>
        /// Runs the same aggregate as GetRacesByPatientId but returns the row, so the caller reads
        /// the joined text from the races column.
        /// </summary>
        public DataRow GetDataRowRacesByPatientId(int nPatientId)
        {
            string strQuery = @"
                SELECT GROUP_CONCAT(Races.Description ORDER BY Races.Description SEPARATOR ', ') AS races 
                FROM PatientRaces 
                    INNER JOIN {SharedTablesPrefix}Races ON(PatientRaces.RaceId = Races.RaceId) 
                WHERE PatientId = ?PatientId";

            Dictionary<string, object> keyParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataRow(strQuery, keyParams);
        }

        /// <summary>
        /// Adds one link row and returns whatever Client.Execute reports for the insert.
        /// </summary>
        public int Insert(int nPatientId, int nRaceId)
        {
            string strQuery = @"INSERT INTO PatientRaces (PatientId, RaceId) VALUES (?PatientId, ?RaceId)";
            Dictionary<string, object> keyParams = new Dictionary<string, object>
                                                       {
                                                           {"?PatientId", nPatientId},
                                                           {"?RaceId", nRaceId}
                                                       };

            return Client.Execute(strQuery, keyParams);
        }

        /// <summary>
        /// Delete runs first, so the list fully replaces the stored set; an empty list leaves the
        /// patient with no races, and each id in the list, duplicates included, is passed to Insert
        /// in order.
        /// </summary>
        public void InsertRaces(int nPatientId, List<int> nRaceIds)
        {
            // Get rid of the old races for this patient before inserting the new ones
            Delete(nPatientId);

            foreach (var raceId in nRaceIds)
                Insert(nPatientId, raceId);
        }

        /// <summary>
        /// Removes every race link for the patient in a single statement.
        /// </summary>
        public void Delete(int nPatientId)
        {
            string strQuery = @"DELETE FROM PatientRaces WHERE PatientId = ?PatientId";
            Dictionary<string, object> keyParams = new Dictionary<string, object> { { "?PatientId", nPatientId } };

            Client.Execute(strQuery, keyParams);
        }
    }
}
