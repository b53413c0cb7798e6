/*
 * Measure queries returning DataTables for a date range: by provider and Measures value, per
 * patient, and three fixed-named queries taking a provider and a PQRMeasures value.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface ICQM : IDataAccessObject
	{
		DataTable GetCQMByDatesAndMeasure(DateTime dtStart, DateTime dtEnd, int nProviderId, Measures eMeasure);
		DataTable GetCQMMeasures(Measures eMeasure, int nPatientId, DateTime dtStart, DateTime dtEnd);
		DataTable GetNQF0421(DateTime dtStart, DateTime dtEnd, int nProviderId, PQRMeasures eMeasure);
		DataTable GetNQF0028(DateTime dtStart, DateTime dtEnd, int nProviderId, PQRMeasures eMeasure);
		DataTable GetNQF0027(DateTime dtStart, DateTime dtEnd, int nProviderId, PQRMeasures eMeasure);
	}
}
