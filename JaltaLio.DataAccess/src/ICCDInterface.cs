/*
 * Builds a document string for one patient in the given CCDDocumentMode.
 */
namespace JaltaLio.DataAccess
{
	public interface ICCDInterface : IDataAccessObject
	{
		string CreateCCDDocumentFromPatient(int nPatientId, CCDDocumentMode eMode);
	}
}
