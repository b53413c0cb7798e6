/*
 * Defines the data-access contract for tags on a clinical document. Each tag holds a name with a
 * string, a double and a DateTime value. Tags are read, copied between documents, or deleted by
 * document id.
 */
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalDocumentTags : IDataAccessObject
    {
        /// <summary>
        /// All three value forms are required parameters with no defaults.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalDocumentTagId)]
        int Insert(int nClinicalDocumentId, string Tag, string Value, double NumericValue, DateTime DateValue);
        DataSet GetByClinicalDocumentId(int nClinicalDocumentId);
        /// <summary>
        /// Returns only tag strings as a List, while GetByClinicalDocumentId returns full rows as a
        /// DataSet.
        /// </summary>
        List<string> GetTagByClinicalDocumentId(int nClinicalDocumentId);

        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentTagId, "nClinicalDocumentIdFrom")]
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentTagId, "nClinicalDocumentIdTo")]
        void Copy(int nClinicalDocumentIdFrom, int nClinicalDocumentIdTo);

        /// <summary>
        /// Takes a document id and no tag id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentTagId, "nClinicalDocumentId")]
        void Delete(int nClinicalDocumentId);
    }
}
