/*
 * Wraps a patient's award-point records in calls to the inherited Client. Each method packs its
 * arguments into a name-to-value dictionary and sends it with a route and an HTTP verb string.
 * GetById (GET), Insert (POST) and Delete (DELETE) share the base route PatientAwardPoints, so
 * only the verb tells them apart. The two lookups by patient use their own sub-routes. No state is
 * kept between calls.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PatientAwardPoints: DataAccessObject, IPatientAwardPoints
    {
        /// <summary>
        /// The sort direction is not applied here; bOrderASC travels as a plain parameter beside
        /// the patient id.
        /// </summary>
        public System.Data.DataSet GetByPatientId(int nPatientID, bool bOrderASC)
        {
            var parameters = new Dictionary<string, Object>();
            parameters.Add("nPatientID", nPatientID);
            parameters.Add("bOrderASC", bOrderASC);

            return Client.GetDataSet("PatientAwardPoints/GetByPatientId", "GET", parameters);

        }
        public DataRow GetById(int nPatientAwardPointId)
        {
            var parameters = new Dictionary<string, Object>();
            parameters.Add("nPatientAwardPointId", nPatientAwardPointId);

            return Client.GetDataRow("PatientAwardPoints", "GET", parameters);
        }

        /// <summary>
        /// The id key here is PatientID, not nPatientID as in GetByPatientId. Keys go out as
        /// spelled, so renaming one changes what the endpoint receives.
        /// </summary>
        public double GetAmountRemainingByPatientId(int PatientID)
        {
            var parameters = new Dictionary<string, Object>();

            parameters.Add("PatientID", PatientID);

            return Client.Execute<double>("PatientAwardPoints/GetAmountRemainingByPatientId", "GET", parameters);
        }

        /// <summary>
        /// All ten arguments become separate keys, and nRefSourcePosition is the only one with the
        /// n prefix. The int is whatever Client.Execute&lt;int&gt; yields for the POST.
        /// </summary>
        public int Insert(int PatientID, string Description, int PatientBillID, int PatientTreatmentPlanID, DateTime Date, double AwardPoints, double AwardPointsAmount, int nRefSourcePosition, 
            double AwardPointsValue, bool UserEntry)
        {
            var parameters = new Dictionary<string, Object>();
            parameters.Add("PatientID", PatientID);
           parameters.Add("Description", Description);
            parameters.Add("PatientBillID", PatientBillID);
            parameters.Add("PatientTreatmentPlanID", PatientTreatmentPlanID);
            parameters.Add("Date", Date);
            parameters.Add("AwardPoints", AwardPoints);
            parameters.Add("AwardPointsAmount", AwardPointsAmount);
            parameters.Add("nRefSourcePosition", nRefSourcePosition);
            parameters.Add("AwardPointsValue", AwardPointsValue);
            parameters.Add("UserEntry", UserEntry);

            return Client.Execute<int>("PatientAwardPoints", "POST", parameters);
        }

        /// <summary>
        /// Nothing is returned; the outcome is left to what Client.Execute does with the DELETE.
        /// </summary>
        public void Delete(int nPatientAwardPointId)
        {
            var parameters = new Dictionary<string, Object>();

            parameters.Add("nPatientAwardPointId", nPatientAwardPointId);


            Client.Execute("PatientAwardPoints", "DELETE", parameters);
        }
    }
}
