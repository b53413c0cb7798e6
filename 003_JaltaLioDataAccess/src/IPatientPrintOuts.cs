using JaltaLio.Tracing;
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientPrintOuts : IDataAccessObject
    //! \endcond
    {
        /// <summary>
        /// The returned id becomes the traced printout, tied to the patient.
        /// </summary>
        [TracingParameterSet(TracingParameter.PrintOuts)]
        [TracingParameterReplace(TracingParameter.Patient, "nPatientId")]
        int Insert(int nPatientId, int nDocumentTemplateId, int nTemplateType, int nRelatedObjectId);

        /// <summary>
        /// Both the printout and its patient are traced for the audit entry.
        /// </summary>
        [TracingParameterReplace(TracingParameter.PrintOuts, "nPrintOutId")]
        [TracingParameterReplace(TracingParameter.Patient, "nPatientId")]
        void Delete(int nPatientId, int nPrintOutId);

        DataRow GetById(int nPrintoutId);

        DataSet GetByPatientForListView(int nPatientId);
    }
}
