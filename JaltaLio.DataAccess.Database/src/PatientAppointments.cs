/*
 * Reads patient appointment data through parameterized SQL and returns it as DataSets, a single
 * DataRow or an int for list views, combo boxes, menus and the daily workflow screen. Each method
 * builds its query text, sometimes splicing in optional filter fragments, collects "?name"
 * parameters in a dictionary and passes both to Client, which runs the query.
 * GetAppointmentsForDailyWorkflow wraps GetAppointmentsForListView and can add office
 * appointments, while GetAppointmentsForListView writes telehealth URLs into its rows from a
 * second Client lookup. Whenever a fragment is spliced in, its parameters must be bound under the
 * same test, or the query names a value that was never supplied.
 */
namespace JaltaLio.DataAccess.Database
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using NodaTime;

	public partial class PatientAppointments : DataAccessObject, IPatientAppointments
	{
		/// <summary>
		/// Lists a patient's completed visits only: rows must be checked out and not cancelled,
		/// no-show or deleted, newest first.
		/// </summary>
		public DataSet GetPatientForListView(int nPatientId)
		{
			// DATE_FORMAT with %h:%i gives a 12-hour clock time such as 02:30 with no AM/PM
			// marker, so morning and afternoon visits at the same hour look alike in the time
			// column.
			var strSQL = "SELECT apptid, apptdate, DATE_FORMAT(apptdate, '%h:%i') as time, reason FROM PatientAppointments WHERE PatientId=?patientid AND cancelled = 0 AND noshow = 0 AND deleteduserid = 0 AND checkedout = 1 ORDER BY ApptDate Desc";

			var parameters = new Dictionary<string, object>
			{
				{"?patientid", nPatientId}
			};

			return Client.GetDataSet(strSQL, parameters);
		}

		/// <summary>
		/// Returns every approved appointment of one day for patients that are not deleted, one row
		/// per appointment, ordered by time. strProvider only switches the provider filter on; the
		/// matching itself uses the two token strings. The base tables are parenthesized as
		/// (PatientAppointments, Patients) because in MySQL a comma join binds more loosely than
		/// LEFT JOIN, and the ON clauses that follow refer to both tables. Consent is joined
		/// through PatientPresentAddress, so a patient with no address row gets null consent
		/// columns, which the IFNULL wrappers turn into 0.
		/// </summary>
		public DataSet GetAppointmentsForListView(DateTime dtAppts, string strProvider, string strTokenProvider1, string strTokenProvider2, string strFacilityName, bool bShowCancelledAppointments, bool bShowDeletedAppointments)
		{
			// Each fragment starts empty so that, when its filter is off, concatenating it leaves
			// the WHERE clause unchanged.
			var strFacilityQuery = "";
			var strProviderQuery = "";
			var strCancelledQuery = "";
			var strDeletedQuery = "";
			// The same non-null, non-empty test guards the binding of ?facility further down;
			// changing one test without the other leaves a fragment without its parameter or a
			// parameter without its fragment.
			if ((strFacilityName != null) && strFacilityName.Length > 0)
			{
				strFacilityQuery = " AND Facility=?facility ";
			}

			if ((strProvider != null) && strProvider.Length > 0)
			{
				// Both tokens must occur somewhere in Provider, in any position, because each is
				// wrapped in % before binding.
				strProviderQuery = "AND (PatientAppointments.Provider LIKE ?provider1 AND PatientAppointments.Provider LIKE ?provider2) ";
			}

			if (!bShowCancelledAppointments)
			{
				// MySQL treats ! as NOT, so this keeps only rows whose Cancelled value is 0.
				strCancelledQuery = "AND !PatientAppointments.Cancelled";
			}

			if (!bShowDeletedAppointments)
			{
				strDeletedQuery = "AND PatientAppointments.DeletedUserID = 0";
			}

			// Besides the stored columns the query derives per-row values: EncounterNote is
			// Completed for a same-day non-deleted clinical document of template type 2, else
			// Started for a same-day encounter note, else None; HasMoreApptsOnDay is true when the
			// patient has two or more non-cancelled, non-deleted appointments that calendar day;
			// PatientAppointmentTodayOrNextId is the earliest such appointment later than one day
			// before now, else the latest one, else 0; PatientActiveMemberships gets a trailing *
			// when two or more plans are current. The {SharedTablesPrefix} token reaches Client as
			// written.
			var strSQL = @"
                        SELECT 
                            ApptId, PatientAppointments.PatientId, PatientAppointments.ApptDate, ApptDuration, patients.LastName, patients.FirstName, Cancelled, CancelTime, CheckedIn, CheckInTime, CheckedOut, CheckOutTime, Facility,
                            PatientAppointments.Provider, Reason, DOB, PatientAppointments.Comments, PatientAppointments.AmountCollected, PatientAppointments.CollectionMethod, PatientAppointments.TransactionId,
                            PatientAppointments.NoShow, PatientAppointments.WFStatus, PatientAppointments.LastWFChange, PatientAppointments.Confirmed, 
                            IFNULL((
                                SELECT inbcopay 
                                FROM PatientInsurance 
                                WHERE PatientInsurance.PatientId = Patients.PatientId AND PatientInsurance.InsuranceType = IFNULL(
                                    (SELECT PatientInsuranceTypeId 
                                     FROM {SharedTablesPrefix}listpatientinsurancetypes 
                                     WHERE Description = 'Primary' LIMIT 1), 0) 
                                     ORDER BY PatientInsurance.EffectiveDt LIMIT 1), 0) AS inbcopay, 
                            PatientAppointments.DeletedUserID, IFNULL(EventType.Code, '') AS Code, IFNULL(EventType.Name, '') AS Name, IFNULL(PaymentTypes.Label, '') AS Label, PatientAppointments.EventTypeId, 
                            IFNULL(PPI.ChartId,'') As ChartId,
                            IF((
                                SELECT COUNT(*)
                                FROM   ClinicalDocuments
                                    LEFT JOIN DocumentTemplates ON (DocumentTemplates.documenttemplateid = ClinicalDocuments.documenttemplateid )
                                WHERE  ClinicalDocuments.PatientID = Patients.PatientID
                                    AND DATE(ClinicalDocuments.DocumentDate) = DATE(PatientAppointments.ApptDate)
                                    AND ClinicalDocuments.DeletedUserID = 0
                                    AND DocumentTemplates.templatetype = 2) > 0,
                                'Completed',

                                IF((
                                    SELECT COUNT(*)
                                    FROM   PatientEncounterNotes
                                        LEFT JOIN DocumentTemplates ON (DocumentTemplates.documenttemplateid = PatientEncounterNotes.documenttemplateid )
                                    WHERE  PatientEncounterNotes.PatientID = Patients.PatientID
                                        AND DATE(PatientEncounterNotes.ServiceDate) = DATE(PatientAppointments.ApptDate)) > 0,
                                    'Started',
                                    'None')) AS EncounterNote,
                            IFNULL(EventType.Surgery, 0) AS Surgery,
	                        PPI.patientCareCreditStatus
	                        ,MyJaltaLioId
	                        ,MyAppointmentnowId
                            ,IFNULL((
                                SELECT
                                    PatientTreatmentPlanId
                                FROM patientappointmentprocedureofinterests
                                WHERE patientappointmentprocedureofinterests.PatientAppointmentId = PatientAppointments.ApptId
                                AND patientappointmentprocedureofinterests.ProcedureCategoryId = 0
                                LIMIT 1)
                                , 0) AS patienttreatmentplanid
	                        ,(
                                SELECT COUNT(pa.PatientId) AS ApptsByDate FROM PatientAppointments pa
                                WHERE pa.DeletedUserID = 0
                                    AND pa.Cancelled = 0
                                    AND pa.ApptDate BETWEEN ?date1 AND ?date2
                                    AND Patients.Patientid = pa.PatientId
                                    AND pa.ApptDate >= DATE(PatientAppointments.ApptDate)
                                    AND pa.ApptDate <= (DATE(PatientAppointments.ApptDate) + INTERVAL 1 DAY - INTERVAL 1 SECOND)) > 1 AS HasMoreApptsOnDay
	                        ,(SELECT COUNT(pb.PatientBillId) FROM patientbills pb WHERE pb.deleteduserid=0 AND pb.balancedue > 0 AND pb.PatientId = Patients.Patientid) > 0 AS HasOpenInvoiceDue
	                        ,IFNULL(LENGTH(patients.FirstName) > 0 &&
		                        LENGTH(patients.LastName) > 0 &&
		                        YEAR(DOB) > 1900 && 
		                        LENGTH(ppi.Email) > 0 && 
		                        INSTR(ppi.Email, '@'), 0) AS HasValidNameDobAndEmail
	                        ,IFNULL(patientconsent.TextPage && LENGTH(PatientPresentAddress.Cell) = 10 && patientconsent.TextMedicalAndScheduling, 0) AS SmsServiceEnabled
	                        ,IFNULL(StorageId, 0) AS PatientPhotoStorageId
	                        ,'' AS ToolTipText
                            ,CONVERT (IF(YEAR(confirmed)>2000,Confirmed,'')  , DATETIME) AS ConfirmedDate
                            ,ppi.Email
                            ,PatientPresentAddress.cell AS PatientPresentAddressCell
                            ,IFNULL(
                              IFNULL( (SELECT ApptId FROM PatientAppointments pas WHERE pas.PatientId = Patients.patientid AND pas.DeletedUserID = 0 AND pas.cancelled = 0 AND pas.ApptDate > DATE_ADD(NOW(), INTERVAL -1 DAY) ORDER BY ApptDate limit 1)
                              ,(SELECT ApptId FROM PatientAppointments pas WHERE pas.PatientId= Patients.patientid  AND pas.DeletedUserID = 0 AND pas.cancelled = 0 ORDER BY pas.ApptDate Desc limit 1))
                            , 0) AS PatientAppointmentTodayOrNextId
                            ,IFNULL(
                                ( SELECT GROUP_CONCAT(ar.apptresourceid ORDER BY ar.apptresourceid) AS apptresourceid FROM PatientAppointments pas
                                    LEFT JOIN PatientApptResources par ON par.PatientApptId = pas.ApptId
                                    LEFT JOIN ApptResources ar ON ar.ApptResourceId = par.ApptResourceId
                                    WHERE pas.ApptId = PatientAppointments.apptid
                                    AND ar.ApptResourceId != Providers.ApptResourceId), '')  AS ApptResourcesIds
                            , IF(patientconsent.Email = 1 AND patientconsent.EmailOtherInfo = 1, 1, 0) AS PatientConsentEmailMedicalSchedule,
                          (
                            SELECT
                                IFNULL(IF(COUNT(PtMemPlan.Id) >= 2, CONCAT(MemPlan.Code, '*'), MemPlan.Code), '') AS MembershipsCodes
                            FROM
                                MembershipPlans AS MemPlan
                                INNER JOIN PatientMembershipPlans AS PtMemPlan ON(PtMemPlan.MembershipPlanId = MemPlan.Id)
                                INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PtMemPlan.PatientChargeDetailId AND Pcd.BillQuoteFlag = 0)
                                INNER JOIN PatientBills AS PtBill ON(PtBill.PatientBillId = Pcd.PatientBillQuoteId)
                            WHERE
                                PtBill.PatientId = Patients.PatientId
                                AND CURDATE() BETWEEN DATE(PtMemPlan.StartDate) AND DATE(PtMemPlan.EndDate)
                                AND PtMemPlan.Active = 1
                                AND PtMemPlan.Cancelled = 0
                            ORDER BY
                                PtMemPlan.StartDate, PtMemPlan.Id
                          ) AS PatientActiveMemberships,
                            IFNULL(PatientAspire.Enrolled, 0) AS AspireEnrolled,
                            IFNULL(PatientAspire.Balance, 0) AS AspireBalance,
                            IFNULL(EventType.TeleHealth, 0) AS TeleHealth,
                            '' AS TeleHealthJoinURL,
                            '' AS TeleHealthHostURL,
                            IF(PatientAppointments.createsystem = 'Online Booking', 1, 0) AS IsOnlineBooking
                        FROM 
                            (PatientAppointments, Patients) 
                            LEFT JOIN EventType ON EventType.EventTypeId=PatientAppointments.EventTypeId 
                            LEFT JOIN PaymentTypes ON PatientAppointments.PaymentTypeId = PaymentTypes.PaymentTypeId 
                            LEFT JOIN PatientPersonalInfo PPI ON PPI.PatientId = PatientAppointments.PatientId 
                            LEFT JOIN PatientsCareCredit ON Patients.PatientId = PatientsCareCredit.PatientId
                            LEFT JOIN PatientPresentAddress ON Patients.PatientId = PatientPresentAddress.PatientId
                            LEFT JOIN patientconsent ON patientconsent.patientid = PatientPresentAddress.patientid
                            LEFT JOIN PatientPhotos ON PatientPhotos.PatientId = Patients.PatientId
                            LEFT JOIN Providers ON patientappointments.Provider = Providers.provider
                            LEFT JOIN PatientAspire ON patientappointments.PatientId = PatientAspire.PatientId
                        WHERE 
                            PatientAppointments.ApptDate BETWEEN ?date1 
                            AND ?date2 
                            " + strFacilityQuery + @" 
                            AND PatientAppointments.Approved=1 
                            AND Patients.PatientId=PatientAppointments.PatientID 
                            AND Patients.DeletedUserId=0 
                            " + strProviderQuery + @"
                            " + strCancelledQuery + @"
                            " + strDeletedQuery + @"
                        ORDER BY ApptDate Asc";

			// Widens the requested day to its full span: any time of day yields bounds 00:00:00
			// and 23:59:59 on that date, and BETWEEN includes both ends. The same bounds also
			// limit the per-patient count behind HasMoreApptsOnDay.
			var dtFrom = new DateTime(dtAppts.Year, dtAppts.Month, dtAppts.Day, 0, 0, 0);
			var dtEnd = new DateTime(dtAppts.Year, dtAppts.Month, dtAppts.Day, 23, 59, 59);
			var parameters = new Dictionary<string, object>
			{
				{ "?date1", dtFrom },
				{ "?date2", dtEnd },
				{"?MembershipUserName", Client.LoggedPracticeMembershipUserName }
			};

			// Tokens are bound only under the same test that added the provider fragment; a null
			// token becomes empty, so it binds as %% and matches any non-null Provider.
			if ((strProvider != null) && strProvider.Length > 0)
			{
				if (strTokenProvider1 == null)
				{
					strTokenProvider1 = "";
				}

				if (strTokenProvider2 == null)
				{
					strTokenProvider2 = "";
				}

				// For example, tokens ab and cd bind as %ab% and %cd%, so a Provider must contain
				// both substrings to pass.
				parameters.Add("?provider1", "%" + strTokenProvider1 + "%");
				parameters.Add("?provider2", "%" + strTokenProvider2 + "%");
			}

			if ((strFacilityName != null) && strFacilityName.Length > 0)
			{
				parameters.Add("?facility", strFacilityName);
			}

			// The query returns TeleHealthJoinURL and TeleHealthHostURL as empty strings so the
			// DataTable already has those columns when the loop below writes into them;
			// ToolTipText is likewise returned blank.
			var data = Client.GetDataSet(strSQL, parameters);

			// Collects the ApptId of every returned row; these ids are the keys for the telehealth
			// lookup.
			var listApptIds = data.Tables[0].AsEnumerable()
				.Select(row => Convert.ToInt32(row["ApptId"]))
				.ToList();

			// With no appointments the second lookup is skipped and the data is returned as
			// queried.
			if (listApptIds.Count > 0)
			{
				// The practice lookup returns rows keyed by PatientAppointmentId carrying the two
				// URLs; appointments absent from it keep their empty URL columns.
				var resultData = Client.PatientAppointmentTelehealth.GetDataFromPractice(listApptIds);
				if (resultData.Tables.Count > 0 && resultData.Tables[0].Rows.Count > 0)
				{
					foreach (DataRow row in resultData.Tables[0].Rows)
					{
						var apptId = Convert.ToInt32(row["PatientAppointmentId"]);
						var joinURL = Convert.ToString(row["TeleHealthJoinURL"]);
						var hostURL = Convert.ToString(row["TeleHealthHostURL"]);
						// DataTable.Select with a filter such as ApptId=42 returns the matching
						// rows, and every match gets the same pair of URLs written in place.
						foreach (DataRow rowAppointment in data.Tables[0].Select("ApptId=" + apptId.ToString()))
						{
							rowAppointment["TeleHealthJoinURL"] = joinURL;
							rowAppointment["TeleHealthHostURL"] = hostURL;
						}
					}
				}
			}

			return data;
		}

		/// <summary>
		/// Bundles the day's patient appointments, under the name PatientAppointments, with the
		/// day's office appointments when bShowOfficeAppts is set. The filter arguments go to
		/// GetAppointmentsForListView unchanged, so provider tokens, facility and the cancelled and
		/// deleted switches behave the same here.
		/// </summary>
		public DataSet GetAppointmentsForDailyWorkflow(DateTime dtAppts, string strProvider, string strTokenProvider1, string strTokenProvider2, string strFacilityName, bool bShowOfficeAppts, bool bShowCancelledAppointments, bool bShowDeletedAppointments)
		{
			var dsAppts = new DataSet();
			dsAppts.AddDataTables(this.GetAppointmentsForListView(dtAppts, strProvider, strTokenProvider1, strTokenProvider2, strFacilityName, bShowCancelledAppointments, bShowDeletedAppointments), "PatientAppointments");
			if (bShowOfficeAppts)
			{
				// The range runs from midnight to one second before the next midnight, matching
				// the bounds GetAppointmentsForListView uses for the same day.
				dsAppts.AddDataTables(this.Client.OfficeAppointments.GetByRange(dtAppts.Date, dtAppts.Date.AddDays(1).AddSeconds(-1)), "OfficeAppointments");
			}
			return dsAppts;
		}

		/// <summary>
		/// Returns every appointment of one patient, including cancelled, no-show and deleted ones,
		/// newest first, together with a LabelInfo table from Client.Patients.GetForLabelById. The
		/// Tag columns repeat PatientId and ApptDate and carry two flags: Tag3 is true when the
		/// patient has more than one non-cancelled, non-deleted appointment on that calendar date,
		/// and Tag4 is the event type's TeleHealth value or 0.
		/// </summary>
		public DataSet GetForListView(int nPatientId, bool bIncludeLabelPatientInfoText2 = false, bool bShowConsentContactNumbers = false, bool bIncludePatientNumber = false, string strCulturePhoneFormat = "")
		{
			// The grouped subquery counts appointments per calendar date and is limited to this
			// patient through ?patientid, which the outer WHERE also uses; one dictionary entry
			// binds both. An appointment whose date has no group, such as a lone cancelled one,
			// gets count 0, so Tag3 is false.
			var strSQL = @"SELECT 
                                PatientAppointments.ApptId,
                                PatientAppointments.ApptDate,
                                PatientAppointments.ApptDuration,
                                PatientAppointments.Facility,
                                PatientAppointments.Provider,
                                PatientAppointments.Reason,
                                PatientAppointments.Approved,
                                PatientAppointments.Cancelled,
                                PatientAppointments.NoShow,
                                PatientAppointments.Comments,
                                PatientAppointments.DeletedUserId,
                                IFNULL(EventType.Code, '') AS EventTypeCode, 
                                IFNULL(EventType.Name, '') AS EventTypeName,
                                IFNULL(EventType.Surgery, 0) AS Surgery,
                                PatientAppointments.PatientId as Tag1,
                                PatientAppointments.ApptDate AS Tag2,
                                IFNULL(PatientAppointmentByDate.ApptsByDate, 0) > 1 as Tag3,
                                IFNULL(EventType.TeleHealth, 0) AS Tag4
                            FROM 
                                PatientAppointments 
                            LEFT JOIN EventType ON EventType.EventTypeId=PatientAppointments.EventTypeId 
                            LEFT JOIN ( 
	                            SELECT 
	                              PatientId, 
	                              DATE(ApptDate) AS ApptDate, 
	                              COUNT(PatientId) AS ApptsByDate
	                            FROM PatientAppointments 
	                            WHERE PatientAppointments.DeletedUserID = 0 
	                              AND PatientAppointments.Cancelled = 0 
                                  AND PatientAppointments.PatientId = ?patientid
	                            GROUP BY PatientId, DATE(ApptDate)) AS PatientAppointmentByDate ON PatientAppointments.Patientid = PatientAppointmentByDate.PatientId AND DATE(PatientAppointments.ApptDate) = PatientAppointmentByDate.ApptDate
                            WHERE 
                                PatientAppointments.PatientId = ?patientid 
                            ORDER BY PatientAppointments.ApptDate Desc";

			var parameters = new Dictionary<string, object>
			{
				{"?patientid", nPatientId}
			};

			var dsAppts = new DataSet();
			dsAppts.AddDataTables(Client.GetDataSet(strSQL, parameters), "PatientAppointments");
			// The four optional arguments only shape the label data and are forwarded unchanged.
			dsAppts.AddDataTables(Client.Patients.GetForLabelById(nPatientId, bIncludeLabelPatientInfoText2, bShowConsentContactNumbers, bIncludePatientNumber, strCulturePhoneFormat), "LabelInfo");
			return dsAppts;
		}

		/// <summary>
		/// Returns up to four of the patient's most recent non-deleted appointments, cancelled ones
		/// included, each as an id and a description built from month/day/year, a 12-hour time,
		/// provider and reason joined by dashes. In MySQL, CONCAT yields NULL when any argument is
		/// NULL, so a missing provider or reason makes the whole description NULL.
		/// </summary>
		public DataSet GetForMenu(int nPatientId)
		{
			var strSQL = @"SELECT apptid, 
                                 CONCAT( DATE_FORMAT(apptdate,'%m/%d/%Y'), ', ', DATE_FORMAT(apptdate, '%h:%i'), ' - ', provider, ' - ',  reason) AS description 
                            FROM PatientAppointments 
                            WHERE PatientAppointments.DeletedUserID = 0 
                                AND PatientId=?patientid 
                            ORDER BY ApptDate Desc LIMIT 4";

			var parameters = new Dictionary<string, object>
			{
				{"?patientid", nPatientId}
			};

			return Client.GetDataSet(strSQL, parameters);
		}

		/// <summary>
		/// Lists the patient's non-deleted, non-cancelled appointments newest first, with the same
		/// description text as GetForMenu. The default nApptType of -1, or any negative value,
		/// leaves out the type filter, so appointments of every type are returned.
		/// </summary>
		public DataSet GetPatientForComboBox(int nPatientId, int nApptType = -1)
		{
			var strSql = @"SELECT apptid,
                                 CONCAT( DATE_FORMAT(apptdate,'%m/%d/%Y'), ', ', DATE_FORMAT(apptdate, '%h:%i'), ' - ', provider, ' - ',  reason) AS description
                            FROM PatientAppointments
                                LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            WHERE PatientId = ?PatientId
                                AND PatientAppointments.DeletedUserID = 0 
                                AND PatientAppointments.Cancelled = 0";
			if (nApptType >= 0)
			{
				strSql += " AND ApptType = ?ApptType ";
			}

			strSql += " ORDER BY ApptDate Desc";

			var parameters = new Dictionary<string, object>
			{
				{"?patientid", nPatientId},
				{"?ApptType", nApptType}
			};

			return Client.GetDataSet(strSql, parameters);
		}

		/// <summary>
		/// Lists the patient's non-deleted, non-cancelled appointments of one type dated today or
		/// later, plus the appointment whose id is nNextAppointmentIdTreatmentPlan even when it
		/// lies in the past, newest first with ApptDate included. An id that matches nothing leaves
		/// only the date test in force.
		/// </summary>
		public DataSet GetNextForComboBox(int nPatientId, int nApptType, int nNextAppointmentIdTreatmentPlan)
		{
			var strSql = @"SELECT apptid,
                                 CONCAT( DATE_FORMAT(apptdate,'%m/%d/%Y'), ', ', DATE_FORMAT(apptdate, '%h:%i'), ' - ', provider, ' - ',  reason) AS description, ApptDate                                  
                            FROM PatientAppointments
                                LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            WHERE PatientId = ?PatientId
                                AND PatientAppointments.DeletedUserID = 0 
                                AND PatientAppointments.Cancelled = 0
                                AND ApptType = ?ApptType
                                AND (DATE(ApptDate) >= ?initialDate OR PatientAppointments.apptid = ?nextAppointmentIdTreatmentPlan)
                            ORDER BY ApptDate Desc";

			// ?initialDate is the date part of the server clock from JaltaLioClock, and the SQL
			// compares it with DATE(ApptDate), so appointments earlier today still count as today.
			var parameters = new Dictionary<string, object>
			{
				{"?patientid", nPatientId},
				{"?ApptType", nApptType},
                {"?initialDate", this.Client.JaltaLioClock.GetServerDateTime().Date},
				{"?nextAppointmentIdTreatmentPlan", nNextAppointmentIdTreatmentPlan}
			};

			return Client.GetDataSet(strSql, parameters);
		}

		/// <summary>
		/// Returns the appointment only when its id, patient and type all match and it is neither
		/// deleted nor cancelled; the id alone is not enough.
		/// </summary>
		public DataRow GetByIdPatientIdAppType(int nApptId, int nPatientId, int nApptType)
		{
			var strSql = @"SELECT apptid, ApptDate                                  
                            FROM PatientAppointments
                                LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            WHERE PatientId = ?PatientId
                                AND PatientAppointments.DeletedUserID = 0 
                                AND PatientAppointments.Cancelled = 0
                                AND ApptType = ?ApptType
                                AND PatientAppointments.apptid = ?apptid";

			var parameters = new Dictionary<string, object>
			{
				{"?patientid", nPatientId},
				{"?ApptType", nApptType},
				{"?apptid", nApptId}
			};

			return Client.GetDataRow(strSql, parameters);
		}

		/// <summary>
		/// Reads one appointment id from a treatment plan, choosing the column by the event type's
		/// appttype: 0 gives nextapptdateid, 1 gives proceduredateid, and a null in the chosen
		/// column becomes 0. The event type is joined by its id alone, not through the plan, so
		/// each id simply selects one row. Any other appttype makes the CASE yield NULL, and a
		/// missing plan or event type yields no row.
		/// </summary>
		public int GetNextAppointmentId(int nEventTypeId, int nPatientTreatmentPlanId)
		{
			var strSql = @"SELECT
                          CASE WHEN eventtype.appttype = 0 THEN IFNULL(patienttreatmentplans.nextapptdateid,0) /* next consult */
                               WHEN eventtype.appttype = 1 THEN IFNULL(patienttreatmentplans.proceduredateid,0)  /* next procedure */
                          END As nextappointmentid
                        FROM patienttreatmentplans
                        INNER JOIN eventtype ON eventtype.eventtypeid = ?eventTypeId
                        WHERE patienttreatmentplans.patienttreatmentplanid = ?patientTreatmentPlanId";

			var parameters = new Dictionary<string, object>
			{
				{"?eventTypeId", nEventTypeId},
				{"?patientTreatmentPlanId", nPatientTreatmentPlanId}
			};

			return Client.GetValue<int>(strSql, parameters);
		}

		/// <summary>
		/// Builds patient choices for a date-range combo box: two fixed entries, -1 for all
		/// scheduled patients and -2 for search results, come first, then each distinct non-deleted
		/// patient with an approved, non-cancelled, non-deleted appointment in range, labelled
		/// first name, comma, last name. Both dates are cut to their date part and compared with
		/// DATE(ApptDate), so the range includes all of both end days.
		/// </summary>
		public DataSet GetForComboBox(DateTime dtDateFrom, DateTime dtDateTo)
		{
			var strSql = @"SELECT DISTINCT Patients.PatientId, 
                                CONCAT(Patients.FirstName, ', ', Patients.LastName) AS Name
                            FROM PatientAppointments
                                INNER JOIN Patients ON (PatientAppointments.PatientId = Patients.PatientId)
                            WHERE Patients.DeletedUserId = 0
                                AND PatientAppointments.DeletedUserId = 0
                                AND PatientAppointments.Cancelled = 0
                                AND PatientAppointments.Approved = 1
                                AND DATE(PatientAppointments.ApptDate) BETWEEN ?datefrom AND ?dateto
                            ORDER BY Patients.FirstName, Patients.LastName";

			var parameters = new Dictionary<string, object>
			{
				{"?datefrom", dtDateFrom.Date},
				{"?dateto", dtDateTo.Date}
			};

			var dataSet = new[]
			{
				new Pair<int, string>(-1, "<All Patients Scheduled>"),
				new Pair<int, string>(-2, "<Search Results>")
			}.ToDataSet();

			var dsTemp = Client.GetDataSet(strSql, parameters);
			// A null or table-less result leaves only the two fixed entries; otherwise
			// DataSet.Merge combines the query rows into the prebuilt DataSet.
			if (dsTemp != null && dsTemp.Tables.Count > 0)
			{
				dataSet.Merge(dsTemp);
			}

			return dataSet;
		}

		/// <summary>
		/// Lists non-deleted patients with approved, non-cancelled, non-deleted appointments
		/// between the two days, optionally limited to sets of facility ids and provider ids.
		/// Facility and provider are stored on the appointment as names, so they are joined to
		/// servicefacilities and providers by name and the filters compare the resulting ids; an
		/// unmatched name leaves a null id that fails any filter.
		/// </summary>
		public DataSet GetDateRangeForListView(DateTime dtStartIn, DateTime dtEndIn, ArrayList alAppDRFacility, ArrayList alAppDRProvider)
		{
			var listParameters = new Dictionary<string, object>();
			string strFacilityQuery = "";
			if ((alAppDRFacility != null) && alAppDRFacility.Count > 0)
			{
				// The loop ORs one comparison per id inside one parenthesized group. After the
				// first pass, Replace turns the leading AND into OR and Remove(4, 1) drops the
				// character at index 4, the opening parenthesis, so later terms carry none. With
				// two ids the result is " AND (servicefacilities.servicefacilityid=?facility0 OR
				// servicefacilities.servicefacilityid=?facility1)".
				string strFirstFacilityQuery = " AND (servicefacilities.servicefacilityid=";
				for (int i = 0; i < alAppDRFacility.Count; i++)
				{
					strFacilityQuery += strFirstFacilityQuery + "?facility" + i;
					listParameters.Add("?facility" + i, alAppDRFacility[i]);
					if (i == 0)
					{
						strFirstFacilityQuery = strFirstFacilityQuery.Replace("AND", "OR");
						strFirstFacilityQuery = strFirstFacilityQuery.Remove(4, 1);
					}
				}

				// Closes the single group; a null or empty list adds no clause at all.
				strFacilityQuery += ")";
			}

			string strProviderQuery = "";
			if ((alAppDRProvider != null) && alAppDRProvider.Count > 0)
			{
				// Same construction as the facility group, giving " AND
				// (providers.providerid=?provider0 OR providers.providerid=?provider1)" for two
				// ids.
				string strFirstProviderQuery = " AND (providers.providerid=";
				for (int i = 0; i < alAppDRProvider.Count; i++)
				{
					strProviderQuery += strFirstProviderQuery + "?provider" + i;
					listParameters.Add("?provider" + i, alAppDRProvider[i]);
					if (i == 0)
					{
						strFirstProviderQuery = strFirstProviderQuery.Replace("AND", "OR");
						strFirstProviderQuery = strFirstProviderQuery.Remove(4, 1);
					}
				}

				strProviderQuery += ")";
			}

			// DISTINCT collapses repeated rows, and the date tests here are strict > and <, unlike
			// the inclusive BETWEEN of the single-day queries.
			var strSQL = @"SELECT DISTINCT
                            PatientAppointments.PatientId,
                            Patients.LastName, 
                            Patients.FirstName,
                            DOB,
                            PatientNumber,
                            PatientAppointments.ApptId,
                            IFNULL(servicefacilities.name, '') as facility,
                            IFNULL(providers.provider, '') as provider,
                            PatientAppointments.Reason,
                            PatientAppointments.ApptDate
                        FROM PatientAppointments
                            INNER JOIN Patients ON (Patients.PatientId = PatientAppointments.PatientID)
                            LEFT JOIN PatientPersonalInfo ON (PatientPersonalInfo.PatientId = Patients.PatientID)
                            LEFT JOIN servicefacilities ON (servicefacilities.name = PatientAppointments.facility)
                            LEFT JOIN providers ON (providers.provider = PatientAppointments.provider)
                        WHERE PatientAppointments.ApptDate>?date1
                            AND PatientAppointments.ApptDate<?date2
                            AND PatientAppointments.Approved=1
                            AND PatientAppointments.Cancelled=0
                            AND Patients.DeletedUserId=0
                            AND PatientAppointments.DeletedUserID=0 " + strFacilityQuery + strProviderQuery + @"
                        ORDER BY LastName, FirstName";

			// Bounds are widened to 00:00:00 of the start day and 23:59:59 of the end day,
			// whatever times the caller passes.
			var dtStart = new DateTime(dtStartIn.Year, dtStartIn.Month, dtStartIn.Day, 0, 0, 0);
			var dtEnd = new DateTime(dtEndIn.Year, dtEndIn.Month, dtEndIn.Day, 23, 59, 59);
			var parameters = new Dictionary<string, object>
			{
				{ "?date1", dtStart },
				{ "?date2", dtEnd }
			};

			// Copies the filter parameters in; their keys, ?facilityN and ?providerN, never
			// collide with ?date1 and ?date2, so Add meets no duplicate key.
			foreach (var listParameter in listParameters)
			{
				parameters.Add(listParameter.Key, listParameter.Value);
			}

			return Client.GetDataSet(strSQL, parameters);
		}

		/// <summary>
		/// Lists patients, not appointments, whose last name falls in a range, filtered by each
		/// patient's main facility id and main provider id from PatientPersonalInfo, with every
		/// row's Checked column set to true. The facility and provider groups are built exactly as
		/// in GetDateRangeForListView. The column name falicily is what the query returns.
		/// </summary>
		public DataSet GetLastNameRangeForListView(string strLastName1, string strLastName2, ArrayList alFacility, ArrayList alProvider)
		{
			var listParameters = new Dictionary<string, object>();
			string strFacilityQuery = "";
			if ((alFacility != null) && alFacility.Count > 0)
			{
				string strFirstFacilityQuery = " AND (servicefacilities.servicefacilityid=";
				for (int i = 0; i < alFacility.Count; i++)
				{
					strFacilityQuery += strFirstFacilityQuery + "?facility" + i;
					listParameters.Add("?facility" + i, alFacility[i]);
					if (i == 0)
					{
						strFirstFacilityQuery = strFirstFacilityQuery.Replace("AND", "OR");
						strFirstFacilityQuery = strFirstFacilityQuery.Remove(4, 1);
					}
				}

				strFacilityQuery += ")";
			}

			string strProviderQuery = "";
			if ((alProvider != null) && alProvider.Count > 0)
			{
				var strFirstProviderQuery = " AND (providers.providerid=";
				for (int i = 0; i < alProvider.Count; i++)
				{
					strProviderQuery += strFirstProviderQuery + "?provider" + i;
					listParameters.Add("?provider" + i, alProvider[i]);
					if (i == 0)
					{
						strFirstProviderQuery = strFirstProviderQuery.Replace("AND", "OR");
						strFirstProviderQuery = strFirstProviderQuery.Remove(4, 1);
					}
				}

				strProviderQuery += ")";
			}

			var strSQL = @"SELECT
                                Patients.PatientId,
                                CONCAT(Patients.LastName, ', ', Patients.FirstName) AS name,
                                DATE_FORMAT(DOB,'%m/%d/%Y') as DOB,
                                PatientNumber,
                                IFNULL(servicefacilities.name, '') as falicily,
                                IFNULL(providers.provider, '') as provider,
                                true as Checked
                            FROM
                                Patients,
                                PatientPersonalInfo
                            LEFT JOIN
                                servicefacilities ON servicefacilities.servicefacilityid=patientpersonalinfo.mainfacilityid
                            LEFT JOIN
                                providers ON providers.providerid=patientpersonalinfo.mainproviderid
                            WHERE
                                Patients.LastName >= ?lastname1
                                AND Patients.LastName < ?lastname2
                                AND PatientPersonalInfo.PatientId=Patients.PatientID
                                AND Patients.DeletedUserId=0 " + strFacilityQuery + strProviderQuery + @"
                            ORDER BY
                                Patients.LastName,
                                Patients.FirstName,
                                Patients.DOB";

			// A blank second name falls back to the first, and ZZZZZ is appended to the upper
			// bound: Sm and a blank bind as Sm and SmZZZZZ, so rows need LastName >= Sm and <
			// SmZZZZZ. A null second name is not replaced and binds as ZZZZZ.
			if (strLastName2 != null && strLastName2.Trim().Length == 0)
			{
				strLastName2 = strLastName1;
			}

			var parameters = new Dictionary<string, object>
			{
				{"?lastname1", strLastName1},
				{"?lastname2", strLastName2 + "ZZZZZ"}
			};

			foreach (var listParameter in listParameters)
			{
				parameters.Add(listParameter.Key, listParameter.Value);
			}

			return Client.GetDataSet(strSQL, parameters);
		}
	}
}
