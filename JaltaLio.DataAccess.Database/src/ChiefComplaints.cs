
/*
 * Reads, looks up, inserts and updates chief complaints, each with ICD-9, SNOMED and LOINC codes,
 * an HPI template id, a disabled flag and an ICD version. Get serves the client's named
 * ChiefComplaints data set. Insert and Update both refresh that set and clear the cache-client
 * entry after writing, so Get reflects the change. GetComplaintById reads the table directly and
 * bypasses that cache.
 */
namespace JaltaLio.DataAccess.Database
{
  public class ChiefComplaints : DataAccessObject, IChiefComplaints
  {
    public System.Data.DataSet Get()
    {
      return Client.GetDataSetByName("ChiefComplaints");
    }

    public string GetComplaintById(int nChiefComplaintId)
    {
      // Matches on chiefcomplaintid. What comes back for an unknown id depends on Client.GetValue.
      string sqlCommand = "SELECT Complaint FROM ChiefComplaints WHERE chiefcomplaintid = ?nChiefComplaintId";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?nChiefComplaintId", nChiefComplaintId }
      };
      return Client.GetValue<string>(sqlCommand, parameters);
    }

    public int Insert(string strComplaint, string strICD9, string strSnomed, string strLOINC, int nHPITemplateId, bool bDisabled, int nDiagCodeIcdVersion)
    {
      // The parameter names are lower-case and must match the dictionary keys below exactly. The
      // codes are stored as passed, so null strings go in as they are.
      string sqlCommand = "INSERT INTO ChiefComplaints (Complaint, Icd9_Code, Snomed_Code, Loinc_Code, HPITemplateId, Disabled, diagCodeIcdVersion) VALUES (?complaint,?icd9,?snomed,?loinc,?hpitemplateid,?disabled,?diagcodeicdversion)";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?complaint", strComplaint },
        { "?icd9", strICD9 },
        { "?snomed", strSnomed },
        { "?loinc", strLOINC },
        { "?hpitemplateid", nHPITemplateId },
        { "?disabled", bDisabled },
        { "?diagcodeicdversion", nDiagCodeIcdVersion }
      };
      var nResult = Client.Execute(sqlCommand, parameters);
      // Both cache steps follow the write. Skipping them would leave Get returning the list as it
      // was before the insert.
      Client.DataSetCaching.Update("ChiefComplaints");
      Client.CacheClient?.ClearCache("ChiefComplaints");
      return nResult;
    }

    public void Update(int nChiefComplaintID, string strComplaint, string strICD9, string strSnomed, string strLOINC, int nHPITemplateId, bool bDisabled, int nDiagCodeIcdVersion)
    {
      // Overwrites every column of the matched row. Callers must pass current values for any
      // fields they do not intend to change.
      string sqlCommand = "UPDATE ChiefComplaints SET Complaint=?complaint, Icd9_Code=?icd9, Snomed_Code=?snomed, Loinc_Code=?loinc, HPITemplateId=?hpitemplateid, Disabled=?disabled, diagCodeIcdVersion=?diagcodeicdversion WHERE ChiefComplaintID=?chiefcomplaintid";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?complaint", strComplaint },
        { "?icd9", strICD9 },
        { "?snomed", strSnomed },
        { "?loinc", strLOINC },
        { "?hpitemplateid", nHPITemplateId },
        { "?disabled", bDisabled },
        { "?diagcodeicdversion", nDiagCodeIcdVersion },
        { "?chiefcomplaintid", nChiefComplaintID }
      };
      Client.Execute(sqlCommand, parameters);
      Client.DataSetCaching.Update("ChiefComplaints");
      Client.CacheClient?.ClearCache("ChiefComplaints");
    }
  }
}
