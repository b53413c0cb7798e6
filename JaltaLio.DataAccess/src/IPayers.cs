using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Payer</c> DAO interface
	/// </summary>
	public interface IPayers : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		/// <summary>
		/// Parameters are lowercase and not prefixed, unlike most methods here.
		/// </summary>
		DataSet Get(string payerid, string name, string state);
		#endregion

		#endregion
	}
}
