/*
 * Insert stores an opening amount string for a machine and sets the drawer trace value.
 * UpdateClose stores close and adjust amounts as strings, and GetIdByStatus looks a drawer up by
 * machine and auto-close flag.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface ICashDrawer : IDataAccessObject
	{
		DataRow GetById(int nCashDrawerId);

		int GetIdByStatus(bool bAutoCloseCashDrawer, string strMachineName);

		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentCashDrawerId)]
		int Insert(string strCashOpen, string strMachineName);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentCashDrawerId, "nCashDrawerId")]
		void UpdateClose(int nCashDrawerId, string strCloseAmount, string strAdjustAmount);
	}
}
