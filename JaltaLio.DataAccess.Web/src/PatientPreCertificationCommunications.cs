/*
 * Lists, reads, adds, changes and removes communications attached to a patient pre-certification
 * through the inherited Client. The two reads go to named routes under
 * PatientPreCertificationCommunications/. Insert, Update and Delete all share the bare
 * PatientPreCertificationCommunications route and differ only by verb: POST, PUT or DELETE.
 */
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;
namespace JaltaLio.DataAccess.Web
{
    using System;
    using System.Collections.Generic;
	using System.Data;
    using System.Data.SqlClient;
	using static JaltaLio.DataAccess.Web.Common.WebDataAccessUtility;

    public class PatientPreCertificationCommunications : DataAccessObject, IPatientPreCertificationCommunications
    {
		/// <summary>
		/// Returns a DataSet holding whatever the route lists for the pre-certification id.
		/// </summary>
		public DataSet GetByPreCertificationId(System.Int32 nPreCertificationId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPreCertificationId"] = nPreCertificationId, 
		    };
            
		    return this.Client.GetDataSet("PatientPreCertificationCommunications/GetByPreCertificationId", "GET", args);
		}

		public DataRow GetByCommunicationId(System.Int32 nCommunicationId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nCommunicationId"] = nCommunicationId, 
		    };
            
		    return this.Client.GetDataRow("PatientPreCertificationCommunications/GetByCommunicationId", "GET", args);
		}

		/// <summary>
		/// The parameters run date first and id last, while the dictionary starts with the id;
		/// lookup by key does not depend on that order. The Int32 that Execute&lt;Int32&gt; yields
		/// is passed back unchanged.
		/// </summary>
		public int Insert(System.DateTime communitacionDate, System.String conversation, System.String spokeWith, System.String phoneNumber, System.Int32 nPatientPreCertificationId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientPreCertificationId"] = nPatientPreCertificationId, 
			    ["communitacionDate"] = communitacionDate, 
			    ["conversation"] = conversation, 
			    ["spokeWith"] = spokeWith, 
			    ["phoneNumber"] = phoneNumber, 
		    };
            
		    return this.Client.Execute<Int32>("PatientPreCertificationCommunications", "POST", args);
		}

		/// <summary>
		/// Sends the same keys as Insert except the id, which is
		/// nPatientPreCertificationCommunicationId and names the communication rather than its
		/// parent pre-certification.
		/// </summary>
		public void Update(System.DateTime communitacionDate, System.String conversation, System.String spokeWith, System.String phoneNumber, System.Int32 nPatientPreCertificationCommunicationId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nPatientPreCertificationCommunicationId"] = nPatientPreCertificationCommunicationId, 
			    ["communitacionDate"] = communitacionDate, 
			    ["conversation"] = conversation, 
			    ["spokeWith"] = spokeWith, 
			    ["phoneNumber"] = phoneNumber, 
		    };
            
		    this.Client.Execute("PatientPreCertificationCommunications", "PUT", args);
		}

		/// <summary>
		/// Identifies the record with nCommunicationId, the key GetByCommunicationId uses, not the
		/// longer key Update sends.
		/// </summary>
		public void Delete(System.Int32 nCommunicationId)
		{
		    Dictionary<string, object> args = new Dictionary<string, object>
		    {
			    ["nCommunicationId"] = nCommunicationId, 
		    };
            
		    this.Client.Execute("PatientPreCertificationCommunications", "DELETE", args);
		}
	}
}
