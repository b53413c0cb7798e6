/*
 * Maintains ReferringDoctors rows through the inherited Client. It supports lookups by id, name,
 * external id or a linked ClinicalOtherProviders row, full and partial updates, and a merge that
 * repoints references from several doctors to one and soft-deletes the others. Writes pass values
 * as ?-named parameters, then refresh the "ReferringDoctors" data set and clear the optional cache
 * client, so Get reflects the change. Exists and GetNameByRelationship build on GetById and
 * GetByRelationship instead of querying directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace JaltaLio.DataAccess.Database
{
  [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Ignoring this rule due to meldarel code conventions")]
  public class ReferringDoctors : DataAccessObject, IReferringDoctors
  {
    /// <summary>
    /// Keyed by nameof, which yields "ReferringDoctors", the same name every write method
    /// refreshes.
    /// </summary>
    public DataSet Get()
    {
      return Client.GetDataSetByName($"{nameof(ReferringDoctors)}");
    }

    /// <summary>
    /// Given a ClinicalOtherProviders row id, follows that row's ReferringDoctorId and returns the
    /// doctor it points at. The returned row holds the columns of both joined tables.
    /// </summary>
    public DataRow GetByClinicalOtherProviderId(int nClinicalOtherProviderId)
    {
      var strQuery = @"SELECT * FROM "
        + "ReferringDoctors INNER JOIN ClinicalOtherProviders ON ReferringDoctors.ReferringDoctorId = ClinicalOtherProviders.ReferringDoctorId "
        + "WHERE ClinicalOtherProviders.COtherProviderId = ?COtherProviderId;";

      var parameters = new Dictionary<string, object>
      {
        { "?COtherProviderId", nClinicalOtherProviderId }
      };

      return Client.GetDataRow(strQuery, parameters);
    }

    /// <summary>
    /// Inserts a complete doctor row. Each placeholder maps to the column at the same position in
    /// the column list, for example strMI goes to Middle and strAltWkPhone to AltWorkPhone. Returns
    /// Execute's result unchanged.
    /// </summary>
    public int Insert(string strName,
                      string strExternalId,
                      string strEmail,
                      string strUPIN,
                      string strAddress,
                      string strCity,
                      string strState,
                      string strZip,
                      string strZip4,
                      string strPhone,
                      string strFax,
                      bool bDisabled,
                      string strFirstName,
                      string strMI,
                      string strLastName,
                      string strNPI,
                      string strCellPhone,
                      string strHomePhone,
                      string strAltWkPhone,
                      string strNotes,
                      string strPagerPhone,
                      bool bPrimarycarePhysician,
                      int nSupervisingReferringDoctorId,
                      int nCountryId,
                      int nTaxonomyId)
    {
      var strQuery = "INSERT INTO ReferringDoctors (Name, External_Id, Email, UPIN, Address, City, State, Zip, Zip4, Phone, Fax, Disabled, FirstName, Middle, LastName, NPI, CellPhone, HomePhone, AltWorkPhone, Notes, PagerPhone, PrimarycarePhysician, SupervisingReferringDoctorId, CountryId, TaxonomyId) VALUES "
        + "(?name, ?externalid, ?email, ?upin, ?address, ?city, ?state, ?zip, ?zip4, ?phone, ?fax, ?disabled, ?firstname, ?mi, ?lastname, ?npi, ?cellphone, ?homephone, ?altworkphone, ?notes, ?pagerphone, ?primarycarephysician, ?supervisingreferringdoctorid, ?countryid, ?taxonomyid)";

      var parameters = new Dictionary<string, object>
      {
        { "?name", strName },
        { "?externalid", strExternalId },
        { "?email", strEmail },
        { "?upin", strUPIN },
        { "?address", strAddress },
        { "?city", strCity },
        { "?state", strState },
        { "?zip", strZip },
        { "?zip4", strZip4 },
        { "?phone", strPhone },
        { "?fax", strFax },
        { "?disabled", bDisabled },
        { "?firstName", strFirstName },
        { "?mi", strMI },
        { "?lastname", strLastName },
        { "?npi", strNPI },
        { "?cellphone", strCellPhone },
        { "?homephone", strHomePhone },
        { "?altworkphone", strAltWkPhone },
        { "?notes", strNotes },
        { "?pagerphone", strPagerPhone },
        { "?primarycarephysician", bPrimarycarePhysician },
        { "?supervisingreferringdoctorid", nSupervisingReferringDoctorId },
        { "?countryid", nCountryId },
        { "?taxonomyid", nTaxonomyId }
      };

      var nRes = Client.Execute(strQuery, parameters);

      Client.DataSetCaching.Update("ReferringDoctors");
      Client.CacheClient?.ClearCache("ReferringDoctors");
      return nRes;
    }

    /// <summary>
    /// Overwrites every editable column of the row, so callers must pass the current values for
    /// fields they don't mean to change. An unknown id updates nothing, yet the caches are still
    /// refreshed.
    /// </summary>
    public void Update(int nReferringDoctorId,
                       string strName,
                       string strExternalId,
                       string strEmail,
                       string strUPIN,
                       string strAddress,
                       string strCity,
                       string strState,
                       string strZip,
                       string strZip4,
                       string strPhone,
                       string strFax,
                       bool bDisabled,
                       string strFirstName,
                       string strMI,
                       string strLastName,
                       string strNPI,
                       string strCellPhone,
                       string strHomePhone,
                       string strAltWkPhone,
                       string strNotes,
                       string strPagerPhone,
                       bool bPrimarycarePhysician,
                       int nSupervisingReferringDoctorId,
                       int nCountryId,
                       int nTaxonomyId)
    {
      var strQuery = "UPDATE ReferringDoctors SET Name = ?name, External_Id = ?externalid, Email = ?email, UPIN = ?upin, Address = ?address, City = ?city, "
        + "State = ?state, Zip = ?zip, Zip4 = ?zip4, Phone = ?phone, Fax = ?fax, Disabled = ?disabled, FirstName = ?firstname, Middle = ?mi, LastName = ?lastname, "
        + "NPI = ?npi, CellPhone = ?cellphone, HomePhone = ?homephone, AltWorkPhone = ?altworkphone, Notes = ?notes, PagerPhone = ?pagerphone, "
        + "PrimarycarePhysician = ?primarycarephysician, SupervisingReferringDoctorId = ?supervisingreferringdoctorid, CountryId = ?countryid, "
        + "TaxonomyId = ?taxonomyid WHERE ReferringDoctorId = ?referringdoctorid;";

      var parameters = new Dictionary<string, object>
      {
        { "?referringdoctorid", nReferringDoctorId },
        { "?name", strName },
        { "?externalid", strExternalId },
        { "?email", strEmail },
        { "?upin", strUPIN },
        { "?address", strAddress },
        { "?city", strCity },
        { "?state", strState },
        { "?zip", strZip },
        { "?zip4", strZip4 },
        { "?phone", strPhone },
        { "?fax", strFax },
        { "?disabled", bDisabled },
        { "?firstname", strFirstName },
        { "?mi", strMI },
        { "?lastname", strLastName },
        { "?npi", strNPI },
        { "?cellphone", strCellPhone },
        { "?homephone", strHomePhone },
        { "?altworkphone", strAltWkPhone },
        { "?notes", strNotes },
        { "?pagerphone", strPagerPhone },
        { "?primarycarephysician", bPrimarycarePhysician },
        { "?supervisingreferringdoctorid", nSupervisingReferringDoctorId },
        { "?countryid", nCountryId },
        { "?taxonomyid", nTaxonomyId }
      };

      Client.Execute(strQuery, parameters);

      Client.DataSetCaching.Update("ReferringDoctors");
      Client.CacheClient?.ClearCache("ReferringDoctors");
    }

    /// <summary>
    /// A partial update of name, address and contact fields only. External_Id, UPIN, NPI, cell,
    /// home, pager and alternate phones, notes, Disabled, supervisor, country and taxonomy keep
    /// their stored values.
    /// </summary>
    public void UpdateRecipient(int nReferringDoctorId,
                                string strName,
                                string strEmail,
                                string strAddress,
                                string strCity,
                                string strState,
                                string strZip,
                                string strZip4,
                                string strPhone,
                                string strFax,
                                string strFirstName,
                                string strMI,
                                string strLastName)
    {
      var strQuery = "UPDATE ReferringDoctors SET Name=?name, Email=?email, Address=?address, City=?city, State=?state, Zip=?zip, Zip4=?zip4, Phone=?phone, Fax=?fax, FirstName=?firstname, Middle=?mi, LastName=?lastname WHERE ReferringDoctorId=?referringdoctorid;";

      var parameters = new Dictionary<string, object>
      {
        { "?referringdoctorid", nReferringDoctorId },
        { "?name", strName },
        { "?email", strEmail },
        { "?address", strAddress },
        { "?city", strCity },
        { "?state", strState },
        { "?zip", strZip },
        { "?zip4", strZip4 },
        { "?phone", strPhone },
        { "?fax", strFax },
        { "?firstname", strFirstName },
        { "?mi", strMI },
        { "?lastname", strLastName }
      };

      Client.Execute(strQuery, parameters);

      Client.DataSetCaching.Update("ReferringDoctors");
      Client.CacheClient?.ClearCache("ReferringDoctors");
    }

    /// <summary>
    /// Merges several doctors into nNewId. First it repoints clinicalotherproviders and
    /// patientencounternotes rows from the old ids to the new one. Then it marks the old doctor
    /// rows disabled and records the logged-in user and the current time as deleter. All three
    /// statements go to Client in one Execute call, in that order, so references move before the
    /// rows are soft-deleted. An old id equal to nNewId would be disabled by the third statement as
    /// well.
    /// </summary>
    public void Merge(int nNewId, string strOldIds)
    {
      var strQuery = @"UPDATE clinicalotherproviders SET referringdoctorid = ?newId WHERE referringdoctorid IN ({0});
                            UPDATE patientencounternotes SET referringdoctorid = ?newId WHERE referringdoctorid IN ({0});
                                UPDATE referringdoctors SET deleteduserid = ?deleteduserid, disabled = 1, deleteddate = NOW() WHERE referringdoctorid IN ({0});";

      var lstOldIds = new List<int>();
      // strOldIds is a comma-separated list. Null is treated as empty, each entry is trimmed, and
      // entries that don't parse as int are dropped. Example: " 4, x,7" gives [4, 7].
      foreach (var strId in (strOldIds ?? "").Split(','))
      {
        if (int.TryParse(strId.Trim(), out var nOldId))
          lstOldIds.Add(nOldId);
      }

      // Only the text forms of the parsed ints fill the three {0} slots, so [4, 7] becomes "IN
      // (4,7)" in each statement. If no entry parses, the list text is empty.
      strQuery = string.Format(strQuery, string.Join(",", lstOldIds));

      var parameters = new Dictionary<string, object>
      {
        { "?newId", nNewId },
        { "?deleteduserid", Client.LoggedUserId }
      };

      Client.Execute(strQuery, parameters);

      Client.DataSetCaching.Update("ReferringDoctors");
      Client.CacheClient?.ClearCache("ReferringDoctors");
    }

    /// <summary>
    /// Searches only enabled rows. GetIdByLastNameFirstName below has no such filter.
    /// </summary>
    public int GetIdByName(string strName)
    {
      var strQuery = "SELECT referringdoctorid FROM ReferringDoctors WHERE Name = ?name AND disabled=0;";

      var parameters = new Dictionary<string, object>
      {
        { "?name", strName }
      };

      return Client.GetValue<int>(strQuery, parameters);
    }

    /// <summary>
    /// Matches disabled rows too, unlike GetIdByName. Both names must match exactly.
    /// </summary>
    public int GetIdByLastNameFirstName(string strLastName, string strFirstName)
    {
      var strQuery = "SELECT referringdoctorid FROM ReferringDoctors WHERE LastName = ?lastname AND FirstName = ?firstname;";

      var parameters = new Dictionary<string, object>
      {
        { "?lastname", strLastName },
        { "?firstname", strFirstName }
      };

      return Client.GetValue<int>(strQuery, parameters);
    }

    public DataRow GetById(int nReferringDoctorId)
    {
      var strQuery = "SELECT * FROM ReferringDoctors WHERE ReferringDoctorId = ?referringdoctorid;";

      var parameters = new Dictionary<string, object>
      {
        { "?referringdoctorid", nReferringDoctorId }
      };

      return Client.GetDataRow(strQuery, parameters);
    }

    /// <summary>
    /// Returns null at once for an empty list. Otherwise it queries all the given ids but returns a
    /// single row, the one Client's GetDataRow takes from the result. A null list throws at the
    /// Count check.
    /// </summary>
    public DataRow GetByRelationship(List<int> nIds)
    {
      if (nIds.Count <= 0) return null;

      var strQuery = @"SELECT Name, FirstName, LastName, address, city, state, country, zip, zip4 FROM referringdoctors WHERE ReferringDoctorId IN (??ReferringDoctorId)";

      var parameters = new Dictionary<string, object>
      {
        { "??ReferringDoctorId", nIds }
      };

      return Client.GetDataRow(strQuery, parameters);
    }

    /// <summary>
    /// Prefers "FirstName LastName" and falls back to Name only when both parts are empty strings.
    /// Convert.ToString turns DBNull into "", so null parts count as empty. Example: FirstName
    /// "Ann" and LastName "" give "Ann " with a trailing space. No row gives "".
    /// </summary>
    public string GetNameByRelationship(List<int> nIds)
    {
      var dr = GetByRelationship(nIds);

      if (dr != null)
      {
        var strName = Convert.ToString(dr["Name"]);

        var strFirstName = Convert.ToString(dr["FirstName"]);
        var strLastName = Convert.ToString(dr["LastName"]);

        if (strFirstName == "" && strLastName == "")
        {
          return strName;
        }
        else
        {
          return strFirstName + " " + strLastName;
        }
      }

      return "";
    }

    /// <summary>
    /// Matches on External_Id whether the row is disabled or not.
    /// </summary>
    public int GetReferringDoctorIdByExternalId(string strExternalId)
    {
      var strQuery = "SELECT referringdoctorid FROM ReferringDoctors WHERE External_Id = ?External_Id;";

      var parameters = new Dictionary<string, object>
      {
        { "?External_Id", strExternalId }
      };

      return Client.GetValue<int>(strQuery, parameters);
    }

    /// <summary>
    /// True whenever GetById returns a row, including disabled doctors, because GetById does not
    /// filter on Disabled.
    /// </summary>
    public bool Exists(int nReferringDoctorId)
    {
      return GetById(nReferringDoctorId) != null;
    }

    /// <summary>
    /// Queries the database directly instead of the named data set, returning only enabled rows
    /// ordered by FirstName, then LastName, then Name. An empty parameter dictionary is passed
    /// because the query has no placeholders.
    /// </summary>
    public DataSet GetReferringDoctorsForComboBox()
    {
      var strQuery = "SELECT referringdoctorid, Name, FirstName, LastName FROM ReferringDoctors WHERE disabled = 0 ORDER BY FirstName, LastName, Name;";

      return Client.GetDataSet(strQuery, new Dictionary<string, object>());
    }
  }
}
