/*
 * Maintains the link rows between a waitlist entry and its appointment resources in
 * WaitListScheduleResource, one row per resource. Waitlist.Insert clears an entry's links with
 * Delete and then calls Insert once for each resource id.
 */
using MySql.Data.MySqlClient;
using MySql.Data.Types;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class WaitListScheduleResource : DataAccessObject, IWaitListScheduleResource
    {
        public void Insert(int nWaitListId, int nApptResourceId)
        {
            string strSql = "INSERT INTO WaitListScheduleResource (WaitListId, ApptResourceId) \r\n" +
                            "                    VALUES (?WaitListId, ?ApptResourceId)";

            var apptParams = new Dictionary<string, object>
            {
                { "?WaitListId", nWaitListId },
                { "?ApptResourceId", nApptResourceId }
            };

            Client.Execute(strSql, apptParams);

        }

        /// <summary>
        /// Removes every resource link of the entry, so a caller can rewrite the whole set from
        /// scratch.
        /// </summary>
        public void Delete(int nWaitListId)
        {
            string strSql = "DELETE FROM WaitListScheduleResource WHERE WaitListId = ?waitListId";

            var apptParams = new Dictionary<string, object>
            {
                { "?waitListId", nWaitListId },
            };

            Client.Execute(strSql, apptParams);
        }
    }
}
