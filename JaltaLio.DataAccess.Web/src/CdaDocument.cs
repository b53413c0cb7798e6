/*
 * Asks the CdaDocument route for XML for a patient and appointment. The ids, a caller-supplied
 * DataSet and the transition-of-care flag go out with POST, and the string reply is returned
 * unchanged.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;

namespace JaltaLio.DataAccess.Web
{
    public class CdaDocument : DataAccessObject, ICdaDocument
    {
        public String GetXml(int nPatientId, int nApptId, DataSet ds, bool bTransitionCare)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nApptId", nApptId);
            // The whole DataSet is placed in the dictionary as one value; how it is written out is
            // left to the client.
            parameters.Add("ds", ds);
            parameters.Add("bTransitionCare", bTransitionCare);

            String Output = this.Client.Execute<String>("CdaDocument", "POST", parameters);
            return Output;
        }
    }
}
