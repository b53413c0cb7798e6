/*
 * Runs read-only lookups on the States table, whose name in every query carries the
 * {SharedTablesPrefix} token instead of a fixed prefix. Rows can be fetched whole, as State and
 * Initials pairs, or searched by stateid, by initials or by full state name. No method here writes
 * or touches the caches.
 */
namespace JaltaLio.DataAccess.Database {
    using System.Collections.Generic;
    using System.Data;

    public class States : DataAccessObject, IStates {
        public DataSet Get() {
            return Client.GetDataSetByName("{SharedTablesPrefix}States");
        }

        /// <summary>
        /// Runs a query with no parameters for just the State and Initials columns of every row.
        /// </summary>
        public DataSet GetNamesAndInitials() {
            string query = "SELECT State, Initials FROM {SharedTablesPrefix}States";

            return Client.GetDataSet(query);
        }

        public string GetInitialsById(int id) {
            string query = @"SELECT Initials 
                            FROM {SharedTablesPrefix}States
                            WHERE stateid = ?Id";
            var parameters = new Dictionary<string, object>() {
                { "?Id", id }
            };
            return Client.GetValue<string>(query, parameters);
        }

        /// <summary>
        /// Finds a state by its Initials value. Both this method and GetInitialsByName are
        /// internal, so only code in the same assembly can call them.
        /// </summary>
        internal DataRow GetByInitials(string strInitials) {
            string query = @"SELECT * 
                            FROM {SharedTablesPrefix}States
                            WHERE Initials = ?Initials";
            var parameters = new Dictionary<string, object>() {
                { "?Initials", strInitials }
            };
            return Client.GetDataRow(query, parameters);
        }

        /// <summary>
        /// Works the other way from the lookup above: it matches the State column to the given name
        /// and returns that row's Initials.
        /// </summary>
        internal string GetInitialsByName(string strName) {
            string query = @"SELECT Initials
                            FROM {SharedTablesPrefix}States
                            WHERE State = ?State";
            var parameters = new Dictionary<string, object>() {
                { "?State", strName }
            };
            return Client.GetValue<string>(query, parameters);
        }
    }
}
