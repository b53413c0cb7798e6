/*
 * Stores and reads saved report searches: named configurations tied to a report and, for listing
 * and seeding, to the logged-in user. Reads go through GetById, and the Description and
 * Configuration helpers turn a missing row into an empty string. Writes stamp the current user as
 * owner. InsertDefaultReportSearchIfNeeded seeds twelve default searches for a report the user has
 * none for, but only when nReport is 0. It then rewrites the payment-method labels in the third
 * colon-separated field of certain searches into numeric ids from Client.PaymentMethods, with the
 * changes written through UpdateConfiguration.
 */
using System;
using System.Data;
using JaltaLio.Tracing;
using System.Collections.Generic;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Business Access Object - ReportSearches table
	/// </summary>
	public class ReportSearches : DataAccessObject, IReportSearches
	{
		// SELECT Report Searches by report id
		public DataSet GetForComboBox(int nReportId)
		{
			// Lists only the logged-in user's searches for the report whose DeletedUserId is 0, so
			// a search flagged with a deleting user's id is hidden from the combo box; rows come
			// back sorted by Name.
			string sql = @"SELECT ReportSearchId, Name
                            FROM ReportSearches WHERE UserId=?userid AND ReportId = ?ReportId AND DeletedUserId=0 ORDER BY Name";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?ReportId", nReportId },
				{ "?userid", Client.LoggedUserId }
			};

			return Client.GetDataSet( sql, parameters );
		}

		// GET Report Search by ReportSearchId
		public DataRow GetById(int nReportId)
		{
			// The argument is compared with ReportSearchId, not ReportId, and no user filter
			// applies, so any user's search can be read by its id.
			string sql = "SELECT * FROM ReportSearches WHERE ReportSearchId = ?ReportSearchId";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?ReportSearchId", nReportId }
			};

			return Client.GetDataRow( sql, parameters );
		}

		// GET Report Search Description by ReportSearchId
		public string GetDescriptionById(int nReportId)
		{
			// Fetches the whole row and keeps only Description; when GetById returns null the
			// result is an empty string, and Convert.ToString also turns a DBNull column into an
			// empty string, so callers can't tell a missing search from a blank description.
			DataRow dr = GetById(nReportId);
			if (dr != null)
				return Convert.ToString(dr["Description"]);

			return string.Empty;
		}

		// GET Report Search Configuration by ReportSearchId
		public string GetConfigurationById(int nReportId)
		{
			// Same pattern for the Configuration column: an empty string means no row, a NULL
			// column or a blank configuration.
			DataRow dr = GetById(nReportId);
			if (dr != null)
				return Convert.ToString(dr["Configuration"]);

			return string.Empty;
		}

		// GET various report searches for translations
		private DataTable GetToReplaceConfiguration()
		{
			// Picks the current user's three seeded searches that still hold label text, matched
			// by both Name and a label from their default configuration; once the labels are
			// rewritten to ids the LIKE filter no longer matches a row, unless that text appears
			// elsewhere in its configuration.
			string sql = "SELECT * FROM ReportSearches WHERE UserId = ?UserId"
							+ " AND ( (Name = 'END OF DAY' AND Configuration LIKE '%Cash%') OR (Name = 'BD/Aspire Points' AND Configuration LIKE '%Brilliant Distinctions%') OR (Name = 'Credit Card Payments' AND Configuration LIKE '%Visa%') )";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?UserId", Client.LoggedUserId }
			};

			return Client.GetDataTable( sql, parameters );
		}

		// INSERT Report Search
		public int Insert(int nReportId, string strName, string strDescription,
			string strConfiguration)
		{
			// The owner is always the logged-in user; the caller supplies only the report and the
			// text fields, and the value Client.Execute returns is passed back.
			string strInsert = "INSERT INTO ReportSearches (UserId, ReportId, Name, Description, Configuration) "
								+ "VALUES (?UserId, ?ReportId, ?Name, ?Description, ?Configuration)";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?UserId", Client.LoggedUserId },
				{ "?ReportId", nReportId },
				{ "?Name", strName },
				{ "?Description", strDescription },
				{ "?Configuration", strConfiguration }
			};

			return Client.Execute( strInsert, parameters );
		}

		// UPDATE Report Search
		public void Update(int nReportSearchId, int nReportId, string strName, string strDescription,
			string strConfiguration)
		{
			// Overwrites every column, UserId included, so saving a search assigns it to the
			// logged-in user whoever created it; the row is found by ReportSearchId alone.
			string strUpdate = "UPDATE ReportSearches SET UserId=?UserId, ReportId=?ReportId,"
								+ " Name=?Name, Description=?Description, Configuration=?Configuration"
								+ " WHERE ReportSearchId=?ReportSearchId";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?UserId", Client.LoggedUserId },
				{ "?ReportId", nReportId },
				{ "?Name", strName },
				{ "?Description", strDescription },
				{ "?Configuration", strConfiguration },
				{ "?ReportSearchId", nReportSearchId }
			};

			Client.Execute( strUpdate, parameters );
		}

		// UPDATE Report Search Configuration
		public void UpdateConfiguration(int nReportSearchId, string strConfiguration)
		{
			// Touches only Configuration and leaves owner, name and description as they are; the
			// label rewrite below relies on this.
			string strUpdate = "UPDATE ReportSearches SET Configuration = ?Configuration" +
								" WHERE ReportSearchId = ?ReportSearchId";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?Configuration", strConfiguration },
				{ "?ReportSearchId", nReportSearchId }
			};

			Client.Execute( strUpdate, parameters );
		}

		// DELETE Report Search
		public void Delete(int nReportSearchId)
		{
			// Removes the row outright, unlike the DeletedUserId flag that GetForComboBox filters
			// on.
			string sql = "DELETE FROM ReportSearches WHERE ReportSearchId=?ReportSearchId";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?ReportSearchId", nReportSearchId }
			};

			Client.Execute( sql, parameters );
		}

		/// <summary>
		/// Seeding needs both nReport == 0 and no existing search for this user and nReportId; the
		/// rewrite pass needs only nReport == 0, so it also converts searches seeded on an earlier
		/// call.
		/// </summary>
		public void InsertDefaultReportSearchIfNeeded(int nReport, int nReportId)
		{
			// exists counts every row for the user and report, including ones flagged through
			// DeletedUserId, so a user whose searches were all flagged is not seeded again.
			if (!exists(nReportId, Client.LoggedUserId) && nReport == 0)
			{
				StringBuilder strInsert = new StringBuilder();

				// Twelve INSERT statements, one per line, form a single command text sent in one
				// Execute call with one shared parameter set; the name, description and
				// configuration literals are stored exactly as written.
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'Payments – Cash In','All payments (not deleted) for locked invoices in date range sorted by facility name, then patient with subtotals by Facility','0:10:0:0:93849225:2:0:0:0:0:0:0:4:10:0:::0:0:0::');");
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'Payments by Coordinator','All payments (not deleted) for locked invoices dated in date range sorted by facility name, coordinator name, and patient with subtotals by coordinator and facility','0:10:0:0:562571017:10:0:0:0:0::0:4:10:0:::0:0:0::');");
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'Payments by Procedure','All payments (not deleted) for locked invoices dated in date range sorted by facility name, procedure and patient with subtotals by procedure and facility','0:10:0:0:545293385:12:0:0:0:0::0:4:10:0:::0:0:0::');");
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'Payments by Product','All payments (not deleted) for locked invoices dated in date range sorted by facility name, product name and patient with subtotals by product name and facility','0:10:0:0:545326153:13:0:0:0:0::0:4:10:0:::0:0:0::');");
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'Payments by Payment Method','All payments (not deleted) for locked invoices dated in date range sorted by facility name, payment method, and patient with subtotals by payment method and facility','0:10:0:0:553125387:17:0:0:0:0::0:4:10:0:::0:0:0::');");
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'Payments by Payment Type','All payments (not deleted) for locked invoices dated in date range sorted by facility name, payment type, and patient with subtotals by payment type and facility','0:10:0:0:553125451:16:0:0:0:0::0:4:10:0:::0:0:0::');");
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'Payments by Provider','All payments (not deleted) for locked invoices dated in date range sorted by facility name, provider name, and patient with subtotals by provider name and facility','0:10:0:0:612894217:5:0:0:0:0::0:4:10:0:::0:0:0::');");
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'Payments Deposit Ticket','All cash and check payments (not deleted) for locked invoices dated in date range sorted by facility name, payment method, and patient with subtotals by payment method and facility','0:10:1-2:0:8390273:17:0:0:0:0:0:0:4:10:0:::0:0:0::');");
				// This row and the next non-empty ones carry pipe-separated payment-method labels
				// in their third colon-separated field; these are the rows
				// GetToReplaceConfiguration finds for the rewrite pass.
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'END OF DAY','','0:10:Cash|Check|Visa|Mastercard|Amex|Discover|SecurePayNOW|CareCredit:0:548933449:0:18:0:0:0::0:4:10:0:::0:0:0::');");
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'BD/Aspire Points','','0:10:Brilliant Distinctions|Other:0:548933449:0:18:0:0:0::0:4:10:0:::0:0:0::');");
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'Insurance Payments','','0:10:0:0:548933449:0:18:0:0:0::0:3:10:0:::0:0:0::');");
				strInsert.AppendLine("INSERT INTO ReportSearches (Userid, ReportId, Name, Description, Configuration) VALUES (?Userid, ?ReportId, 'Credit Card Payments','','0:10:Visa|Mastercard|Amex|Discover|SecurePayNOW|Credit Card:0:951586633:0:18:0:0:0::0:4:10:0:::0:0:0::');");

				Dictionary<string, object> parameters = new Dictionary<string, object> {
					{ "?UserId", Client.LoggedUserId },
					{ "?ReportId", nReportId }
				};

				Client.Execute( strInsert.ToString(), parameters );
			}

			if (nReport == 0)
			{
				//we need to update the configs for some translations that we do have enough data to do the translations in the database.
				DataTable dt = GetToReplaceConfiguration();
				// A null or empty table skips the pass entirely.
				if (dt != null && dt.Rows.Count > 0)
				{
					foreach (DataRow dr0 in dt.Rows)
					{
						int reportSearchId0 = Convert.ToInt32(dr0["ReportSearchId"]);

						string strConfiguration0 = Convert.ToString(dr0["Configuration"]);
						// A configuration with no colon, or with fewer than three fields after
						// splitting, is left unchanged.
						if (strConfiguration0.Contains(":"))
						{
							string[] strsConfiguration = strConfiguration0.Split(new char[] { ':' });
							if (strsConfiguration != null && strsConfiguration.Length >= 3)
							{
								// Index 2 is the third field; for "0:10:Cash|Check:0:..." it is
								// "Cash|Check".
								string _type = strsConfiguration[2];
								if (!string.IsNullOrEmpty(_type))
								{
									string newtrans1 = "";
									string[] transes1 = _type.Split(new char[] { '|' });
									if (transes1 != null && transes1.Length != 0)
									{
										foreach (string trans0 in transes1)
										{
											// Each label is looked up through
											// Client.PaymentMethods.GetIdByLabel, and labels that
											// give 0 or less are dropped; if Cash gave 1, Check
											// gave 2 and a third label gave 0, "Cash|Check|X"
											// would become "1-2".
											int value1 = Client.PaymentMethods.GetIdByLabel(trans0);
											if (value1 > 0)
											{
												if (newtrans1 != "")
													newtrans1 += "-";
												newtrans1 += value1.ToString();
											}
										}
									}

									// When no label resolves, the field becomes "0" so the
									// configuration keeps a value in that position.
									if (newtrans1 == string.Empty)
										newtrans1 = "0";
									// String.Replace swaps every occurrence of the field's text
									// anywhere in the configuration, not only in the third field,
									// before the result is saved with UpdateConfiguration.
									string newConfiguration0 = strConfiguration0.Replace(_type, newtrans1);
									UpdateConfiguration(reportSearchId0, newConfiguration0);
								}
							}
						}
					}
				}
			}
		}

		private bool exists(int nReportId, int nUserId)
		{
			string sql = "SELECT count(*) as count FROM ReportSearches WHERE UserId = ?UserId AND ReportId = ?ReportId";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?UserId", nUserId },
				{ "?ReportId", nReportId }
			};

			// COUNT(*) has no DeletedUserId condition, so flagged searches still count as
			// existing.
			return Client.GetValue<int>( sql, parameters ) > 0;
		}
	}
}
