/*
 * Returns a single DataRow holding the report's last-generated record.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface IChargesPaymentsAdjustmentsReportLastGenerated : IDataAccessObject
	{
		DataRow Get();
	}
}
