/*
 * Inserts a nightly batch record, taking no arguments, and returns an int.
 */
namespace JaltaLio.DataAccess
{
	public interface ICareCreditNightlyBatch : IDataAccessObject
	{
		int Insert();
	}
}
