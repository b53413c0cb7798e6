using System;
using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{	
    /// <summary>
    /// Summary description for IClinicalPeels.
    /// </summary>
    public interface IClinicalPeels : IDataAccessObject
    { 
        #region Methods and Functions

        /// <summary>
        /// Gets the information of the clinical peels 
        /// by a patient key identifier, to be uses in the 
        /// list view
        /// </summary>
        DataSet GetByPatientForListView( int nPatientId );

        /// <summary>
        /// Gets a specific clinical peel by the key identifier.
        /// </summary>
        DataRow GetById( int nCPeelID );

        /// <summary>
        /// Inserts a new clinical peel to a patient.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalPeelId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int Insert
        (
            int nPatientId,
            DateTime dtEntry,
            string strProducts,
            string strComments
        );

        /// <summary>
        /// Updates the information of a patient peel.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalPeelId, "nCPeelID" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void Update
        (
            int nPatientId,
            int nCPeelID,
            DateTime dtEntry,
            string strProducts,
            string strComments
        );

        /// <summary>
        /// Deletes a clinical peel.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalPeelId, "nCPeelID" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void Delete
        (
            int nPatientId, 
            int nCPeelID
        );

        #endregion
    }
}
