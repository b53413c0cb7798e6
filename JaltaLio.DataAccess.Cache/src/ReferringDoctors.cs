/*
 * Provides read-only queries over referring-doctor rows, each built as an extension method on
 * IReferringDoctors. Most queries exclude rows that are disabled or have a non-zero deleteduserid,
 * then sort by name columns and convert the result through ToDataSet. GetNameByRelationship builds
 * on GetByRelationship, and CountContacts builds the full GetContacts result and counts it.
 * GetById alone reads the DataTable from DataAccessCacheObject and uses its primary key.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ReferringDoctors
    {
        /// <summary>
        /// The first matching row is taken in the order GetCacheDataRows yields rows, not the order
        /// of nIds. An empty list yields null.
        /// </summary>
        public static DataRow GetByRelationship(this IReferringDoctors obj, List<int> nIds)
        {
            return obj.GetCacheDataRows().Where(row => nIds.Contains(System.Convert.ToInt32(row["ReferringDoctorId"]))).FirstOrDefault();
        }

        public static string GetNameByRelationship(this IReferringDoctors obj, List<int> nIds)
        {
            var row = obj.GetByRelationship(nIds);
            if (row != null)
            {
                string strName = System.Convert.ToString(row["Name"]);
                string strFirstName = System.Convert.ToString(row["FirstName"]);
                string strLastName = System.Convert.ToString(row["LastName"]);
                // When both first and last name are empty, the single Name column is used.
                // Otherwise the result is "First Last", so FirstName "Ann" with an empty LastName
                // gives "Ann " with a trailing space.
                return strFirstName == "" && strLastName == "" ? strName : strFirstName + " " + strLastName;
            }

            return "";
        }

        public static DataSet GetDuplicatedByNPI(this IReferringDoctors obj)
        {
            // Only non-empty NPIs on rows with deleteduserid 0 take part. For example, three rows
            // with NPI "123" and one with "456" produce a single row: npi "123", qtd 3.
            return obj.GetCacheDataRows()
                .Where(row => System.Convert.ToString(row["npi"]) != "" && System.Convert.ToInt32(row["deleteduserid"]) == 0)
                .Select(row => System.Convert.ToString(row["npi"]))
                .ToList()
                .GroupBy(x => x)
                .Where(g => g.Count() > 1)
                .Select(y => new { npi = y.Key, qtd = y.Count() })
                .ToList()
                .ToDataSet();
        }

        public static DataSet GetForSearch(this IReferringDoctors obj, string strSearch)
        {
            // A null or empty search keeps every active, undeleted row. Otherwise a row matches if
            // any of eleven lowercased fields contains strSearch. Full rows are returned without a
            // projection.
            var data = obj.GetCacheDataRows()
                .Where(row => !System.Convert.ToBoolean(row["disabled"]))
                .Where(row => System.Convert.ToInt32(row["deleteduserid"]) == 0)
                .Where(row => string.IsNullOrEmpty(strSearch) || (
                    System.Convert.ToString(row["Name"]).ToLower().Contains(strSearch) ||
                    System.Convert.ToString(row["LastName"]).ToLower().Contains(strSearch) ||
                    System.Convert.ToString(row["FirstName"]).ToLower().Contains(strSearch) ||
                    System.Convert.ToString(row["Email"]).ToLower().Contains(strSearch) ||
                    System.Convert.ToString(row["UPIN"]).ToLower().Contains(strSearch) ||
                    System.Convert.ToString(row["Address"]).ToLower().Contains(strSearch) ||
                    System.Convert.ToString(row["City"]).ToLower().Contains(strSearch) ||
                    System.Convert.ToString(row["State"]).ToLower().Contains(strSearch) ||
                    System.Convert.ToString(row["Zip"]).ToLower().Contains(strSearch) ||
                    System.Convert.ToString(row["Phone"]).ToLower().Contains(strSearch) ||
                    System.Convert.ToString(row["Fax"]).ToLower().Contains(strSearch)))
                .OrderBy(row => row["LastName"]).ThenBy(row => row["FirstName"]).ThenBy(row => row["Name"])
                .ToDataSet();

            return data;
        }

        /// <summary>
        /// A null nIds applies no id restriction, but an empty list excludes every row. External_Id
        /// is always an empty string in this output.
        /// </summary>
        public static DataSet GetByFilterForListView(this IReferringDoctors obj, string strFilter, List<int> nIds = null)
        {
            if (!string.IsNullOrEmpty(strFilter)) strFilter = strFilter.ToLower();

            var data = obj.GetCacheDataRows()
                .Where(row => !System.Convert.ToBoolean(row["disabled"]))
                .Where(row => System.Convert.ToString(row["Name"]).ToLower().Contains(strFilter) ||
                              System.Convert.ToString(row["LastName"]).ToLower().Contains(strFilter) ||
                              System.Convert.ToString(row["FirstName"]).ToLower().Contains(strFilter))
                .Where(row => nIds == null ? true : nIds.Contains(System.Convert.ToInt32(row["ReferringDoctorId"])))
                .OrderBy(row => row["LastName"]).ThenBy(row => row["FirstName"]).ThenBy(row => row["Name"]).ThenBy(row => row["State"]).ThenBy(row => row["City"])
                .Select(row => new
                {
                    ReferringDoctorId = System.Convert.ToInt32(row["referringdoctorid"]),
                    External_Id = "",
                    Name = System.Convert.ToString(row["name"]),
                    FirstName = System.Convert.ToString(row["firstname"]),
                    Middle = System.Convert.ToString(row["middle"]),
                    LastName = System.Convert.ToString(row["lastname"]),
                    Address = System.Convert.ToString(row["address"]),
                    City = System.Convert.ToString(row["city"]),
                    State = System.Convert.ToString(row["state"]),
                    Zip = System.Convert.ToString(row["zip"]),
                    Zip4 = System.Convert.ToString(row["zip4"]),
                    Phone = System.Convert.ToString(row["phone"]),
                    Fax = System.Convert.ToString(row["fax"]),
                    Email = System.Convert.ToString(row["email"])
                })
                .ToDataSet();

            return data;
        }

        public static DataSet GetForComboBox(this IReferringDoctors obj, string strSelectedName = "")
        {
            // The display name is "Last, First" when the trimmed last name is non-empty, and the
            // trimmed Name otherwise. A disabled row is kept only when its display name equals
            // strSelectedName, so a disabled doctor passed in as the selection still appears. For
            // example, a disabled Smith/Jo row stays when strSelectedName is "Smith, Jo".
            var data = obj.GetCacheDataRows() // select all the referring doctors from the cache
                .Where(row => !System.Convert.ToBoolean(row["disabled"]) || ((System.Convert.ToString(row["lastname"]).Trim() != "" ? System.Convert.ToString(row["lastname"]).Trim() + ", " + System.Convert.ToString(row["firstname"]).Trim() : System.Convert.ToString(row["name"]).Trim()) == strSelectedName)) // remove disabled referring doctor
                .OrderBy(row => row["LastName"]).ThenBy(row => row["FirstName"]).ThenBy(row => row["Name"])
                .Select(row => new { ReferringDoctorId = System.Convert.ToInt32(row["referringdoctorid"]), 
                                     Name = System.Convert.ToString(row["lastname"]).Trim() != "" ? System.Convert.ToString(row["lastname"]).Trim() + ", " + System.Convert.ToString(row["firstname"]).Trim() : System.Convert.ToString(row["name"]).Trim()
                    })
                .ToDataSet();

            return data;
        }

        /// <summary>
        /// Rows.Find needs a primary key on the cached table and returns null when the id is
        /// absent. An empty or null table returns null without calling Find.
        /// </summary>
        public static DataRow GetById(this IReferringDoctors obj, int id)
        {
            var dt = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);

            return null;
        }

        /// <summary>
        /// The comparison is an exact, case-sensitive match on the single name column only, not on
        /// first or last name. The first enabled match in row order wins, and 0 means no enabled
        /// row matched.
        /// </summary>
        public static int GetIdByName(this IReferringDoctors obj, string strName)
        {
            var row = obj.GetCacheDataRows() // select all the referring doctors from the cache
                .Where(r => !System.Convert.ToBoolean(r["disabled"]) && System.Convert.ToString(r["name"]) == strName) // remove disabled referring doctor
                .FirstOrDefault();

            if (row != null)
                return System.Convert.ToInt32(row["referringdoctorid"]);

            return 0;
        }

        public static DataSet GetByNPI(this IReferringDoctors obj, string strNPI)
        {
            // The highest referringdoctorid comes first. Zip joins zip and zip4 with a hyphen, so
            // "12345" and "6789" give "12345-6789", while an empty zip4 gives "12345-".
            var data = obj.GetCacheDataRows() // select all the referring doctors from the cache
                .Where(row => System.Convert.ToInt32(row["deleteduserid"]) == 0 && System.Convert.ToString(row["npi"]) == strNPI)
                .OrderByDescending(row => row["referringdoctorid"])
                .Select(row =>
                new
                {
                    ReferringDoctorId = System.Convert.ToInt32(row["referringdoctorid"]),
                    Name = System.Convert.ToString(row["name"]),
                    External_Id = System.Convert.ToString(row["external_id"]),
                    UPIN = System.Convert.ToString(row["upin"]),
                    LastName = System.Convert.ToString(row["lastname"]),
                    FirstName = System.Convert.ToString(row["firstname"]),
                    Middle = System.Convert.ToString(row["middle"]),
                    Email = System.Convert.ToString(row["email"]),
                    Address = System.Convert.ToString(row["address"]),
                    City = System.Convert.ToString(row["city"]),
                    State = System.Convert.ToString(row["state"]),
                    Country = System.Convert.ToString(row["country"]),
                    Zip = System.Convert.ToString(row["zip"]) + "-" + System.Convert.ToString(row["zip4"]),
                    Phone = System.Convert.ToString(row["phone"]),
                    Fax = System.Convert.ToString(row["fax"])
                })
                .ToDataSet();

            return data;
        }

        /// <summary>
        /// This builds the whole GetContacts DataSet just to read the row count of its first table.
        /// </summary>
        public static int CountContacts(this IReferringDoctors obj)
        {
            return obj.GetContacts().Tables[0].Rows.Count;
        }

        public static DataSet GetContacts(this IReferringDoctors obj)
        {
            // The filter is the same as the recipient contact filter but uses the email column,
            // and it returns full rows without a projection.
            return obj.GetCacheDataRows() // select all the referring doctors from the cache
                .Where(row => System.Convert.ToString(row["email"]).Contains("@") && System.Convert.ToString(row["email"]) != "" && System.Convert.ToString(row["Lastname"]) != "" && System.Convert.ToString(row["FirstName"]) != "")
                .ToDataSet();
        }

        /// <summary>
        /// Both names must be non-blank after trimming, but the output Name joins the untrimmed
        /// values as "Last, First". Disabled rows are included and flagged, and deleteduserid is
        /// not checked.
        /// </summary>
        public static DataSet GetForSync(this IReferringDoctors obj)
        {
            var data = obj.GetCacheDataRows() // select all the referring doctors from the cache
                .Where(row => System.Convert.ToString(row["Lastname"]).Trim().Length > 0 && System.Convert.ToString(row["FirstName"]).Trim().Length > 0)
                .Select(row => new { ReferringDoctorId = System.Convert.ToInt32(row["referringdoctorid"]), Name = System.Convert.ToString(row["lastname"]) + ", " + System.Convert.ToString(row["firstname"]), Disabled = System.Convert.ToBoolean(row["disabled"]) })
                .ToDataSet();

            return data;
        }

        public static DataSet GetSearchForContacts(this IReferringDoctors obj, string strSearch, bool bShowDisabled, int nType, bool bLastName, bool bFirstname)
        {
            // nType 0 sorts by last name then first name. Any other value reverses the two.
            string strOrder1 = nType == 0 ? "LastName" : "FirstName";
            string strOrder2 = nType == 0 ? "FirstName" : "LastName";

            // The three name clauses cover the flag combinations. Both flags match either name,
            // one flag matches only that name, and neither flag applies no name filter.
            // Uppercasing makes the match case-insensitive, so "mit" finds "Smith".
            var data = obj.GetCacheDataRows()
                .Where(row => System.Convert.ToInt32(row["deleteduserid"]) == 0 && (bShowDisabled || !System.Convert.ToBoolean(row["disabled"])) && ((bLastName && bFirstname) ? (System.Convert.ToString(row["LastName"]).ToUpper().Contains(strSearch.ToUpper()) || System.Convert.ToString(row["FirstName"]).ToUpper().Contains(strSearch.ToUpper())) : true) && ((bLastName && !bFirstname) ? System.Convert.ToString(row["LastName"]).ToUpper().Contains(strSearch.ToUpper()) : true) && ((!bLastName && bFirstname) ? System.Convert.ToString(row["FirstName"]).ToUpper().Contains(strSearch.ToUpper()) : true))
                .OrderBy(row => row[strOrder1]).ThenBy(row => row[strOrder2]).ThenBy(row => row["name"])
                .ToDataSet();

            return data;
        }
    }
}
