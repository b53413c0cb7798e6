/*
 * Reads and writes one patient's ClinicalPeels rows through the inherited Client, passing values
 * as named ?parameters. The list, menu and last-id reads skip rows whose DeletedUserId is nonzero,
 * while GetById returns a row regardless. Insert, Update and Delete each run their SQL and then
 * add a clinical audit entry with the row id and an add, edit or delete action. Delete only stamps
 * the row, which is enough to drop it from the filtered reads.
 */
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalPeels : DataAccessObject, IClinicalPeels
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // Entry dates come back as month/day/year text. Sorting on DATE(EntryDate) ignores the
            // time of day, so peels on the same day fall back to cpeelid descending.
            string strSql = "SELECT cpeelid,\r\n" +
                                "DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,\r\n" +
                                "products,\r\n" +
                                "comments\r\n" +
                            "FROM ClinicalPeels \r\n" +
                            "WHERE PatientId=?patientid \r\n" +
                            "AND DeletedUserId=0 \r\n" +
                            "ORDER BY DATE(EntryDate) DESC, cpeelid DESC";

            Dictionary<string, object> dctParam = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            // The single result table is named Peels.
            return Client.GetDataSet(strSql, dctParam, 30, null, null, new string[] { "Peels" });
        }

        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // LIMIT 6 keeps at most the six latest entries. Unlike the list view, entrydate is
            // returned unformatted here.
            string strSql = "SELECT cpeelid, products, entrydate FROM ClinicalPeels WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 6";

            Dictionary<string, object> dctParam = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(strSql, dctParam);
        }

        public DataRow GetById(int nCPeelID)
        {
            // With no DeletedUserId filter, a deleted peel can still be loaded by its id.
            string strSql = "SELECT * FROM ClinicalPeels WHERE CPeelID=?cpeelid";

            Dictionary<string, object> dctParam = new Dictionary<string, object>()
            {
                { "?cpeelid", nCPeelID }
            };

            return Client.GetDataRow(strSql, dctParam);
        }

        public int GetLastIdByPatientId(int nPatientId)
        {
            // Picks the non-deleted peel with the latest EntryDate; when entries share an
            // EntryDate, which one comes back is not fixed by the query.
            string strSql = "SELECT CPeelId FROM ClinicalPeels WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 1";

            Dictionary<string, object> dctParam = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            return Client.GetValue<int>(strSql, dctParam);
        }

        public int Insert(int nPatientId, DateTime dtEntry, string strProducts, string strComments)
        {
            string strSql = "INSERT INTO ClinicalPeels (PatientId, EntryDate, Products, Comments, UserID) VALUES (?patientid,?entrydt,?products,?comments,?userid)";

            Dictionary<string, object> dctParam = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?entrydt", dtEntry },
                { "?products", strProducts },
                { "?comments", strComments },
                { "?userid", Client.LoggedUserId }
            };

            // Whatever Execute returns is used as the id, both for the audit entry and as this
            // method's result.
            int apkID = Client.Execute(strSql, dctParam);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalPeels, apkID, (int)Actions.ActionAdd);
            return apkID;
        }

        public void Update(int nPatientId, int nCPeelID, DateTime dtEntry, string strProducts, string strComments)
        {
            // PatientId and UserID are left unchanged; nPatientId is used only for the audit
            // entry.
            string strSql = "UPDATE ClinicalPeels SET EntryDate=?entrydt, Products=?products, Comments=?comments WHERE CPeelID=?cpeelid";

            Dictionary<string, object> dctParam = new Dictionary<string, object>()
            {
                { "?entrydt", dtEntry },
                { "?products", strProducts },
                { "?comments", strComments },
                { "?cpeelid", nCPeelID }
            };

            Client.Execute(strSql, dctParam);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalPeels, nCPeelID, (int)Actions.ActionEdit);
        }

        public void Delete(int nPatientId, int nCPeelID)
        {
            // Soft delete: storing the logged user in DeletedUserId is what hides the row from the
            // DeletedUserId=0 queries.
            string strSql = "UPDATE ClinicalPeels SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CPeelID = ?cpeelid";

            Dictionary<string, object> dctParam = new Dictionary<string, object>()
            {
                { "?userid", Client.LoggedUserId },
                { "?cpeelid", nCPeelID }
            };

            Client.Execute(strSql, dctParam);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalPeels, nCPeelID, (int)Actions.ActionDelete);
        }
    }
}
