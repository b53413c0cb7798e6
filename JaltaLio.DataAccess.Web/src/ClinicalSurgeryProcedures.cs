/*
 * Links procedures to a surgery through the inherited Client, and every call is keyed by
 * nCSurgeryID. Get returns one surgery's links as a DataSet, and Insert adds one surgery and
 * procedure pair and returns an int.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalSurgeryProcedures : DataAccessObject, IClinicalSurgeryProcedures
    {
        public DataSet Get(int nCSurgeryID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCSurgeryID", nCSurgeryID }
            };

            return Client.GetDataSet("ClinicalSurgeryProcedures", "GET", parameters);
        }

        public int Insert(int nCSurgeryID, int nCProcedureID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCSurgeryID", nCSurgeryID }, { "nCProcedureID", nCProcedureID }
            };

            return Client.Execute<int>("ClinicalSurgeryProcedures", "POST", parameters);
        }

        /// <summary>
        /// Only nCSurgeryID is sent, so no single procedure can be named. To change one link, this
        /// class offers only Delete by surgery followed by an Insert for each pair to keep.
        /// </summary>
        public void Delete(int nCSurgeryID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCSurgeryID", nCSurgeryID }
            };

            Client.Execute("ClinicalSurgeryProcedures", "DELETE", parameters);
        }
    }
}
