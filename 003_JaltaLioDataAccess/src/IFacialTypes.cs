using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Facial type labels, retired by disabling them.
    /// </summary>
    public interface IFacialTypes : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// The returned id is traced as FacialTypeId.
        /// </summary>
        [TracingParameterSet(TracingParameter.FacialTypeId)]
        int Insert(
            string strLabel,
            bool bDisabled
        );
        [TracingParameterReplace(TracingParameter.FacialTypeId, "nFacialTypeId")]
        void Update(
            int nFacialTypeId,
            string strLabel,
            bool bDisabled
        );
    }
}
