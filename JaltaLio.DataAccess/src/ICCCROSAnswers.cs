/*
 * Cacheable answer rows under a clinical chief complaint id, each also carrying nROSTemplateId,
 * question, answer, order and comment. Insert sets its trace value and binds the complaint id, and
 * Delete is keyed by complaint id.
 */
namespace JaltaLio.DataAccess
{
	public interface ICCCROSAnswers : IDataAccessObject, IDataAccessCacheObject
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentCCCROSAnswerId)]
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentClinicalChiefComplaintId, "nCChiefComplaintID")]
		int Insert(int nCChiefComplaintID, int nROSTemplateId, int nQuestionId, int nAnswerId, int nOrderNum, string strComment);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentClinicalChiefComplaintId, "nCChiefComplaintID")]
		void Delete(int nCChiefComplaintID);
	}
}
