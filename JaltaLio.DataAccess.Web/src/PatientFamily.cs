/*
 * Wraps each family-member operation for a patient as one call on the inherited Client. Every
 * method packs its arguments into a dictionary and passes it along with a "PatientFamily" route
 * and a verb string. Insert returns the int that the POST yields. Update, Delete and GetById
 * address one record by nFamilyMemberId, while GetByPatientForListView lists a patient's members
 * on its own sub-route. No state is kept between calls.
 */
namespace JaltaLio.DataAccess.Web
{
	using JaltaLio.DataAccess;
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Data;

	public class PatientFamily : DataAccessObject, IPatientFamily, IDataAccessObject
	{
		public int Insert(int nPatientId, string strFamilyMember, DateTime dtDOB, string strRelationship, bool bReleaseResults, string strComments)
		{
			// The key strings, not the C# parameter names, are what Client receives. Renaming a
			// parameter changes nothing that is sent, but renaming a key does. A repeated key
			// would make the collection initializer throw ArgumentException before any call is
			// made.
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId },
				{ "strFamilyMember", strFamilyMember },
				{ "dtDOB", dtDOB },
				{ "strRelationship", strRelationship },
				{ "bReleaseResults", bReleaseResults },
				{ "strComments", strComments }
			};
			return this.Client.Execute<int>("PatientFamily", "POST", dictionary, 0);
		}

		public void Update(int nFamilyMemberId, string strFamilyMember, DateTime dtDOB, string strRelationship, bool bReleaseResults, string strComments)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "strFamilyMember", strFamilyMember },
				{ "dtDOB", dtDOB },
				{ "strRelationship", strRelationship },
				{ "bReleaseResults", bReleaseResults },
				{ "strComments", strComments },
				{ "nFamilyMemberId", nFamilyMemberId }
			};
			this.Client.Execute("PatientFamily", "PUT", dictionary, 0);
		}

		public void Delete(int nFamilyMemberId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nFamilyMemberId", nFamilyMemberId }
			};
			this.Client.Execute("PatientFamily", "DELETE", dictionary, 0);
		}

		public DataRow GetById(int nFamilyMemberId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nFamilyMemberId", nFamilyMemberId }
			};
			return this.Client.GetDataRow("PatientFamily", "GET", dictionary);
		}

		public DataSet GetByPatientForListView(int nPatientId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId }
			};
			return this.Client.GetDataSet("PatientFamily/GetByPatientForListView", "GET", dictionary);
		}
	}
}
