/*
 * Declares data access for patient handouts: a list-view read, a one-row read, insert, update,
 * clinical-document linking and delete. Each tracing attribute names a parameter by string, so its
 * string must match that parameter's name exactly.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientHandouts : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataRow GetById(int nHandoutID);

        /// <summary>
        /// Insert returns a DataRow here, not an int id. It takes three dates, and bInsertTabName
        /// comes last.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientHandoutId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        DataRow Insert(int nPatientId, DateTime dtEntry, int nDocumentTemplateId, string strDocType, string strTabName, string strDescription, DateTime dtCreated, DateTime dtDocument
            , bool bInsertTabName);

        /// <summary>
        /// Update and Delete take the patient id as well as the handout id. Both ids are tied to
        /// trace values.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientHandoutId, "nHandoutID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nHandoutID, DateTime dtEntry, int nProductId);

        /// <summary>
        /// Only nHandoutID is named in the attribute. The clinical document id is passed without a
        /// trace tie.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientHandoutId, "nHandoutID")]
        void UpdateClinicalDocument(int nHandoutID, int ClinicalDocumentId);

        [TracingParameterReplace(TracingParameter.CurrentPatientHandoutId, "nHandoutID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nHandoutID);
    }
}
