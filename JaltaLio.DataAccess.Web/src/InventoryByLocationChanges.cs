using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

using TimeZoneConverter;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	/// <summary>
	/// Holds no methods of its own beyond the base data access members.
	/// </summary>
	public class InventoryByLocationChanges : DataAccessObject, IInventoryByLocationChanges, IDataAccessObject
	{
		#region IInventoryByLocationChanges Methods
		#endregion
	}
}
