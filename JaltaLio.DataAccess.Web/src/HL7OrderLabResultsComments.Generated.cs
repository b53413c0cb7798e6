/*
 * Fetches comment rows for one HL7 order lab results id: GetForListView sends that id by GET and
 * returns the data set the service builds.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class HL7OrderLabResultsComments : DataAccessObject, IHL7OrderLabResultsComments
    {
        public DataSet GetForListView(
          System.Int32 nHl7OrderLabResultsId
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"nHl7OrderLabResultsId", nHl7OrderLabResultsId}
      };
            return Client.GetDataSet("HL7OrderLabResultsComments/GetForListView", "GET", parameters);
        }
    }
}
