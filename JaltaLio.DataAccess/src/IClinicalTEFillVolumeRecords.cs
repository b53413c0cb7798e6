using System;
using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Data access for the fill volume records of a tissue expander. Insert and Update take both
    /// the fill amount and a cumulative value, which GetCumulativeByPatientId can supply: for
    /// example, earlier fills of 50 and 60 with a new 40 give a cumulative of 150.
    /// GetCumulativeByPatientId takes the record id so an edited record can be handled apart from
    /// the rest. Delete takes the expander id, which lets later cumulative values for that expander
    /// be recalculated.
    /// </summary>
    public interface IClinicalTEFillVolumeRecords : IDataAccessObject
    {
        #region Members and Functions

        /// <summary>
        /// Gets the information of the clinical fill volume records 
        /// by a patient key identifier, to be uses in the 
        /// list view
        /// </summary>
        DataSet GetByPatientForListView( int nPatientId, int nCTissueExpanderID );

        /// <summary>
        /// Gets a specific clinical tissue expander fill volume by the key identifier.
        /// </summary>
        DataRow GetById( int nCTEFillVoluumeID );

        /// <summary>
        /// Gets the tissue expander information 
        /// by the key identifier.
        /// </summary>
        DataRow GetInfoById( int nCTEFillVoluumeID );

        /// <summary>
        /// Gets the cumulative of the fill volume by a patient id
        /// and a date
        /// </summary>
        double GetCumulativeByPatientId( int nPatientId, int nCTissueExpanderID, DateTime dtFecha, int nCTEFillVoluumeId );

        /// <summary>
        /// Gets the id of the last fill volume record
        /// </summary>
        int GetLastIdByPatientId( int nPatientId, string strSide = "" );

        /// <summary>
        /// Inserts a new clinical fill volume to a tissue expander record.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalTEFillVolumeRecordId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int Insert
        (
            int nPatientId,
            int nCTissueExpanderID,
            DateTime dtEntry,
            double dCCFillVolume,
            double dCumulativeFillVolume,
            string strComments
        );

        /// <summary>
		/// Updates the information of a clinical fill volume to a tissue expander.
		/// </summary>
		[TracingParameterReplace( TracingParameter.CurrentClinicalTEFillVolumeRecordId, "nCTEFillVoluumeID" )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
		void Update
		(
            int nCTEFillVoluumeID,
			int nPatientId,
            int nCTissueExpanderID,
			DateTime dtEntry,
			double dCCFillVolume,
            double dCumulativeFillVolume,
			string strComments
		);

        /// <summary>
		/// Deletes a clinical fill volume to a tissue expander.
		/// </summary>
		[TracingParameterReplace( TracingParameter.CurrentClinicalTEFillVolumeRecordId, "nCTEFillVoluumeID" )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
		void Delete
		(
            int nPatientId,
			int nCTEFillVoluumeID,
            int nCTissueExpanderID
		);

        #endregion
    }
}
