using System;
using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Summary description for IClinicalPastSurgeries.
    /// </summary>
    public interface IClinicalPastSurgeries : IDataAccessObject
    {
        #region Methods and Functions

        /// <summary>
        /// Gets the information of the clinical past surgeries 
        /// by a patient key identifier, to be uses in the 
        /// list view
        /// </summary>
        DataSet GetByPatientForListView( int nPatientId );

        /// <summary>
        /// Gets a specific clinical past surgeries by the key identifier.
        /// </summary>
        DataRow GetById( int nPastSurgeryId );

        /// <summary>
        /// Gets all the clinical past surgeries by a patient key identifier
        /// </summary>
        DataSet GetByPatientId( int nPatientId );

        /// <summary>
        /// Inserts a new Clinical Past Surgery.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalPastSurgerieId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int Insert
        (
            int nPatientId,
            string strType,
            bool bMultiCare,
            string strName,
            string strAddress,
            string strCity,
            string strState,
            string strZipCode,
            string strOther,
            string strPhone,
            string strFax,
            DateTime dtStart,
            DateTime dtEnd,
            string strReason,
            string strComment
        );

        /// <summary>
        /// Updates the information of a patient past surgery.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalPastSurgerieId, "nPastSurgeryId" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void Update
        (
            int nPatientId,
            string strType,
            bool bMultiCare,
            string strName,
            string strAddress,
            string strCity,
            string strState,
            string strZipCode,
            string strOther,
            string strPhone,
            string strFax,
            DateTime dtStart,
            DateTime dtEnd,
            string strReason,
            string strComment,
            int nPastSurgeryId
        );

        /// <summary>
        /// Updates the fields start and end of a patient past surgery.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalPastSurgerieId, "nPastSurgeryId" )]
        void UpdateDates( int nPastSurgeryId, DateTime dt );

        /// <summary>
        /// Deletes a patient past surgery.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalPastSurgerieId, "nPastSurgeryId" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void Delete
        (
            int nPatientId,
            int nPastSurgeryId
        );

        #endregion
    }
}
