/*
 * Sends lab result requests through the inherited Client: a task-list cleanup that returns a bool,
 * a data set read keyed by lab results id, and two POSTs that hand raw HL7 lines to the service
 * and get one DataRow back. None of them clears a cache, and the class keeps no state between
 * calls.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class HL7OrderLabResults : DataAccessObject, IHL7OrderLabResults
    {
        /// <summary>
        /// Removes the lab result from the task list when imported result rows belong to it, and
        /// returns whether any did.
        /// </summary>
        public System.Boolean DeleteFromTaskListIfExists(
          System.Int32 nLabResultsId
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"nLabResultsId", nLabResultsId}
      };
            return Client.Execute<bool>("HL7OrderLabResults/DeleteFromTaskListIfExists", "PUT", parameters);
        }

        /// <summary>
        /// Reads by GET with the id as the only parameter and returns the whole DataSet from the
        /// service.
        /// </summary>
        public DataSet GetByLabResultsId(
          System.Int32 nLabResultsId
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"nLabResultsId", nLabResultsId}
      };
            return Client.GetDataSet("HL7OrderLabResults/GetByLabResultsId", "GET", parameters);
        }

        /// <summary>
        /// Posts all the message lines as one string array in a single request, together with the
        /// two chart-id flags. The array is not checked here, so an empty or null array goes to the
        /// service as is.
        /// </summary>
        public DataRow ProcessHl7Messages(
          System.String[] strHl7Lines,
          System.Boolean bInternalChartId,
          System.Boolean bMedSoftChartId
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"strHl7Lines", strHl7Lines},
          {"bInternalChartId", bInternalChartId},
          {"bMedSoftChartId", bMedSoftChartId}
      };
            return Client.GetDataRow("HL7OrderLabResults/ProcessHl7Messages", "POST", parameters);
        }
        /// <summary>
        /// Same arguments and result shape as ProcessHl7Messages, but posted to the
        /// ProcessCPLHl7Messages path, so any difference in handling lies with the service.
        /// </summary>
        public DataRow ProcessCPLHl7Messages(
          System.String[] strHl7Lines,
          System.Boolean bInternalChartId,
          System.Boolean bMedSoftChartId
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"strHl7Lines", strHl7Lines},
          {"bInternalChartId", bInternalChartId},
          {"bMedSoftChartId", bMedSoftChartId}
      };
            return Client.GetDataRow("HL7OrderLabResults/ProcessCPLHl7Messages", "POST", parameters);
        }
    }
}
