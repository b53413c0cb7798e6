using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Relays reward point reads and writes to the remote service; no checks or sums are done here.
    /// </summary>
    public class PatientAwardPoints: DataAccessObject, IPatientAwardPoints
    {
        public System.Data.DataSet GetByPatientId(int nPatientID, bool bOrderASC)
        {
            var lstParameters = new Dictionary<string, Object>();
            // Keys are the names the service binds by, so their spelling and case must stay as
            // written.
            lstParameters.Add("nPatientID", nPatientID);
            lstParameters.Add("bOrderASC", bOrderASC);

            return Client.GetDataSet("PatientAwardPoints/GetByPatientId", "GET", lstParameters);

        }
        public DataRow GetById(int nPatientAwardPointId)
        {
            var lstParameters = new Dictionary<string, Object>();
            lstParameters.Add("nPatientAwardPointId", nPatientAwardPointId);

            // Shares the bare route with Insert and Delete; only the verb and parameter names tell
            // the calls apart.
            return Client.GetDataRow("PatientAwardPoints", "GET", lstParameters);
        }

        /// <summary>
        /// The key here is "PatientID", unlike "nPatientID" in GetByPatientId, so the two must not
        /// be merged.
        /// </summary>
        public double GetAmountRemainingByPatientId(int PatientID)
        {
            var lstParameters = new Dictionary<string, Object>();

            lstParameters.Add("PatientID", PatientID);

            return Client.Execute<double>("PatientAwardPoints/GetAmountRemainingByPatientId", "GET", lstParameters);
        }

        /// <summary>
        /// Sends ten fields in one POST; the returned int is whatever the service answers, taken as
        /// the new row's id.
        /// </summary>
        public int Insert(int PatientID, string Description, int PatientBillID, int PatientTreatmentPlanID, DateTime Date, double AwardPoints, double AwardPointsAmount, int nRefSourcePosition, 
            double AwardPointsValue, bool UserEntry)
        {
            var lstParameters = new Dictionary<string, Object>();
            lstParameters.Add("PatientID", PatientID);
           lstParameters.Add("Description", Description);
            lstParameters.Add("PatientBillID", PatientBillID);
            lstParameters.Add("PatientTreatmentPlanID", PatientTreatmentPlanID);
            lstParameters.Add("Date", Date);
            lstParameters.Add("AwardPoints", AwardPoints);
            lstParameters.Add("AwardPointsAmount", AwardPointsAmount);
            lstParameters.Add("nRefSourcePosition", nRefSourcePosition);
            lstParameters.Add("AwardPointsValue", AwardPointsValue);
            lstParameters.Add("UserEntry", UserEntry);

            return Client.Execute<int>("PatientAwardPoints", "POST", lstParameters);
        }

        public void Delete(int nPatientAwardPointId)
        {
            var lstParameters = new Dictionary<string, Object>();

            lstParameters.Add("nPatientAwardPointId", nPatientAwardPointId);


            // No result is read back, so a caller cannot tell here whether a row was removed.
            Client.Execute("PatientAwardPoints", "DELETE", lstParameters);
        }
    }
}
