/*
 * Contract for batch messages. It lists them for any date, for one day or for a start-to-end
 * range, and looks up a row or its storage id. Insert sets the batch-message trace value, and
 * Cancel binds nBatchMessageId to it.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface IBatchMessages : IDataAccessObject
	{
		DataSet GetByAnyDate();

		DataSet GetByToday(DateTime dt);

		DataSet GetByStartDateEndDate(DateTime dtStart, DateTime dtEnd);

		DataRow GetById(int nBatchMessageId);

		int GetStorageIdById(int nBatchMessageId);

		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentBatchMessageId)]
		int Insert(System.DateTime dtStart, string strSubject, int nTemplateId, string strTemplateName, bool bType);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentBatchMessageId, "nBatchMessageId")]
		void Cancel(int nBatchMessageId);
	}
}
