/*
 * Returns the patient-language list as a DataSet fetched by name through Client.GetDataSetByName,
 * with no parameters.
 */
namespace JaltaLio.DataAccess.Web
{
	using JaltaLio.DataAccess;
	using System.Runtime.CompilerServices;
	using System.Data;

	public class PatientLanguages : DataAccessObject, IPatientLanguages, IDataAccessObject, IDataAccessCacheObject
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("PatientLanguages");
		}
	}
}
