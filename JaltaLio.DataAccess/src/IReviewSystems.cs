/*
 * Declares inserts and updates of review systems by name, template id and disabled flag; Update is
 * keyed by nReviewSystemID and Insert returns an int.
 */
using JaltaLio.DataAccess;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	public interface IReviewSystems : IDataAccessObject, IDataAccessCacheObject
	{
		int Insert(string strSystemName, int nROSTemplateId, bool bDisabled);
		void Update(int nReviewSystemID, string strSystemName, int nROSTemplateId, bool bDisabled);
	}
}
