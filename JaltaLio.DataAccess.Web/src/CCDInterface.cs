/*
 * Asks the CCDInterface route to build a CCD document for a patient. The patient id and mode go
 * out with POST, the string reply is returned unchanged, and no cache is cleared.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace JaltaLio.DataAccess.Web
{
    public class CCDInterface : DataAccessObject, ICCDInterface
    {
        public String CreateCCDDocumentFromPatient(int nPatientId, CCDDocumentMode eMode)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            // The enum value is put into the dictionary as is; how it is written out is left to
            // the client.
            parameters.Add("eMode", eMode);

            String Output = this.Client.Execute<String>("CCDInterface", "POST", parameters);
            return Output;
        }
    }
}
