/*
 * Adds one row linking a sales package to a bill quote, with an optional membership plan id.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class GroupedSalesPackages : DataAccessObject, IGroupedSalesPackages
    {
        /// <summary>
        /// When nPatientMembershipPlanId is omitted it is stored as 0. The return value is whatever
        /// Client.Execute reports for the insert.
        /// </summary>
        public Int32 Insert(Int32 npatientbillquoteid, Int32 nsalespackageid, Int32 nPatientMembershipPlanId = 0) {
            string strSQL = "INSERT INTO groupedsalespackages(patientbillquoteid, salespackageid, PatientMembershipPlanId) VALUES (?npatientbillquoteid, ?nsalespackageid, ?PatientMembershipPlanId);";

            System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>() {
                { "?npatientbillquoteid", npatientbillquoteid },
                { "?nsalespackageid", nsalespackageid },
                { "?PatientMembershipPlanId", nPatientMembershipPlanId }
            };

            return Client.Execute(strSQL, parameters);
        }
    }
}
