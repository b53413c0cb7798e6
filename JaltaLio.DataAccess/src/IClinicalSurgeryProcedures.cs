using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{	
    /// <summary>
    /// Summary description for IClinicalSurgeryProcedures.
    /// </summary>
    public interface IClinicalSurgeryProcedures : IDataAccessObject
    { 
        #region Methods and Functions
            
        /// <summary>
        /// Gets the procedures linked to one clinical surgery. Delete takes only the surgery key
        /// and clears every link, so updating the set is Delete then Insert for each procedure.
        /// </summary>
        DataSet Get( int nCSurgeryID );

        /// <summary>
        /// Inserts a new clinical procedure to a surgery.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalSurgeryProcedureId )]
        int Insert
        (
            int nCSurgeryID,
            int nCProcedureID
        );

        /// <summary>
        /// Deletes a clinical surgery's procedures.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalSurgerieId, "nCSurgeryID" )]
        void Delete
        (
            int nCSurgeryID
        );

        #endregion
    }
}
