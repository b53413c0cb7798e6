/*
 * Maintains the practice groups table: a count, lookups by id or by name, a searchable and
 * sortable list for a grid, and insert, rename and enable/disable updates. No method here removes
 * a row; a group is switched off through its Disabled flag.
 */
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace JaltaLio.DataAccess.Database
{    
    public class PracticesGroups : DataAccessObject, IPracticesGroups
    {
        #region SELECTS
        /// <summary>
        /// Counts all groups, disabled ones included.
        /// </summary>
        public int GetCount()
        {
            string strQuery =
                @"SELECT Count(*) FROM {PracticesPrefix}Groups";

            return Client.GetValue<int>(strQuery);
        }

        public DataRow GetById(int nId)
        {
            string strQuery =
                @"SELECT * FROM {PracticesPrefix}Groups WHERE GroupId=?Id";

            Dictionary<string, object> diPars = new Dictionary<string, object> { { "?Id", nId } };

            return Client.GetDataRow(strQuery, diPars);
        }

        public DataRow GetByName(string strName)
        {
            string strQuery =
                @"SELECT * FROM {PracticesPrefix}Groups WHERE Name=?Name";

            Dictionary<string, object> diPars = new Dictionary<string, object> { { "?Name", strName } };

            return Client.GetDataRow(strQuery, diPars);
        }

        /// <summary>
        /// The search term is bound as ?Search and matched as a substring of the name or of the
        /// Yes/No text shown for Disabled, so searching "Ye" returns every disabled group.
        /// </summary>
        public DataSet GetData(string strSearch, int nSortColumnIndex = 0, bool orderAscending = true)
        {
            string strFilter = "";
            // Stays null when there is no search, so the query runs with no parameters and no
            // WHERE clause.
            Dictionary<string, object> diPars = null;
            if (!string.IsNullOrEmpty(strSearch))
            {
                strFilter = "WHERE Name LIKE CONCAT('%', ?Search, '%') OR (CASE WHEN Disabled = 1 THEN 'Yes' ELSE 'No' END) LIKE CONCAT('%', ?Search, '%')";
                diPars = new Dictionary<string, object> { { "?Search", strSearch } };
            }

            string strSort = "Name";
            // Column 0 or 1 sorts by Name, 2 by Disabled, and any other index keeps Name;
            // orderAscending false appends DESC, so index 2 descending gives ORDER BY Disabled
            // DESC.
            switch (nSortColumnIndex)
            {
                case 0:
                    strSort = "Name";
                    break;
                case 1:
                    strSort = "Name";
                    break;
                case 2:
                    strSort = "Disabled";
                    break;
            }            
            if (!orderAscending)
                strSort += " DESC";

            // Disabled is returned as the text Yes or No for display, not as the stored flag.
            string strQuery = @"SELECT GroupId, Name, CASE WHEN Disabled = 1 THEN 'Yes' ELSE 'No' END As Disabled 
                            FROM {PracticesPrefix}Groups 
                            " + strFilter + @"
                            ORDER BY " + strSort;            

            return Client.GetDataSet(strQuery, diPars);
        }
        #endregion SELECTS
        #region INSERTS
        /// <summary>
        /// A new group always starts enabled; the result of Client.Execute is returned as it is.
        /// </summary>
        public int Insert(string strName)
        {
            string strQuery =
                @"INSERT INTO {PracticesPrefix}Groups (Name, Disabled) VALUES (?Name, 0)";

            Dictionary<string, object> diPars = new Dictionary<string, object>()
            {
                {"?Name", strName}
            };

            return Client.Execute(strQuery, diPars);
        }
        #endregion INSERTS
        #region UPDATES
        /// <summary>
        /// Changes only the name and leaves the Disabled flag as it is.
        /// </summary>
        public void Update(int nGroupId, string strName)
        {
            string strQuery =
                @"UPDATE {PracticesPrefix}Groups SET Name=?Name WHERE GroupId=?GroupId";

            Dictionary<string, object> diPars = new Dictionary<string, object>()
            {
                {"?GroupId", nGroupId},
                {"?Name", strName}
            };

            Client.Execute(strQuery, diPars);
        }

        /// <summary>
        /// Enables or disables a group without touching its name.
        /// </summary>
        public void UpdateDisabled(int nGroupId, bool bDisabled)
        {
            string strQuery =
                @"UPDATE {PracticesPrefix}Groups SET Disabled=?Disabled WHERE GroupId=?GroupId";

            Dictionary<string, object> diPars = new Dictionary<string, object>()
            {
                {"?GroupId", nGroupId},
                {"?Disabled", bDisabled}
            };

            Client.Execute(strQuery, diPars);
        }
        #endregion UPDATES
    }
}
