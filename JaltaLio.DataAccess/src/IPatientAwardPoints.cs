/*
 * Covers award-point entries for a patient. It lists them by patient with an ordering flag,
 * fetches one row by its own id and reads a remaining amount as a double. It also inserts an entry
 * that returns an int and deletes an entry by id.
 */
#region referenced namespaces

using System;
using System.Data;

#endregion

namespace JaltaLio.DataAccess
{
    public interface IPatientAwardPoints : IDataAccessObject
    {
        #region Selects

        DataSet GetByPatientId(int nPatientID, bool bOrderASC);

        DataRow GetById(int nPatientAwardPointId);

        double GetAmountRemainingByPatientId(int PatientID);

        /// <summary>
        /// Insert
        /// </summary>
        int Insert(int PatientID, string Description, int PatientBillID,
                          int PatientTreatmentPlanID, DateTime Date, double AwardPoints,
                          double AwardPointsAmount, int nRefSourcePosition,
                          double AwardPointsValue, bool UserEntry);

        /// <summary>
        /// Delete
        /// </summary>
        void Delete(int nPatientAwardPointId);

        #endregion
    }
}
