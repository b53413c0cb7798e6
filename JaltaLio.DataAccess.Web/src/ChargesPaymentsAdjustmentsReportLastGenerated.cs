/*
 * Fetches a single DataRow with a GET to a fixed route. It passes null instead of a parameter
 * dictionary because the call takes no arguments.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;
namespace JaltaLio.DataAccess.Web
{
   public class ChargesPaymentsAdjustmentsReportLastGenerated : DataAccessObject, IChargesPaymentsAdjustmentsReportLastGenerated
   {
		/// <summary>
		/// Interface to method: Get()
		/// </summary>
		public DataRow Get() 
		{
			return Client.GetDataRow(
				"ChargesPaymentsAdjustmentsReportLastGenerated/Get", 
				"GET",
				null
				);
		}
   }
}
