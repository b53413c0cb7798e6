/*
 * Saves a patient's registration notes with one PUT through Client, sending the note text and the
 * patient id as named values and returning nothing.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
	#region class PatientRegNotes

	public class PatientRegNotes : DataAccessObject, IPatientRegNotes
	{
		#region Constructors

		public PatientRegNotes()
		{
		}

		#endregion

		#region Methods

		public void UpdateRftNotes(int nPatientId, string strRegNotes)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("strRegNotes", strRegNotes);
			parameters.Add("nPatientId", nPatientId);
			Client.Execute("PatientRegNotes/UpdateRftNotes", "PUT", parameters);
		}


		#endregion
	}


	#endregion

}
