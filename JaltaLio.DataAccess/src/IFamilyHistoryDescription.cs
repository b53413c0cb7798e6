/*
 * Declares family history descriptions, each with a label, a disabled flag, a SNOMED code and a
 * sync flag. It covers insert, two update forms, delete, and lookups between id and description.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IFamilyHistoryDescription : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentFamilyHistoryDescriptionId)]
        int Insert(
            string strDescription,
            bool bDisabled,
            string strSnomed,
            bool bSyncToMPN
        );
        /// <summary>
        /// The parameter names are lower case here, and the attribute string matches that spelling.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentFamilyHistoryDescriptionId, "nfamilyhistorydescriptionid")]
        void Update(
            int nfamilyhistorydescriptionid,
            string strlabel,
            bool bDisabled,
            string strSnomed,
            bool bSyncToMPN
        );
        [TracingParameterReplace(TracingParameter.CurrentFamilyHistoryDescriptionId, "nFamilyHistoryDescriptionId")]
        void Delete(
            int nFamilyHistoryDescriptionId
        );
        DataRow GetById(int id);
        bool ExistsById(int id);
        string GetDescriptionById(int id);
        int GetIdByDescription(string strDescription);
        /// <summary>
        /// This Update overload leaves out strSnomed. The two overloads differ only by that string,
        /// so a call with four arguments picks this one.
        /// </summary>
        void Update(int nfamilyhistorydescriptionid, string strlabel, bool bDisabled, bool bSyncToMPN);
        /// <summary>
        /// Has the same string-to-int shape as GetIdByDescription.
        /// </summary>
        int GetFamilyHistoryDescriptionIdByDescription(string strDescription);
    }
}
