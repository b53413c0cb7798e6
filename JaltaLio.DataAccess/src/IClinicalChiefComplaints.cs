/*
 * Defines the data-access contract for chief complaints recorded against a patient, with pathology
 * details, HPI text and ROS text on the same record. Insert returns the record id, which later
 * calls pass as nCChiefComplaintID. Update replaces all core and pathology fields, while
 * UpdateHPI, UpdateROS and UpdatePathologyInfo each take only one part of that record. Reads
 * return DataSets by patient, optionally narrowed by a type string or entry date, or a DataRow by
 * record or pathology id.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalChiefComplaints : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        /// <summary>
        /// strType defaults to an empty string; GetPathologyInfoByPatientId uses the same default.
        /// </summary>
        DataSet GetInfoByPatientId(int nPatientId, string strType = "");
        DataSet GetByPatientForComboBox(int nPatientId);
        DataRow GetInfoById(int nCChiefComplaintID);
        DataRow GetById(int nCChiefComplaintID);
        DataSet GetByPatientId(int nPatientId, DateTime dtEntryDate);
        DataSet GetPathologyInfoByPatientId(int nPatientId, string strType = "");
        DataRow GetPathologyByPathologyId(int nClinicalPathologyId);
        /// <summary>
        /// Returns a count rather than rows, for one patient and entry date.
        /// </summary>
        int GetCountSpecimenByPatientId(int nPatientId, DateTime dtEntryDate);
        /// <summary>
        /// Takes the record id and returns an int. Keep nCChiefComplaintID and nChiefComplaintId
        /// apart, because both appear in Update.
        /// </summary>
        int GetChiefComplaintIdById(int nCChiefComplaintID);

        /// <summary>
        /// Takes the core and pathology fields together, so one call creates the record with its
        /// pathology date, type, site and comments. HPI and ROS text have no parameters here and go
        /// through UpdateHPI and UpdateROS.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalChiefComplaintId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, DateTime dtEntry, int nChiefComplaintId, string strComments ,int nChiefComplaintSizeId,int nChiefComplaintLocationId ,DateTime dtPathology, int nPathologyTypeId, string strPathologyComments, int nPathologySiteId);

        [TracingParameterReplace(TracingParameter.CurrentClinicalChiefComplaintId, "nCChiefComplaintID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nCChiefComplaintID, DateTime dtEntry, int nChiefComplaintId, string strComments, int nChiefComplaintSizeId, int nChiefComplaintLocationId, DateTime dtPathology, int nPathologyTypeId, string strPathologyComments, int nPathologySiteId);

        /// <summary>
        /// Takes the HPI text both plain and as RTF, so the two forms are passed together in one
        /// call.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalChiefComplaintId, "nCChiefComplaintID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateHPI(int nPatientId, int nCChiefComplaintID, int nHPITemplateId, bool bHasHPI, string strHPIText, string strHpiTextRtf);

        [TracingParameterReplace(TracingParameter.CurrentClinicalChiefComplaintId, "nCChiefComplaintID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateROS(int nPatientId, int nCChiefComplaintID, bool bHasROS, string strROSText, string strROSTextRtf);

        /// <summary>
        /// Takes size, location and pathology fields, with no complaint id or comments.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalChiefComplaintId, "nCChiefComplaintID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdatePathologyInfo(int nPatientId, int nCChiefComplaintID, int nchiefcomplaintsizeid, int chiefcomplaintlocationid, DateTime dtPathology, int nPathologyTypeId, string strPathologyComments, int nPathologySiteId);

        [TracingParameterReplace(TracingParameter.CurrentClinicalChiefComplaintId, "nCChiefComplaintID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCChiefComplaintID);
    }
}
