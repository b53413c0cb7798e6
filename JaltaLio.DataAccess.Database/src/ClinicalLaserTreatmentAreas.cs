/*
 * Reads and writes laser treatment area rows through the shared Client, always scoped to one
 * patient and one laser treatment. The read methods return a DataSet for lists or a single DataRow
 * by key. Each write method runs one parameterized statement through Client.Execute and only then
 * records an entry in Client.ClinicalAuditTrail. That entry carries the patient id, this table's
 * constant, the affected area id and the action. Both list queries hide soft-deleted rows and sort
 * by Area and then TreatmentNumber, while GetById reads a row whatever its deleted state.
 */
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for the areas treated within one laser treatment. A row counts as deleted once
    /// DeletedUserId is non-zero.
    /// </summary>
    public class ClinicalLaserTreatmentAreas : DataAccessObject, IClinicalLaserTreatmentAreas
    {
        /// <summary>
        /// Both ids must match. An area id under one treatment is never returned when a different
        /// patient id is passed, even if the treatment id is right.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId, int nCLaserTreatmentID)
        {
            // Display query. A pulse or discomfort level of null or 0 becomes the text '---', and
            // complications become 'yes' or 'no', so these columns come back as text. Spots is not
            // selected here.
            string sql = @"SELECT clasertreatmentareaid,
                                area,
                                treatmentnumber,
                                jcm2,
                                msec,
                                htz,
                                spotsize,
                                if(ifnull(pulse,0) = 0, '---', pulse) as pulse,
                                eyewearworn,
                                erythema,
                                if(ifnull(discomfortlevel,0) = 0, '---', discomfortlevel) as discomfortlevel,
                                comments,
                                followup,
                                if(complications=1, 'yes', 'no') as complications
                            FROM ClinicalLaserTreatmentAreas 
                            WHERE PatientId=?patientid 
                            AND CLaserTreatmentID=?clasertreatmentid 
                            AND DeletedUserId=0 
                            ORDER BY Area, TreatmentNumber";

            // Keys carry the ? prefix and must match the placeholders in the SQL text exactly,
            // because binding is done by name.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?clasertreatmentid", nCLaserTreatmentID }
            };

            return Client.GetDataSet(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Same filter and order as the list view, but it returns raw columns, for callers that
        /// need the typed values.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, int nCLaserTreatmentID)
        {
            // SELECT * also returns Spots, UserID and the deleted columns. Pulse, DiscomfortLevel
            // and Complications keep their stored types instead of the '---', 'yes' and 'no' text
            // of the list view.
            string sql = @"SELECT * FROM ClinicalLaserTreatmentAreas WHERE PatientId=?patientid AND CLaserTreatmentID=?clasertreatmentid AND DeletedUserId=0 ORDER BY Area, TreatmentNumber";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?clasertreatmentid", nCLaserTreatmentID }
            };

            return Client.GetDataSet(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        public DataRow GetById(int nCLaserTreatmentAreaID)
        {
            // No DeletedUserId filter here, so a soft-deleted area is still returned. Callers that
            // must skip deleted areas have to check DeletedUserId on the row themselves.
            string sql = "SELECT * FROM ClinicalLaserTreatmentAreas WHERE CLaserTreatmentAreaID=?clasertreatmentareaid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?clasertreatmentareaid", nCLaserTreatmentAreaID }
            };

            // The result when no row has this id is whatever Client.GetDataRow returns for an
            // empty result.
            return Client.GetDataRow(sql, parameters);

        }

        /// <summary>
        /// Inserts an area and audits it under the new id that Execute returns. A pulse or
        /// discomfort level of 0 is stored as 0, and list views later show it as '---'.
        /// </summary>
        public int Insert(int nPatientId, int nCLaserTreatmentID, string strArea, string strTreatmentNumber, string strJcm2, string strMSec, string strHtz, int nSpots, string strSpotSize, double dPulse, string strEyeWearWorn, string strErythema, int nDiscomfortLevel, string strComments, string strFollowUp, 
            bool bComplications)
        {
            // UserID is filled from Client.LoggedUserId rather than from a parameter, so the
            // creating user is always the logged-in one. DeletedUserId is not written, so the new
            // row shows up in the list queries only if that column's default is 0.
            string sql = @"INSERT INTO ClinicalLaserTreatmentAreas (PatientId,
                                                                CLaserTreatmentID,
                                                                Area,
                                                                TreatmentNumber,
                                                                Jcm2,
                                                                MSec,
                                                                Htz,
                                                                Spots,
                                                                SpotSize,
                                                                Pulse,
                                                                EyeWearWorn,
                                                                Erythema,
                                                                DiscomfortLevel,
                                                                Comments,
                                                                FollowUp,
                                                                UserID,
                                                                Complications) 
                                                            VALUES (?patientid,
                                                                ?clasertreatmentid,
                                                                ?area,
                                                                ?treatmentnumber,
                                                                ?jcm2,
                                                                ?msec,
                                                                ?htz,
                                                                ?spots,
                                                                ?spotsize,
                                                                ?pulse,
                                                                ?eyewearworn,
                                                                ?erythema,
                                                                ?discomfortlevel,
                                                                ?comments,
                                                                ?followup,
                                                                ?userid,
                                                                ?complications)";

            // Jcm2, MSec, Htz and SpotSize travel as strings, while Spots and DiscomfortLevel are
            // ints and Pulse is a double. Complications is a bool, so true is stored as 1, which
            // the list view then shows as 'yes'. False is stored as 0 and shows as 'no'.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?clasertreatmentid", nCLaserTreatmentID },
                { "?area", strArea },
                { "?treatmentnumber", strTreatmentNumber },
                { "?jcm2", strJcm2 },
                { "?msec", strMSec },
                { "?htz", strHtz },
                { "?spots", nSpots },
                { "?spotsize", strSpotSize },
                { "?pulse", dPulse },
                { "?eyewearworn", strEyeWearWorn },
                { "?erythema", strErythema },
                { "?discomfortlevel", nDiscomfortLevel },
                { "?comments", strComments },
                { "?followup", strFollowUp },
                { "?userid", Client.LoggedUserId },
                { "?complications", bComplications }
            };

            int nPosId = Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

            // The audit call runs only after Execute has returned. It records the patient id, so
            // the entry is tied to the patient and not to the treatment.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalLaserTreatmentAreas, nPosId, (int)Actions.ActionAdd, "");

            // The caller gets the same id that was written to the audit entry.
            return nPosId;
        }

        /// <summary>
        /// PatientId and CLaserTreatmentID are not written to the row. They serve only the audit
        /// entry, so the row cannot be moved to another treatment here.
        /// </summary>
        public void Update(int nCLaserTreatmentAreaID, int nPatientId, int nCLaserTreatmentID, string strArea, string strTreatmentNumber, string strJcm2, string strMSec, string strHtz, int nSpots, string strSpotSize, double dPulse, string strEyeWearWorn, string strErythema, int nDiscomfortLevel, string strComments, string strFollowUp, 
            bool bComplications)
        {
            // Every editable column is overwritten on each call, so the caller must pass all
            // current values, not only the changed ones. UserID is not in the SET list, so the row
            // keeps its creating user.
            string sql = @"UPDATE ClinicalLaserTreatmentAreas SET Area=?area, 
                                                                TreatmentNumber=?treatmentnumber,
                                                                Jcm2=?jcm2,
                                                                MSec=?msec,
                                                                Htz=?htz,
                                                                Spots=?spots,
                                                                SpotSize=?spotsize,
                                                                Pulse=?pulse,
                                                                EyeWearWorn=?eyewearworn,
                                                                Erythema=?erythema,
                                                                DiscomfortLevel=?discomfortlevel,
                                                                Comments=?comments,
                                                                FollowUp=?followup,
                                                                Complications=?complications 
                                                            WHERE CLaserTreatmentAreaID=?clasertreatmentareaid";

            // The order of the entries does not match the SQL. This is harmless because parameters
            // bind by name, not by position.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?area", strArea },
                { "?treatmentnumber", strTreatmentNumber },
                { "?jcm2", strJcm2 },
                { "?msec", strMSec },
                { "?htz", strHtz },
                { "?spots", nSpots },
                { "?spotsize", strSpotSize },
                { "?pulse", dPulse },
                { "?eyewearworn", strEyeWearWorn },
                { "?erythema", strErythema },
                { "?discomfortlevel", nDiscomfortLevel },
                { "?comments", strComments },
                { "?followup", strFollowUp },
                { "?clasertreatmentareaid", nCLaserTreatmentAreaID },
                { "?complications", bComplications }
            };

            // The affected-row count is not read. The edit audit below is written whether or not a
            // row with this id exists.
            Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

            // The area id itself is the audit record id here, unlike Insert, which uses the value
            // returned by Execute.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalLaserTreatmentAreas, nCLaserTreatmentAreaID, (int)Actions.ActionEdit, "");
        }

        /// <summary>
        /// Soft delete that stamps the deleting user and time. Unlike injection sites, this does no
        /// parent recalculation.
        /// </summary>
        public void Delete(int nPatientId, int nCLaserTreatmentAreaID)
        {
            // The row leaves the list queries only because DeletedUserId becomes non-zero. With a
            // LoggedUserId of 0 the statement still sets DeletedDate, but DeletedUserId stays 0
            // and the area remains listed. DeletedDate comes from the database server's clock
            // through NOW().
            string sql = "UPDATE ClinicalLaserTreatmentAreas SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CLaserTreatmentAreaID = ?clasertreatmentareaid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId },
                { "?clasertreatmentareaid", nCLaserTreatmentAreaID }
            };

            // As with the other writes, the update runs before the audit entry, so a delete audit
            // always follows the stamping statement.
            Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

            // Child rows are not touched, and no total on the parent treatment is recomputed after
            // this delete.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalLaserTreatmentAreas, nCLaserTreatmentAreaID, (int)Actions.ActionDelete, "");
        }

    }
}
