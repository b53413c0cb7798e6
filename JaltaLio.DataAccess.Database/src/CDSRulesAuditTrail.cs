/*
 * Writes and reads the audit history of CDS rules. Insert records one action stamped with the
 * database's current time and the logged-in user, and GetByCDSRuleIdForUltraDataSource returns one
 * rule's history with readable user names and action labels.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public  class CDSRulesAuditTrail : DataAccessObject , ICDSRulesAuditTrail
    {
        /// <summary>
        /// nActionType uses the codes that the read query below turns into labels, from 0 Add
        /// through 11 Enabled. Returns whatever Client.Execute returns.
        /// </summary>
        public int Insert(int nCDSRuleId, int nActionType, string strComments)
        {
            string strSQL = "INSERT INTO cdsrulesaudittrail(cdsruleid, actiontype, actiondate, actionuserid, actioncomment) VALUES " +
                            "(?cdsruleid, ?actiontype, NOW(), ?actionuserid, ?actioncomment)";

            var parameters = new Dictionary<string, object>
             {
                { "?cdsruleid", nCDSRuleId },
                { "?actiontype", nActionType },
                { "?actionuserid", Client.LoggedUserId },
                { "?actioncomment", strComments }
             };
            return Client.Execute(strSQL, parameters);
        }

        public DataSet GetByCDSRuleIdForUltraDataSource(int nCDSRuleId)
        {
            // The left join keeps entries that have no matching Users row. The shown name is first
            // plus last name unless both are empty, in which case Username is used. Codes outside
            // 0 to 11 show as empty text, and the highest id comes first.
            string strSQL = @"
                SELECT cdsrulesaudittrail.actiondate,
                    IF(CONCAT(Users.FirstName, ' ', Users.LastName) != ' ', CONCAT(Users.FirstName, ' ', Users.LastName), Username) AS Username,
                    CASE cdsrulesaudittrail.ActionType
                        WHEN 0 THEN 'Add'
                        WHEN 1 THEN 'View'
                        WHEN 2 THEN 'Edit'
                        WHEN 3 THEN 'Delete'
                        WHEN 4 THEN 'Print'
                        WHEN 5 THEN 'Fax'
                        WHEN 6 THEN 'Email'
                        WHEN 7 THEN 'Export'
                        WHEN 8 THEN 'Export MxRelease'
                        WHEN 9 THEN 'Restored'
                        WHEN 10 THEN 'Disabled'
                        WHEN 11 THEN 'Enabled'
                        ELSE ''
                    END AS ActionType,
                    cdsrulesaudittrail.actioncomment
                FROM cdsrulesaudittrail
                    LEFT JOIN Users ON (Users.UserId = cdsrulesaudittrail.actionuserid)
                WHERE cdsrulesaudittrail.cdsruleid = ?cdsruleid
                ORDER BY cdsrulesaudittrail.id DESC";

            var parameters = new Dictionary<string, object>
             {
                 { "?cdsruleid", nCDSRuleId }
             };
            return Client.GetDataSet(strSQL,parameters);
        }

    }
}
