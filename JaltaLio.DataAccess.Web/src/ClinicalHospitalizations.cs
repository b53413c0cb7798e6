/*
 * Wraps web calls for a patient's hospitalization records. Every method fills a dictionary of
 * named arguments and hands it to Client with a resource path and verb string. Reads return
 * DataSets, for the list view or a per-patient query with an order flag, and one DataRow by id.
 * Insert, Update and Delete share the ClinicalHospitalizations path, using POST, PUT and DELETE.
 * UpdateStartDate changes only the start date through its own sub-path. No state is shared between
 * calls.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalHospitalizations : DataAccessObject, IClinicalHospitalizations
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId}
            };

            var result = Client.GetDataSet("ClinicalHospitalizations/GetByPatientForListView", "GET", parameters);
            return result;
        }

        /// <summary>
        /// bOrderByDesc defaults to true. So GetByPatientId(42) sends nPatientId = 42 and
        /// bOrderByDesc = true, and a caller must pass false explicitly to send false.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, bool bOrderByDesc = true)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"bOrderByDesc", bOrderByDesc}
            };

            var result = Client.GetDataSet("ClinicalHospitalizations/GetByPatientId", "GET", parameters);
            return result;
        }

        public DataRow GetById(int nHospitalizationId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nHospitalizationId", nHospitalizationId}
            };

            var result = Client.GetDataRow("ClinicalHospitalizations", "GET", parameters);
            return result;
        }

        public int Insert(int nPatientId, string strType, bool bMultiCare, string strName, string strAddress, string strCity, string strState, string strZipCode, string strOther, string strPhone, string strFax, DateTime dtStart, DateTime dtEnd, string strReason, string strComment)
        {
            // dtStart and dtEnd are DateTime values and cannot be null. Every insert therefore
            // sends some end date, even when the caller has none to give.
            var parameters = new Dictionary<string, object>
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

            var result = Client.Execute<int>("ClinicalHospitalizations", "POST", parameters, WebExecuteType.Data);
            return result;
        }

        /// <summary>
        /// Update takes the same fields as Insert, with nHospitalizationId added as the last
        /// positional parameter after strComment. A caller that puts the id first will shift every
        /// argument.
        /// </summary>
        public void Update(int nPatientId, string strType, bool bMultiCare, string strName, string strAddress, string strCity, string strState, string strZipCode, string strOther, string strPhone, string strFax, DateTime dtStart, DateTime dtEnd, string strReason, string strComment, int nHospitalizationId)
        {
            var parameters = new Dictionary<string, object>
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
                { "nHospitalizationId", nHospitalizationId },
            };

            Client.Execute("ClinicalHospitalizations", "PUT", parameters, WebExecuteType.Data);
        }

        /// <summary>
        /// The start-date update sends its date under dtStartDate, a key that the full Update does
        /// not use; there the same date goes under dtStart.
        /// </summary>
        public void UpdateStartDate(int nHospitalizationId, DateTime dtStartDate)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nHospitalizationId", nHospitalizationId},
                {"dtStartDate", dtStartDate}
            };

            Client.Execute("ClinicalHospitalizations/UpdateStartDate", "PUT", parameters, WebExecuteType.Data);
        }

        public void Delete(int nPatientId, int nHospitalizationId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nHospitalizationId", nHospitalizationId}
            };

            // Delete sends both the patient id and the record id. Execute's result is not used, so
            // failure is seen here only if Client throws.
            Client.Execute("ClinicalHospitalizations", "DELETE", parameters, WebExecuteType.Data);
        }
    }
}
