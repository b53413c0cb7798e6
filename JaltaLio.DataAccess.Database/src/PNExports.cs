/*
 * Builds export views of practices. GetPractice fetches a practice row through Client.Practices by
 * membership user name or cloud practice id and maps it to a PracticeExport, while RunQuery hands
 * SQL text to Client and returns the resulting table.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PNExports : DataAccessObject, IPNExports
    {
        #region Selects
        public PracticeExport GetPractice(string membershipUserName, string practiceName)
        {
            DataRow dataRow = Client.Practices.GetByMembershipUserNameOrCloudPracticeId(membershipUserName, practiceName);

            return ToPractice(dataRow);
        }

        public DataTable RunQuery(string membershipUserName, string query)
        {
            // The query text is executed exactly as passed in.
            return Client.GetDataTable(query);
        }
        #endregion Selects
        #region Others
        private PracticeExport ToPractice(DataRow dataRow)
        {
            // A missing practice row yields null, not an empty export object.
            if (dataRow == null)
                return null;

            return
                new PracticeExport
                {
                    MembershipUserName = Convert.ToString(dataRow["MembershipUserName"]),
                    CloudPracticeId = Convert.ToString(dataRow["CloudPracticeId"]),
                    Disabled = Convert.ToBoolean(dataRow["Disabled"])
                };
        }
        #endregion Others
    }
}
