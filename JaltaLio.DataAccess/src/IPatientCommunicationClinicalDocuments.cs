/*
 * Reads the clinical documents linked to a patient communication: the last document id, or the
 * full set.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPatientCommunicationClinicalDocuments : IDataAccessObject
    {
        int GetLastClinicalDocumentIdByPatientCommunication(int nCommunicationId);

        DataSet GetByPatientCommunication(int nPatientCommunicationId);
    }
}
