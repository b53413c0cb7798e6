using System;
using System.Data;
using System.Collections.Generic;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Summary description for IClinicalProcedures.
    /// </summary>
    public interface IClinicalProcedures : IDataAccessObject
    {
        #region Methods and Functions

        /// <summary>
        /// Gets the information of the clinical procedures 
        /// by a patient key identifier, to be uses in the 
        /// list view
        /// </summary>
        DataSet GetByPatientForListView( int nPatientId );
        /// <summary>
        /// Gets the clinical procedures of a patient for a list view used to pick entries. It sits
        /// beside GetByPatientForListView and returns a DataSet of the same kind, so callers choose
        /// by name which shape they need.
        /// </summary>
        DataSet GetByPatientSelectForListView( int nPatientId );

        /// <summary>
        /// Gets the information of the clinical procedures 
        /// by a patient key identifier, to be uses in the 
        /// combobox control
        /// </summary>
        DataSet GetByPatientForComboBox( int nPatientId );

        /// <summary>
        /// Gets the information of the clinical procedures 
        /// by a patient key identifier, to be uses in the 
        /// treeview control
        /// </summary>
        DataSet GetByPatientForTreeView( int nPatientId );

        /// <summary>
        /// Gets the information of the Clinical Procedures
        /// by a patient key identifier
        /// </summary>
        DataSet GetByPatientId( int nPatientId );

        /// <summary>
        /// Gets the procedure details of a patient for one date. The date is passed as a DateTime,
        /// so whether the time part is ignored or matched depends on the implementation; callers
        /// comparing entries on one day should pass consistent values.
        /// </summary>
        DataSet GetDetailsByPatientIdAndDate( int nPatientId, DateTime dtDate );

        /// <summary>
        /// Gets a specific clinical procedure by the key identifier.
        /// </summary>
        DataRow GetById
        (
            int nCProcedureID
        );

        /// <summary>
        /// Gets a specific clinical procedure by patient Id, proc code and modifiers 
        /// </summary>
        int GetIdByPatientIdAndModifiers
        ( 
            int nPatientId,
            string strProcCode,
            DateTime dtEntryDate,
            string strModifier1, 
            string strModifier2,
            string strModifier3,
            string strModifier4
        );

        /// <summary>
        /// Gets a specific clinical procedure by patient Id and proc codes 
        /// </summary>
        int GetCountByPatientIdAndProcCode
        ( 
            int nPatientId,
            string strProcCode,
            DateTime dtDate
        );

        /// <summary>
        /// Inserts a new clinicalprocedure to a patient.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalProcedureId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int Insert
        (
            int nPatientId,
            DateTime dtEntry,
            string strProcCode,
            string strDescription,
            string strModifier1,
            string strModifier2,
            string strModifier3,
            string strModifier4,
            int nGSPreOpDays,
            int nGSPostOpDays,
            string strDiagCode,
            string strComments,
            bool bIsDefault,
            string strShortDescription
        );

        /// <summary>
        /// Inserts a new clinicalprocedure to a patient.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalProcedureId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        DataRow Insert
        (
            int nPatientId,
            DateTime dtEntry,
            DataTable dtDiagnoses,
            DataTable dtProcedures,
            bool bUpdateDateActive = false
        );

        /// <summary>
        /// Tells whether the patient has a mammography on record. The parameter is named
        /// iPatientId, unlike the nPatientId used elsewhere, and it has no tracing attributes
        /// because it only reads.
        /// </summary>
        bool HadMammography ( int iPatientId );
        /// <summary>
        /// Updates the information of a patient clinical procedure.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        [TracingParameterReplace( TracingParameter.CurrentClinicalProcedureId, "nCProcedureID" )]
        DataRow Update
        (
            int nPatientId,
            int nCProcedureID,
            DateTime dtEntry,
            string strProcCode,
            string strDescription,
            string strModifier1,
            string strModifier2,
            string strModifier3,
            string strModifier4,
            int nGSPreOpDays,
            int nGSPostOpDays,
            string strComments,
            bool bIsDefault,
            string strShortDescription,
            DataTable dtRelatedDiagnoses
        );

        /// <summary>
        /// Updates the modifiers of a patient clinical procedure.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalProcedureId, "nCProcedureID" )]
        void UpdateModifiers
        (
            int nCProcedureID,
            string strDiagCodes,
            string strModifier1,
            string strModifier2,
            string strModifier3,
            string strModifier4
        );
               
        /// <summary>
        /// Updates the information of a patient clinical procedure entry Date
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalProcedureId, "nCProcedureID" )]
        void UpdateEntryDate
        (
            int nCProcedureID,
            DateTime dtDate
        );

        /// <summary>
        /// Deletes a clinical procedure.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        [TracingParameterReplace( TracingParameter.CurrentClinicalProcedureId, "nCProcedureID" )]
        void Delete
        (
            int nPatientId, 
            int nCProcedureID
        );

        /// <summary>
        /// Gets several clinical procedures at once by their key identifiers and returns a single
        /// DataTable rather than a DataSet. An empty list is a valid input for the signature; what
        /// it yields depends on the implementation.
        /// </summary>
        DataTable GetByIds ( List<int> nCProcedureIDs );
        #endregion
    }
}
