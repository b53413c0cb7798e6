/*
 * Reads and writes injection-site rows for one patient and one injectable, each row naming a site,
 * a unit count, a lot and comments. Reads skip rows whose DeletedUserId is non-zero, and Delete
 * marks a row that way instead of removing it. Every write runs in the same order: execute the
 * SQL, add an audit-trail entry for the affected id, then call
 * ClinicalInjectables.UpdateTotalUnits for the injectable, so that call runs against the rows as
 * they stand after the change. All SQL goes through the inherited Client with named ?parameters.
 */
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalInjectionSites : DataAccessObject, IClinicalInjectionSites
    {
        public DataSet GetByPatientForListView(int nPatientId, int nCInjectableID)
        {
            // Units that are NULL or zero display as '---'. The comma join acts as an inner join
            // on the lot id, so a site whose lot row is missing drops out of the list. Sites sort
            // by numeric value, so '2' comes before '10'. MySQL casts text with no leading digits
            // to 0, which places such sites first.
            string sql = @"SELECT ClinicalInjectionSites.CInjectionSiteID, 
                                ClinicalInjectionSites.Site, 
                                IF(IFNULL(ClinicalInjectionSites.Units,0)=0, '---' ,ClinicalInjectionSites.Units) AS Units,
                                ClinicalInjectableLots.LotNumber, 
                                ClinicalInjectionSites.Comments 
                            FROM ClinicalInjectionSites, ClinicalInjectableLots 
                            WHERE ClinicalInjectionSites.PatientId=?patientid 
                            AND ClinicalInjectionSites.CInjectableID=?cinjectableid 
                            AND ClinicalInjectionSites.DeletedUserId=0 
                            AND ClinicalInjectionSites.CInjectableLotID=ClinicalInjectableLots.CInjectableLotID 
                            ORDER BY CAST(ClinicalInjectionSites.Site AS UNSIGNED), ClinicalInjectionSites.Units";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?cinjectableid", nCInjectableID }
            };

            return Client.GetDataSet(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Looks up by key only, with no DeletedUserId filter, so a soft-deleted site is still
        /// returned.
        /// </summary>
        public DataRow GetById(int nCInjectionSiteID)
        {
            string sql = "SELECT * FROM ClinicalInjectionSites WHERE CInjectionSiteID=?cinjectionsiteid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?cinjectionsiteid", nCInjectionSiteID }
            };

            return Client.GetDataRow(sql, parameters);

        }

        public int GetLastIdByPatientId(int nPatientId, int nCInjectableID)
        {
            // Picks the live site with the highest numeric Site value and breaks ties by the
            // smallest Units. For sites '3', '12' and '7', the id of '12' comes back.
            string sql = "SELECT CInjectionSiteID FROM ClinicalInjectionSites WHERE PatientId=?patientid AND CInjectableID=?cinjectableid AND DeletedUserId=0 ORDER BY CAST(Site AS SIGNED) Desc, Units LIMIT 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?cinjectableid", nCInjectableID }
            };

            return Client.GetValue<int>(sql, parameters);
        }

        public int Insert(int nPatientId, int nCInjectableID, int nCInjectableLotID, string strSite, double dUnits, string strComments)
        {
            string sql = @"INSERT INTO ClinicalInjectionSites (PatientId, 
                                                            CInjectableID, 
                                                            CInjectableLotID, 
                                                            Site, 
                                                            Units, 
                                                            Comments, 
                                                            UserID) 
                                                        VALUES (?patientid,
                                                            ?cinjectableid,
                                                            ?cinjectablelotid,
                                                            ?site,
                                                            ?units,
                                                            ?comments,
                                                            ?userid)";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?cinjectableid", nCInjectableID },
                { "?cinjectablelotid", nCInjectableLotID },
                { "?site", strSite },
                { "?units", dUnits },
                { "?comments", strComments },
                { "?userid", Client.LoggedUserId }
            };

            // The value Execute returns is used as the new row's id, both for the audit entry and
            // as this method's result.
            int nPosId = Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalInjectionSites, nPosId, (int)Actions.ActionAdd, "");

            // Runs after the insert, so the recount sees the new row.
            Client.ClinicalInjectables.UpdateTotalUnits(nCInjectableID);

            return nPosId;
        }

        /// <summary>
        /// PatientId and CInjectableID are not written. They only label the audit entry and choose
        /// which injectable's total to refresh, so passing a different injectable here leaves the
        /// row under its old one.
        /// </summary>
        public void Update(int nCInjectionSiteID, int nPatientId, int nCInjectableID, int nCInjectableLotID, string strSite, double dUnits, string strComments)
        {
            string sql = @"UPDATE ClinicalInjectionSites SET CInjectableLotID=?cinjectablelotid, 
                                                            Site=?site,
                                                            Units=?units, 
                                                            Comments=?comments 
                                                        WHERE CInjectionSiteID=?cinjectionsiteid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?cinjectablelotid", nCInjectableLotID },
                { "?site", strSite },
                { "?units", dUnits },
                { "?comments", strComments },
                { "?cinjectionsiteid", nCInjectionSiteID }
            };

            Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalInjectionSites, nCInjectionSiteID, (int)Actions.ActionEdit, "");

            Client.ClinicalInjectables.UpdateTotalUnits(nCInjectableID);
        }

        public void Delete(int nPatientId, int nCInjectionSiteID, int nCInjectableID)
        {
            // This is a soft delete. Recording the logged-in user in DeletedUserId hides the row
            // from the list and last-id queries, while GetById still returns it.
            string sql = "UPDATE ClinicalInjectionSites SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CInjectionSiteID = ?cinjectionsiteid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId },
                { "?cinjectionsiteid", nCInjectionSiteID }
            };

            Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalInjectionSites, nCInjectionSiteID, (int)Actions.ActionDelete, "");

            Client.ClinicalInjectables.UpdateTotalUnits(nCInjectableID);
        }

    }
}
