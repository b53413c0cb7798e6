/*
 * Handles cached custom ICD9 codes with insert and update. Insert returns the new id under
 * TracingParameterSet, and Update names nCustomICD9CodeID as a string in its tracing attribute.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface ICustomICD9s : IDataAccessObject, IDataAccessCacheObject
    {

        [TracingParameterSet(TracingParameter.CurrentCustomICD9Id)]
        int Insert(string strCustomICD9, string strLongDescription, string strFullDescription, bool bDisabled);

        [TracingParameterReplace(TracingParameter.CurrentCustomICD9Id, "nCustomICD9CodeID")]
        void Update(int nCustomICD9CodeID, string strCustomCPT, string strLongDescription, string strFullDescription, bool bDisabled);

    }
}
