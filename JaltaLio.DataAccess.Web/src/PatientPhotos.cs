/*
 * Checks for, looks up, adds and removes a patient's photo record by sending only the patient id
 * through the inherited Client. It uses GET for the two reads, POST to insert and DELETE to
 * remove.
 */
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;
namespace JaltaLio.DataAccess.Web
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
	using static JaltaLio.DataAccess.Web.Common.WebDataAccessUtility;

    public class PatientPhotos : DataAccessObject, IPatientPhotos
	{
		/// <summary>
		/// Returns a plain bool. InsertByPatientId checks nothing itself, so a caller can test this
		/// before calling it.
		/// </summary>
		public System.Boolean ExistsByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.Execute<System.Boolean>("PatientPhotos/ExistsByPatientId", "GET", args);
		}
		/// <summary>
		/// The Int32 result has no null, so a patient without a photo gets whatever
		/// Execute&lt;System.Int32&gt; returns for that case.
		/// </summary>
		public System.Int32 GetStorageIdByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    return this.Client.Execute<System.Int32>("PatientPhotos/GetStorageIdByPatientId", "GET", args);
		}
		public void InsertByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    this.Client.Execute("PatientPhotos/InsertByPatientId", "POST", args);
		}
		/// <summary>
		/// Removes by patient id alone. No photo or storage id is sent.
		/// </summary>
		public void DeleteByPatientId(System.Int32 nPatientId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientId"] = nPatientId, 
		    };
            
		    this.Client.Execute("PatientPhotos/DeleteByPatientId", "DELETE", args);
		}
	}
}
