using System;
using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Summary description for IClinicalSurgeries.
    /// </summary>
    public interface IClinicalSurgeries : IDataAccessObject
    {
        #region Methods and Functions

        /// <summary>
        /// Gets the information of the clinical surgeries 
        /// by a patient key identifier, to be uses in the 
        /// list view
        /// </summary>
        DataSet GetByPatientForListView( int nPatientId );

        /// <summary>
        /// Gets the information of the clinical surgeries 
        /// by a patient key identifier, to be uses in the 
        /// combobox control
        /// </summary>
        DataSet GetByPatientForComboBox( int nPatientId );

        /// <summary>
        /// Gets the information of the clinical surgeries 
        /// by a patient key identifier, to be uses in the 
        /// combobox control
        /// </summary>
        DataSet GetForComboBox( int nPatientId );


        /// <summary>
        /// Gets the information of the Clinical Surgeries
        /// by a patient key identifier
        /// </summary>
        DataSet GetByPatientId( int nPatientId );

        /// <summary>
        /// Gets the provider of a clinical surgery
        /// </summary>
        DataRow GetProvider( int nCSurgeryID );

        /// <summary>
        /// Gets a specific clinical surgery by the key identifier.
        /// </summary>
        DataRow GetById
        (
            int nCSurgeryID
        );

        /// <summary>
        /// Inserts a new clinicalsurgery to a patient.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalSurgerieId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int Insert
        (
            int nPatientId,
            DateTime dtSurgery,
            string strFacility,
            string strProvider,
            string strAnesthesiologist,
            string strNurse,
            string strCoordinator,
            string strRefProvider,
            string strReason,
            string strComments,
            int nCRefProviderId,
            string strAnesthesiaType,
            int nSurgeryDuration
        );
        
        /// <summary>
        /// Updates the information of a patient clinical surgery.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalSurgerieId, "nCSurgeryID" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void Update
        (
            int nPatientId,
            int nCSurgeryID,
            DateTime dtSurgery,
            string strFacility,
            string strProvider,
            string strAnesthesiologist,
            string strNurse,
            string strCoordinator,
            string strRefProvider,
            string strReason,
            string strComments,
            int nCRefProviderId,
            string strAnesthesiaType,
            int nSurgeryDuration
        );

        /// <summary>
        /// Updates the related key identifiers of a clinical surgery.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalSurgerieId, "nCSurgeryID" )]
        void UpdateIds
        (
            int nCSurgeryID,
            int nFacilityId,
            int nProviderId,
            int nAnesthesiologistId,
            int nNurseId,
            int nCoordinatorId
        );

        /// <summary>
        /// Deletes a clinical surgery.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalSurgerieId, "nCSurgeryID" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void Delete
        (
            int nPatientId, 
            int nCSurgeryID
        );

        #endregion
    }
}
