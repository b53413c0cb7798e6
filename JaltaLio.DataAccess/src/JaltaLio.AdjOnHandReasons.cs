/*
 * Declares inserting and updating adjust-on-hand reasons with invoicing, adjustments and disabled
 * flags. Update selects by nAdjOnHandID, which its tracing attribute also names.
 */
namespace JaltaLio.DataAccess
{
    using JaltaLio.Tracing;

    public interface IAdjOnHandReasons : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentAdjOnHandReasonId)]
        int Insert(string strReason, bool bInvoicing, bool bAdjustments, bool bDisabled);

        [TracingParameterReplace(TracingParameter.CurrentAdjOnHandReasonId, "nAdjOnHandID")]
        void Update(int nAdjOnHandID, string strDescription, bool bInvoicing, bool bAdjustments, bool bDisabled);
    }
}
