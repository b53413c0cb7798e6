/*
 * Reads and writes patient chief-complaint records, each row of ClinicalChiefComplaints also
 * holding optional size, location and pathology details. Every method builds a parameterized MySQL
 * statement, fills a dictionary keyed by the ?name placeholders, and passes both to the inherited
 * Client, which returns a DataSet, a single DataRow or a scalar, or runs the statement. Deletion
 * is soft: Delete stamps DeletedUserId, and most reads keep only rows where it is zero. Insert and
 * Update write the core columns first and then call UpdatePathologyInfo with the new or existing
 * row id, and every write adds an entry to Client.ClinicalAuditTrail.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
/// <summary>
/// Implements IClinicalChiefComplaints on top of DataAccessObject, whose Client property supplies
/// query execution, the logged-in user id and the clinical audit trail used by every method here.
/// </summary>
public class ClinicalChiefComplaints : DataAccessObject, IClinicalChiefComplaints
{
    /// <summary>
    /// Returns the patient's non-deleted complaints with dates already formatted as month/day/year
    /// text for display, sorted newest entry date first and then alphabetically by complaint.
    /// </summary>
    public DataSet GetByPatientForListView(int nPatientId)
    {
        // The inner join on ChiefComplaints drops entries whose complaint id has no match. The
        // left joins keep entries that have no size, location, pathology type or site. A missing
        // size shows as '0.0' and missing lookup text as an empty string, but pathologydate and
        // pathologycomments are not wrapped in IFNULL and can still be null.
        const string cmdText = @"SELECT ClinicalChiefComplaints.CChiefComplaintId,
                                DATE_FORMAT(ClinicalChiefComplaints.EntryDate,'%m/%d/%Y') as EntryDate,
                                ChiefComplaints.Complaint,
                                ClinicalChiefComplaints.Comments,
                                IfNULL(chiefcomplaintsize.size, '0.0' ) as Size,
                                IFNULL(chiefcomplaintlocation.location,'') as Location,
                                DATE_FORMAT(clinicalChiefComplaints.pathologydate,'%m/%d/%Y') as pathologydate,
                                IFNULL(pathologytypes.pathologytype,'') as pathologytype,
                                clinicalchiefcomplaints.pathologycomments,
                                IfNULL(pathologysites.pathologysite, '' ) as Site
                        FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                        left JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                        left JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                        left join pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                        left join pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                        WHERE ClinicalChiefComplaints.PatientId=?patientid
                            AND ClinicalChiefComplaints.DeletedUserId=0
                            ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint";

        // Keys must match the placeholder text in cmdText exactly, including the leading question
        // mark.
        Dictionary<string,object> cmdParams = new Dictionary<string,object>
        {
            {"?patientid", nPatientId}
        };

        // Every GetDataSet call in this class passes this same timeout value of 30.
        const int nQueryTimeOut = 30;
        return Client.GetDataSet(cmdText, cmdParams, nQueryTimeOut);
    }

    /// <summary>
    /// Builds one label per non-deleted complaint, made of the entry date as month/day/year, a
    /// hyphen and the complaint text, and pairs it with the row id for a combo box.
    /// </summary>
    public DataSet GetByPatientForComboBox(int nPatientId)
    {
        // Joins through the WHERE clause instead of JOIN syntax, which acts as an inner join: an
        // entry with no matching ChiefComplaints row is left out.
        const string cmdText = "SELECT ClinicalChiefComplaints.CChiefComplaintId, " +
                                       "CONCAT (DATE_FORMAT(ClinicalChiefComplaints.EntryDate,'%m/%d/%Y'), ' - ', ChiefComplaints.Complaint) AS label " +
                                "FROM ClinicalChiefComplaints, ChiefComplaints " +
                                "WHERE ClinicalChiefComplaints.PatientId=?patientid " +
                                "AND ClinicalChiefComplaints.DeletedUserId=0 " +
                                "AND ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId " +
                                "ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint";

        Dictionary<string, object> cmdParams = new Dictionary<string, object>
        {
            {"?patientid", nPatientId}
        };

        const int nQueryTimeOut = 30;
        return Client.GetDataSet(cmdText, cmdParams, nQueryTimeOut);
    }

    /// <summary>
    /// Returns the same rows and labels as GetByPatientForComboBox, plus the ChiefComplaintId
    /// column, so a menu handler can tell which catalog complaint each entry refers to.
    /// </summary>
    public DataSet GetByPatientForMenu(int nPatientId)
    {
        const string cmdText = @"SELECT ClinicalChiefComplaints.CChiefComplaintId, ClinicalChiefComplaints.ChiefComplaintId,
                                CONCAT (DATE_FORMAT(ClinicalChiefComplaints.EntryDate,'%m/%d/%Y'), ' - ', ChiefComplaints.Complaint) AS label 
                        FROM ClinicalChiefComplaints, ChiefComplaints 
                        WHERE ClinicalChiefComplaints.PatientId=?patientid 
                        AND ClinicalChiefComplaints.DeletedUserId=0 
                        AND ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId 
                        ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint";

        Dictionary<string, object> cmdParams = new Dictionary<string, object>
        {
            {"?patientid", nPatientId}
        };

        const int nQueryTimeOut = 30;
        return Client.GetDataSet(cmdText, cmdParams, nQueryTimeOut);
    }

    /// <summary>
    /// Returns at most six pathology entries for the patient, newest pathology date first, each
    /// labelled as date, type and site.
    /// </summary>
    public DataSet GetPathologyByPatientForMenu(int nPatientId)
    {
        // The row id is aliased ClinicalPathologyId, and it is the value GetPathologyByPathologyId
        // expects. Both joins are inner joins, so entries whose type or site id has no lookup row
        // are excluded, and the IFNULL calls only cover null text inside matched lookup rows.
        const string cmdText = @"SELECT ClinicalChiefComplaints.CChiefComplaintId AS ClinicalPathologyId, 
                                 CONCAT(DATE_FORMAT(ClinicalChiefComplaints.PathologyDate,'%m/%d/%Y'), ' - ', IFNULL(pathologytypes.pathologytype,''), ' / ', IFNULL(pathologysites.pathologysite, '' )) AS label 
                            FROM ClinicalChiefComplaints 
                                INNER JOIN pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                                INNER JOIN pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                            WHERE ClinicalChiefComplaints.PatientId=?patientid
                                AND ClinicalChiefComplaints.DeletedUserId=0
                            ORDER BY ClinicalChiefComplaints.PathologyDate Desc LIMIT 6";

        Dictionary<string, object> cmdParams = new Dictionary<string, object>
        {
            {"?patientid", nPatientId}
        };

        const int nQueryTimeOut = 30;
        return Client.GetDataSet(cmdText, cmdParams, nQueryTimeOut);
    }

    /// <summary>
    /// Returns full complaint details for the patient, optionally narrowed by strType. Unlike the
    /// list view, a missing size comes back as an empty string, and dates stay date values instead
    /// of formatted text.
    /// </summary>
    public DataSet GetInfoByPatientId(int nPatientId, string strType = "")
    {
        // The statement ends open after the DeletedUserId filter, with a trailing space, so the
        // optional AND clauses and the ORDER BY can be appended directly.
        string cmdText = @"SELECT ClinicalChiefComplaints.CChiefComplaintId, ChiefComplaints.ChiefComplaintId, ClinicalChiefComplaints.EntryDate,
                                   ChiefComplaints.Complaint,ClinicalChiefComplaints.Comments,
                                   IfNULL(chiefcomplaintsize.size, '' ) as Size, IFNULL(chiefcomplaintlocation.location,'') as Location,clinicalChiefComplaints.pathologydate,
                                   IFNULL(pathologytypes.pathologytype,'') as pathologytype, clinicalchiefcomplaints.pathologycomments,
                                   IfNULL(pathologysites.pathologysite, '' ) as Site
                                   FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                                   left JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                                   left JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                                   left join pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                                   left join pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                                   WHERE ClinicalChiefComplaints.PatientId=?patientid 
                                   AND ClinicalChiefComplaints.DeletedUserId=0 ";
        // Only the exact lowercase values "history" and "current" change the query. Any other
        // value, including the default empty string, returns every non-deleted entry.
        if (strType == "history")
        {
            // Comparing the entry datetime with CURDATE() measures it against midnight at the
            // start of today, so an entry made earlier today is not history; only earlier days
            // qualify.
            cmdText += "AND ClinicalChiefComplaints.entrydate < Curdate() ";
        }
        else if (strType == "current")
        {
            // DATE() drops the time part, so an entry stamped at any hour today matches, whether
            // early morning or late evening.
            cmdText += "AND DATE(ClinicalChiefComplaints.entrydate) = Curdate() ";
        }
        // Appended last so that the ORDER BY follows whichever filter was added.
        cmdText += "ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint";

        Dictionary<string, object> cmdParams = new Dictionary<string, object>
        {
            {"?patientid", nPatientId}
        };

        const int nQueryTimeOut = 30;
        return Client.GetDataSet(cmdText, cmdParams, nQueryTimeOut);
    }

    /// <summary>
    /// Fetches the display details of one complaint entry by its row id. The DeletedUserId filter
    /// means a soft-deleted id yields no row from the query.
    /// </summary>
    public DataRow GetInfoById(int nCChiefComplaintID)
    {
        const string cmdText = @"SELECT ClinicalChiefComplaints.EntryDate, ChiefComplaints.Complaint, ClinicalChiefComplaints.Comments,
                                    IfNULL(chiefcomplaintsize.size, '' ) as Size, IFNULL(chiefcomplaintlocation.location,'') as Location,clinicalChiefComplaints.pathologydate,
                                    IFNULL(pathologytypes.pathologytype,'') as pathologytype, clinicalchiefcomplaints.pathologycomments,
                                    IfNULL(pathologysites.pathologysite, '' ) as Site
                            FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                            left JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                            left JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                            left join pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                            left join pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                            WHERE ClinicalChiefComplaints.CChiefComplaintId=?cchiefcomplaintid AND ClinicalChiefComplaints.DeletedUserId=0 AND
                            ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId";

        Dictionary<string, object> cmdParams = new Dictionary<string, object>
        {
            {"?cchiefcomplaintid", nCChiefComplaintID}
        };

        return Client.GetDataRow(cmdText, cmdParams);
    }

    /// <summary>
    /// Reads the raw row by id with every column and no DeletedUserId filter, so a soft-deleted
    /// record is still returned.
    /// </summary>
    public DataRow GetById(int nCChiefComplaintID)
    {
        const string cmdText = "SELECT * FROM ClinicalChiefComplaints WHERE CChiefComplaintId=?cchiefcomplaintid";

        Dictionary<string, object> cmdParams = new Dictionary<string, object>
        {
            {"?cchiefcomplaintid", nCChiefComplaintID}
        };
        return Client.GetDataRow(cmdText, cmdParams);
    }

    /// <summary>
    /// Maps a complaint entry id to the catalog ChiefComplaintId it references. It goes through
    /// GetById, so deleted entries still resolve.
    /// </summary>
    public int GetChiefComplaintIdById(int nCChiefComplaintID)
    {
        var drCC = GetById(nCChiefComplaintID);
        if (drCC != null)
        {
            // Convert.ToInt32 accepts whatever numeric type the provider returned for the column.
            return Convert.ToInt32(drCC["chiefcomplaintid"]);
        }
        else
        {
            // Zero signals that no row was found for the given id.
            return 0;
        }
    }

    /// <summary>
    /// The dtEntryDate argument is compared with PathologyDate, not EntryDate, and must equal it
    /// exactly, including any time part.
    /// </summary>
    public DataSet GetByPatientId(int nPatientId, DateTime dtEntryDate)
    {
        // Unlike the other detail queries, pathology type and site use inner joins, so only
        // entries with matching type and site rows come back. The site column is named
        // PathologySite here rather than Site.
        const string cmdText = @"SELECT ClinicalChiefComplaints.CChiefComplaintId, ClinicalChiefComplaints.EntryDate, ChiefComplaints.Complaint, ClinicalChiefComplaints.Comments,
                    IfNULL(chiefcomplaintsize.size, '0.0' ) as Size, IFNULL(chiefcomplaintlocation.location,'') as Location, clinicalChiefComplaints.pathologydate,
                    IFNULL(pathologytypes.pathologytype,'') as pathologytype, clinicalchiefcomplaints.pathologycomments,
                    IfNULL(pathologysites.pathologysite, '' ) as PathologySite
                FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                    LEFT JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                    LEFT JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                    INNER JOIN pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                    INNER JOIN pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                WHERE ClinicalChiefComplaints.PatientId=?patientid
                    AND ClinicalChiefComplaints.DeletedUserId=0
                    AND ClinicalChiefComplaints.PathologyDate = ?EntryDate
                ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint";

        Dictionary<string, object> cmdParams = new Dictionary<string, object>
        {
            {"?patientid", nPatientId},
            {"?EntryDate", dtEntryDate}
        };

        const int nQueryTimeOut = 30;
        return Client.GetDataSet(cmdText, cmdParams, nQueryTimeOut);
    }

    /// <summary>
    /// Returns raw rows for the patient's non-deleted entries that carry a pathology. Throughout
    /// this class, a PathologyTypeId above zero marks an entry as having one.
    /// </summary>
    public DataSet GetPathologyByPatientId(int nPatientId, string strType = "")
    {
        string cmdText = "SELECT * FROM clinicalchiefcomplaints WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND PathologyTypeId > 0 ";
        // Any non-empty strType, whatever its text, limits the result to entries whose pathology
        // date falls on today. Unlike GetInfoByPatientId, the value itself is never compared.
        if (!string.IsNullOrEmpty(strType))
        {
            cmdText += "AND DATE(PathologyDate) = CURDATE() ";
        }
        cmdText += "ORDER BY PathologyDate Desc";

        var cmdParams = new Dictionary<string, object>
        {
            { "?PatientId", nPatientId }
        };

        const int nQueryTimeOut = 30;
        return Client.GetDataSet(cmdText, cmdParams, nQueryTimeOut);
    }

    /// <summary>
    /// Returns only pathology date, site, type and comments for the same set of entries
    /// GetPathologyByPatientId selects, with the same optional limit to today.
    /// </summary>
    public DataSet GetPathologyInfoByPatientId(int nPatientId, string strType = "")
    {
        // The subquery picks the patient's non-deleted pathology ids. The outer query then adds
        // the lookup names through left joins, so an entry whose site or type id has no lookup row
        // still appears, with null names.
        string cmdText = @"SELECT cc.PathologyDate, ps.PathologySite, pt.PathologyType, cc.pathologycomments
                            FROM clinicalchiefcomplaints AS cc
                                LEFT JOIN PathologySites AS ps ON cc.PathologySiteId = ps.PathologySiteId
                                LEFT JOIN PathologyTypes AS pt ON cc.PathologyTypeId = pt.PathologyTypeId
                            WHERE cc.cchiefcomplaintid IN (SELECT cchiefcomplaintid FROM clinicalchiefcomplaints WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND PathologyTypeId > 0)";
        // The leading space is needed because the base statement ends at the closing parenthesis
        // with none.
        if (!string.IsNullOrEmpty(strType))
        {
            cmdText += " AND DATE(cc.PathologyDate) = CURDATE() ";
        }
        cmdText += " ORDER BY cc.PathologyDate DESC";

        var cmdParams = new Dictionary<string, object>
        {
            { "?PatientId", nPatientId }
        };

        const int nQueryTimeOut = 30;
        return Client.GetDataSet(cmdText, cmdParams, nQueryTimeOut);
    }

    /// <summary>
    /// Loads one entry's pathology fields by row id, the value that GetPathologyByPatientForMenu
    /// labels ClinicalPathologyId. There is no DeletedUserId filter, so a deleted entry's pathology
    /// still loads.
    /// </summary>
    public DataRow GetPathologyByPathologyId(int nClinicalPathologyId)
    {
        const string cmdText = @"SELECT cc.PathologyDate, ps.PathologySite, pt.PathologyType, cc.pathologycomments
                            FROM clinicalchiefcomplaints AS cc
                                LEFT JOIN PathologySites AS ps ON cc.PathologySiteId = ps.PathologySiteId
                                LEFT JOIN PathologyTypes AS pt ON cc.PathologyTypeId = pt.PathologyTypeId
                            WHERE cc.cchiefcomplaintid = ?ClinicalPathologyId
                            ORDER BY cc.PathologyDate DESC";
        var cmdParams = new Dictionary<string, object>
        {
            { "?ClinicalPathologyId", nClinicalPathologyId }
        };

        return Client.GetDataRow(cmdText, cmdParams);
    }

    /// <summary>
    /// Resolves one pathology merge field for the patient from the complaint entries, choosing the
    /// column by which placeholder token strName contains.
    /// </summary>
    public string GetCurrentPathology(int nPatientId, string strName)
    {
        // Same columns and joins as GetInfoByPatientId, with no date filter. The ordering puts the
        // latest entry date first, and the value is read from the row GetDataRow returns.
        const string cmdText = "SELECT ClinicalChiefComplaints.CChiefComplaintId,ChiefComplaints.ChiefComplaintId, ClinicalChiefComplaints.EntryDate, ChiefComplaints.Complaint, " +
                            "ClinicalChiefComplaints.Comments,IfNULL(chiefcomplaintsize.size, '0.0' ) as Size, IFNULL(chiefcomplaintlocation.location,'') as Location, " +
                            "clinicalChiefComplaints.pathologydate, IFNULL(pathologytypes.pathologytype,'') as pathologytype, clinicalchiefcomplaints.pathologycomments, " +
                            "IfNULL(pathologysites.pathologysite, '' ) as Site " +
                            "FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId " +
                            "left JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid " +
                            "left JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid " +
                            "left join pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid " +
                            "left join pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid " +
                            "WHERE ClinicalChiefComplaints.PatientId=?patientid " +
                                "AND ClinicalChiefComplaints.DeletedUserId=0 " +
                                "ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint";

        var cmdParams = new Dictionary<string, object>
        {
            { "?patientid", nPatientId }
        };

        // Stays empty when no row comes back or when strName contains none of the four tokens.
        string strValue = "";
        var dr = Client.GetDataRow(cmdText, cmdParams);
        if (dr != null)
        {
            // Tokens are tested in a fixed order with Contains: date, type, comments, site. A
            // strName holding several tokens yields only the first match in that order.
            if (strName.Contains("<MRChiefComplaintPathology.PathologyDate>"))
            {
                // ToShortDateString formats the date with the current culture's short date
                // pattern.
                strValue = Convert.ToDateTime(dr["pathologydate"]).ToShortDateString();
            }
            else if (strName.Contains("<MRChiefComplaintPathology.PathologyType>"))
            {
                strValue = Convert.ToString(dr["pathologytype"]);
            }
            else if (strName.Contains("<MRChiefComplaintPathology.PathologyComments>"))
            {
                strValue = Convert.ToString(dr["pathologycomments"]);
            }
            else if (strName.Contains("<MRChiefComplaintPathology.PathologySite>"))
            {
                // Reads the aliased column Site, produced by IFNULL, so a missing site gives an
                // empty string.
                strValue = Convert.ToString(dr["Site"]);
            }
        }

        return strValue;
    }

    /// <summary>
    /// Collects the ids of the patient's non-deleted pathology entries into a list, newest
    /// pathology date first.
    /// </summary>
    public List<int> GetIdsByPatientId(int nPatientId)
    {
        var cchiefcomplaintids = new List<int>();
        string cmdText = "SELECT cchiefcomplaintid FROM clinicalchiefcomplaints WHERE PatientId = ?PatientId AND DeletedUserId = 0 and PathologyTypeId > 0 ORDER BY PathologyDate Desc";
        var cmdParams = new Dictionary<string, object>
        {
            { "?PatientId", nPatientId }
        };

        const int nQueryTimeOut = 30;
        var ds = Client.GetDataSet(cmdText, cmdParams, nQueryTimeOut);
        // A null DataSet, or one without tables, leaves the list empty, so callers get a list in
        // either case.
        if (ds != null && ds.Tables.Count > 0)
        {
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                cchiefcomplaintids.Add(Convert.ToInt32(dr["cchiefcomplaintid"]));
            }
        }
        return cchiefcomplaintids;
    }
    /// <summary>
    /// Counts the patient's non-deleted entries whose PathologyDate exactly equals dtEntryDate and
    /// that have a matching pathology type and site. It uses the same joins and filter as
    /// GetByPatientId, so for the same arguments the count equals the number of rows that method
    /// returns.
    /// </summary>
    public int GetCountSpecimenByPatientId(int nPatientId, DateTime dtEntryDate)
    {
        const string cmdText = @"SELECT COUNT(*) AS count
                FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                    LEFT JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                    LEFT JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                    INNER JOIN pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                    INNER JOIN pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                WHERE ClinicalChiefComplaints.PatientId=?patientid
                    AND ClinicalChiefComplaints.DeletedUserId=0
                    AND ClinicalChiefComplaints.PathologyDate = ?EntryDate
                ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint";

        Dictionary<string, object> cmdParams = new Dictionary<string, object>
        {
            {"?patientid", nPatientId},
            {"?EntryDate", dtEntryDate}
        };

        // GetValue<int> converts the single COUNT(*) result, which SQL makes zero when nothing
        // matches.
        return Client.GetValue<int>(cmdText, cmdParams);
    }

    /// <summary>
    /// Returns the id of the patient's latest non-deleted pathology entry by PathologyDate. Only
    /// the patient id is passed; the pathology condition is just that the type id is above zero.
    /// </summary>
    public int GetLastIdByPatientIdAndPathologyTypeId(int nPatientId)
    {
        const string cmdText = "SELECT cchiefcomplaintid FROM clinicalchiefcomplaints WHERE PatientId = ?PatientId AND DeletedUserId = 0 and PathologyTypeId > 0 ORDER BY PathologyDate Desc LIMIT 1";
        var cmdParams = new Dictionary<string, object>
        {
            { "?PatientId", nPatientId }
        };

        return Client.GetValue<int>(cmdText, cmdParams);
    }

    /// <summary>
    /// Creates an entry in two statements. The INSERT stores only the core columns and the logged
    /// user, then UpdatePathologyInfo writes size, location and pathology fields onto the new row.
    /// </summary>
    public int Insert(int nPatientId, DateTime dtEntry, int nChiefComplaintId, string strComments,
        int nChiefComplaintSizeId, int nChiefComplaintLocationId, DateTime dtPathology, int nPathologyTypeId,
        string strPathologyComments, int nPathologySiteId)
    {
        const string cmdText = "INSERT INTO ClinicalChiefComplaints (PatientId, EntryDate, ChiefComplaintId, Comments, UserID) VALUES (?patientid,?entrydt,?chiefcomplaintid,?comments,?userid)";

        Dictionary<string, object> cmdParams = new Dictionary<string, object>
        {
            {"?patientid", nPatientId},
            {"?entrydt",  dtEntry},
            {"?chiefcomplaintid", nChiefComplaintId},
            { "?comments", strComments},
            {"?userid", Client.LoggedUserId}
        };

        const int nQueryTimeOut = 30;
        const bool bHasOutParams = false;

        // The value Execute returns is used as the new row's id for the audit entry, the follow-up
        // update and the return value.
        int nNewId = Client.Execute(cmdText, cmdParams, nQueryTimeOut, bHasOutParams);
        // The Add audit entry is written before the pathology update, which writes its own Edit
        // entry, so one insert leaves two audit records.
        Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalChiefComplaints, nNewId, (int)Actions.ActionAdd);
        // Must run after the insert, because it finds the row by nNewId.
        UpdatePathologyInfo(nPatientId, nNewId, nChiefComplaintSizeId, nChiefComplaintLocationId, dtPathology, nPathologyTypeId, strPathologyComments, nPathologySiteId);
        return nNewId;
    }

    /// <summary>
    /// Rewrites the core columns of an existing entry and then its pathology fields, leaving
    /// PatientId, UserID and the HPI and ROS columns untouched.
    /// </summary>
    public void Update(int nPatientId, int nCChiefComplaintID, DateTime dtEntry, int nChiefComplaintId, string strComments,
        int nChiefComplaintSizeId, int nChiefComplaintLocationId, DateTime dtPathology, int nPathologyTypeId,
        string strPathologyComments, int nPathologySiteId)
    {
        const string cmdText = "UPDATE ClinicalChiefComplaints SET EntryDate=?entrydt, ChiefComplaintId=?chiefcomplaintid, Comments=?comments WHERE CChiefComplaintId=?cchiefcomplaintid";

        var cmdParams = new Dictionary<string, object>
        {
            {"?entrydt",  dtEntry},
            {"?chiefcomplaintid", nChiefComplaintId},
            {"?comments", strComments},
            {"?cchiefcomplaintid", nCChiefComplaintID}
        };

        const int nQueryTimeOut = 30;
        const bool bHasOutParams = false;
        Client.Execute(cmdText, cmdParams, nQueryTimeOut, bHasOutParams);
        // Together with the audit entry in UpdatePathologyInfo, each update logs two Edit records
        // for the same row.
        Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalChiefComplaints, nCChiefComplaintID, (int)Actions.ActionEdit);
        UpdatePathologyInfo(nPatientId, nCChiefComplaintID, nChiefComplaintSizeId, nChiefComplaintLocationId, dtPathology, nPathologyTypeId, strPathologyComments, nPathologySiteId);
    }

    /// <summary>
    /// Stores the HPI template id, flag, plain text and RTF text for one entry and logs an Edit
    /// audit record. It does not check DeletedUserId, so a deleted entry can still be changed.
    /// </summary>
    public void UpdateHPI(int nPatientId, int nCChiefComplaintID, int nHPITemplateId, bool bHasHPI,
        string strHPIText, string strHpiTextRtf)
    {

        const string cmdText = "UPDATE ClinicalChiefComplaints SET HPITemplateId=?hpitemplateid, HasHPI=?hashpi, HPIText=?hpitext, HpiTextRtf = ?HpiTextRtf WHERE CChiefComplaintId=?cchiefcomplaintid";
        var cmdParams = new Dictionary<string, object>
        {
            {"?hpitemplateid",  nHPITemplateId},
            {"?hashpi", bHasHPI},
            {"?hpitext", strHPIText},
            {"?HpiTextRtf", strHpiTextRtf},
            {"?cchiefcomplaintid", nCChiefComplaintID}
        };

        const int nQueryTimeOut = 30;
        const bool bHasOutParams = false;
        Client.Execute(cmdText, cmdParams, nQueryTimeOut, bHasOutParams);
        Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalChiefComplaints, nCChiefComplaintID, (int)Actions.ActionEdit);
    }

    /// <summary>
    /// Follows the same pattern as UpdateHPI, storing the ROS flag, plain text and RTF text for one
    /// entry, then logging an Edit audit record.
    /// </summary>
    public void UpdateROS(int nPatientId, int nCChiefComplaintID, bool bHasROS,
        string strROSText, string strROSTextRtf)
    {

        const string cmdText = "UPDATE ClinicalChiefComplaints SET HasROS=?hasros, ROSText=?rostext, ROSTextRtf = ?ROSTextRtf WHERE CChiefComplaintId=?cchiefcomplaintid";
        var cmdParams = new Dictionary<string, object>
        {
            {"?hasros",  bHasROS},
            {"?rostext", strROSText},
            {"?ROSTextRtf", strROSTextRtf},
            {"?cchiefcomplaintid", nCChiefComplaintID}
        };

        const int nQueryTimeOut = 30;
        const bool bHasOutParams = false;
        Client.Execute(cmdText, cmdParams, nQueryTimeOut, bHasOutParams);
        Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalChiefComplaints, nCChiefComplaintID, (int)Actions.ActionEdit);
    }

    /// <summary>
    /// Writes size, location and pathology fields onto one row. The parameter nChiefComplaintId is
    /// matched against the row id CChiefComplaintId in the WHERE clause, and Insert and Update pass
    /// that row id here.
    /// </summary>
    public void UpdatePathologyInfo(int nPatientId, int nChiefComplaintId, int nChiefComplaintSizeId, int nChiefComplaintLocationId,
        DateTime dtPathology, int nPathologyTypeId, string strPathologyComments, int nPathologySiteId)
    {
        // Every field is overwritten, so passing zero ids or an empty comment replaces earlier
        // stored values instead of keeping them.
        const string cmdText = "UPDATE ClinicalChiefComplaints SET chiefcomplaintsizeid =?nchiefcomplaintsizeid, chiefcomplaintlocationid =?nchiefcomplaintlocationid, pathologydate = ?dtPathology, PathologyTypeId = ?nPathologyTypeId, PathologyComments = ?strPathologyComments, PathologySiteId = ?nPathologySiteId WHERE CChiefComplaintId=?nchiefcomplaintid";

        var cmdParams = new Dictionary<string, object>
        {
            {"?nchiefcomplaintid",  nChiefComplaintId},
            {"?nchiefcomplaintsizeid",  nChiefComplaintSizeId},
            {"?nchiefcomplaintlocationid",  nChiefComplaintLocationId},
            {"?dtPathology", dtPathology},
            {"?nPathologyTypeId", nPathologyTypeId},
            {"?strPathologyComments", strPathologyComments},
            {"?nPathologySiteId", nPathologySiteId}
        };

        const int nQueryTimeOut = 30;
        const bool bHasOutParams = false;
        Client.Execute(cmdText, cmdParams, nQueryTimeOut, bHasOutParams);
        // Audits with the same row id that the WHERE clause matched.
        Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalChiefComplaints, nChiefComplaintId, (int)Actions.ActionEdit);
    }

    /// <summary>
    /// Soft-deletes an entry by recording the deleting user and the time. The row stays in the
    /// table, and GetById and GetPathologyByPathologyId can still read it.
    /// </summary>
    public void Delete(int nPatientId, int nCChiefComplaintID)
    {
        // NOW() stamps DeleteDate using the database server's clock.
        const string cmdText = "UPDATE ClinicalChiefComplaints SET DeletedUserId = ?userid, DeleteDate = NOW() WHERE CChiefComplaintId=?cchiefcomplaintid";

        var cmdParams = new Dictionary<string, object>
        {
            {"?userid", Client.LoggedUserId},
            {"?cchiefcomplaintid", nCChiefComplaintID}
        };

        const int nQueryTimeOut = 30;
        const bool bHasOutParams = false;
        Client.Execute(cmdText, cmdParams, nQueryTimeOut, bHasOutParams);
        // Logged with the Delete action. No row is removed, so the audit record refers to a row
        // that still exists.
        Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalChiefComplaints, nCChiefComplaintID, (int)Actions.ActionDelete);
    }
}
}
