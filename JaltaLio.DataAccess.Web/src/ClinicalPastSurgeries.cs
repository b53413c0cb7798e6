/*
 * Wraps the server calls for a patient's past surgery records through the Client inherited from
 * DataAccessObject. Each method packs its arguments into a dictionary keyed by its parameter names
 * and hands it to the client with a route and a verb. Reads come back as a DataSet for a whole
 * patient or a DataRow for one record. Writes go through Execute with the
 * INSERT_OR_UPDATE_OR_DELETE type. The class keeps no state of its own, so its methods can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalPastSurgeries : DataAccessObject, IClinicalPastSurgeries
    {
        #region GETS
        /// <summary>
        /// GetByPatientForListView and GetByPatientId take the same single patient id but use
        /// different routes, so the rows and columns that come back are chosen by the route, not by
        /// this code.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalPastSurgeries/GetByPatientForListView", "GET", args);
        }

        /// <summary>
        /// The bare ClinicalPastSurgeries route is used with GET, POST, PUT and DELETE, so only the
        /// verb string tells the client which operation is meant.
        /// </summary>
        public DataRow GetById(int nPastSurgeryId)
        {
            // Collection initializers call Add, so a repeated key in any of these dictionaries
            // throws ArgumentException at run time instead of overwriting the earlier value.
            var args = new Dictionary<string, dynamic>
            {
                { "nPastSurgeryId", nPastSurgeryId }
            };
            return this.Client.GetDataRow("ClinicalPastSurgeries", "GET", args);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalPastSurgeries/GetByPatientId", "GET", args);
        }
        #endregion

        #region INSERT UPDATE DELETE
        /// <summary>
        /// All fifteen values are sent on every insert. The start and end DateTime values cannot be
        /// null, so a caller always passes some date for both.
        /// </summary>
        public int Insert(int nPatientId, string strType, bool bMultiCare, string strName, string strAddress, string strCity, string strState,
            string strZipCode, string strOther, string strPhone, string strFax, DateTime dtStart, DateTime dtEnd, string strReason, string strComment)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "strType", strType },
                { "bMultiCare", bMultiCare },
                { "strName", strName },
                { "strAddress", strAddress },
                { "strCity", strCity },
                { "strState", strState },
                { "strZipCode", strZipCode },
                { "strOther", strOther },
                { "strPhone", strPhone },
                { "strFax", strFax },
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strReason", strReason },
                { "strComment", strComment }
            };
            // Execute<int> hands the client's int result back to the caller. The void writes below
            // return nothing.
            return this.Client.Execute<int>("ClinicalPastSurgeries", "POST", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Takes Insert's fields in Insert's order with the surgery id appended last, so an Insert
        /// argument list needs only the id added at the end.
        /// </summary>
        public void Update(int nPatientId, string strType, bool bMultiCare, string strName, string strAddress, string strCity, string strState, string strZipCode,
            string strOther, string strPhone, string strFax, DateTime dtStart, DateTime dtEnd, string strReason, string strComment, int nPastSurgeryId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "strType", strType },
                { "bMultiCare", bMultiCare },
                { "strName", strName },
                { "strAddress", strAddress },
                { "strCity", strCity },
                { "strState", strState },
                { "strZipCode", strZipCode },
                { "strOther", strOther },
                { "strPhone", strPhone },
                { "strFax", strFax },
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strReason", strReason },
                { "strComment", strComment },
                { "nPastSurgeryId", nPastSurgeryId },
            };
            this.Client.Execute("ClinicalPastSurgeries", "PUT", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Sends the surgery id and one date under the key dt. Which stored date that value is
        /// applied to is decided by the UpdateDates route.
        /// </summary>
        public void UpdateDates(int nPastSurgeryId, DateTime dt)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPastSurgeryId", nPastSurgeryId },
                { "dt", dt }
            };
            this.Client.Execute("ClinicalPastSurgeries/UpdateDates", "PUT", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// The patient id is sent alongside the surgery id, so callers must supply both.
        /// </summary>
        public void Delete(int nPatientId, int nPastSurgeryId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nPastSurgeryId", nPastSurgeryId },
            };
            this.Client.Execute("ClinicalPastSurgeries", "DELETE", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }
        #endregion
    }
}
