/*
 * Maintains the link rows between surgeries and procedures: Insert adds one surgery-procedure
 * pair, Delete removes every pair of a surgery, and Get reads back the ids of the linked
 * procedures. Get hides rows soft-deleted through DeletedUserID, while Delete removes rows
 * outright, so Delete followed by one Insert per procedure rebuilds a surgery's list.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
   public class ClinicalSurgeryProcedures : DataAccessObject, IClinicalSurgeryProcedures, IDataAccessObject
    {
        /// <summary>
        /// Get list of procedures that doesn't deleted
        /// </summary>
        public DataSet Get(int nCSurgeryID)
        {
            // Unlike the surgery diagnosis query, no active or date test applies: each linked
            // procedure is returned unless the link or the procedure has a non-zero DeletedUserID.
            string strSql = @"
                SELECT ClinicalProcedures.CProcedureId
                FROM ClinicalSurgeryProcedures
                    INNER JOIN ClinicalProcedures ON (ClinicalSurgeryProcedures.cprocedureid = ClinicalProcedures.cprocedureid)
                WHERE ClinicalSurgeryProcedures.CSurgeryId = ?csurgeryid
                    AND ClinicalSurgeryProcedures.DeletedUserID = 0
                    AND ClinicalProcedures.DeletedUserID = 0;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?csurgeryid", nCSurgeryID } };

            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// Insert object
        /// </summary>
        public int Insert(int nCSurgeryID, int nCProcedureID)
        {
            string strSql = @"INSERT INTO ClinicalSurgeryProcedures(CSurgeryId, CProcedureId) VALUES(?csurgeryid, ?cprocedureid);";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?csurgeryid", nCSurgeryID }
                                                                                      , { "?cprocedureid", nCProcedureID } };

            // Passes back whatever Client.Execute returns; this method makes no duplicate check on
            // the pair.
            return Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Delete ClinicalSurgeryProcedures
        /// </summary>
        public void Delete(int nCSurgeryID)
        {
            // Removes all of the surgery's links at once, including soft-deleted ones.
            string strSql = @"DELETE FROM ClinicalSurgeryProcedures WHERE CSurgeryId=?csurgeryid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?csurgeryid", nCSurgeryID } };

            Client.Execute(strSql, parameters);
        }
    }
}
