/*
 * Adds and reads OfficeApptExceptions rows through the inherited Client. Insert posts one date
 * entry for an appointment, and the reader returns a DataTable filtered by appointment id and the
 * bAdditionalDate flag. Neither method uses the cache.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    public class OfficeApptExceptions : DataAccessObject, IOfficeApptExceptions {
        /// <summary>
        /// bOccurrenceDeleted defaults to false, and the names default to empty strings. All six
        /// keys are always sent, and the int from the POST is returned.
        /// </summary>
        public int Insert(int nOfficeApptId, bool bAdditionalDate, DateTime dtException, bool bOccurrenceDeleted = false,
                          string strComputerName = "", string strUserName = "") {
            var parameters = new Dictionary<string, object> { { "nOfficeApptId", nOfficeApptId },
                                                              { "bAdditionalDate", bAdditionalDate },
                                                              { "dtException", dtException },
                                                              { "bOccurrenceDeleted", bOccurrenceDeleted },
                                                              { "strComputerName", strComputerName },
                                                              { "strUserName", strUserName }
            };

            return Client.Execute<int>($"{nameof(OfficeApptExceptions)}", HttpMethods.POST, parameters);
        }

        /// <summary>
        /// Returns a single DataTable rather than a DataSet. The route suffix is spelled exactly
        /// like the method name and must stay in that form.
        /// </summary>
        public DataTable GetByOfficeApptIdAdittionalDate(int nOfficeApptId, bool bAdditionalDate) {
            var parameters = new Dictionary<string, object> { { "nOfficeApptId", nOfficeApptId },
                                                              { "bAdditionalDate", bAdditionalDate }
            };

            return Client.GetDataTable($"{nameof(OfficeApptExceptions)}/GetByOfficeApptIdAdittionalDate", HttpMethods.GET, parameters);
        }
    }
}
