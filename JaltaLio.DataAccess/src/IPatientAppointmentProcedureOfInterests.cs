/*
 * Declares procedures of interest per patient appointment: read them, get the linked treatment
 * plan id, and insert one with its category and plan.
 */
namespace JaltaLio.DataAccess
{
    public interface IPatientAppointmentProcedureOfInterests : IDataAccessObject
    {
        System.Data.DataSet GetByPatientApptId(int nPatientAppointmentId);
        int GetPatientTreatmentPlanIdByPatientApptId(int nPatientAppointmentId);
        int InsertInfo(int nPatientAppointmentId, int nProcedureCategoryId, int nPatientTreatmentPlanId);
    }
}
