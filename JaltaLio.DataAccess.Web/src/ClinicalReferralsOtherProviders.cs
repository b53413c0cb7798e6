/*
 * Handles adding, reading, changing and removing a patient's referrals to outside providers, each
 * as one call on the inherited Client. Each method packs its arguments into a dictionary keyed by
 * the exact names the route expects. It then passes a route string, a verb string and that
 * dictionary. List reads return a DataSet, single reads a DataRow and inserts an int. No method
 * here touches a cache or shares state, so calls need no set order.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalReferralsOtherProviders : DataAccessObject, IClinicalReferralsOtherProviders
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // Keys are sent exactly as spelled. A duplicate key in an initializer like this throws
            // ArgumentException when the dictionary is built.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataSet("ClinicalReferralsOtherProviders/GetByPatientForListView", "GET", parameters);
        }

        /// <summary>
        /// Uses the bare route with GET. The Id key alone picks the record, and the result is one
        /// DataRow rather than a DataSet.
        /// </summary>
        public DataRow GetById(int Id)
        {
            var parameters = new Dictionary<string, object>
            {
                { "Id", Id }
            };

            return Client.GetDataRow("ClinicalReferralsOtherProviders", "GET", parameters);
        }

        public int Insert(int PatientId, System.DateTime Date, string ReferredTo, string Phone, string Address, string City, string State, string Zip, string Reason)
        {
            var parameters = new Dictionary<string, object>
            {
                { "PatientId", PatientId }, { "Date", Date }, { "ReferredTo", ReferredTo }, { "Phone", Phone }, { "Address", Address }, { "City", City }, { "State", State }, { "Zip", Zip }, { "Reason", Reason }
            };

            // The int from Execute<int> goes back to the caller as is, with no check here.
            return Client.Execute<int>("ClinicalReferralsOtherProviders", "POST", parameters);
        }

        /// <summary>
        /// Unlike Insert, no PatientId is sent and the record is picked by Id alone. Every editable
        /// field goes out on each call, since this class has no partial update.
        /// </summary>
        public void Update(int Id, System.DateTime Date, string ReferredTo, string Phone, string Address, string City, string State, string Zip, string Reason)
        {
            var parameters = new Dictionary<string, object>
            {
                { "Id", Id }, { "Date", Date }, { "ReferredTo", ReferredTo }, { "Phone", Phone }, { "Address", Address }, { "City", City }, { "State", State }, { "Zip", Zip }, { "Reason", Reason }
            };

            Client.Execute("ClinicalReferralsOtherProviders", "PUT", parameters);
        }

        public void Delete(int Id)
        {
            var parameters = new Dictionary<string, object>
            {
                { "Id", Id }
            };

            // Reuses the bare route with the DELETE verb and sends only the Id key.
            Client.Execute("ClinicalReferralsOtherProviders", "DELETE", parameters);
        }
    }
}
