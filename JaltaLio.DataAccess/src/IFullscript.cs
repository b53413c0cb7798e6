/*
 * Declares authorization with an external service for the logged-in user or a given user id, and
 * revocation for either. It also reads the account, a DataSet of practitioners, and a treatment
 * plan link for a patient and practitioner id string.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IFullscript : IDataAccessObject
    {
        DataRow GetAuthorizationUrls();
        DataRow AuthorizeByLoggedUserId(string strAccessCode);
        DataRow AuthorizeByUserId(int nUserId, string strAccessCode);
        void RevokeByLoggedUserId();
        void RevokeByUserId(int nUserId);
        DataRow GetAccount();
        DataSet GetPractitioners();
        string GetTreatmentPlanLink(int nPatientId, string strFullscriptPractitionerId);
    }
}
