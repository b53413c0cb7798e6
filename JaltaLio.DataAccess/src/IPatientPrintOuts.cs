/*
 * Declares the data access for patient print-outs. Insert records a template, template type and
 * related object and returns an int. Delete and two reads complete the set.
 */
using JaltaLio.Tracing;
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientPrintOuts : IDataAccessObject
    //! \endcond
    {
        [TracingParameterSet(TracingParameter.CurrentPatientPrintOutId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, int nDocumentTemplateId, int nTemplateType, int nRelatedObjectId);

        /// <summary>
        /// Delete takes the patient id first and the print-out id second.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientPrintOutId, "nPrintOutId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nPrintOutId);

        DataRow GetById(int nPrintoutId);

        DataSet GetByPatientForListView(int nPatientId);
    }
}
