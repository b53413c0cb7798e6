/*
 * Provides read-only queries over recipient rows, each built as an extension method on
 * IRecipients. Lookups by id use the DataTable from DataAccessCacheObject, and the list methods
 * filter, sort and project the rows from GetCacheDataRows. Most list methods then turn the result
 * into a DataSet through ToDataSet. IsEnabled builds on GetById, and CountContacts and GetContacts
 * share the same contact filter, so the count always equals the number of rows GetContacts
 * returns.
 */
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Recipients
    {
        /// <summary>
        /// Rows.Find searches by the table's primary key, so the cached table must define one. It
        /// returns null when no row has that key.
        /// </summary>
        public static DataRow GetById(this IRecipients obj, int id)
        {
            var dt = DataAccessCacheObject.GetCacheDataTable(obj);
            // A null or empty table returns null here without calling Find.
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);

            return null;
        }

        /// <summary>
        /// An unknown id gives false, the same result as a disabled recipient, so callers cannot
        /// tell the two cases apart.
        /// </summary>
        public static bool IsEnabled(this IRecipients obj, int nRecipientId)
        {
            var oRow = obj.GetById(nRecipientId);
            return oRow != null && !System.Convert.ToBoolean(oRow["Disabled"]);
        }

        public static int CountContacts(this IRecipients obj)
        {
            return obj.GetCacheDataRows() // select all the recipients from the cache
                .Where(row => System.Convert.ToString(row["recipientemail"]).Contains("@") && System.Convert.ToString(row["recipientemail"]) != "" && System.Convert.ToString(row["Lastname"]) != "" && System.Convert.ToString(row["FirstName"]) != "")
                .Count();
        }

        /// <summary>
        /// Column lookups on a DataRow ignore case, so "firstname" and "FirstName" reach the same
        /// column. The projection keeps 15 fields, and the anonymous type's property names become
        /// the result's column names.
        /// </summary>
        public static DataSet GetContacts(this IRecipients obj)
        {
            return obj.GetCacheDataRows() // select all the recipients from the cache
                .Where(row => System.Convert.ToString(row["recipientemail"]).Contains("@") && System.Convert.ToString(row["recipientemail"]) != "" && System.Convert.ToString(row["Lastname"]) != "" && System.Convert.ToString(row["FirstName"]) != "")
                .Select(row => new { RecipientID = System.Convert.ToInt32(row["RecipientId"]),
                                     RecipientAddress = System.Convert.ToString(row["RecipientAddress"]),
                                     RecipientPhone = System.Convert.ToString(row["RecipientPhone"]),
                                     RecipientFax = System.Convert.ToString(row["RecipientFax"]),
                                     RecipientEmail = System.Convert.ToString(row["RecipientEmail"]),
                                     FirstName = System.Convert.ToString(row["firstname"]),
                                     Middle = System.Convert.ToString(row["middle"]),
                                     Lastname = System.Convert.ToString(row["lastname"]),
                                     City = System.Convert.ToString(row["City"]),
                                     State = System.Convert.ToString(row["State"]),
                                     Zip = System.Convert.ToString(row["Zip"]),
                                     RecipientHomePhone = System.Convert.ToString(row["RecipientHomePhone"]),
                                     RecipientCellPhone = System.Convert.ToString(row["RecipientCellPhone"]),
                                     Notes = System.Convert.ToString(row["Notes"]),
                                     RecipientOrganization = System.Convert.ToString(row["RecipientOrganization"])
                    })
                .ToDataSet();
        }

        /// <summary>
        /// When several search flags are set, the later assignment wins. bSearchLast and
        /// bSearchCompany together search RecipientOrganization, and all three flags together also
        /// search RecipientOrganization.
        /// </summary>
        public static DataSet GetSearchForContacts(this IRecipients obj, string strRecipientType, string strSearch, string strSort, bool bShowDisabled, bool bSearchLast, bool bSearchFirst, bool bSearchCompany)
        {
            string strSearchField = "";
            if (bSearchLast) strSearchField = "Lastname";
            if (bSearchFirst) strSearchField = "Firstname";
            if (bSearchCompany) strSearchField = "RecipientOrganization";

            // Matching is case-insensitive because both sides are lowercased. For example, "smi"
            // matches "Smith". A non-empty strRecipientType names a boolean column that the row
            // must have set. Sorting uses the caller's column first, then LastName, FirstName and
            // RecipientName as tie-breakers.
            var data = obj.GetCacheDataRows() // select all the recipients from the cache
                .Where(row => System.Convert.ToString(row[strSearchField]).ToLower().Contains(strSearch.ToLower()))
                .Where(row => bShowDisabled || !System.Convert.ToBoolean(row["disabled"]))
                .Where(row => strRecipientType.Length > 0 ? System.Convert.ToBoolean(row[strRecipientType]) : true)
                .OrderBy(row => row[strSort])
                .ThenBy(row => row["LastName"])
                .ThenBy(row => row["FirstName"])
                .ThenBy(row => row["RecipientName"])
                .ToDataSet();

            return data;
        }

        /// <summary>
        /// An empty contact type keeps every recipient here, whereas GetByContactTypeForListView
        /// returns null in that case.
        /// </summary>
        public static DataSet GetByContactTypeForComboBox(this IRecipients obj, string strContactType, bool bIncludeCoverWell)
        {
            return obj.GetCacheDataRows() // select all the recipients from the cache
                .Where(row => !string.IsNullOrEmpty(strContactType) ? System.Convert.ToBoolean(row[strContactType]) : true) // se o requisitante nao tiver um contact type entao traz TODOS os recipients
                .Where(row => !System.Convert.ToBoolean(row["disabled"])) // remove disabled recipient
                .Where(row => bIncludeCoverWell ? System.Convert.ToString(row["RecipientOrganization"]) != "" : System.Convert.ToString(row["RecipientOrganization"]) != "InjectSure") // se o campo INCLUDE COVEWELL estiver marcado traz os coverswells. caso nao esteja remove coverwell da lista
                .OrderBy(row => row["RecipientOrganization"]).ThenBy(row => row["State"])
                .Select(row => new { RecipientId = System.Convert.ToInt32(row["RecipientId"]), 
                                     RecipientOrganization = System.Convert.ToString(row["RecipientOrganization"])
                    })
                .ToDataSet();
        }

        /// <summary>
        /// Unlike the combo-box variant, a null or empty contact type returns null instead of a
        /// DataSet, so callers must check for null.
        /// </summary>
        public static DataSet GetByContactTypeForListView(this IRecipients obj, bool bShowDisabled, string strContactType, bool bIncludeCoverWell)
        {
            if (string.IsNullOrEmpty(strContactType)) return null;

            // Disabled is rendered as the strings "Yes" or "No" for display. Rows are ordered by
            // organization, then state, then city.
            return obj.GetCacheDataRows() // select all the recipients from the cache
                .Where(row => System.Convert.ToBoolean(row[strContactType]))
                .Where(row => bShowDisabled || !System.Convert.ToBoolean(row["disabled"])) // remove disabled recipient
                .Where(row => bIncludeCoverWell ? System.Convert.ToString(row["RecipientOrganization"]) != "" : System.Convert.ToString(row["RecipientOrganization"]) != "InjectSure") // se o campo INCLUDE COVEWELL estiver marcado traz os coverswells. caso nao esteja remove coverwell da lista
                .OrderBy(row => row["RecipientOrganization"]).ThenBy(row => row["State"]).ThenBy(row => row["City"])
                .Select(row => new { RecipientId = System.Convert.ToInt32(row["RecipientId"]), 
                                     RecipientOrganization = System.Convert.ToString(row["RecipientOrganization"]),
                                     RecipientName = System.Convert.ToString(row["RecipientName"]),
                                     RecipientPhone = System.Convert.ToString(row["RecipientPhone"]),
                                     Disabled = System.Convert.ToBoolean(row["Disabled"]) ? "Yes" : "No"
                    })
                .ToDataSet();
        }

        public static DataSet GetByFilterForListView(this IRecipients obj, bool bShowDisabled, string strFilter)
        {
            // The filter is lowercased once, outside the per-row lambda, so each of the four
            // fields is compared against the same lowered text. A row matches if any one field
            // contains it.
            if (!string.IsNullOrEmpty(strFilter)) strFilter = strFilter.ToLower();

            return obj.GetCacheDataRows()
                .Where(row => bShowDisabled || !System.Convert.ToBoolean(row["disabled"])) // remove disabled recipient
                .Where(row => System.Convert.ToString(row["RecipientName"]).ToLower().Contains(strFilter) || 
                              System.Convert.ToString(row["RecipientOrganization"]).ToLower().Contains(strFilter) || 
                              System.Convert.ToString(row["LastName"]).ToLower().Contains(strFilter) || 
                              System.Convert.ToString(row["FirstName"]).ToLower().Contains(strFilter))
                .OrderBy(row => row["RecipientName"])
                .Select(row => new { RecipientId = System.Convert.ToInt32(row["RecipientId"]), 
                                     RecipientOrganization = System.Convert.ToString(row["RecipientOrganization"]),
                                     RecipientName = System.Convert.ToString(row["RecipientName"]),
                                     FirstName = System.Convert.ToString(row["FirstName"]),
                                     Middle = System.Convert.ToString(row["Middle"]),
                                     LastName = System.Convert.ToString(row["LastName"]),
                                     RecipientAddress = System.Convert.ToString(row["RecipientAddress"]),
                                     City = System.Convert.ToString(row["City"]),
                                     State = System.Convert.ToString(row["State"]),
                                     Zip = System.Convert.ToString(row["Zip"]),
                                     Zip4 = System.Convert.ToString(row["Zip4"]),
                                     RecipientPhone = System.Convert.ToString(row["RecipientPhone"]),
                                     RecipientFax = System.Convert.ToString(row["RecipientFax"]),
                                     RecipientEmail = System.Convert.ToString(row["RecipientEmail"]),
                                     Disabled = System.Convert.ToBoolean(row["Disabled"]) ? "Yes" : "No"
                    })
                .ToDataSet();
        }

        /// <summary>
        /// strContactType must name an existing boolean column, because no empty check guards the
        /// lookup. Every output row gets a Visible column fixed to false.
        /// </summary>
        public static DataSet GetForListViewCheckBox(this IRecipients obj, bool bShowDisabled, string strContactType)
        {
            return obj.GetCacheDataRows() // select all the recipients from the cache
                .Where(row => System.Convert.ToBoolean(row[strContactType]) && (bShowDisabled || !System.Convert.ToBoolean(row["disabled"]))) // remove disabled recipient
                .OrderBy(row => row["RecipientOrganization"]).ThenBy(row => row["State"]).ThenBy(row => row["City"])
                .Select(row => new { RecipientId = System.Convert.ToInt32(row["RecipientId"]), 
                                     RecipientOrganization = System.Convert.ToString(row["RecipientOrganization"]),
                                     Visible = false
                    })
                .ToDataSet();
        }
    }
}
