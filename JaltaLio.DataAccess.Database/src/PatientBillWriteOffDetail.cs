/*
 * Reads, changes and adds rows of patientbillwriteoffdetail, each tying a patient bill, a bill
 * payment and a charge detail to a patient write-off amount and an insurance write-off amount.
 * Every method builds a parameterized SQL statement from a name-to-value dictionary and hands it
 * to the inherited Client, so nothing is kept between calls. A caller can look up the row for a
 * payment and charge pair with GetIdByPatientChargeDetailId, then change its amounts with Update
 * or add a new row with Insert.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientBillWriteOffDetail : DataAccessObject, IPatientBillWriteOffDetail
    {

        public int GetIdByPatientChargeDetailId(int PatientChargeDetailId, int PatientBillPaymentId)
        {
            // The match needs both the payment and the charge detail, so one charge can hold a
            // separate row for each payment. The int returned is whatever Client.GetValue makes of
            // this SELECT *.
            string sql = "SELECT * FROM patientbillwriteoffdetail WHERE PatientBillPaymentID = ?PatientBillPaymentID AND PatientChargeDetailID = ?PatientChargeDetailID;";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?PatientBillPaymentID", PatientBillPaymentId);
            parameters.Add("?PatientChargeDetailID", PatientChargeDetailId);
            return Client.GetValue<int>(sql, parameters);

        }

        public void Update(int PatientBillWriteOffDetailId, double PatientWriteOff, double InsuranceWriteOff)
        {
            // Both amounts are overwritten rather than added to, so callers must pass the full new
            // values.
            string sql = "UPDATE patientbillwriteoffdetail SET PatientWriteOff = ?PatientWriteOff, InsuranceWriteOff = ?InsuranceWriteOff WHERE PatientBillWriteOffDetailId = ?PatientBillWriteOffDetailId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?PatientWriteOff", PatientWriteOff);
            parameters.Add("?InsuranceWriteOff", InsuranceWriteOff);
            parameters.Add("?PatientBillWriteOffDetailId", PatientBillWriteOffDetailId);
            Client.Execute(sql, parameters);

        }


        public int Insert(int PatientBillId, int PatientChargeDetailId, int PatientBillPaymentId, double PatientWriteOff, double InsuranceWriteOff)
        {
            string sql = "INSERT INTO patientbillwriteoffdetail(patientbillID, patientbillpaymentid, patientchargedetailid, InsuranceWriteOff, PatientWriteOff) VALUES (?patientbillID, ?patientbillpaymentid, ?patientchargedetailid, ?InsuranceWriteOff, ?PatientWriteOff);";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?patientbillID", PatientBillId);
            parameters.Add("?patientbillpaymentid", PatientBillPaymentId);
            parameters.Add("?patientchargedetailid", PatientChargeDetailId);
            parameters.Add("?PatientWriteOff", PatientWriteOff);
            parameters.Add("?InsuranceWriteOff", InsuranceWriteOff);
            // Passes back whatever Client.Execute reports for the insert.
            return Client.Execute(sql, parameters);
        }
    }
}
