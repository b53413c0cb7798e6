using System;
using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
    /// Summary description for IClinicalReferralsOtherProviders.
	/// </summary>
	public interface IClinicalReferralsOtherProviders
        : IDataAccessObject
	{ 
		#region Methods and Functions

		/// <summary>
		/// Gets the information of the clinical referrals by patient
		/// key identifier, to be uses in the list view
		/// </summary>
		DataSet GetByPatientForListView( int nPatientId );

		/// <summary>
		/// Gets a specific clinical referral by key identifier
		/// </summary>
		DataRow GetById( int Id );

		/// <summary>
		/// Inserts a new patient clinical referral to
        /// other providers
		/// </summary>
		[TracingParameterSet( TracingParameter.CurrentClinicalReferralsOtherProviderId )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "PatientId" )]
		int Insert
		(
			int PatientId,
			DateTime Date,
			string ReferredTo,
			string Phone,
			string Address,
			string City,
			string State,
			string Zip,
			string Reason
		);

		/// <summary>
		/// Updates the information of a patient clinical referral
        /// to other providers
		/// </summary>
		[TracingParameterReplace( TracingParameter.CurrentClinicalReferralsOtherProviderId, "Id" )]
		void Update
		(
			int Id,
			DateTime Date,
			string ReferredTo,
			string Phone,
			string Address,
			string City,
			string State,
			string Zip,
			string Reason
		);
				
		/// <summary>
		/// Deletes a patient clinical referral to other providers
		/// </summary>
		[TracingParameterReplace( TracingParameter.CurrentClinicalReferralsOtherProviderId, "Id" )]
		void Delete( int Id );

		#endregion
	}
}
