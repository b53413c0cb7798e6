/*
 * Turns incoming HL7 lab result messages into patient, laboratory, lab result, test result and
 * clinical document records, and reads stored HL7 order lab results back for display. Four vendor
 * processors (ProcessCPLHl7Messages, ProcessBioRefHl7Messages, ProcessLabCorpHl7Messages,
 * ProcessLabTechHl7Messages) each follow the same steps. They parse the lines with a vendor
 * message class, resolve or create the patient and insert one test result per non-embedded
 * observation. Once at least one test result exists, they insert one lab result row linked to the
 * first and last test result ids and save attached PDFs as clinical documents. ProcessHl7Messages
 * instead maps every line through a locator table and builds sort keys with GetTestResultOrder,
 * which keeps state in the two dictionary fields that each ProcessHl7Messages call recreates. The
 * ProcessLabCorpHl7Messages path also renders a fixed-width text listing with ParseField and the
 * two printable-line builders and merges it into an RTF template.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using JaltaLio.DataAccess.Database.Common;
using JaltaLio.HL7;
using CalvoTia.RP;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Holds no state of its own beyond the two key dictionaries used by ProcessHl7Messages; every
	/// database read and write goes through the inherited Client. The processors return a DataRow
	/// built from an anonymous object, so callers read PatientId, LastName, FirstName and
	/// TestResultId by column name.
	/// </summary>
	public class HL7OrderLabResults : DataAccessObject, IHL7OrderLabResults
	{
		/// <summary>
		/// Counts the Hl7OrderLabResults rows for the lab result id with a parameterized query.
		/// Only when at least one exists does it ask LabResults to take that lab result off the
		/// task list. The return value is that same existence test, so false means nothing was
		/// touched.
		/// </summary>
		public bool DeleteFromTaskListIfExists(int nLabResultsId)
		{
			string strSql = @"SELECT COUNT(LabResultsId) FROM Hl7OrderLabResults WHERE LabResultsId = ?LabResultsId";
			var parms = new Dictionary<string, object>
			{
				{ "?LabResultsId", nLabResultsId }
			};
			// COUNT yields 0 when no row matches, which skips the task list call below.
			int iCount = Client.GetValue<Int32>(strSql, parms);
			if (iCount > 0)
			{
				Client.LabResults.DeletedFromTaskList(nLabResultsId);
			}
			return (iCount > 0) ? true : false;
		}

		/// <summary>
		/// Returns the stored observations of one lab result for display. The codes in AbnormalFlag
		/// and ObservationResultStatus are turned into text inside the SQL, and any code not listed
		/// becomes an empty string. The blank spaceTmp column and the Tag1/Tag2 aliases carry the
		/// clinical document id and the raw observation value beside the display columns.
		/// </summary>
		public DataSet GetByLabResultsId(int nLabResultsId)
		{
			// An observation date whose year is 1900 or earlier comes back as an empty string;
			// later dates are formatted as month-day-year with dashes.
			string strSql = @"SELECT hl7orderlabresultsid, '' AS spaceTmp, units,
                            CASE AbnormalFlag
                              WHEN 'L' THEN 'Below low normal'
                              WHEN 'H' THEN 'Above high normal'
                              WHEN 'LL' THEN 'Below lower panic limits'
                              WHEN 'HH' THEN 'Above upper panic limits'
                              WHEN '<' THEN 'Below absolute low'
                              WHEN '>' THEN 'Above absolute high'
                              WHEN 'N' THEN 'Normal'
                              WHEN 'A' THEN 'Abnormal'
                              WHEN 'AA' THEN 'Very abnormal'
                              WHEN 'U' THEN 'Significant change up'
                              WHEN 'D' THEN 'Significant change down'
                              WHEN 'B' THEN 'Better'
                              WHEN 'W' THEN 'Worse'
                              ELSE ''
                            END AS Abnormal,
                            CASE ObservationResultStatus
                              WHEN 'P' THEN 'Preliminary'
                              WHEN 'F' THEN 'Completed'
                              WHEN 'C' THEN 'Corrected'
                              WHEN 'I' THEN 'Incomplete'
                              WHEN 'X' THEN 'Canceled'
                              ELSE ''
                            END AS resultstatus,
                            IF(YEAR(ObservationDateTime) > 1900, DATE_FORMAT(ObservationDateTime,'%m-%d-%Y'), '') AS observation,
                            ResponsibleObserver,
                            ClinicalDocumentsId AS Tag1,
                            ObservationValue AS Tag2
                            FROM Hl7OrderLabResults WHERE LabResultsId = ?LabResultsId";
			var parms = new Dictionary<string, object>
			{
				{ "?LabResultsId", nLabResultsId }
			};
			return Client.GetDataSet(strSql, parms);
		}


		/// <summary>
		/// Maps an order's placer number (OBR-2.1) to the sort prefix it was given, so later child
		/// orders can nest under it. It is created fresh at the start of each ProcessHl7Messages
		/// call and read by GetTestResultOrder, which therefore must not run before that call has
		/// set it.
		/// </summary>
		Dictionary<string, string> obrPrefixes = null;
		/// <summary>
		/// Maps an observation key (identifier, text and three further OBX-3 components joined with
		/// dots) to the raw OBX set id it first appeared with. A child order with no parent sub id
		/// borrows that index.
		/// </summary>
		Dictionary<string, string> obxIndexes = null;

		/// <summary>
		/// Stores one message parsed by the LabsCPL classes. It parses the lines, finds or creates
		/// the patient and inserts a test result for every non-ED observation. Only if at least one
		/// was inserted does it then insert the lab result row, link the test results to it and
		/// save the ED PDF attachments as clinical documents. A message whose observations are all
		/// ED therefore saves nothing but a possibly new patient.
		/// </summary>
		public DataRow ProcessCPLHl7Messages(string[] strHl7Lines, bool bInternalChartId, bool bMedSoftChartId)
		{
			// Id of the first inserted test result; it stays 0 until one is inserted, and a
			// nonzero value is what enables the lab result insert below.
			int nTestResultId = 0;
			// Id from the most recent test result insert; after the loops it is the last one,
			// returned as TestResultId and passed with nTestResultId to UpdateSetId.
			int nTestResultChildId = 0;
			int nLabResultsId = 0;
			// Result date of the order processed last; that value is stored on the lab result row
			// and the PDF documents.
			DateTime nResultDateTime = default(DateTime);

			string strComment = "";
			int nPatientId = -1;
			string strObrId = "OBR";
			int nLaboratoryId = -1;
			int nLaboratoryPlaceOfServiceId = -1;

			JaltaLio.HL7.LabsCPL.IncomingORUMessage hl7Message = new JaltaLio.HL7.LabsCPL.IncomingORUMessage();
			hl7Message.Parse(strHl7Lines);

			// TryParse sets nPatientId to 0 when the id is missing or not a number, replacing the
			// -1 start value, so that case falls into the name lookup below.
			int.TryParse(hl7Message.Patient.InternalId, out nPatientId);
			// Reads as (id > 0 and not found) or id < 1, because && binds tighter than ||. A
			// positive id that names an existing patient is kept, and anything else is retried by
			// last name, first name and birth date.
			if (nPatientId > 0 && !Client.Patients.Exists(nPatientId) || nPatientId < 1)
			{
				nPatientId = Client.Patients.GetIdByLastNameAndFirstNameAndDob(hl7Message.Patient.LastName, hl7Message.Patient.FirstName, hl7Message.Patient.DateOfBirth);
			}

			// Still unresolved after both lookups, so a new patient is created, given the parsed
			// internal id, sex and middle name, and announced through the PatientCreated trigger
			// before any results are attached.
			if (nPatientId < 1)
			{
				nPatientId = Client.Patients.Insert(hl7Message.Patient.LastName, hl7Message.Patient.FirstName, hl7Message.Patient.DateOfBirth, bInternalChartId, bMedSoftChartId);
				Client.PatientPersonalInfo.UpdateFromHL7(nPatientId, hl7Message.Patient.InternalId, hl7Message.Patient.Sex, hl7Message.Patient.MiddleName, "", "");
				Client.Triggers.PatientCreated(nPatientId);
			}

			if (nPatientId > 0)
			{
				foreach (JaltaLio.HL7.LabsCPL.ORUOrderDetailInfo orderInfo in hl7Message.CommonOrder.OrderDetailInfo)
				{
					// strObrId restarts for each order from its set id, and each non-ED result's
					// set id is appended to it below before it is stored with the test result.
					strObrId = "OBR" + orderInfo.SetID;

					// Only the first eight characters are read as yyyyMMdd, so any time part is
					// dropped. A value shorter than eight characters or not a valid date throws
					// and ends the call, possibly after a new patient was already inserted.
					nResultDateTime = DateTime.ParseExact(orderInfo.ResultDateTime.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
					foreach (JaltaLio.HL7.LabsCPL.ObservationResult result in orderInfo.Results)
					{
						// ED observations are skipped here and handled in the second pass, which
						// runs only once a lab result row has been inserted.
						if (result.DataType != "ED")
						{
							// The laboratory ids are overwritten by every result that names a
							// performing lab, so the lab result row gets the last one. An existing
							// lab keeps place-of-service id 0, while a newly inserted lab also
							// gets a new place of service carrying its name and blank other
							// fields.
							if (result.PerformingLab != "")
							{
								nLaboratoryId = Client.Laboratories.GetIdByLaboratory(result.PerformingLab);
								nLaboratoryPlaceOfServiceId = 0;

								if (nLaboratoryId <= 0)
								{
									nLaboratoryId = Client.Laboratories.Insert(result.PerformingLab);
									nLaboratoryPlaceOfServiceId = Client.LaboratoryPlacesOfService.Insert(nLaboratoryId, result.PerformingLab, "", "", "", "", "", false, "", "", "", "");
								}
							}

							strObrId = strObrId + "." + result.SetID;

							// The LOINC lookup tries the observation code first and falls back to
							// the long common name when the code finds nothing (id <= 0).
							int nLoincId = Client.Loinc.GetIdByNumber(result.ObservationID);
							if (nLoincId <= 0)
							{
								nLoincId = Client.Loinc.GetIdByLongCommonName(result.ObservationName);
							}
							// The unit, abnormal flag and status lookups are stored as list ids
							// beside the raw text; no fallback is tried for them.
							int nListLabUnitOfMeasureId = Client.ListLabUnitOfMeasure.GetIdByAbbrevation(result.Units);
							int nListLabResultAbnormalFlagsId = Client.ListLabResultAbnormalFlags.GetIdByCode(result.AbnormalFlags);
							int nListLabResultStatusCodeId = Client.ListLabResultStatusCodes.GetIdByCode(result.ResultStatus);
							// A numeric value is parsed only for NM observations, using the
							// current culture. A failed parse leaves 0, while the raw text is
							// still stored as the observation value.
							double fValue = 0d;
							if (result.DataType == "NM")
							{
								double.TryParse(result.ObservationValue, out fValue);
							}

							// Each observation carries its own date, read like the order date from
							// its first eight characters; the order's test code and name tie the
							// row back to its OBR.
							nTestResultChildId = Client.TestResults.Insert(
								0,
								0,
								0,
								fValue,
								result.Units,
								false,
								result.ObservationValue,
								result.ReferenceRange,
								"",
								0,
								DateTime.ParseExact(result.DateOfObservation.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture),
							nLoincId,
							nListLabUnitOfMeasureId,
							nListLabResultAbnormalFlagsId,
							nListLabResultStatusCodeId,
							result.ObservationID,
							result.ObservationName,
							orderInfo.TestCode,
							orderInfo.TestCodeName,
							strObrId,
							"");

							// Note lines are each followed by CRLF and saved on this test result.
							// They are also appended to the running lab-result comment with an
							// extra CRLF between results. Example: notes A and B here and C on a
							// later result give A CRLF B CRLF CRLF C CRLF.
							if (result.NotesComments != null)
							{
								string strNoteText = "";
								foreach (JaltaLio.HL7.LabsCPL.NotesCommentsInfo note in result.NotesComments)
								{
									strNoteText = strNoteText + note.NoteText + "\r\n";
								}

								Client.TestResults.UpdateComment(nTestResultChildId, strNoteText);
								if (strComment != "")
								{
									strComment += "\r\n";
								}
								strComment += strNoteText;
							}

							// Only the first insert is kept here, so this pair ends up holding the
							// first and the last inserted test result ids.
							if (nTestResultId == 0)
							{
								nTestResultId = nTestResultChildId;
							}
						}
					}
				}

				// Reached only when at least one test result was inserted; otherwise no lab
				// result, link or PDF document is written.
				if (nTestResultId != 0)
				{
					// Update the parent LabResult with the test result and comment.
					int nOrderingProviderId = Client.Providers.GetIdByLastNameAndFirstName(hl7Message.CommonOrder.FirstName, hl7Message.CommonOrder.LastName);
					// When no provider matches the order's names, the global default provider id
					// is used instead.
					if (nOrderingProviderId <= 0)
					{
						nOrderingProviderId = Client.GlobalSettings.GetDefaultProviderIdById();
					}
					// The received date comes from the first order detail, while the result date
					// is the one left from the last order processed. The lab and place-of-service
					// ids are those set by the last result that named a performing lab, or -1 when
					// none did. The three -1 arguments sit where ProcessHl7Messages passes
					// specimen type, reject reason and condition ids.
					nLabResultsId = Client.LabResults.Insert(
						nPatientId,
						"",
						hl7Message.CommonOrder.OrderNumber,
						hl7Message.CommonOrder.OrderDetailInfo[0].ReceivedDate,
						Client.JaltaLioClock.GetServerDateTime(),
						nResultDateTime,
						"",
						"CPL",
						nLaboratoryId,
						nLaboratoryPlaceOfServiceId,
						-1,
						-1,
						-1,
						nOrderingProviderId,
						strComment,
						0,
						0);
					// Links the inserted test results to the new lab result by passing the first
					// and last test result ids; it has to follow the lab result insert because it
					// needs nLabResultsId.
					Client.TestResults.UpdateSetId(nLabResultsId, nTestResultId, nTestResultChildId);

					// Save all ED PDF reports.
					foreach (JaltaLio.HL7.LabsCPL.ORUOrderDetailInfo orderDetailInfo in hl7Message.CommonOrder.OrderDetailInfo)
					{
						foreach (JaltaLio.HL7.LabsCPL.ObservationResult result in orderDetailInfo.Results)
						{
							// Only ED observations whose PDF bytes were filled by the parser are
							// saved, each as its own clinical document dated with the last order's
							// result date.
							if (result.DataType == "ED" && result.btPDFData != null)
							{
								DataRow oClinicalDocuments = Client.ClinicalDocuments.Insert(
									nPatientId,
									"Lab Results",
									"Labs",
									"CPL Lab Result order: " + hl7Message.CommonOrder.OrderNumber,
									nResultDateTime,
									0,
									hl7Message.CommonOrder.OrderNumber,
									0,
									0,
									0,
									0,
									false,
									false,
									false,
									true, false, 0, null, "", false, 0);
								// The bytes are uploaded only when the document row exists and its
								// Error column is empty; StorageId is converted before that check.
								if (oClinicalDocuments != null)
								{
									int nStorageId = Convert.ToInt32(oClinicalDocuments["StorageId"]);
									if (oClinicalDocuments["Error"].ToString().Length == 0)
									{
										Client.Storage.Upload(nStorageId, result.btPDFData);
									}
								}
							}
						}
					}
				}
			}

			// Returns the resolved patient, the parsed names and the last test result id (0 when
			// none was inserted) as a single DataRow.
			return new { PatientId = nPatientId, LastName = hl7Message.Patient.LastName, FirstName = hl7Message.Patient.FirstName, TestResultId = nTestResultChildId }.ToDataRow();
		}

		/// <summary>
		/// Same flow as ProcessCPLHl7Messages for messages parsed by the LabsBioRef classes. It
		/// differs in how the patient is found, in the laboratory name stored on the lab result and
		/// in dating the PDF documents with the order's transaction date.
		/// </summary>
		public DataRow ProcessBioRefHl7Messages(string[] strHl7Lines, bool bInternalChartId, bool bMedSoftChartId)
		{
			int nTestResultId = 0;
			int nTestResultChildId = 0;
			int nLabResultsId = 0;
			DateTime nResultDateTime = default(DateTime);

			string strComment = "";
			int nPatientId = -1;
			string strObrId = "OBR";
			int nLaboratoryId = -1;
			int nLaboratoryPlaceOfServiceId = -1;

			JaltaLio.HL7.LabsBioRef.IncomingORUMessage hl7Message = new JaltaLio.HL7.LabsBioRef.IncomingORUMessage();
			hl7Message.Parse(strHl7Lines);

			int PatientExternalId = 0;
			// An external id that parses as an integer is accepted unless GetNameById returns an
			// empty string for it. Otherwise, and when the id is not numeric, the patient is
			// looked up by last name, first name and birth date.
			if (int.TryParse(hl7Message.Patient.PatientIDExternal, out PatientExternalId))
			{
				if (Client.Patients.GetNameById(Convert.ToInt32(hl7Message.Patient.PatientIDExternal)) != string.Empty)
				{
					nPatientId = Convert.ToInt32(hl7Message.Patient.PatientIDExternal);
				}
				else
				{
					nPatientId = Client.Patients.GetIdByLastNameAndFirstNameAndDob(hl7Message.Patient.LastName, hl7Message.Patient.FirstName, hl7Message.Patient.DateOfBirth);
				}
			}
			else
			{
				nPatientId = Client.Patients.GetIdByLastNameAndFirstNameAndDob(hl7Message.Patient.LastName, hl7Message.Patient.FirstName, hl7Message.Patient.DateOfBirth);
			}

			// When neither path finds a patient, a new one is created and the external id string
			// is stored through UpdateFromHL7.
			if (nPatientId < 1)
			{
				nPatientId = Client.Patients.Insert(hl7Message.Patient.LastName, hl7Message.Patient.FirstName, hl7Message.Patient.DateOfBirth, bInternalChartId, bMedSoftChartId);
				Client.PatientPersonalInfo.UpdateFromHL7(nPatientId, hl7Message.Patient.PatientIDExternal, hl7Message.Patient.Sex, hl7Message.Patient.MiddleName, "", "");
				Client.Triggers.PatientCreated(nPatientId);
			}

			if (nPatientId > 0)
			{
				foreach (JaltaLio.HL7.LabsBioRef.ORUOrderDetailInfo orderInfo in hl7Message.CommonOrder.OrderDetailInfo)
				{
					strObrId = "OBR" + orderInfo.SetID;

					// Same eight-character yyyyMMdd read as in the CPL path; a short or invalid
					// value throws.
					nResultDateTime = DateTime.ParseExact(orderInfo.ResultDateTime.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
					foreach (JaltaLio.HL7.LabsBioRef.ObservationResult result in orderInfo.Results)
					{
						if (result.DataType != "ED")
						{
							if (result.PerformingLab != "")
							{
								nLaboratoryId = Client.Laboratories.GetIdByLaboratory(result.PerformingLab);
								nLaboratoryPlaceOfServiceId = 0;

								if (nLaboratoryId <= 0)
								{
									nLaboratoryId = Client.Laboratories.Insert(result.PerformingLab);
									nLaboratoryPlaceOfServiceId = Client.LaboratoryPlacesOfService.Insert(nLaboratoryId, result.PerformingLab, "", "", "", "", "", false, "", "", "", "");
								}
							}

							// As in the CPL path, strObrId grows by each non-ED result's set id
							// within the order.
							strObrId = strObrId + "." + result.SetID;

							int nLoincId = Client.Loinc.GetIdByNumber(result.ObservationID);
							if (nLoincId <= 0)
							{
								nLoincId = Client.Loinc.GetIdByLongCommonName(result.ObservationName);
							}
							int nListLabUnitOfMeasureId = Client.ListLabUnitOfMeasure.GetIdByAbbrevation(result.Units);
							int nListLabResultAbnormalFlagsId = Client.ListLabResultAbnormalFlags.GetIdByCode(result.AbnormalFlags);
							int nListLabResultStatusCodeId = Client.ListLabResultStatusCodes.GetIdByCode(result.ResultStatus);
							double fValue = 0d;
							if (result.DataType == "NM")
							{
								double.TryParse(result.ObservationValue, out fValue);
							}

							nTestResultChildId = Client.TestResults.Insert(
								0,
								0,
								0,
								fValue,
								result.Units,
								false,
								result.ObservationValue,
								result.ReferenceRange,
								"",
								0,
								DateTime.ParseExact(result.DateOfObservation.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture),
							nLoincId,
							nListLabUnitOfMeasureId,
							nListLabResultAbnormalFlagsId,
							nListLabResultStatusCodeId,
							result.ObservationID,
							result.ObservationName,
							orderInfo.TestCode,
							orderInfo.TestCodeName,
							strObrId,
							"");

							// Notes are saved on the test result and added to the lab-result
							// comment with the same CRLF joining as in the CPL path.
							if (result.NotesComments != null)
							{
								string strNoteText = "";
								foreach (JaltaLio.HL7.LabsBioRef.NotesCommentsInfo note in result.NotesComments)
								{
									strNoteText = strNoteText + note.NoteText + "\r\n";
								}

								Client.TestResults.UpdateComment(nTestResultChildId, strNoteText);
								if (strComment != "")
								{
									strComment += "\r\n";
								}
								strComment += strNoteText;
							}

							// Keeps the first test result id for the UpdateSetId call below.
							if (nTestResultId == 0)
							{
								nTestResultId = nTestResultChildId;
							}
						}
					}
				}

				if (nTestResultId != 0)
				{
					// Update the parent LabResult with the test result and comment.
					int nOrderingProviderId = Client.Providers.GetIdByLastNameAndFirstName(hl7Message.CommonOrder.FirstName, hl7Message.CommonOrder.LastName);
					if (nOrderingProviderId <= 0)
					{
						nOrderingProviderId = Client.GlobalSettings.GetDefaultProviderIdById();
					}
					// Stored with the laboratory name BIORef; the lab and place-of-service ids
					// come from the last result that named a performing lab, or stay -1.
					nLabResultsId = Client.LabResults.Insert(
						nPatientId,
						"",
						hl7Message.CommonOrder.OrderNumber,
						hl7Message.CommonOrder.OrderDetailInfo[0].ReceivedDate,
						Client.JaltaLioClock.GetServerDateTime(),
						nResultDateTime,
						"",
						"BIORef",
						nLaboratoryId,
						nLaboratoryPlaceOfServiceId,
						-1,
						-1,
						-1,
						nOrderingProviderId,
						strComment,
						0,
						0);
					Client.TestResults.UpdateSetId(nLabResultsId, nTestResultId, nTestResultChildId);

					// Save all ED PDF reports.
					foreach (JaltaLio.HL7.LabsBioRef.ORUOrderDetailInfo orderDetailInfo in hl7Message.CommonOrder.OrderDetailInfo)
					{
						foreach (JaltaLio.HL7.LabsBioRef.ObservationResult result in orderDetailInfo.Results)
						{
							// PDF documents here are dated with the common order's transaction
							// date, not the result date stored on the lab result row.
							if (result.DataType == "ED" && result.btPDFData != null)
							{
								DataRow oClinicalDocuments = Client.ClinicalDocuments.Insert(
									nPatientId,
									"Lab Results",
									"Labs",
									"BioRef Lab Result order: " + hl7Message.CommonOrder.OrderNumber,
									hl7Message.CommonOrder.TransactionDate,
									0,
									hl7Message.CommonOrder.OrderNumber,
									0,
									0,
									0,
									0,
									false,
									false,
									false,
									true, false, 0, null, "", false, 0);
								if (oClinicalDocuments != null)
								{
									int nStorageId = Convert.ToInt32(oClinicalDocuments["StorageId"]);
									if (oClinicalDocuments["Error"].ToString().Length == 0)
									{
										Client.Storage.Upload(nStorageId, result.btPDFData);
									}
								}
							}
						}
					}
				}
			}

			// Same return shape as the other processors: patient id, parsed names and the last
			// test result id.
			return new { PatientId = nPatientId, LastName = hl7Message.Patient.LastName, FirstName = hl7Message.Patient.FirstName, TestResultId = nTestResultChildId }.ToDataRow();
		}

		/// <summary>
		/// Handles messages parsed by the LabsLabCorp classes, which may hold several common
		/// orders. Besides the test results, lab result row and PDF documents stored by the other
		/// processors, it builds a fixed-width listing of every result and note, a semicolon list
		/// of ordered tests and a block of performing-lab lines. It merges them into the
		/// report-of-record RTF template through fullTextControl and stores the merged result as
		/// one more clinical document.
		/// </summary>
		public DataRow ProcessLabCorpHl7Messages(FullTextControl fullTextControl, string[] strHl7Lines, bool bInternalChartId, bool bMedSoftChartId)
		{
			int nTestResultId = 0;
			int nTestResultChildId = 0;
			int nLabResultsId = 0;
			DateTime nResultDateTime = default(DateTime);

			string strComment = "";
			int nPatientId = -1;
			string strObrId = "OBR";
			int nLaboratoryId = -1;
			int nLaboratoryPlaceOfServiceId = -1;

			// strOrderedItems collects the printable report body: test names, formatted result
			// rows and indented notes, each ending with CRLF. strOrderedItemsText collects only
			// the test names, each followed by a semicolon.
			string strOrderedItems = "";
			string strOrderedItemsText = "";

			// SubID of the last MIC row printed, so a Result header is written only when the sub
			// id changes between MIC rows.
			string strSubID = "";

			JaltaLio.HL7.LabsLabCorp.IncomingORUMessage hl7Message = new JaltaLio.HL7.LabsLabCorp.IncomingORUMessage();
			// Any exception raised inside is passed on by the catch below, so callers still
			// receive failures from parsing, lookups or inserts.
			try
			{
				hl7Message.Parse(strHl7Lines);

				int.TryParse(hl7Message.Patient.PatientId, out nPatientId);
				// Unlike the < 1 test in the other processors, only a zero id (missing or
				// non-numeric) or a positive id with no patient triggers the name and birth date
				// lookup. A negative parsed id goes straight to the insert below.
				if (nPatientId > 0 && !Client.Patients.Exists(nPatientId) || nPatientId == 0)
				{
					nPatientId = Client.Patients.GetIdByLastNameAndFirstNameAndDob(hl7Message.Patient.LastName, hl7Message.Patient.FirstName, hl7Message.Patient.DateOfBirth);
				}

				if (nPatientId < 1)
				{
					nPatientId = Client.Patients.Insert(hl7Message.Patient.LastName, hl7Message.Patient.FirstName, hl7Message.Patient.DateOfBirth, bInternalChartId, bMedSoftChartId);
					// A new patient whose sex is neither F nor M is stored as F; the parsed
					// message object is changed too.
					if (hl7Message.Patient.Sex != "F" && hl7Message.Patient.Sex != "M")
					{
						hl7Message.Patient.Sex = "F";
					}
					Client.PatientPersonalInfo.UpdateFromHL7(nPatientId, hl7Message.Patient.InternalId, hl7Message.Patient.Sex, hl7Message.Patient.MiddleName, "", "");
					Client.Triggers.PatientCreated(nPatientId);
				}

				if (nPatientId > 0)
				{
					foreach (JaltaLio.HL7.LabsLabCorp.ORUCommonOrderInfo commonOrder in hl7Message.CommonOrder)
					{
						foreach (JaltaLio.HL7.LabsLabCorp.ORUOrderDetailInfo orderInfo in commonOrder.OrderDetailInfo)
						{
							strObrId = "OBR" + orderInfo.SetID;

							// The result time is read to the minute from the first twelve
							// characters as yyyyMMddHHmm. Shorter or invalid values throw, and the
							// catch passes the exception on.
							nResultDateTime = DateTime.ParseExact(orderInfo.ResultDateTime.Substring(0, 12), "yyyyMMddHHmm", CultureInfo.InvariantCulture);

							// Each order's test name heads its block in the printable listing and
							// joins the semicolon list, except orders whose test name is PDF
							// Report.
							if (orderInfo.TestCodeName != "PDF Report")
							{
								strOrderedItems = strOrderedItems + orderInfo.TestCodeName + "\r\n";
								strOrderedItemsText = strOrderedItemsText + orderInfo.TestCodeName + ";";
							}

							foreach (JaltaLio.HL7.LabsLabCorp.ObservationResult result in orderInfo.Results)
							{
								if (result.DataType != "ED")
								{
									// The printed value falls back to ObservationDataType when
									// ObservationValue is null or empty. The layout below is
									// chosen first by that value, then by LocalProcessControl,
									// then by DataType.
									string strData = "";
									if (result.ObservationValue == null || result.ObservationValue == "")
									{
										strData = result.ObservationDataType;
									}
									else
									{
										strData = result.ObservationValue;
									}

									// A test that was not performed prints its name row with an
									// empty value column, then the text itself on the next line
									// indented twelve spaces.
									if (strData == "Test not performed")
									{
										strOrderedItems += CreatePrintableLine(result.ObservationName, 30,
											"", 7,
											GetLabCorpAbnormalFlags(result.AbnormalFlags), 17,
											result.Units, 15,
											result.ReferenceRange, 15,
											result.ResultStatus, 10,
											result.ProducerReference, 12, "",
											1);
										strOrderedItems = strOrderedItems + "            " + strData + "\r\n";
									}
									else if (result.LocalProcessControl == "MIC")
									{
										// MIC rows of sub type ORM or OBS print the name in a
										// 45-wide column, a Result header whenever SubID differs
										// from the previous MIC row, and then the value indented
										// three spaces with flag, units, range and status.
										// Example: rows with SubID 1, 1 and 2 produce headers
										// Result 1 and Result 2.
										if (result.DataSybType == "ORM" || result.DataSybType == "OBS")
										{
											strOrderedItems += CreatePrintableLine(result.ObservationName, 45,
												"", 0,
												"", 9,
												"", 13,
												"", 15,
												"", 10,
												result.ProducerReference, 12, "",
												1);
											if (strSubID != result.SubID)
											{
												strSubID = result.SubID;
												strOrderedItems = strOrderedItems + "   Result " + result.SubID + "\r\n";
											}
											strOrderedItems += CreatePrintableLine("   " + strData, 45,
												"", 0,
												GetLabCorpAbnormalFlags(result.AbnormalFlags), 9,
												result.Units, 13,
												result.ReferenceRange, 15,
												result.ResultStatus, 10,
												result.ProducerReference, 12, "",
												1);
										}
										else if (result.DataSybType == "ANT")
										{
											// ANT rows print the sub id header when it changes and
											// then one line with the indented name, the flag, and
											// the value placed in a 10-wide column.
											if (strSubID != result.SubID)
											{
												strSubID = result.SubID;
												strOrderedItems = strOrderedItems + "   Result " + result.SubID + "\r\n";
											}
											strOrderedItems += CreatePrintableLine("   " + result.ObservationName, 43,
												"", 0,
												GetLabCorpAbnormalFlags(result.AbnormalFlags), 14,
												strData, 10,
												result.ReferenceRange, 15,
												result.ResultStatus, 10,
												result.ProducerReference, 12, "",
												1);
										}
									}
									else if (result.LocalProcessControl == "MA" && strData != null)
									{
										// A short ST or TX value (24 characters or fewer) shares
										// the row with the name. The flag column width of 0 makes
										// ParseField return empty strings, so only its separator
										// space prints.
										if ((result.DataType == "ST" || result.DataType == "TX") && strData.Length <= 24)
										{
											strOrderedItems += CreatePrintableLine(result.ObservationName, 28,
												strData, 24,
												GetLabCorpAbnormalFlags(result.AbnormalFlags), 0,
												result.Units, 15, result.ReferenceRange, 15,
												result.ResultStatus, 10,
												result.ProducerReference, 12, "",
												1);
										}
										else if (result.DataType == "NM")
										{
											// Numeric values use the same layout as short text,
											// whatever their length.
											strOrderedItems += CreatePrintableLine(result.ObservationName, 28,
												strData, 24,
												GetLabCorpAbnormalFlags(result.AbnormalFlags), 0,
												result.Units, 15, result.ReferenceRange, 15,
												result.ResultStatus, 10,
												result.ProducerReference, 12, "",
												1);
										}
										else
										{
											// Longer text and other data types print the name on
											// its own line and the value below it, indented three
											// spaces.
											strOrderedItems = strOrderedItems + (result.ObservationName = result.ObservationName + "\r\n");
											strOrderedItems = strOrderedItems + "   " + strData + "\r\n";
										}

									}
									else if (result.LocalProcessControl == "MG" && strData != null)
									{
										// MG rows use CreatePrintableLineMG, which word-wraps the
										// first three columns. A name longer than 28 characters
										// gets a 52-wide row of its own, and the value moves to a
										// second row behind a blank 32-wide name column.
										if ((result.DataType == "ST" || result.DataType == "TX") && strData.Length <= 24)
										{
											if (result.ObservationName.Length > 28)
											{
												strOrderedItems += CreatePrintableLineMG(result.ObservationName, 52,
													"", 0,
													GetLabCorpAbnormalFlags(result.AbnormalFlags), 15,
													result.Units, 0,
													result.ReferenceRange, 15,
													result.ResultStatus, 10,
													result.ProducerReference, 12, "",
													1);
												strOrderedItems += CreatePrintableLineMG("", 32,
													strData, 20,
													GetLabCorpAbnormalFlags(result.AbnormalFlags), 15,
													result.Units, 0,
													result.ReferenceRange, 15,
													result.ResultStatus, 10,
													result.ProducerReference, 12, "",
													1);
											}
											else
											{
												// Names of 28 characters or fewer share one row:
												// name 32 wide, value 20, flag 15; units get width 0
												// and print nothing.
												strOrderedItems += CreatePrintableLineMG(result.ObservationName, 32,
													strData, 20,
													GetLabCorpAbnormalFlags(result.AbnormalFlags), 15,
													result.Units, 0,
													result.ReferenceRange, 15,
													result.ResultStatus, 10,
													result.ProducerReference, 12, "",
													1);
											}
										}
										else if (result.DataType == "NM")
										{
											// Numeric MG values use the same fixed layout as MA
											// numbers rather than the word-wrapped one.
											strOrderedItems += CreatePrintableLine(result.ObservationName, 28,
												strData, 24,
												GetLabCorpAbnormalFlags(result.AbnormalFlags), 0,
												result.Units, 15, result.ReferenceRange, 15,
												result.ResultStatus, 10,
												result.ProducerReference, 12, "",
												1);
										}
										else
										{
											strOrderedItems = strOrderedItems + (result.ObservationName = result.ObservationName + "\r\n");
											strOrderedItems = strOrderedItems + "   " + strData + "\r\n";
										}
									}
									else if (result.DataType == "ST")
									{
										// ST rows with no MA or MG control go through the
										// word-wrapping builder with 24, 20 and 23 wide columns
										// when the control is SE or TX. Other controls put the
										// name on its own line followed by the raw
										// ObservationValue, not the fallback value.
										if (result.LocalProcessControl == "SE" || result.LocalProcessControl == "TX")
										{
											strOrderedItems += CreatePrintableLineMG(result.ObservationName, 24,
												strData, 20,
												GetLabCorpAbnormalFlags(result.AbnormalFlags), 23,
												result.Units, 0,
												result.ReferenceRange, 15,
												result.ResultStatus, 10,
												result.ProducerReference, 12, "",
												1);
										}
										else
										{
											strOrderedItems = strOrderedItems + (result.ObservationName = result.ObservationName + "\r\n");
											strOrderedItems = strOrderedItems + "   " + result.ObservationValue + "\r\n";
										}
									}
									else
									{
										// Everything else uses the default layout with a 7-wide
										// value column; longer values are split over several rows
										// by ParseField.
										strOrderedItems += CreatePrintableLine(result.ObservationName, 28,
											strData, 7,
											GetLabCorpAbnormalFlags(result.AbnormalFlags), 17,
											result.Units, 15,
											result.ReferenceRange, 15,
											result.ResultStatus, 10,
											result.ProducerReference, 12, "",
											1);
									}

									// This path also checks PerformingLab for null before the
									// lookup; as elsewhere, the last named lab wins.
									if (result.PerformingLab != null && result.PerformingLab != "")
									{
										nLaboratoryId = Client.Laboratories.GetIdByLaboratory(result.PerformingLab);
										nLaboratoryPlaceOfServiceId = 0;

										if (nLaboratoryId <= 0)
										{
											nLaboratoryId = Client.Laboratories.Insert(result.PerformingLab);
											nLaboratoryPlaceOfServiceId = Client.LaboratoryPlacesOfService.Insert(nLaboratoryId, result.PerformingLab, "", "", "", "", "", false, "", "", "", "");
										}
									}

									strObrId = strObrId + "." + result.SetID;

									int nLoincId = Client.Loinc.GetIdByNumber(result.ObservationID);
									if (nLoincId <= 0)
									{
										nLoincId = Client.Loinc.GetIdByLongCommonName(result.ObservationName);
									}
									int nListLabUnitOfMeasureId = Client.ListLabUnitOfMeasure.GetIdByAbbrevation(result.Units);
									int nListLabResultAbnormalFlagsId = Client.ListLabResultAbnormalFlags.GetIdByCode(result.AbnormalFlags);
									int nListLabResultStatusCodeId = Client.ListLabResultStatusCodes.GetIdByCode(result.ResultStatus);
									double fValue = 0d;
									if (result.DataType == "NM")
									{
										double.TryParse(result.ObservationValue, out fValue);
									}

									// Each result here is dated with its order's result time
									// rather than a per-observation date, gets an empty OBR path
									// string, and stores the raw abnormal flag code as the last
									// argument.
									nTestResultChildId = Client.TestResults.Insert(0, 0, 0, fValue, result.Units, false, result.ObservationValue, result.ReferenceRange, "", 0, nResultDateTime, nLoincId, nListLabUnitOfMeasureId, nListLabResultAbnormalFlagsId, nListLabResultStatusCodeId, result.ObservationID, result.ObservationName, orderInfo.TestCode, orderInfo.TestCodeName, "", result.AbnormalFlags);

									if (result.NotesComments != null)
									{
										// Notes are indented three spaces, or six under MIC and MG
										// rows so they sit below the indented values. The same
										// text goes to the test result comment, the printable
										// listing and the lab-result comment.
										string strNotesComments = "   ";
										string strNoteText = "";
										if (result.LocalProcessControl == "MIC" || result.LocalProcessControl == "MG")
										{
											strNotesComments = "      ";
										}

										foreach (JaltaLio.HL7.LabsLabCorp.NotesCommentsInfo note in result.NotesComments)
										{
											strNoteText = strNoteText + strNotesComments + note.NoteText + "\r\n";
										}

										Client.TestResults.UpdateComment(nTestResultChildId, strNoteText);
										strOrderedItems = strOrderedItems + strNoteText;
										if (strComment != "")
										{
											strComment += "\r\n";
										}
										strComment += strNoteText;
									}

									if (nTestResultId == 0)
									{
										nTestResultId = nTestResultChildId;
									}
								}
							}
						}
					}

					// Provider, order number and observation date are taken from the first common
					// order and its first detail, even when the message holds several orders.
					if (nTestResultId != 0)
					{
						// Update the parent LabResult with the test result and comment.
						int nOrderingProviderId = Client.Providers.GetIdByLastNameAndFirstName(hl7Message.CommonOrder[0].FirstName, hl7Message.CommonOrder[0].LastName);
						if (nOrderingProviderId <= 0)
						{
							nOrderingProviderId = Client.GlobalSettings.GetDefaultProviderIdById();
						}
						nLabResultsId = Client.LabResults.Insert(
							nPatientId,
							"",
							hl7Message.CommonOrder[0].OrderNumber,
							hl7Message.CommonOrder[0].OrderDetailInfo[0].ObservationDate,
							Client.JaltaLioClock.GetServerDateTime(),
							nResultDateTime,
							"",
							"LabCorp",
							nLaboratoryId,
							nLaboratoryPlaceOfServiceId,
							-1,
							-1,
							-1,
							nOrderingProviderId,
							strComment,
							0,
							0);
						Client.TestResults.UpdateSetId(nLabResultsId, nTestResultId, nTestResultChildId);

						// Save all ED PDF reports.
						foreach (JaltaLio.HL7.LabsLabCorp.ORUCommonOrderInfo commonOrder in hl7Message.CommonOrder)
						{
							foreach (JaltaLio.HL7.LabsLabCorp.ORUOrderDetailInfo orderDetailInfo in commonOrder.OrderDetailInfo)
							{
								foreach (JaltaLio.HL7.LabsLabCorp.ObservationResult result in orderDetailInfo.Results)
								{
									// Here the parser supplies the PDF as a base64 string, decoded
									// just before the document is created. An invalid string makes
									// Convert.FromBase64String throw after the lab result and test
									// rows were already inserted.
									if (result.DataType == "ED" && result.strPDFData != null && result.strPDFData != "")
									{
										result.btPDFData = Convert.FromBase64String(result.strPDFData);
										DataRow oClinicalDocuments = Client.ClinicalDocuments.Insert(
											nPatientId,
											"Lab Results",
											"Labs",
											"LabCorp Lab Result: " + hl7Message.CommonOrder[0].OrderNumber,
											hl7Message.CommonOrder[0].TransactionDate,
											0,
											hl7Message.CommonOrder[0].OrderNumber,
											0,
											0,
											0,
											0,
											false,
											false,
											false,
											true, false, 0, null, "", false, 0);
										if (oClinicalDocuments != null)
										{
											int nStorageId = Convert.ToInt32(oClinicalDocuments["StorageId"]);
											if (oClinicalDocuments["Error"].ToString().Length == 0)
											{
												Client.Storage.Upload(nStorageId, result.btPDFData);
											}
										}
									}
								}
							}
						}

						string strOrderedItemsRorLine = "";
						string strOrderedItemsRor = "";
						// Each ZPS place of service becomes two report lines. The first holds the
						// mnemonic, name and phone padded to 5, 45 and 15 characters plus the
						// director; the second holds the address indented five spaces. PadRight
						// never cuts, so longer values push the following columns right.
						foreach (JaltaLio.HL7.LabsLabCorp.PlaceOfServiceZPS place in hl7Message.PlaceOfService)
						{
							strOrderedItemsRorLine = place.FacilityMnemonic.PadRight(5, ' ')
								+ place.FacilityName.PadRight(45, ' ')
								+ FormatPhone(place.Phone).PadRight(15, ' ')
								+ "Dir: " + place.FirstName + " " + place.Lastname + ", " + place.Degree + "\r\n";
							strOrderedItemsRorLine = strOrderedItemsRorLine + "     "
								+ place.Address + ", "
								+ place.City + " " + place.State + " " + place.Zip + "\r\n";
							strOrderedItemsRor = strOrderedItemsRor + strOrderedItemsRorLine;
						}

						// Add the Lab Corp Report Of Record
						string strRTFTemplate = GetLabCorpReportOfRecordTempate(nPatientId, Client);
						// A missing template yields an empty string, and then no report document
						// is made; the results already stored are unaffected.
						if (strRTFTemplate != "")
						{
							// Argument order matters here. The printable result listing fills the
							// <TESTRESULTS> placeholder, the semicolon list of test names fills
							// <LABORDEREDITEMS>, and the lab lines fill <LABINFO>.
							string strOut = ReplaceLabCorpReportOfRecordValues(fullTextControl, hl7Message, Client, strRTFTemplate, strOrderedItems, strOrderedItemsText, strOrderedItemsRor);
							DataRow oClinicalDocuments = Client.ClinicalDocuments.Insert(
								nPatientId,
								"Lab Results",
								"Labs",
								"LabCorp Lab Report: " + hl7Message.CommonOrder[0].OrderNumber,
								hl7Message.CommonOrder[0].TransactionDate,
								0,
								hl7Message.CommonOrder[0].OrderNumber,
								0,
								0,
								0,
								0,
								false,
								false,
								false,
								true, false, 0, null, "", false, 0);
							if (oClinicalDocuments != null)
							{
								int nStorageId = Convert.ToInt32(oClinicalDocuments["StorageId"]);
								if (oClinicalDocuments["Error"].ToString().Length == 0)
								{
									// The merged RTF text is run through the client's Rpn
									// converter, and the resulting bytes are uploaded as the
									// report content.
									Rpn rpn = Client.GetCalvoTiaRpn();
									byte[] byteData = rpn.RpsStrToBytes(rpn.RpsConvertBuffer(strOut));
									Client.Storage.Upload(nStorageId, byteData);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}

			// Same return shape as the other processors, with the last test result id inserted
			// across all common orders.
			return new { PatientId = nPatientId, LastName = hl7Message.Patient.LastName, FirstName = hl7Message.Patient.FirstName, TestResultId = nTestResultChildId }.ToDataRow();
		}

		/// <summary>
		/// Turns one abnormal-flag code into report text with exact, case-sensitive matches. Null
		/// gives an empty string, and any other code, N included, is returned unchanged, so an
		/// unlisted code prints as itself.
		/// </summary>
		public string GetLabCorpAbnormalFlags(string strIn)
		{
            if (strIn == null)
                return "";
            if (strIn.Equals("L"))
                return "Below Low Normal";
            else if (strIn.Equals("H"))
                return "Above High Normal";
            else if (strIn.Equals("LL"))
                return "Alert Low";
            else if (strIn.Equals("HH"))
                return "Alert High";
            else if (strIn.Equals("<"))
                return "Panic Low";
            else if (strIn.Equals(">"))
                return "Panic High";
            else if (strIn.Equals("A"))
                return "Abnormal";
            else if (strIn.Equals("AA"))
                return "Critical Abnormal";
            else if (strIn.Equals("S"))
                return "Susceptible";
            else if (strIn.Equals("R"))
                return "Resistant";
            else if (strIn.Equals("I"))
                return "Intermediate";
            else if (strIn.Equals("NEG"))
                return "Negative";
            else if (strIn.Equals("POS"))
                return "Positive";
            else
                return strIn;
        }

		/// <summary>
		/// Splits one value into rows of width iMaxLen for a fixed-width column, returning ten rows
		/// preset to blanks and the number of rows used in iLineCount. Rows after the last used one
		/// stay blank, which lets the line builders print a short field beside a longer one.
		/// </summary>
		public string[] ParseField(string strIn, int iMaxLen, out int iLineCount, bool bPadLeft, bool bWordWrap = false)
		{
			string[] strOut = new string[10];
			strOut[0] = new string(' ', iMaxLen);
			strOut[1] = new string(' ', iMaxLen);
			strOut[2] = new string(' ', iMaxLen);
			strOut[3] = new string(' ', iMaxLen);
			strOut[4] = new string(' ', iMaxLen);
			strOut[5] = new string(' ', iMaxLen);
			strOut[6] = new string(' ', iMaxLen);
			strOut[7] = new string(' ', iMaxLen);
			strOut[8] = new string(' ', iMaxLen);
			strOut[9] = new string(' ', iMaxLen);
			// Null input or a width of 0 leaves iLineCount at 0 and every row blank (empty for
			// width 0); a negative width throws when the preset rows are built.
			iLineCount = 0;

			if (strIn != null && iMaxLen > 0)
			{
				// Values longer than the width are cut into pieces. Without word wrap they break
				// every iMaxLen characters, e.g. ABCDEFGHIJKL at width 5 gives ABCDE, FGHIJ and KL
				// with iLineCount 3.
				if (strIn.Length > iMaxLen)
				{
					string strTemp = strIn;
					string strSpaces = "";
					int n = 0;

					do
					{
						if (strTemp.Length > iMaxLen)
						{
							if (bWordWrap)
							{
								// With word wrap, the width shrinks back to the nearest space, and
								// the lost width is refilled with trailing spaces so every row
								// stays the full width. Each row starts again from the full
								// width, and a row with no space is cut at the full width. The
								// space at the break is dropped, and one leading space is added
								// to the continuation.
								int iBreak = iMaxLen;
								// Scans back from the character just past the width and stops at a
								// space or at index 0. Example: AB CDEFGH at width 5 breaks at
								// index 2, giving AB plus three spaces and leaving a space
								// followed by CDEFGH for the next row.
								while (iBreak > 0 && strTemp[iBreak] != ' ')
								{
									iBreak--;
								}
								if (iBreak > 0)
								{
									strSpaces = new string(' ', iMaxLen - iBreak);
									strOut[n] = strTemp.Substring(0, iBreak) + strSpaces;
									strTemp = " " + strTemp.Substring(iBreak + 1);
								}
								else
								{
									// No space was found after index 0, so the row is cut hard at
									// the width; a leading space at index 0, such as the one added
									// to a continuation, does not count. Continuing the example,
									// the continuation gives a space plus CDEF and leaves GH.
									strOut[n] = strTemp.Substring(0, iMaxLen);
									strTemp = strTemp.Substring(iMaxLen);
								}
							}
							else
							{
								strOut[n] = strTemp.Substring(0, iMaxLen);
								strTemp = strTemp.Substring(iMaxLen);
							}
						}
						else
						{
							// The last piece fits and is stored as it is, which ends the loop.
							strOut[n] = strTemp;
							strTemp = "";
						}
						n = n + 1;
					}
					while (strTemp.Length > 0);
					iLineCount = n;
				}
				else
				{
					// A shorter value fills one row: right-aligned when bPadLeft is set, otherwise
					// left-aligned with a three-space indent when room allows. Example: Glucose at
					// width 28 becomes three spaces, Glucose, then 18 spaces.
					if (strIn.Length != iMaxLen)
					{
						iLineCount = 1;
						if (bPadLeft)
						{
							strOut[0] = strIn.PadLeft(iMaxLen, ' ');
						}
						else
						{
							// Length + 2 < iMaxLen means the value is at most iMaxLen - 3 long, so
							// the indented value never exceeds the width; a value one or two
							// characters short of the width is padded without indent.
							if (strIn.Length + 2 < iMaxLen)
							{
								strIn = "   " + strIn;
								strOut[0] = strIn.PadRight(iMaxLen, ' ');
							}
							else
							{
								strOut[0] = strIn.PadRight(iMaxLen, ' ');
							}
						}
					}
					else
					{
						strOut[0] = strIn;
					}
				}
			}
			return strOut;
		}

		/// <summary>
		/// Deletes every occurrence of strSegmentName together with the text up to and including
		/// the next &gt; after it; e.g. removing &lt;PID from a&lt;PID-5.1&gt;b gives ab. Each pass
		/// searches again from the start with culture-sensitive, case-sensitive IndexOf.
		/// </summary>
		public string ReplaceSegmentValues(string strInput, string strSegmentName)
		{
			string strRTFReplace = strInput;
			int n;
			do
			{
				// Go through and pull out values we are not interested in.
				n = strRTFReplace.IndexOf(strSegmentName);
				if (n != -1)
				{
					int x = strRTFReplace.IndexOf(">", n);
					strRTFReplace = strRTFReplace.Substring(0, n) + strRTFReplace.Substring(x + 1);
				}
			}
			while (n != -1);
			return strRTFReplace;
		}

		/// <summary>
		/// Clears template placeholders that were never filled by removing each listed prefix in
		/// turn; it runs after all replacements, so only leftovers go. The &lt;CntQty call also
		/// removes &lt;CntQty2 placeholders before their own call, and &lt;Z clears any remaining
		/// placeholder whose name starts with Z.
		/// </summary>
		private string RemoveLabCorpUnusedSegments(string strInput)
		{
			string strRTFReplace = strInput;

			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<PID");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<ZCC");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<OBR");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<ORC");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<DG1");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<IN1");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<CntImage");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<CntText");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<CntQty");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<CntQty2");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<ProcInstr");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<CntSizeDesc");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<CntSpecNote");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<Submit");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<Test");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<ZBL");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<ZCY");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<ZCI");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<ZAP");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<ZSA");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<NK1");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<Z");
			strRTFReplace = ReplaceSegmentValues(strRTFReplace, "<SPM");
			return strRTFReplace;
		}

		/// <summary>
		/// Builds text lines from seven fixed-width columns. Each field goes through ParseField,
		/// the first left-aligned with its indent and the others right-aligned, and the line count
		/// is the largest row count among them. Each line joins the same row of every column with
		/// single spaces and ends with CRLF. Example: a 40-character name at width 28 needs two
		/// rows, so the other columns print on the first line and blanks fill the second.
		/// </summary>
		public string CreatePrintableLine(string strF1, int iF1Len,
			string strF2, int iF2Len,
			string strF3, int iF3Len,
			string strF4, int iF4Len,
			string strF5, int iF5Len,
			string strF6, int iF6Len,
			string strF7, int iF7Len,
			string strF8, int iF8Len)
		{
			string strOut = "";
			string[] strLine1 = null;
			string[] strLine2 = null;
			string[] strLine3 = null;
			string[] strLine4 = null;
			string[] strLine5 = null;
			string[] strLine6 = null;
			string[] strLine7 = null;
			int iLineCount = 0;
			int[] iLineCounts = new int[8];
			int ll;

			for (int i = 0; i < 7; i++)
			{
				switch (i)
				{
					case 0:
						strLine1 = ParseField(strF1, iF1Len, out iLineCount, false, false);
						iLineCounts[0] = iLineCount;
						break;
					case 1:
						strLine2 = ParseField(strF2, iF2Len, out iLineCount, true, false);
						iLineCounts[1] = iLineCount;
						break;
					case 2:
						strLine3 = ParseField(strF3, iF3Len, out iLineCount, true, false);
						iLineCounts[2] = iLineCount;
						break;
					case 3:
						strLine4 = ParseField(strF4, iF4Len, out iLineCount, true, false);
						iLineCounts[3] = iLineCount;
						break;
					case 4:
						strLine5 = ParseField(strF5, iF5Len, out iLineCount, true, false);
						iLineCounts[4] = iLineCount;
						break;
					case 5:
						strLine6 = ParseField(strF6, iF6Len, out iLineCount, true, false);
						iLineCounts[5] = iLineCount;
						break;
					case 6:
						strLine7 = ParseField(strF7, iF7Len, out iLineCount, true, false);
						iLineCounts[6] = iLineCount;
						break;
					case 7:
						ParseField(strF8, iF8Len, out iLineCount, true, false);
						iLineCounts[7] = iLineCount;
						break;
				}
			}

			// ll ends as the largest row count. A field that is null or has width 0 contributes 0,
			// so a call where every field is like that produces no output.
			ll = 0;
			foreach (int i in iLineCounts)
			{
				if (i > ll)
				{
					ll = i;
				}
			}

			for (int i = 0; i < ll; i++)
			{
				strOut = strOut + string.Format("{0} {1} {2} {3} {4} {5} {6}\r\n", strLine1[i], strLine2[i], strLine3[i], strLine4[i], strLine5[i], strLine6[i], strLine7[i]);

			}

			return strOut;
		}

		/// <summary>
		/// Same layout builder as CreatePrintableLine, except that the first three columns are
		/// word-wrapped at spaces and left-aligned with the short-value indent; the remaining
		/// columns are right-aligned and cut hard.
		/// </summary>
		public string CreatePrintableLineMG(string strF1, int iF1Len,
			string strF2, int iF2Len,
			string strF3, int iF3Len,
			string strF4, int iF4Len,
			string strF5, int iF5Len,
			string strF6, int iF6Len,
			string strF7, int iF7Len,
			string strF8, int iF8Len)
		{
			string strOut = "";
			string[] strLine1 = null;
			string[] strLine2 = null;
			string[] strLine3 = null;
			string[] strLine4 = null;
			string[] strLine5 = null;
			string[] strLine6 = null;
			string[] strLine7 = null;
			int iLineCount = 0;
			int[] iLineCounts = new int[8];
			int ll;

			for (int i = 0; i < 7; i++)
			{
				switch (i)
				{
					case 0:
						strLine1 = ParseField(strF1, iF1Len, out iLineCount, false, true);
						iLineCounts[0] = iLineCount;
						break;
					case 1:
						strLine2 = ParseField(strF2, iF2Len, out iLineCount, false, true);
						iLineCounts[1] = iLineCount;
						break;
					case 2:
						strLine3 = ParseField(strF3, iF3Len, out iLineCount, false, true);
						iLineCounts[2] = iLineCount;
						break;
					case 3:
						strLine4 = ParseField(strF4, iF4Len, out iLineCount, true, false);
						iLineCounts[3] = iLineCount;
						break;
					case 4:
						strLine5 = ParseField(strF5, iF5Len, out iLineCount, true, false);
						iLineCounts[4] = iLineCount;
						break;
					case 5:
						strLine6 = ParseField(strF6, iF6Len, out iLineCount, true, false);
						iLineCounts[5] = iLineCount;
						break;
					case 6:
						strLine7 = ParseField(strF7, iF7Len, out iLineCount, true, false);
						iLineCounts[6] = iLineCount;
						break;
					case 7:
						ParseField(strF8, iF8Len, out iLineCount, true, false);
						iLineCounts[7] = iLineCount;
						break;
				}
			}

			ll = 0;
			foreach (int i in iLineCounts)
			{
				if (i > ll)
				{
					ll = i;
				}
			}

			for (int i = 0; i < ll; i++)
			{
				strOut = strOut + string.Format("{0} {1} {2} {3} {4} {5} {6}\r\n", strLine1[i], strLine2[i], strLine3[i], strLine4[i], strLine5[i], strLine6[i], strLine7[i]);

			}

			return strOut;
		}

		/// <summary>
		/// Fills the RTF template held by fullTextControl. Every segment placeholder from the
		/// parsed message is replaced, with dates, flags and phone numbers reformatted for a few
		/// keys. Then the report sections are inserted and unfilled placeholders stripped from the
		/// returned RTF. The control is cleared first, so any earlier content is discarded.
		/// </summary>
		private string ReplaceLabCorpReportOfRecordValues(FullTextControl fullTextControl, JaltaLio.HL7.LabsLabCorp.IncomingORUMessage oHl7Message, DataAccessClient dataAccess, string strRTFTemplate, string strTestReplacement, string strOrderedItems, string strLabInfo)
		{
			fullTextControl.Clear();
			fullTextControl.setRtf(strRTFTemplate);

			// GetSegmentReplacements gives placeholder text such as <PID-7> mapped to the raw
			// field value; keys without a special case below are inserted unchanged.
			Dictionary<string, string> htReplacements = oHl7Message.GetSegmentReplacements();
			foreach (string key in htReplacements.Keys)
			{
				// The collection time must be exactly twelve characters yyyyMMddHHmm, parsed with
				// the current culture. It fills the plain key and the #D variant with the short
				// date and the #T variant with HH:mm. A parse failure is swallowed, leaving those
				// placeholders for the final <OBR sweep to remove.
				if (key == "<OBR(0)-7>")
				{
					try
					{
						DateTime dtOut = DateTime.ParseExact(htReplacements[key], "yyyyMMddHHmm", null);
						string strOut = dtOut.ToShortDateString();
						fullTextControl.ReplaceNoTrim(key, strOut);
						fullTextControl.ReplaceNoTrim("<OBR(0)-7#D>", strOut);
						strOut = dtOut.ToString("HH:mm");
						fullTextControl.ReplaceNoTrim("<OBR(0)-7#T>", strOut);
						strOut = dtOut.ToString("yyyyMMdd");
					}
					catch (Exception)
					{
					}
				}
				else if (key == "<PID-7>")
				{
					// The birth date must be exactly eight characters yyyyMMdd. There is no catch
					// here, so any other value throws out of this method and, through the caller,
					// out of the whole message processing.
					DateTime dtOut = DateTime.ParseExact(htReplacements[key], "yyyyMMdd", null);
					string strOut = dtOut.ToShortDateString();
					fullTextControl.ReplaceNoTrim(key, strOut);
				}
				else if (key == "<PID-18.7>")
				{
					// Only Y and N, in either case, are translated; other values leave the
					// placeholder, which the <PID sweep at the end removes.
					if (htReplacements[key].ToUpper() == "Y")
					{
						fullTextControl.ReplaceNoTrim(key, "Yes");
					}
					else if (htReplacements[key].ToUpper() == "N")
					{
						fullTextControl.ReplaceNoTrim(key, "No");
					}
				}
				else if (key == "<PID-18.6>")
				{
					// Only F and P, in either case, become Final or Preliminary; anything else is
					// left for the final <PID sweep.
					if (htReplacements[key].ToUpper() == "F")
					{
						fullTextControl.ReplaceNoTrim(key, "Final");
					}
					else if (htReplacements[key].ToUpper() == "P")
					{
						fullTextControl.ReplaceNoTrim(key, "Preliminary");
					}
				}
				else if (key == "<ZPS(0)-5>")
				{
					// The phone goes through FormatPhone, so a value that is not all digits prints
					// as empty.
					fullTextControl.ReplaceNoTrim(key, FormatPhone(htReplacements[key]));
				}
				else if (key == "<OBR(0)-14>")
				{
					// Both of these date keys need exactly twelve characters yyyyMMddHHmm and
					// throw otherwise; OBR(0)-14 prints the date only, and OBR(0)-22 adds HH:mm.
					DateTime dtOut = DateTime.ParseExact(htReplacements[key], "yyyyMMddHHmm", null);
					string strOut = dtOut.ToShortDateString();
					fullTextControl.ReplaceNoTrim(key, strOut);
				}
				else if (key == "<OBR(0)-22>")
				{
					DateTime dtOut = DateTime.ParseExact(htReplacements[key], "yyyyMMddHHmm", null);
					string strOut = dtOut.ToShortDateString();
					strOut = strOut + " " + dtOut.ToString("HH:mm");
					fullTextControl.ReplaceNoTrim(key, strOut);
				}
				else
				{
					fullTextControl.ReplaceNoTrim(key, htReplacements[key]);
				}
			}

			// Order is the following:
			// Replace test results. 
			// Replace test items, aka "Ordered Items".
			// Replace all OBS Notes. This is taken care off already(they are strOrderedItems from above).
			// Replace the PID Notes.

			fullTextControl.ReplaceNoTrim("<TESTRESULTS>", strTestReplacement);
			fullTextControl.ReplaceNoTrim("<LABORDEREDITEMS>", strOrderedItems);

			fullTextControl.ReplaceNoTrim("<OBXNTE>", "");

			fullTextControl.ReplaceNoTrim("<LABINFO>", strLabInfo);

			// Patient-level notes are joined with a bare \n rather than the CRLF used elsewhere;
			// with no notes the placeholder is cleared.
			if (oHl7Message.NotesComments != null)
			{
				string strPIDNTE = "";
				foreach (JaltaLio.HL7.LabsLabCorp.NotesCommentsInfo note in oHl7Message.NotesComments)
				{
					strPIDNTE = strPIDNTE + note.NoteText + "\n";
				}

				fullTextControl.ReplaceNoTrim("<PIDNTE>", strPIDNTE);
			}
			else
			{
				fullTextControl.ReplaceNoTrim("<PIDNTE>", "");
			}

			// Stripping runs on the RTF read back from the control after every replacement, so
			// only placeholders that were never filled are removed.
			return RemoveLabCorpUnusedSegments(fullTextControl.getRtf());
		}

		/// <summary>
		/// Formats a digit string as a phone number: 1234567890 becomes (123)456-7890. Extra
		/// leading digits go into the area code, so 11234567890 becomes (1123)456-7890, and fewer
		/// digits are zero-filled from the left. Null or empty gives an empty string, and so does
		/// any value Convert.ToInt64 rejects, such as one with dashes, because strPhone is still
		/// empty when the catch runs.
		/// </summary>
		public string FormatPhone(string phone)
		{
			if (string.IsNullOrEmpty(phone))
			{
				return "";
			}

			string strPhone = "";
			try
			{
				strPhone = Convert.ToInt64(phone).ToString("(000)000-0000");
				strPhone = strPhone.Replace("()", "").Trim();
			}
			catch
			{
				// Just leave it as is if this returns an error.
			}

			return strPhone;
		}

		/// <summary>
		/// Looks up the report-of-record template by its fixed name, takes its id from the row's
		/// first column and asks for its RTF for this patient. A missing template gives an empty
		/// string, which makes the caller skip the report.
		/// </summary>
		private string GetLabCorpReportOfRecordTempate(int nPatientId, DataAccessClient dataAccess)
		{
			DataRow dataRow = null;
			dataRow = dataAccess.DocumentTemplates.GetByTemplateName("LabCorpReportOfRecord");
			string strRTF = "";
			int nDocumentTemplateId = -1;
			if (dataRow != null)
			{
				nDocumentTemplateId = Convert.ToInt32(dataRow[0]);
			}

			if (nDocumentTemplateId != -1)
			{
				strRTF = dataAccess.DocumentTemplates.GetTemplateRtfLabs(nDocumentTemplateId, nPatientId);
			}

			return strRTF;
		}

		/// <summary>
		/// Same flow as ProcessCPLHl7Messages for messages parsed by the LabsLabTech classes. The
		/// differences are a tolerant result time, every observation dated with that time, no OBR
		/// path on the test results, the raw abnormal flag passed to the insert, and PDFs saved
		/// from any result that carries bytes, whatever its data type.
		/// </summary>
		public DataRow ProcessLabTechHl7Messages(string[] strHl7Lines, bool bInternalChartId, bool bMedSoftChartId)
		{
			int nTestResultId = 0;
			int nTestResultChildId = 0;
			int nLabResultsId = 0;
			DateTime nResultDateTime = default(DateTime);

			string strComment = "";
			int nPatientId = -1;
			string strObrId = "OBR";
			int nLaboratoryId = -1;
			int nLaboratoryPlaceOfServiceId = -1;

			JaltaLio.HL7.LabsLabTech.IncomingORUMessage hl7Message = new JaltaLio.HL7.LabsLabTech.IncomingORUMessage();
			hl7Message.Parse(strHl7Lines);

			// The external id is tried first; zero, negative or unknown ids fall back to the name
			// and birth date lookup, and a new patient with a sex other than F or M is stored as
			// F.
			int.TryParse(hl7Message.Patient.ExternalId, out nPatientId);
			if (nPatientId > 0 && !Client.Patients.Exists(nPatientId) || nPatientId < 1)
			{
				nPatientId = Client.Patients.GetIdByLastNameAndFirstNameAndDob(hl7Message.Patient.LastName, hl7Message.Patient.FirstName, hl7Message.Patient.DateOfBirth);
			}

			if (nPatientId < 1)
			{
				nPatientId = Client.Patients.Insert(hl7Message.Patient.LastName, hl7Message.Patient.FirstName, hl7Message.Patient.DateOfBirth, bInternalChartId, bMedSoftChartId);
				if (hl7Message.Patient.Sex != "F" && hl7Message.Patient.Sex != "M")
				{
					hl7Message.Patient.Sex = "F";
				}

				Client.PatientPersonalInfo.UpdateFromHL7(nPatientId, hl7Message.Patient.InternalId, hl7Message.Patient.Sex, hl7Message.Patient.MiddleName, "", "");
				Client.Triggers.PatientCreated(nPatientId);
			}

			if (nPatientId > 0)
			{
				foreach (JaltaLio.HL7.LabsLabTech.ORUOrderDetailInfo orderInfo in hl7Message.CommonOrder.OrderDetailInfo)
				{
					strObrId = "OBR" + orderInfo.SetID;

					// A result time shorter than twelve characters or not matching yyyyMMddHHmm
					// falls back to DateTime.Now, the local clock, instead of throwing.
					// TryParseExact leaves nResultDateTime at its default on failure, and this
					// assignment replaces it.
					if (orderInfo.ResultDateTime.Length < 12 || !DateTime.TryParseExact(orderInfo.ResultDateTime.Substring(0, 12), "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out nResultDateTime))
					{
						nResultDateTime = DateTime.Now;
					}

					foreach (JaltaLio.HL7.LabsLabTech.ObservationResult result in orderInfo.Results)
					{
						if (result.DataType != "ED")
						{
							if (result.PerformingLabName != "")
							{
								nLaboratoryId = Client.Laboratories.GetIdByLaboratory(result.PerformingLabName);
								nLaboratoryPlaceOfServiceId = 0;

								if (nLaboratoryId <= 0)
								{
									nLaboratoryId = Client.Laboratories.Insert(result.PerformingLabName);
									nLaboratoryPlaceOfServiceId = Client.LaboratoryPlacesOfService.Insert(nLaboratoryId, result.PerformingLabName, "", "", "", "", "", false, "", "", "", "");
								}
							}

							// strObrId is still built here but is not passed to the insert below,
							// which stores an empty OBR path.
							strObrId = strObrId + "." + result.SetID;

							int nLoincId = Client.Loinc.GetIdByNumber(result.ObservationID);
							if (nLoincId <= 0)
							{
								nLoincId = Client.Loinc.GetIdByLongCommonName(result.ObservationName);
							}
							int nListLabUnitOfMeasureId = Client.ListLabUnitOfMeasure.GetIdByAbbrevation(result.Units);
							int nListLabResultAbnormalFlagsId = Client.ListLabResultAbnormalFlags.GetIdByCode(result.AbnormalFlags);
							int nListLabResultStatusCodeId = Client.ListLabResultStatusCodes.GetIdByCode(result.ResultStatus);
							double fValue = 0d;
							if (result.DataType == "NM")
							{
								double.TryParse(result.ObservationValue, out fValue);
							}

							nTestResultChildId = Client.TestResults.Insert(
								0,
								0,
								0,
								fValue,
								result.Units,
								false,
								result.ObservationValue,
								result.ReferenceRange,
								"",
								0,
								nResultDateTime,
							nLoincId,
							nListLabUnitOfMeasureId,
							nListLabResultAbnormalFlagsId,
							nListLabResultStatusCodeId,
							result.ObservationID,
							result.ObservationName,
							orderInfo.TestCode,
							orderInfo.TestCodeName,
							"",
							result.AbnormalFlags);

							if (result.NotesComments != null)
							{
								string strNoteText = "";
								foreach (JaltaLio.HL7.LabsLabTech.NotesCommentsInfo note in result.NotesComments)
								{
									strNoteText = strNoteText + note.NoteText + "\r\n";
								}

								Client.TestResults.UpdateComment(nTestResultChildId, strNoteText);
								if (strComment != "")
								{
									strComment += "\r\n";
								}
								strComment += strNoteText;
							}

							if (nTestResultId == 0)
							{
								nTestResultId = nTestResultChildId;
							}
						}
					}
				}

				if (nTestResultId != 0)
				{
					// Update the parent LabResult with the test result and comment.
					int nOrderingProviderId = Client.Providers.GetIdByLastNameAndFirstName(hl7Message.CommonOrder.FirstName, hl7Message.CommonOrder.LastName);
					if (nOrderingProviderId <= 0)
					{
						nOrderingProviderId = Client.GlobalSettings.GetDefaultProviderIdById();
					}
					// Passes the first detail's ObservationDate where the CPL path passes
					// ReceivedDate, and stores the laboratory name LabTech.
					nLabResultsId = Client.LabResults.Insert(
						nPatientId,
						"",
						hl7Message.CommonOrder.OrderNumber,
						hl7Message.CommonOrder.OrderDetailInfo[0].ObservationDate,
						Client.JaltaLioClock.GetServerDateTime(),
						nResultDateTime,
						"",
						"LabTech",
						nLaboratoryId,
						nLaboratoryPlaceOfServiceId,
						-1,
						-1,
						-1,
						nOrderingProviderId,
						strComment,
						0,
						0);
					Client.TestResults.UpdateSetId(nLabResultsId, nTestResultId, nTestResultChildId);

					// Save all attached PDF reports.
					foreach (JaltaLio.HL7.LabsLabTech.ORUOrderDetailInfo orderDetailInfo in hl7Message.CommonOrder.OrderDetailInfo)
					{
						foreach (JaltaLio.HL7.LabsLabTech.ObservationResult result in orderDetailInfo.Results)
						{
							// Unlike the other processors this does not test DataType, so any
							// result whose PDF bytes were filled by the parser becomes a document.
							if (result.btPDFData != null)
							{
								DataRow oClinicalDocuments = Client.ClinicalDocuments.Insert(
									nPatientId,
									"Lab Results",
									"Labs",
									"LabTech Lab Result order: " + hl7Message.CommonOrder.OrderNumber,
									nResultDateTime,
									0,
									hl7Message.CommonOrder.OrderNumber,
									0,
									0,
									0,
									0,
									false,
									false,
									false,
									true, false, 0, null, "", false, 0);
								if (oClinicalDocuments != null)
								{
									int nStorageId = Convert.ToInt32(oClinicalDocuments["StorageId"]);
									if (oClinicalDocuments["Error"].ToString().Length == 0)
									{
										Client.Storage.Upload(nStorageId, result.btPDFData);
									}
								}
							}
						}
					}
				}
			}

			return new { PatientId = nPatientId, LastName = hl7Message.Patient.LastName, FirstName = hl7Message.Patient.FirstName, TestResultId = nTestResultChildId }.ToDataRow();
		}

		/// <summary>
		/// Generic HL7 loader driven by the IncomingLabResultsStructure table, whose rows name a
		/// field with a dotted HL7Locator such as PID.5.2 and an Id. Every located value on every
		/// line is saved to IncomingLabResultValues, known locators also fill local variables, and
		/// each OBX line becomes a test result. After the last line the patient, provider,
		/// laboratory and lab result are found or created and linked to the saved values and test
		/// results.
		/// </summary>
		public DataRow ProcessHl7Messages(string[] strHl7Lines, bool bInternalChartId, bool bMedSoftChartId)
		{
			// The structure table is read once per call and filtered for every line.
			DataTable dataTable = Client.IncomingLabResultsStructure.GetAll();
			// n keeps the first IncomingLabResultValues id, while nIncomingLabResultValuesParentId
			// is overwritten with each new one, so after the loop they hold the first and last ids
			// passed to Update.
			int n = 0;
			int nIncomingLabResultValuesParentId = 0;
			int nTestResultId = 0;
			int nIncomingLabResultValuesId = 0;
			int nLabResultsId = 0;

			string strTagLine;
			int nId;
			string strData;

			// Both key maps are recreated here, so GetTestResultOrder sees only orders and
			// observations from this message.
			obrPrefixes = new Dictionary<string, string>();
			obxIndexes = new Dictionary<string, string>();

			int nPatientId = 0;
			string strPatientNumber = "";
			string strPatientPriorNumber = "";
			string strLastName = "";
			string strFirstName = "";
			string strMiddleName = "";
			string strSuffix = "";
			// Dates that the message does not supply keep the server time they start with.
			DateTime dtBirthDate = Client.JaltaLioClock.GetServerDateTime();
			string strGender = "";
			string strRaceCode = "";
			string strOrderingProviderLastName = "";
			string strOrderingProviderFirstName = "";
			DateTime dtActionDate = Client.JaltaLioClock.GetServerDateTime();
			string strSpecimenTypeText = "";
			string strSpecimenTypeAltIdentifier = "";
			DateTime dtSpecimenCollectionDate = Client.JaltaLioClock.GetServerDateTime();
			string strSpecimenRejectReasonText = "";
			string strSpecimenCondition = "";
			string strOrderID = "";
			string strOrderName = "";
			string strResultValue = "";
			string strResultValue2 = "";
			string strResultText = "";
			string strSentLabUnitOfMeasure = "";
			string strReferenceRange = "";
			string strAbnormalFlag = "";
			string strObservationResultStatus = "";
			DateTime dtReportDateTime = Client.JaltaLioClock.GetServerDateTime();
			string strNotesCommentOrder = "";
			string strNotesComment = "";
			string strLabName = "";
			string strLabStreet = "";
			string strLabCity = "";
			string strLabState = "";
			string strLabZip = "";
			string strLabCountry = "";
			string strLabAddressType = "";
			string strLabOtherDesignation = "";
			string strLabCountyCode = "";
			string strOrderTestCode = "";
			string strOrderTestName = "";
			string strObr1 = "";
			string strObr21 = "";
			string strObx1 = "";
			string strObx33 = "";
			string strObx34 = "";
			string strObx35 = "";
			string strSpecimenActionCode = "";
			string strParentResultIdentifier = "";
			string strParentResultText2 = "";
			string strParentResultText3 = "";
			string strParentResultText4 = "";
			string strParentResultText5 = "";
			string strParentObservationSubIdentifier = "";
			string strParentOrderNumber = "";

			foreach (string strLine in strHl7Lines)
			{
				// The segment name is the first three characters; a line of three characters or
				// fewer gets the prefix invalid_line instead, yet still reaches the OBX and
				// comment checks below.
				string strLinePrefixId = strLine.Length > 3 ? strLine.Substring(0, 3) : "invalid_line";
				// A locator is chosen when the three-letter prefix appears anywhere in it,
				// ignoring case, not only at its start.
				foreach (DataRow dataRow in dataTable.Select().Where(row => row["HL7Locator"].ToString().IndexOf(strLinePrefixId, StringComparison.OrdinalIgnoreCase) >= 0))
				{
					strTagLine = dataRow["HL7Locator"].ToString();
					string[] strParts = dataRow["HL7Locator"].ToString().Split(new char[] { '.' });
					// After splitting on dots, part 1 is the field number, used as is because
					// splitting the line on | leaves the segment name at index 0. Component and
					// sub-component numbers are 1-based and reduced by one, and missing parts mean
					// the first. Example: PID.5.2 on PID|1||123||LAST^FIRST takes field 5,
					// LAST^FIRST, then component index 1, FIRST.
					int k1 = Convert.ToInt32(strParts[1]);
					int k2 = strParts.Length > 2 ? Convert.ToInt32(strParts[2]) - 1 : 0;
					int k3 = strParts.Length > 3 ? Convert.ToInt32(strParts[3]) - 1 : 0;
					nId = Convert.ToInt32(dataRow["Id"]);
					strData = "";
					string[] strParts2 = strLine.Split(new char[] { '|' });
					if (strParts2 != null)
					{
						if (strParts2.Length > k1)
						{
							string[] strParts3 = strParts2[k1].Split(new char[] { '^' });
							if (strParts3 != null)
							{
								if (strParts3.Length > k2)
								{
									string[] strParts4 = strParts3[k2].Split(new char[] { '&' });
									if (strParts4 != null)
									{
										// A value is stored whenever its position exists, even
										// when it is empty; a position beyond the available fields
										// or components stores nothing and leaves the matching
										// variable unchanged.
										if (strParts4.Length > k3)
										{
											strData = strParts4[k3];
											// Each value is saved with parent 0 and the structure
											// Id; the returned id becomes the latest value id.
											nIncomingLabResultValuesParentId = Client.IncomingLabResultValues.Insert(
												0,
												nId,
												strData);

											switch (strTagLine)
											{
												case "PID.3.1":
													strPatientNumber = strData;
													break;
												case "PID.3.5.1":
													strPatientPriorNumber = strData;
													break;
												case "PID.5.1":
													strLastName = strData;
													break;
												case "PID.5.2":
													strFirstName = strData;
													break;
												case "PID.5.3":
													strMiddleName = strData;
													break;
												case "PID.5.4":
													strSuffix = strData;
													break;
												case "PID.7":
													// Date locators need at least 8 characters (PID.7)
													// or 14 (OBR.22, SPM.17, OBX.14) in the exact
													// pattern; anything shorter or different throws and
													// ends the call.
													dtBirthDate = DateTime.ParseExact(strData.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
													break;
												case "PID.8":
													strGender = strData;
													break;
												case "PID.10.2":
													strRaceCode = strData;
													break;

												case "OBR.1":
													strObr1 = strData;
													break;
												case "OBR.2.1":
													strObr21 = strData;
													break;
												case "OBR.4.1":
													strOrderTestCode = strData;
													break;
												case "OBR.4.2":
													strOrderTestName = strData;
													break;
												case "OBR.11":
													strSpecimenActionCode = strData;
													break;
												case "OBR.16.2":
													strOrderingProviderLastName = strData;
													break;
												case "OBR.16.3":
													strOrderingProviderFirstName = strData;
													break;
												case "OBR.22":
													dtActionDate = DateTime.ParseExact(strData.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
													break;
												case "OBR.26.1.1":
													strParentResultIdentifier = strData;
													break;
												case "OBR.26.1.2":
													strParentResultText2 = strData;
													break;
												case "OBR.26.1.3":
													strParentResultText3 = strData;
													break;
												case "OBR.26.1.4":
													strParentResultText4 = strData;
													break;
												case "OBR.26.1.5":
													strParentResultText5 = strData;
													break;
												case "OBR.26.2":
													strParentObservationSubIdentifier = strData;
													break;
												case "OBR.29.1":
													strParentOrderNumber = strData;
													break;

												case "SPM.4.2":
													strSpecimenTypeText = strData;
													break;
												case "SPM.4.4":
													strSpecimenTypeAltIdentifier = strData;
													break;
												case "SPM.17":
													dtSpecimenCollectionDate = DateTime.ParseExact(strData.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
													break;
												case "SPM.21.2":
													strSpecimenRejectReasonText = strData;
													break;
												case "SPM.24.2":
													strSpecimenCondition = strData;
													break;

												case "OBX.1":
													strObx1 = strData;
													break;
												case "OBX.3.1":
													strOrderID = strData;
													break;
												case "OBX.3.2":
													strOrderName = strData;
													break;
												case "OBX.3.3":
													strObx33 = strData;
													break;
												case "OBX.3.4":
													strObx34 = strData;
													break;
												case "OBX.3.5":
													strObx35 = strData;
													break;
												case "OBX.5":
													strResultValue = strData;
													break;
												case "OBX.5.2":
													strResultValue2 = strData;
													break;
												case "OBX.5.9":
													strResultText = strData;
													break;
												case "OBX.6.1":
													strSentLabUnitOfMeasure = strData;
													break;
												case "OBX.7":
													strReferenceRange = strData;
													break;
												case "OBX.8":
													strAbnormalFlag = strData;
													break;
												case "OBX.11":
													strObservationResultStatus = strData;
													break;
												case "OBX.14":
													dtReportDateTime = DateTime.ParseExact(strData.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
													break;
												case "NTE.3":
													// NTE text before the first OBX test result is the
													// order comment stored on the lab result; after that
													// it becomes the comment for the latest test result.
													if (nTestResultId == 0)
													{
														strNotesCommentOrder = strData;
													}
													else
													{
														strNotesComment = strData;
													}
													break;

												case "OBX.23.1":
													strLabName = strData;
													break;
												case "OBX.24.1":
													strLabStreet = strData;
													break;
												case "OBX.24.3":
													strLabCity = strData;
													break;
												case "OBX.24.4":
													strLabState = strData;
													break;
												case "OBX.24.5":
													strLabZip = strData;
													break;
												case "OBX.24.6":
													strLabCountry = strData;
													break;
												case "OBX.24.7":
													strLabAddressType = strData;
													break;
												case "OBX.24.8":
													strLabOtherDesignation = strData;
													break;
												case "OBX.24.9":
													strLabCountyCode = strData;
													break;

												default:
													break;
											}

											// Records the first saved value id for the Update call
											// at the end.
											if (n == 0)
											{
												n = nIncomingLabResultValuesParentId;
											}
										}
									}
								}
							}
						}
					}
				}

				// An OBX line becomes a test result once any value has been saved in this message,
				// using whatever the OBX variables hold at that point.
				if (strLinePrefixId == "OBX" && nIncomingLabResultValuesParentId != 0)
				{
					int iLoincId = Client.Loinc.GetIdByNumber(strOrderID);
					if (iLoincId <= 0)
					{
						iLoincId = Client.Loinc.GetIdByLongCommonName(strOrderName);
					}
					int iListLabUnitOfMeasureId = Client.ListLabUnitOfMeasure.GetIdByAbbrevation(strSentLabUnitOfMeasure);
					int iListLabResultAbnormalFlagsId = Client.ListLabResultAbnormalFlags.GetIdByCode(strAbnormalFlag);
					int iListLabResultStatusCodeId = Client.ListLabResultStatusCodes.GetIdByCode(strObservationResultStatus);
					// The value and its second component are joined with a space and trimmed, e.g.
					// 5 and mg give 5 mg. The double parse uses the current culture and leaves 0
					// when it fails, as it does for 5 mg.
					strResultText = string.Format("{0} {1}", strResultValue, strResultValue2).Trim();
					double fValue = 0d;
					double.TryParse(strResultText, out fValue);
					// GetTestResultOrder turns the OBR and OBX set ids and parent links into a
					// sort key, passed in the position where the vendor processors pass the OBR
					// path.
					string strResultOrder = GetTestResultOrder(strObr1, strObr21, strObx1, strSpecimenActionCode, strParentResultIdentifier, strParentResultText2, strParentResultText3, strParentResultText4, strParentResultText5, strParentObservationSubIdentifier, strParentOrderNumber, strOrderID, strOrderName, strObx33, strObx34, strObx35);
					nIncomingLabResultValuesId = Client.TestResults.Insert(0,
							0, 0, fValue, "", false, strResultText, strReferenceRange, "", 0,
							dtReportDateTime, iLoincId, iListLabUnitOfMeasureId,
							iListLabResultAbnormalFlagsId, iListLabResultStatusCodeId,
							strOrderID, strOrderName, strOrderTestCode, strOrderTestName,
							strResultOrder,
					"");
					// Clearing the note here lets an NTE line that follows this OBX set it anew,
					// and the check below then saves it on this test result.
					strNotesComment = "";
					if (nTestResultId == 0)
					{
						nTestResultId = nIncomingLabResultValuesId;
					}
				}

				// Runs after every line, so a note is written to the latest test result after its
				// NTE line and again after each later non-OBX line until the next OBX clears it; a
				// second NTE line replaces the text rather than adding to it.
				if (nIncomingLabResultValuesId > 0 && strNotesComment.Length > 0)
				{
					Client.TestResults.UpdateComment(nIncomingLabResultValuesId, strNotesComment);
				}

			}

			// Nothing is written for the patient or lab result unless at least one value was
			// saved. The patient is matched only by the PID-3.1 number, and a new one also gets
			// the prior number, suffix and, when the race description is found, a race row.
			if (nIncomingLabResultValuesParentId != 0)
			{
				nPatientId = Client.PatientPersonalInfo.GetPatientIdByPatientNumber(strPatientNumber);
				if (nPatientId <= 0)
				{
					nPatientId = Client.Patients.Insert(strLastName, strFirstName, dtBirthDate,
						bInternalChartId, bMedSoftChartId);
					Client.PatientPersonalInfo.UpdateFromHL7(nPatientId, strPatientNumber, strGender, strMiddleName, strSuffix, strPatientPriorNumber);
					DataRow dataRow = Client.Races.GetByDescription(strRaceCode);
					if (dataRow != null)
					{
						int iRaceId = Convert.ToInt32(dataRow["RaceId"]);
						Client.PatientRaces.Insert(nPatientId, iRaceId);
					}
					Client.Triggers.PatientCreated(nPatientId);
				}

				int nOrderingProviderId = Client.Providers.GetIdByLastNameAndFirstName(strOrderingProviderFirstName, strOrderingProviderLastName);
				if (nOrderingProviderId <= 0)
				{
					nOrderingProviderId = Client.GlobalSettings.GetDefaultProviderIdById();
				}

				// An unknown lab is inserted with its address as a new place of service; for a
				// known lab a place is looked up by street, city, state and zip, and a new one is
				// inserted when none matches.
				int iLaboratoryId = Client.Laboratories.GetIdByLaboratory(strLabName);
				int iLaboratoryPlaceOfServiceId = 0;
				if (iLaboratoryId <= 0)
				{
					iLaboratoryId = Client.Laboratories.Insert(strLabName);
					iLaboratoryPlaceOfServiceId = Client.LaboratoryPlacesOfService.Insert
						(iLaboratoryId,
						"", strLabStreet, strLabCity, strLabState, strLabZip,
						"", false, strLabCountry, strLabAddressType, strLabOtherDesignation, strLabCountyCode);
				}
				else
				{
					iLaboratoryPlaceOfServiceId = Client.LaboratoryPlacesOfService.GetIdByAddress(strLabStreet,
						strLabCity, strLabState, strLabZip);
					if (iLaboratoryPlaceOfServiceId <= 0)
					{
						iLaboratoryPlaceOfServiceId = Client.LaboratoryPlacesOfService.Insert(
							iLaboratoryId, "", strLabStreet, strLabCity,
							strLabState, strLabZip, "", false, strLabCountry, strLabAddressType, strLabOtherDesignation, strLabCountyCode);
					}
				}

				// The specimen type is looked up by the SPM-4.2 text, then by the alternate
				// identifier when the first lookup returns exactly 0.
				int iListSpecimenTypeId = Client.ListSpecimenTypes.GetIdByConceptCode(strSpecimenTypeText);
				if (iListSpecimenTypeId == 0)
				{
					iListSpecimenTypeId = Client.ListSpecimenTypes.GetIdByConceptCode(strSpecimenTypeAltIdentifier);
				}

				int nListSpecimenRejectReasonId = Client.ListSpecimenRejectReasons.GetIdByDescription(strSpecimenRejectReasonText);
				int iListSpecimenConditionId = Client.ListSpecimenCondition.GetIdByCode(strSpecimenCondition);
				// The specimen collection date, server time and OBR-22 date fill the three date
				// positions, and the order comment from NTE lines before any OBX becomes the lab
				// result comment.
				nLabResultsId = Client.LabResults.Insert(nPatientId, "", "", dtSpecimenCollectionDate,
						Client.JaltaLioClock.GetServerDateTime(),
						dtActionDate, "", "", iLaboratoryId,
						iLaboratoryPlaceOfServiceId, iListSpecimenTypeId,
						nListSpecimenRejectReasonId, iListSpecimenConditionId,
						nOrderingProviderId, strNotesCommentOrder, 0, 0);
				// Links the saved values from the first id n to the last one, and the test results
				// from the first to the last id, to the new lab result.
				Client.IncomingLabResultValues.Update(nLabResultsId, n, nIncomingLabResultValuesParentId);
				Client.TestResults.UpdateSetId(nLabResultsId, nTestResultId, nIncomingLabResultValuesId);
			}

			// TestResultId here is the last IncomingLabResultValues id, not a test result id;
			// PatientId stays 0 when nothing was saved.
			return new
			{
				PatientId = nPatientId,
				LastName = strLastName,
				FirstName = strFirstName,
				TestResultId = nIncomingLabResultValuesParentId
			}.ToDataRow();
		}

		/// <summary>
		/// Builds the sort key for an OBX result: OBR plus the two-digit OBR set id, a dot, then
		/// the two-digit OBX set id, so OBR set 2 and OBX set 3 give OBR02.03. It also records the
		/// first prefix seen for each placer number and the first OBX set id seen for each
		/// observation key in the two dictionary fields, which ProcessHl7Messages must have
		/// created.
		/// </summary>
		private string GetTestResultOrder(string obr1, string obr21, string obx1, string specimenActionCode,
				string parentResultIdentifier, string parentResultText2, string parentResultText3,
				string parentResultText4, string parentResultText5,
				string parentObservationSubIdentifier, string parentOrderNumber,
				string loincNumber, string loincCommonLongName, string obx33, string obx34, string obx35)
		{
			string strOBRKey = obr21;
			string obrPrefix = string.Format("OBR{0:00}", intParse(obr1));
			string obxIndex = string.Format("{0:00}", intParse(obx1));
			string obxKey = string.Format("{0}.{1}.{2}.{3}.{4}", loincNumber, loincCommonLongName, obx33, obx34, obx35);
			string parentOBXKey = string.Format("{0}.{1}.{2}.{3}.{4}",
				parentResultIdentifier, parentResultText2, parentResultText3, parentResultText4,
				parentResultText5);
			string parentOBXIndex = obx1;

			// A child order (specimen action code G) whose parent placer number was recorded nests
			// under the parent's prefix and the parent observation sub id. Example: parent
			// recorded as OBR01, sub id 1 and own OBR set 2 give OBR01.01.OBR02, and OBX set 5
			// then gives OBR01.01.OBR02.05.
			if (specimenActionCode == "G" && parentOrderNumber != "" && obrPrefixes.ContainsKey(parentOrderNumber))
			{
				// A missing or zero sub id is replaced by the OBX set id recorded for the parent
				// observation key built from OBR-26.1, when one was seen.
				if (intParse(parentObservationSubIdentifier) == 0 && obxIndexes.ContainsKey(parentOBXKey))
				{
					parentObservationSubIdentifier = obxIndexes[parentOBXKey];
				}
				obrPrefix = string.Format("{0}.{1:00}.", obrPrefixes[parentOrderNumber],
						intParse(parentObservationSubIdentifier))
					+ obrPrefix;
			}

			// Only the first prefix per placer number is kept, so later OBX lines of the same
			// order do not change it; an empty OBR-2.1 is never recorded.
			if (strOBRKey.Length > 0 && !obrPrefixes.ContainsKey(strOBRKey))
			{
				obrPrefixes.Add(strOBRKey, obrPrefix);
			}

			if (obxKey.Length > 0 && !obxIndexes.ContainsKey(obxKey))
			{
				obxIndexes.Add(obxKey, parentOBXIndex);
			}

			return obrPrefix + "." + obxIndex;
		}

		/// <summary>
		/// Lenient integer parse for set ids: null, empty, non-numeric or out-of-range text gives
		/// 0, e.g. 07 gives 7 and A1 gives 0.
		/// </summary>
		public int intParse(string strValue)
		{
			if (strValue == null || strValue.Length == 0)
			{
				return 0;
			}

			int iValue = 0;
			try
			{
				iValue = int.Parse(strValue);
			}
			catch (Exception)
			{
			}

			return iValue;
		}

	}
}
