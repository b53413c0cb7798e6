/*
 * Keeps download timestamps in a single PrescriptionDownloads row with Id 1. The reader falls back
 * to today's server date when that row is missing. Each updater first makes sure the row exists,
 * seeding all three timestamps with the minimum date from PatientPrescriptionDownloads. It then
 * overwrites only its own column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database 
{
	public class PrescriptionDownloads : DataAccessObject, IPrescriptionDownloads 
	{
		public DateTime GetLastPrescriptionDownload()
		{
			// Today's server date at midnight is returned when no row with Id 1 exists.
			DateTime dtResult = Client.JaltaLioClock.GetServerDateTime().Date;
			string strSQL = "SELECT LastPrescriptionDownload FROM PrescriptionDownloads WHERE Id = 1";
			DataRow dr = Client.GetDataRow(strSQL);
			if(dr != null) dtResult = Convert.ToDateTime(dr["LastPrescriptionDownload"]);
			return dtResult;
		}
	
		public void UpdateLastPrescriptionDownload(DateTime dtLastDownload)
		{
			// The UPDATE below would change nothing if row 1 were missing, so the row is created
			// first.
			insertIfNotExists();
			string strSQL = "UPDATE PrescriptionDownloads SET LastPrescriptionDownload = ?LastDownload WHERE Id = 1";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?LastDownload", dtLastDownload);
			Client.Execute(strSQL, p);
		}

		public void UpdateLastRefillDownload1(DateTime dtLastDownload)
		{
			insertIfNotExists();
			string strSQL = "UPDATE PrescriptionDownloads SET LastRefillDownload1 = ?LastDownload WHERE Id = 1";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?LastDownload", dtLastDownload);
			Client.Execute(strSQL, p);
		}

		public void UpdateLastRefillDownload2(DateTime dtLastDownload)
		{
			insertIfNotExists();
			string strSQL = "UPDATE PrescriptionDownloads SET LastRefillDownload2 = ?LastDownload WHERE Id = 1";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?LastDownload", dtLastDownload);
			Client.Execute(strSQL, p);
		}

		private void insertIfNotExists()
		{
			if(exists()) return;
			// All three columns start at this date, so columns not yet updated read back as this
			// value.
			DateTime dtMinDateTime = Client.PatientPrescriptionDownloads.GetMinDate();
			string strSQL = "INSERT INTO PrescriptionDownloads(Id, LastPrescriptionDownload, LastRefillDownload1, LastRefillDownload2) VALUES (1, ?LastPrescriptionDownload, ?LastRefillDownload1, ?LastRefillDownload2)";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?LastPrescriptionDownload", dtMinDateTime);
			p.Add("?LastRefillDownload1", dtMinDateTime);
			p.Add("?LastRefillDownload2", dtMinDateTime);
			Client.Execute(strSQL, p);
		}

		private bool exists()
		{
			string strSQL = "SELECT count(*) as count FROM PrescriptionDownloads WHERE Id = 1";
			// Counts rows with Id 1; a count above zero means the row exists and no insert is
			// needed.
			return Client.GetValue<int>(strSQL) > 0;
		}
	}
}
