/*
 * Lists a patient's account rows as a DataSet and adds one with an account number, credit limit,
 * current balance and openTuBuy amount through the inherited Client. Insert uses lower camel case
 * keys such as "patientId", sends its amounts as double values, and returns nothing.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    public class PatientsCareCredit : DataAccessObject, IPatientsCareCredit { 
        public DataSet GetByPatientId(int nPatientId) {
            return Client.GetDataSet("PatientsCareCredit/GetByPatientId", "GET", new Dictionary<string, object> {
                { "nPatientId", nPatientId }
            });
        }

        public void Insert(int patientId, string accountNumber, double creditLimit, double currentBalance, double openTuBuy) {
            Client.Execute("PatientsCareCredit", "POST", new Dictionary<string, object> {
                { "patientId", patientId },
                { "accountNumber", accountNumber },
                { "creditLimit", creditLimit },
                { "currentBalance", currentBalance },
                { "openTuBuy", openTuBuy }
            });
        }
    }
}
