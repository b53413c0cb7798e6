/*
 * Builds an XML string from a patient, appointment, DataSet and transition flag.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface ICdaDocument : IDataAccessObject
	{
		string GetXml(int nPatientId, int nApptId, DataSet ds, bool bTransitionCare);

	}
}
