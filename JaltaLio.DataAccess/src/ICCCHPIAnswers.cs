/*
 * Cacheable answer rows under a clinical chief complaint id, each with question, answer, order and
 * comment. Delete is keyed by the complaint id, not an answer id.
 */
namespace JaltaLio.DataAccess
{
	public interface ICCCHPIAnswers : IDataAccessObject, IDataAccessCacheObject
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentCCCHPIAnswerId)]
		int Insert(int nCChiefComplaintID, int nQuestionId, int nAnswerId, int nOrderNum, string strComment);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentClinicalChiefComplaintId, "nCChiefComplaintID")]
		void Delete(int nCChiefComplaintID);
	}
}
