using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Practices_Versions</c> DAO object
	/// </summary>
	public interface IPractices_Versions : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		/// <summary>
		/// Returns version names as a set.
		/// </summary>
		DataSet GetNames();
		#endregion

		#endregion
	}
}
