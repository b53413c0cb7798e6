using System;
using System.Data;
using System.Collections.Generic;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{	
	/// <summary>
	/// Summary description for IClinicalSocialHistory.
	/// </summary>
	public interface IClinicalSocialHistory : IDataAccessObject
	{ 
		#region Methods and Functions

		/// <summary>
		/// Gets the information of the clinical social history by a patient
		/// key identifier, to be uses in the list view
		/// </summary>
		DataSet GetByPatientForListView( int nPatientId );

		/// <summary>
		/// Gets the information of the clinical social history by a patient
		/// key identifier
		/// </summary>
		DataSet GetByPatientId( int nPatientId );

		/// <summary>
		/// Gets a specific clinical social history by the key identifier.
		/// </summary>
		DataRow GetById( int nSocialHistoryId );
		
		/// <summary>
		/// Gets the info by the Id.
		/// </summary>
		DataRow GetInfoById( int nClinicalSocialHistoryId );

		/// <summary>
		/// Gets the distinct descriptions by patient id
		/// </summary>
		List<string> GetDescriptionsByPatientId( int nPatientId, string strExcludeDescription );

		/// <summary>
		/// Inserts a new Clinical Social History.
		/// </summary>
		[TracingParameterSet( TracingParameter.CurrentClinicalSocialHistoryId )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
		int Insert
		(
			int nPatientId,
			DateTime dt,
			int nSocialHistoryDescriptionId,
			int nSmokingStatusId,
			string strComments
		);

		/// <summary>
        /// Updates the information of a patient clinical social history.
		/// </summary>
		[TracingParameterReplace( TracingParameter.CurrentClinicalSocialHistoryId, "nSocialHistoryId" )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
		void Update
		(
			int nPatientId,
			int nSocialHistoryId,
			DateTime dt,
			int nSocialHistoryDescriptionId,
			int nSmokingStatusId,
			string strComments
		);

		/// <summary>
        /// Updates the information of the clinical social history date.
		/// </summary>
		[TracingParameterReplace( TracingParameter.CurrentClinicalSocialHistoryId, "nSocialHistoryId" )]
		void UpdateEntryDate( int nSocialHistoryId, DateTime dt );

		/// <summary>
		/// Deletes a patient clinical social history.
		/// </summary>
		[TracingParameterReplace( TracingParameter.CurrentClinicalSocialHistoryId, "nClinicalSocialHistoryId" )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
		void Delete
		(
			int nPatientId,
			int nClinicalSocialHistoryId
		);

		#endregion
	}
}
