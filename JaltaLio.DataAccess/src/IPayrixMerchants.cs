using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Payrix Merchants</c> DAO interface
	/// </summary>
	public interface IPayrixMerchants : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		/// <summary>
		/// Returns the merchants as a set for filling a combo box.
		/// </summary>
		DataSet GetForComboBox();
		#endregion

		#region Insert Methods
		#endregion

		#region Update Methods
		#endregion

		#region Delete Methods
		#endregion

		#endregion
	}
}
