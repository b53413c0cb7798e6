/*
 * Asks the server for one fee for a procedure code and place of service within a Medicare
 * locality, using a GET whose Double result is returned unchanged.
 */
using System;
using System.Data.OleDb;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class MedicareFees : DataAccessObject, IMedicareFees
    {
        public double GetFeeBynMedicareLocalityId(string strProcCode, string strPlaceOfService, Int32 nMedicareLocalityId)
        {
            var parameters = new Dictionary<String, object> {
				{"strProcCode", strProcCode},
				{"strPlaceOfService", strPlaceOfService},
				{"nMedicareLocalityId", nMedicareLocalityId}
            };

            // No modifier is sent here, only the code, the place of service and the locality id.
            var dResult = Client.Execute<Double>("MedicareFees/GetFeeBynMedicareLocalityId", "GET", parameters);

            return dResult;
        }
    }
}
