/*
 * Defines the cached data-access contract for the chief complaint list: Insert returns an int, and
 * Update is keyed by that int and takes the same fields.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IChiefComplaints : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentChiefComplaintId)]
        int Insert(string strComplaint, string strICD9, string strSnomed, string strLOINC, int nHPITemplateId, bool bDisabled, int nDiagCodeIcdVersion);
        /// <summary>
        /// The attribute's string matches the parameter name nChiefComplaintID, so rename both
        /// together.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentChiefComplaintId,"nChiefComplaintID")]
        void Update(int nChiefComplaintID, string strComplaint, string strICD9, string strSnomed, string strLOINC, int nHPITemplateId, bool bDisabled, int nDiagCodeIcdVersion);
    }
}
