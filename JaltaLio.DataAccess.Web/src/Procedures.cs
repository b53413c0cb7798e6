/*
 * Reads and writes the Procedures resource through the inherited Client. Get loads the whole data
 * set by name. Insert and Update send every field, while the three narrower updates send an id or
 * id list plus one flag to sub-paths under Procedures. Each write clears the single Procedures
 * cache entry after Execute returns, so sub-path writes and full writes clear the same cached
 * data.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web {
    public class Procedures : DataAccessObject, IProcedures {
        public Procedures() {
        }
        #region IProcedures implementation

        public DataSet Get() {
            return Client.GetDataSetByName("Procedures");
        }

        /// <summary>
        /// Dictionary keys repeat the parameter names exactly. The int that Execute returns for the
        /// POST is passed back unchanged, and the cache is cleared only when CacheClient is
        /// non-null.
        /// </summary>
        public int Insert(int nProcedureCategoryId, string strName, string strCode, bool bPerformed, string strLaymansTerms, bool bTax, bool bDisabled, int nConsentTemplateId, double dblFeeToPatient, double dblExpNumHours, double dblAwardPoints, double dblRedeemPoints, string strGlCode, bool bTax2) {
            var p = new Dictionary<string, object>()
            {
                { "nProcedureCategoryId", nProcedureCategoryId }, { "strName", strName }, { "strCode", strCode }, { "bPerformed", bPerformed }, { "strLaymansTerms", strLaymansTerms }, { "bTax", bTax }, { "bDisabled", bDisabled }, { "nConsentTemplateId", nConsentTemplateId }, { "dblFeeToPatient", dblFeeToPatient }, { "dblExpNumHours", dblExpNumHours },
                { "dblAwardPoints", dblAwardPoints }, { "dblRedeemPoints", dblRedeemPoints }, { "strGlCode", strGlCode }, { "bTax2", bTax2 }
            };
            int result = Client.Execute<int>("Procedures", "POST", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("Procedures");

            return result;
        }

        /// <summary>
        /// Takes the same field set as Insert, with nProcedureId first. Whatever the PUT yields is
        /// discarded, so this method returns nothing to the caller.
        /// </summary>
        public void Update(int nProcedureId, int nProcedureCategoryId, string strName, string strCode, bool bPerformed, string strLaymansTerms, bool bTax, bool bDisabled, int nConsentTemplateId, double dblFeeToPatient, double dblExpNumHours, double dblAwardPoints, double dblRedeemPoints, string strGlCode, bool bTax2) {
            var p = new Dictionary<string, object>()
            {
                { "nProcedureId", nProcedureId }, { "nProcedureCategoryId", nProcedureCategoryId }, { "strName", strName }, { "strCode", strCode }, { "bPerformed", bPerformed }, { "strLaymansTerms", strLaymansTerms }, { "bTax", bTax }, { "bDisabled", bDisabled }, { "nConsentTemplateId", nConsentTemplateId }, { "dblFeeToPatient", dblFeeToPatient },
                { "dblExpNumHours", dblExpNumHours }, { "dblAwardPoints", dblAwardPoints }, { "dblRedeemPoints", dblRedeemPoints }, { "strGlCode", strGlCode }, { "bTax2", bTax2 }
            };
            Client.Execute("Procedures", "PUT", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("Procedures");
        }

        public void UpdateIncludeAwardPoints(int nProcedureId, bool bIncludeAwardPoints) {
            var p = new Dictionary<string, object>()
            {
                { "nProcedureId", nProcedureId }, { "bIncludeAwardPoints", bIncludeAwardPoints }
            };
            // Only this one flag travels with the id; the other procedure fields are not sent. The
            // whole Procedures cache entry is still cleared.
            Client.Execute("Procedures/UpdateIncludeAwardPoints", "PUT", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("Procedures");
        }

        public void UpdateAllowManualDescription(int nProcedureId, bool bAllowManualDescription) {
            var p = new Dictionary<string, object>()
            {
                { "nProcedureId", nProcedureId }, { "bAllowManualDescription", bAllowManualDescription }
            };
            Client.Execute("Procedures/UpdateAllowManualDescription", "PUT", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("Procedures");
        }

        /// <summary>
        /// One value is sent with the whole id list in a single request, rather than one call per
        /// id. An empty or null list is passed on unchanged.
        /// </summary>
        public void UpdateAssociatedWithCoverWell(List<int> listProcedures, bool value) {
            var p = new Dictionary<string, object>()
            {
                { "listProcedures", listProcedures }, { "value", value }
            };
            Client.Execute("Procedures/UpdateAssociatedWithCoverWell", "PUT", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("Procedures");
        }

        #endregion
    }
}
