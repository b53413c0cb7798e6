/*
 * Declares the data-access contract for appointment sync records, each addressed by a patient
 * appointment id and an office appointment id, plus per-user bulk deletion and counting. On each
 * single-record method, tracing attributes bind those two parameters to the current patient and
 * office appointment trace values. The user-scoped methods bind nUserId to the logged-user trace
 * value instead.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public interface IAppointmentSync : IDataAccessObject
	{
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentPatientAppointmentId, "nPatientAppointmentId")]
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentOfficeAppointmentId, "nOfficeAppointmentId")]
		void UpdateLastModified(int nPatientAppointmentId, int nOfficeAppointmentId);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentPatientAppointmentId, "nPatientAppointmentId")]
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentOfficeAppointmentId, "nOfficeAppointmentId")]
		void UpdateLastSync(int nApptUserId, int nPatientAppointmentId, int nOfficeAppointmentId);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentPatientAppointmentId, "nPatientAppointmentId")]
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentOfficeAppointmentId, "nOfficeAppointmentId")]
		void Delete(int nApptUserId, int nPatientAppointmentId, int nOfficeAppointmentId);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.LoggedUserId, "nUserId")]
		void DeleteByUserId(int nUserId);

		/// <summary>
		/// Patient and office appointment ids arrive as two separate lists beside the user id, and
		/// only nUserId is bound to a tracing value.
		/// </summary>
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.LoggedUserId, "nUserId")]
		void DeleteByUserIdAndLists(int nUserId, List<int> lstPatientAppointmentsIds, List<int> lstOfficeAppointmentsIds);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.LoggedUserId, "nUserId")]
		int GetCountByUserId(int nUserId);
	}
}
