using System;
using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{	
	/// <summary>
	/// Summary description for IClinicalMicroderms.
	/// </summary>
	public interface IClinicalMicroderms : IDataAccessObject
	{ 
		#region Methods and Functions

		/// <summary>
		/// Gets the information of the clinical microderms 
		/// by a patient key identifier, to be uses in the 
		/// list view
		/// </summary>
		DataSet GetByPatientForListView( int nPatientId );

		/// <summary>
		/// Gets a specific clinical microderms by the key identifier.
		/// </summary>
		DataRow GetById( int nCMicrodermID );

		/// <summary>
		/// Inserts a new clinicalmicroderm to a patient.
		/// </summary>
		[TracingParameterSet( TracingParameter.CurrentClinicalMicrodermId )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
		int Insert
		(
			int nPatientId,
			DateTime dtEntry,
			string strArea,
			string strWands,
			double dPressure,
			string strProducts,
			string strComments
		);
		
        /// <summary>
		/// Updates the information of a patient microderm.
		/// </summary>
		[TracingParameterReplace( TracingParameter.CurrentClinicalMicrodermId, "nCMicrodermID" )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
		void Update
		(
			int nPatientId,
			int nCMicrodermID,
			DateTime dtEntry,
			string strArea,
			string strWands,
			double dPressure,
			string strProducts,
			string strComments
		);

		/// <summary>
		/// Deletes a clinical microderm.
		/// </summary>
		[TracingParameterReplace( TracingParameter.CurrentClinicalMicrodermId, "nCMicrodermID" )]
		[TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
		void Delete
		(
			int nPatientId, 
			int nCMicrodermID
		);

		#endregion
	}
}
