/*
 * Posts a dictionary of selected int pairs through the shared Client to InsertAll and returns no
 * result.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class PatientBillsWithBalanceDue : DataAccessObject, IPatientBillsWithBalanceDue
    {
        public void InsertAll(Dictionary<int, int> dirSelected)
        {
            // The key is the parameter name dirSelected, via nameof.
            var args = new Dictionary<string, object>
            {
                { nameof(dirSelected), dirSelected }
            };

            Client.Execute("PatientBillsWithBalanceDue/InsertAll", "POST", args);
        }
    }
}
