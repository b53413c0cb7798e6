/*
 * Reads and writes a patient's clinical procedure rows through Client, which runs each
 * parameterized SQL statement and supplies the logged user id. Rows are soft-deleted: Delete
 * stamps DeletedUserId and DeletedDate, and most reads keep only rows whose DeletedUserId is 0.
 * The batch Insert works in order. It adds any diagnoses the patient lacks, then inserts each
 * procedure through Client's single-row procedure insert and links that procedure to the given
 * diagnoses. When diagnoses were added, it also triggers HL7 ADT messages. Update rewrites one row
 * and then runs the same diagnosis and link steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{

	public class ClinicalProcedures : DataAccessObject, IClinicalProcedures
	{


		public DataSet GetByPatientForListView(int nPatientId)
		{
			// Builds list-view rows, newest calendar day first, with ties on the same day broken
			// by higher id first. Pre-op and post-op days of 0 or NULL show as '---'. CONCAT
			// yields NULL if any modifier is NULL. TRIM only strips the outer spaces, so modifiers
			// '25','','59','' become "25  59" with the inner gap kept.
			string strSQL = @"SELECT cprocedureid,
                                DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                proccode,
                                TRIM(CONCAT(modifier1,' ',modifier2, ' ', modifier3, ' ', modifier4 )) AS modifiers,
                                description,
                                ''  as ElapsedTimeYearsAndDays,
                                IF(IFNULL(gspreopdays, 0)=0, '---', gspreopdays) AS gspreopdays,
                                IF(IFNULL(gspostopdays, 0)=0, '---', gspostopdays) AS gspostopdays,
                                icd9cm_code,
                                comments,
                                IF(isdefault=1, 'yes', 'no') as isdefault
                            FROM ClinicalProcedures 
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0 
                            ORDER BY DATE(EntryDate) DESC, cprocedureid DESC";

			return Client.GetDataSet(strSQL, new Dictionary<string, object> { { "?patientid", nPatientId } }, 30,
				null, null, "ClinicalProcedures");
		}


		public DataSet GetByPatientSelectForListView(int nPatientId)
		{
			// Returns a reduced column set for selection lists, ordered by the full EntryDate
			// timestamp, newest first.
			string strSQL = @"SELECT cprocedureid,
                                DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                proccode,
                                description
                            FROM ClinicalProcedures 
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0 
                            ORDER BY ClinicalProcedures.EntryDate Desc";

			return Client.GetDataSet(strSQL, new Dictionary<string, object> { { "?patientid", nPatientId } }, 30);
		}


		public DataSet GetByPatientForMenu(int nPatientId)
		{
			// LIMIT 6 keeps only the six most recent non-deleted procedures. Each label joins the
			// formatted date, code and description with " - ".
			string strSQL = @"SELECT cprocedureid,
                                 CONCAT(DATE_FORMAT(entrydate,'%m/%d/%Y'), ' - ', proccode, ' - ', description) as label
                          FROM ClinicalProcedures 
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0 
                            ORDER BY EntryDate Desc LIMIT 6";

			return Client.GetDataSet(strSQL, new Dictionary<string, object> { { "?patientid", nPatientId } }, 30);
		}


		public DataSet GetByPatientForComboBox(int nPatientId)
		{
			// Uses the same label format as the menu query but with no row limit. Procedures with
			// the same EntryDate are ordered by proccode.
			string strSql = @"SELECT cprocedureid, CONCAT( DATE_FORMAT(entrydate,'%m/%d/%Y') , ' - ', proccode, ' - ', description) AS label FROM clinicalprocedures WHERE clinicalprocedures.PatientId=?patientid AND clinicalprocedures.DeletedUserId=0 ORDER BY clinicalprocedures.EntryDate Desc, clinicalprocedures.proccode";

			return Client.GetDataSet(strSql, new Dictionary<string, object> { { "?patientid", nPatientId } }, 30);
		}


		public DataSet GetByPatientForTreeView(int nPatientId)
		{
			// Rows with an empty proccode are left out. GROUP BY gives one row per distinct
			// code-and-four-modifiers combination, and MAX(EntryDate) is the latest date that
			// combination was recorded, which also sets the order.
			string strSql = @"SELECT cprocedureid, MAX(EntryDate) AS EntryDate, proccode, description, ShortDescription, modifier1, modifier2, modifier3, modifier4 FROM clinicalprocedures WHERE clinicalprocedures.PatientId=?patientid AND DeletedUserId=0 AND proccode!='' GROUP BY proccode, modifier1, modifier2, modifier3, modifier4 ORDER BY MAX(EntryDate) DESC";

			return Client.GetDataSet(strSql, new Dictionary<string, object> { { "?patientid", nPatientId } }, 30);
		}


		public DataSet GetByPatientId(int nPatientId)
		{
			string strSQL = @"SELECT * FROM ClinicalProcedures WHERE patientid = ?patientid AND deleteduserid = 0 ORDER BY entrydate DESC";

			return Client.GetDataSet(strSQL, new Dictionary<string, object> { { "?patientid", nPatientId } }, 30);
		}

		public DataSet GetByPatientId2(int nPatientId)
		{
			// The string is verbatim, not interpolated, so the {SharedTablesPrefix} text reaches
			// Client.GetDataSet exactly as written. The LEFT JOINs keep procedures whose code
			// matches no custom, CPT or HCPCS row, and IFNULL turns the missing columns into 0 or
			// ''. A code that matches several rows in one joined table yields one result row per
			// match.
			string strSQL = @"SELECT cp.EntryDate, cp.ProcCode, cp.Modifier1, cp.Modifier2, cp.Modifier3, cp.Modifier4, cp.Description, cp.GsPreOpDays, cp.GsPostOpDays, cp.icd9cm_code, cp.Comments, 
                            IFNULL(ccpt.customcptid, 0) AS CustomCptId, IFNULL(ccpt.long_desc, '') AS CustomCptLongDesc, IFNULL(ccpt.full_desc, '') AS CustomCptFullDesc, 
                            IFNULL(cpt.Cpt_Code, '') AS CptCode, IFNULL(cpt.short_desc, '') AS CptShortDesc, IFNULL(cpt.full_desc, '') AS CptFullDesc, 
                            IFNULL(hcpcs.Hcpcs_Code, '') AS HcpcsCode, IFNULL(hcpcs.short_desc, '') AS HcpcsShortDesc, IFNULL(hcpcs.full_desc, '') AS HcpcsFullDesc, 
                            NOW() AS CurrentDateTime 
                        FROM ClinicalProcedures AS cp 
                        LEFT JOIN CustomCpts ccpt ON(ccpt.Cpt_Code = cp.ProcCode) 
                        LEFT JOIN {SharedTablesPrefix}CPT AS cpt ON(cpt.Cpt_Code = cp.ProcCode) 
                        LEFT JOIN {SharedTablesPrefix}HCPCS AS hcpcs ON(hcpcs.Hcpcs_Code = cp.ProcCode) 
                        WHERE cp.PatientId = ?PatientId 
                            AND cp.DeletedUserId = 0 
                        ORDER BY cp.Entrydate DESC";

			return Client.GetDataSet(strSQL, new Dictionary<string, object> { { "?PatientId", nPatientId } }, 30);
		}

		public DataSet GetDetailsByPatientIdAndDate(int nPatientId, DateTime dtDate)
		{
			// The time of day is ignored on both sides. DATE(EntryDate) is compared with
			// dtDate.Date, so every procedure recorded on that calendar day matches.
			string strSql = @"SELECT CProcedureId, ProcCode, Description, Modifier1, Modifier2, Modifier3, Modifier4, ShortDescription FROM ClinicalProcedures WHERE PatientId = ?PatientId AND DATE(EntryDate) = ?EntryDate AND DeletedUserId = 0";

			return Client.GetDataSet(strSql, new Dictionary<string, object> { { "?PatientId", nPatientId }, { "?EntryDate", dtDate.Date } }, 30);
		}

		public DataSet GetForCPTsRelationsICD9(int nPatientId, DateTime dtStart, DateTime dtEnd)
		{
			// The end bound is exclusive, and dtEnd is moved to midnight of the following day. So
			// for a dtEnd at 15:30, rows up to 23:59:59 of that same day are still included, while
			// dtStart is cut back to its midnight.
			string strSQL = @"SELECT ClinicalProcedures.cprocedureid, ClinicalProcedures.proccode, ClinicalProcedures.EntryDate 
                                        FROM ClinicalProcedures
                                        WHERE ClinicalProcedures.PatientId=?patientid
                                          AND ClinicalProcedures.EntryDate>=?datestart
                                          AND ClinicalProcedures.EntryDate<?dateend
                                          AND ClinicalProcedures.DeletedUserId=0 ORDER BY cprocedureid;";

			return Client.GetDataSet(strSQL, new Dictionary<string, object> { { "?patientid", nPatientId }, { "?datestart", dtStart.Date }, { "?dateend", dtEnd.Date.AddDays(1d) } }, 30);
		}


		public DataSet GetForPatientPreCertification(int nPatientId, DateTime dtStart, DateTime dtEnd)
		{
			// BETWEEN on DATE(EntryDate) includes both end days in full, so both parameters are
			// passed as dates without their time.
			string strSql = @"SELECT CProcedureId, ProcCode, Description, Modifier1, Modifier2, Modifier3, Modifier4, ShortDescription FROM ClinicalProcedures WHERE PatientId = ?PatientId AND DATE(EntryDate) BETWEEN ?DateStart AND ?DateEnd AND DeletedUserId = 0";

			return Client.GetDataSet(strSql, new Dictionary<string, object> { { "?PatientId", nPatientId }, { "?DateStart", dtStart.Date }, { "?DateEnd", dtEnd.Date } }, 30);
		}


		public DataRow GetById(int nCProcedureID)
		{
			// This lookup has no DeletedUserId filter, so soft-deleted procedures are still
			// returned.
			string strSql = @"SELECT * FROM ClinicalProcedures WHERE CProcedureId=?cprocedureid";

			return Client.GetDataRow(strSql, new Dictionary<string, object> { { "?cprocedureid", nCProcedureID } });
		}


		public DataRow GetByPatientIdAndDate(int nPatientId, DateTime dtDate)
		{
			// DATE() is applied to both the column and the parameter, so only the calendar day
			// counts. Ascending EntryDate order puts that day's earliest procedure first.
			string strSql = @"SELECT * FROM ClinicalProcedures WHERE PatientId = ?nPatientId AND DATE(EntryDate) = DATE(?datenow) AND DeletedUserId=0 ORDER BY EntryDate";

			return Client.GetDataRow(strSql, new Dictionary<string, object> { { "?nPatientId", nPatientId }, { "?datenow", dtDate } });
		}

		public int GetLastIdByPatientId(int nPatientId)
		{
			// Ordering by EntryDate descending with LIMIT 1 picks the id of the latest non-deleted
			// procedure by entry time, not by id.
			string strSQL = @"SELECT CProcedureId FROM ClinicalProcedures WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 1";

			return Client.GetValue<int>(strSQL, new Dictionary<string, object> { { "?patientid", nPatientId } });
		}

		public DataSet GetMostRecentByPatientId(int nPatientId)
		{
			// Same projection and joins as GetByPatientId2, but LIMIT 1 keeps only the first row
			// after ordering by EntryDate descending.
			string strSQL = @"SELECT cp.EntryDate, cp.ProcCode, cp.Modifier1, cp.Modifier2, cp.Modifier3, cp.Modifier4, cp.Description, cp.GsPreOpDays, cp.GsPostOpDays, cp.icd9cm_code, cp.Comments, 
                            IFNULL(ccpt.customcptid, 0) AS CustomCptId, IFNULL(ccpt.long_desc, '') AS CustomCptLongDesc, IFNULL(ccpt.full_desc, '') AS CustomCptFullDesc, 
                            IFNULL(cpt.Cpt_Code, '') AS CptCode, IFNULL(cpt.short_desc, '') AS CptShortDesc, IFNULL(cpt.full_desc, '') AS CptFullDesc, 
                            IFNULL(hcpcs.Hcpcs_Code, '') AS HcpcsCode, IFNULL(hcpcs.short_desc, '') AS HcpcsShortDesc, IFNULL(hcpcs.full_desc, '') AS HcpcsFullDesc, 
                            NOW() AS CurrentDateTime 
                        FROM ClinicalProcedures AS cp 
                        LEFT JOIN CustomCpts ccpt ON(ccpt.Cpt_Code = cp.ProcCode) 
                        LEFT JOIN {SharedTablesPrefix}CPT AS cpt ON(cpt.Cpt_Code = cp.ProcCode) 
                        LEFT JOIN {SharedTablesPrefix}HCPCS AS hcpcs ON(hcpcs.Hcpcs_Code = cp.ProcCode) 
                        WHERE cp.PatientId = ?PatientId 
                            AND cp.DeletedUserId = 0 
                        ORDER BY cp.Entrydate DESC
                        LIMIT 1";

			return Client.GetDataSet(strSQL, new Dictionary<string, object> { { "?PatientId", nPatientId } }, 30);
		}

		public int GetIdByPatientIdAndModifiers(int nPatientId, string strProcCode, DateTime dtEntryDate, string strModifier1, string strModifier2, string strModifier3, string strModifier4)
		{
			// Matching needs the exact EntryDate, time included, and all four modifiers equal. A
			// null modifier argument matches nothing, because SQL equality with NULL is never
			// true.
			string strSql = @"SELECT cprocedureid FROM ClinicalProcedures WHERE patientid=?patientid AND entrydate=?entrydate AND proccode=?proccode AND modifier1=?modifier1 AND modifier2=?modifier2 AND modifier3=?modifier3 AND modifier4=?modifier4 AND deleteduserid = 0";

			return Client.GetValue<int>(strSql, new Dictionary<string, object> { { "?patientid", nPatientId }, { "?entrydate", dtEntryDate }, { "?proccode", strProcCode }, { "?modifier1", strModifier1 }, { "?modifier2", strModifier2 }, { "?modifier3", strModifier3 }, { "?modifier4", strModifier4 } });
		}


		public int GetCountByPatientIdAndProcCode(int nPatientId, string strProcCode, DateTime dtDate)
		{
			// Counts non-deleted rows with this code on the calendar day of dtDate. The ORDER BY
			// has no effect on a single COUNT(*) value.
			string strSql = @"SELECT COUNT(*) FROM ClinicalProcedures WHERE PatientId = ?nPatientId AND DATE(EntryDate) = DATE(?datenow) AND ProcCode=?strProcCode AND DeletedUserId=0 ORDER BY EntryDate";

			return Client.GetValue<int>(strSql, new Dictionary<string, object> { { "?nPatientId", nPatientId }, { "?datenow", dtDate }, { "?strProcCode", strProcCode } });
		}


		public int Insert(int nPatientId, DateTime dtEntry, string strProcCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4, int nGSPreOpDays, int nGSPostOpDays, string strDiagCode, string strComments, bool bIsDefault, string strShortDescription)
		{
			string strSql = @"INSERT INTO ClinicalProcedures (PatientId, EntryDate, ProcCode, Description, Modifier1, Modifier2, Modifier3, Modifier4, GSPreOpDays, GSPostOpDays, Icd9Cm_Code, Comments, IsDefault, UserID, ShortDescription) VALUES (?patientid,?entrydt,?proccode,?description,?modifier1,?modifier2,?modifier3,?modifier4,?gspreopdays,?gspostopdays,?diagcode,?comments,?isdefault,?userid, ?ShortDescription)";

			// The int returned by Execute is taken as the new CProcedureId. It is passed to the
			// audit trail and returned to the caller. The logged user is stored as the creator.
			int nProcedureId = Client.Execute(strSql, new Dictionary<string, object>
			{
				{"?patientid", nPatientId},
				{"?entrydt", dtEntry},
				{"?proccode", strProcCode},
				{"?description", strDescription},
				{"?modifier1", strModifier1},
				{"?modifier2", strModifier2},
				{"?modifier3", strModifier3},
				{"?modifier4", strModifier4},
				{"?gspreopdays", nGSPreOpDays},
				{"?gspostopdays", nGSPostOpDays},
				{"?diagcode", strDiagCode},
				{"?comments", strComments},
				{"?isdefault", bIsDefault},
				{"?userid", Client.LoggedUserId},
				{"?ShortDescription", strShortDescription}
			});

			// Every single-row insert leaves an ActionAdd audit entry for the new procedure id,
			// keyed to the patient.
			Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProcedures, nProcedureId, (int)Actions.ActionAdd, "");

			return nProcedureId;
		}


		/// <summary>
		/// Returns a one-row table named "Result". It shows whether any diagnosis was added,
		/// whether any procedure was inserted, and the new procedure ids joined with commas.
		/// </summary>
		public DataRow Insert(int nPatientId, DateTime dtEntry, DataTable dtDiagnoses, DataTable dtProcedures,
			bool bUpdateDateActive = false)
		{

			bool bInsertedDiagnoses = false;
			bool bInsertedProcedure = false;

			List<int> lst_nProcedureIds = new List<int>();

			#region Clinical Diagnoses

			if (dtDiagnoses != null)
			{
				foreach (DataRow drDiagnosis in dtDiagnoses.Rows)
				{
					// Diagnoses are matched by code and version together, so a code already
					// recorded under another version counts as missing and is inserted.
					int nDiagId = Client.ClinicalDiagnoses.GetIdByPatientIdAndDiagCode(nPatientId,
						Convert.ToString(drDiagnosis["Code"]), Convert.ToInt32(drDiagnosis["Version"]));

					// A lookup result of 0 or less means the patient has no such diagnosis. Only
					// then is one inserted and the flag set that later triggers ADT messages.
					if (nDiagId <= 0)
					{
						Client.ClinicalDiagnoses.Insert(nPatientId, dtEntry,
							Convert.ToString(drDiagnosis["Code"]),
							Convert.ToString(drDiagnosis["Description"]),
							false, new DateTime(1900, 1, 1), true, true, "", 0, Convert.ToInt32(drDiagnosis["Version"]));
						bInsertedDiagnoses = true;
					}
				}
			}

			#endregion

			#region Clinical Procedures
			if (dtProcedures != null)
			{
				// Every procedure in the batch gets the same diagnosis string. For example, rows
				// with codes "X1" and "Y2" give "X1, Y2", which is stored in Icd9Cm_Code.
				var strDiagCodes = string.Join(", ", dtDiagnoses.AsEnumerable().Select(r => r["Code"].ToString()));

				foreach (DataRow drProcedure in dtProcedures.Rows)
				{
					int nPreOpDays = 0;
					int nPostOpDays = 0;

					// The pre-op and post-op day counts come from the code service for each code
					// and type name, and are stored on the row in place of caller values.
					Client.OptumCodeService.GetPrePostOpDays(Convert.ToString(drProcedure["Code"]), Convert.ToString(drProcedure["TypeName"]), out nPreOpDays, out nPostOpDays);

					// The procedure is inserted without comments and with IsDefault false, using
					// the shared entry date for all rows in the batch.
					int nProcedureId = Client.ClinicalProcedures.Insert(nPatientId, dtEntry,
						Convert.ToString(drProcedure["Code"]),
						Convert.ToString(drProcedure["Description"]),
						Convert.ToString(drProcedure["Modifier1"]),
						Convert.ToString(drProcedure["Modifier2"]),
						Convert.ToString(drProcedure["Modifier3"]),
						Convert.ToString(drProcedure["Modifier4"]),
						nPreOpDays, nPostOpDays,
						strDiagCodes,
						"", false, Convert.ToString(drProcedure["ShortDescription"]));

					// Each new procedure is linked to the whole diagnoses table, not only to
					// diagnoses that were just added.
					Client.ClinicalProceduresICD9cm_codes.Insert(nProcedureId, dtDiagnoses);

					bInsertedProcedure = true;
					lst_nProcedureIds.Add(nProcedureId);
				}
			}

			#endregion

			// When both flags are set, CreateADTMessagesForMyJaltaLio also runs in the next block,
			// so a single insert with bUpdateDateActive produces two calls for the patient.
			if (bInsertedDiagnoses && bUpdateDateActive)
			{
				// These two updates and the ADT call run only when the caller asks for it and at
				// least one diagnosis was newly added.
				Client.ClinicalDiagnoses.UpdateUpToDateActive(nPatientId);
				Client.ClinicalDiagnoses.UpdateNoneIndicatedActive(nPatientId, false);
				Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
			}
			if (bInsertedDiagnoses)
			{
				Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
			}

			// With ids 12 and 15 the ProceduresIDs field is "12,15". When no procedures were
			// inserted it is an empty string.
			return new { InsertedDiagnoses = bInsertedDiagnoses, InsertedProcedure = bInsertedProcedure, ProceduresIDs = lst_nProcedureIds.Count> 0 ? String.Join(",", lst_nProcedureIds) : "" }.ToDataRow("Result");
		}





		/// <summary>
		/// Esta función determina si el paciente ya se realizó una mamografía.
		/// </summary>
		/// <param name="iPatientId">ID del paciente</param>
		/// <returns>True: si se le realizó mamografía alguna vez. False: si no se le hizo.</returns>
		public bool HadMammography(int iPatientId)
		{
			// The query has no DeletedUserId condition, so soft-deleted procedures with these
			// codes also count.
			string sSql = "SELECT proccode";

			sSql = sSql + " FROM clinicalprocedures";
			sSql = sSql + " WHERE patientid=" + iPatientId.ToString();
			sSql = sSql + " AND ";
			sSql = sSql + "proccode in(\"76090\", \"76091\", \"76092\", \"77055\", \"77056\", \"77057\")";

			DataSet ds = Client.GetDataSet(sSql);

			// Any returned row means true. A null DataSet or one with no tables gives false.
			return (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0);
		}


		public DataRow Update(int nPatientId, int nCProcedureID, DateTime dtEntry, string strProcCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4, int nGSPreOpDays, int nGSPostOpDays, string strComments, bool bIsDefault, string strShortDescription, DataTable dtRelatedDiagnoses)
		{
			// The related diagnosis codes are joined with ", " and replace the row's Icd9Cm_Code
			// value. The same table then drives the diagnosis inserts and link inserts below.
			var strDiagCodes = string.Join(", ", dtRelatedDiagnoses.AsEnumerable().Select(r => r["Code"].ToString()));
			// PatientId is not part of the SET or WHERE clause. The row is found by CProcedureId
			// alone, and nPatientId is used only for the audit and diagnosis steps.
			string strSql = @"UPDATE ClinicalProcedures SET EntryDate=?entrydt, ProcCode=?proccode, Description=?description, Modifier1=?modifier1, Modifier2=?modifier2, Modifier3=?modifier3, Modifier4=?modifier4, GSPreOpDays=?gspreopdays, GSPostOpDays=?gspostopdays, Icd9Cm_Code=?diagcode, Comments=?comments, IsDefault=?isdefault, ShortDescription = ?ShortDescription WHERE CProcedureId=?cprocedureid";

			Client.Execute(strSql, new Dictionary<string, object>
			{
				{"?entrydt", dtEntry},
				{"?proccode", strProcCode},
				{"?description", strDescription},
				{"?modifier1", strModifier1},
				{"?modifier2", strModifier2},
				{"?modifier3", strModifier3},
				{"?modifier4", strModifier4},
				{"?gspreopdays", nGSPreOpDays},
				{"?gspostopdays", nGSPostOpDays},
				{"?diagcode", strDiagCodes},
				{"?comments", strComments},
				{"?isdefault", bIsDefault},
				{"?ShortDescription", strShortDescription},
				{"?cprocedureid", nCProcedureID}
			});

			// The audit entry is written as ActionEdit right after the row update and before any
			// diagnosis work.
			Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProcedures, nCProcedureID, (int)Actions.ActionEdit, "");

			#region ClinicalDiagnoses
			bool bRelatedInsertedDiagnoses = false;

			// Same rule as the batch insert: a diagnosis missing for this code and version is
			// added with the procedure's entry date.
			foreach (DataRow drDiagnosis in dtRelatedDiagnoses.Rows)
			{
				int nDiagId = Client.ClinicalDiagnoses.GetIdByPatientIdAndDiagCode(nPatientId,
					Convert.ToString(drDiagnosis["Code"]), Convert.ToInt32(drDiagnosis["Version"]));

				if (nDiagId <= 0)
				{
					Client.ClinicalDiagnoses.Insert(nPatientId, dtEntry,
						Convert.ToString(drDiagnosis["Code"]),
						Convert.ToString(drDiagnosis["Description"]),
						false, new DateTime(1900, 1, 1), true, true, "", 0, Convert.ToInt32(drDiagnosis["Version"]));
					bRelatedInsertedDiagnoses = true;
				}
			}
			#endregion

			#region Update ICD
			// Links the procedure to every related diagnosis passed in, whether it was newly added
			// or already present.
			Client.ClinicalProceduresICD9cm_codes.Insert(nCProcedureID, dtRelatedDiagnoses);
			#endregion
			if (bRelatedInsertedDiagnoses) Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);

			// Result is true only when at least one new diagnosis was inserted, which is also the
			// case that triggers ADT messages.
			return new { Result=bRelatedInsertedDiagnoses}.ToDataRow("Result");
		}

		public void UpdateModifiers(int nCProcedureID, string strDiagCodes, string strModifier1, string strModifier2, string strModifier3, string strModifier4)
		{
			// Rewrites only the diagnosis codes and modifiers. Unlike Update, this method writes
			// no audit trail entry.
			string strSql = @"UPDATE clinicalprocedures SET icd9cm_code=?icd9cm_code, modifier1=?modifier1, modifier2=?modifier2, modifier3=?modifier3, modifier4=?modifier4 WHERE cprocedureid=?cprocedureid";

			Client.Execute(strSql, new Dictionary<string, object>
			{
				{"?icd9cm_code", strDiagCodes},
				{"?cprocedureid", nCProcedureID},
				{"?modifier1", strModifier1},
				{"?modifier2", strModifier2},
				{"?modifier3", strModifier3},
				{"?modifier4", strModifier4}
			});
		}


		public void UpdateEntryDate(int nCProcedureID, DateTime dtDate)
		{
			// The full timestamp is stored as given, and no audit trail entry is written.
			string strSql = @"UPDATE clinicalprocedures SET entrydate=?entrydate WHERE cprocedureid=?cprocedureid;";

			Client.Execute(strSql, new Dictionary<string, object>
			{
				{"?entrydate", dtDate},
				{"?cprocedureid", nCProcedureID }
			});
		}


		public void Delete(int nPatientId, int nCProcedureID)
		{
			// This is a soft delete. The row stays in the table, but the DeletedUserId=0 filters
			// used by most reads hide it, while GetById and GetByIds still return it.
			string strSql = @"UPDATE ClinicalProcedures SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CProcedureId = ?cprocedureid";

			// The logged user id becomes DeletedUserId, and the audit trail records the removal as
			// ActionDelete.
			Client.Execute(strSql, new Dictionary<string, object> { { "?userid", Client.LoggedUserId }, { "?cprocedureid", nCProcedureID } });
			Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProcedures, nCProcedureID, (int)Actions.ActionDelete, "");
		}

		public DataTable GetByIds(List<int> nCProcedureIDs)
		{
			// The whole id list is passed as a single value under a name with a doubled prefix. No
			// DeletedUserId filter applies, so soft-deleted rows are included.
			string strSql = @"SELECT * FROM ClinicalProcedures WHERE CProcedureId IN (??cprocedureids)";

			return Client.GetDataTable(strSql, new Dictionary<string, object> { { "??cprocedureids", nCProcedureIDs } });
		}
	}
}
