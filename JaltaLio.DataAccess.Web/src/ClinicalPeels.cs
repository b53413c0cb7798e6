/*
 * Reads and writes a patient's peel entries through the inherited Client. GetByPatientForListView
 * returns one patient's DataSet and GetById returns a single DataRow. Insert, Update and Delete
 * send POST, PUT and DELETE to the same ClinicalPeels route, each with a dictionary keyed by its
 * parameter names.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalPeels : DataAccessObject, IClinicalPeels
    {
        #region GETS
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
            };
            return this.Client.GetDataSet("ClinicalPeels/GetByPatientForListView", "GET", args);
        }

        public DataRow GetById(int nCPeelID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCPeelID", nCPeelID },
            };
            return this.Client.GetDataRow("ClinicalPeels", "GET", args);
        }
        #endregion

        #region INSERT UPDATE DELETE
        /// <summary>
        /// Returns the int the client yields for the POST. Update and Delete return nothing.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, string strProducts, string strComments)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "strProducts", strProducts },
                { "strComments", strComments },
            };
            return this.Client.Execute<int>("ClinicalPeels", "POST", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// The peel id comes second here, after the patient id. A call written from Insert's
        /// argument order needs the id inserted in that slot.
        /// </summary>
        public void Update(int nPatientId, int nCPeelID, DateTime dtEntry, string strProducts, string strComments)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCPeelID", nCPeelID },
                { "dtEntry", dtEntry },
                { "strProducts", strProducts },
                { "strComments", strComments },
            };
            this.Client.Execute("ClinicalPeels", "PUT", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Both the patient id and the peel id are sent, so a caller holding only the peel id
        /// cannot delete with this method.
        /// </summary>
        public void Delete(int nPatientId, int nCPeelID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCPeelID", nCPeelID },
            };
            this.Client.Execute("ClinicalPeels", "DELETE", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }
        #endregion
    }
}
