/*
 * Fetches the resources of one appointment by passing its id, keyed as nApptId, to the inherited
 * Client as a GET on PatientApptResources/GetByApptId.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PatientApptResources : DataAccessObject, IPatientApptResources
    {
        public DataSet GetByApptId(int nApptId)
        {
            var parameters = new Dictionary<string, Object>();

            parameters.Add("nApptId", nApptId);

            return Client.GetDataSet("PatientApptResources/GetByApptId", "GET", parameters);
        }
    }
}
