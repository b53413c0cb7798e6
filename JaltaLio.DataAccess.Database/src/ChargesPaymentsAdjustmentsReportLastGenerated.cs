using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// This is a singleton table designed to allow financial reports to be run only once by user, 
	/// while allowing for optimization that TABLE_STATUS provides.
	///  
	/// Table illustration:
	/// PracticeId = 1, LastGenerated = ('2018-04-23 19:00:00'), LastCheckVal ('MkDQ87CZ3UW_nDlRqn_sIw');
	/// PracticeId = 2, LastGenerated = ('2015-08-15 20:00:00'), LastCheckVal ('8_ytAUH6YE60C5yBdzgjNA');
	/// </summary>
	public class ChargesPaymentsAdjustmentsReportLastGenerated : DataAccessObject, IChargesPaymentsAdjustmentsReportLastGenerated
	{
		#region Private methods
		/// <summary>
		/// Update LastCheckVal of the REPORT with a new one.
		/// returns the number of rows updated.
		/// </summary>
		private int updateLastCheckVal(string strLastCheckVal)
		{
			string strSql = "UPDATE {SharedTablesPrefix}ChargesPaymentsAdjustmentsReportLastGenerated SET LastCheckVal = ?strLastCheckVal WHERE PracticeId = ?nPracticeId;";

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "?nPracticeId", Client.LoggedPracticeId },
				{ "?strLastCheckVal", strLastCheckVal }
			};

			Client.Execute(strSql, data, out int rowCount, 30, false, null, true);
			return rowCount;
		}

		/// <summary>
		/// Assuming this would be the first time to run a Financial report, we insert the values
		/// into a new row.
		/// </summary>
		private int insertLastCheckVal(string strLastCheckVal)
		{
			// Placeholder LastGenerated for a newly inserted row, so the first report treats
			// everything since 2000-01-01 as not yet generated. The value is 1 January despite the
			// name.
			DateTime dtNov2000 = new DateTime(2000, 1, 1);

			string strSql = "INSERT INTO {SharedTablesPrefix}ChargesPaymentsAdjustmentsReportLastGenerated (PracticeId, LastGenerated, LastCheckVal) VALUES (?nPracticeId, ?dtLastGenerated, ?strLastCheckVal);";

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "?nPracticeId", Client.LoggedPracticeId },
				{ "?dtLastGenerated", dtNov2000 },
				{ "?strLastCheckVal", strLastCheckVal }
			};

			return Client.Execute(strSql, data, 30, false, null, true);
		}
		#endregion

		#region Interface method(s)
		/// <summary>
		/// Creates a new LastCheckVal and updates the REPORT DB.
		/// </summary>
		public string UpdateLastCheckVal()
		{
			// Create new uniqueness
			string strLastCheckVal = Guid.NewGuid().ToString();

			// first try and update an existing report. If nothing is updated (when the report doesn't exist) then insert a brand new and empty one in.
			int rowCount = updateLastCheckVal(strLastCheckVal);
			// Zero rows means this practice has no row yet. Two first-time callers can both reach
			// the insert; the outcome then depends on the table's keys, which aren't shown here.
			if (rowCount == 0)
			{
				insertLastCheckVal(strLastCheckVal);
			}
			
			return strLastCheckVal;
		}

		/// <summary>
		/// Update the REPORT with a new timestamp.
		/// Make sure strLastCheckVal and LastCheckVal match, or return an error.
		/// </summary>
		public void Update(DateTime dtLastGenerated, string strLastCheckVal)
		{
			// The LastCheckVal condition makes this a compare-and-set: the timestamp moves only
			// for the caller whose check value is still stored.
			string strSql = "UPDATE {SharedTablesPrefix}ChargesPaymentsAdjustmentsReportLastGenerated SET LastGenerated = ?dtLastGenerated WHERE PracticeId = ?nPracticeId AND LastCheckVal = ?strLastCheckVal";

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "?nPracticeId", Client.LoggedPracticeId },
				{ "?dtLastGenerated", dtLastGenerated },
				{ "?strLastCheckVal", strLastCheckVal }
			};

			Client.Execute(strSql, data, out int rowcount, 30, false, null, true);
			// Zero rows means either the check value was replaced by another user or the practice
			// has no row; both are reported as the same concurrency error.
			if (rowcount == 0)
			{
				throw new BadRequestException("Concurrency error", "Another user is running a financial report, try again later");
			}
		}

		/// <summary>
		/// Return a new copy of the REPORT DB.
		/// Check and make sure the LastCheckVal not have changed.
		/// </summary>
		public DataRow Get()
		{
			// Writing a fresh check value first means any later run by another user replaces it,
			// so the comparison below and the LastCheckVal filter in Update both fail for
			// whichever caller was overtaken.
			string strLastCheckVal = UpdateLastCheckVal();

			// NOW() is read from the database server so the report window is measured on the same
			// clock as LastGenerated.
			string strSql = "SELECT NOW() AS Now, LastGenerated, LastCheckVal FROM {SharedTablesPrefix}ChargesPaymentsAdjustmentsReportLastGenerated WHERE PracticeId = ?nPracticeId;";

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "?nPracticeId", Client.LoggedPracticeId }
			};

			DataRow row = Client.GetDataRow(strSql, data, null, true);
			if (row == null)
			{
				throw new Exception("ChargesPaymentsAdjustmentsReportLastGenerated is missing");
			}

			string strDBLastCheckVal = Convert.ToString(row["LastCheckVal"]);
			// A mismatch means another call to UpdateLastCheckVal ran between our write and this
			// read; the caller that wrote last is the one allowed to continue.
			if (strLastCheckVal != strDBLastCheckVal)
			{
				throw new BadRequestException("Concurrency error", "Another user is running a financial report, try again later (1)");
			}

			return row;
		} 
		#endregion
	}
}
