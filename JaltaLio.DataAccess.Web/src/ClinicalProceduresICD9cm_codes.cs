/*
 * Reads and stores the diagnosis codes linked to one clinical procedure through the inherited
 * Client. GET and POST use the same route, both keyed by nCProcedureId.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalProceduresICD9cm_codes : DataAccessObject, IClinicalProceduresICD9cm_codes
    {
        #region GET
        public System.Data.DataSet Get(int nCProcedureId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCProcedureId", nCProcedureId },
            };
            return this.Client.GetDataSet("ClinicalProceduresICD9cm_codes", "GET", args);
        }
        #endregion

        #region INSERT UPDATE DELETE
        /// <summary>
        /// lstDiagCodes is a jagged string array sent whole in one POST. Its inner arrays are
        /// neither checked nor flattened here.
        /// </summary>
        public void Insert(int nCProcedureId, string[][] lstDiagCodes)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCProcedureId", nCProcedureId },
                { "lstDiagCodes", lstDiagCodes },
            };
            this.Client.Execute("ClinicalProceduresICD9cm_codes", "POST", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }
        #endregion
    }
}
