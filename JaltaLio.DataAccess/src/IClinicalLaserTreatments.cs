/*
 * Declares the data-access contract for a patient's laser treatment records, whose id
 * nCLaserTreatmentID scopes IClinicalLaserTreatmentAreas. It offers list and combo reads, a row
 * read, the last id per patient and a storage id, full insert and update, two small updates keyed
 * by record id alone, and delete.
 */
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalLaserTreatments : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataSet GetByPatientForComboBox(int nPatientId);
        DataRow GetById(int nCLaserTreatmentID);
        int GetLastIdByPatientId(int nPatientId);
        int GetStorageIdById(int nCLaserTreatmentID);

        /// <summary>
        /// Insert ends with nImageId, which Update lacks; the nine strings between dtEntry and
        /// nImageId keep the same order in Update.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalLaserTreatmentId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, System.DateTime dtEntry, string strTech, string strTreatmentType, string strTattoos, string strPermMakeup, string strSkinType, string strSkinTypeLevel, string strCosmeticsRemoved, string strPhotosTaken, string strComments, int nImageId);

        [TracingParameterReplace(TracingParameter.CurrentClinicalLaserTreatmentId, "nCLaserTreatmentID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nCLaserTreatmentID, System.DateTime dtEntry, string strTech, string strTreatmentType, string strTattoos, string strPermMakeup, string strSkinType, string strSkinTypeLevel, string strCosmeticsRemoved, string strPhotosTaken, string strComments);
        /// <summary>
        /// UpdateNotResize and UpdateLastToolUsed mirror the members of the same names on
        /// IClinicalInjectables and take no patient id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalLaserTreatmentId, "nCLaserTreatmentID")]
        void UpdateNotResize(int nCLaserTreatmentID);
        [TracingParameterReplace(TracingParameter.CurrentClinicalLaserTreatmentId, "nCLaserTreatmentID")]
        void UpdateLastToolUsed(int nCLaserTreatmentID, int nLastToolUsed);
        
        [TracingParameterReplace(TracingParameter.CurrentClinicalLaserTreatmentId, "nCLaserTreatmentID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCLaserTreatmentID);
    }
}
