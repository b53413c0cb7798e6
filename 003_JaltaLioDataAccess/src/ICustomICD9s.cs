using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Custom ICD9 codes. Inserts set the audit marker, while updates replace it with the code
    /// record id.
    /// </summary>
    public interface ICustomICD9s : IDataAccessObject, IDataAccessCacheObject
    {

        [TracingParameterSet(TracingParameter.AUDIT_CCUSTOMICD9)]
        int Insert(string strCustomICD9, string strLongDescription, string strFullDescription, bool bDisabled);

        [TracingParameterReplace(TracingParameter.AUDIT_CCUSTOMICD9, "nCustomICD9CodeID")]
        void Update(int nCustomICD9CodeID, string strCustomCPT, string strLongDescription, string strFullDescription, bool bDisabled);

    }
}
