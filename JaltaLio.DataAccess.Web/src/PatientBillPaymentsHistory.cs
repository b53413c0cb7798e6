/*
 * Reads the history of one patient bill payment by sending its id with GET through the inherited
 * Client and returning the DataSet it yields.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
	public class PatientBillPaymentsHistory : DataAccessObject, JaltaLio.DataAccess.IPatientBillPaymentsHistory
	{
		public DataSet GetByPatientBillPaymentId (int nPatientBillPaymentId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId }
			};
			return Client.GetDataSet ("PatientBillPaymentsHistory/GetByPatientBillPaymentId", "GET", parameters);
		}
	}
}
