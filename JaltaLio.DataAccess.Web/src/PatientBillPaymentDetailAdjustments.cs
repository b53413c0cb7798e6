/*
 * Manages adjustment rows tied to a payment and charge-detail pair through the inherited Client.
 * Insert, Update, Delete and GetById share the base route PatientBillPaymentDetailAdjustments and
 * differ only by verb: POST, PUT, DELETE and GET. The list, total and existence checks use
 * sub-routes and are keyed by the payment id and charge detail id together. Rows are created under
 * that pair but are later changed, read or removed by their own adjustment id.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PatientBillPaymentDetailAdjustments : DataAccessObject, IPatientBillPaymentDetailAdjustments
    {
        /// <summary>
        /// The payment key is spelled nPatientBillPaymentID, with a capital D, in every pair-keyed
        /// call here. PatientBillPaymentDetail spells it nPatientBillPaymentId, and keys go out as
        /// written.
        /// </summary>
        public DataSet GetByPatientBillPaymentId(int nPatientBillPaymentID, int nPatientChargeDetailId)
       {
            var parameters = new Dictionary<string, Object>();

            parameters.Add("nPatientBillPaymentID", nPatientBillPaymentID);
            parameters.Add("nPatientChargeDetailId", nPatientChargeDetailId);

            return Client.GetDataSet("PatientBillPaymentDetailAdjustments/GetByPatientBillPaymentId", "GET", parameters);

        }

       /// <summary>
       /// dUnits and dAmount pass through as doubles with no checks, so zero or negative values
       /// reach the endpoint unchanged. The int is whatever Execute&lt;int&gt; yields for the POST.
       /// </summary>
       public int Insert(int nPatientBillPaymentID, int nPatientChargeDetailId, double dUnits, double dAmount, int nClaimAdjustmentReasonId)
        {

            var parameters = new Dictionary<string, Object>();

            parameters.Add("nPatientBillPaymentID", nPatientBillPaymentID);
            parameters.Add("nPatientChargeDetailId", nPatientChargeDetailId);
            parameters.Add("dUnits", dUnits);
            parameters.Add("dAmount", dAmount);
            parameters.Add("nClaimAdjustmentReasonId", nClaimAdjustmentReasonId);

            return Client.Execute<int>("PatientBillPaymentDetailAdjustments", "POST", parameters);
        }

        /// <summary>
        /// Only units, amount and reason are sent with the adjustment id, so this call cannot move
        /// a row to another payment or charge detail.
        /// </summary>
        public void Update(int nPatientBillPaymentDetailAdjustmentId, double dUnits, double dAmount, int nClaimAdjustmentReasonId)
        {

            var parameters = new Dictionary<string, Object>();


            parameters.Add("dUnits", dUnits);
            parameters.Add("dAmount", dAmount);
            parameters.Add("nClaimAdjustmentReasonId", nClaimAdjustmentReasonId);
            parameters.Add("nPatientBillPaymentDetailAdjustmentId", nPatientBillPaymentDetailAdjustmentId);

            Client.Execute("PatientBillPaymentDetailAdjustments", "PUT", parameters);
        }

        /// <summary>
        /// Only the adjustment id is sent; the pair the row belongs to is not needed to remove it.
        /// </summary>
        public void Delete(int nPatientBillPaymentDetailAdjustmentId)
        {

            var parameters = new Dictionary<string, Object>();

            parameters.Add("nPatientBillPaymentDetailAdjustmentId", nPatientBillPaymentDetailAdjustmentId);

            Client.Execute("PatientBillPaymentDetailAdjustments", "DELETE", parameters);
        }

        public DataRow GetById(int nPatientBillPaymentDetailAdjustmentId)
        {
            var parameters = new Dictionary<string, Object>();

            parameters.Add("nPatientBillPaymentDetailAdjustmentId", nPatientBillPaymentDetailAdjustmentId);

            return Client.GetDataRow("PatientBillPaymentDetailAdjustments", "GET", parameters);
        }

        /// <summary>
        /// Uses the same two keys as GetByPatientBillPaymentId and HasByPatientBillPaymentId, so
        /// all three can be asked about one pair in turn.
        /// </summary>
        public double GetTotal(int nPatientBillPaymentID, int nPatientChargeDetailId)
        {
            var parameters = new Dictionary<string, Object>();

            parameters.Add("nPatientBillPaymentID", nPatientBillPaymentID);
            parameters.Add("nPatientChargeDetailId", nPatientChargeDetailId);

            return Client.Execute<double>("PatientBillPaymentDetailAdjustments/GetTotal", "GET", parameters);

        }

        /// <summary>
        /// Gives a yes or no for the pair without fetching the rows that GetByPatientBillPaymentId
        /// returns.
        /// </summary>
        public bool HasByPatientBillPaymentId(int nPatientBillPaymentID, int nPatientChargeDetailId)
        {
            var parameters = new Dictionary<string, Object>();

            parameters.Add("nPatientBillPaymentID", nPatientBillPaymentID);
            parameters.Add("nPatientChargeDetailId", nPatientChargeDetailId);

            return Client.Execute<bool>("PatientBillPaymentDetailAdjustments/HasByPatientBillPaymentId", "GET", parameters);
        }

    }
}
