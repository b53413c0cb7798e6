/*
 * Serves a patient's chief complaint records, including pathology details, HPI text and ROS text,
 * through Client. Reads return DataSets for lists, combo boxes and filtered views, DataRows for
 * single records, and Int32 scalars for counts and ID lookups. Writes use POST, PUT and DELETE.
 * Insert and Update carry the full record, while UpdateHPI, UpdateROS and UpdatePathologyInfo each
 * change one group of fields through their own route.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Each method builds a fresh dictionary per call, so instances hold no per-request state and
    /// the object adds no ordering rules between calls.
    /// </summary>
    public class ClinicalChiefComplaints : DataAccessObject, IClinicalChiefComplaints
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId}
            };
            var result = Client.GetDataSet("ClinicalChiefComplaints/GetByPatientForListView", "GET", parameters);
            return result;
        }

        /// <summary>
        /// strType is optional and forwarded as given; GetPathologyInfoByPatientId takes the same
        /// pair of arguments on its own route.
        /// </summary>
        public DataSet GetInfoByPatientId(int nPatientId, string strType = "")
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"strType", strType}
            };
            var result = Client.GetDataSet("ClinicalChiefComplaints/GetInfoByPatientId", "GET", parameters);
            return result;
        }

        /// <summary>
        /// Sends the same single-argument request as GetByPatientForListView, on a combo-box route.
        /// </summary>
        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId}
            };
            var result = Client.GetDataSet("ClinicalChiefComplaints/GetByPatientForComboBox", "GET", parameters);
            return result;
        }

        public DataSet GetPathologyInfoByPatientId(int nPatientId, string strType = "")
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"strType", strType}
            };
            var result = Client.GetDataSet("ClinicalChiefComplaints/GetPathologyInfoByPatientId", "GET", parameters);
            return result;
        }

        /// <summary>
        /// GetInfoById and GetById both send nCChiefComplaintID: GetInfoById uses the GetInfoById
        /// suffix, while GetById uses GET on the bare route.
        /// </summary>
        public DataRow GetInfoById(int nCChiefComplaintID)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nCChiefComplaintID", nCChiefComplaintID}
            };
            var result = Client.GetDataRow("ClinicalChiefComplaints/GetInfoById", "GET", parameters);
            return result;
        }

        public DataRow GetById(int nCChiefComplaintID)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nCChiefComplaintID", nCChiefComplaintID}
            };
            var result = Client.GetDataRow("ClinicalChiefComplaints", "GET", parameters);
            return result;
        }

        /// <summary>
        /// Execute&lt;Int32&gt; with ExecuteScalar also serves reads, not only inserts: this count
        /// is fetched with GET and returned as Int32.
        /// </summary>
        public Int32 GetCountSpecimenByPatientId(int nPatientId, DateTime dtEntryDate)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"dtEntryDate", dtEntryDate}
            };
            var result = Client.Execute<Int32>("ClinicalChiefComplaints/GetCountSpecimenByPatientId", "GET", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        /// <summary>
        /// nCChiefComplaintID, the record ID sent here, is separate from the nChiefComplaintId
        /// field that Insert and Update carry; this call returns the scalar reply as Int32.
        /// </summary>
        public Int32 GetChiefComplaintIdById(int nCChiefComplaintID)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nCChiefComplaintID", nCChiefComplaintID}
            };
            var result = Client.Execute<Int32>("ClinicalChiefComplaints/GetChiefComplaintIdById", "GET", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        /// <summary>
        /// Filters by patient and entry date, the same pair that GetCountSpecimenByPatientId sends.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, DateTime dtEntryDate)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"dtEntryDate", dtEntryDate}
            };
            var result = Client.GetDataSet("ClinicalChiefComplaints/GetByPatientId", "GET", parameters);
            return result;
        }

        /// <summary>
        /// Keyed by a pathology ID rather than a complaint ID, and returns one DataRow.
        /// </summary>
        public DataRow GetPathologyByPathologyId(int nClinicalPathologyId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nClinicalPathologyId", nClinicalPathologyId}
            };
            var result = Client.GetDataRow("ClinicalChiefComplaints/GetPathologyByPathologyId", "GET", parameters);
            return result;
        }

        /// <summary>
        /// Creates a complaint and its pathology fields in one POST to the bare route. dtPathology
        /// is a DateTime value and cannot be null, so callers without a pathology date still send
        /// some date, such as DateTime.MinValue.
        /// </summary>
        public Int32 Insert(int nPatientId, DateTime dtEntry, int nChiefComplaintId, string strComments, int nChiefComplaintSizeId, int nChiefComplaintLocationId, DateTime dtPathology, int nPathologyTypeId, string strPathologyComments, int nPathologySiteId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"dtEntry", dtEntry},
                    {"nChiefComplaintId", nChiefComplaintId},
                    {"strComments", strComments},
                    {"nChiefComplaintSizeId", nChiefComplaintSizeId},
                    {"nChiefComplaintLocationId", nChiefComplaintLocationId},
                    {"dtPathology", dtPathology},
                    {"nPathologyTypeId", nPathologyTypeId},
                    {"strPathologyComments", strPathologyComments},
                    {"nPathologySiteId", nPathologySiteId}
            };
            var result = Client.Execute<Int32>("ClinicalChiefComplaints", "POST", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        /// <summary>
        /// Takes both nCChiefComplaintID, the record to change, and nChiefComplaintId, a field of
        /// that record; both are int, so swapping them still compiles.
        /// </summary>
        public void Update(int nPatientId, int nCChiefComplaintID, DateTime dtEntry, int nChiefComplaintId, string strComments, int nChiefComplaintSizeId, int nChiefComplaintLocationId, DateTime dtPathology, int nPathologyTypeId, string strPathologyComments, int nPathologySiteId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nCChiefComplaintID", nCChiefComplaintID},
                    {"dtEntry", dtEntry},
                    {"nChiefComplaintId", nChiefComplaintId},
                    {"strComments", strComments},
                    {"nChiefComplaintSizeId", nChiefComplaintSizeId},
                    {"nChiefComplaintLocationId", nChiefComplaintLocationId},
                    {"dtPathology", dtPathology},
                    {"nPathologyTypeId", nPathologyTypeId},
                    {"strPathologyComments", strPathologyComments},
                    {"nPathologySiteId", nPathologySiteId}
            };
            Client.Execute("ClinicalChiefComplaints", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// Sends plain and RTF versions of the HPI text side by side; nothing here checks that they
        /// match or that bHasHPI agrees with the text.
        /// </summary>
        public void UpdateHPI(int nPatientId, int nCChiefComplaintID, int nHPITemplateId, bool bHasHPI, string strHPIText, string strHpiTextRtf)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nCChiefComplaintID", nCChiefComplaintID},
                    {"nHPITemplateId", nHPITemplateId},
                    {"bHasHPI", bHasHPI},
                    {"strHPIText", strHPIText},
                    {"strHpiTextRtf", strHpiTextRtf}
            };
            Client.Execute("ClinicalChiefComplaints/UpdateHPI", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// The ROS counterpart of UpdateHPI, without a template ID.
        /// </summary>
        public void UpdateROS(int nPatientId, int nCChiefComplaintID, bool bHasROS, string strROSText, string strROSTextRtf)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nCChiefComplaintID", nCChiefComplaintID},
                    {"bHasROS", bHasROS},
                    {"strROSText", strROSText},
                    {"strROSTextRtf", strROSTextRtf}
            };
            Client.Execute("ClinicalChiefComplaints/UpdateROS", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// The size and location keys are lowercase, and the location key has no n prefix; they are
        /// sent verbatim, so keep them as written, since that spelling is what the service
        /// receives.
        /// </summary>
        public void UpdatePathologyInfo(int nPatientId, int nCChiefComplaintID, int nchiefcomplaintsizeid, int chiefcomplaintlocationid, DateTime dtPathology, int nPathologyTypeId, string strPathologyComments, int nPathologySiteId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nCChiefComplaintID", nCChiefComplaintID},
                    {"nchiefcomplaintsizeid", nchiefcomplaintsizeid},
                    {"chiefcomplaintlocationid", chiefcomplaintlocationid},
                    {"dtPathology", dtPathology},
                    {"nPathologyTypeId", nPathologyTypeId},
                    {"strPathologyComments", strPathologyComments},
                    {"nPathologySiteId", nPathologySiteId}
            };
            Client.Execute("ClinicalChiefComplaints/UpdatePathologyInfo", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// Deletes by complaint record ID, with the patient ID sent alongside.
        /// </summary>
        public void Delete(int nPatientId, int nCChiefComplaintID)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nCChiefComplaintID", nCChiefComplaintID}
            };
            Client.Execute("ClinicalChiefComplaints", "DELETE", parameters, WebExecuteType.ExecuteScalar);
        }
    }
}
