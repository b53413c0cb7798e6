/*
 * Looks up, checks and adds devices by name in the prefixed Devices table.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class Devices : DataAccessObject, IDevices
    {
        public int GetIdByName(string name)
        {
            string sql = @"SELECT Id FROM {PracticesPrefix}Devices WHERE Name = ?name";

            Dictionary<string, object> pars = new Dictionary<string, object>()
            {
                { "?name", name }
            };

            // The value returned is the Id of the row whose Name matches, not a count.
            int count = Client.GetValue<int>(sql, pars);
            return count;
        }

        public bool IsDisabled(string name)
        {
            // A device counts as disabled when a matching row has a nonzero Disabled flag and its
            // Id is positive.
            string sql = @"SELECT Id FROM {PracticesPrefix}Devices WHERE Name = ?name AND Disabled != 0";

            Dictionary<string, object> pars = new Dictionary<string, object>()
            {
                { "?name", name }
            };

            int count = Client.GetValue<int>(sql, pars);
            return count > 0;
        }

        public int Insert(string name)
        {
            string sql = @"INSERT INTO {PracticesPrefix}Devices (Name) VALUES (?name)";

            Dictionary<string, object> pars = new Dictionary<string, object>()
            {
                { "?name", name }
            };

            // The value returned is whatever Client.Execute gives back for the insert.
            int id = Client.Execute(sql, pars);
            return id;
        }
    }
}
