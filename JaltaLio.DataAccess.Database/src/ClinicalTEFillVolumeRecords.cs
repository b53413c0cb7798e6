/*
 * Stores and reads tissue-expander fill entries for a patient, where each entry has a fill amount
 * (CCFillVolume) and a running total (CumulativeFillVolume) for its expander. The list, menu and
 * lookup queries join to ClinicalTissueExpanders and skip soft-deleted rows, which are marked by a
 * non-zero DeletedUserId. Insert, Update and Delete each write one audit-trail row and then call
 * UpdateCumulativeByPatientId. That call rewrites the running total of every live entry of the
 * expander, so stored totals follow date order rather than the totals callers pass in.
 * UpdateTissueExpanderID lets ClinicalTissueExpanders move all entries to a replacement expander
 * row.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Table ClinicalTEFillVolumeRecords.
    /// </summary>
    public class ClinicalTEFillVolumeRecords : DataAccessObject, IClinicalTEFillVolumeRecords
    {
        /// <summary>
        /// Returns the live entries of one expander for one patient, with the date formatted as
        /// mm/dd/yyyy text for display.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId, int nCTissueExpanderID)
        {
            // Sorting on DATE(EntryDate) ignores the time of day, so entries on the same day are
            // ordered by higher ctefillvoluumeid first.
            string strSQL = @"SELECT ctefillvoluumeid,
                                 DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                 ccfillvolume,
                                 cumulativefillvolume,
                                 comments
                            FROM ClinicalTEFillVolumeRecords 
                            WHERE PatientId=?patientid 
                            AND CTissueExpanderID=?ctissueexpanderid 
                            AND DeletedUserId=0 
                            ORDER BY DATE(EntryDate) DESC, ctefillvoluumeid DESC";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> { { "?patientid", nPatientId }, { "?ctissueexpanderid", nCTissueExpanderID } };
            return this.Client.GetDataSet(strSQL, dictionaryParams);
        }

        /// <summary>
        /// Builds at most 8 menu items across all of the patient's expanders, each labelled as
        /// date, side and running total joined by " - ". Rows whose expander is soft-deleted are
        /// dropped by the join condition.
        /// </summary>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            string strSQL = @"SELECT ClinicalTEFillVolumeRecords.CTEFillVoluumeId, 
                                 CONCAT(DATE_FORMAT(ClinicalTEFillVolumeRecords.entrydate,'%m/%d/%Y') , ' - ', ClinicalTissueExpanders.Side, ' - ', ClinicalTEFillVolumeRecords.CumulativeFillVolume) AS label
                            FROM ClinicalTEFillVolumeRecords, ClinicalTissueExpanders 
                            WHERE ClinicalTEFillVolumeRecords.PatientId=?patientid 
                            AND ClinicalTissueExpanders.CTissueExpanderID=ClinicalTEFillVolumeRecords.CTissueExpanderID 
                            AND ClinicalTEFillVolumeRecords.DeletedUserId=0 
                            AND ClinicalTissueExpanders.DeletedUserId=0 
                            ORDER BY ClinicalTEFillVolumeRecords.EntryDate Desc, ClinicalTEFillVolumeRecords.CumulativeFillVolume Desc LIMIT 8";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return this.Client.GetDataSet(strSQL, dictionaryParams);
        }

        /// <summary>
        /// Fetches one entry by id with no DeletedUserId filter, so a soft-deleted entry is still
        /// returned.
        /// </summary>
        public DataRow GetById(int nCTEFillVoluumeID)
        {
            string strSQL = "SELECT * FROM ClinicalTEFillVolumeRecords WHERE CTEFillVoluumeID=?ctefillvoluumeid";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> { { "?ctefillvoluumeid", nCTEFillVoluumeID } };
            return this.Client.GetDataRow(strSQL, dictionaryParams);
        }

        /// <summary>
        /// The LEFT JOIN returns the entry even when no expander row matches its id; the IFNULL
        /// calls then turn each expander field into an empty string instead of DBNull.
        /// DeletedUserId is not checked on either table.
        /// </summary>
        public DataRow GetInfoById(int nCTEFillVoluumeID)
        {
            string strSQL = @"SELECT ClinicalTEFillVolumeRecords.ctissueexpanderid, ClinicalTEFillVolumeRecords.entrydate, ClinicalTEFillVolumeRecords.ccfillvolume, ClinicalTEFillVolumeRecords.cumulativefillvolume, ClinicalTEFillVolumeRecords.comments,
                        IFNULL(ClinicalTissueExpanders.side,'') As side, IFNULL(ClinicalTissueExpanders.product,'') As product, IFNULL(ClinicalTissueExpanders.style,'') As style, IFNULL(ClinicalTissueExpanders.size,'') As size,
                        IFNULL(ClinicalTissueExpanders.serialnumber,'') As serialnumber, IFNULL(ClinicalTissueExpanders.Manufacturer,'') As Manufacturer, IFNULL(ClinicalTissueExpanders.catalognumber,'') As catalognumber,
                        IFNULL(ClinicalTissueExpanders.lotnumber,'') As lotnumber
                        FROM ClinicalTEFillVolumeRecords
                        LEFT JOIN ClinicalTissueExpanders ON ClinicalTEFillVolumeRecords.ctissueexpanderid = ClinicalTissueExpanders.CTissueExpanderID
                        WHERE ClinicalTEFillVolumeRecords.CTEFillVoluumeID=?ctefillvoluumeid";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> { { "?ctefillvoluumeid", nCTEFillVoluumeID } };
            return this.Client.GetDataRow(strSQL, dictionaryParams);
        }

        /// <summary>
        /// Orders by the full EntryDate, oldest first. UpdateCumulativeByPatientId depends on this
        /// order to build its running totals.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, int nCTissueExpanderID)
        {
            string strSQL = "SELECT * FROM ClinicalTEFillVolumeRecords WHERE PatientId=?patientid AND CTissueExpanderID=?ctissueexpanderid AND DeletedUserId=0 ORDER BY EntryDate";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> { { "?patientid", nPatientId }, { "?ctissueexpanderid", nCTissueExpanderID } };
            return this.Client.GetDataSet(strSQL, dictionaryParams);
        }

        /// <summary>
        /// Sums the fills up to and including the given day, leaving out the given entry id so that
        /// an entry being edited is not counted twice. Only the date part of each entry is compared,
        /// so an entry at any time on that same day is counted. The ORDER
        /// BY has no effect on a single SUM row. With no matching rows the result is 0.
        /// </summary>
        public double GetCumulativeByPatientId(int nPatientId, int nCTissueExpanderID, DateTime dtFecha, int nCTEFillVoluumeId)
        {
            // DATE(entrydate) is compared with dtFecha.Date, so the time part of both values is
            // ignored. IFNULL turns the NULL that SUM returns for no rows into 0.
            string strSQL = "SELECT IFNULL(SUM(CCFillVolume),0) AS CCFillVolume FROM ClinicalTEFillVolumeRecords WHERE PatientId=?patientid AND CTissueExpanderID=?ctissueexpanderid AND DATE(entrydate)<=?entrydate AND ctefillvoluumeid!=?ctefillvoluumeid AND DeletedUserId=0 ORDER BY EntryDate Desc, CumulativeFillVolume Desc";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                { "?patientid", nPatientId },
                { "?ctissueexpanderid", nCTissueExpanderID },
                { "?entrydate", dtFecha.Date },
                { "?ctefillvoluumeid", nCTEFillVoluumeId }
            };
            return this.Client.GetValue<double>(strSQL, dictionaryParams);
        }

        /// <summary>
        /// Returns the id of the patient's newest live entry, ordered by EntryDate and then by the
        /// higher running total. An empty strSide searches all sides.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId, string strSide = "")
        {
            string strSQL = @"SELECT ClinicalTEFillVolumeRecords.CTEFillVoluumeId 
                            FROM ClinicalTEFillVolumeRecords, ClinicalTissueExpanders 
                            WHERE ClinicalTEFillVolumeRecords.PatientId=?patientid 
                            AND ClinicalTissueExpanders.CTissueExpanderID=ClinicalTEFillVolumeRecords.CTissueExpanderID 
                            AND ClinicalTEFillVolumeRecords.DeletedUserId=0 
                            AND ClinicalTissueExpanders.DeletedUserId=0 ";
            // The ?side parameter is always passed, but it is only referenced when this clause is
            // appended.
            if (strSide != "")
            {
                strSQL += @"AND ClinicalTissueExpanders.Side=?side ";
            }
            strSQL += @"ORDER BY ClinicalTEFillVolumeRecords.EntryDate Desc, ClinicalTEFillVolumeRecords.CumulativeFillVolume Desc LIMIT 1";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> { { "?patientid", nPatientId }, { "?side", strSide } };
            return Client.GetValue<int>(strSQL, dictionaryParams);
        }

        /// <summary>
        /// Returns the newest live entry, along with its expander's details, as a DataSet holding
        /// at most one row. The INNER JOIN excludes entries whose expander row is missing or
        /// soft-deleted.
        /// </summary>
        public DataSet GetMostRecentByPatientId(int nPatientId, string strSide = "")
        {
            string strSQL = @"SELECT ctfvr.CTEFillVoluumeId, cte.CTissueExpanderID, ctfvr.entrydate, ctfvr.ccfillvolume, ctfvr.cumulativefillvolume, ctfvr.comments, 
                            cte.side, cte.product, cte.style, cte.size, 
                            cte.serialnumber, cte.Manufacturer, cte.catalognumber, cte.lotnumber 
                            FROM ClinicalTEFillVolumeRecords AS ctfvr
                            INNER JOIN ClinicalTissueExpanders AS cte ON(cte.CTissueExpanderID = ctfvr.CTissueExpanderID)
                            WHERE 1=1 
                                AND ctfvr.PatientId = ?PatientId 
                                AND ctfvr.DeletedUserId = 0 
                                AND cte.DeletedUserId = 0 
                            ORDER BY ctfvr.EntryDate DESC, ctfvr.CumulativeFillVolume DESC LIMIT 1";
            if (strSide != "")
            {
                // Injects the side filter by text replacement on the "1=1" marker, so that marker
                // must appear exactly once in the SQL.
                strSQL = strSQL.Replace("1=1", "1=1 AND cte.Side = ?Side");
            }
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> { { "?PatientId", nPatientId }, { "?Side", strSide } };
            return this.Client.GetDataSet(strSQL, dictionaryParams);
        }

        /// <summary>
        /// The value returned by Client.Execute is treated as the new entry's id, and both the
        /// audit row and the caller use it. The dCumulativeFillVolume passed in is stored first and
        /// then rewritten by the recompute.
        /// </summary>
        public int Insert(int nPatientId, int nCTissueExpanderID, DateTime dtEntry, double dCCFillVolume, double dCumulativeFillVolume, string strComments)
        {
            string strSQL = "INSERT INTO ClinicalTEFillVolumeRecords (PatientId, CTissueExpanderID, EntryDate, CCFillVolume, CumulativeFillVolume, Comments, UserID) VALUES (?patientid,?ctissueexpanderid,?entrydt,?ccfillvolume,?cumulativefillvolume,?comments,?userid)";
            Dictionary<string, dynamic> dictionaryParams = new Dictionary<string, dynamic>
            {
                { "?patientid", nPatientId }, 
                { "?ctissueexpanderid", nCTissueExpanderID }, 
                { "?entrydt", dtEntry }, 
                { "?ccfillvolume", dCCFillVolume },
                { "?cumulativefillvolume", dCumulativeFillVolume },
                { "?comments", strComments }, 
                { "?userid", Client.LoggedUserId }
            };
            int nCTEFillVoluumeID = Client.Execute(strSQL, dictionaryParams);
            this.Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalFillVolumeRecords, nCTEFillVoluumeID, (int)Actions.ActionAdd);

            // This must run after the insert so the new entry is included in the running totals.
            UpdateCumulativeByPatientId(nPatientId, nCTissueExpanderID);
            return nCTEFillVoluumeID;
        }

        /// <summary>
        /// The expander is not changed here. nCTissueExpanderID only selects which expander's
        /// totals get recomputed, so it should be the expander this entry belongs to.
        /// </summary>
        public void Update(int nCTEFillVoluumeID, int nPatientId, int nCTissueExpanderID, DateTime dtEntry, double dCCFillVolume, double dCumulativeFillVolume, string strComments)
        {
            string strSQL = "UPDATE ClinicalTEFillVolumeRecords SET EntryDate=?entrydt, CCFillVolume=?ccfillvolume, CumulativeFillVolume=?cumulativefillvolume, Comments=?comments WHERE CTEFillVoluumeID=?ctefillvoluumeid";
            Dictionary<string, dynamic> dictionaryParams = new Dictionary<string, dynamic> { { "?entrydt", dtEntry }, { "?ccfillvolume", dCCFillVolume }, { "?cumulativefillvolume", dCumulativeFillVolume }, { "?comments", strComments }, { "?ctefillvoluumeid", nCTEFillVoluumeID } };
            Client.Execute(strSQL, dictionaryParams);
            this.Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalFillVolumeRecords, nCTEFillVoluumeID, (int)Actions.ActionEdit);

            // A changed EntryDate or fill amount can shift the running totals of later entries,
            // which is why the whole expander is recomputed.
            UpdateCumulativeByPatientId(nPatientId, nCTissueExpanderID);
        }

        /// <summary>
        /// Moves every entry of the patient from the old expander id to the new one, including
        /// soft-deleted entries. No audit row is written and no totals are recomputed; the totals
        /// stay valid because the set of entries moves as a whole.
        /// </summary>
        public void UpdateTissueExpanderID(int nOldCTissueExpanderID, int nNewCTissueExpanderID, int nPatientId)
        {
            string strSQL = @"UPDATE ClinicalTEFillVolumeRecords SET CTissueExpanderID=?nNewCTissueExpanderID WHERE CTissueExpanderID=?nOldCTissueExpanderID and patientid=?patientid";

            Dictionary<string, dynamic> dictionaryParams = new Dictionary<string, dynamic> { { "?nNewCTissueExpanderID", nNewCTissueExpanderID }, { "?nOldCTissueExpanderID", nOldCTissueExpanderID }, { "?patientid", nPatientId } };
            Client.Execute(strSQL, dictionaryParams);
        }

        /// <summary>
        /// Writes only the running total of one entry, with no audit row.
        /// UpdateCumulativeByPatientId calls it once for each entry.
        /// </summary>
        public void UpdateCumulativeFillVolume(int nCTEFillVoluumeID, double dCumulativeFillVolume)
        {
            string strSQL = "UPDATE ClinicalTEFillVolumeRecords SET CumulativeFillVolume=?cumulativefillvolume WHERE CTEFillVoluumeID=?ctefillvoluumeid";
            Dictionary<string, dynamic> dictionaryParams = new Dictionary<string, dynamic> { { "?ctefillvoluumeid", nCTEFillVoluumeID }, { "?cumulativefillvolume", dCumulativeFillVolume } };
            Client.Execute(strSQL, dictionaryParams);
        }

        /// <summary>
        /// Walks the live entries of one expander in EntryDate order and stores a running sum in
        /// each. For example, fills of 50, 30 and 20 get totals of 50, 80 and 100. Because
        /// soft-deleted entries are left out of the query, removing the 30 changes the remaining
        /// totals to 50 and 70.
        /// </summary>
        public void UpdateCumulativeByPatientId(int nPatientId, int nCTissueExpanderID)
        {
            DataSet dSet = GetByPatientId(nPatientId, nCTissueExpanderID);
            // A null DataSet, or one with no tables, leaves all stored totals untouched.
            if (dSet != null && dSet.Tables.Count > 0)
            {
                double dCumulativeFillVolume = 0;
                foreach (DataRow dRow in dSet.Tables[0].Rows)
                {
                    int nCTEFillVoluumeID = Convert.ToInt32(dRow["ctefillvoluumeid"]);
                    dCumulativeFillVolume += Convert.ToDouble(dRow["ccfillvolume"]);
                    UpdateCumulativeFillVolume(nCTEFillVoluumeID, dCumulativeFillVolume);
                }
            }
        }

        /// <summary>
        /// Soft-deletes the entry by recording the logged-in user and the current time in
        /// DeletedUserId and DeletedDate; the row itself stays in the table. nCTissueExpanderID is
        /// used only for the recompute that follows.
        /// </summary>
        public void Delete(int nPatientId, int nCTEFillVoluumeID, int nCTissueExpanderID)
        {
            string strSQL = "UPDATE ClinicalTEFillVolumeRecords SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CTEFillVoluumeID = ?ctefillvoluumeid";
            Dictionary<string, dynamic> dictionaryParams = new Dictionary<string, dynamic> { { "?userid", Client.LoggedUserId }, { "?ctefillvoluumeid", nCTEFillVoluumeID } };
            Client.Execute(strSQL, dictionaryParams);
            this.Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalFillVolumeRecords, nCTEFillVoluumeID, (int)Actions.ActionDelete);

            // After the delete, the entry is excluded from GetByPatientId, so the totals
            // recomputed here no longer count it.
            UpdateCumulativeByPatientId(nPatientId, nCTissueExpanderID);
        }
    }
}
