/*
 * Declares the data-access contract for treated areas within one laser treatment of a patient.
 * Both reads and every write are scoped by nCLaserTreatmentID as well as the patient id, except
 * GetById and Delete, which key on the area id.
 */
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalLaserTreatmentAreas : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId, int nCLaserTreatmentID);
        DataSet GetByPatientId(int nPatientId, int nCLaserTreatmentID);
        DataRow GetById(int nCLaserTreatmentAreaID);

        /// <summary>
        /// The fields mix types: strTreatmentNumber, strJcm2, strMSec, strHtz and strSpotSize are
        /// strings, nSpots and nDiscomfortLevel are int, and dPulse is double. Update repeats them
        /// in this order after its three ids.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalLaserTreatmentAreaId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, int nCLaserTreatmentID, string strArea, string strTreatmentNumber, string strJcm2, string strMSec, string strHtz, int nSpots, string strSpotSize, double dPulse, string strEyeWearWorn, string strErythema, int nDiscomfortLevel, string strComments, string strFollowUp, bool bComplications);

        [TracingParameterReplace(TracingParameter.CurrentClinicalLaserTreatmentAreaId, "nCLaserTreatmentAreaID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nCLaserTreatmentAreaID, int nPatientId, int nCLaserTreatmentID, string strArea, string strTreatmentNumber, string strJcm2, string strMSec, string strHtz, int nSpots, string strSpotSize, double dPulse, string strEyeWearWorn, string strErythema, int nDiscomfortLevel, string strComments, string strFollowUp, bool bComplications);

        [TracingParameterReplace(TracingParameter.CurrentClinicalLaserTreatmentAreaId, "nCLaserTreatmentAreaID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCLaserTreatmentAreaID);
    }
}
