/*
 * Reads and writes a patient's race entries through Client, keyed by patient id. It offers two
 * string lookups, a list of ids, a single insert that returns an int, a bulk insert and a delete.
 * Each call builds its own parameter dictionary and keeps no state.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
	#region class PatientRaces

	public class PatientRaces : DataAccessObject, IPatientRaces
	{
		#region Constructors
		public PatientRaces()
		{
		}
		#endregion

		#region Methods

		public List<int> GetIdsByPatientId(int nPatientId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			return Client.Execute<List<int>>("PatientRaces/GetIdsByPatientId", "GET", parameters);
		}

		public string GetRaceHeaderByPatientId(int nPatientId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			return Client.Execute<string>("PatientRaces/GetRaceHeaderByPatientId", "GET", parameters);
		}

		public string GetRaceByPatientId(int nPatientId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			return Client.Execute<string>("PatientRaces/GetRaceByPatientId", "GET", parameters);
		}

		public int Insert(int nPatientId, int nRaceId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			parameters.Add("nRaceId", nRaceId);
			// The single insert posts to the bare PatientRaces route and returns an int from the
			// reply, while InsertRaces sends a whole list in one POST and returns nothing.
			return Client.Execute<int>("PatientRaces", "POST", parameters);
		}

		public void InsertRaces(int nPatientId, List<int> nRaceIds)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			// The dictionary holds a reference to the caller's List<int>, not a copy of it.
			parameters.Add("nRaceIds", nRaceIds);
			Client.Execute("PatientRaces/InsertRaces", "POST", parameters);
		}

		public void Delete(int nPatientId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// Delete takes the patient id, not a race id, and uses the same bare route that Insert
			// posts to, with DELETE.
			parameters.Add("nPatientId", nPatientId);
			Client.Execute("PatientRaces", "DELETE", parameters);
		}

		#endregion
	}

	#endregion
}
