/*
 * Declares the data-access contract for a patient's body measurements, kept as pre-op or post-op
 * sets chosen by bPreOp. The list-view read and the last-id lookup take bPreOp, while
 * GetByPatientForListViews takes only the patient. Write members carry tracing attributes tied to
 * the patient and measurement ids.
 */
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalLipoMeasurements : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId, bool bPreOp);
        DataSet GetByPatientForListViews(int nPatientId);
        DataRow GetById(int nCLipoMeasurementID);
        int GetLastIdByPatientId(int nPatientId, bool bPreOp);

        /// <summary>
        /// Insert and Update take twenty double measurements in one fixed order, with strComments
        /// between the eighteenth and the two percentages. Thigh, knee and arm run right then left,
        /// but calf and ankle run left then right, and because all are double a misplaced argument
        /// compiles.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalLipoMeasurementId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, bool bPreOp, System.DateTime dtEntry, double dLowerAb, double dWaist, double dUpperAb, double dRightThigh, double dLeftThigh, double dRightKnee, double dLeftKnee, double dRightArm, double dLeftArm, double dWeight, double dBreast, double dChest, double dHip, double dLeftCalf, double dRightCalf, double dLeftAnkle, double dRightAnkle, double dUmbilical, string strComments, double dpercentoffat, double dpercentofwater);

        /// <summary>
        /// Update adds nCLipoMeasurementID at the front; the rest, including bPreOp, follows
        /// Insert's order, so a change to one list must be copied to the other.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalLipoMeasurementId, "nCLipoMeasurementID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nCLipoMeasurementID, int nPatientId, bool bPreOp, System.DateTime dtEntry, double dLowerAb, double dWaist, double dUpperAb, double dRightThigh, double dLeftThigh, double dRightKnee, double dLeftKnee, double dRightArm, double dLeftArm, double dWeight, double dBreast, double dChest, double dHip, double dLeftCalf, double dRightCalf, double dLeftAnkle, double dRightAnkle, double dUmbilical, string strComments, double dpercentoffat, double dpercentofwater);

        [TracingParameterReplace(TracingParameter.CurrentClinicalLipoMeasurementId, "nCLipoMeasurementID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCLipoMeasurementID);
    }
}
