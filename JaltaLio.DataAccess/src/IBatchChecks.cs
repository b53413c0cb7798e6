/*
 * Contract for batch checks: listing them, reading one by id and its invoices, and inserting,
 * updating and deleting one. The check number travels as a string. Insert sets the current
 * batch-check trace value, which Update and Delete bind through nBatchCheckId.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface IBatchChecks : IDataAccessObject
	{
		DataSet Get();
		DataSet GetInvoicesById(int nBatchCheckId);

		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentBatchCheckId)]
		int Insert(int nInsurancePlanId, System.DateTime dtCheckDate,
			double dCheckAmount, string nCheckNumber);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentBatchCheckId, "nBatchCheckId")]
		void Update(int nBatchCheckId, int nInsurancePlanId, 
			System.DateTime dtCheckDate, double dCheckAmount, string nCheckNumber);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentBatchCheckId, "nBatchCheckId")]
		void Delete(int nBatchCheckId);

		DataRow GetById(int nBatchCheckId);
	}
}
