/*
 * Inserts and deletes a link keyed by a bill id and a clinical problem id. Insert returns an int.
 */
#region referenced namespaces


#endregion

namespace JaltaLio.DataAccess
{
    public interface IPatientBillProblems : IDataAccessObject
    {
        #region Insert/Update

        int Insert(int nPatientBillId, int nClinicalProblemId);

        void Delete(int nPatientBillId, int nClinicalProblemId);
        #endregion
    }
}
