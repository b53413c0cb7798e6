using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{	
    /// <summary>
    /// Summary description for IClinicalSurgeryDiagnosis.
    /// </summary>
    public interface IClinicalSurgeryDiagnosis : IDataAccessObject
    { 
        #region Methods and Functions
            
        /// <summary>
        /// Gets the diagnoses linked to one clinical surgery. Delete removes them by surgery key
        /// alone, so replacing the set means Delete followed by one Insert per diagnosis.
        /// </summary>
        DataSet Get( int nCSurgeryID );

        /// <summary>
        /// Inserts a new clinicaldiagnosis to a surgery.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalSurgeryDiagnosiId )]
        int Insert
        (
            int nCSurgeryID,
            int nCDiagnosisID
        );

        /// <summary>
        /// Deletes a clinical surgery's diagnosis.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalSurgerieId, "nCSurgeryID" )]
        void Delete
        (
            int nCSurgeryID
        );

        #endregion
    }
}
