/*
 * Looks up rows of the races table, whose name in every statement carries the {SharedTablesPrefix}
 * token, handed to Client as part of the SQL text. Lookups go by description, by race value, or by
 * both. GetRaceIdByDescription builds on GetByDescription and turns a missing row into 0, and
 * GetRaceValueByDescription turns a null result into an empty string.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class Races : DataAccessObject, IRaces
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("{SharedTablesPrefix}Races");
        }

        public int GetIdByDescriptionAndRaceValue(string strDescription, string strValue)
        {
            // The trailing space after RaceId and the leading spaces of each continued literal
            // keep the joined pieces apart; without them, keywords and names would run together in
            // the final SQL.
            var statement =
                "SELECT RaceId " +
                "                            FROM {SharedTablesPrefix}Races" +
                "                            WHERE Description = ?Description AND " +
                "                                    RaceValue = ?RaceValue";

            var parameters = new Dictionary<string, object> { { "?Description", strDescription }, { "?RaceValue", strValue } };

            return this.Client.GetValue<int>(statement, parameters);
        }

        public DataRow GetByDescription(string strDescription)
        {
            var statement =
                    "SELECT *" +
                    "                            FROM {SharedTablesPrefix}Races" +
                    "                            WHERE Description = ?Description";

            var parameters = new Dictionary<string, object> { { "?Description", strDescription } };

            return this.Client.GetDataRow(statement, parameters);
        }

        public string GetRaceValueByDescription(string strDescription)
        {
            var statement =
                "SELECT RaceValue" +
                "                            FROM {SharedTablesPrefix}Races" +
                "                            WHERE Description = ?Description";

            var parameters = new Dictionary<string, object> { { "?Description", strDescription } };

            // The ?? "" makes a missing value come back as an empty string rather than null.
            return this.Client.GetValue<string>(statement, parameters) ?? "";
        }

        public int GetRaceIdByDescription(string strDescription)
        {
            var dr = this.GetByDescription(strDescription);
            // Reads RaceId from the full row and returns 0 when no row matches the description.
            return dr != null ? Convert.ToInt32(dr["RaceId"]) : 0;
        }

        public int GetRaceIdByRaceValue(string strRaceValue)
        {
            var statement =
                "SELECT RaceId" +
                "                            FROM {SharedTablesPrefix}Races" +
                "                            WHERE RaceValue = ?RaceValue";

            var parameters = new Dictionary<string, object> { { "?RaceValue", strRaceValue } };

            return this.Client.GetValue<int>(statement, parameters);
        }
    }
}
