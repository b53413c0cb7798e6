/*
 * Declares inserting a data-point right, which pairs an object type and id with a data point and a
 * set of view, add, edit, delete, encounter-note and add-to-system flags.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IDataPointRights : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentDataPointRightId)]
        int Insert(
            int nObjectType,
            int nObjectId,
            int nDataPoint,
            bool bShowTABView,
            bool bAddAbility,
            bool bEditAbility,
            bool bDeleteAbility,
            bool bEncounterNotes,
            bool bAddToSystemAbility
        );
    }
}
