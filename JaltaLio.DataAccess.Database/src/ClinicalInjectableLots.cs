/*
 * Keeps the lot records (lot number, expiration date, dilution) attached to one injectable for a
 * patient, using the Client helper for parameterized SQL and the logged-in user id. Reads filter
 * out soft-deleted lots through DeletedUserId=0, and Delete sets that column together with a
 * timestamp instead of removing rows. Insert, Update and Delete each add a ClinicalAuditTrail
 * entry under the TableClinicalInjectableLots code once their SQL has run.
 */
using JaltaLio.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalInjectableLots : DataAccessObject, IClinicalInjectableLots
    {

        /// <summary>
        /// Lists the patient's non-deleted lots for one injectable, with the expiration date
        /// formatted as month/day/year text. The sort is on LotNumber as stored text, not numeric
        /// value.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId, int nCInjectableID)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "SELECT cinjectablelotid, lotnumber, DATE_FORMAT(expirationdate,'%m/%d/%Y') as expirationdate, dilution FROM ClinicalInjectableLots WHERE PatientId=?patientid AND CInjectableID=?cinjectableid AND DeletedUserId=0 ORDER BY LotNumber";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId },
                { "?cinjectableid", nCInjectableID }
            };

            return Client.GetDataSet(sSql, oParams);
        }

        /// <summary>
        /// Returns only the id and lot number of the same filtered, sorted set used by the list
        /// view, for filling a drop-down.
        /// </summary>
        public DataSet GetByPatientForComboBox(int nPatientId, int nCInjectableID)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "SELECT cinjectablelotid, lotnumber FROM ClinicalInjectableLots WHERE PatientId=?patientid AND CInjectableID=?cinjectableid AND DeletedUserId=0 ORDER BY LotNumber";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId },
                { "?cinjectableid", nCInjectableID }
            };

            return Client.GetDataSet(sSql, oParams);
        }

        /// <summary>
        /// Looks up by id with no DeletedUserId filter, so a deleted lot can still be read.
        /// </summary>
        public DataRow GetById(int nCInjectableLotID)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "SELECT * FROM ClinicalInjectableLots WHERE CInjectableLotID=?cinjectablelotid";

            oParams = new Dictionary<string, Object>() {
                { "?cinjectablelotid", nCInjectableLotID }
            };

            return Client.GetDataRow(sSql, oParams);
        }

        /// <summary>
        /// The id returned by Client.Execute is taken as the new lot's id and is passed to the
        /// "add" audit entry.
        /// </summary>
        public int Insert(int nPatientId, int nCInjectableID, string strLotNumber, DateTime dtExpiration, string strDilution)
        {
            string sSql;
            Dictionary<string, Object> oParams;
            int id;

            sSql = @"INSERT INTO ClinicalInjectableLots (PatientId, CInjectableID, LotNumber, ExpirationDate, Dilution, UserID) VALUES (?patientid,?cinjectableid,?lotnumber,?expirationdt,?dilution,?userid)";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId },
                { "?cinjectableid", nCInjectableID },
                { "?lotnumber", strLotNumber },
                { "?expirationdt", dtExpiration },
                { "?dilution", strDilution },
                { "?userid", Client.LoggedUserId }
            };
            id = Client.Execute(sSql, oParams);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalInjectableLots, id, (int)Actions.ActionAdd);

            return id;
        }

        /// <summary>
        /// Changes only LotNumber, ExpirationDate and Dilution, and leaves UserID untouched. The
        /// patient id is used only for the audit entry.
        /// </summary>
        public void Update(int nCInjectableLotID, int nPatientId, int nCInjectableID, string strLotNumber, DateTime dtExpiration, string strDilution)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "UPDATE ClinicalInjectableLots SET LotNumber=?lotnumber, ExpirationDate=?expirationdt, Dilution=?dilution WHERE CInjectableLotID=?cinjectablelotid";

            oParams = new Dictionary<string, Object>() {
                { "?lotnumber", strLotNumber },
                { "?expirationdt", dtExpiration },
                { "?dilution", strDilution },
                { "?cinjectablelotid", nCInjectableLotID }
            };

            Client.Execute(sSql, oParams);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalInjectableLots, nCInjectableLotID, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Soft-deletes the lot. Injection-site rows that point to this lot are not changed here.
        /// </summary>
        public void Delete(int nPatientId, int nCInjectableLotID)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "UPDATE ClinicalInjectableLots SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CInjectableLotID = ?cinjectablelotid";

            oParams = new Dictionary<string, Object>() {
                { "?userid", Client.LoggedUserId },
                { "?cinjectablelotid", nCInjectableLotID }
            };

            Client.Execute(sSql, oParams);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalInjectableLots, nCInjectableLotID, (int)Actions.ActionDelete);
        }
    }
}
