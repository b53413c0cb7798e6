using System.Data;
using System.Collections.Generic;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{	
	/// <summary>
	/// Summary description for IClinicalOtherProviders.
	/// </summary>
	public interface IClinicalOtherProviders : IDataAccessObject
	{ 
		#region Methods and Functions

		/// <summary>
		/// Gets the information of the clinical other providers 
		/// by a patient key identifier, to be uses in the 
		/// list view
		/// </summary>
		DataSet GetByPatientForListView( int nPatientId );

		/// <summary>
		/// Gets the information of the clinical other providers 
		/// by a patient key identifier, to be uses in the 
		/// combobox
		/// </summary>
		DataSet GetByPatientForComboBox( int nPatientId );

		/// <summary>
		/// Gets a specific clinical other providers by the key identifier.
		/// </summary>
		DataRow GetById( int nCOtherProviderID );

		/// <summary>
		/// Gets the referring doctor ids of other provider by a patient key identifier.
		/// </summary>
		List<int> GetReferringsDoctorIdsByPatientId( int nPatientId, string strRelationship = null );

		/// <summary>
		///	get referring doctor Id by other provider id. 
		/// </summary>
		/// <param name="nCOtherProviderID">clinical other provider id</param>
		/// <returns>referring doctor id</returns>
		int GetReferringDoctorIdById( int nCOtherProviderID );

        /// <summary>
        /// Gets clinical other provider by patient id and referring doctor id
        /// </summary>
        /// <param name="nPatientId">patient id</param>
        /// <param name="nReferringDoctorId">referring doctor id</param>
        /// <param name="bIgnoreDeleted">Ignore deleted records</param>
        /// <returns>clinical other provider id</returns>
        int GetIdByReferringDoctorId( int nPatientId, int nReferringDoctorId, bool bIgnoreDeleted = false );

		/// <summary>
		/// Inserts a new clinicalotherprovider to a patient.
		/// </summary>
		[TracingParameterSet( TracingParameter.CurrentClinicalOtherProviderId )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
		int Insert
		(
			int nPatientId,
			int nReferringDoctorId,
			bool bReleaseAllowed,
			string strRelationship,
			string strComments
		);

        /// <summary>
		/// Updates the information of a patient clinical other provider.
		/// </summary>
		[TracingParameterReplace( TracingParameter.CurrentClinicalOtherProviderId, "nCOtherProviderID" )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
		void Update
		(
			int nPatientId,
			int nCOtherProviderID,
			int nReferringDoctorId,
			bool bReleaseAllowed,
			string strRelationship,
			string strComments
		);

		/// <summary>
		/// Deletes a clinical other providers.
		/// </summary>
		[TracingParameterReplace( TracingParameter.CurrentClinicalOtherProviderId, "nCOtherProviderID" )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
		void Delete
		(
			int nPatientId, 
			int nCOtherProviderID
		);

		#endregion
	}
}
