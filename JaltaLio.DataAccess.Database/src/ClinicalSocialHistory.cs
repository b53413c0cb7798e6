/*
 * Reads and writes a patient's social history entries, which are joined to their description and
 * smoking status lookups. Rows are soft-deleted: DeletedUserId is set, and every patient-level
 * read filters on DeletedUserId=0. The two lookups are LEFT JOINed, so an entry with no matching
 * lookup row still appears, with empty text in place of the label. Insert, Update, Delete and
 * DeleteByPatientId each add a clinical audit trail entry after their write. UpdateEntryDate does
 * not. Entries with description id 0 are treated as "none indicated" in the menu and description
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalSocialHistory : DataAccessObject, IClinicalSocialHistory
    {
        /// <summary>
        /// Returns five unnamed columns per entry, newest first. When comments equal 'none
        /// indicated', the third column shows that comment text and the fifth is empty. Otherwise
        /// the third shows the description label, or '' if none joins, and the fifth shows the
        /// comments. The fourth column is the smoking status recode and label joined by a space, so
        /// with no status it is a single space.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            const string strQuery = @"SELECT  clinicalsocialhistory.clinicalsocialhistoryid,
                                    clinicalsocialhistory.entrydate,
                                    IF(clinicalsocialhistory.comments = 'none indicated', clinicalsocialhistory.comments, IFNULL(socialhistorydescriptions.label,'')),
                                    CONCAT(IFNULL(smokingstatus.recode,''), ' ',  IFNULL(smokingstatus.label,'')),
                                    IF(clinicalsocialhistory.comments = 'none indicated', '', clinicalsocialhistory.comments)
                            FROM clinicalsocialhistory LEFT JOIN
                            socialhistorydescriptions ON clinicalsocialhistory.socialhistorydescriptionid= socialhistorydescriptions.socialhistorydescriptionid
                            LEFT JOIN smokingstatus on clinicalsocialhistory.smokingstatusid = smokingstatus.smokingstatusid WHERE
                            clinicalsocialhistory.patientid=?nPatientId AND clinicalsocialhistory.deleteduserid=0 ORDER BY entrydate desc;";
            var dic = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId }
            };

            return Client.GetDataSet(strQuery, dic);
        }

        public DataSet GetByPatientForMenu(int nPatientId)
        {

            // The union builds one label per entry. Rows with a positive description id take the
            // joined label, or '' if the lookup row is missing. Rows with id 0 are labelled 'None
            // Indicated'. Rows with a negative id match neither half and are left out. Both halves
            // cast the id the same way so their columns line up. The outer query prefixes the date
            // part of entrydate and keeps only the 8 newest.
            const string strQuery = @"SELECT clinicalsocialhistoryid, CONCAT(DATE(entrydate), ' - ', label) AS label FROM ( 
                                            SELECT CAST(clinicalsocialhistory.clinicalsocialhistoryid AS SIGNED) as clinicalsocialhistoryid, clinicalsocialhistory.entrydate, IFNULL(socialhistorydescriptions.label, '') AS label 
                                            FROM clinicalsocialhistory 
                                                LEFT JOIN socialhistorydescriptions ON(clinicalsocialhistory.socialhistorydescriptionid = socialhistorydescriptions.socialhistorydescriptionid) 
                                                WHERE PatientId=?nPatientId AND DeletedUserId=0 AND clinicalsocialhistory.socialhistorydescriptionid > 0
                                            UNION ALL 
                                            SELECT CAST(clinicalsocialhistory.clinicalsocialhistoryid AS SIGNED) as clinicalsocialhistoryid, clinicalsocialhistory.entrydate, 'None Indicated' As label 
                                                FROM clinicalsocialhistory 
                                                WHERE PatientId=?nPatientId AND DeletedUserId=0 AND clinicalsocialhistory.socialhistorydescriptionid = 0
                                            ) AS SocialHistory 
                            ORDER BY SocialHistory.entrydate DESC LIMIT 8";


            var dic = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId }
            };

            return Client.GetDataSet(strQuery, dic);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            // Ordering by Snomed DESC puts entries whose smoking status has a Snomed code first.
            // Entries with no status get '' from IFNULL, and '' sorts lowest, so they come last.
            // Within each group the newest entry comes first.
            const string strQuery = @"SELECT  clinicalsocialhistory.clinicalsocialhistoryid,
                                    clinicalsocialhistory.socialhistorydescriptionid,
                                    clinicalsocialhistory.smokingstatusid,
                                    clinicalsocialhistory.myjaltalioid,
	                                IFNULL(socialhistorydescriptions.label,'') AS SocialHistoryName,
	                                IFNULL(smokingstatus.Snomed,'') AS Snomed,
	                                CONCAT(IFNULL(smokingstatus.recode,''),' ',IFNULL(smokingstatus.label,'')) AS Detail,
	                                clinicalsocialhistory.comments,
                                    clinicalsocialhistory.entrydate
                            FROM clinicalsocialhistory 
	                            LEFT JOIN socialhistorydescriptions ON clinicalsocialhistory.socialhistorydescriptionid= socialhistorydescriptions.socialhistorydescriptionid
	                            LEFT JOIN smokingstatus ON clinicalsocialhistory.smokingstatusid = smokingstatus.smokingstatusid 
                            WHERE clinicalsocialhistory.patientid = ?nPatientId 
                            AND clinicalsocialhistory.deleteduserid=0 
                            ORDER BY snomed DESC, entrydate DESC";

            var dic = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId }
            };

            return Client.GetDataSet(strQuery, dic);
        }

        public DataRow GetInfoById(int nClinicalSocialHistoryId)
        {
            // Uses the same column list as GetByPatientId but selects by entry id. It still
            // excludes soft-deleted entries, so a deleted id yields whatever GetDataRow returns
            // for no rows.
            const string strSQL = @"SELECT  clinicalsocialhistory.clinicalsocialhistoryid,
                                    clinicalsocialhistory.socialhistorydescriptionid,
                                    clinicalsocialhistory.smokingstatusid,
                                    clinicalsocialhistory.myjaltalioid,
	                                IFNULL(socialhistorydescriptions.label,'') AS SocialHistoryName,
	                                IFNULL(smokingstatus.Snomed,'') AS Snomed,
	                                CONCAT(IFNULL(smokingstatus.recode,''),' ',IFNULL(smokingstatus.label,'')) AS Detail,
	                                clinicalsocialhistory.comments,
                                    clinicalsocialhistory.entrydate
                            FROM clinicalsocialhistory 
	                            LEFT JOIN socialhistorydescriptions ON clinicalsocialhistory.socialhistorydescriptionid= socialhistorydescriptions.socialhistorydescriptionid
	                            LEFT JOIN smokingstatus ON clinicalsocialhistory.smokingstatusid = smokingstatus.smokingstatusid 
                            WHERE clinicalsocialhistory.clinicalsocialhistoryid = ?nClinicalSocialHistoryId 
                            AND clinicalsocialhistory.deleteduserid=0 
                            ORDER BY snomed DESC, entrydate DESC";

            var dic = new Dictionary<string, object>
            {
                { "?nClinicalSocialHistoryId", nClinicalSocialHistoryId }
            };

            return Client.GetDataRow(strSQL, dic);
        }

        public DataRow GetById(int nSocialHistoryId)
        {
            // Unlike GetInfoById, this applies no DeletedUserId filter. It returns the raw row
            // even after a soft delete.
            const string strQuery = @"SELECT * FROM clinicalsocialhistory WHERE clinicalsocialhistory.clinicalsocialhistoryid = ?nSocialHistoryId ORDER BY entrydate desc";

            var dic = new Dictionary<string, object>
            {
                { "?nSocialHistoryId", nSocialHistoryId }
            };

            return Client.GetDataRow(strQuery, dic);
        }

        /// <summary>
        /// Returns the ids of the patient's non-deleted entries, newest first. If the client
        /// returns null or a set with no tables, the list is empty.
        /// </summary>
        public List<int> GetIdsByPatientId(int nPatientId)
        {
            var lstSocialHistoryIDs = new List<int>();

            const string strQuery = @"SELECT clinicalsocialhistoryid 
                                        FROM clinicalsocialhistory 
                                        WHERE patientid = ?PatientId AND deleteduserid = 0 
                                    ORDER BY entrydate DESC";

            var dic = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            var dtResult = Client.GetDataSet(strQuery, dic);
            if (dtResult != null && dtResult.Tables.Count > 0)
            {
                foreach (DataRow dr in dtResult.Tables[0].Rows)
                {
                    lstSocialHistoryIDs.Add(Convert.ToInt32(dr["clinicalsocialhistoryid"]));
                }
            }
            return lstSocialHistoryIDs;
        }

        public List<string> GetDescriptionsByPatientId(int nPatientId, string strExcludeDescription)
        {
            var lstSocialHistoryDescriptions = new List<string>();

            // This is the same union as GetByPatientForMenu but without the LIMIT, so every
            // non-deleted entry is read.
            const string strQuery = @"SELECT clinicalsocialhistoryid, entrydate, label FROM ( 
                                            SELECT CAST(clinicalsocialhistory.clinicalsocialhistoryid AS SIGNED) as clinicalsocialhistoryid, clinicalsocialhistory.entrydate, IFNULL(socialhistorydescriptions.label, '') AS label 
                                            FROM clinicalsocialhistory 
                                                LEFT JOIN socialhistorydescriptions ON(clinicalsocialhistory.socialhistorydescriptionid = socialhistorydescriptions.socialhistorydescriptionid) 
                                                WHERE PatientId=?nPatientId AND DeletedUserId=0 AND clinicalsocialhistory.socialhistorydescriptionid > 0
                                            UNION ALL 
                                            SELECT CAST(clinicalsocialhistory.clinicalsocialhistoryid AS SIGNED) as clinicalsocialhistoryid, clinicalsocialhistory.entrydate, 'None Indicated' As label 
                                                FROM clinicalsocialhistory 
                                                WHERE PatientId=?nPatientId AND DeletedUserId=0 AND clinicalsocialhistory.socialhistorydescriptionid = 0
                                            ) AS SocialHistory 
                            ORDER BY SocialHistory.entrydate DESC";

            var dic = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId }
            };

            var dtResult = Client.GetDataSet(strQuery, dic);
            if (dtResult != null && dtResult.Tables.Count > 0)
            {
                foreach (DataRow dr in dtResult.Tables[0].Rows)
                {
                    // Labels that came back as '' are dropped. These are positive description ids
                    // whose lookup row did not join.
                    if (Convert.ToString(dr["label"]) != "")
                    {
                        // A null or empty strExcludeDescription disables the filter. Otherwise the
                        // match is an exact, case-sensitive string comparison. For example, labels
                        // "Alcohol", "" and "None Indicated" with the exclusion "None Indicated"
                        // give just "Alcohol". Duplicate labels are kept.
                        if (strExcludeDescription != null && strExcludeDescription != "")
                        {
                            if (Convert.ToString(dr["label"]) != strExcludeDescription)
                            {
                                lstSocialHistoryDescriptions.Add(Convert.ToString(dr["label"]));
                            }
                        }
                        else
                        {
                            lstSocialHistoryDescriptions.Add(Convert.ToString(dr["label"]));
                        }
                    }
                }
            }
            return lstSocialHistoryDescriptions;
        }

        /// <summary>
        /// Writes one entry and then logs it in the clinical audit trail. The value Execute returns
        /// is passed on as the record id and also returned to the caller.
        /// </summary>
        public int Insert(int nPatientId, DateTime dt, int nSocialHistoryDescriptionId, int nSmokingStatusId, string strComments)
        {
            const string strQuery = "INSERT INTO clinicalsocialhistory (patientid, entrydate, socialhistorydescriptionid, smokingstatusid, Comments) VALUES (?nPatientId, ?dt, ?nSocialHistoryDescriptionId, ?nSmokingStatusId, ?strComments)";

            var dic = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId },
                { "?dt", dt },
                { "?nSocialHistoryDescriptionId", nSocialHistoryDescriptionId },
                { "?nSmokingStatusId", nSmokingStatusId },
                { "?strComments", strComments },
                { "?nUserId", Client.LoggedUserId }
            };

            // The audit entry is written only after Execute returns. If the insert throws, nothing
            // is logged.
            int nLastId = Client.Execute(strQuery, dic);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalSocialHistory, nLastId);
            return nLastId;
        }

        public void Update(int nPatientId, int nSocialHistoryId, DateTime dt, int nSocialHistoryDescriptionId, int nSmokingStatusId, string strComments)
        {
            // Only the row whose id matches nSocialHistoryId changes. nPatientId is used just for
            // the audit trail entry, which is logged as an edit.
            const string strQuery = "UPDATE clinicalsocialhistory SET entrydate = ?dt , socialhistorydescriptionid = ?nSocialHistoryDescriptionId, smokingstatusid = ?nSmokingStatusId, Comments = ?strComments where clinicalsocialhistoryid = ?nSocialHistoryId ";

            var dic = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId },
                { "?nSocialHistoryId", nSocialHistoryId },
                { "?dt", dt },
                { "?nSocialHistoryDescriptionId", nSocialHistoryDescriptionId },
                { "?nSmokingStatusId", nSmokingStatusId },
                { "?strComments", strComments },
                { "?nUserId", Client.LoggedUserId }
            };

            Client.Execute(strQuery, dic);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalSocialHistory, nSocialHistoryId, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Changes only the entry date and writes no audit trail entry, unlike Update.
        /// </summary>
        public void UpdateEntryDate(int nSocialHistoryId, DateTime dt)
        {
            const string strQuery = "UPDATE clinicalsocialhistory SET entrydate=?dt WHERE clinicalsocialhistoryid=?nSocialHistoryId";

            var dic = new Dictionary<string, object>
            {
                { "?nSocialHistoryId", nSocialHistoryId },
                { "?dt", dt }
            };

            Client.Execute(strQuery, dic);
        }

        /// <summary>
        /// This is a soft delete: it stamps the logged-in user and the current time, and the row
        /// stays in the table. Patient-level reads then skip it because they filter on
        /// DeletedUserId=0.
        /// </summary>
        public void Delete(int nPatientId, int nClinicalSocialHistoryId)
        {
            const string strQuery = "UPDATE clinicalsocialhistory SET DeletedUserId = ?nUserId, DeletedDate = NOW() WHERE clinicalsocialhistoryid = ?nClinicalSocialHistoryId";

            var dic = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId },
                { "?nClinicalSocialHistoryId", nClinicalSocialHistoryId },
                { "?nUserId", Client.LoggedUserId }
            };

            Client.Execute(strQuery, dic);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalSocialHistory, nClinicalSocialHistoryId, (int)Actions.ActionDelete);
        }

        /// <summary>
        /// Soft-deletes all of a patient's entries and stamps DeletedUserId as 1, not the logged-in
        /// user. When strIDList is given, the ids in it are kept.
        /// </summary>
        public void DeleteByPatientId(int nPatientId, string strIDList = "")
        {
            string strQuery = "UPDATE clinicalsocialhistory SET DeletedUserId = 1, DeletedDate = NOW() WHERE patientid = ?nPatientId ";

            // A null list also enters this branch, because null is not "". It then splits as an
            // empty string, no id parses, and the clause becomes NOT IN (NULL). In SQL that
            // matches no row, so nothing is deleted.
            if (strIDList != "")
            {
                var lstIds = new List<string>();
                foreach (string strId in (strIDList ?? "").Split(','))
                {
                    int nId;
                    // Each piece is trimmed and parsed, and pieces that fail to parse are skipped.
                    // Only the re-formatted integers are concatenated into the SQL. For example,
                    // "4, x,7" gives "AND clinicalsocialhistoryid NOT IN (4,7)".
                    if (int.TryParse(strId.Trim(), out nId))
                    {
                        lstIds.Add(nId.ToString());
                    }
                }

                strQuery += "AND clinicalsocialhistoryid NOT IN (" + (lstIds.Count > 0 ? string.Join(",", lstIds) : "NULL") + ")";
            }

            var dic = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId }
            };

            Client.Execute(strQuery, dic);
            // A record id of -1 marks the audit entry as covering the whole patient rather than
            // one entry.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalSocialHistory, -1, (int)Actions.ActionDelete);
        }
    }
}
