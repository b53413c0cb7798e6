/*
 * Gives read-only access to the Staff table: the whole named "Staff" data set, one row by staffid,
 * or just that row's staffname.
 */
namespace JaltaLio.DataAccess.Database {
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class Staff : DataAccessObject, IStaff {
        public DataSet Get() {
            return Client.GetDataSetByName("Staff");
        }

        public DataRow GetById(int id) {
            string query = "SELECT * FROM Staff WHERE staffid = ?staffid";
            var parameters = new Dictionary<string, object>() {
                { "?staffid", id }
            };
            return Client.GetDataRow(query, parameters);
        }

        /// <summary>
        /// Returns an empty string when no row has this id; a DBNull staffname also gives an empty
        /// string.
        /// </summary>
        public string GetNameById(int id) {
            var result = this.GetById(id);

            if (result != null) {
                return Convert.ToString(result["staffname"]);
            }

            return "";
        }
    }
}
