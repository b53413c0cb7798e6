/*
 * Handles cached custom CPT codes with insert and update. Insert returns the new id under
 * TracingParameterSet, and Update names nCustomCPTCodeID as a string in its tracing attribute.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface ICustomCpts : IDataAccessObject, IDataAccessCacheObject
    {

        [TracingParameterSet(TracingParameter.CurrentCustomCptId)]
        int Insert(string strCustomCPT, string strLongDescription, string strFullDescription, bool bDisabled);

        [TracingParameterReplace(TracingParameter.CurrentCustomCptId, "nCustomCPTCodeID")]
        void Update(int nCustomCPTCodeID, string strCustomCPT, string strLongDescription, string strFullDescription, bool bDisabled);

    }
}
