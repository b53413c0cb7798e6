/*
 * Keeps a patient's family history entries in clinicalfamilyhistory. An entry either links to a
 * familyhistorydescription row, or has description id 0 and the comment 'none indicated', in which
 * case the reads label it 'None Indicated'. The read methods merge both kinds into one result,
 * using UNION ALL or a LEFT JOIN with IF to supply the label. Rows are live while deleteduserid is
 * 0, and Delete soft-deletes them. Insert, Update and Delete write the row, then an audit trail
 * entry, then call Client.HL7Messages.CreateADTMessagesForMyJaltaLio for the patient;
 * UpdateEntryDate does neither of the follow-up steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalFamilyHistory : DataAccessObject, IClinicalFamilyHistory
    {
        #region Methods

        public DataSet GetByPatientForListView(int nPatientId)
        {
            // The first branch returns entries with a real description (id above 0), tagged
            // TableType 1. The second branch returns rows with description id 0 whose comments
            // equal 'none indicated' in any letter case; these are labelled 'None Indicated', get
            // empty relationship and comments, and are tagged TableType 2. Rows with description
            // id 0 and any other comment appear in neither branch. Both branches cast the id the
            // same way, and the trailing ORDER BY sorts the combined rows by newest entrydate,
            // with ties broken by id descending.
            string query = @"SELECT CAST(clinicalfamilyhistory.clinicalfamilyhistoryid AS SIGNED) AS clinicalfamilyhistoryid, clinicalfamilyhistory.entrydate, familyhistorydescription.label, 
                            clinicalfamilyhistory.relationship, clinicalfamilyhistory.comments,  
                            1 AS TableType
                        FROM clinicalfamilyhistory 
                            INNER JOIN familyhistorydescription ON clinicalfamilyhistory.familyhistorydescriptionid= familyhistorydescription.familyhistorydescriptionid 
                        WHERE clinicalfamilyhistory.patientid=?nPatientId 
                            AND clinicalfamilyhistory.deleteduserid=0 AND clinicalfamilyhistory.familyhistorydescriptionid > 0
                        UNION ALL
                        SELECT CAST(clinicalfamilyhistory.clinicalfamilyhistoryid AS SIGNED) AS clinicalfamilyhistoryid, clinicalfamilyhistory.entrydate, 'None Indicated' As label, 
                            '', '', 2 AS TableType
                        FROM clinicalfamilyhistory 
                        WHERE clinicalfamilyhistory.patientid=?nPatientId 
                            AND clinicalfamilyhistory.deleteduserid = 0 AND clinicalfamilyhistory.familyhistorydescriptionid = 0 AND LOWER(clinicalfamilyhistory.Comments) = 'none indicated'
                        ORDER BY entrydate DESC, clinicalfamilyhistoryid DESC; ";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId}
            };

            return Client.GetDataSet(query, parameters);
        }

        public DataSet GetByPatientForMenu(int nPatientId)
        {
           // Unlike the list view, the second branch takes every live row with description id 0,
           // whatever its comments. The outer query turns each row into the date part of
           // entrydate, ' - ', and the label, and keeps the eight rows with the newest entrydate.
           // Ties at the cut-off are not ordered further.
           string query = @"SELECT clinicalfamilyhistoryid, CONCAT(DATE(entrydate), ' - ', label) AS label FROM ( 
                            SELECT CAST(clinicalfamilyhistory.clinicalfamilyhistoryid AS SIGNED) as clinicalfamilyhistoryid, clinicalfamilyhistory.entrydate, ifnull(familyhistorydescription.label,'') as label
                            FROM clinicalfamilyhistory
                            INNER JOIN familyhistorydescription ON(clinicalfamilyhistory.familyhistorydescriptionID = familyhistorydescription.familyhistorydescriptionID) 
                            WHERE PatientId=?nPatientId AND DeletedUserId=0 AND clinicalfamilyhistory.familyhistorydescriptionID > 0
                         UNION ALL 
                            SELECT CAST(clinicalfamilyhistoryid AS SIGNED) as clinicalfamilyhistoryid, entrydate, 'None Indicated' as label
                            FROM clinicalfamilyhistory WHERE PatientId=?nPatientId AND DeletedUserId=0 AND familyhistorydescriptionID = 0
                         ) AS FamilyHistory
                        ORDER BY FamilyHistory.entrydate DESC LIMIT 8";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId}
            };

            return Client.GetDataSet(query, parameters);
        }	

        public DataSet GetByPatientId(int nPatientId)
        {
            // Returns the raw rows without description labels, including live rows with
            // description id 0.
            string query = "SELECT * FROM clinicalfamilyhistory WHERE patientid = ?nPatientId AND deleteduserid = 0 ORDER BY entrydate DESC";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId}
            };

            return Client.GetDataSet(query, parameters);
        }

        public DataSet GetInfoByPatientId(int nPatientId)
        {
            // The LEFT JOIN keeps rows whose description id has no familyhistorydescription match.
            // For those rows the label is 'None Indicated' only when the description id is 0,
            // relationship is empty and the lower-cased comments equal 'none indicated'; otherwise
            // it is empty. For example, id 0 with relationship '' and comments 'None Indicated'
            // gives 'None Indicated', while the same row with relationship 'Father' gives ''. The
            // subquery picks the patient's live ids, and the outer filter repeats deleteduserid =
            // 0.
            string query = @"SELECT clinicalfamilyhistory.clinicalfamilyhistoryid, clinicalfamilyhistory.entrydate, clinicalfamilyhistory.relationship, clinicalfamilyhistory.comments, 
                                IF(familyhistorydescription.label IS NULL,
                                      (IF(clinicalfamilyhistory.familyhistorydescriptionID = 0 AND clinicalfamilyhistory.relationship='' AND LOWER(comments)='none indicated','None Indicated','')),
                                      familyhistorydescription.label) as label
                                FROM clinicalfamilyhistory 
                                LEFT JOIN familyhistorydescription ON(clinicalfamilyhistory.familyhistorydescriptionID = familyhistorydescription.familyhistorydescriptionID)
                            WHERE clinicalfamilyhistoryID IN (SELECT clinicalfamilyhistoryid FROM clinicalfamilyhistory WHERE patientid = ?nPatientId AND deleteduserid = 0) AND 
                                  deleteduserid = 0 
                            ORDER BY entrydate DESC; ";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId}
            };

            return Client.GetDataSet(query, parameters);
        }

        public DataSet GetByPatientId(int nPatientId, bool bIncludeFamilyHistoryDescriptionsDisabled)
        {
            // The INNER JOIN drops rows that have no matching description. The LOWER(comments)
            // test removes 'none indicated' rows in any letter case. The description's disabled
            // flag is returned as familyhistorydescriptiondisabled.
            string strQuery = @"SELECT clinicalfamilyhistory.*, familyhistorydescription.disabled as familyhistorydescriptiondisabled  FROM clinicalfamilyhistory 
                                    INNER JOIN familyhistorydescription ON (clinicalfamilyhistory.familyhistorydescriptionid = familyhistorydescription.familyhistorydescriptionid)
                                WHERE clinicalfamilyhistory.PatientId = ?nPatientId AND clinicalfamilyhistory.deleteduserid = 0 AND
                                    LOWER(comments)!='none indicated' ";

            // Passing false appends a filter that leaves out entries whose description is
            // disabled; passing true returns them too.
            if (!bIncludeFamilyHistoryDescriptionsDisabled)
            {
                // The leading space keeps the appended clause separate from the base query text.
                strQuery += " AND familyhistorydescription.disabled = 0";
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId}
            };

            return Client.GetDataSet(strQuery, parameters);
        }

        public System.Data.DataRow GetById(int nFamilyHistory)
        {
            // Applies the same label rule as GetInfoByPatientId to a single id. A soft-deleted
            // entry is not returned.
            string query = @"SELECT clinicalfamilyhistory.clinicalfamilyhistoryid, clinicalfamilyhistory.entrydate, clinicalfamilyhistory.relationship, clinicalfamilyhistory.comments, 
                                IF(familyhistorydescription.label IS NULL,
                                      (IF(clinicalfamilyhistory.familyhistorydescriptionID = 0 AND clinicalfamilyhistory.relationship='' AND LOWER(comments)='none indicated','None Indicated','')),
                                      familyhistorydescription.label) as label
                                FROM clinicalfamilyhistory 
                                LEFT JOIN familyhistorydescription ON(clinicalfamilyhistory.familyhistorydescriptionID = familyhistorydescription.familyhistorydescriptionID)
                            WHERE clinicalfamilyhistoryID = ?nFamilyHistory AND deleteduserid = 0 ORDER BY entrydate DESC; ";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nFamilyHistory", nFamilyHistory}
            };

            return Client.GetDataRow(query, parameters);
        }

        public int GetIdByDescription(int nPatientId, int nFamilyHistoryDescriptionId, string strRelationship)
        {
            // Matches a live entry on exact patient, description id and relationship text. If
            // several rows match, which id is returned is left to GetValue and the database.
            string query = "SELECT clinicalfamilyhistoryid FROM ClinicalFamilyHistory WHERE PatientId=?nPatientId AND FamilyHistoryDescriptionId=?nFamilyHistoryDescriptionId AND Relationship=?strRelationship AND DeletedUserId=0";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId},
                {"?nFamilyHistoryDescriptionId", nFamilyHistoryDescriptionId},
                {"?strRelationship", strRelationship}
            };

            return Client.GetValue<int>(query, parameters);
        }

        public int Insert(int nPatientId, DateTime dtEntry, int nFamilyHistoryDescriptionId, string strRelationship, string strComments)
        {
            // No user id is stored on insert; of the methods here, only Delete records a user.
            string query = "INSERT INTO clinicalfamilyhistory (patientid, entrydate, familyhistorydescriptionid, relationship, comments) VALUES (?nPatientId, ?dtEntry, ?nFamilyHistoryDescriptionId, ?strRelationship, ?strComments)";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId},
                {"?dtEntry", dtEntry},
                {"?nFamilyHistoryDescriptionId", nFamilyHistoryDescriptionId},
                {"?strRelationship", strRelationship},
                {"?strComments", strComments}
            };

            // Execute's int result is used as the new entry's id, both for the audit record and as
            // the return value.
            int nClinicalFamilyHistoryId = Client.Execute(query, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalFamilyHistory, nClinicalFamilyHistoryId, (int)Actions.ActionAdd, "");
            // Runs after the audit entry on every insert, and receives only the patient id, not
            // the new entry's id.
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);

            return nClinicalFamilyHistoryId;
        }

        public void Update(int nPatientId, int nFamilyHistoryId, int nFamilyHistoryDescriptionId, string strRelationship, string strComments, DateTime dtEntry)
        {
            // The WHERE clause requires the id to belong to nPatientId and to be live. If it does
            // not, no row changes, yet the audit entry and message call below still run.
            string query = "UPDATE clinicalfamilyhistory SET entrydate=?dtEntry, familyhistorydescriptionid=?nFamilyHistoryDescriptionId ,relationship=?strRelationship, comments=?strComments WHERE clinicalfamilyhistoryid=?nFamilyHistoryId AND patientid=?nPatientId  AND deleteduserid=0";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId},
                {"?dtEntry", dtEntry},
                {"?nFamilyHistoryId", nFamilyHistoryId},
                {"?nFamilyHistoryDescriptionId", nFamilyHistoryDescriptionId},
                {"?strRelationship", strRelationship},
                {"?strComments", strComments}
            };

            Client.Execute(query, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalFamilyHistory, nFamilyHistoryId, (int)Actions.ActionEdit, "");
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        public void UpdateEntryDate(int nFamilyHistoryId, DateTime dtDate)
        {
            // Changes only entrydate and matches on the id alone, with no patient or deleted
            // check. Unlike Update, it writes no audit entry and makes no HL7 message call.
            string query = "UPDATE clinicalfamilyhistory SET entrydate=?dtDate WHERE clinicalfamilyhistoryid=?nFamilyHistoryId";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nFamilyHistoryId", nFamilyHistoryId},
                {"?dtDate", dtDate}
            };

            Client.Execute(query, parameters);
        }

        public void Delete(int nPatientId, int nClinicalfamilyhistoryid)
        {
            // This soft delete is guarded by patient and deleteduserid = 0, so deleting an
            // already-deleted entry keeps its original user and date. The audit and message calls
            // below run either way.
            string query = "UPDATE clinicalfamilyhistory SET deleteduserid = ?nUserId, deleteddate = NOW() WHERE clinicalfamilyhistoryid = ?nClinicalfamilyhistoryid AND patientid = ?nPatientId AND deleteduserid = 0";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId},
                {"?nClinicalfamilyhistoryid", nClinicalfamilyhistoryid},
                {"?nUserId", Client.LoggedUserId}
            };

            Client.Execute(query, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalFamilyHistory, nClinicalfamilyhistoryid, (int)Actions.ActionDelete, "");
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        #endregion
    }
}
