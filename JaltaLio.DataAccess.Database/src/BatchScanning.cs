/*
 * Records a batch scanning run with its scanning date and the ID of the user the Client reports as
 * logged in.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class BatchScanning : DataAccessObject, IBatchScanning
    {
        public int Insert(DateTime dtScanningDate)
        {
            // CreatedUserId comes from Client.LoggedUserId, not from a parameter;
            // BatchScanningDocuments.GetAll later filters documents on it.
            string qry = "INSERT INTO BatchScanning (ScanningDate, CreatedUserId) VALUES (?ScanningDate, ?CreatedUserId)";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?ScanningDate", dtScanningDate },
                { "?CreatedUserId", this.Client.LoggedUserId }
            };
            return Client.Execute(qry, param);
        }

    }
}
