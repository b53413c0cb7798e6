/*
 * Declares inserting and updating facial types, each made of a label and a disabled flag.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IFacialTypes : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentFacialTypeId)]
        int Insert(
            string strLabel,
            bool bDisabled
        );
        /// <summary>
        /// Update takes the id first and names it by string in its attribute.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentFacialTypeId, "nFacialTypeId")]
        void Update(
            int nFacialTypeId,
            string strLabel,
            bool bDisabled
        );
    }
}
