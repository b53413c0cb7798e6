/*
 * Reads and writes patient records in a MySQL database. Each method builds SQL text with named
 * ?placeholders, fills a parameter dictionary and passes both to Client through GetDataSet,
 * GetDataTable, GetDataRow, GetValue or Execute. Aggregate readers call sibling data-access
 * objects through Client and merge their results into one DataSet with AddDataTables, giving each
 * table the name callers look it up by. A patient is soft-deleted by a nonzero DeletedUserId, and
 * most lookups filter on DeletedUserId = 0. GetContactInformation, GetGeneralInformation,
 * GetContactInformationDetails and GetConsentInformation insert missing one-to-one child rows, and
 * Select relies on that chain, because it reads PatientPersonalInfo row 0 from the icon data that
 * GetContactInformation builds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using JaltaLio.DataAccess.Patients;
using JaltaLio.DataAccess.Patients.Search;
using JaltaLio.DataAccess.Patients.Duplicates;
using JaltaLio.DataAccess.Patients.Add;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Each public method is one self-contained database operation. The class declares no fields of
	/// its own, so all shared state reaches it through Client, including the sibling data-access
	/// objects such as Client.PatientPersonalInfo and Client.Patients that the aggregate methods
	/// call.
	/// </summary>
	public class Patients : DataAccessObject, IPatients
	{
		/// <summary>
		/// Prefix search on last name only, for a list view. Each row carries the id, a "Last,
		/// First" display name and the DOB already formatted by DATE_FORMAT as month/day/year text,
		/// so the caller gets a string rather than a date. Deleted patients are left out, and rows
		/// are sorted by last name and then first name.
		/// </summary>
		public DataSet GetByLastNameForListView(string strLastName)
		{
			// Appending % turns the input into a prefix pattern; for example "Sm" becomes "Sm%"
			// and matches Smith and Small. A null input also works, because C# concatenation
			// treats null as empty and yields "%", which matches every last name.
			strLastName += "%";

			const string sql = @"SELECT patientid, 
                                CONCAT( lastname, ', ', firstname) as name, 
                                DATE_FORMAT(dob ,'%m/%d/%Y') as dob
                        FROM Patients WHERE LastName LIKE ?lname AND DeletedUserId=0 ORDER BY LastName, FirstName";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?lname", strLastName);

			return Client.GetDataSet(sql, param);
		}


		/// <summary>
		/// Unlike GetByLastNameForListView, no % is appended here, so the caller chooses the
		/// pattern: "Lee" matches only that exact last name, while "Le%" is a prefix search. The
		/// INNER JOIN drops patients without a PatientPersonalInfo row. CanfieldId='' limits the
		/// list to patients with an empty CanfieldId; AddOrUpdateFromCanfield is one place that
		/// writes that column, through UpdateCanfieldId.
		/// </summary>
		public DataSet GetCanfieldForListView(string strLastName, string strFirstName)
		{
			const string sql = @"SELECT Patients.PatientId, 
                                CONCAT(Patients.LastName, ', ', Patients.FirstName) AS Name, 
                                DATE_FORMAT(Patients.DOB ,'%m/%d/%Y') as DOB,
                                PatientPersonalInfo.patientnumber, 
                                PatientPersonalInfo.SSN, 
                                PatientPersonalInfo.NickName, 
                                PatientPersonalInfo.ChartId 
                            FROM Patients INNER JOIN PatientPersonalInfo ON(PatientPersonalInfo.PatientId = Patients.PatientId) 
                            WHERE LastName LIKE ?lname 
                            AND FirstName LIKE ?fname 
                            AND DeletedUserId=0 
                            AND CanfieldId='' 
                            ORDER BY LastName, FirstName";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?lname", strLastName);
			param.Add("?fname", strFirstName);

			return Client.GetDataSet(sql, param);
		}


		/// <summary>
		/// Like GetFillForListView, but without the former-name search or a row limit. Only types 0
		/// to 9 add a filter, and a DOB filter is added only when the year is after 1900.
		/// </summary>
		public DataSet GetFillByOtherTypeForListView(string strLastName, string strFirstName, DateTime dtDOB, int nOtherType, string strOtherValue)
		{
			// This stays empty unless a listed type comes with a non-blank value. In that case it
			// holds one AND clause, which is spliced into the WHERE text further down. The clause
			// text is fixed per type, so the user value never enters the SQL text and reaches the
			// server only through the ?other placeholders.
			string strOtherSentence = "";

			// strOtherValue must not be null; Trim is called on it without a check.
			if (strOtherValue.Trim().Length > 0)
			{
				switch (nOtherType)
				{
					case 0:
						strOtherSentence = " AND PatientPersonalInfo.PatientNumber LIKE ?other1";
						break;
					case 1:
						// One search value is tested against three phone columns: home phone and
						// cell on the present address, and the employer phone. A match on any one
						// of them is enough. There are three placeholders because the same value
						// is bound three times below, as ?other1, ?other2 and ?other3.
						strOtherSentence = " AND (PatientPresentAddress.HomePhone LIKE ?other1 OR PatientPresentAddress.Cell LIKE ?other2 OR PatientEmployerAddress.Phone LIKE ?other3)";
						break;
					case 2:
						strOtherSentence = " AND PatientPersonalInfo.NickName LIKE ?other1";
						break;
					case 3:
						// PI1 and PI2 are the PatientInsurance rows with InsuranceType 0 and 1,
						// joined further down under those aliases. This matches the company name
						// on either of the two.
						strOtherSentence = " AND (PI1.Company LIKE ?other1 OR PI2.Company LIKE ?other2)";
						break;
					case 4:
						strOtherSentence = " AND PatientPersonalInfo.Email LIKE ?other1";
						break;
					case 5:
						strOtherSentence = " AND PatientPresentAddress.City LIKE ?other1";
						break;
					case 6:
						strOtherSentence = " AND PatientPresentAddress.City LIKE ?other1";
						break;
					case 7:
						strOtherSentence = " AND PatientPresentAddress.Zip LIKE ?other1";
						break;
					case 8:
						strOtherSentence = " AND PatientEmployerAddress.Occupation LIKE ?other1";
						break;
					case 9:
						strOtherSentence = " AND PatientPersonalInfo.SSN LIKE ?other1";
						break;
				}
			}

			// The RIGHT JOIN starts from PatientPersonalInfo, but a personal-info row with no
			// Patients row still drops out, because the WHERE tests Patients.LastName and
			// Patients.FirstName and LIKE on NULL is not true. The LEFT JOINs supply the columns
			// that the optional type filters refer to; when no filter is chosen they add no
			// conditions.
			string sql = @"SELECT Patients.PatientId, 
                                CONCAT( LastName, ', ', FirstName, IFNULL(PatientPersonalInfo.MiddleInitial, '')) as Name, 
                                DATE_FORMAT(dob ,'%m/%d/%Y') as dob,
                                PatientNumber, 
                                PatientPersonalInfo.SSN, 
                                IFNULL(PatientPersonalInfo.MiddleInitial, '') as MiddleInitial 
                            FROM Patients RIGHT JOIN PatientPersonalInfo ON PatientPersonalInfo.PatientId=Patients.PatientID 
                            LEFT JOIN PatientPresentAddress ON PatientPresentAddress.PatientId=Patients.PatientID 
                            LEFT JOIN PatientEmployerAddress ON PatientEmployerAddress.PatientId=Patients.PatientID 
                            LEFT JOIN PatientInsurance AS PI1 ON PI1.PatientId=Patients.PatientID AND PI1.InsuranceType=0 
                            LEFT JOIN PatientInsurance AS PI2 ON PI2.PatientId=Patients.PatientID AND PI2.InsuranceType=1 
                            WHERE Patients.LastName LIKE ?lastname 
                            AND Patients.FirstName LIKE ?firstname ";

			// The DOB condition is an exact equality on Patients.DOB, with dtDOB bound unchanged.
			// A default DateTime, which has year 1, or any date in 1900 or earlier skips the
			// filter; a date in 1901 or later adds it.
			if (dtDOB.Year > 1900)
			{
				sql += " AND Patients.DOB=?dob ";
			}

			// Fragments are added in a fixed order: name conditions, the optional DOB, the
			// optional type filter, and then the deleted check and ORDER BY. Each fragment starts
			// with a space, so the pieces never run together into one word.
			sql += strOtherSentence + " AND Patients.DeletedUserId=0 ORDER BY LastName, FirstName";

			Dictionary<string, object> param = new Dictionary<string, object>();
			// Both names become prefix patterns. Empty names therefore give "%" and match
			// everyone, leaving only the DOB or type filter to narrow the list.
			param.Add("?lastname", strLastName + "%");
			param.Add("?firstname", strFirstName + "%");
			// Every placeholder is always bound, including those the chosen SQL leaves unused.
			param.Add("?dob", dtDOB);
			param.Add("?other1", strOtherValue + "%");
			param.Add("?other2", strOtherValue + "%");
			param.Add("?other3", strOtherValue + "%");

			return Client.GetDataSet(sql, param);
		}


		/// <summary>
		/// Same name prefix search as the other list-view readers. The comma join together with the
		/// PatientId condition acts as an inner join, so patients without a PatientPersonalInfo row
		/// are excluded. The display name puts a space before the middle initial, so with an empty
		/// initial the name ends in a space, for example "Lee, Ann ".
		/// </summary>
		public DataSet GetForFillListView(string strLastName, string strFirstName)
		{
			const string sql = @"SELECT 
                                Patients.PatientId, 
                                CONCAT( LastName, ', ', FirstName, ' ', IFNULL(PatientPersonalInfo.MiddleInitial,'')) as Name, 
                                DATE_FORMAT(dob ,'%m/%d/%Y') as dob,
                                PatientNumber, 
                                PatientPersonalInfo.SSN
                            FROM Patients, PatientPersonalInfo 
                            WHERE Patients.LastName LIKE ?lastname 
                            AND Patients.FirstName LIKE ?firstname 
                            AND PatientPersonalInfo.PatientId=Patients.PatientID 
                            AND Patients.DeletedUserId=0 
                            ORDER BY LastName, FirstName";

			Dictionary<string, object> param = new Dictionary<string, object>();
			// Prefix patterns: a first name of "An" matches both Ann and Andrew.
			param.Add("?lastname", strLastName + "%");
			param.Add("?firstname", strFirstName + "%");

			return Client.GetDataSet(sql, param);
		}


		/// <summary>
		/// With a filter, searches first and last name case-insensitively anywhere in the text,
		/// across all patients including deleted ones. Without a filter, returns only the current
		/// patient.
		/// </summary>
		public DataSet GetForAddressBookListView(int nCurrentPatientId, string strFilter)
		{
			// The filter is lowered once here so it can be compared against LOWER(firstname) and
			// LOWER(lastname) below, which makes the match case-insensitive whatever the column
			// collation is. The IsNullOrEmpty guard keeps ToLower from being called on a null
			// filter.
			if (!string.IsNullOrEmpty(strFilter))
			{
				strFilter = strFilter.ToLower();
			}

			// Company is a constant empty column, and Contact is "First M Last"; when the middle
			// initial is empty, Contact has two spaces between the first and last name. The three
			// LEFT JOINs keep a patient whose personal-info, address or employer row is missing,
			// and IFNULL turns each missing value into an empty string.
			string sql = @"SELECT Patients.patientid, '' AS Company, CONCAT(Patients.firstname, ' ', IFNULL(PatientPersonalInfo.middleinitial, ''), ' ', Patients.lastname) AS Contact, 
                                Patients.firstname, IFNULL(PatientPersonalInfo.middleinitial, ''), Patients.lastname, 
                                IFNULL(PatientPresentAddress.address,''), IFNULL(PatientPresentAddress.city,''), 
                                IFNULL(PatientPresentAddress.state,''), IFNULL(PatientPresentAddress.zip,''),
                                IFNULL(PatientPresentAddress.zip4,''),
                                IFNULL(PatientPresentAddress.homephone,''),
                                IFNULL(PatientEmployerAddress.Fax,''),
                                IFNULL(PatientPersonalInfo.email,'')
                            FROM patients
                                LEFT JOIN PatientPersonalInfo ON Patients.patientid = PatientPersonalInfo.patientid
                                LEFT JOIN PatientPresentAddress ON Patients.patientid = PatientPresentAddress.patientid
                                LEFT JOIN PatientEmployerAddress ON Patients.patientid = PatientEmployerAddress.patientid ";

			if (!string.IsNullOrEmpty(strFilter))
			{
				// These two conditions are the whole WHERE clause, so the OR needs no parentheses.
				// No DeletedUserId condition is added in either branch.
				sql += "WHERE LOWER(Patients.firstname) LIKE ?firstname OR LOWER(Patients.lastname) LIKE ?lastname ";
			}
			else
			{
				// An empty filter falls back to the current patient, so this branch never lists
				// more than that patient. An id with no Patients row gives an empty list.
				sql += "WHERE Patients.PatientId = ?PatientId ";
			}

			// After the name, rows are ordered by state and then city, so patients who share a
			// name are ordered by address.
			sql += "ORDER BY lastname, firstname, PatientPresentAddress.state, PatientPresentAddress.city";

			Dictionary<string, object> param = new Dictionary<string, object>();
			// All three parameters are bound in both branches, and each branch uses only its own.
			// With a null filter, "%" + null + "%" gives "%%". The branch that runs then does not
			// use it.
			param.Add("?PatientId", nCurrentPatientId);
			param.Add("?lastname", "%" + strFilter + "%");
			param.Add("?firstname", "%" + strFilter + "%");

			return Client.GetDataSet(sql, param);
		}


		/// <summary>
		/// Returns one row for each queued message of the given server id. The LEFT OUTER JOIN to
		/// the queue table acts as an inner join, because the WHERE tests h.hl7messageserverid and
		/// patients without a message have NULL there. A patient with no personal-info row still
		/// appears, with ssn and sex as empty strings. No date or DeletedUserId condition is
		/// applied, and iType is bound as the message server id.
		/// </summary>
		public DataSet GetDownloadedMxToday(int iType)
		{
			const string sql = @"SELECT p.patientid, p.firstname, p.lastname,  ifnull(ppi.ssn,'') as ssn, ifnull(ppi.sex,'') as sex, p.mxthirdparty as thirdparty,h.queuemessageid as qid 
                        FROM patients p 
                        LEFT outer Join hl7messageserverqueuemessages h on h.patientid = p.patientid 
                        LEFT OUTER JOIN patientpersonalinfo ppi ON ppi.patientid = p.patientid 
                        where h.hl7messageserverid=?hl7messageserverid";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?hl7messageserverid", iType);

			return Client.GetDataSet(sql, param);
		}


		/// <summary>
		/// Returns every column of the active patients whose MyJaltaLioId is positive;
		/// GetMyJaltaLioIdById also treats 0 as no link. The empty dictionary is passed because the
		/// query has no placeholders.
		/// </summary>
		public DataSet GetWithMyJaltaLioId()
		{
			const string sql = "SELECT * FROM patients WHERE DeletedUserId = 0 AND MyJaltaLioId > 0";
			Dictionary<string, object> param = new Dictionary<string, object>();

			return Client.GetDataSet(sql, param);
		}


		public DataSet GetForExports()
		{
			// The comma join with the PatientId condition skips patients without a
			// PatientPersonalInfo row, because PatientNumber comes from that table.
			const string sql = "SELECT Patients.PatientId, LastName, FirstName, DOB, PatientNumber FROM Patients, PatientPersonalInfo WHERE PatientPersonalInfo.PatientId=Patients.PatientID AND Patients.DeletedUserId=0 ORDER BY LastName, FirstName";
			Dictionary<string, object> param = new Dictionary<string, object>();

			return Client.GetDataSet(sql, param);
		}


		public DataSet GetIdAll()
		{
			// Ids of all active patients. There is no ORDER BY, so the row order is whatever the
			// server returns.
			const string sql = "SELECT PatientId FROM Patients WHERE Patients.DeletedUserId = 0";
			Dictionary<string, object> param = new Dictionary<string, object>();

			return Client.GetDataSet(sql, param);
		}


		/// <summary>
		/// Returns only patients not yet processed by the trigger: ids above its
		/// LastPatientIdProcessed, in ascending order, so the caller can advance that marker. A
		/// DeathDate year of 1900 marks a living patient.
		/// </summary>
		public DataSet GetIdsToExportToThirdParty(int nTriggerId)
		{
			// If no Triggers row has the given id, the subquery yields NULL and PatientId > NULL
			// is not true, so the result is empty rather than the whole table. YEAR(DeathDate) =
			// 1900 is an equality, so a NULL DeathDate also excludes the patient.
			const string sql = @"SELECT PatientId 
                          FROM Patients 
                          WHERE DeletedUserId = 0 AND YEAR(DeathDate) = 1900
                          AND PatientId > (SELECT LastPatientIdProcessed FROM Triggers WHERE Id = ?TriggerId)
                          ORDER BY PatientId";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?TriggerId", nTriggerId);

			return Client.GetDataSet(sql, param);
		}


		/// <summary>
		/// Like GetIdsToExportToThirdParty, but restricted to patients with an appointment dated 30
		/// days ago or later. A patient with several such appointments appears once per
		/// appointment.
		/// </summary>
		public DataSet GetActiveIdsToExportToThirdParty(int nTriggerId)
		{
			// The date test has only a lower bound, so future appointments count as well. For
			// example, on day 40 of a year every appointment from day 10 onward qualifies. DATE()
			// on both sides drops the time, so an appointment late on the boundary day still
			// counts. The trigger subquery behaves as in GetIdsToExportToThirdParty, so an unknown
			// trigger id returns nothing.
			const string sql = @"SELECT Patients.PatientId
                          FROM Patients
                          INNER JOIN PatientAppointments ON Patients.PatientId = PatientAppointments.PatientId
                          WHERE Patients.DeletedUserId = 0 AND YEAR(Patients.DeathDate) = 1900
                          AND DATE(PatientAppointments.ApptDate) >= DATE(DATE_SUB(Now(), INTERVAL 30 DAY))
                          AND Patients.PatientId > (SELECT LastPatientIdProcessed FROM Triggers WHERE Id = ?TriggerId)
                          ORDER BY Patients.PatientId;";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?TriggerId", nTriggerId);

			return Client.GetDataSet(sql, param);
		}


		/// <summary>
		/// Runs seven SELECTs as one batch. The order of the result sets is fixed because
		/// GetClinicalSummaries names them by position: vital signs, allergies, personal info,
		/// medications, complaints, immunizations, diagnoses.
		/// </summary>
		public DataSet GetClinicalInformationCurrentMedical(int nPatientId)
		{
			// Each appended piece ends with a semicolon and a space, so the statements stay
			// separate when the builder joins them into one string. The one ?nPatientid parameter,
			// bound at the end, serves all seven statements.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			// Vital signs come back with all columns, newest entry first, and deleted rows
			// excluded.
			sb.Append(" SELECT * FROM ClinicalVitalSigns WHERE PatientId=?nPatientid AND DeletedUserId=0 ORDER BY EntryDate Desc; ");

			// The allergy SELECT is wrapped in parentheses and its ORDER BY sits outside them, so
			// the order applies to the whole result: active rows first, then newest entry day,
			// then highest id, which breaks ties within one day.
			sb.Append(" (SELECT ClinicalAllergies.callergyid AS AllergyId, entrydate, ClinicalAllergies.allergy as allergy, ClinicalAllergies.severity, ClinicalAllergies.reaction, ");
			sb.Append(" ClinicalAllergies.active, ");
			// allergytype is 3 for the NNMA/NKDA marker entries, 1 for medication allergies, and 2
			// for all others.
			sb.Append(" IF(LOCATE('(NNMA)', ClinicalAllergies.allergy)>0 OR LOCATE('(NKDA)', ClinicalAllergies.allergy)>0, 3, IF(Medication, 1, 2)) as allergytype, ");
			sb.Append(" ClinicalAllergies.Comments, Medication");
			sb.Append(" FROM ClinicalAllergies WHERE PatientId = ?nPatientid AND deleteduserid = 0) ORDER BY Active DESC, DATE(entrydate) DESC, callergyid DESC; ");

			// Personal info is read without a DeletedUserId condition.
			sb.Append(" SELECT * FROM PatientPersonalInfo WHERE PatientId = ?nPatientid; ");

			// TableType is a constant 1 on every medication row; the diagnosis query below uses
			// the same column name with the values 1 or 2. The ordering follows the allergies:
			// active first, then newest day, then highest id.
			sb.Append(" SELECT cmedicationid, EntryDate, LongTerm, noexpiration, expirationdate, medname, companyname, prescriber, Instructions, rxnormcode, 1 AS TableType, Active, NDC, Active, AdministeredInOffice ");
			sb.Append(" FROM ClinicalMedications WHERE PatientId = ?nPatientid AND DeletedUserId=0 ORDER BY Active DESC, DATE(EntryDate) DESC, CMedicationId DESC; ");

			// Each complaint joins its ChiefComplaints text with an inner join, so a complaint
			// whose ChiefComplaintId has no lookup row is not returned. Size, location, pathology
			// type and site are optional lookups that fall back to '0.0' or empty text.
			sb.Append(" SELECT ClinicalChiefComplaints.CChiefComplaintId, ClinicalChiefComplaints.EntryDate, ChiefComplaints.Complaint, ClinicalChiefComplaints.Comments, ");
			sb.Append(" IFNULL(chiefcomplaintsize.size, '0.0' ) as Size, IFNULL(chiefcomplaintlocation.location,'') as Location,clinicalChiefComplaints.pathologydate, ");
			sb.Append(" IFNULL(pathologytypes.pathologytype,'') as pathologytype, clinicalchiefcomplaints.pathologycomments, ");
			sb.Append(" IFNULL(pathologysites.pathologysite, '' ) as Site ");
			sb.Append(" FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId ");
			sb.Append(" LEFT JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid ");
			sb.Append(" LEFT JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid ");
			sb.Append(" LEFT JOIN pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid ");
			sb.Append(" LEFT JOIN pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid ");
			sb.Append(" WHERE ClinicalChiefComplaints.PatientId=?nPatientid ");
			sb.Append(" AND ClinicalChiefComplaints.DeletedUserId=0 ");
			sb.Append(" ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint; ");

			// The immunization name comes from the immunizations lookup when that join finds a
			// row, otherwise from the vaccine name, and otherwise it is empty. CVXCode defaults to
			// 0, and provider to empty text, when the vaccine or the ordering provider is missing.
			sb.Append(" SELECT clinicalimmunizations.cimmunizationid, IFNULL(immunizations.immunization, IFNULL(Vaccines.VaccineName, '')) AS immunization, clinicalimmunizations.fecha1, ");
			sb.Append(" clinicalimmunizations.fecha2, clinicalimmunizations.fecha3, IFNULL(Vaccines.CVXCode, 0) AS CVXCode, IFNULL(Vaccines.VaccineName, '') AS VaccineName, clinicalimmunizations.Active, clinicalimmunizations.VaccineStartDate, ");
			sb.Append(" clinicalimmunizations.AdministeredAmount, clinicalimmunizations.AdministeredUnit, clinicalimmunizations.VaccineLotNumber, clinicalimmunizations.ManufacturerName, clinicalimmunizations.ManufacturerCode, clinicalimmunizations.immunizationid, clinicalimmunizations.vaccineid, ");
			sb.Append(" clinicalimmunizations.OrderDate, IFNULL(providers.provider,'') as provider, clinicalimmunizations.ExpirationDate ");
			sb.Append(" FROM clinicalimmunizations ");
			sb.Append(" LEFT JOIN immunizations ON clinicalimmunizations.immunizationid = immunizations.immunizationid ");
			// {SharedTablesPrefix} is left in the text here and must be replaced before the query
			// reaches the server.
			sb.Append(" LEFT JOIN {SharedTablesPrefix}Vaccines ON (clinicalimmunizations.VaccineId = vaccines.VaccineId) ");
			sb.Append(" LEFT JOIN Providers ON (clinicalimmunizations.OrderProviderId = providers.ProviderId) ");
			sb.Append(" WHERE patientid = ?nPatientid AND deleteduserid = 0 ");
			// Expired immunizations (an expiration after 1900-01-01 and before today) sort after
			// the rest.
			sb.Append(" ORDER BY IF(DATE(clinicalimmunizations.ExpirationDate)>'1900-1-1' AND DATE(clinicalimmunizations.ExpirationDate) < CURDATE(), 1, 0), ");
			sb.Append(" DATE(VaccineStartDate) DESC, clinicalimmunizations.cimmunizationid DESC; ");

			// Diagnoses labelled "none indicated" get TableType 2; all others get 1.
			sb.Append(" (SELECT cdiagnosisid, EntryDate, CAST(EndDate AS Char) As EndDate, LongTerm, DiagCode, Description, Comments, Active, IsDefault, IF(LOWER(description)='none indicated', 2, 1) AS TableType, diagCodeIcdVersion ");
			sb.Append(" FROM ClinicalDiagnoses WHERE PatientId = ?nPatientid AND DeletedUserId = 0) ");
			// The outer ORDER BY applies to the parenthesized diagnosis SELECT, as with the
			// allergies. EndDate reaches the caller as text because of the CAST.
			sb.Append(" ORDER BY Active DESC, DATE(EntryDate) DESC, cdiagnosisid DESC; ");

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?nPatientid", nPatientId);

			return Client.GetDataSet(sb.ToString(), param);
		}


		/// <summary>
		/// Builds the current-medical tab from six section readers and one local query, each added
		/// under the table name the caller looks up. strCultureCode reaches only the vital-signs
		/// reader.
		/// </summary>
		public DataSet GetClinicalInformationCurrentMedicalForListViews(int nPatientId, string strCultureCode)
		{
			DataSet ds = new DataSet();

			ds.AddDataTables(Client.ClinicalVitalSigns.GetByPatientForListView(nPatientId, strCultureCode), "VitalSigns");
			ds.AddDataTables(Client.ClinicalAllergies.GetByPatientForListView(nPatientId, false), "Allergies");
			ds.AddDataTables(Client.ClinicalMedications.GetByPatientForListView(nPatientId, false), "Medications");
			ds.AddDataTables(Client.ClinicalChiefComplaints.GetByPatientForListView(nPatientId), "ChiefComplaints");
			ds.AddDataTables(Client.ClinicalImmunizations.GetByPatientForListView(nPatientId), "Immunizations");
			ds.AddDataTables(Client.ClinicalDiagnoses.GetByPatientForListView(nPatientId), "Diagnoses");

			//Transition of care
			const string sql = "SELECT TransitionOfCare FROM PatientPersonalInfo WHERE PatientId = ?nPatientId;";
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?nPatientId", nPatientId);

			// This table holds only the TransitionOfCare column, not the full personal-info row,
			// even though it is named PatientPersonalInfo.
			ds.AddDataTables(Client.GetDataSet(sql, param), "PatientPersonalInfo");


			return ds;
		}


		/// <summary>
		/// Four aesthetics sections, each read by its own data-access object and added under its
		/// section name.
		/// </summary>
		public DataSet GetClinicalInformationAestheticsForListViews(int nPatientId)
		{
			DataSet ds = new DataSet();

			ds.AddDataTables(Client.ClinicalFacials.GetByPatientForListView(nPatientId), "Facials");
			ds.AddDataTables(Client.ClinicalMicroderms.GetByPatientForListView(nPatientId), "Microderms");
			ds.AddDataTables(Client.ClinicalPeels.GetByPatientForListView(nPatientId), "Peels");
			ds.AddDataTables(Client.ClinicalWaxings.GetByPatientForListView(nPatientId), "Waxings");

			return ds;
		}


		/// <summary>
		/// Five medical-history sections, each read by its own data-access object and added under a
		/// name that matches its source.
		/// </summary>
		public DataSet GetClinicalInformationMedicalHistoryForListViews(int nPatientId)
		{
			DataSet ds = new DataSet();

			ds.AddDataTables(Client.ClinicalProblems.GetByPatientForListView(nPatientId), "Problems");
			ds.AddDataTables(Client.ClinicalHospitalizations.GetByPatientForListView(nPatientId), "Hospitalizations");
			ds.AddDataTables(Client.ClinicalFamilyHistory.GetByPatientForListView(nPatientId), "FamilyHistory");
			ds.AddDataTables(Client.ClinicalPastSurgeries.GetByPatientForListView(nPatientId), "PastSurgeries");
			ds.AddDataTables(Client.ClinicalSocialHistory.GetByPatientForListView(nPatientId), "SocialHistory");

			return ds;
		}


		/// <summary>
		/// Seven care-plan sections. GetClinicalSummaries reads the same sources again, but through
		/// GetByPatientId rather than GetByPatientForListView.
		/// </summary>
		public DataSet GetClinicalInformationCarePlanForListViews(int nPatientId)
		{
			DataSet ds = new DataSet();

			ds.AddDataTables(Client.ClinicalCarePlans.GetByPatientForListView(nPatientId), "CarePlans");
			ds.AddDataTables(Client.ClinicalCareTeam.GetByPatientForListView(nPatientId), "CareTeam");
			ds.AddDataTables(Client.ClinicalInstructions.GetByPatientForListView(nPatientId), "Instructions");
			ds.AddDataTables(Client.ClinicalDiagTestsPending.GetByPatientForListView(nPatientId), "DiagTestsPending");
			ds.AddDataTables(Client.ClinicalFutureScheduledTests.GetByPatientForListView(nPatientId), "FutureScheduledTests");
			ds.AddDataTables(Client.ClinicalReferralsOtherProviders.GetByPatientForListView(nPatientId), "ReferralsOtherProviders");
			ds.AddDataTables(Client.ClinicalCognitiveFunctioningStatus.GetByPatientForListView(nPatientId), "CognitiveFunctioningStatus");

			return ds;
		}


		/// <summary>
		/// Collects the clinical summary for a visit. When the appointment is missing, the provider
		/// and facility stay empty and the appointment date stays DateTime.MinValue.
		/// </summary>
		public DataSet GetClinicalSummaries(int nPatientId, int nApptId)
		{
			// Everything goes into one DataSet in a fixed sequence. The appointment is read second
			// because its provider, facility and date drive three later lookups.
			DataSet ds = new DataSet();

			string strProvider = "";
			string strFacility = "";
			DateTime dtApptDate = new DateTime();

			// The personal-info reader must return a row, because the row's owning DataSet,
			// reached through .Table.DataSet, is what gets added.
			ds.AddDataTables(Client.PatientPersonalInfo.GetPersonalInfoByPatientId(nPatientId).Table.DataSet, "PatientPersonalInfo");
			ds.AddDataTables(Client.PatientAppointments.GetById(nApptId, false, false, false), "PatientAppointments");

			if (ds.Tables["PatientAppointments"].Rows.Count > 0)
			{
				// Only the first appointment row is used. Provider and facility are read as names,
				// and the lookups below search by those names.
				strProvider = ds.Tables["PatientAppointments"].Rows[0]["provider"].ToString();
				strFacility = ds.Tables["PatientAppointments"].Rows[0]["facility"].ToString();
				dtApptDate = Convert.ToDateTime(ds.Tables["PatientAppointments"].Rows[0]["apptdate"]);
			}

			// Without an appointment, strProvider and strFacility are empty, so both lookups still
			// run, with an empty name, rather than being skipped.
			ds.AddDataTables(Client.ProviderCredentials.GetWithCredentialsByName(strProvider), "Provider");
			ds.AddDataTables(Client.ServiceFacilities.GetByName(strFacility, true, false), "ServiceFacilities");
			ds.AddDataTables(Client.Patients.GetClinicalInformationCurrentMedical(nPatientId),
				"VitalSigns",
				"Allergies",
				"PersonalInfo",
				"Medications",
				"ChiefComplaints",
				"Immunizations",
				"Diagnoses");
			ds.AddDataTables(Client.ClinicalSocialHistory.GetByPatientId(nPatientId),
				"ClinicalSocialHistory");
			ds.AddDataTables(Client.ClinicalProcedures.GetByPatientId(nPatientId),
				"ClinicalProcedures");
			ds.AddDataTables(Client.LabResults.GetTestResultByPatientId(nPatientId),
				"LabResults");
			ds.AddDataTables(Client.ClinicalCarePlans.GetByPatientId(nPatientId),
				"CarePlans");
			ds.AddDataTables(Client.ClinicalInstructions.GetByPatientId(nPatientId),
				"Instructions");
			ds.AddDataTables(Client.ClinicalDiagTestsPending.GetByPatientId(nPatientId),
				"DiagTestsPending");
			ds.AddDataTables(Client.ClinicalFutureScheduledTests.GetByPatientId(nPatientId),
				"FutureScheduledTests");

			// Future appointments are added only when an appointment id was given, because they
			// are measured from its date.
			if (nApptId > 0)
			{
				// When an id is given but its appointment is not found, dtApptDate is still
				// DateTime.MinValue here, so future appointments are measured from year 1. For
				// example, an nApptId of 55 with no appointment row still adds this table.
				ds.AddDataTables(Client.PatientAppointments.GetFutureByPatientId(nPatientId, dtApptDate), "PatientAppointmentsFuture");
			}

			ds.AddDataTables(Client.ClinicalReferralsOtherProviders.GetByPatientId(nPatientId),
				"ReferralsOtherProviders");
			ds.AddDataTables(Client.PatientHandouts.GetAllByPatientId(nPatientId),
				"PatientHandouts");
			ds.AddDataTables(Client.ClinicalCognitiveFunctioningStatus.GetByPatientId(nPatientId),
				"CognitiveFunctioningStatus");
			ds.AddDataTables(Client.PatientRaces.GetDataRowRacesByPatientId(nPatientId),
								"PatientRaces");

			return ds;
		}


		/// <summary>
		/// Gathers the communications hub: messages, notes, appointments, procedures of interest,
		/// clinical procedures and surgeries. The text-page availability result is added under the
		/// name Patient.
		/// </summary>
		public DataSet GetCommunicationsHub(int nPatientId)
		{
			DataSet ds = new DataSet();

			ds.AddDataTables(Client.PatientCommunications.GetByPatientForMessageListBox(nPatientId), "PatientCommunications");
			ds.AddDataTables(Client.PatientNotes.GetByPatientForMessageListBox(nPatientId), "PatientNotes");
			ds.AddDataTables(Client.PatientAppointments.GetForListView(nPatientId, false, false, false, ""), "PatientAppointments");
			ds.AddDataTables(Client.PatientProceduresOfInterest2.GetByPatientForListView(nPatientId), "PatientProceduresOfInterest2");
			ds.AddDataTables(Client.ClinicalProcedures.GetByPatientForListView(nPatientId), "ClinicalProcedures");
			ds.AddDataTables(Client.ClinicalSurgeries.GetByPatientForListView(nPatientId), "ClinicalSurgeries");
			ds.AddDataTables(Client.PatientPresentAddress.IsTextPageAvailable(nPatientId), "Patient");

			return ds;
		}


		/// <summary>
		/// Four result sets renamed by position; a query that returns fewer than four sets makes
		/// the renaming throw.
		/// </summary>
		public DataSet GetSelfInformation(int nPatientId)
		{
			// Four statements run as one batch sharing ?nPatientId, and the names are assigned by
			// index right after, so the statements must stay in this order. A child table may come
			// back without a row; this method inserts nothing, unlike GetContactInformation.
			const string strSQL = @"
                            SELECT lastname, firstname, dob FROM Patients WHERE PatientId = ?nPatientId;
                            SELECT middleinitial, nickname, ssn, sex FROM PatientPersonalInfo WHERE PatientId = ?nPatientId;
                            SELECT address, apt, city, state, zip, zip4, homephone, cell FROM PatientPresentAddress WHERE PatientId = ?nPatientId;
                            SELECT employer, address, city, state, zip, zip4, phone, fax, ext, Occupation, OccupationId, employeeStatus, RetiredDate FROM PatientEmployerAddress WHERE PatientId = ?nPatientId;
                        ";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?nPatientId", nPatientId);

			DataSet ds = Client.GetDataSet(strSQL, param);

			ds.Tables[0].TableName = "Patients";
			ds.Tables[1].TableName = "PatientPersonalInfo";
			ds.Tables[2].TableName = "PatientPresentAddress";
			ds.Tables[3].TableName = "PatientEmployerAddress";

			return ds;
		}


		/// <summary>
		/// Returns a fixed five-slot array: general, contact, consent, pharmacy, and the guarantor
		/// patient. The last two default to empty named DataSets.
		/// </summary>
		public DataSet[] GetRegistrationInformation(int nPatientId)
		{
			// The array always has five slots. The first three calls can write to the database,
			// because GetGeneralInformation, GetContactInformationDetails and
			// GetConsentInformation each insert missing child rows before returning.
			DataSet[] dts = new DataSet[5];

			dts[0] = GetGeneralInformation(nPatientId);
			dts[1] = GetContactInformationDetails(nPatientId);
			dts[2] = GetConsentInformation(nPatientId);
			dts[3] = new DataSet("Pharmacies");
			dts[4] = new DataSet("CherryPatient");

			// PatientPersonalInfo comes from GetGeneralInformation, which inserts that row when it
			// is missing and then reads again. The pharmacy, Aspire and guarantor steps run only
			// when the row is present.
			if (dts[0].Tables["PatientPersonalInfo"].Rows.Count > 0)
			{
				// A pharmacy GUID from the prescribing service takes precedence over the local
				// pharmacy id.
				string strPharmacyGuid = Convert.ToString(dts[0].Tables["PatientPersonalInfo"].Rows[0]["PharmacyGuid"]);
				// Convert.ToString maps a DBNull GUID to an empty string, so a NULL PharmacyGuid
				// falls through to the local pharmacy id.
				if (strPharmacyGuid.Length > 0)
				{
					dts[3] = Client.PharmaciesFromPrescribeService.GetByPharmacyGuidForComboBox(strPharmacyGuid);
				}
				else
				{
					int nPharmacyId = Convert.ToInt32(dts[0].Tables["PatientPersonalInfo"].Rows[0]["Pharmacy"]);
					// The local pharmacy id is the Pharmacy column of the same personal-info row.
					dts[3] = Client.Pharmacies.GetByPharmacyIdForComboBox(nPharmacyId);
				}

				// The Aspire data is added to dts[0] rather than getting a slot of its own, so
				// callers find it inside the general-information DataSet.
				dts[0].AddDataTables(Client.PatientAspire.GetByPatientId(nPatientId), "PatientAspire");

				//Check if the patient has guarantor (Cherry) process.
				DataSet dsCherry = Client.Cherry.GetCherryPatient(nPatientId);

				// A null guarantor result keeps the empty DataSet created above, so slot 4 is
				// never null.
				if (dsCherry != null)
				{
					dts[4] = dsCherry;
				}

			}

			return dts;
		}


		/// <summary>
		/// Collects the data a lab order needs. GetContactInformationDetails returns its result
		/// sets in this order: present address, permanent address, employer address, emergency
		/// contact, occupation, personal info. The four names given below match the first four of
		/// them in that order.
		/// </summary>
		public DataSet GetDataForLabOrder(int nPatientId)
		{
			DataSet ds = new DataSet();

			ds.AddDataTables(GetGeneralInformation(nPatientId), "GeneralInformation");
			ds.AddDataTables(Client.PatientRaces.GetRaceByPatientId(nPatientId), "PatientRace");
			ds.AddDataTables(GetContactInformationDetails(nPatientId),
				"PatientPresentAddress",
				"PatientPermAddress",
				"PatientEmployerAddress",
				"PatientEmergencyContact");
			ds.AddDataTables(Client.PatientRespParty.GetByPatientId(nPatientId, false), "PatientRespParty");


			return ds;
		}


		/// <summary>
		/// Returns one row with name, DOB, sex, email and cell. The LEFT JOINs keep the patient
		/// when personal info or the address is missing, and IFNULL turns those gaps into empty
		/// strings. Dob is not wrapped, so it comes back as stored. No DeletedUserId condition is
		/// applied.
		/// </summary>
		public DataRow GetDataForFullscript(int nPatientId)
		{
			const string sql = @"SELECT p.FirstName, p.LastName, p.Dob, IFNULL(ppi.Sex, '') AS Sex, IFNULL(ppi.Email, '') AS Email, IFNULL(ppa.Cell, '') AS Cell
                        FROM Patients AS p
                        LEFT JOIN PatientPersonalInfo AS ppi ON(ppi.PatientId = p.PatientId)
                        LEFT JOIN PatientPresentAddress AS ppa ON(ppa.PatientId = p.PatientId)
                        WHERE p.PatientId = ?PatientId";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?PatientId", nPatientId);

			return Client.GetDataRow(sql, param);
		}


		public DataRow GetDataForCherry(int nPatientId)
		{
			// Same shape as the previous method, with the home phone and the full present address
			// added. Every child column is wrapped in IFNULL, so a missing address row gives empty
			// strings rather than NULLs.
			const string sql = @"SELECT p.FirstName, p.LastName, p.Dob, IFNULL(ppi.Sex, '') AS Sex, IFNULL(ppi.Email, '') AS Email, 
                            IFNULL(ppa.Cell, '') AS Cell, IFNULL(ppa.Homephone, '') AS Homephone,
                            IFNULL(ppa.Address, '') AS Address, IFNULL(ppa.City, '') AS City, IFNULL(ppa.State, '') AS State, IFNULL(ppa.Zip, '') AS Zip, IFNULL(ppa.Zip4, '') AS Zip4
                        FROM Patients AS p
                        LEFT JOIN PatientPersonalInfo AS ppi ON(ppi.PatientId = p.PatientId)
                        LEFT JOIN PatientPresentAddress AS ppa ON(ppa.PatientId = p.PatientId)
                        WHERE p.PatientId = ?PatientId";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?PatientId", nPatientId);

			return Client.GetDataRow(sql, param);
		}


		/// <summary>
		/// Reads five tables as one batch and renames them in batch order. Any missing 1:1 child
		/// row (personal info, present address, employer address or consent) is created, and then
		/// the method calls itself once. The second pass finds all rows present, so the recursion
		/// stops.
		/// </summary>
		public DataSet GetContactInformation(int nPatientId)
		{
			// Five SELECTs share one ?patientid and are read in a single call. The order of the
			// appends fixes the index of each table used below.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append(" SELECT * FROM Patients WHERE PatientId = ?patientid; ");
			sb.Append(" SELECT * FROM PatientPersonalInfo WHERE PatientId = ?patientid; ");
			sb.Append(" SELECT * FROM PatientPresentAddress WHERE PatientId = ?patientid; ");
			sb.Append(" SELECT * FROM PatientEmployerAddress WHERE PatientId = ?patientid; ");
			sb.Append(" SELECT * FROM PatientConsent WHERE PatientId = ?patientid; ");

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);

			DataSet ds = Client.GetDataSet(sb.ToString(), param);

			bool bRequery = false;

			// The guard covers a null or empty result. Once it passes, the code indexes tables 1
			// to 4, so the batch must return all five result sets.
			if (ds != null && ds.Tables.Count > 0)
			{
				ds.Tables[0].TableName = "Patients";
				ds.Tables[1].TableName = "PatientPersonalInfo";
				ds.Tables[2].TableName = "PatientPresentAddress";
				ds.Tables[3].TableName = "PatientEmployerAddress";
				ds.Tables[4].TableName = "PatientConsent";

				System.Text.StringBuilder sb2 = new System.Text.StringBuilder();

				if (ds.Tables[1].Rows.Count == 0)
				{
					// Only PatientId is supplied, so every other column takes its table default.
					sb2.Append(" INSERT INTO PatientPersonalInfo (PatientId) VALUES (?patientid); ");
					bRequery = true;
				}

				if (ds.Tables[2].Rows.Count == 0)
				{
					sb2.Append(" INSERT INTO PatientPresentAddress (PatientId) VALUES (?patientid); ");
					bRequery = true;
				}

				if (ds.Tables[3].Rows.Count == 0)
				{
					sb2.Append(" INSERT INTO PatientEmployerAddress (PatientId) VALUES (?patientid); ");
					bRequery = true;
				}

				// Consent rows are created through PatientConsent.Insert rather than by a bare
				// INSERT, so that table gets the defaults its own insert applies.
				if (ds.Tables[4].Rows.Count == 0)
				{
					Client.PatientConsent.Insert(nPatientId);
					bRequery = true;
				}

				// The bare INSERTs that were needed go to the server as one batch with a fresh
				// parameter map. The consent row, if it was missing, was already created above
				// through its own method.
				if (sb2.Length > 0)
				{
					param = new Dictionary<string, object>();
					param.Add("?patientid", nPatientId);
					Client.Execute(sb2.ToString(), param);
				}
			}

			// The re-read returns the newly inserted rows. Returning ds would hand back empty
			// tables.
			if (bRequery)
			{
				return GetContactInformation(nPatientId);
			}

			return ds;
		}

		/// <summary>
		/// Works like GetContactInformation, but the rows it creates are not read again. A table
		/// that was empty on this call is still empty in the returned DataSet.
		/// </summary>
		public DataSet GetConsentInformation(int nPatientId)
		{
			// Five statements in a fixed order: consent, family members, employer phone,
			// present-address phones with carrier, and personal-info email. Unlike
			// GetContactInformation, this method assigns no TableName.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append(" SELECT * FROM PatientConsent WHERE PatientId = ?patientid; ");
			sb.Append(" SELECT * FROM PatientFamily WHERE PatientId=?patientid ORDER BY FamilyMember; ");
			sb.Append(" SELECT Phone FROM PatientEmployerAddress WHERE PatientId = ?patientid; ");
			sb.Append(" SELECT HomePhone, Cell, Carrier FROM PatientPresentAddress WHERE PatientId = ?patientid; ");
			sb.Append(" SELECT Email FROM PatientPersonalInfo WHERE PatientId = ?patientid; ");


			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);

			DataSet ds = Client.GetDataSet(sb.ToString(), param);

			if (ds != null && ds.Tables.Count > 0)
			{
				// Only one-per-patient tables are checked: consent (index 0), employer address
				// (2), present address (3) and personal info (4). Family members (index 1) are not
				// checked.
				System.Text.StringBuilder sb2 = new System.Text.StringBuilder();

				if (ds.Tables[0].Rows.Count == 0)
				{
					Client.PatientConsent.Insert(nPatientId);
				}

				if (ds.Tables[2].Rows.Count == 0)
				{
					sb2.Append(" INSERT INTO PatientEmployerAddress (PatientId) VALUES (?patientid); ");
				}

				if (ds.Tables[3].Rows.Count == 0)
				{
					sb2.Append(" INSERT INTO PatientPresentAddress (PatientId) VALUES (?patientid); ");
				}

				if (ds.Tables[4].Rows.Count == 0)
				{
					sb2.Append(" INSERT INTO PatientPersonalInfo (PatientId) VALUES (?patientid); ");
				}

				// The rows inserted here do not appear in the returned DataSet; a second call
				// finds them.
				if (sb2.Length > 0)
				{
					param = new Dictionary<string, object>();
					param.Add("?patientid", nPatientId);
					Client.Execute(sb2.ToString(), param);
				}
			}

			// When SMS is enabled, adds the unsubscribe records between the patient's cell and
			// both the correspondence sender and the marketing sender.
			if (Client.Practices.IsSmsEnabled())
			{
				// Add phone numbers unsuscribed in SMS
				string correspondencePhoneNumber = Client.Sms.GetCorrespondencePhoneNumber(false);
				string marketingPhoneNumber = Client.Sms.GetMarketingPhoneNumber(false);
				string cellPhoneNuber = Client.PatientPresentAddress.GetPatientCellNumber(nPatientId);

				// Both unsubscribe lookups use the same patient cell as receiver, one paired with
				// the correspondence sender and one with the marketing sender. The two results go
				// under separate names so the caller can tell them apart.
				ds.AddDataTables(Client.TextPageUnsuscribed.GetBySenderAndReceiver(correspondencePhoneNumber, cellPhoneNuber), "CorrespondencePhoneNumberUnsuscribed");
				ds.AddDataTables(Client.TextPageUnsuscribed.GetBySenderAndReceiver(marketingPhoneNumber, cellPhoneNuber), "MarketingPhoneNumberUnsuscribed");
			}

			return ds;
		}


		/// <summary>
		/// Both joins are inner joins, so a patient missing either the personal-info row or the
		/// present-address row yields an empty table. No DeletedUserId condition is applied.
		/// </summary>
		public DataTable GetForCareCreditById(int nPatientId)
		{
			const string strSQL = @"SELECT pt.PatientId, pt.LastName, pt.FirstName, pt.DOB, 
                                ppi.MiddleInitial, ppi.Email, ppi.SSN,
                                ppa.Address, ppa.Apt, ppa.City, ppa.State, ppa.Zip, ppa.Zip4, ppa.HomePhone, ppa.Cell
                            FROM Patients AS pt
                            INNER JOIN PatientPersonalInfo AS ppi ON(ppi.PatientId = pt.PatientId)
                            INNER JOIN PatientPresentAddress AS ppa ON(ppa.PatientId = pt.PatientId)
                        WHERE pt.PatientId = ?PatientId";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?PatientId", nPatientId);

			return Client.GetDataTable(strSQL.ToString(), param);
		}


		/// <summary>
		/// Only the ZIP fields are ever written, and only when bUpdateZip is true; otherwise the
		/// call does nothing.
		/// </summary>
		public void UpdateForCareCredit(int nPatientId, bool bUpdateZip, string strZip, string strZip4)
		{
			if (bUpdateZip)
			{
				Client.PatientPresentAddress.UpdateZip(nPatientId, strZip, strZip4);
			}
		}

		/// <summary>
		/// Validates the request, then runs a count query and a paged query that share one WHERE
		/// clause, and fetches photo URLs in parallel. Page size must be 10 to 20, and the page is
		/// zero-based.
		/// </summary>
		public SearchResponse Search(SearchRequest request)
		{
			// The checks run in this order: word list present, page not negative, page size at
			// least 10, page size at most 20. The first failing check throws, so a request with
			// several problems reports only the first.
			if (request.WordSearch == null)
			{
				throw new BadRequestException("MissingParameter", "Missing WordSearch parameters");
			}

			if (request.Page < 0)
			{
				throw new BadRequestException("InvalidPage", "Page must be 0 or bigger");
			}

			// PageSize is nullable, as the ?? 10 further down shows. A null PageSize makes both
			// lifted comparisons false, so it passes validation and is treated as 10 from then on.
			if (request.PageSize < 10)
			{
				throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 20");
			}

			if (request.PageSize > 20)
			{
				throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 20");
			}

			// Null and empty words are dropped before counting, so { "", "ann" } is treated as a
			// one-word search.
			string[] searchWords = request.WordSearch.Where(s => !string.IsNullOrEmpty(s)).ToArray();

			// Both templates share the same FROM and joins, so the count and the page see the same
			// rows; the page query adds the column list, the ordering and the LIMIT.
			// String.Replace below is case-sensitive and rewrites every "WHERE", and each template
			// holds that word exactly once, in upper case.
			string sqlCount = @"
                SELECT COUNT(*)
                FROM Patients
                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientId = PatientPersonalInfo.PatientId)
                    LEFT JOIN PatientPresentAddress ON(Patients.PatientId = PatientPresentAddress.PatientId)
                    LEFT JOIN PatientPhotos ON Patients.PatientId = PatientPhotos.PatientId
                    LEFT JOIN Storage ON PatientPhotos.StorageId = Storage.Id
                WHERE
                AND Patients.DeletedUserId = 0
                ";

			string sql = @"
                SELECT Patients.PatientId, Patients.LastName, Patients.FirstName,
                    Patients.DOB,
                    IFNULL(PatientPersonalInfo.Email, '') AS Email,
                    IFNULL(PatientPersonalInfo.PatientNumber, '') AS PatientNumber,
                    IFNULL(PatientPersonalInfo.Sex, '') AS Gender,
                    IFNULL(PatientPresentAddress.Cell, '') AS MobilePhone, 
                    IFNULL(Storage.Path, '') AS Path
                FROM Patients
                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientId = PatientPersonalInfo.PatientId)
                    LEFT JOIN PatientPresentAddress ON(Patients.PatientId = PatientPresentAddress.PatientId)
                    LEFT JOIN PatientPhotos ON Patients.PatientId = PatientPhotos.PatientId
                    LEFT JOIN Storage ON PatientPhotos.StorageId = Storage.Id
                WHERE
                AND Patients.DeletedUserId = 0
                ORDER BY Patients.LastName ASC, Patients.FirstName ASC, Patients.PatientId DESC
                LIMIT ?pageSize OFFSET ?pageStart
                ";

			// Empty words were filtered out above, so a list holding only null or empty strings is
			// rejected here with the same message as a missing list.
			if (searchWords == null || searchWords.Length == 0)
			{
				throw new BadRequestException("MissingParameter", "Missing WordSearch parameters");
			}

			else if (searchWords.Length == 1)
			{
				// Both templates contain "WHERE" followed by "AND Patients.DeletedUserId = 0".
				// Replacing the keyword places the search condition before that AND, so the result
				// reads "WHERE (...) AND Patients.DeletedUserId = 0".
				sql = sql.Replace("WHERE",
					"WHERE (Patients.LastName LIKE ?Word1 OR Patients.FirstName LIKE ?Word1 OR PatientPersonalInfo.Email LIKE ?Word1 OR PatientPresentAddress.Cell LIKE ?Word1Phone)");

				sqlCount = sqlCount.Replace("WHERE",
					"WHERE (Patients.LastName LIKE ?Word1 OR Patients.FirstName LIKE ?Word1 OR PatientPersonalInfo.Email LIKE ?Word1 OR PatientPresentAddress.Cell LIKE ?Word1Phone)");
			}

			else if (searchWords.Length == 2)
			{
				// With two words, either order matches, so "Ann Lee" and "Lee Ann" find the same
				// patient.
				sql = sql.Replace("WHERE",
					"WHERE ((Patients.LastName LIKE ?Word1 AND Patients.FirstName LIKE ?Word2) OR (Patients.LastName LIKE ?Word2 AND Patients.FirstName LIKE ?Word1))");

				sqlCount = sqlCount.Replace("WHERE",
					"WHERE ((Patients.LastName LIKE ?Word1 AND Patients.FirstName LIKE ?Word2) OR (Patients.LastName LIKE ?Word2 AND Patients.FirstName LIKE ?Word1))");
			}

			else
			{
				// Three or more non-empty words are rejected; only one or two words are accepted.
				throw new BadRequestException("TooManyParameters", "Too many WordSearch parameters");
			}

			// The same parameter set serves both queries. With one word, ?Word2 equals ?Word1. The
			// phone variant removes "(", ")" and "-", so "(555) 123-4567" searches as "555
			// 1234567".
			var param = new Dictionary<string, object>
			{
				{"?Word1", "%" + searchWords.First() + "%"},
				{"?Word1Phone", "%" + searchWords.First().Replace("(", "").Replace(")", "").Replace("-", "") + "%"},
				{"?Word2", "%" + searchWords.Last() + "%"},
				{"?pageSize", request.PageSize ?? 10},
				{"?pageStart", (request.PageSize ?? 10) * request.Page}
			};

			// The count runs with the same parameter map, which also carries ?pageSize and
			// ?pageStart although the count text has no LIMIT. For example, page 2 with size 15
			// binds offset 30, so rows 31 to 45 are returned.
			int totalRecords = Client.GetValue<int>(sqlCount, param);
			DataTable dtPatients = Client.GetDataTable(sql, param);
			// TotalPages is a ceiling division: 21 records at 10 per page gives (21 + 9) / 10 = 3,
			// and 0 records gives 0. RecordsCount is the size of this page, and TotalRecords is
			// the count across all pages.
			var response = new SearchResponse()
			{
				Records = new List<SearchPatient>(),
				Page = request.Page,
				PageSize = request.PageSize ?? 10,
				TotalPages = (totalRecords + (request.PageSize ?? 10) - 1) / (request.PageSize ?? 10),
				RecordsCount = dtPatients.Rows.Count,
				TotalRecords = totalRecords
			};

			List<Task> lstTaskUrlPhotos = new List<Task>();
			// Records are added in query order, so the response keeps the SQL ordering even though
			// the photo tasks finish in any order.
			foreach (DataRow r in dtPatients.Rows)
			{

				SearchPatient patient = new SearchPatient()
				{
					PatientId = Convert.ToInt32(r["PatientId"]),
					LastName = Convert.ToString(r["LastName"]),
					FirstName = Convert.ToString(r["FirstName"]),
					DOB = Convert.ToDateTime(r["DOB"]),
					Email = Convert.ToString(r["Email"]),
					PatientNumber = Convert.ToString(r["PatientNumber"]),
					Gender = Convert.ToString(r["Gender"]),
					MobilePhone = Convert.ToString(r["MobilePhone"])
				};

				string path = Convert.ToString(r["Path"]);
				// Each task writes only to its own patient object. Copying path into a local per
				// iteration gives each lambda its own value.
				Task t = Task.Run(() => patient.Photo = Client.Storage.GetPresignedThumbnailUrl(path, 64, 64));
				lstTaskUrlPhotos.Add(t);

				response.Records.Add(patient);
			}

			// Waits for all thumbnail URLs so that every returned record carries its photo. If any
			// task fails, WaitAll throws an AggregateException.
			Task.WaitAll(lstTaskUrlPhotos.ToArray());

			return response;
		}

		/// <summary>
		/// Lists patients with exactly the same last name, first name and DOB. Deleted patients are
		/// included, and active ones sort first, newest first.
		/// </summary>
		public DuplicatesResponse Duplicates(DuplicatesRequest request)
		{
			// Page and PageSize are used as given: no range checks run here, unlike in Search.
			// Both drive the LIMIT and the page count.
			DuplicatesResponse response = new DuplicatesResponse()
			{
				Records = new List<DuplicatesPatient>(),
				Page = request.Page,
				PageSize = request.PageSize
			};

			// The count query has no photo joins; in the page query, the LEFT JOINs to photos and
			// storage only add the path.
			string sqlCount = @"
                SELECT COUNT(*)
                FROM Patients
                WHERE LastName = ?lastName
                    AND FirstName = ?firstName
                    AND DOB = ?dob
                ";

			// ORDER BY on the boolean DeletedUserId <> 0 sorts 0, the active rows, before 1, the
			// deleted rows. Within each group, CreateDate DESC comes next.
			string sql = @"
                SELECT Patients.PatientId, Patients.LastName, Patients.FirstName, Patients.DOB, Patients.DeletedUserId, Patients.CreateDate, Storage.Path
                FROM Patients
                    LEFT JOIN PatientPhotos ON Patients.PatientId = PatientPhotos.PatientId
                    LEFT JOIN Storage ON PatientPhotos.StorageId = Storage.Id
                WHERE Patients.LastName = ?lastName
                    AND Patients.FirstName = ?firstName
                    AND Patients.DOB = ?dob
                ORDER BY Patients.DeletedUserId <> 0, Patients.CreateDate DESC
                LIMIT ?pageSize OFFSET ?pageStart
                ";

			var param = new Dictionary<string, object>
			{
				{"?lastName", request.LastName},
				{"?firstName", request.FirstName},
				{"?dob", request.DOB},
				{"?pageSize", response.PageSize},
				{"?pageStart", response.PageSize * response.Page}
			};

			int totalRecords = Client.GetValue<int>(sqlCount, param);
			DataTable dtPatients = Client.GetDataTable(sql, param);

			// Same ceiling division as Search. For example, 11 records at 5 per page give 3 pages.
			// A PageSize of 0 would divide by zero here.
			response.TotalPages = (totalRecords + response.PageSize - 1) / response.PageSize;
			response.RecordsCount = dtPatients.Rows.Count;
			response.TotalRecords = totalRecords;


			List<Task> lstTaskUrlPhotos = new List<Task>();
			foreach (DataRow r in dtPatients.Rows)
			{

				DuplicatesPatient patient = new DuplicatesPatient()
				{
					PatientId = Convert.ToInt32(r["PatientId"]),
					LastName = Convert.ToString(r["LastName"]),
					FirstName = Convert.ToString(r["FirstName"]),
					DOB = Convert.ToDateTime(r["DOB"]),
					Deleted = Convert.ToBoolean(r["DeletedUserId"]),
					CreatedDate = Convert.ToDateTime(r["CreateDate"])
				};
				// The age in years comes from the elapsed ticks as a DateTime after year 1. For
				// example, 30.5 years elapsed gives year 31, so the age is 30.
				patient.Age = new DateTime(DateTime.Now.Subtract(patient.DOB).Ticks).Year - 1;

				// Storage.Path is not wrapped in IFNULL here. Convert.ToString turns a NULL path
				// into an empty string before it reaches the thumbnail call.
				string path = Convert.ToString(r["Path"]);
				Task t = Task.Run(() => patient.Photo = Client.Storage.GetPresignedThumbnailUrl(path, 64, 64));
				lstTaskUrlPhotos.Add(t);

				response.Records.Add(patient);
			}

			// Blocks until every thumbnail URL is set. A failed task surfaces as an
			// AggregateException thrown by WaitAll.
			Task.WaitAll(lstTaskUrlPhotos.ToArray());

			return response;
		}

		/// <summary>
		/// Creates the patient using the global chart-id and patient-number settings, stores email,
		/// sex, transgender and cell, and then fires the PatientCreated trigger.
		/// </summary>
		public AddResponse Add(AddRequest request)
		{
			// The global settings row decides whether the new internal id becomes the chart id,
			// the patient number, or both.
			DataRow globalSettings = Client.GlobalSettings.GetById();
			bool bChartIdBasedOnInternalId = Convert.ToBoolean(globalSettings["ChartIdBasedInternalId"]);
			bool bPatientNumberBasedInternalId = Convert.ToBoolean(globalSettings["PatientNumberBasedInternalId"]);

			// Insert is called with request.UserId, so the creation audit entry names the
			// requesting user rather than Client.LoggedUserId.
			int nPatientId = Client.Patients.Insert(request.LastName, request.FirstName, request.DOB, bChartIdBasedOnInternalId, bPatientNumberBasedInternalId, request.UserId);

			Client.PatientPersonalInfo.UpdateEmailAndSex(nPatientId, request.Email, request.Gender, request.Transgender);

			Client.PatientPresentAddress.UpdateCell(nPatientId, request.Cell);

			// The creation trigger fires last, after email, sex, transgender and cell have been
			// stored.
			Client.Triggers.PatientCreated(nPatientId);

			return new AddResponse { PatientId = nPatientId };
		}


		/// <summary>
		/// Public entry point that reads and rewrites the most-recent list stored in the database,
		/// by passing true for bMostRecentPatientsFromDataBase.
		/// </summary>
		public DataSet Select(int nPatientId, string strSystem, bool bAwardPointsForInsuranceInvoices)
		{
			return Select(nPatientId, strSystem, bAwardPointsForInsuranceInvoices, true, null);
		}

		/// <summary>
		/// Variant that rotates the caller's list instead. lstMostRecentPatient may be null, which
		/// leaves every slot at 0.
		/// </summary>
		public DataSet Select2(int nPatientId, string strSystem, bool bAwardPointsForInsuranceInvoices, List<int> lstMostRecentPatient)
		{
			return Select(nPatientId, strSystem, bAwardPointsForInsuranceInvoices, false, lstMostRecentPatient);
		}

		/// <summary>
		/// Order matters here. The access check runs first, then the existence check, then the
		/// deleted check. Each failure returns a one-table DataSet whose Result row has
		/// Result=false and a message. Only after all three pass is the full DataSet built and the
		/// selection audited.
		/// </summary>
		private DataSet Select(int nPatientId, string strSystem, bool bAwardPointsForInsuranceInvoices, bool bMostRecentPatientsFromDataBase, List<int> lstMostRecentPatient)
		{
			// ReadOnly is set again before several calls in this method, because the calls in
			// between can change it.
			Client.ReadOnly = true;

			// The default row has Result=false and an empty message. Each early return fills in
			// only Message and hands back the DataSet that owns the row.
			DataRow drResult = new { Result = false, Message = "" }.ToDataRow("Result");
			int nCommunicationTypeIdAlert = Client.SystemList.GetCommunicationTypeIdAlert();
			int nCommunicationTypeIdSevereAlert = Client.SystemList.GetCommunicationTypeIdSevereAlert();

			//Se verifica si el usuario tiene locked/access denied al paciente
			DataRow drDefaultValues = Client.GlobalSettings.GetDefaultValues();
			// All seven section flags are true, so the icon data includes PatientPersonalInfo.
			// GetDataForMainWindowIcons sets Client.ReadOnly back after its contact and balance
			// reads.
			DataSet dsDataForIcons = Client.Patients.GetDataForMainWindowIcons(nPatientId, nCommunicationTypeIdAlert, nCommunicationTypeIdSevereAlert, bAwardPointsForInsuranceInvoices, true, true, true, true, true, true, true);
			// Assumes the icon data contains a PatientPersonalInfo row. GetContactInformation
			// inserts that row when it is missing, so index 0 exists.
			DataRow drUserPatientAccesses = Client.Users.GetPatientAccesses(nPatientId, dsDataForIcons.Tables["PatientPersonalInfo"].Rows[0], drDefaultValues);
			// Locked is checked before Access, so a patient that is both locked and denied reports
			// the locked message.
			if (Convert.ToBoolean(drUserPatientAccesses["Locked"]))
			{
				drResult["Message"] = Convert.ToString(drUserPatientAccesses["LockedMessage"]);
				return drResult.Table.DataSet;
			}
			if (!Convert.ToBoolean(drUserPatientAccesses["Access"]))
			{
				drResult["Message"] = Convert.ToString(drUserPatientAccesses["AccessMessage"]);
				return drResult.Table.DataSet;
			}

			//Es es para saber si el paciente existe
			DataRow drPatientBasicInfo = Client.Patients.GetBasicInfoById(nPatientId);
			if (drPatientBasicInfo == null)
			{
				drResult["Message"] = "The patient you are trying to select doesn't exist.";
				return drResult.Table.DataSet;
			}
			Client.ReadOnly = true;

			//Se verifica si el paciente ha sido borrado
			if (Convert.ToInt32(drPatientBasicInfo["DeletedUserId"]) > 0)
			{
				drResult["Message"] = "The patient you are trying to select is deleted.";
				return drResult.Table.DataSet;
			}

			//Result OK
			drResult["Result"] = true;
			drResult["Message"] = "";

			//Se crea el DataSet de respuesta
			DataSet dataSet = new DataSet();
			// The same row that carries failures is reused, now with Result=true, so callers read
			// Result the same way on success and on failure.
			dataSet.AddDataTables(drResult, "Result");
			dataSet.AddDataTables(drUserPatientAccesses, "UserPatientAccesses");
			dataSet.AddDataTables(drPatientBasicInfo, "PatientBasicInfo");
			// Adds every table from the icon DataSet under the names they already have.
			dataSet.AddDataTables(dsDataForIcons);
			dataSet.AddDataTables(Client.PatientMembershipPlans.GetActiveByPatientId(nPatientId), "PatientActiveMemberships");
			dataSet.AddDataTables(Client.PatientAspire.GetByPatientId(nPatientId), "PatientAspire");

			//Se cargan los Pacientes para el SelectPatientContextMenu
			string strPriorSelectedPatientId = "";
			// Select saves the list to the database, and Select2 rotates the list the caller
			// passed in without saving it.
			if (bMostRecentPatientsFromDataBase)
			{
				// The out parameter receives the patient that was current before this one; it is
				// used below for PriorSelectedPatient.
				dataSet.AddDataTables(UpdateMostRecentSelectedList(nPatientId, out strPriorSelectedPatientId), "MostRecentSelectedPatientsList");
			}
			else
			{
				dataSet.AddDataTables(GetMostRecentSelectedList(nPatientId, lstMostRecentPatient, out strPriorSelectedPatientId), "MostRecentSelectedPatientsList");
			}

			//Se cargan el StorageId y la nota adhesiva que se meustran en el GeneralInformation
			Client.ReadOnly = true;
			int nStorageId = Client.PatientPhotos.GetStorageIdByPatientId(nPatientId);

			Client.ReadOnly = true;
			// The sticky notes and the photo storage id go into a one-row AdditionalFields table.
			DataRow dr = new { stickynotes = Client.PatientStickyNotes.GetStickyNotesByPatientId(nPatientId), storageid = nStorageId }.ToDataRow();
			dataSet.AddDataTables(dr, "AdditionalFields");

			dataSet.AddDataTables(GetPriorSelectedPatient(strPriorSelectedPatientId), "PriorSelectedPatient");

			//Insert the audit
			Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatients, nPatientId, (int)Actions.ActionView, "");
			// The selection is recorded for strSystem, and Unselect removes the record for that
			// system.
			Client.PatientSelected.Insert(nPatientId, strSystem);

			return dataSet;
		}


		/// <summary>
		/// Returns null when the patient row does not exist. A Sex value other than "M" or "F" is
		/// saved as "F" and the row is read again, so the caller always sees M or F.
		/// </summary>
		private DataRow GetBasicInfoById(int nPatientId)
		{
			// The LEFT JOIN keeps the patient when the personal-info row is missing. The IFNULL
			// defaults then give empty strings and zero ids, and Sex comes back as "", which the
			// check below rewrites to "F".
			string strSQL = @"SELECT p.LastName, p.FirstName, p.DOB, p.MyJaltaLioId, p.BookerId, p.DeathDate, p.DeletedUserId, p.PatientAlert,
                                IFNULL(ppi.NickName, '') AS NickName, IFNULL(ppi.Email, '') AS Email, IFNULL(ppi.Sex, '') AS Sex, IFNULL(ppi.PatientNumber, '') AS PatientNumber, IFNULL(ppi.middleinitial, '') AS middleinitial, IFNULL(ppi.ChartId, '') AS ChartId,
                                IFNULL(ppi.MainProviderId, 0) AS MainProviderId, IFNULL(ppi.MainFacilityId, 0) AS MainFacilityId,
                                ?MembershipPlansCodeText AS MembershipPlansCodeText
                            FROM Patients AS p 
                            LEFT JOIN PatientPersonalInfo AS ppi ON(ppi.PatientId = p.PatientId) 
                            WHERE p.PatientId = ?nPatientId;";

			// The membership code text is passed in as a parameter and returned as a column, so
			// everything comes back in one row.
			string strMembershipPlansCodeText = Client.PatientMembershipPlans.GetCodeTextByPatientId(nPatientId, BillQuoteFlags.Bill);

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?nPatientId", nPatientId);
			// The ?? "" keeps a null code text from reaching the SELECT as NULL.
			param.Add("?MembershipPlansCodeText", strMembershipPlansCodeText ?? "");

			DataRow dr = Client.GetDataRow(strSQL.ToString(), param);

			if (dr != null)
			{
				//Arregla el sex
				string strSex = dr["Sex"].ToString();
				// The comparison is exact and case-sensitive, so "", "U" and even "m" are all
				// rewritten to "F".
				if (strSex != "M" && strSex != "F")
				{
					Client.PatientPersonalInfo.UpdateSex(nPatientId, "F");
					// The row is read again with the same SQL and parameters, so the returned row
					// shows the saved "F".
					dr = Client.GetDataRow(strSQL.ToString(), param);
				}
			}

			return dr;
		}


		/// <summary>
		/// Keeps a five-slot most-recently-selected list in the logged user's key values under
		/// MRUPatientId1 to MRUPatientId5, with slot 1 the newest. It returns the menu rows, and
		/// its out parameter gives the patient that was current before this selection.
		/// </summary>
		private DataTable UpdateMostRecentSelectedList(int nNewSelectedPatientId, out string strPriorSelectedPatientId)
		{
			strPriorSelectedPatientId = "";

			string strNew = nNewSelectedPatientId.ToString();
			// These hold the row ids of the five key-value rows. An id stays 0 when the user has
			// no row for that key yet, and that 0 is what is later passed to UpdateOrInsert.
			int iUserKeyValueId1 = 0;
			int iUserKeyValueId2 = 0;
			int iUserKeyValueId3 = 0;
			int iUserKeyValueId4 = 0;
			int iUserKeyValueId5 = 0;
			// Slot values are kept as stored text; a missing key leaves its slot empty.
			string strValue1 = "";
			string strValue2 = "";
			string strValue3 = "";
			string strValue4 = "";
			string strValue5 = "";

			DataTable dtUserKeyValues = Client.UserKeyValues.GetByUserIdAndKeyName("MRUPatientId1",
										"MRUPatientId2",
										"MRUPatientId3",
										"MRUPatientId4",
										"MRUPatientId5");

			if (dtUserKeyValues != null && dtUserKeyValues.Rows.Count > 0)
			{
				foreach (DataRow dr in dtUserKeyValues.Rows)
				{
					int nUserKeyValueId = Convert.ToInt32(dr["UserKeyValueId"]);
					string strKeyName = Convert.ToString(dr["KeyName"]);
					string strKeyValue = Convert.ToString(dr["KeyValue"]);

					// Key names other than the five are ignored. If two rows share a key name, the
					// later row wins.
					switch (strKeyName)
					{
						case "MRUPatientId1":
							iUserKeyValueId1 = nUserKeyValueId;
							strValue1 = strKeyValue;
							break;
						case "MRUPatientId2":
							iUserKeyValueId2 = nUserKeyValueId;
							strValue2 = strKeyValue;
							break;
						case "MRUPatientId3":
							iUserKeyValueId3 = nUserKeyValueId;
							strValue3 = strKeyValue;
							break;
						case "MRUPatientId4":
							iUserKeyValueId4 = nUserKeyValueId;
							strValue4 = strKeyValue;
							break;
						case "MRUPatientId5":
							iUserKeyValueId5 = nUserKeyValueId;
							strValue5 = strKeyValue;
							break;
					}
				}
			}

			// Removes the new id wherever it already appears by shifting the later slots up and
			// filling slot 5 with "-1". This keeps a patient from showing twice. For example, with
			// slots 7,9,4,"","" and new id 9, the slots become 7,4,"","","-1".
			if (strValue1 == strNew)
			{
				strValue1 = strValue2;
				strValue2 = strValue3;
				strValue3 = strValue4;
				strValue4 = strValue5;
				strValue5 = "-1";
			}
			if (strValue2 == strNew)
			{
				strValue2 = strValue3;
				strValue3 = strValue4;
				strValue4 = strValue5;
				strValue5 = "-1";
			}
			if (strValue3 == strNew)
			{
				strValue3 = strValue4;
				strValue4 = strValue5;
				strValue5 = "-1";
			}
			if (strValue4 == strNew)
			{
				strValue4 = strValue5;
				strValue5 = "-1";
			}
			if (strValue5 == strNew)
			{
				strValue5 = "-1";
			}

			// Pushes every slot down one place and puts the new id first, so the old slot 5 drops
			// off. Continuing the example, 7,4,"","","-1" becomes 9,7,4,"","".
			strValue5 = strValue4;
			strValue4 = strValue3;
			strValue3 = strValue2;
			strValue2 = strValue1;
			strValue1 = strNew;

			//Se guardan los seleccionados en UserKeyValues
			if (!string.IsNullOrEmpty(strValue1))
			{
				Client.UserKeyValues.UpdateOrInsert(iUserKeyValueId1, Client.LoggedUserId, "MRUPatientId1", strValue1);
			}
			if (!string.IsNullOrEmpty(strValue2))
			{
				Client.UserKeyValues.UpdateOrInsert(iUserKeyValueId2, Client.LoggedUserId, "MRUPatientId2", strValue2);
			}
			if (!string.IsNullOrEmpty(strValue3))
			{
				Client.UserKeyValues.UpdateOrInsert(iUserKeyValueId3, Client.LoggedUserId, "MRUPatientId3", strValue3);
			}
			if (!string.IsNullOrEmpty(strValue4))
			{
				Client.UserKeyValues.UpdateOrInsert(iUserKeyValueId4, Client.LoggedUserId, "MRUPatientId4", strValue4);
			}
			if (!string.IsNullOrEmpty(strValue5))
			{
				Client.UserKeyValues.UpdateOrInsert(iUserKeyValueId5, Client.LoggedUserId, "MRUPatientId5", strValue5);
			}

			//Se sincronizan las tablas de UserKeyValues y DataSetCaching
			Client.ReadOnly = true;
			// For both the UserKeyValues entry and the DataSetCaching entry, exists is checked,
			// insert runs when it reports false, and update runs after that. ReadOnly is set to
			// true before each of the two sequences.
			if (!Client.DataSetCaching.exists("UserKeyValues"))
			{
				Client.DataSetCaching.insert("UserKeyValues");
			}
			Client.DataSetCaching.update("UserKeyValues");

			Client.ReadOnly = true;
			if (!Client.DataSetCaching.exists("DataSetCaching"))
			{
				Client.DataSetCaching.insert("DataSetCaching");
			}
			Client.DataSetCaching.update("DataSetCaching");

			//Se lee la informacion relacionada a los Id seleccionados los patientes que se mostraran en el MostRecentPatientsMenu
			List<int> lstInt = new List<int>();

			// Only slots holding text are converted. "-1" passes this check, and the context-menu
			// query simply finds no patient with that id.
			if (!string.IsNullOrEmpty(strValue1))
			{
				lstInt.Add(Convert.ToInt32(strValue1));
			}
			if (!string.IsNullOrEmpty(strValue2))
			{
				lstInt.Add(Convert.ToInt32(strValue2));
			}
			if (!string.IsNullOrEmpty(strValue3))
			{
				lstInt.Add(Convert.ToInt32(strValue3));
			}
			if (!string.IsNullOrEmpty(strValue4))
			{
				lstInt.Add(Convert.ToInt32(strValue4));
			}
			if (!string.IsNullOrEmpty(strValue5))
			{
				lstInt.Add(Convert.ToInt32(strValue5));
			}

			// After the shift, slot 2 holds the patient that was selected before this one, which
			// is the value the "prior selected" lookup needs.
			strPriorSelectedPatientId = strValue2;

			// The context-menu reader keeps the list order and leaves out deleted or unknown ids.
			return Client.Patients.GetForSelectPatientContextMenu(lstInt);
		}


		/// <summary>
		/// Does the same rotation as UpdateMostRecentSelectedList, but works on a list the caller
		/// supplies and stores nothing. Missing positions become -1. When the list is null, the
		/// positions stay 0, and both -1 and 0 are dropped by the "&gt; 0" filter below.
		/// </summary>
		private DataTable GetMostRecentSelectedList(int nNewSelectedPatientId, List<int> lstMostRecentPatients, out string strPriorSelectedPatientId)
		{
			strPriorSelectedPatientId = "";

			int iPatientId1 = 0;
			int iPatientId2 = 0;
			int iPatientId3 = 0;
			int iPatientId4 = 0;
			int iPatientId5 = 0;

			if (lstMostRecentPatients != null)
			{
				// Example: the list {5, 8} fills the slots as 5, 8, -1, -1, -1. Selecting 8
				// removes it from slot 2, giving 5, -1, -1, -1, -1. The shift then gives 8, 5, -1,
				// -1, -1, so the query list is {8, 5} and the prior patient is "5".
				iPatientId1 = lstMostRecentPatients.Count > 0 ? lstMostRecentPatients[0] : -1;
				iPatientId2 = lstMostRecentPatients.Count > 1 ? lstMostRecentPatients[1] : -1;
				iPatientId3 = lstMostRecentPatients.Count > 2 ? lstMostRecentPatients[2] : -1;
				iPatientId4 = lstMostRecentPatients.Count > 3 ? lstMostRecentPatients[3] : -1;
				iPatientId5 = lstMostRecentPatients.Count > 4 ? lstMostRecentPatients[4] : -1;
			}

			if (iPatientId1 == nNewSelectedPatientId)
			{
				iPatientId1 = iPatientId2;
				iPatientId2 = iPatientId3;
				iPatientId3 = iPatientId4;
				iPatientId4 = iPatientId5;
				iPatientId5 = -1;
			}
			if (iPatientId2 == nNewSelectedPatientId)
			{
				iPatientId2 = iPatientId3;
				iPatientId3 = iPatientId4;
				iPatientId4 = iPatientId5;
				iPatientId5 = -1;
			}
			if (iPatientId3 == nNewSelectedPatientId)
			{
				iPatientId3 = iPatientId4;
				iPatientId4 = iPatientId5;
				iPatientId5 = -1;
			}
			if (iPatientId4 == nNewSelectedPatientId)
			{
				iPatientId4 = iPatientId5;
				iPatientId5 = -1;
			}
			if (iPatientId5 == nNewSelectedPatientId)
			{
				iPatientId5 = -1;
			}

			iPatientId5 = iPatientId4;
			iPatientId4 = iPatientId3;
			iPatientId3 = iPatientId2;
			iPatientId2 = iPatientId1;
			iPatientId1 = nNewSelectedPatientId;


			//Se lee la informacion relacionada a los Id seleccionados los patientes que se mostraran en el MostRecentPatientsMenu
			List<int> lstInt = new List<int>();

			// Only positive ids reach the query; the -1 fillers and the 0 defaults are dropped
			// here.
			if (iPatientId1 > 0)
			{
				lstInt.Add(iPatientId1);
			}
			if (iPatientId2 > 0)
			{
				lstInt.Add(iPatientId2);
			}
			if (iPatientId3 > 0)
			{
				lstInt.Add(iPatientId3);
			}
			if (iPatientId4 > 0)
			{
				lstInt.Add(iPatientId4);
			}
			if (iPatientId5 > 0)
			{
				lstInt.Add(iPatientId5);
			}

			// With no earlier patient, this gives "-1" or "0", and the lookup below then returns
			// no row.
			strPriorSelectedPatientId = iPatientId2.ToString();

			return Client.Patients.GetForSelectPatientContextMenu(lstInt);
		}


		/// <summary>
		/// Returns the id, MyJaltaLioId and BookerId of the previously selected patient. No
		/// DeletedUserId condition is applied, so deleted patients are included.
		/// </summary>
		private DataRow GetPriorSelectedPatient(string strPriorSelectedPatientId)
		{
			if (string.IsNullOrEmpty(strPriorSelectedPatientId))
			{
				// An empty id is replaced by "0", so the placeholder always receives a value.
				strPriorSelectedPatientId = "0";
			}
			string strSQL = "SELECT p.PatientId, p.MyJaltaLioId, p.BookerId FROM Patients AS p WHERE p.PatientId = ?PatientId";

			Dictionary<string, object> param = new Dictionary<string, object>();
			// The id is bound as a string and compared by the server with the integer PatientId
			// column.
			param.Add("?PatientId", strPriorSelectedPatientId);

			//Se ejecuta con el CashRead en true, ya que la funcion actualiza algunos datos cacheados en base de datos, y se podria generar un errore en caso de que la transaccion terminara con rollback.
			return Client.GetDataRow(strSQL.ToString(), param, true);
		}

		/// <summary>
		/// Loads the Patients row with a comma-joined race list, personal info, registration notes
		/// and a count of patients referred by this one. It repairs missing rows and provider
		/// links, and then calls itself until nothing needs repairing.
		/// </summary>
		public DataSet GetGeneralInformation(int nPatientId)
		{
			// Four statements run in one batch. The Races subquery joins PatientRaces to the
			// shared Races table and lists the descriptions alphabetically, for example "Asian,
			// White", and IFNULL gives "" when the patient has no races. The fourth statement
			// returns a single COUNT(DISTINCT) value. Its LEFT JOINs cannot change that value,
			// since they remove no rows and the duplicates they add are not counted twice.
			const string strSQL = @"
                SELECT 
                    *, 
                    IFNULL(
                        (SELECT GROUP_CONCAT(Races.Description ORDER BY Races.Description SEPARATOR ', ') AS races 
                        FROM PatientRaces 
                        INNER JOIN {SharedTablesPrefix}Races ON(PatientRaces.RaceId = Races.RaceId) 
                        WHERE PatientId = ?patientid)
                    , '') AS Races
                FROM Patients 
                WHERE PatientId = ?patientid;

                SELECT * FROM PatientPersonalInfo WHERE PatientId = ?patientid;
                SELECT RTFNotes FROM PatientRegNotes WHERE PatientId = ?patientid;

                SELECT COUNT(DISTINCT Patients.PatientId)
                FROM PatientReferrals
                    INNER JOIN Patients ON (Patients.PatientId = PatientReferrals.PatientId)
                    INNER JOIN PatientPersonalInfo ON (PatientPersonalInfo.PatientId = Patients.PatientId)
                    LEFT JOIN PatientTreatmentPlans  ON (PatientTreatmentPlans.PatientTreatmentPlanId = PatientReferrals.PatientTreatmentPlanId AND PatientTreatmentPlans.DeletedUserId = 0)
                    LEFT JOIN RefSource AS RefSource1 ON (PatientTreatmentPlans.ReferralSourceId = RefSource1.RefSourceId AND RefSource1.RefSourceType = 1)
                    LEFT JOIN RefSource AS RefSource2 ON (PatientTreatmentPlans.ReferralSourceId2 = RefSource2.RefSourceId AND RefSource2.RefSourceType = 1)
                    LEFT JOIN RefSource AS RefSource3 ON (PatientTreatmentPlans.ReferralSourceId3 = RefSource3.RefSourceId AND RefSource3.RefSourceType = 1)
                WHERE PatientReferrals.PatientReferredId = ?patientid
                    AND Patients.DeletedUserId = 0
                ORDER BY Patients.LastName, Patients.FirstName;";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);

			DataSet ds = Client.GetDataSet(strSQL, param);

			// Table names are set only when that result set exists, because the indexes below
			// assume this order.
			if (ds.Tables.Count >= 1)
				ds.Tables[0].TableName = "Patients";


			if (ds.Tables.Count >= 2)
				ds.Tables[1].TableName = "PatientPersonalInfo";

			if (ds.Tables.Count >= 3)
				ds.Tables[2].TableName = "PatientRegNotes";

			if (ds.Tables.Count >= 4)
				ds.Tables[3].TableName = "PatientReferrals";


			bool bRequery = false;

			//Arregla las tablas que no existan
			if (ds != null && ds.Tables.Count > 0)
			{
				string strSQL2 = "";

				// Missing rows in Patients, PatientPersonalInfo or PatientRegNotes are inserted
				// with only the key set. PatientReferrals is a count, so it is never inserted.
				if (ds.Tables[0].Rows.Count == 0)
				{
					strSQL2 += " INSERT INTO Patients (PatientId) VALUES (?patientid); \n";
				}
				if (ds.Tables[1].Rows.Count == 0)
				{
					strSQL2 += " INSERT INTO PatientPersonalInfo (PatientId) VALUES (?patientid); \n";
				}

				if (ds.Tables[2].Rows.Count == 0)
				{
					strSQL2 += " INSERT INTO PatientRegNotes (PatientId) VALUES (?patientid); \n";
				}

				// All needed inserts run in one batch, and bRequery makes the method read
				// everything again from the start.
				if (strSQL2 != "")
				{
					param = new Dictionary<string, object>();
					param.Add("?patientid", nPatientId);
					Client.Execute(strSQL2, param);
					bRequery = true;
				}


				//Arregla otros providers 
				int nCPrimaryProviderId = 0;
				int nCOtherProviderId = 0;
				int nMainProviderId = 0;
				// The three provider ids stay 0 when there is no personal-info row, which skips
				// every provider repair on this pass. The newly inserted row is checked on the
				// next pass.
				if (ds.Tables[1].Rows.Count > 0)
				{
					nCPrimaryProviderId = Convert.ToInt32(ds.Tables[1].Rows[0]["CPrimaryProviderId"]);
					nCOtherProviderId = Convert.ToInt32(ds.Tables[1].Rows[0]["COtherProviderId"]);
					nMainProviderId = Convert.ToInt32(ds.Tables[1].Rows[0]["MainProviderId"]);
				}
				// A primary provider id whose relationship cannot be found is cleared. An id found
				// with another relationship is relabelled "Primary Care Provider".
				if (nCPrimaryProviderId > 0)
				{
					// A null relationship means the id was not found. UpdatePrimaryProviderId then
					// sets CPrimaryProviderId to 0, so the next pass skips this branch.
					string strRelationship = Client.ClinicalOtherProviders.GetRelationshipById(nCPrimaryProviderId);
					if (strRelationship != null)
					{
						if (strRelationship != "Primary Care Provider")
						{
							Client.ClinicalOtherProviders.UpdateRelationship(nPatientId, nCPrimaryProviderId, "Primary Care Provider");
							bRequery = true;
						}
					}
					else
					{
						UpdatePrimaryProviderId(nPatientId);
						bRequery = true;
					}
				}
				// Any other provider being set turns on TransitionOfCare.
				if (nCOtherProviderId > 0)
				{
					// bRequery is set only when something is written; if TransitionOfCare is
					// already on, nothing changes.
					if (!Client.PatientPersonalInfo.GetTransitionOfCareByPatientId(nPatientId))
					{
						Client.PatientPersonalInfo.UpdateTransitionOfCare(nPatientId, true);
						bRequery = true;
					}
				}


				//Se arregla el nMainProviderId en caso de que este vacio y los default son validos
				if (nMainProviderId <= 0)
				{
					// Example: with MainProviderId 0 and a default provider 7 that exists, the
					// patient gets 7, and the next pass finds 7 and stops. If provider 7 does not
					// exist, the global default is reset to 0, so the next pass finds no usable
					// default.
					nMainProviderId = Client.GlobalSettings.GetDefaultProviderIdById();
					if (nMainProviderId > 0)
					{
						if (Client.Providers.GetById(nMainProviderId) != null)
						{
							Client.PatientPersonalInfo.UpdateMainProviderId(nPatientId, nMainProviderId);
							bRequery = true;
						}
						else
						{
							Client.GlobalSettings.UpdateDefaultProviderId(0);
							bRequery = true;
						}
					}
				}
			}


			// Every repair sets bRequery, and the recursive call returns the repaired data. The
			// pass after a repair finds nothing left to fix, because each repair removes its own
			// trigger condition.
			if (bRequery)
			{
				return GetGeneralInformation(nPatientId);
			}

			// Added only on the final pass, so the recursion does not add this table twice.
			ds.AddDataTables(Client.ClinicalOtherProviders.GetByPatientForComboBox(nPatientId), "ClinicalOtherProviders");

			return ds;
		}


		/// <summary>
		/// Loads the address, emergency contact, occupation and personal info tables. Missing
		/// address and contact rows are inserted, and then the same batch is read again once.
		/// </summary>
		public DataSet GetContactInformationDetails(int nPatientId)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append(" SELECT * FROM PatientPresentAddress WHERE PatientId = ?patientid; ");
			sb.Append(" SELECT * FROM PatientPermAddress WHERE PatientId = ?patientid; ");
			sb.Append(" SELECT * FROM PatientEmployerAddress WHERE PatientId = ?patientid; ");
			sb.Append(" SELECT * FROM PatientEmergencyContact WHERE PatientId = ?patientid; ");
			// Uses the occupation lookup description when an OccupationId is set, and the
			// free-text occupation otherwise.
			sb.Append(" SELECT IF(patientemployeraddress.occupationid > 0 ,occupation.description,  patientemployeraddress.occupation) AS Occupation ");
			sb.Append(" FROM patientemployeraddress ");
			sb.Append(" INNER JOIN patients ON (patientemployeraddress.patientid = patients.patientid) ");
			sb.Append(" LEFT JOIN occupation ON (patientemployeraddress.occupationid = occupation.occupationid) ");
			sb.Append(" WHERE patients.deleteduserid = 0 AND patientemployeraddress.patientid = ?patientid; ");
			sb.Append(" SELECT * FROM PatientPersonalInfo WHERE PatientId = ?patientid; ");

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);

			DataSet ds = Client.GetDataSet(sb.ToString(), param);

			if (ds != null && ds.Tables.Count > 0)
			{
				System.Text.StringBuilder sb2 = new System.Text.StringBuilder();

				// Only the four address and contact tables are checked. The occupation result
				// (index 4) and the personal-info result (index 5) never trigger an insert here.
				if (ds.Tables[0].Rows.Count == 0)
				{
					sb2.Append(" INSERT INTO PatientPresentAddress (PatientId) VALUES (?patientid); ");
				}

				if (ds.Tables[1].Rows.Count == 0)
				{
					sb2.Append(" INSERT INTO PatientPermAddress (PatientId) VALUES (?patientid); ");
				}

				if (ds.Tables[2].Rows.Count == 0)
				{
					sb2.Append(" INSERT INTO PatientEmployerAddress (PatientId) VALUES (?patientid); ");
				}

				if (ds.Tables[3].Rows.Count == 0)
				{
					sb2.Append(" INSERT INTO PatientEmergencyContact (PatientId) VALUES (?patientid); ");
				}

				if (sb2.Length > 0)
				{
					param = new Dictionary<string, object>();
					param.Add("?patientid", nPatientId);
					Client.Execute(sb2.ToString(), param);
					// The same batch text is read again with the new parameter map, and this
					// second result is returned without being checked again.
					ds = Client.GetDataSet(sb.ToString(), param);
				}
			}

			return ds;
		}

		/// <summary>
		/// Lists patients with a non-cancelled, non-deleted appointment tomorrow, one row per
		/// patient. The inner ORDER BY aims to give the earliest appointment's provider and
		/// facility.
		/// </summary>
		public DataTable GetCareCreditByDate()
		{
			// For each appointment tomorrow, the inner query keeps the patient with the matched
			// provider and facility ids. An id is 0 when the stored name matches no enabled
			// provider or facility. The window starts at the beginning of tomorrow and ends before
			// the beginning of the next day.
			const string sqlSelect = @"
				SELECT * FROM (
					SELECT 
						Patients.PatientId, 
                        IFNULL(providers.providerid, 0) AS providerid, 
                        IFNULL(servicefacilities.servicefacilityid, 0) AS servicefacilityid
					FROM Patients
						INNER JOIN PatientAppointments ON(Patients.PatientId = PatientAppointments.PatientId)
                        LEFT JOIN providers ON(patientappointments.provider = providers.provider AND providers.disabled = 0)
					    LEFT JOIN servicefacilities ON(patientappointments.facility = servicefacilities.name AND servicefacilities.disabled = 0)
					WHERE Patients.DeletedUserId = 0
						AND PatientAppointments.DeletedUserId = 0
						AND PatientAppointments.Cancelled = 0
						AND PatientAppointments.ApptDate >= ADDDATE(CURDATE(), INTERVAL 1 DAY)
						AND PatientAppointments.ApptDate < ADDDATE(CURDATE(), INTERVAL 2 DAY)
					ORDER BY patientappointments.apptdate) T
				GROUP BY patientid
                ";

			// null is passed for the parameters because the query has no placeholders.
			return Client.GetDataTable(sqlSelect, null);
		}


		/// <summary>
		/// Each UNION ALL branch returns one (Description, count) row. Callers pick rows by
		/// Description, so the labels act as keys.
		/// </summary>
		public DataTable GetClinicalCounts(int nPatientId)
		{
			string strSql = "";

			// Each branch ends with a NewLine, so the next UNION ALL starts on its own line
			// instead of joining the last word of the branch before it.
			DataTable dt = new DataTable("Counts");

			// Medications counts the active rows plus any 'none indicated' row, whether active or
			// not.
			strSql += "SELECT 'Medications' As Description, COUNT(cmedicationid) FROM ClinicalMedications WHERE PatientId = ?nPatientId AND DeletedUserId = 0 AND (Active=1 OR LOWER(medname)='none indicated')" + System.Environment.NewLine;

			strSql += "UNION ALL" + System.Environment.NewLine;

			// Allergies NKDA counts the active medication allergies plus every NKDA marker entry.
			strSql += "SELECT 'Allergies NKDA' As Description, COUNT(callergyid) FROM ClinicalAllergies WHERE PatientId = ?nPatientId AND DeletedUserId = 0 AND ((Medication=1 AND Active=1) OR LOWER(allergy)='no known drug allergies (nkda)')" + System.Environment.NewLine;

			strSql += "UNION ALL" + System.Environment.NewLine;

			// Allergies NNMA counts the active non-medication allergies plus the NNMA marker, then
			// excludes the 'up to date' and NKDA entries even when they are active.
			strSql += @"SELECT 'Allergies NNMA' As Description, COUNT(callergyid) FROM ClinicalAllergies WHERE PatientId = ?nPatientId AND DeletedUserId = 0 AND ((Medication=0  AND Active=1) OR LOWER(allergy)='no non-medication allergies (nnma)')
                                        AND LOWER(allergy) NOT IN ('up to date','no known drug allergies (nkda)')" + System.Environment.NewLine;

			strSql += "UNION ALL" + System.Environment.NewLine;


			strSql += "SELECT 'Medical History' As Description, COUNT(cproblemid) FROM ClinicalProblems WHERE PatientId = ?nPatientId AND DeletedUserId = 0" + System.Environment.NewLine;

			strSql += "UNION ALL" + System.Environment.NewLine;

			strSql += "SELECT 'Family History' As Description, COUNT(clinicalfamilyhistoryid) FROM clinicalfamilyhistory WHERE PatientId = ?nPatientId AND DeletedUserId = 0" + System.Environment.NewLine;

			strSql += "UNION ALL" + System.Environment.NewLine;

			strSql += "SELECT 'Social History' As Description, COUNT(clinicalsocialhistoryid) FROM clinicalsocialhistory WHERE PatientId = ?nPatientId AND DeletedUserId = 0" + System.Environment.NewLine;

			strSql += "UNION ALL" + System.Environment.NewLine;

			strSql += "SELECT 'Hospitalizations' As Description, COUNT(chospitalizationid) FROM clinicalhospitalizations WHERE PatientId = ?nPatientId AND DeletedUserId = 0" + System.Environment.NewLine;

			strSql += "UNION ALL" + System.Environment.NewLine;

			strSql += "SELECT 'Surgeries' As Description, COUNT(cpastsurgeryid) FROM clinicalpastsurgeries WHERE PatientId = ?nPatientId AND DeletedUserId = 0" + System.Environment.NewLine;

			strSql += "UNION ALL" + System.Environment.NewLine;

			// The last three rows count only the active marker entries themselves.
			strSql += "SELECT 'Medications None Indicated Active' As Description, COUNT(cmedicationid) FROM ClinicalMedications WHERE PatientId = ?nPatientId AND medname = 'none indicated' AND DeletedUserId = 0 AND Active = 1" + System.Environment.NewLine;

			strSql += "UNION ALL" + System.Environment.NewLine;

			strSql += "SELECT 'NKDA Active' As Description, COUNT(callergyid) FROM ClinicalAllergies WHERE PatientId = ?nPatientId AND DeletedUserId = 0 AND LOWER(allergy)='no known drug allergies (nkda)' AND Active=1" + System.Environment.NewLine;

			strSql += "UNION ALL" + System.Environment.NewLine;

			strSql += @"SELECT 'NNMA Active' As Description, COUNT(callergyid) FROM ClinicalAllergies WHERE PatientId = ?nPatientId AND DeletedUserId = 0 AND LOWER(allergy)='no non-medication allergies (nnma)' AND Active=1 
                                        AND LOWER(allergy) NOT IN ('up to date','no known drug allergies (nkda)')" + System.Environment.NewLine;

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?nPatientId", nPatientId);

			dt = Client.GetDataTable(strSql, param);
			// The table returned by the query replaces the one created above, so its name is set
			// again.
			dt.TableName = "Counts";

			return dt;
		}

		public DataSet GetAllByFirstAndLastName(string strFirstName, string strLastName)
		{
			// Exact equality on both names, active patients only. Several rows come back when
			// patients share the name.
			const string strSQL = "SELECT PatientId, FirstName, LastName, DOB FROM Patients WHERE LastName=?LastName AND FirstName=?FirstName AND Patients.DeletedUserId = 0";
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?LastName", strLastName);
			param.Add("?FirstName", strFirstName);

			return Client.GetDataSet(strSQL, param);
		}


		/// <summary>
		/// Despite the flag name, both branches list deleted patients (DeletedUserId &lt;&gt; 0).
		/// The first lists all of them; the second filters by prefix on name, DOB, id or chart id.
		/// </summary>
		public DataSet GetSearchPatients(bool bUndeletedPatient, string strSearch)
		{
			string strSQL = "";

			if (bUndeletedPatient)
			{
				strSQL = @"SELECT FirstName, LastName, DATE(DOB) as dob, Patients.PatientId, ChartId
                            FROM Patients
                            INNER JOIN PatientPersonalInfo ON(Patients.PatientId = PatientPersonalInfo.PatientId)
                            WHERE Patients.DeletedUserId <> 0 Order By LastName";
			}
			else
			{
				// MySQL matches a date with LIKE against its text, so "198" becomes "198%" and
				// matches DOBs from 1980 to 1989, as well as patient ids and chart ids that start
				// with 198. The INNER JOIN requires a personal-info row.
				strSearch += "%";

				strSQL = @"SELECT FirstName, LastName, DATE(DOB) as dob, Patients.PatientId, ChartId
                            FROM Patients
                            INNER JOIN PatientPersonalInfo ON(Patients.PatientId = PatientPersonalInfo.PatientId)
                            WHERE Patients.DeletedUserId <> 0
                                AND (LastName Like ?strSearch
                                OR DOB Like ?strSearch
                                OR Patients.PatientId Like ?strSearch
                                OR ChartId Like ?strSearch)
                            Order By LastName";
			}

			Dictionary<string, object> param = new Dictionary<string, object>();
			// The parameter is bound in both branches, although the first branch's SQL has no
			// placeholder.
			param.Add("?strSearch", strSearch);

			return Client.GetDataSet(strSQL, param);
		}


		/// <summary>
		/// Ids are joined into the SQL text as integers. An empty list produces "IN ()".
		/// </summary>
		public DataSet GetForBatchProcessing(List<int> lstPatientIds)
		{
			string strPatientIds = "";

			// For {3, 7, 12} the text becomes "3, 7, 12". The values are ints, so only digits and
			// separators enter the SQL text. No DeletedUserId condition is applied, and the INNER
			// JOIN drops patients without personal info.
			foreach (int nPatientId in lstPatientIds)
			{
				if (strPatientIds != "")
				{
					strPatientIds += ", ";
				}
				strPatientIds += nPatientId.ToString();
			}

			string strSQL = @"SELECT p.PatientId,
                                p.LastName,
                                p.FirstName,
                                p.DOB,
                                ppi.PatientNumber
                            FROM Patients AS p
                            INNER JOIN PatientPersonalInfo AS ppi ON(ppi.PatientId = p.PatientId)
                            WHERE p.PatientId IN (" + strPatientIds + ")";

			Dictionary<string, object> param = new Dictionary<string, object>();

			return Client.GetDataSet(strSQL, param);
		}

		public DataRow GetById(int nPatientId, bool bShowAll = true)
		{
			string strSQL = "";


			// With bShowAll true, the default, deleted patients are included; false adds
			// DeletedUserId = 0. Exists(int), GetNameById and several other getters call this with
			// the default.
			if (bShowAll)
			{
				strSQL = "SELECT * FROM patients WHERE PatientId=?patientid";
			}
			else
			{
				strSQL = "SELECT * FROM patients WHERE PatientId=?patientid AND DeletedUserId = 0";
			}


			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);

			return Client.GetDataRow(strSQL, param);

		}

		/// <summary>
		/// Builds a name, former-name and optional DOB search with one extra filter chosen by
		/// nOtherType. It returns at most 500 distinct rows. The extra filter is added only when
		/// strOtherValue is not blank.
		/// </summary>
		public DataSet GetFillForListView(string strLastName, string strFirstName, string strFormerName, DateTime dtDOB, int nOtherType, string strOtherValue)
		{
			string strOtherSentence = "";

			// Unlike GetFillByOtherTypeForListView, a null strOtherValue is allowed here and
			// simply adds no filter.
			if (strOtherValue != null && strOtherValue.Trim().Length > 0)
			{
				switch (nOtherType)
				{
					case 0:
						strOtherSentence = " AND PatientPersonalInfo.PatientNumber LIKE ?other1";
						break;
					case 1:
						strOtherSentence = " AND (PatientPresentAddress.HomePhone LIKE ?other1 OR PatientPresentAddress.Cell LIKE ?other2 OR PatientEmployerAddress.Phone LIKE ?other3)";
						break;
					case 2:
						strOtherSentence = " AND PatientPersonalInfo.NickName LIKE ?other1";
						break;
					case 3:
						strOtherSentence = " AND (PI1.Company LIKE ?other1 OR PI2.Company LIKE ?other2)";
						break;
					case 4:
						strOtherSentence = " AND PatientPersonalInfo.Email LIKE ?other1";
						break;
					case 5:
						strOtherSentence = " AND PatientPresentAddress.City LIKE ?other1";
						break;
					case 6:
						strOtherSentence = " AND PatientPresentAddress.City LIKE ?other1";
						break;
					case 7:
						strOtherSentence = " AND PatientPresentAddress.Zip LIKE ?other1";
						break;
					case 8:
						strOtherSentence = " AND PatientEmployerAddress.Occupation LIKE ?other1";
						break;
					case 9:
						strOtherSentence = " AND PatientPersonalInfo.SSN LIKE ?other1";
						break;
					// Types 10 to 14 exist only in this method.
					case 10:
						strOtherSentence = " AND PatientPersonalInfo.MaritalStatus LIKE ?other1";
						break;
					case 11:
						// The chart id is matched anywhere in the value (%x%). The other filters
						// match prefixes (x%).
						strOtherSentence = " AND PatientPersonalInfo.ChartId LIKE ?other4";
						break;
					case 12:
						// LabResults is joined with a LEFT JOIN below, so this matches any of the
						// patient's lab result ids by prefix.
						strOtherSentence = " AND LabResults.LabResultId LIKE ?other1";
						break;
					case 13:
						// The bill id is compared exactly, and it needs the PatientBills join that
						// is added below.
						strOtherSentence = " AND PatientBills.PatientBillId = ?patientbillid";
						break;
					case 14:
						// Matches the id as text by prefix, so "12" finds 12, 120 and 1234.
						strOtherSentence = " AND Patients.PatientId LIKE ?other1";
						break;
				}
			}

			// <SELECT> and <JOIN> are markers that are replaced below in one way when type 13
			// applies and in another way otherwise. The LEFT JOINs to insurance, lab results and
			// sticky notes can repeat a patient; SELECT DISTINCT collapses rows that are identical
			// in every selected column, and LIMIT 500 caps the list after ordering.
			string strSql = @"
                SELECT DISTINCT Patients.PatientId, Patients.LastName, Patients.FirstName, DOB, PatientNumber, 
                    IFNULL(PatientPersonalInfo.SSN, '') as SSN, IFNULL(PatientPersonalInfo.nickname, '') as nickname, IFNULL(providers.provider, '') as provider, 
                    ChartId, IFNULL(PatientPersonalInfo.MiddleInitial, '') as MiddleInitial, 
                    IF(LENGTH(PatientStickyNotes.stickynotes) > 0, 1, 0) AS HasStickyNotes
                    <SELECT>
                FROM Patients 
                    RIGHT JOIN PatientPersonalInfo ON PatientPersonalInfo.PatientId=Patients.PatientID 
                    LEFT JOIN PatientPresentAddress ON PatientPresentAddress.PatientId=Patients.PatientID 
                    LEFT JOIN PatientEmployerAddress ON PatientEmployerAddress.PatientId=Patients.PatientID 
                    LEFT JOIN PatientInsurance AS PI1 ON PI1.PatientId=Patients.PatientID AND PI1.InsuranceType=0 
                    LEFT JOIN PatientInsurance AS PI2 ON PI2.PatientId=Patients.PatientID AND PI2.InsuranceType=1 
                    LEFT JOIN providers ON providers.providerid=patientpersonalinfo.mainproviderid 
                    LEFT JOIN LabResults ON LabResults.PatientId = Patients.PatientID 
                    LEFT JOIN PatientStickyNotes ON (PatientPersonalInfo.PatientId = PatientStickyNotes.PatientId)
                    <JOIN>
                WHERE Patients.LastName LIKE ?lastname 
                    AND Patients.FirstName LIKE ?firstname 
                    AND PatientPersonalInfo.formerlastname LIKE ?formername " + strOtherSentence + @" 
                    AND Patients.DeletedUserId=0 ORDER BY LastName, FirstName LIMIT 500";

			// A DOB year of 1000 or less means "no DOB filter".
			if (dtDOB.Year > 1000)
			{
				strSql = @"
                    SELECT DISTINCT Patients.PatientId, Patients.LastName, Patients.FirstName, DOB, PatientNumber, 
                        IFNULL(PatientPersonalInfo.SSN, '') as SSN, IFNULL(PatientPersonalInfo.nickname, '') as nickname, IFNULL(providers.provider, '') as provider, 
                        ChartId, IFNULL(PatientPersonalInfo.MiddleInitial, '') as MiddleInitial, 
                        IF(LENGTH(PatientStickyNotes.stickynotes) > 0, 1, 0) AS HasStickyNotes
                        <SELECT>
                    FROM Patients 
                        RIGHT JOIN PatientPersonalInfo ON PatientPersonalInfo.PatientId=Patients.PatientID 
                        LEFT JOIN PatientPresentAddress ON PatientPresentAddress.PatientId=Patients.PatientID 
                        LEFT JOIN PatientEmployerAddress ON PatientEmployerAddress.PatientId=Patients.PatientID 
                        LEFT JOIN PatientInsurance AS PI1 ON PI1.PatientId=Patients.PatientID AND PI1.InsuranceType=0 
                        LEFT JOIN PatientInsurance AS PI2 ON PI2.PatientId=Patients.PatientID AND PI2.InsuranceType=1 
                        LEFT JOIN providers ON providers.providerid=patientpersonalinfo.mainproviderid 
                        LEFT JOIN LabResults ON LabResults.PatientId = Patients.PatientID 
                        LEFT JOIN PatientStickyNotes ON (PatientPersonalInfo.PatientId = PatientStickyNotes.PatientId)
                        <JOIN>
                    WHERE Patients.LastName LIKE ?lastname 
                        AND Patients.FirstName LIKE ?firstname 
                        AND PatientPersonalInfo.formerlastname LIKE ?formername  
                        AND Patients.DOB=?dob " + strOtherSentence + @" 
                        AND Patients.DeletedUserId=0 ORDER BY LastName, FirstName LIMIT 500";
			}

			//Modificacion por PatientBill
			if (strOtherValue != null && strOtherValue.Trim().Length > 0 && nOtherType == 13)
			{
				// The bill join is an INNER JOIN, so only patients with a bill remain. Each bill
				// gives its own row, carrying its PatientBillId.
				strSql = strSql.Replace("<SELECT>", ", IFNULL(PatientBills.PatientBillId,0) As PatientBillId");
				strSql = strSql.Replace("<JOIN>", @"INNER JOIN PatientBills ON (PatientBills.PatientId=Patients.PatientID)");
			}
			else
			{
				// Without the bill filter, both markers are still replaced. The SELECT marker
				// becomes a constant 0 column, so the result has the same columns either way, and
				// the JOIN marker becomes empty.
				strSql = strSql.Replace("<SELECT>", ", 0 As PatientBillId");
				strSql = strSql.Replace("<JOIN>", "");
			}

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?lastname", strLastName + "%");
			param.Add("?firstname", strFirstName + "%");
			// The former name is also a prefix pattern; an empty strFormerName gives "%".
			param.Add("?formername", strFormerName + "%");
			param.Add("?dob", dtDOB);
			param.Add("?other1", strOtherValue + "%");
			param.Add("?other2", strOtherValue + "%");
			param.Add("?other3", strOtherValue + "%");
			// ?other4 wraps the value on both sides for the chart-id search. ?patientbillid is
			// bound as the raw string for the exact bill-id comparison.
			param.Add("?other4", "%" + strOtherValue + "%");
			param.Add("?patientbillid", strOtherValue);

			return Client.GetDataSet(strSql, param);
		}

		/// <summary>
		/// Builds menu labels in the order of the ids given. FIELD() keeps that order, and an empty
		/// list becomes "0" so the IN clause stays valid. Deleted patients are left out.
		/// </summary>
		public DataTable GetForSelectPatientContextMenu(List<int> lstPatientIds)
		{
			// For {9, 7, 4} this gives "9,7,4", which is used in both IN and FIELD, so the rows
			// come back in the order 9, 7, 4. The ids are ints, so only digits and commas enter
			// the text.
			string strPatientIds = string.Join<int>(",", lstPatientIds);
			if (strPatientIds == "")
			{
				strPatientIds = "0";
			}

			string strSQL = @"SELECT patients.PatientId,
                                 patients.LastName,
                                 patients.FirstName,
                                 patients.DOB,
                                 patients.DeathDate,
                                 IFNULL(PatientPersonalInfo.NickName,'') as NickName,
                                 IFNULL(PatientPersonalInfo.PatientNumber,'') as PatientNumber
                          FROM patients 
                          LEFT JOIN PatientPersonalInfo ON patients.patientid = PatientPersonalInfo.patientid
                          WHERE patients.PatientId IN(" + strPatientIds + ") AND patients.DeletedUserId = 0" +
						   @" ORDER BY FIELD(patients.PatientId, " + strPatientIds + ")";

			// The third argument reads through the cache path, as in GetPriorSelectedPatient.
			DataTable dtPatients = Client.GetDataTable(strSQL.ToString(), null, true);

			DataTable dtResult = new DataTable();
			dtResult.Columns.Add(new DataColumn("PatientId", typeof(System.Int32)));
			dtResult.Columns.Add(new DataColumn("strLabel", typeof(System.String)));
			// Ids that are deleted or have no Patients row produce no row, so the result can be
			// shorter than the input list.
			foreach (DataRow drPatient in dtPatients.Rows)
			{
				int nPatientId = Convert.ToInt32(drPatient["PatientId"]);
				string strLabel = "";

				string strName = string.Format("{0}, {1}", Convert.ToString(drPatient["LastName"]), Convert.ToString(drPatient["FirstName"]));
				// The label has the form " Last, First "Nick" - date - number". The nickname and
				// number parts appear only when they are not empty.
				string strDOB = PatientAppointments.stripDayFromDate(Convert.ToDateTime(drPatient["DOB"]).ToLongDateString());
				string strNickName = Convert.ToString(drPatient["NickName"]);
				string strPatientNumber = Convert.ToString(drPatient["PatientNumber"]);

				if (strNickName == null || strNickName.Length == 0)
				{
					strLabel = " " + strName + " - " + strDOB;
				}
				else
				{
					strLabel = " " + strName + " \"" + strNickName + "\" - " + strDOB;
				}

				if (strPatientNumber != null && strPatientNumber.Length > 0)
				{
					strLabel = strLabel + " - " + strPatientNumber;
				}

				dtResult.Rows.Add(nPatientId, strLabel);
			}

			return dtResult;
		}

		/// <summary>
		/// Unlike GetById, the INNER JOIN to PatientPersonalInfo means a patient without that row
		/// returns null. The getters built on this method, GetFullNameById, GetFirstNameById and
		/// GetBookerIdById, then fall back to their defaults.
		/// </summary>
		public DataRow GetByPatientId(int nPatientId, bool bShowAll = true)
		{
			string strSQL = "";


			if (bShowAll)
			{
				strSQL = "SELECT P.*, IFNULL(PPI.MiddleInitial,'') AS MiddleInitial FROM Patients P INNER JOIN PatientPersonalInfo PPI ON PPI.PatientId = P.PatientId WHERE P.PatientId = ?PatientId";
			}
			else
			{
				strSQL = "SELECT P.*, IFNULL(PPI.MiddleInitial,'') AS MiddleInitial FROM Patients P INNER JOIN PatientPersonalInfo PPI ON PPI.PatientId = P.PatientId WHERE P.PatientId = ?PatientId AND P.DeletedUserId = 0";
			}


			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?PatientId", nPatientId);

			return Client.GetDataRow(strSQL, param);

		}

		/// <summary>
		/// When several patients share the patient number, the LIMIT takes one row from the set the
		/// subquery returns.
		/// </summary>
		public DataRow GetByPatientNumber(string strPatientNumber)
		{
			string strSQL = "SELECT * FROM Patients WHERE DeletedUserId = 0 AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientNumber = ?PatientNumber ORDER BY PatientId DESC) LIMIT 1";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?PatientNumber", strPatientNumber);

			return Client.GetDataRow(strSQL, param);

		}

		public DataRow GetPresentAdreessById(int nPatientId)
		{
			// INNER JOIN: without a present-address row there is no result. Deleted patients are
			// included.
			string strSQL = "SELECT patients.firstname, patients.lastname,patientpresentaddress.address, patientpresentaddress.city, patientpresentaddress.state, patientpresentaddress.zip, patientpresentaddress.zip4, patientpresentaddress.apt FROM patients INNER JOIN patientpresentaddress ON patientpresentaddress.patientid = patients.patientid WHERE patients.patientid=?Patient";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?Patient", nPatientId);

			return Client.GetDataRow(strSQL, param);

		}

		public DataRow GetBalancesInfoByPatientId(int nPatientId)
		{
			string strSQL = "SELECT insurancebalancedue, patientbalancedue, delinquentbalancedue, thirdpartynote FROM patients WHERE patientid=?PatientId AND deleteduserid=0";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?PatientId", nPatientId);

			return Client.GetDataRow(strSQL, param);
		}

		public void UpdatePatientBalance(int nPatientId, double dInsuranceBalanceDue, double dPatientBalanceDue, double dDelinquentBalanceDue, string strThirdPartyNote)
		{
			// Overwrites all three balances and the note in one statement; nothing is added to the
			// stored values.
			string strSQL = "UPDATE patients SET InsuranceBalanceDue = ?InsuranceBalanceDue, PatientBalanceDue = ?PatientBalanceDue, DelinquentBalanceDue = ?DelinquentBalanceDue, ThirdPartyNote = ?ThirdPartyNote WHERE PatientId=?patientid";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?InsuranceBalanceDue", dInsuranceBalanceDue);
			param.Add("?PatientBalanceDue", dPatientBalanceDue);
			param.Add("?DelinquentBalanceDue", dDelinquentBalanceDue);
			param.Add("?ThirdPartyNote", strThirdPartyNote);
			param.Add("?PatientId", nPatientId);

			Client.Execute(strSQL, param);
		}

		public void UpdatePrimaryProviderId(int nPatientId)
		{
			// Clears CPrimaryProviderId in PatientPersonalInfo. GetGeneralInformation calls this
			// when the relationship of the stored primary provider cannot be found.
			string sql = "UPDATE PatientPersonalInfo SET CPrimaryProviderId = 0 WHERE PatientId=?patientid";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?PatientId", nPatientId);

			Client.Execute(sql, param);
		}

		public DataRow GetPatientNameAndAddress(int nPatientId)
		{
			// Same columns as GetPresentAdreessById, with different letter case in the names. The
			// INNER JOIN again requires the present-address row.
			string strSql = "SELECT patients.FirstName, Patients.LastName, patientpresentaddress.Address, patientpresentaddress.City, patientpresentaddress.State, patientpresentaddress.Zip, patientpresentaddress.Zip4, patientpresentaddress.Apt FROM patients INNER JOIN patientpresentaddress ON patientpresentaddress.patientid = patients.patientid WHERE patients.patientid = ?PatientId";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?PatientId", nPatientId);

			return Client.GetDataRow(strSql, param);
		}

		public int GetCountByPatientCanfield(string strLastName, string strFirstName)
		{
			// Counts the rows GetCanfieldForListView lists, using the same caller-supplied LIKE
			// patterns. COUNT(*) returns 0 when nothing matches.
			const string sql = "SELECT IFNULL(COUNT(*),0) as count FROM Patients INNER JOIN PatientPersonalInfo ON(PatientPersonalInfo.PatientId = Patients.PatientId) WHERE LastName LIKE ?lname AND FirstName LIKE ?fname AND DeletedUserId=0 AND CanfieldId=''";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?lname", strLastName);
			param.Add("?fname", strFirstName);

			return Client.GetValue<int>(sql, param);
		}


		public int GetIdByPatientCanfield(string strLastName, string strFirstName)
		{
			// Takes the first match in name order; LIMIT 1 keeps the result to a single row for
			// GetValue.
			const string sql = "SELECT Patients.PatientId FROM Patients INNER JOIN PatientPersonalInfo ON(PatientPersonalInfo.PatientId = Patients.PatientId) WHERE LastName LIKE ?lname AND FirstName LIKE ?fname AND DeletedUserId=0 AND CanfieldId='' ORDER BY LastName, FirstName LIMIT 1";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?lname", strLastName);
			param.Add("?fname", strFirstName);

			return Client.GetValue<int>(sql, param);
		}

		/// <summary>
		/// The DOB is matched on its date part. When several active patients match, the value read
		/// comes from the first row.
		/// </summary>
		public int GetIdByLastNameAndFirstNameAndDob(string strLastName, string strFirstName, DateTime dtDOB)
		{
			const string strSQL = "SELECT patientid FROM Patients WHERE LastName=?lname and FirstName=?fname and DOB=?dob AND Patients.DeletedUserId=0";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?lname", strLastName);
			param.Add("?fname", strFirstName);
			param.Add("?dob", dtDOB.Date);

			return Client.GetValue<int>(strSQL, param);
		}

		public int GetIdByPatientNum(string strPatientNum)
		{
			// Reads the patientnum column of Patients, not PatientPersonalInfo.PatientNumber, and
			// includes deleted patients.
			const string strSQL = "select patientid from patients where patientnum = ?strPatientNum";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?strPatientNum", strPatientNum);

			return Client.GetValue<int>(strSQL, param);
		}

		public int GetIdByLastNameAndFirstName(string strLastName, string strFirstName)
		{
			// Exact match on both names among active patients. With several matches the value
			// comes from the first row returned, and there is no ORDER BY to fix which row that
			// is.
			const string strSQL = "SELECT patientid FROM Patients WHERE LastName=?lname and FirstName=?fname AND Patients.DeletedUserId=0";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?lname", strLastName);
			param.Add("?fname", strFirstName);

			return Client.GetValue<int>(strSQL, param);
		}

		/// <summary>
		/// The "?bookerId &gt; 0" condition makes an id of 0 or less match nothing. A deleted
		/// patient found by booker id is undeleted, and the undelete trigger fires before the id is
		/// returned.
		/// </summary>
		public int GetIdByBookerId(int bookerId)
		{
			const string strSQL = "SELECT PatientId, DeletedUserId FROM Patients WHERE BookerId = ?bookerId AND ?bookerId > 0";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?bookerId", bookerId);

			// Both values start at 0, so a missing patient returns 0 and triggers no undelete.
			int patientId = 0, isDeleted = 0;
			DataRow dr = Client.GetDataRow(strSQL, param);
			if (dr != null)
			{
				patientId = Convert.ToInt32(dr["patientid"]);
				isDeleted = Convert.ToInt32(dr["DeletedUserId"]);
			}

			if (patientId > 0 && isDeleted > 0)
			{
				UpdateUndeleted(patientId);
			}

			return patientId;
		}

		public bool Exists(int nPatientId)
		{
			// Calls GetById with its default, so deleted patients count as existing.
			if (GetById(nPatientId) != null)
			{
				return true;
			}
			return false;
		}

		public bool Exists(int nPatientId, bool bShowAll)
		{
			if (GetById(nPatientId, bShowAll) != null)
			{
				return true;
			}
			return false;
		}

		public bool Exists2(int nPatientId)
		{
			// Reads only the id, and like Exists(int) it includes deleted patients.
			const string strSQL = "SELECT PatientId FROM Patients WHERE PatientId = ?PatientId";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?PatientId", nPatientId);

			if (Client.GetDataRow(strSQL, param) != null)
			{
				return true;
			}
			return false;
		}

		public bool GetPatientAlertById(int nPatientId)
		{
			DataRow dr = GetById(nPatientId);
			// Convert.ToBoolean makes any nonzero PatientAlert true. A missing patient returns
			// false.
			if (dr != null && Convert.ToBoolean(dr["PatientAlert"]))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// A missing patient yields the server's current time rather than an error.
		/// GetCreateDateById does the same.
		/// </summary>
		public DateTime GetDobById(int nPatientId)
		{
			DateTime dt;
			DataRow dr = GetById(nPatientId);

			if (dr != null)
			{
				dt = Convert.ToDateTime(dr["DOB"]);
			}
			else
			{
				dt = Client.JaltaLioClock.GetServerDateTime();
			}

			return dt;
		}

		public DateTime GetCreateDateById(int nPatientId)
		{
			DateTime dt;
			DataRow dr = GetById(nPatientId);

			if (dr != null)
			{
				dt = Convert.ToDateTime(dr["createdate"]);
			}
			else
			{
				dt = Client.JaltaLioClock.GetServerDateTime();
			}

			return dt;
		}

		/// <summary>
		/// Returns -1 both for a missing patient and for a MyJaltaLioId of 0.
		/// </summary>
		public int GetMyJaltaLioIdById(int nPatientId)
		{
			int nMyJaltaLioId;
			DataRow dr = GetById(nPatientId);

			if (dr != null)
			{
				if (Convert.ToInt32(dr["MyJaltaLioId"]) != 0)
				{
					nMyJaltaLioId = Convert.ToInt32(dr["MyJaltaLioId"]);
				}
				else
				{
					nMyJaltaLioId = -1;
				}
			}
			else
			{
				nMyJaltaLioId = -1;
			}

			return nMyJaltaLioId;
		}

		/// <summary>
		/// Returns 0 when no active patient has this id.
		/// </summary>
		public int GetIdByMyJaltaLioId(int nMyJaltaLioId)
		{
			const string strSQL = "SELECT patientid FROM Patients WHERE MyJaltaLioId=?MyJaltaLioId AND Patients.DeletedUserId=0";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?MyJaltaLioId", nMyJaltaLioId);

			DataRow dr = Client.GetDataRow(strSQL, param);
			if (dr != null)
			{
				return Convert.ToInt32(dr["patientid"]);
			}
			return 0;
		}

		public string GetNameById(int nPatientId)
		{
			DataRow dr = GetById(nPatientId);
			if (dr != null)
			{
				// Formatted as "Last, First". Deleted patients are included, and a missing patient
				// gives an empty string.
				return string.Format("{0}, {1}", Convert.ToString(dr["lastname"]), Convert.ToString(dr["firstname"]));
			}
			return string.Empty;
		}

		public string GetFullNameById(int nPatientId)
		{
			DataRow dr = GetByPatientId(nPatientId);
			if (dr != null)
			{
				// Formatted as "Last M First", for example "Lee B Ann". An empty middle initial
				// leaves two spaces between the names.
				return string.Format("{0} {1} {2}", Convert.ToString(dr["lastname"]), Convert.ToString(dr["MiddleInitial"]), Convert.ToString(dr["firstname"]));
			}
			return string.Empty;
		}

		public string GetFirstNameById(int nPatientId)
		{
			// Goes through GetByPatientId, so a patient without a personal-info row gives an empty
			// string.
			DataRow dr = GetByPatientId(nPatientId);
			if (dr != null)
			{
				return Convert.ToString(dr["firstname"]);
			}
			return string.Empty;
		}

		public DataRow GetFirstNameAndLastNameById(int nPatientId)
		{
			// Names only, with deleted patients included.
			const string strSQL = "SELECT FirstName, LastName FROM Patients WHERE PatientId = ?PatientId";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?PatientId", nPatientId);

			return Client.GetDataRow(strSQL, param);
		}

		public int Insert(string strLastName, string strFirstName, DateTime dtDOB, bool bInternalChartId, bool bMedSoftChartId)
		{
			// Audits under Client.LoggedUserId. Add uses the six-argument form instead, to pass
			// the requesting user.
			return Insert(strLastName, strFirstName, dtDOB, bInternalChartId, bMedSoftChartId, Client.LoggedUserId);
		}

		/// <summary>
		/// Inserts the Patients row and audits it under the given user. It then creates the 1:1
		/// child rows, so later single-row reads find them. When the flags are set, the new id is
		/// padded to nine digits and used as chart id and/or patient number; for example, 1234
		/// becomes "000001234".
		/// </summary>
		public int Insert(string strLastName, string strFirstName, DateTime dtDOB, bool bInternalChartId, bool bMedSoftChartId, int nUserId)
		{
			// CreateDate comes from the server's NOW(), and DOB is stored as dtDOB.Date, which
			// drops any time of day.
			const string strSQL = "INSERT INTO Patients (LastName, FirstName, DOB, CreateDate) VALUES (?lname, ?fname, ?dob, NOW())";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?lname", strLastName);
			param.Add("?fname", strFirstName);
			param.Add("?dob", dtDOB.Date);

			// Execute returns the new auto-increment id, and every following step uses it.
			int nInsertedId = Client.Execute(strSQL, param);

			// The audit is written before the child rows, so the add is recorded even if a later
			// step throws.
			Client.ClinicalAuditTrail.Insert(nInsertedId, (int)Tables.TablePatients, nInsertedId, (int)Actions.ActionAdd, nUserId, "");

			Client.PatientPersonalInfo.InsertIfNotExits(nInsertedId);
			Client.PatientPresentAddress.InsertIfNotExits(nInsertedId);
			Client.PatientConsent.CreateIfNeeded(nInsertedId);
			Client.PatientEmployerAddress.CreateIfNeeded(nInsertedId);

			// bInternalChartId controls the chart id, and bMedSoftChartId controls the patient
			// number; both use the same nine-digit padded id.
			if (bInternalChartId)
			{
				string strChartId = nInsertedId.ToString("000000000");
				Client.PatientPersonalInfo.UpdateChartId(nInsertedId, strChartId);
			}

			if (bMedSoftChartId)
			{
				string strPatientNumber = nInsertedId.ToString("000000000");
				Client.PatientPersonalInfo.UpdatePatientNumber(nInsertedId, strPatientNumber);
			}

			return nInsertedId;
		}

		/// <summary>
		/// Unlike Insert, this does not create the consent or employer-address rows, and it audits
		/// without an explicit user id.
		/// </summary>
		public int InsertBooker(string strLastName, string strFirstName, DateTime dtDOB, bool bInternalChartId, bool bMedSoftChartId, int bookerId)
		{
			// BookerId is stored in the same INSERT, so GetIdByBookerId can find the patient at
			// once.
			const string strSQL = "INSERT INTO Patients (LastName, FirstName, DOB, CreateDate, BookerId) VALUES (?lname, ?fname, ?dob, NOW(), ?bookerId)";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?lname", strLastName);
			param.Add("?fname", strFirstName);
			param.Add("?dob", dtDOB.Date);
			param.Add("?bookerId", bookerId);

			int nInsertedId = Client.Execute(strSQL, param);

			Client.ClinicalAuditTrail.Insert(nInsertedId, (int)Tables.TablePatients, nInsertedId, (int)Actions.ActionAdd, "");

			Client.PatientPersonalInfo.InsertIfNotExits(nInsertedId);
			Client.PatientPresentAddress.InsertIfNotExits(nInsertedId);

			if (bInternalChartId)
			{
				string strChartId = nInsertedId.ToString("000000000");
				Client.PatientPersonalInfo.UpdateChartId(nInsertedId, strChartId);
			}

			if (bMedSoftChartId)
			{
				string strPatientNumber = nInsertedId.ToString("000000000");
				Client.PatientPersonalInfo.UpdatePatientNumber(nInsertedId, strPatientNumber);
			}

			return nInsertedId;
		}

		public void Update(int nPatientId, string strLastName, string strFirstName, DateTime dtDOB)
		{
			// Always writes all three fields together; DOB loses its time part.
			const string strSQL = "UPDATE Patients SET LastName=?lastname, FirstName=?firstname, DOB=?dob WHERE PatientId=?patientid";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?lastname", strLastName);
			param.Add("?firstname", strFirstName);
			param.Add("?dob", dtDOB.Date);
			param.Add("?patientid", nPatientId);

			Client.Execute(strSQL, param);
		}

		public void UpdateDeathDate(int nPatientId, DateTime dtDeathDate)
		{
			// Only the date part is stored. GetIdsToExportToThirdParty selects patients whose
			// DeathDate year is 1900, and GetByBirthday selects those whose DeathDate is on or
			// before 1900-01-01.
			const string strSQL = "UPDATE Patients SET DeathDate = ?DeathDate WHERE PatientId = ?PatientId";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?DeathDate", dtDeathDate.Date);
			param.Add("?PatientId", nPatientId);

			Client.Execute(strSQL, param);
		}

		public void UpdateDravaRen(int nPatientId)
		{
			// Sets the flag to 1; nothing in this method clears it.
			const string strSQL = "UPDATE Patients SET DravaRen = 1 WHERE PatientId = ?PatientId";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?PatientId", nPatientId);

			Client.Execute(strSQL, param);
		}

		/// <summary>
		/// changed is read from index 1 to 4 (last name, first name, DOB, death date), so the array
		/// needs at least 5 elements. Index 0 is not read.
		/// </summary>
		public void UpdateChanged(int nPatientId, string strLastName, string strFirstName, DateTime dtDOB, DateTime dtDeathDate, bool[] changed)
		{
			string strSQL = "";
			// nCount++ reads the current index and then moves on, so the four tests read indexes
			// 1, 2, 3 and 4 in turn.
			int nCount = 1;

			if (changed[nCount++])
			{
				strSQL += "LastName=?lastname,";
			}
			if (changed[nCount++])
			{
				strSQL += "FirstName=?firstname,";
			}
			if (changed[nCount++])
			{
				strSQL += "DOB=?dob,";
			}
			if (changed[nCount++])
			{
				strSQL += "DeathDate=?DeathDate,";
			}

			// Removes the trailing comma. For example, "LastName=?lastname,DOB=?dob," becomes
			// "LastName=?lastname,DOB=?dob".
			if (strSQL.Length > 0)
			{
				strSQL = strSQL.Substring(0, strSQL.Length - 1);
				strSQL = "UPDATE Patients SET " + strSQL + " WHERE PatientId=?patientid";

				Dictionary<string, object> param = new Dictionary<string, object>();
				param.Add("?patientid", nPatientId);

				// The counter is reset so that the parameters are added for exactly the columns
				// placed in SET.
				nCount = 1;
				if (changed[nCount++])
				{
					param.Add("?lastname", strLastName);
				}
				if (changed[nCount++])
				{
					param.Add("?firstname", strFirstName);
				}
				if (changed[nCount++])
				{
					param.Add("?dob", dtDOB.Date);
				}
				if (changed[nCount++])
				{
					param.Add("?DeathDate", dtDeathDate.Date);
				}

				// Only the flagged columns are written. When no flag is set, the whole block is
				// skipped and no statement runs.
				Client.Execute(strSQL, param);
			}
		}

		/// <summary>
		/// Clearing DeletedUserId brings the patient back into every query that filters on
		/// DeletedUserId=0, and the undelete trigger fires.
		/// </summary>
		public void UpdateUndeleted(int nPatientId)
		{
			const string strSQL = "UPDATE Patients SET DeletedUserId = 0 WHERE PatientId = ?nPatientId";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?nPatientId", nPatientId);

			Client.Execute(strSQL, param);
			// The trigger fires after the update, when the patient is already active again.
			Client.Triggers.PatientUndeleted(nPatientId);
		}

		public void UpdateLastUpdated(int nPatientId)
		{
			// Stamps the server time; Unselect calls this before removing the selection.
			const string strSQL = "UPDATE Patients SET LastUpdated = NOW() WHERE PatientId = ?patientid";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);

			Client.Execute(strSQL, param);
		}

		public void UpdateExternalId(int nPatientId, int nExternalId)
		{
			// Overwrites ExternalId with the given value.
			const string strSQL = "UPDATE Patients SET ExternalId=?externalid WHERE PatientId=?patientid";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);
			param.Add("?externalid", nExternalId);

			Client.Execute(strSQL, param);
		}

		public void UpdateExternalId2(int nPatientId, string nExternalId2)
		{
			// Stores the string value as given in ExternalId2.
			const string strSQL = "UPDATE Patients SET ExternalId2=?externalid2 WHERE PatientId=?patientid";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);
			param.Add("?externalid2", nExternalId2);

			Client.Execute(strSQL, param);
		}

		public void UpdateMxLastModified(int nPatientId)
		{
			// Sets mxlastmodified to the fixed timestamp written in the SQL, whatever its current
			// value.
			const string strSQL = "UPDATE Patients SET mxlastmodified='2000-01-01 00:00:00' WHERE PatientId=?patientid";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);

			Client.Execute(strSQL, param);
		}

		public void UpdateMyJaltaLioId(int nPatientId, int iMyJaltaLioID)
		{
			// Overwrites the link. A value of 0 makes GetMyJaltaLioIdById return -1 and removes
			// the patient from GetWithMyJaltaLioId.
			const string strSQL = "UPDATE Patients SET MyJaltaLioId=?NewID WHERE PatientId=?patientid";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);
			param.Add("?NewID", iMyJaltaLioID);

			Client.Execute(strSQL, param);
		}

		public void UpdateAlertById(int nPatientId, int nCheck)
		{
			// nCheck is stored as given; GetPatientAlertById reads any nonzero value as true.
			const string strSQL = "Update Patients Set PatientAlert = ?nCheck Where PatientId = ?nPatient";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?nPatient", nPatientId);
			param.Add("?nCheck", nCheck);

			Client.Execute(strSQL, param);
		}


		/// <summary>
		/// Blocks a merge only when both patients have active memberships. Result=false carries the
		/// message for the user.
		/// </summary>
		public DataRow GetPatientsMergeValidations(int nFromPatientId, int nToPatientId)
		{
			bool bResult = true;
			string strMessage = "";

			//VALIDACION DE MEMBRE SHIPS ACTIVAS
			bool bFromMembeshipWithStatusActive = Client.PatientMembershipPlans.AreThereActiveByPatientId(nFromPatientId);
			bool bToMembeshipWithStatusActive = Client.PatientMembershipPlans.AreThereActiveByPatientId(nToPatientId);

			if (bFromMembeshipWithStatusActive && bToMembeshipWithStatusActive)
			{
				bResult = false;
				strMessage = "Both patients have active memberships. Please cancel the memberships for the patient you are not keeping.";
			}

			//CREATE DATAROW
			return new { Result = bResult, Message = strMessage }.ToDataRow("Result");
		}

		/// <summary>
		/// Moves every child record from the source patient to the target in one multi-statement
		/// batch. The target keeps the larger BookerId, and the source's BookerId is cleared so the
		/// booker id no longer maps to both.
		/// </summary>
		public void UpdateMergePatient(int nFromPatientId, int nToPatientId, DateTime jaltaLioClockDateTime)
		{
			// GetBookerIdById goes through GetByPatientId, so a patient without a personal-info
			// row counts as booker id 0.
			int nFromBookerId = GetBookerIdById(nFromPatientId);
			int nToBookerId = GetBookerIdById(nToPatientId);
			// For example, source 0 and target 57 give 57, and source 12 and target 0 give 12.
			int nBookerId = Math.Max(nFromBookerId, nToBookerId);

			// The two formatted values are inlined: {0} is the clinic-clock timestamp set as
			// LastUpdatedDate on the moved appointments, and {1} is its date, used as LockedDate
			// on moved bills that are locked. The medication GUIDs on the source are cleared
			// before the medications are moved.
			string strSQL = string.Format(@"
                                        UPDATE clinicalmedications SET Guid = '', PrescriptionGUID = '', OriginalPrescriptionGUID = '' WHERE PatientId = ?nFromPatientId;
                                        UPDATE clinicalallergies SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalchiefcomplaints SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicaldiagnoses SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicaldocuments SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalfacials SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalfamilyhistory SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalhospitalizations SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalimmunizations SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalimplants SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalinjectablelots SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalinjectables SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalinjectionsites SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicallasertreatmentareas SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicallasertreatments SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicallipomeasurements SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalmassages SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalmedications SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalmicroderms SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalotherproviders SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalpeels SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalproblems SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalprocedures SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalproducts SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalsurgeries SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicaltefillvolumerecords SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicaltissueexpanders SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalvitalsigns SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE clinicalwaxings SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE giftcards SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE labresults SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE orders SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patientappointments SET PatientId=?nToPatientId, LastUpdatedDate='{0}' WHERE PatientId=?nFromPatientId;
                                        UPDATE patientawardpoints SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patientbills SET PatientId=?nToPatientId, LockedDate = IF(Locked, '{1}', LockedDate) WHERE PatientId=?nFromPatientId;
                                        UPDATE patientcharges SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patientcommunications SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patientencounternotes SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patientfamily SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patienthandouts SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patientnotes SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patientprecertifications SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patientprintouts SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patientreferrals SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patienttreatmentplans SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE PatientTreatmentPlans SET RefSourceObjId =?nToPatientId WHERE ReferralSourceId IN (SELECT RefSource.RefSourceId FROM RefSource WHERE RefSource.RefSourceType = 1) AND RefSourceObjId = ?nFromPatientId;
                                        UPDATE PatientTreatmentPlans SET RefSourceObjId2 =?nToPatientId WHERE ReferralSourceId2 IN (SELECT RefSource.RefSourceId FROM RefSource WHERE RefSource.RefSourceType = 1) AND RefSourceObjId2 = ?nFromPatientId;
                                        UPDATE PatientTreatmentPlans SET RefSourceObjId3 =?nToPatientId WHERE ReferralSourceId3 IN (SELECT RefSource.RefSourceId FROM RefSource WHERE RefSource.RefSourceType = 1) AND RefSourceObjId3 = ?nFromPatientId;
                                        UPDATE patienttreatmentplans SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patienttreatmentstagelog SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE prescriptions SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE releaseccrs SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE releasehistory SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE tasks SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE PatientCreditDetail SET PatientId=?nToPatientId WHERE PatientId=?nFromPatientId;
                                        UPDATE patients SET BookerId=?nBookerId WHERE PatientId=?nToPatientId;
                                        UPDATE patients SET BookerId=0 WHERE PatientId=?nFromPatientId;
                                    ", jaltaLioClockDateTime.ToString("yyyy-MM-dd HH:mm:ss"), jaltaLioClockDateTime.Date.ToString("yyyy-MM-dd"));

			// Besides moving PatientId table by table, the batch repoints other patients'
			// treatment plans whose referral source has RefSourceType 1 and names the source
			// patient in RefSourceObjId, RefSourceObjId2 or RefSourceObjId3. Apart from BookerId,
			// the batch leaves the source patient's Patients row untouched.
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?nFromPatientId", nFromPatientId);
			param.Add("?nToPatientId", nToPatientId);
			param.Add("?nBookerId", nBookerId);

			// Names are read before the batch runs, so the audit text describes both patients.
			string strToLastName = "";
			string strToFirstName = "";
			// GetById includes deleted patients, so the names are found even for a soft-deleted
			// patient.
			DataRow drTo = GetById(nToPatientId);
			if (drTo != null)
			{
				strToLastName = Convert.ToString(drTo["lastname"]);
				strToFirstName = Convert.ToString(drTo["firstname"]);
			}

			string strFromLastName = "";
			string strFromFirstName = "";
			DataRow drFrom = GetById(nFromPatientId);
			if (drFrom != null)
			{
				strFromLastName = Convert.ToString(drFrom["lastname"]);
				strFromFirstName = Convert.ToString(drFrom["firstname"]);
			}

			Client.ClinicalAuditTrail.Insert(nFromPatientId, (int)Tables.TablePatients, nFromPatientId, (int)Actions.ActionEdit,
							"The patient '" +
								strFromFirstName + " " + strFromLastName +
								"' was merged with '" +
								strToFirstName + " " + strToLastName + "'");

			// Runs after the audit insert, so the merge is recorded before any data moves.
			Client.Execute(strSQL, param);

			// Merge patients messages
			Client.SmsMessages.MergePatientMessages(nFromPatientId, nToPatientId);

			// Send rx merge signal
			if (Client.PNServices.HasRxPhoto())
			{
				Client.RXIntegrationWebhookSignal.SendRxMergeSignal(nFromPatientId, nToPatientId);
			}
		}

		/// <summary>
		/// Uses the same changed-array layout as UpdateChanged, indexes 1 to 4. The audit entries
		/// compare the old and new values themselves, so they are written even when the matching
		/// changed flag is false.
		/// </summary>
		public void UpdateNamesAndDates(int nPatientId, string strLastName, string strFirstName, DateTime dtDOB, DateTime dtDeathDate, bool[] changed, bool bAddClinicalAuditTrail = false, string strOldLastName = null, string strOldFirstName = null, DateTime? dtOldDOB = null)
		{
			string strSQL = "";
			int nCount = 1;

			if (changed[nCount++])
			{
				strSQL += "LastName=?lastname,";
			}
			if (changed[nCount++])
			{
				strSQL += "FirstName=?firstname,";
			}
			if (changed[nCount++])
			{
				strSQL += "DOB=?dob,";
			}
			if (changed[nCount++])
			{
				strSQL += "DeathDate=?DeathDate,";
			}

			if (strSQL.Length > 0)
			{
				strSQL = strSQL.Substring(0, strSQL.Length - 1);
				strSQL = "UPDATE Patients SET " + strSQL + " WHERE PatientId=?patientid";

				Dictionary<string, object> param = new Dictionary<string, object>();

				nCount = 1;
				if (changed[nCount++])
				{
					param.Add("?lastname", strLastName);
				}
				if (changed[nCount++])
				{
					param.Add("?firstname", strFirstName);
				}
				if (changed[nCount++])
				{
					param.Add("?dob", dtDOB.Date);
				}
				if (changed[nCount++])
				{
					param.Add("?DeathDate", dtDeathDate.Date);
				}
				// ?patientid is added last, after the parameters for the flagged columns.
				param.Add("?patientid", nPatientId);

				Client.Execute(strSQL, param);
			}


			if (bAddClinicalAuditTrail)
			{
				// An old value of null skips the audit for that field.
				if (strOldLastName != null && strOldLastName.CompareTo(strLastName) != 0)
				{
					// Each audit message quotes the old and the new value, for example "Last Name
					// changed from 'Le' to 'Lee'".
					Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatients, nPatientId, (int)Actions.ActionEdit,
									"Last Name changed from '" +
									strOldLastName +
									"' to '" +
									strLastName + "'");
				}

				if (strOldFirstName != null && strOldFirstName.CompareTo(strFirstName) != 0)
				{
					Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatients, nPatientId, (int)Actions.ActionEdit,
									"First Name changed from '" +
									strOldFirstName +
									"' to '" +
									strFirstName + "'");
				}

				if (dtOldDOB != null)
				{
					// dtOldDOB.Value is compared as a full DateTime. Both dates are printed with
					// ToShortDateString, whose format follows the current culture.
					if (dtOldDOB.Value.CompareTo(dtDOB) != 0)
					{
						Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatients, nPatientId, (int)Actions.ActionEdit,
										"Date of Birth changed from '" +
										dtOldDOB.Value.ToShortDateString() +
										"' to '" +
										dtDOB.ToShortDateString() + "'");
					}
				}
			}
		}

		/// <summary>
		/// This is a soft delete: the row is kept, stamped with the deleting user and the time.
		/// DeletedUserId &lt;&gt; 0 marks a deleted patient throughout this class.
		/// </summary>
		public void Delete(int nPatientId)
		{
			const string strSQL = "UPDATE Patients SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE PatientId = ?patientid";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);
			// DeletedUserId is set to Client.LoggedUserId, and DeletedDate to the server's NOW().
			param.Add("?userid", Client.LoggedUserId);

			Client.Execute(strSQL, param);
			// The delete trigger fires before the audit entry is written.
			Client.Triggers.PatientDeleted(nPatientId);
			Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatients, nPatientId, (int)Actions.ActionDelete, "");
		}

		/// <summary>
		/// When the exclusion list is empty, 0 is added to it (this changes the caller's list), so
		/// NOT IN never receives an empty set.
		/// </summary>
		public DataSet GetByFullName(string strFullName, List<int> lstPatientIdsToExclude, int nStartIndex, int nLimit)
		{
			if (lstPatientIdsToExclude.Count <= 0)
			{
				lstPatientIdsToExclude.Add(0);
			}

			// For "Ann Marie Lee" the ranking word is "Ann"; a name without spaces is used whole.
			// A leading space makes the first element empty, so the ranking pattern becomes "%%"
			// and every row gets priority 1.
			string strFirstName = strFullName;

			// The first word of the full name is used to rank rows whose first name contains it
			// above the rest.
			if (strFirstName.Contains(" "))
			{
				var arrFullName = strFirstName.Split(' ');
				strFirstName = arrFullName[0];
			}

			// The full-name filter looks for "First Last" anywhere, so the caller's words must
			// come in that order: "Ann Lee" matches, "Lee Ann" does not. An empty Sex is shown as
			// 'F'. LIMIT ?StartIndex, ?Limit means offset then count, so 20 and 10 return rows 21
			// to 30.
			const string strSQL = @"
                        SELECT
                          Pat.PatientId AS PatientId,
                          Pat.FirstName AS PatientFirstName,
                          Pat.LastName AS PatientLastName,
                          CONCAT(Pat.FirstName, ' ', Pat.LastName) AS PatientFullName,
                          Pat.dob AS PatientDob,
                          TIMESTAMPDIFF(YEAR, Pat.dob, CURDATE()) AS PatientAge,
                          IFNULL(Pp.StorageId, 0) AS PatientPhotoStorageId,
                          IF(Ppi.Sex = '', 'F', Ppi.Sex) AS PatientSex,
                          Ppi.Transgender AS PatientTransgender,
                          IFNULL(Ppa.Cell, '') AS PatientCellPhone,
                          IFNULL(Ppa.HomePhone, '') AS PatientHomePhone,
                          IFNULL(Ppi.Email, '') AS PatientEmail,
                          IFNULL(PatRefSource.Label, '') AS PatientReferralSource,
                          IF(Pat.FirstName LIKE ?FirstElementInFullName, 1, 2) AS SortPriority
                        FROM Patients AS Pat
                        INNER JOIN PatientPersonalInfo AS Ppi ON(Ppi.PatientId = Pat.PatientId)
                        LEFT JOIN PatientPresentAddress AS Ppa ON(Ppa.PatientId = Pat.PatientId)
                        LEFT JOIN PatientPhotos AS Pp ON(Pp.PatientId = Pat.PatientId)
                        LEFT JOIN RefSource AS PatRefSource ON(PatRefSource.RefSourceId = Ppi.RefSourceID)
                        WHERE Pat.DeletedUserId = 0
                          AND CONCAT(Pat.FirstName, ' ', Pat.LastName) LIKE ?FullName
                          AND Pat.PatientId NOT IN(??PatientIdsToExclude)
                        ORDER BY SortPriority, PatientFullName
                        LIMIT ?StartIndex, ?Limit";

			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"?FirstElementInFullName", "%" + strFirstName + "%"},
				{"?FullName", "%" + strFullName + "%"},
				{"??PatientIdsToExclude", lstPatientIdsToExclude},
				{"?StartIndex", nStartIndex},
				{"?Limit", nLimit}
			};

			return Client.GetDataSet(strSQL, param);
		}

		/// <summary>
		/// With bThreeMatchCriteria, each comparison counts as 1 when true and 0 when false, so the
		/// filter keeps rows where exactly three of the four fields match. UnmatchedField names the
		/// one that differs.
		/// </summary>
		public DataSet GetByMatchCriteria(string strFirstName, string strLastName, DateTime dtDateOfBirth, string strEmail, bool bThreeMatchCriteria = false, bool bEmailDOBCriteria = false, bool bWithOutMyJaltaLioId = false)
		{
			string strSQL = "";

			// The flags are checked in order and the first true one wins, so bThreeMatchCriteria
			// takes precedence over the other two.
			if (bThreeMatchCriteria)
			{
				// In MySQL each (a = b) is 1 or 0, and a NULL on either side makes the sum NULL,
				// so that row is not returned. The CASE reports the first unmatched field in the
				// order first name, last name, DOB, email; with exactly three matches, only one
				// field can differ.
				strSQL = @"
                SELECT Patients.PatientId, Patients.MyJaltaLioId,
                    CASE WHEN (Patients.FirstName = ?FirstName) = 0 THEN 'FirstName'
                         WHEN (Patients.LastName = ?LastName) = 0 THEN 'LastName'
                         WHEN (Patients.DOB = ?DOB) = 0 THEN 'DOB'
                         WHEN (PatientPersonalInfo.Email = ?Email) = 0 THEN 'Email'
                    END As UnmatchedField
                FROM Patients
                  INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                WHERE Patients.DeletedUserId = 0 AND
                      (Patients.FirstName = ?FirstName) +
                      (Patients.LastName = ?LastName) +
                      (Patients.DOB = ?DOB) +
                      (PatientPersonalInfo.Email = ?Email) = 3;";
			}
			else if (bEmailDOBCriteria)
			{
				// Matches the same DOB and email under a different first and last name.
				strSQL = @"
                SELECT Patients.PatientId
                FROM Patients
                  INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                WHERE Patients.DeletedUserId = 0 AND
                    Patients.FirstName != ?FirstName AND
                    Patients.LastName != ?LastName AND
                    Patients.DOB = ?DOB AND
                    PatientPersonalInfo.Email = ?Email;";
			}
			else if (bWithOutMyJaltaLioId)
			{
				strSQL = @"
                SELECT Patients.PatientId 
                FROM Patients
                    INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                WHERE Patients.FirstName = ?FirstName 
                    AND Patients.LastName = ?LastName 
                    AND Patients.DOB = ?DOB 
                    AND PatientPersonalInfo.Email = ?Email 
                    AND Patients.MyJaltaLioId = 0
                    AND Patients.DeletedUserId = 0;";
			}
			else
			{
				// With no flag set, all four fields must match exactly, and MyJaltaLioId is
				// returned with the id.
				strSQL = @"
                SELECT Patients.PatientId, Patients.MyJaltaLioId
                FROM Patients
                    INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                WHERE Patients.FirstName = ?FirstName 
                    AND Patients.LastName = ?LastName 
                    AND Patients.DOB = ?DOB 
                    AND PatientPersonalInfo.Email = ?Email 
                    AND Patients.DeletedUserId = 0;";
			}

			// All four values are bound in every branch. DOB is passed unchanged, so any time part
			// takes part in the equality.
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"?FirstName", strFirstName},
				{"?LastName", strLastName},
				{"?DOB", dtDateOfBirth},
				{"?Email", strEmail}
			};

			return Client.GetDataSet(strSQL, param);
		}

		public DataSet GetPatientByCellPhoneNumber(string cellPhoneNumber)
		{
			// Exact match on the stored cell text, active patients only. The INNER JOIN requires a
			// present-address row, and Zip is not wrapped in IFNULL.
			string strSQL = @"
                SELECT Patients.PatientId, Patients.FirstName, Patients.LastName, IFNULL(PatientPersonalInfo.Email,'') Email, PatientPresentAddress.Zip
                FROM Patients
                  INNER JOIN PatientPresentAddress ON (Patients.PatientId = PatientPresentAddress.PatientId)
                  LEFT JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                WHERE Patients.DeletedUserId = 0 AND
                    PatientPresentAddress.Cell = ?CellPhoneNumber;";

			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"?CellPhoneNumber", cellPhoneNumber}
			};

			return Client.GetDataSet(strSQL, param);
		}

		public DataTable GetPatientForOnlineBooking(string cellPhoneNumber, string lastName, DateTime DOB)
		{
			// DATE() on both sides ignores any time part of the DOB. Cell and last name must match
			// exactly.
			string sql = @"
                SELECT Patients.PatientId
                FROM Patients
                  INNER JOIN PatientPresentAddress ON (Patients.PatientId = PatientPresentAddress.PatientId)
                WHERE Patients.DeletedUserId = 0 AND
                    PatientPresentAddress.Cell = ?CellPhoneNumber AND
                    Patients.LastName = ?LastName AND
                    DATE(Patients.DOB) = DATE(?DOB);";

			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"?CellPhoneNumber", cellPhoneNumber},
				{"?LastName", lastName},
				{"?DOB", DOB}
			};

			return Client.GetDataTable(sql, param);
		}

		public DataSet GetCommunicationCounts(int nPatientId, bool bShowAllSecureMessages)
		{
			string strSecureMessageUserSQL = "";
			// Unless all messages are shown, the secure-message count is limited to the logged
			// user. ?UserId is bound either way.
			if (!bShowAllSecureMessages)
			{
				strSecureMessageUserSQL = " AND PatientSecureMessages.UserId = ?UserId ";
			}

			// Returns one row of counts. The ORDER BY clauses inside the COUNT subqueries do not
			// change a count. The appointment count has no DeletedUserId condition, so deleted
			// appointments are counted too.
			string strSQL = @"
                SELECT
                    IFNULL((SELECT COUNT(*) FROM PatientAppointments WHERE PatientId=?patientid ORDER BY ApptDate Desc), 0) AS PatientAppointments,
                    IFNULL((SELECT COUNT(*) FROM Tasks WHERE Tasks.PatientId=?patientid AND Tasks.DeletedUserId=0 ORDER BY Tasks.DeadLine Desc), 0) AS Tasks,
                    IFNULL((SELECT COUNT(*) FROM ClinicalOtherProviders, ReferringDoctors WHERE ClinicalOtherProviders.PatientId=?patientid AND ClinicalOtherProviders.DeletedUserId=0 AND ReferringDoctors.ReferringDoctorId=ClinicalOtherProviders.ReferringDoctorId ORDER BY ReferringDoctors.Name), 0) AS ClinicalOtherProviders,
                    IFNULL((SELECT COUNT(*) FROM (PatientPrintOuts) LEFT JOIN DocumentTemplates ON DocumentTemplates.DocumentTemplateId=PatientPrintOuts.DocumentTemplateId LEFT JOIN MedicationProducts ON MedicationProducts.PNProductId=PatientPrintOuts.RelatedObjectId WHERE PatientPrintOuts.PatientId=?patientid ORDER BY PatientPrintOuts.PrintDateTime Desc, DocumentTemplates.TemplateName), 0) AS PatientPrintOuts,
                    IFNULL((SELECT COUNT(*) FROM PatientHandouts WHERE PatientHandouts.PatientId=?patientid AND PatientHandouts.DeletedUserId=0 ORDER BY PatientHandouts.EntryDate Desc), 0) AS PatientHandouts,
                    IFNULL((SELECT COUNT(*) FROM PatientNotes WHERE PatientNotes.PatientId=?patientid AND PatientNotes.DeletedUserId=0 ORDER BY PatientNotes.NoteDate Desc), 0) AS PatientNotes,
                    IFNULL((SELECT COUNT(*) FROM patientprecertifications WHERE patientid=?patientid AND deleteduserid = 0), 0) AS patientprecertifications,
                    IFNULL((SELECT COUNT(*) FROM PatientCommunications WHERE PatientCommunications.PatientId=?patientid AND PatientCommunications.DeletedUserId=0 ORDER BY PatientCommunications.CommunicationDate Desc), 0) AS PatientCommunications,
                    IFNULL((SELECT COUNT(*) FROM (PatientTreatmentPlans, TreatmentPlans) LEFT JOIN TreatmentStage ON TreatmentStage.TreatmentStageId=PatientTreatmentPlans.TreatmentStageId WHERE PatientTreatmentPlans.PatientId=?patientid AND PatientTreatmentPlans.DeletedUserId=0 AND TreatmentPlans.TreatmentPlanId=PatientTreatmentPlans.TreatmentPlanId ORDER BY PatientTreatmentPlans.EntryDate Desc, TreatmentPlans.Name), 0) AS PatientTreatmentPlans,
                    IFNULL((SELECT COUNT(*) FROM PatientProceduresOfInterest2 INNER JOIN ProcedureCategories ON (PatientProceduresOfInterest2.ProcedureCategoryId = ProcedureCategories.ProcedureCategoryId) WHERE PatientProceduresOfInterest2.PatientId = ?patientid AND ProcedureCategories.Disabled = 0 AND ProcedureCategories.ProcedureOfInterest = 1), 0) AS ProceduresOfInterest,
                    IFNULL((SELECT COUNT(*) FROM ClinicalProcedures WHERE ClinicalProcedures.PatientId=?patientid AND ClinicalProcedures.DeletedUserId=0 ORDER BY ClinicalProcedures.EntryDate Desc), 0) AS ClinicalProcedures,
                    IFNULL((SELECT COUNT(*) FROM ClinicalSurgeries WHERE ClinicalSurgeries.PatientId=?patientid AND ClinicalSurgeries.DeletedUserId=0 ORDER BY ClinicalSurgeries.SurgeryDate Desc, ClinicalSurgeries.Reason), 0) AS ClinicalSurgeries,
                    IFNULL((SELECT COUNT(*) FROM PatientSecureMessages WHERE PatientSecureMessages.PatientId = ?patientid " + strSecureMessageUserSQL + " ), 0) AS SecureMessages; ";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);
			param.Add("?UserId", Client.LoggedUserId);

			return Client.GetDataSet(strSQL, param);
		}

		public DataSet GetClinicalInformationCounts(int nPatientId)
		{
			// Returns one row with a count for each clinical section. ClinicalMedAvoid and
			// ClinicalPathology are constant 0 columns. ClinicalFacials1 and ClinicalFacials2
			// count facials and microderms, and ClinicalPeels1 and ClinicalPeels2 count peels and
			// waxings. Allergies count only active rows.
			string strSQL = @"
                SELECT
                    IFNULL((SELECT COUNT(*) FROM ClinicalChiefComplaints WHERE PatientId=?patientid AND ClinicalChiefComplaints.DeletedUserId=0), 0) AS ClinicalChiefComplaints,
                    IFNULL((SELECT COUNT(*) FROM ClinicalVitalSigns WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalVitalSigns,
                    IFNULL((SELECT COUNT(*) FROM ClinicalAllergies WHERE PatientId=?patientid AND DeletedUserId=0 AND Active=1), 0) AS ClinicalAllergies,
                    0 AS ClinicalMedAvoid,
                    IFNULL((SELECT COUNT(*) FROM ClinicalMedications WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalMedications,
                    IFNULL((SELECT COUNT(*) FROM ClinicalTissueExpanders WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalTissueExpanders,
                    IFNULL((SELECT COUNT(*) FROM ClinicalLipoMeasurements WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalLipoMeasurements,
                    IFNULL((SELECT COUNT(*) FROM ClinicalDiagnoses WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalDiagnoses,
                    IFNULL((SELECT COUNT(*) FROM ClinicalProcedures WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalProcedures,
                    IFNULL((SELECT COUNT(*) FROM ClinicalInjectables WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalInjectables,
                    IFNULL((SELECT COUNT(*) FROM ClinicalLaserTreatments WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalLaserTreatments,
                    IFNULL((SELECT COUNT(*) FROM ClinicalProblems WHERE PatientId=?patientid AND ClinicalProblems.DeletedUserId=0), 0) AS ClinicalProblems,
                    IFNULL((SELECT COUNT(*) FROM ClinicalImplants WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalImplants,
                    IFNULL((SELECT COUNT(*) FROM ClinicalMassages WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalMassages,
                    IFNULL((SELECT COUNT(*) FROM ClinicalFacials WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalFacials1,
                    IFNULL((SELECT COUNT(*) FROM ClinicalMicroderms WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalFacials2,
                    IFNULL((SELECT COUNT(*) FROM ClinicalPeels WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalPeels1,
                    IFNULL((SELECT COUNT(*) FROM ClinicalWaxings WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalPeels2,
                    IFNULL((SELECT COUNT(*) FROM ClinicalSurgeries WHERE PatientId=?patientid AND DeletedUserId=0), 0) AS ClinicalSurgeries,
                    IFNULL((SELECT COUNT(*) FROM (Products, ClinicalProducts) LEFT JOIN Recipients ON Recipients.RecipientID=Products.ManufacturerId AND Recipients.Manufacturer = 1 WHERE ClinicalProducts.PatientID=?patientid AND ClinicalProducts.DeletedUserId=0 AND Products.ProductID=ClinicalProducts.ProductID AND Products.ProductType<>3), 0) AS ClinicalProducts,
                    IFNULL((SELECT COUNT(*) FROM clinicalhospitalizations WHERE patientid=?patientid AND deleteduserid=0), 0) AS clinicalhospitalizations,
                    IFNULL((SELECT COUNT(*) FROM clinicalimmunizations WHERE patientid=?patientid AND deleteduserid=0), 0) AS clinicalimmunizations,
                    IFNULL((SELECT COUNT(*) FROM clinicalfamilyhistory WHERE patientid=?patientid AND deleteduserid=0), 0) AS clinicalfamilyhistory, 
                    IFNULL((SELECT COUNT(*) FROM clinicalpastsurgeries WHERE patientid=?patientid AND deleteduserid=0), 0) AS clinicalpastsurgeries,
                    0 AS ClinicalPathology,
                    IFNULL((SELECT COUNT(*) FROM ClinicalSocialHistory WHERE patientid=?patientid AND deleteduserid=0), 0) AS ClinicalSocialHistory,
                    IFNULL((SELECT COUNT(*) FROM clinicalcareplans WHERE Deleted = 0 AND PatientId=?PatientId ), 0) AS ClinicalCarePlans,
                    IFNULL((SELECT COUNT(*) FROM clinicalcareteam WHERE Deleted = 0 AND PatientId=?PatientId ), 0) AS ClinicalCareTeam,
                    IFNULL((SELECT COUNT(*) FROM clinicalinstructions WHERE Deleted = 0 AND PatientId=?PatientId ), 0) AS ClinicalInstructions,
                    IFNULL((SELECT COUNT(*) FROM clinicaldiagtestspending WHERE Deleted = 0 AND PatientId=?PatientId ), 0) AS ClinicalDiagtestSpending,
                    IFNULL((SELECT COUNT(*) FROM clinicalfuturescheduledtests WHERE Deleted = 0 AND PatientId=?PatientId ), 0) AS ClinicalFutureScheduledTests,
                    IFNULL((SELECT COUNT(*) FROM clinicalreferralsotherproviders WHERE Deleted = 0 AND PatientId=?PatientId ), 0) AS ClinicalReferralsOtherProviders,
                    IFNULL((SELECT COUNT(*) FROM clinicalcognitivefunctioningstatus WHERE Deleted = 0 AND PatientId=?PatientId ), 0) AS ClinicalCognitiveFunctionngStatus,
                    IFNULL((SELECT COUNT(*) FROM ClinicalVitaminsSupplements WHERE patientid=?patientid AND deleteduserid=0), 0) AS ClinicalVitaminsSupplements
                ";

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("?patientid", nPatientId);

			return Client.GetDataSet(strSQL, param);
		}

		public int GetBookerIdById(int nPatientId)
		{
			// Returns 0 when GetByPatientId finds no row. UpdateMergePatient takes the larger of
			// two such values.
			DataRow dr = GetByPatientId(nPatientId);
			if (dr != null)
			{
				return Convert.ToInt32(dr["BookerId"]);
			}

			return 0;
		}

		/// <summary>
		/// Selects living, consenting email-marketing patients whose birthday falls on the given
		/// day and month, with a real DOB (year after 1900). Patients already sent an email for
		/// that year are skipped.
		/// </summary>
		public DataSet GetByBirthday(DateTime dtBirthdayDate)
		{
			// Consent requires both Email and EmailMarketing to be set. A leap-day DOB matches
			// only when the given date is itself a leap day, since DAY and MONTH must both match.
			// The NOT IN subquery is correlated on the patient and on the year of the given date.
			string strSQL = @"SELECT
                            pt.PatientId AS PatientId,
                            pt.Lastname AS PatientLastname,
                            pt.Firstname AS PatientFirstname,
                            pt.Dob AS PatientDob,
                            ppi.Sex AS PatientSex,
                            ppi.Email AS PatientEmail
                        FROM
                            Patients AS pt
                            INNER JOIN PatientPersonalInfo AS ppi ON ppi.PatientId = pt.PatientId
                            INNER JOIN PatientConsent AS pc ON pc.PatientId = pt.PatientId
                        WHERE
                            pt.DeletedUserId = 0 
                            AND DATE(pt.DeathDate) <= DATE('1900-01-01') 
                            AND YEAR(pt.Dob) > 1900 
                            AND ppi.Email != '' 
                            AND pc.Email = 1 
                            AND pc.EmailMarketing = 1 
                            AND (DAY(pt.Dob) = DAY(?BirthdayDate) AND MONTH(pt.Dob) = MONTH(?BirthdayDate))
                            AND pt.PatientId NOT IN (SELECT PatientId FROM BirthdayEmailsSent WHERE BirthdayEmailsSent.PatientId = pt.PatientId AND BirthdayYear = YEAR(?BirthdayDate))";

			Dictionary<string, object> param = new Dictionary<string, object>();
			// Only the date part is bound; DAY, MONTH and YEAR read it.
			param.Add("?BirthdayDate", dtBirthdayDate.Date);

			return Client.GetDataSet(strSQL, param);
		}

		/// <summary>
		/// Each flag adds its tables independently. Select passes all of them as true, and it needs
		/// PatientPersonalInfo, which comes from bContactInfo.
		/// </summary>
		public DataSet GetDataForMainWindowIcons(int nPatientId, int communicationTypeIdAlert, int communicationTypeIdSevereAlert, bool bAwardPointsForInsuranceInvoices,
			bool bMedications, bool bSurgery, bool bAllergies, bool bWarning, bool bContactInfo, bool bInsurance, bool bBalanceDues)
		{
			DataSet ds = new DataSet();

			if (bInsurance)
			{
				// The primary default insurance id is looked up first, and then that single record
				// is read.
				int nPatientInsuranceId = Client.PatientInsurance.GetPrimaryDefautlIdByPatientId(nPatientId);
				ds.AddDataTables(Client.PatientInsurance.GetById(nPatientInsuranceId), "PatientInsurance");
			}
			if (bContactInfo)
			{
				ds.AddDataTables(Client.Patients.GetContactInformation(nPatientId),
								 "Patients",
								 "PatientPersonalInfo",
								 "PatientPresentAddress",
								 "PatientEmployerAddress",
								 "PatientConsent");
				// Client.ReadOnly is set back to true after the contact read, which can insert
				// missing rows, and again after the balance reads.
				Client.ReadOnly = true;
			}
			if (bBalanceDues)
			{
				ds.AddDataTables(Client.Patients.GetBalancesInfoByPatientId(nPatientId), "BalancesInfo");
				ds.AddDataTables(Client.PatientBills.GetPatientBalancesByPatientId(nPatientId, false, bAwardPointsForInsuranceInvoices), "AllBalances");
				Client.ReadOnly = true;
			}
			if (bWarning)
			{
				ds.AddDataTables(Client.PatientNotes.GetDataRowHasWarning(nPatientId, communicationTypeIdAlert, communicationTypeIdSevereAlert), "PatientNotesHasWarning");
				ds.AddDataTables(Client.PatientCommunications.GetDataRowHasWarning(nPatientId, communicationTypeIdAlert, communicationTypeIdSevereAlert), "PatientCommunicationsHasWarning");
			}
			if (bMedications)
			{
				ds.AddDataTables(Client.ClinicalMedications.GetDataRowCurrentCountByPatientId(nPatientId), "ClinicalMedications");
			}
			if (bAllergies)
			{
				ds.AddDataTables(Client.ClinicalAllergies.GetAllergyByPatient(nPatientId), "ClinicalAllergies");
			}
			if (bSurgery)
			{
				// Only the latest surgery is read, through the patient's last surgery id.
				int nClinicalSurgeryId = Client.ClinicalSurgeries.GetLastIdByPatientId(nPatientId);
				ds.AddDataTables(Client.ClinicalSurgeries.GetById(nClinicalSurgeryId), "ClinicalSurgeries");
			}

			return ds;
		}

		/// <summary>
		/// Updating LastUpdated lets the mobile app pick up the patient when MyJaltaLioId is not
		/// zero, as the inline comment states. The selection record for this system is then
		/// removed.
		/// </summary>
		public void Unselect(int nPatientId, string strSystem)
		{
			// Se actualiza el campo LastUpdated del paciente, esto hara que pueda ser actualizado desde la app movil siempre y cuando tenga el campo MyJaltaLioId distinto a cero.
			Client.Patients.UpdateLastUpdated(nPatientId);
			// Delete receives only strSystem, not the patient id.
			Client.PatientSelected.Delete(strSystem);
		}

		/// <summary>
		/// Builds a label row. Label1 holds the name, optional nickname, DOB, optional patient
		/// number and text-page details. Label2 holds email, preferred contact method and phones.
		/// It also returns cell, carrier and text-page flags.
		/// </summary>
		public DataRow GetForLabelById(int nPatientId, bool bIncludeLabelPatientInfoText2 = false,
													bool bShowConsentContactNumbers = false,
													bool bIncludePatientNumber = false, string strCulturePhoneFormat = "",
													bool bIncludeTextPageAvailable = false,
													bool bIncludeTextPageInfo = false)
		{
			string strName1 = "";
			string strDOB = "";
			string strNickName = "";
			string strPatientNumber = "";
			string strLabel1 = "";
			string strLabel2 = "";
			// GetById with false excludes deleted patients, so for a deleted patient the name and
			// DOB stay empty while the rest of the label is still built.
			DataRow dr = GetById(nPatientId, false);
			if (dr != null)
			{
				strName1 = string.Format("{0}, {1}", Convert.ToString(dr["LastName"]), Convert.ToString(dr["FirstName"]));

				DateTime dob = Convert.ToDateTime(dr["DOB"]);
				// Removes the weekday from the long date. For example, "Monday, March 3, 1980"
				// becomes "March 3, 1980".
				strDOB = dob.ToLongDateString().Replace(dob.DayOfWeek.ToString() + ", ", "");
			}

			DataRow dr2 = Client.PatientPersonalInfo.GetFieldsForPatientLabelByPatientId(nPatientId);
			if (dr2 != null)
			{
				strNickName = Convert.ToString(dr2["NickName"]);
				strPatientNumber = Convert.ToString(dr2["PatientNumber"]);
			}

			// For example, Label1 reads "Lee, Ann "Annie"" followed by a newline and the DOB.
			if (strNickName == null || strNickName.Length == 0)
			{
				strLabel1 = strName1 + "\n" + strDOB;

			}
			else
			{
				strLabel1 = strName1 + " \"" + strNickName + "\"\n" + strDOB;
			}
			if (bIncludePatientNumber && strPatientNumber != null && strPatientNumber.Length > 0)
			{
				strLabel1 = strLabel1 + "\n" + strPatientNumber;
			}

			//Se agregan campos y/o se cargan campos Personal Info 2 con Consent correspondientes.
			if (bIncludeLabelPatientInfoText2)
			{
				bool bHome = false;
				bool bCell = false;
				bool bWork = false;
				// The best-time ids stay -1 when consent filtering is off or there is no consent
				// row. A null label from GetLabelById is turned into empty text below.
				int nWorkBestTimeId = -1;
				int nCellBestTimeId = -1;
				int nHomeBestTimeId = -1;

				string strEmail = "";
				if (dr2 != null)
				{
					strEmail = dr2["email"].ToString();
				}

				if (strEmail.Length > 0)
				{
					strLabel2 = strLabel2 + "Email: " + strEmail + "\n";
				}


				//Select Contact Consent
				string strCellConsent = "Cell";
				// Without a consent row, the preferred method stays "Cell". With consent filtering
				// on, every phone flag then stays false, so no phone is shown.
				DataRow drConsent = Client.PatientConsent.GetById(nPatientId);
				if (drConsent != null)
				{
					int nPreferredContactMethod = Convert.ToInt32(drConsent["preferredcontactmethod"]);

					// Preferred contact method: 1 is Work, 2 is Home, 3 is Email, and any other
					// value is Cell.
					switch (nPreferredContactMethod)
					{
						case 1:
							strCellConsent = "Work";
							break;
						case 2:
							strCellConsent = "Home";
							break;
						case 3:
							strCellConsent = "Email";
							break;
						default:
							strCellConsent = "Cell";
							break;
					}

					// With consent filtering on, a number is shown only when it is consented and
					// its best time is not "Do Not Call". The best time, when set, is appended
					// after ", BTC: ".
					if (bShowConsentContactNumbers)
					{
						bWork = Convert.ToBoolean(drConsent["work"]);
						bCell = Convert.ToBoolean(drConsent["cell"]);
						bHome = Convert.ToBoolean(drConsent["home"]);
						nWorkBestTimeId = Convert.ToInt32(drConsent["workbtcid"]);
						nHomeBestTimeId = Convert.ToInt32(drConsent["homebtcid"]);
						nCellBestTimeId = Convert.ToInt32(drConsent["cellbtcid"]);
					}
				}

				strLabel2 += "Preferred Contact Method: ";
				strLabel2 += strCellConsent;
				strLabel2 += "\n";

				string strHomeBestTime = Client.BestTimeToCall.GetLabelById(nHomeBestTimeId);
				string strCellBestTime = Client.BestTimeToCall.GetLabelById(nCellBestTimeId);
				string strWorkBestTime = Client.BestTimeToCall.GetLabelById(nWorkBestTimeId);

				if (strHomeBestTime == null)
				{
					strHomeBestTime = "";
				}

				if (strCellBestTime == null)
				{
					strCellBestTime = "";
				}

				if (strWorkBestTime == null)
				{
					strWorkBestTime = "";
				}

				string strHome = "";
				string strCell = "";
				string strWork = "";
				string strExt = "";

				DataRow dr4 = Client.PatientPresentAddress.GetByPatientId(nPatientId, false);
				if (dr4 != null)
				{
					// Phones are formatted with strCulturePhoneFormat through the shared helper.
					// An empty result means there is no number, and that line is skipped.
					strHome = PatientAppointments.getPhoneFromString(dr4["homephone"].ToString(), strCulturePhoneFormat);
					strCell = PatientAppointments.getPhoneFromString(dr4["cell"].ToString(), strCulturePhoneFormat);
				}

				DataRow dr3 = Client.PatientEmployerAddress.GetByPatientId(nPatientId, false);
				if (dr3 != null)
				{
					strWork = PatientAppointments.getPhoneFromString(dr3["phone"].ToString(), strCulturePhoneFormat);
					PatientAppointments.getPhoneFromString(dr3["fax"].ToString(), strCulturePhoneFormat);
					strExt = dr3["ext"].ToString();
				}

				if (strHome != "")
				{
					if (bShowConsentContactNumbers)
					{
						if (bHome && !strHomeBestTime.Equals("Do Not Call"))
						{
							// With consent and a best time set, the line reads "H: number, BTC:
							// label"; without a best time it is just "H: number".
							strLabel2 = strLabel2 + "H: " + strHome + (strHomeBestTime == "" ? "\n" : ", BTC: " + strHomeBestTime + "\n");
						}
					}
					else
					{
						strLabel2 = strLabel2 + "H: " + strHome + "\n";
					}
				}

				if (strCell != "")
				{
					if (bShowConsentContactNumbers)
					{
						if (bCell && !strCellBestTime.Equals("Do Not Call"))
						{
							strLabel2 = strLabel2 + "C: " + strCell + (strCellBestTime == "" ? "\n" : ", BTC: " + strCellBestTime + "\n");
						}
					}
					else
					{
						strLabel2 = strLabel2 + "C: " + strCell + "\n";
					}
				}

				if (strWork != "")
				{
					if (strExt.Length > 0)
					{
						// The extension is appended before the consent check, so it appears
						// whenever the work phone is shown.
						strWork = strWork + " Ext " + strExt;
					}

					if (bShowConsentContactNumbers)
					{
						if (bWork && !strWorkBestTime.Equals("Do Not Call"))
						{
							strLabel2 = strLabel2 + "W: " + strWork + (strWorkBestTime == "" ? "\n" : ", BTC: " + strWorkBestTime + "\n");
						}
					}
					else
					{
						strLabel2 = strLabel2 + "W: " + strWork + "\n";
					}
				}
			}

			//Si incluir informacion relacionada a TextPage, como el numero de celular y el Carrier
			if (bIncludeTextPageInfo)
			{
				int nCarrierId = 0;
				DataRow drAperson = Client.PatientPresentAddress.GetByPatientId(nPatientId, false);
				// Cell and carrier are added only when the present address has a city.
				if (drAperson != null && Convert.ToString(drAperson["city"]).Length > 0)
				{
					strLabel1 = strLabel1 + "\nCell: " + Convert.ToString(drAperson["Cell"]);
					nCarrierId = Convert.ToInt32(drAperson["Carrier"]);
				}

				// nCarrierId stays 0 when there is no address row or no city. The carrier name is
				// appended only when the lookup returns text.
				string strCarrierName = Client.Carriers.GetNameById(nCarrierId);
				if (!string.IsNullOrEmpty(strCarrierName))
				{
					strLabel1 = strLabel1 + " Carrier: " + strCarrierName;
				}
			}

			int nMrId = Client.PatientAppointments.GetMRIdByPatientId(nPatientId);

			//Se incluye la bandera de si el paciente está asociado a un numero de teléfono para textpage
			bool bIsTextPageAvailable = false;
			if (bIncludeTextPageAvailable)
			{
				bIsTextPageAvailable = Client.PatientPresentAddress.IsTextPageAvailable(nPatientId);
			}

			//Se obtiene el numero de telefono celular del paciente.
			string strPhone = "";
			string strPhoneIntl = "";
			int nCarrier = -1;

			// The present-address row is read again here for the raw cell, the international cell
			// and the carrier. Without a row these stay empty, empty and -1.
			DataRow dr1 = Client.PatientPresentAddress.GetByPatientId(nPatientId, false);

			if (dr1 != null)
			{
				strPhone = Convert.ToString(dr1["cell"]);
				strPhoneIntl = Convert.ToString(dr1["cellintl"]);
				nCarrier = Convert.ToInt32(dr1["carrier"]);
			}

			//Se obtiene si el paciente esta desuscrito
			bool bIsTextPageCorrespondenceUnsubscribed = Client.PatientConsent.IsTextPageCorrespondenceUnsubscribed(nPatientId);

			//Se obtiene el celular como TextPage almacena al paciente en su BD
			string strPatientCell = Client.PatientPresentAddress.GetPatientCellNumber(nPatientId);

			// Returned as a one-row table built from the anonymous object, with one column per
			// property.
			return new
			{
				Label1 = strLabel1,
				Label2 = strLabel2,
				MrId = nMrId,
				IsTextPageAvailable = bIsTextPageAvailable,
				Phone = strPhone,
				PhoneIntl = strPhoneIntl,
				Carrier = nCarrier,
				IsTextPageCorrespondenceUnsubscribed = bIsTextPageCorrespondenceUnsubscribed,
				PatientCell = strPatientCell
			}.ToDataRow();
		}

		public DataRow GetDataToUpdateMembershipCodeTextById(int nPatientId)
		{
			string strNickName = "";
			string strPatientNumber = "";
			string strMiddleInitial = "";
			string strChartId = "";

			// All four personal-info values stay empty when there is no row. The membership code
			// text uses the Bill flag, as in GetBasicInfoById.
			DataRow dr2 = Client.PatientPersonalInfo.GetFieldsForPatientLabelByPatientId(nPatientId);
			if (dr2 != null)
			{
				strNickName = Convert.ToString(dr2["NickName"]);
				strPatientNumber = Convert.ToString(dr2["PatientNumber"]);
				strMiddleInitial = Convert.ToString(dr2["middleinitial"]);
				strChartId = Convert.ToString(dr2["ChartId"]);
			}


			return new
			{
				NickName = strNickName,
				PatientNumber = strPatientNumber,
				MiddleInitial = strMiddleInitial,
				ChartId = strChartId,
				MembershipCodeText = Client.PatientMembershipPlans.GetCodeTextByPatientId(nPatientId, BillQuoteFlags.Bill)
			}.ToDataRow();
		}

		public DataRow GetMyJaltaLioSyncInformationById(int nPatientId)
		{
			int nMyJaltaLio = 0;
			string strLastName = "";
			string strFirstName = "";
			// DOB stays 1900-01-01 and MyJaltaLio stays 0 when GetById finds no row; deleted
			// patients are found too.
			DateTime dtDOB = new DateTime(1900, 1, 1);
			string strlEmail = "";
			int nlTodaysApptId = 0;

			DataRow dr = GetById(nPatientId);
			if (dr != null)
			{
				nMyJaltaLio = Convert.ToInt32(dr["MyJaltaLioId"]);
				strLastName = dr["lastname"].ToString();
				strFirstName = dr["firstname"].ToString();
				dtDOB = Convert.ToDateTime(dr["dob"]);
			}

			bool bAuthorizesEmail = false;
			bool bConsent = false;
			bool bConsentOtherinfo = false;
			DataRow dr1 = Client.PatientConsent.GetById(nPatientId);

			if (dr1 != null)
			{
				bConsent = Convert.ToBoolean(dr1["Email"]);
				bConsentOtherinfo = Convert.ToBoolean(dr1["EmailOtherInfo"]);
			}


			// Consent is true only when both the Email and EmailOtherInfo flags are set; a missing
			// consent row gives false.
			if (bConsent && bConsentOtherinfo)
			{
				bAuthorizesEmail = true;
			}

			strlEmail = Client.PatientPersonalInfo.GetEmailByPatientId(nPatientId);
			nlTodaysApptId = Client.PatientAppointments.GetTodayOrNextIdByPatientId(nPatientId);

			return new
			{
				MyJaltaLio = nMyJaltaLio,
				LastName = strLastName,
				FirstName = strFirstName,
				DOB = dtDOB,
				Email = strlEmail,
				TodaysAptId = nlTodaysApptId,
				Consent = bAuthorizesEmail,
			}.ToDataRow();
		}

		/// <summary>
		/// Adds a product or procedure charge to today's open invoice for the patient and returns
		/// the bill id, or 0 when nothing was added. Other charge types and ids of 0 or less add
		/// nothing.
		/// </summary>
		public int AddInvoiceItemById(int nPatientId, int nChargeType, int nId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
		{
			int nPatientBillId = 0;
			DataRow drPatientBills = null;
			if (nChargeType == ChargeTypes.Product || nChargeType == ChargeTypes.Procedure)
			{
				if (nId > 0)
				{
					DateTime dtNow = Client.JaltaLioClock.GetServerDateTime();

					//Se Ilee o crea el PatianBillId del inivoice de entrada del servicio 
					nPatientBillId = Client.PatientBills.GetTodayOpenInvoiceByPatientId(nPatientId, dtNow.Date);

					//Validacion generan un nuevo PatientBill, si el paciente no tiene inovice convertido el dia de hoy,
					//o si el invoice esta pagado y tiene al gunos monto pagado
					if (nPatientBillId <= 0 ||
						(nPatientBillId > 0 &&
						Client.PatientBills.GetBalanceDueById(nPatientBillId) <= 0 &&
						Client.PatientBills.GetTotalPaidById(nPatientBillId) > 0))
					{
						//Se obtiene el ultimo plan de tratamiento del paciente
						string strTreatmentPlanName = Client.PatientTreatmentPlans.GetLastPlanNameByPatientId(nPatientId);

						// A new bill is created when there is no open invoice today, or when
						// today's invoice has a balance of 0 or less and something has been paid
						// on it. For example, a balance of 0 with 50 paid starts a new bill, while
						// a balance of 0 with nothing paid reuses the existing one.
						int nNewPatientValue = 0;
						nPatientBillId = Client.PatientBills.Insert(nPatientId, dtNow, strTreatmentPlanName, nNewPatientValue, 0, 0, Client.LoggedUserId, 0, bAwardPointsForInsuranceInvoices, false, strComputerName, strComputerUserName, false, "", 0, 0, null, null, null, false, true, dtNow.Date, dtNow.Date);

						// The new bill is read back so its diagnosis, date and facility fields are
						// available below.
						drPatientBills = Client.PatientBills.GetById(nPatientBillId);
						// A new bill with no first diagnosis takes the patient's latest clinical
						// diagnosis, including its ICD version.
						if (Convert.ToString(drPatientBills["diagcode1"]) == string.Empty)
						{
							DataRow drClinicDiagnoses = Client.ClinicalDiagnoses.GetById(Client.ClinicalDiagnoses.GetLastIdByPatientId(nPatientId));
							if (drClinicDiagnoses != null)
							{
								string DiagCode = Convert.ToString(drClinicDiagnoses["diagcode"]);
								string Description = Convert.ToString(drClinicDiagnoses["description"]);
								int DiagCodeIcdVersion = Convert.ToInt32(drClinicDiagnoses["diagCodeIcdVersion"]);

								//Se actualizan los diagnosticos en el PatientBill para no perder los Id de ICD9/ICD10/SNOMED/DXT/DXM
								Client.PatientBills.UpdateDiagnosesById(nPatientBillId, 1, DiagCode, Description, DiagCodeIcdVersion);
							}
						}
					}

					if (nPatientBillId > 0)
					{
						// drPatientBills is still null when an existing invoice was reused, so it
						// is read here.
						if (drPatientBills == null)
						{
							drPatientBills = Client.PatientBills.GetById(nPatientBillId);
						}

						//Se agrega el productro al paciente y se genera el PatientCharge
						DateTime datePatientBills = Convert.ToDateTime(drPatientBills["BillDate"]);
						// Products use the bill's product facility; procedures use its provider
						// and income facility. Either way, the charge date is the bill date.
						if (nChargeType == ChargeTypes.Product)
						{
							int nProductFacilityId = Convert.ToInt32(drPatientBills["ProductFacilityId"]);

							Client.PatientChargeDetail.InsertInvoiceProductByProductId(nPatientBillId, nProductFacilityId, nId, datePatientBills, new DateTime(1900, 1, 1), bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
						}
						else if (nChargeType == ChargeTypes.Procedure)
						{
							int nProviderId = Convert.ToInt32(drPatientBills["ProviderId"]);
							int nIncomeFaclityId = Convert.ToInt32(drPatientBills["IncomeFacilityId"]);

							Client.PatientChargeDetail.InsertInvoiceProcedureByProcedureId(nPatientBillId, nProviderId, nIncomeFaclityId, nId, datePatientBills, new DateTime(1900, 1, 1), bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
						}

						// Calcula los balances del PatientBill
						Client.PatientBills.Calculate(nPatientBillId, true, true, true, true, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
					}
				}
			}

			return nPatientBillId;
		}

		public DataSet GetForDataGridView(List<int> listPatientIds)
		{
			// Active patients in the list, each with a photo storage id that is 0 when there is no
			// photo. The whole list is bound as one ??-prefixed parameter.
			string strSQL = @" 
                SELECT Patients.PatientId,
                    Patients.FirstName, IFNULL(PatientPersonalInfo.MiddleInitial, '') AS MiddleInitial, Patients.LastName, Patients.DOB,
	                IFNULL(PatientPhotos.StorageId, 0) AS PatientPhotoStorageId
                FROM Patients
                    LEFT JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
	                LEFT JOIN PatientPhotos ON (Patients.PatientId = PatientPhotos.PatientId)
                WHERE Patients.Patientid IN(??listPatientIds) AND Patients.DeletedUserId = 0";

			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"??listPatientIds", listPatientIds}
			};

			return Client.GetDataSet(strSQL, param);
		}


		public DataSet GetInfoForPhotoManagement(int nPatientId)
		{
			DataSet ds = new DataSet();
			DataRow dr;

			//PatientBasicTable
			DateTime dtDOB = GetDobById(nPatientId);
			string strSex = Client.PatientPersonalInfo.GetSexByPatientId(nPatientId);
			string strRace = Client.PatientRaces.GetRaceByPatientId(nPatientId);
			string strFullName = Client.Patients.GetFullNameById(nPatientId);
			dr = new { PatientId = nPatientId, DOB = dtDOB, Sex = strSex, Race = strRace, PatientFullName = strFullName }.ToDataRow();
			ds.AddDataTables(dr, "PatientBasicInfo");

			//ClinicalVitalSigns
			int nCultureId = Client.GlobalSettings.GetCultureIdById();
			string strCultureCode = Client.Cultures.GetCodeById(nCultureId);
			ds.AddDataTables(Client.ClinicalVitalSigns.GetInfoByPatientId(nPatientId, Client.JaltaLioClock.GetServerDateTime(), strCultureCode), "ClinicalVitalSigns");

			//PatientConsent
			ds.AddDataTables(Client.PatientConsent.GetById(nPatientId), "PatientConsent");

			//Combobox
			ds.AddDataTables(Client.ClinicalProcedures.GetByPatientForComboBox(nPatientId), "ClinicalProcedures");
			ds.AddDataTables(Client.ClinicalSurgeries.GetByPatientForComboBox(nPatientId), "ClinicalSurgeries");
			ds.AddDataTables(Client.ClinicalLaserTreatments.GetByPatientForComboBox(nPatientId), "ClinicalLaserTreatments");
			ds.AddDataTables(Client.ClinicalInjectables.GetByPatientForComboBox(nPatientId), "ClinicalInjectables");

			return ds;
		}


		public DataSet GetPatientInfoForCSV(List<int> lstPatientId)
		{
			// The insurance join keeps the subquery's rows: types whose description starts with
			// Primary and whose date range contains now. An EffectiveDt on or before 1900-01-01
			// leaves the range open at the start, and an ExpiresDt on or before it is read as
			// 2900-01-01, so a policy with neither date set qualifies. Several matching policies
			// give several rows for one patient. No DeletedUserId condition is applied.
			const string strSQL = @" 
                SELECT Patients.PatientId,
                       Patients.FirstName,
                       Patients.LastName,
                       Patients.DOB,
                       IFNULL(PatientPersonalInfo.middleinitial, '') As middleinitial,
                       IFNULL(PatientPersonalInfo.nickname, '') As nickname,
                       IFNULL(PatientPersonalInfo.email, '') As email,
                       IFNULL(PatientPersonalInfo.ssn, '') As ssn,
                       IFNULL(PatientPersonalInfo.sex, '') As sex,
                       IFNULL(PatientPresentAddress.Address, '') As PresentAddress,
                       IFNULL(PatientPresentAddress.Apt, '') As PresentApt,
                       IFNULL(PatientPresentAddress.City, '') As PresentCity,
                       IFNULL(PatientPresentAddress.State, '') As PresentState,
                       IFNULL(PatientPresentAddress.Zip, '') As PresentZip,
                       IFNULL(PatientPresentAddress.Homephone, '') As PresentHomephone,
                       IFNULL(PatientPresentAddress.Cell, '') As PresentCell,
                       IFNULL(PatientEmployerAddress.Employer, '') As Employer,
                       IFNULL(PatientEmployerAddress.Address, '') As EmployerAddress,
                       IFNULL(PatientEmployerAddress.City, '') As EmployerCity,
                       IFNULL(PatientEmployerAddress.State, '') As EmployerState,
                       IFNULL(PatientEmployerAddress.Zip, '') As EmployerZip,
                       IFNULL(PatientEmployerAddress.Zip4, '') As EmployerZip4,
                       IFNULL(PatientEmployerAddress.Phone, '') As EmployerPhone,
                       IFNULL(PatientEmployerAddress.Fax, '') As EmployerFax,
                       IFNULL(PatientEmployerAddress.Occupation, '') As EmployerOccupation,
                       IFNULL(PatientInsurance.company, '') As Insurancecompany,
                       IFNULL(PatientInsurance.code, '') As InsuranceCode,
                       IFNULL(PatientInsurance.policy, '') As InsurancePolicy,
                       IFNULL(PatientInsurance.insgroup, '') As InsuranceInsgroup,
                       IFNULL(PatientInsurance.address, '') As InsuranceAddress,
                       IFNULL(PatientInsurance.city, '') As InsuranceCity,
                       IFNULL(PatientInsurance.state, '') As InsuranceState,
                       IFNULL(PatientInsurance.zip, '') As InsuranceZip,
                       IFNULL(PatientInsurance.zip4, '') As InsuranceZip4,
                       IFNULL(PatientInsurance.phone, '') As InsurancePhone,
                       IFNULL(PatientInsurance.fax, '') As InsuranceFax
                FROM Patients
                    LEFT JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
	                LEFT JOIN PatientPresentAddress ON (Patients.PatientId = PatientPresentAddress.PatientId)
                    LEFT JOIN PatientEmployerAddress ON (Patients.PatientId = PatientEmployerAddress.PatientId)
                    LEFT JOIN PatientInsurance ON (PatientInsurance.PatientInsuranceId IN (SELECT PatientInsuranceId
                                                                                           FROM PatientInsurance
                                                                                              INNER JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON(PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                                                                                           WHERE PatientId = Patients.PatientId
                                                                                              AND ListPatientInsuranceTypes.Description LIKE 'Primary%'
                                                                                              AND NOW() BETWEEN IF(PatientInsurance.EffectiveDt > '1900-01-01', PatientInsurance.EffectiveDt, '1900-01-01') AND IF(PatientInsurance.ExpiresDt > '1900-01-01', PatientInsurance.ExpiresDt, '2900-01-01')
                                                                                           ORDER BY ListPatientInsuranceTypes.Description))
                WHERE Patients.Patientid IN(??lstPatientId)";

			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"??lstPatientId", lstPatientId}
			};

			return Client.GetDataSet(strSQL, param);
		}


		public DataSet GetPatientInfoForFilters(List<int> lstPatientId)
		{
			// Consent flags default to 0 when the patient has no consent row. Deleted patients in
			// the list are included.
			const string strSQL = @" 
                SELECT Patients.PatientId,
                       Patients.FirstName,
                       Patients.LastName,
                       Patients.DOB,
                       IFNULL(PatientPersonalInfo.email, '') As email,
                       IFNULL(PatientPresentAddress.Address, '') As PresentAddress,
                       IFNULL(PatientPresentAddress.City, '') As PresentCity,
                       IFNULL(PatientPresentAddress.Zip, '') As PresentZip,
                       IFNULL(PatientConsent.mail, 0) As ConsentMail,
                       IFNULL(PatientConsent.email, 0) As ConsentEmail,
                       IFNULL(PatientConsent.emailmarketing, 0) As ConsentEmailmarketing,
                       IFNULL(PatientConsent.textpagemarketing, 0) As ConsentTextpagemarketing
                FROM Patients
                    LEFT JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
	                LEFT JOIN PatientPresentAddress ON (Patients.PatientId = PatientPresentAddress.PatientId)
                    LEFT JOIN PatientConsent ON (Patients.PatientId = PatientConsent.PatientId)
                WHERE Patients.Patientid IN(??lstPatientId)";

			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"??lstPatientId", lstPatientId}
			};

			return Client.GetDataSet(strSQL, param);
		}


		/// <summary>
		/// Creates a patient from a short form. The base insert passes false for the chart flags,
		/// and the global chart and number settings are applied through UpdateNewPatient instead.
		/// </summary>
		public int InsertConsolidated(string strLastName, string strFirstName, DateTime dtDOB, string strMiddleName, string strTitle, string strNickName, string strEmail, string strSex, string strCell, int nProcedureCategoryId, string strNotes)
		{
			DataRow drGlobal = Client.GlobalSettings.GetById();
			bool bChartIdBasedOnInternalId = Convert.ToBoolean(drGlobal["ChartIdBasedInternalId"]);
			bool bPatientNumberBasedInternalId = Convert.ToBoolean(drGlobal["PatientNumberBasedInternalId"]);

			// The five-argument Insert audits under the logged user and passes false for both
			// chart flags; UpdateNewPatient receives the real flags instead.
			int nPatientId = Insert(strLastName, strFirstName, dtDOB, false, false);
			Client.PatientPersonalInfo.UpdateNewPatient(nPatientId, strMiddleName, strNickName, strEmail, strSex, 0, "", "", "", bChartIdBasedOnInternalId, bPatientNumberBasedInternalId);
			// Only index 10 (title) is marked changed, so UpdateInfo writes the title alone.
			bool[] bChanged = new bool[14];
			for (int x = 0; x < bChanged.Length; x++)
			{
				bChanged[x] = false;
			}

			bChanged[10] = true;        // Title
			Client.PatientPersonalInfo.UpdateInfo(nPatientId, "", "", "", "", "", "", "", "", "", strTitle, "", 0, 0, bChanged);
			Client.PatientPresentAddress.UpdateCell(nPatientId, strCell);

			if (nProcedureCategoryId > 0)
			{
				Client.PatientProceduresOfInterest2.Insert(nPatientId, nProcedureCategoryId);
			}

			// Notes are stored with the Information communication type and stamped with the server
			// time.
			int nInformationTypeId = Client.SystemList.GetCommunicationTypeIdInformation();

			if (strNotes.Length > 0)
				Client.PatientNotes.Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), strNotes, nInformationTypeId, 0, "", 0);

			// The creation trigger fires after the title, cell, procedure of interest and notes
			// are stored, and before the auto-sync check.
			Client.Triggers.PatientCreated(nPatientId);

			//Add to MyJaltaLio if appropriate
			if (Client.Practices.IsMyJaltaLioAutoSyncEnabled(Client.LoggedPracticeMembershipUserName))
			{
				int nMyJaltaLioId = Client.Patients.GetMyJaltaLioIdById(nPatientId);

				// GetMyJaltaLioIdById returns -1 for a zero id, so a new patient without a link is
				// not sent.
				if (nMyJaltaLioId > 0)
				{
					Client.PatientMyJaltaLioSyncInterface.SendAutoSync(Client.LoggedPracticeMembershipUserName, nPatientId, nMyJaltaLioId);
				}
			}

			return nPatientId;
		}

		public DataSet GetDataForCanfield(int nPatientId)
		{
			DataSet ds = new DataSet();
			// The patient, personal-info and present-address rows are read separately. GetById
			// includes deleted patients.
			DataRow dr1 = GetById(nPatientId);
			DataRow dr2 = Client.PatientPersonalInfo.GetByPatientId(nPatientId);
			DataRow dr3 = Client.PatientPresentAddress.GetByPatientId(nPatientId, false);
			DataRow dr = new
			{
				Race = Client.PatientRaces.GetRaceByPatientId(nPatientId),
				Picture = Client.PatientPhotos.ExistsByPatientId(nPatientId)
			}.ToDataRow();

			ds.AddDataTables(dr1, "Patients");
			ds.AddDataTables(dr2, "PatientPersonalInfo");
			ds.AddDataTables(dr3, "PatientPresentAddress");
			ds.AddDataTables(dr, "AdditionalFields");

			return ds;
		}


		/// <summary>
		/// Finds the patient for a Canfield id, falling back to an exact name and DOB match. A
		/// match already linked to another Canfield id gives -1. InsertNeeded is true only when
		/// neither lookup found a patient.
		/// </summary>
		public DataRow GetIdToAddOrUpdateFromCanfield(string strCanfieldId, string strLastName, string strFirstName, DateTime dtDob)
		{
			bool bInsertFullData = false;
			// Example: an unknown CanfieldId plus a name-and-DOB match on patient 42, which has no
			// CanfieldId, returns 42 with InsertNeeded false. If 42 already has another
			// CanfieldId, the result is -1, also with InsertNeeded false.
			int nPatientId = Client.PatientPersonalInfo.GetPatientIdByCanfieldId(strCanfieldId);

			if (nPatientId == -1)
			{
				nPatientId = Client.Patients.GetIdByLastNameAndFirstNameAndDob(strLastName, strFirstName, dtDob);

				if (nPatientId != -1)
				{
					if (Client.PatientPersonalInfo.GetCanfieldIdByPatientId(nPatientId).Length > 0)
					{
						nPatientId = -1;    // Existe pero es para otro paciente.
					}
				}
				else
				{
					bInsertFullData = true;
				}
			}

			return new
			{
				PatientId = nPatientId,
				InsertNeeded = bInsertFullData
			}.ToDataRow("Result");
		}


		/// <summary>
		/// Inserts the patient when the id is 0 or less. It then links the Canfield id, overwrites
		/// the name and DOB, and updates each field only when it is given.
		/// </summary>
		public DataRow AddOrUpdateFromCanfield(int nPatientId, string strLastName, string strFirstName, string strMiddleInitial, DateTime dtDOB,
												string strGender, string strRace, string strSSN, bool bInternalChartId, bool bMedSoftChartId,
												string strAddress1, string strAddress2, string strCity, string strState, string strPostalCode, string strPhone, string strPhone2, string strCanfieldId)
		{
			bool bCambiosPicture = false;

			if (nPatientId <= 0)
			{
				nPatientId = Client.Patients.Insert(strLastName, strFirstName, dtDOB, bInternalChartId, bMedSoftChartId);
				// The null-conditional call skips tracing when no tracing client is set.
				Client.TracingClient?.SetParameter(JaltaLio.Tracing.TracingParameter.CurrentPatientId, nPatientId);
			}


			if (nPatientId > 0)
			{
				Client.PatientPersonalInfo.UpdateCanfieldId(nPatientId, strCanfieldId);
				// Name and DOB are written unconditionally, even for an existing patient.
				Client.Patients.Update(nPatientId, strLastName, strFirstName, dtDOB);

				// Makes sure the present-address row exists before the field updates below.
				Client.PatientPresentAddress.InsertIfNotExits(nPatientId);

				if (!string.IsNullOrEmpty(strAddress1))
				{
					Client.PatientPresentAddress.UpdateAddress(nPatientId, strAddress1.Trim());
				}

				if (!string.IsNullOrEmpty(strAddress2))
				{
					Client.PatientPresentAddress.UpdateApt(nPatientId, strAddress2.Trim());
				}

				if (!string.IsNullOrEmpty(strPhone))
				{
					// "(", ")" and "-" are removed from phones before storing. For example, "(555)
					// 123-4567" is stored as "555 1234567".
					Client.PatientPresentAddress.UpdateHomePhone(nPatientId, strPhone.Trim().Replace("(", "").Replace(")", "").Replace("-", ""));
				}

				if (!string.IsNullOrEmpty(strPhone2))
				{
					Client.PatientPresentAddress.UpdateCell(nPatientId, strPhone2.Trim().Replace("(", "").Replace(")", "").Replace("-", ""));
				}

				if (!string.IsNullOrEmpty(strCity))
				{
					Client.PatientPresentAddress.UpdateCity(nPatientId, strCity.Trim());
				}

				if (!string.IsNullOrEmpty(strState))
				{
					Client.PatientPresentAddress.UpdateState(nPatientId, strState.Trim());
				}

				if (!string.IsNullOrEmpty(strPostalCode))
				{
					Client.PatientPresentAddress.UpdateZip(nPatientId, strPostalCode.Trim());
				}

				if (!string.IsNullOrEmpty(strGender))
				{
					// Only the first letter of the gender is stored. For example, "Female" is
					// stored as "F".
					Client.PatientPersonalInfo.UpdateSex(nPatientId, strGender.Trim().Substring(0, 1));
				}

				if (!string.IsNullOrEmpty(strMiddleInitial))
				{
					Client.PatientPersonalInfo.UpdateMiddleInitial(nPatientId, strMiddleInitial.Trim());
				}

				if (!string.IsNullOrEmpty(strRace))
				{
					// The race description is turned into one id and passed as a single-item list.
					List<int> lstRaceId = new List<int>
					{
						Client.Races.GetRaceIdByDescription(strRace.Trim())
					};

					Client.PatientRaces.InsertRaces(nPatientId, lstRaceId);
				}

				if (!string.IsNullOrEmpty(strSSN))
				{
					Client.PatientPersonalInfo.UpdateSSN(nPatientId, strSSN.Trim());
				}

				// HasPicture reports whether a photo already exists; it stays false when no
				// patient id was available.
				bCambiosPicture = Client.PatientPhotos.ExistsByPatientId(nPatientId);
			}

			return new
			{
				PatientId = nPatientId,
				HasPicture = bCambiosPicture
			}.ToDataRow("Result");
		}


		public DataSet GetPatientsAverages(List<int> lstPatientIds)
		{
			// Averages are rounded to whole characters. CONCAT returns NULL when the middle
			// initial is NULL, and AVG skips NULLs, so FullNameAverage covers only patients with a
			// non-NULL initial.
			const string sql = @"SELECT 
                        ROUND(AVG(LENGTH(TRIM(CONCAT(Patients.LastName,', ', Patients.FirstName,' ', PatientPersonalInfo.middleinitial))))) FullNameAverage,
                        ROUND(AVG(LENGTH(Patients.LastName))) LastNameAverage, 
                        ROUND(AVG(LENGTH(Patients.FirstName))) FirstNameAverage FROM Patients
                        LEFT JOIN PatientPersonalInfo ON Patients.PatientId = PatientPersonalInfo.PatientId
                            WHERE Patients.PatientId IN (??PatientIds)";

			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"??PatientIds", lstPatientIds}
			};

			return Client.GetDataSet(sql, param);
		}

		public bool ExistsByMyJaltaLioId(int nMyJaltaLioId)
		{
			// The id lookup already filters on DeletedUserId = 0, and GetById with false checks
			// that again.
			int nPatientId = GetIdByMyJaltaLioId(nMyJaltaLioId);
			if (nPatientId > 0 && GetById(nPatientId, false) != null)
			{
				return true;
			}

			return false;
		}


		public DataSet GetDataForBilling(int nPatientId)
		{
			// Same columns as GetByFullName without SortPriority, for a single patient. The INNER
			// JOIN requires a personal-info row, and no DeletedUserId condition is applied.
			const string sql = @"SELECT
                          Pat.PatientId AS PatientId,
                          Pat.FirstName AS PatientFirstName,
                          Pat.LastName AS PatientLastName,
                          CONCAT(Pat.FirstName, ' ', Pat.LastName) AS PatientFullName,
                          Pat.dob AS PatientDob,
                          TIMESTAMPDIFF(YEAR, Pat.dob, CURDATE()) AS PatientAge,
                          IFNULL(Pp.StorageId, 0) AS PatientPhotoStorageId,
                          IF(Ppi.Sex = '', 'F', Ppi.Sex) AS PatientSex,
                          Ppi.Transgender AS PatientTransgender,
                          IFNULL(Ppa.Cell, '') AS PatientCellPhone,
                          IFNULL(Ppa.HomePhone, '') AS PatientHomePhone,
                          IFNULL(Ppi.Email, '') AS PatientEmail,
                          IFNULL(PatRefSource.Label, '') AS PatientReferralSource
                        FROM Patients AS Pat
                        INNER JOIN PatientPersonalInfo AS Ppi ON(Ppi.PatientId = Pat.PatientId)
                        LEFT JOIN PatientPresentAddress AS Ppa ON(Ppa.PatientId = Pat.PatientId)
                        LEFT JOIN PatientPhotos AS Pp ON(Pp.PatientId = Pat.PatientId)
                        LEFT JOIN RefSource AS PatRefSource ON(PatRefSource.RefSourceId = Ppi.RefSourceID)
                        WHERE Pat.PatientId = ?PatientId";

			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"?PatientId", nPatientId}
			};

			return Client.GetDataSet(sql, param);
		}
	}
}
