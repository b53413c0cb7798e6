/*
 * Declares reads of per-user meeting records: a practice-wide count and a row by user id.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IUsersGoToMeeting : IDataAccessObject
	{
        #region "methods"

        int GetCountByPractice();
        System.Data.DataRow GetByUserId(int nUserId);

        #endregion
    }
}
