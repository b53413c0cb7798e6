/*
 * Declares the coordinator data access contract. Insert takes nineteen identity, contact and
 * address fields and returns an int. Update and UpdateNotes take the same fields in the same
 * order, keyed by nCoordinatorID, and UpdateNotes adds strNotes at the end. The tracing attributes
 * find that key by the string "nCoordinatorID", so renaming the parameter without also changing
 * the attribute text breaks the link between the trace and the coordinator.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Coordinator reference list. It is cacheable, and Insert sets the coordinator audit marker.
    /// </summary>
    public interface ICoordinators : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Set is used here instead of Replace because Insert has no coordinator id parameter whose
        /// value could be named. Seventeen of the nineteen parameters are strings; only bDisabled
        /// and nCoordinatorUserId are not. A caller that swaps two neighbouring strings, such as
        /// strZip and strZip4 or strPhone and strAltWkPhone, still compiles and stores the values
        /// in the wrong fields.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentCoordinatorId)]
        int Insert
        (
            string strSuffix,
            string strTitle,
            string strFirstName,
            string strMiddle,
            string strLastName,
            string strEmail,
            string strExternalId,
            bool bDisabled,
            int nCoordinatorUserId,
            string strAddress,
            string strCity,
            string strState,
            string strZip,
            string strZip4,
            string strPhone,
            string strAltWkPhone,
            string strHomePhone,
            string strCellPhone,
            string strFax
        );

        /// <summary>
        /// Update replaces the audit marker with nCoordinatorID so the trace names the edited
        /// coordinator.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentCoordinatorId, "nCoordinatorID")]
        void Update
        (
            int nCoordinatorID,
            string strSuffix,
            string strTitle,
            string strFirstName,
            string strMiddle,
            string strLastName,
            string strEmail,
            string strExternalId,
            bool bDisabled,
            int nCoordinatorUserId,
            string strAddress,
            string strCity,
            string strState,
            string strZip,
            string strZip4,
            string strPhone,
            string strAltWkPhone,
            string strHomePhone,
            string strCellPhone,
            string strFax
        );

        /// <summary>
        /// Takes every field that Update takes, plus strNotes. Callers must resend all fields, not
        /// just the notes.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentCoordinatorId, "nCoordinatorID")]
        void UpdateNotes
        (
            int nCoordinatorID,
            string strSuffix,
            string strTitle,
            string strFirstName,
            string strMiddle,
            string strLastName,
            string strEmail,
            string strExternalId,
            bool bDisabled,
            int nCoordinatorUserId,
            string strAddress,
            string strCity,
            string strState,
            string strZip,
            string strZip4,
            string strPhone,
            string strAltWkPhone,
            string strHomePhone,
            string strCellPhone,
            string strFax,
            string strNotes
        );
    }
}
