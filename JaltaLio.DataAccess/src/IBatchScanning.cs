/*
 * Inserts a batch scanning record for a scan date and returns an int.
 */
namespace JaltaLio.DataAccess
{
	public interface IBatchScanning : IDataAccessObject
	{
		int Insert(System.DateTime dtScanningDate);
	}
}
