/*
 * Manages registration field settings, each identified by three ints: nField, nVisibility and
 * nSystemType. Insert and Update also carry a bool value. Exists checks that triple with GET and
 * returns a bool, which lets a caller choose between Insert (POST) and Update (PUT), which share
 * the bare PatientRegistrationFields route.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{

	#region class PatientRegistrationFields

	public class PatientRegistrationFields : DataAccessObject, IPatientRegistrationFields
	{
		#region Constructors

		public PatientRegistrationFields()
		{
		}

		#endregion

		#region Methods

		public DataSet GetAll()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// GetAll passes an empty dictionary to Client.GetDataSet rather than null.
			return Client.GetDataSet("PatientRegistrationFields/GetAll", "GET", parameters);
		}

		public int Insert(int nField, int nVisibility, int nSystemType, bool bValue)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nField", nField);
			parameters.Add("nVisibility", nVisibility);
			parameters.Add("nSystemType", nSystemType);
			parameters.Add("bValue", bValue);
			return Client.Execute<int>("PatientRegistrationFields", "POST", parameters);
		}

		public void Update(int nField, int nVisibility, int nSystemType, bool bValue)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nField", nField);
			parameters.Add("nVisibility", nVisibility);
			parameters.Add("nSystemType", nSystemType);
			parameters.Add("bValue", bValue);
			// Update sends the same four values as Insert but returns nothing, while Insert
			// returns an int from its POST.
			Client.Execute("PatientRegistrationFields", "PUT", parameters);
		}

		public bool Exists(int nField, int nVisibility, int nSystemType)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nField", nField);
			parameters.Add("nVisibility", nVisibility);
			parameters.Add("nSystemType", nSystemType);
			return Client.Execute<bool>("PatientRegistrationFields/Exists", "GET", parameters);
		}



		#endregion
	}


	#endregion

}
