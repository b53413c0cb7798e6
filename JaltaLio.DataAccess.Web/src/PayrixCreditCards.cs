/*
 * Stores and reads a patient's saved Payrix card through the shared Client. Each action has two
 * forms: one keyed by patientId alone, and a ByPracticeMembershipUserName form that also sends the
 * practice membership user name. Reads use GET, updates PUT and deletes DELETE. The bulk read by a
 * list of patient ids uses POST and returns a DataSet instead of a DataRow.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PayrixCreditCards : DataAccessObject, IPayrixCreditCards
    {
        public DataRow Get(int patientId)
        {
            var parameters = new Dictionary<string, object> {
                { "patientId", patientId }
            };
            return Client.GetDataRow("PayrixCreditCards/Get", HttpMethods.GET, parameters);
        }
        /// <summary>
        /// Differs from Get only by adding practiceMembershipUserName to the parameters.
        /// </summary>
        public DataRow GetByPracticeMembershipUserName(string practiceMembershipUserName, int patientId)
        {
            var parameters = new Dictionary<string, object> {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "patientId", patientId }
            };
            return Client.GetDataRow("PayrixCreditCards/GetByPracticeMembershipUserName", HttpMethods.GET, parameters);
        }
        /// <summary>
        /// All ten values, card number and cvv included, go out as named parameters in one PUT, and
        /// the reply comes back as one DataRow.
        /// </summary>
        public DataRow Update(int patientId, string firstName, string lastName, string email, string type, string number, string cvv, string expiration, string zipCode, string nameOnCard)
        {
            var parameters = new Dictionary<string, object>
            {
                { "patientId", patientId },
                { "firstName", firstName },
                { "lastName", lastName },
                { "email", email },
                { "type", type },
                { "number", number },
                { "cvv", cvv },
                { "expiration", expiration },
                { "zipCode", zipCode },
                { "nameOnCard", nameOnCard }
            };
            return Client.GetDataRow("PayrixCreditCards/Update", HttpMethods.PUT, parameters);
        }
        /// <summary>
        /// Same payload as Update, with practiceMembershipUserName placed first; when a key changes
        /// in one method, the other needs the same change to stay in step.
        /// </summary>
        public DataRow UpdateByPracticeMembershipUserName(string practiceMembershipUserName, int patientId, string firstName, string lastName, string email, string type, string number, string cvv, string expiration, string zipCode, string nameOnCard)
        {
            var parameters = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "patientId", patientId },
                { "firstName", firstName },
                { "lastName", lastName },
                { "email", email },
                { "type", type },
                { "number", number },
                { "cvv", cvv },
                { "expiration", expiration },
                { "zipCode", zipCode },
                { "nameOnCard", nameOnCard }
            };
            return Client.GetDataRow("PayrixCreditCards/UpdateByPracticeMembershipUserName", HttpMethods.PUT, parameters);
        }
        public void Delete(int patientId)
        {
            var parameters = new Dictionary<string, object> {
                { "patientId", patientId }
            };
            Client.Execute("PayrixCreditCards/Delete", HttpMethods.DELETE, parameters);
        }
        /// <summary>
        /// Deletion sends no card fields, only the practice user name and patient id.
        /// </summary>
        public void DeleteByPracticeMembershipUserName(string practiceMembershipUserName, int patientId)
        {
            var parameters = new Dictionary<string, object> {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "patientId", patientId }
            };
            Client.Execute("PayrixCreditCards/DeleteByPracticeMembershipUserName", HttpMethods.DELETE, parameters);
        }
        /// <summary>
        /// The whole list goes in one POST body entry, so one call returns a DataSet for all ids.
        /// The method name's lowercase form also appears in the resource path.
        /// </summary>
        public DataSet getByPatientIds(List<int> lstPatientIds)
        {
            var parameters = new Dictionary<string, object>
            {
                { "lstPatientIds", lstPatientIds }
            };
            return Client.GetDataSet("PayrixCreditCards/getByPatientIds", HttpMethods.POST, parameters);
        }
    }
}
