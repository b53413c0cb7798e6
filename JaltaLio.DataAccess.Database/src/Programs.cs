/*
 * Looks up the Id of a program that is not disabled by its exact name through
 * Client.GetValue<int>, with the table name keeping its {PracticesPrefix} token as written.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Manages data of the Programs database table.
    /// </summary>
    public class Programs : DataAccessObject, IPrograms
    {
        public int GetIdByName(string name)
        {
            string query = "SELECT Id FROM {PracticesPrefix}Programs WHERE Name = ?name AND Disabled = 0";
            var values = new Dictionary<string, object>
            {
                { "?name", name },
            };
            return Client.GetValue<int>(query, values);
        }
    }
}
