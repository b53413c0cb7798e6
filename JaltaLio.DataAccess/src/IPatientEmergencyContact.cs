/*
 * Reads a patient's emergency contact as a single DataRow keyed by patient id.
 */
using JaltaLio.Tracing;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPatientEmergencyContact : IDataAccessObject
    {
        DataRow GetByPatientId(int nPatientId);
    }
}
