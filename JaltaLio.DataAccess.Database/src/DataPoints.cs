/*
 * Assembles the patient data that document templates and patient menus read, as DataSets whose
 * tables are found by name. GetByPatientId, GetByPatientIdAndOthers and GetByPatientIdAndOthers1
 * all end in GetByPatientIdAndOthers2, and each fills in defaults on the way:
 * GetByPatientIdAndOthers1 looks up an appointment first, and GetByPatientIdAndOthers switches off
 * the second treatment plan. GetByPatientIdAndOthers2 resolves default insurance, plan and
 * appointment ids through Client lookups. It then builds one SQL batch from a fixed core and
 * optional blocks, grows a parallel list of table names alongside it, binds one parameter
 * dictionary and runs everything in a single Client.GetDataSet call. GetForMenuByPatientId takes a
 * separate path and adds one table per Client menu call.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database {
    /// <summary>
    /// This builds the DataSets used to fill patient document templates and patient menus. Each
    /// table is addressed by name.
    /// </summary>
    public class DataPoints : DataAccessObject, IDataPoints {
        /// <summary>
        /// Passing -1 everywhere means: use the default primary and secondary insurance, load no
        /// quote, bill, plan, communication or appointment, and leave out the charge tables.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId) {
            // With every id at -1 and both flags false, GetByPatientIdAndOthers2 still runs its
            // Client lookups for the default primary policy, the default secondary policy and the
            // insurance count. It appends none of the optional blocks: quote, bill, plan and
            // communication fail their "> 0" tests, and the charge block fails its ">= 0" test.
            // The result holds the core tables plus "PatientStorageId". A template that reads
            // "PatientCharges", "PatientBills" or any plan table finds no such table in this
            // DataSet.
            return GetByPatientIdAndOthers(nPatientId, -1, -1, -1, -1, -1, false, -1, -1, -1, false);
        }

        /// <summary>
        /// This forwards to GetByPatientIdAndOthers2 with no second treatment plan (-1, false).
        /// </summary>
        public DataSet GetByPatientIdAndOthers(int nPatientId,
                                               int nPrimaryInsuranceId,
                                               int nSecondaryInsuranceId,
                                               int nPatientQuoteId,
                                               int nPatientBillId,
                                               int nPatientTreatmentPlanId,
                                               bool bLoadMostRecentTP,
                                               int nPatientCommunicationId,
                                               int nApptId,
                                               int nPatientChargeID,
                                               bool bShowFacilityAddress = false) {
            // Every id parameter is an int, so the compiler cannot catch two ids passed in swapped
            // positions, and the argument order here must track GetByPatientIdAndOthers2 one
            // parameter at a time. The fixed -1 second plan id comes with a false flag. That skips
            // the most-recent lookup, and -1 then fails the "> 0" gate, so no tables with a "2"
            // suffix are appended. The facility-address flag goes last, after the two second-plan
            // values.
            return GetByPatientIdAndOthers2(nPatientId, nPrimaryInsuranceId, nSecondaryInsuranceId, nPatientQuoteId, nPatientBillId,
                                            nPatientTreatmentPlanId, bLoadMostRecentTP, nPatientCommunicationId, nApptId, nPatientChargeID, -1, false, bShowFacilityAddress);
        }

        /// <summary>
        /// Unlike the other overloads, this picks the appointment itself: today's or the next one
        /// for the patient. It passes no facility-address flag.
        /// </summary>
        public DataSet GetByPatientIdAndOthers1(int nPatientId,
                                                int nPrimaryInsuranceId,
                                                int nSecondaryInsuranceId,
                                                int nPatientQuoteId,
                                                int nPatientBillId,
                                                int nPatientTreatmentPlanId,
                                                bool bLoadMostRecentTP,
                                                int nPatientCommunicationId,
                                                int nPatientChargeID) {
            // If no appointment is found and the value returned is not positive, the appointment
            // tables are left out.
            int nApptId = Client.PatientAppointments.GetTodayOrNextIdByPatientId(nPatientId);

            // The looked-up id fills the nApptId slot of GetByPatientIdAndOthers, between the
            // communication id and the charge id. A positive id triggers the telehealth lookup in
            // GetByPatientIdAndOthers2 and appends "PatientAppointmentsForLoadAppts" and
            // "PatientAppointmentsFacilityName". This lets templates filled through this overload
            // show today's or the next appointment without the caller knowing its id. The explicit
            // false keeps the facility-address flag off, and GetByPatientIdAndOthers keeps the
            // second treatment plan disabled.
            return GetByPatientIdAndOthers(nPatientId, nPrimaryInsuranceId, nSecondaryInsuranceId, nPatientQuoteId, nPatientBillId,
                                            nPatientTreatmentPlanId, bLoadMostRecentTP, nPatientCommunicationId, nApptId, nPatientChargeID, false);
        }

        /// <summary>
        /// Ids of zero or less mean "not requested", except for the charge id (see the check before
        /// the charge block) and the insurance ids, which fall back to the patient's defaults.
        /// bShowFacilityAddress is accepted but not read in this method.
        /// </summary>
        public DataSet GetByPatientIdAndOthers2(int nPatientId,
                                                int nPrimaryInsuranceId,
                                                int nSecondaryInsuranceId,
                                                int nPatientQuoteId,
                                                int nPatientBillId,
                                                int nPatientTreatmentPlanId,
                                                bool bLoadMostRecentTP,
                                                int nPatientCommunicationId,
                                                int nApptId,
                                                int nPatientChargeId,
                                                int nPatientTreatmentPlanId2,
                                                bool bLoadMostRecentTP2,
                                                bool bShowFacilityAddress = false) {
            // The culture code is bound as ?CultureCode. For "en-AU" the height and weight queries
            // read the metric columns (HeightCm, Weightkg); for any other culture they read Height
            // and Weight.
            string strCultureCode = Client.GlobalSettings.GetCultureCode();

            // The 0 start value is overwritten on both branches below. The resolved id is bound as
            // ?PatientInsuranceId, which selects the "PatientPrimaryInsurance" row and seeds the
            // carrier exclusion in all four "other insurance" queries. If the id names no
            // PatientInsurance row, the primary table comes back empty. The exclusion subquery
            // then yields NULL, which IFNULL turns into -1, so that slot only excludes a carrier
            // whose id is -1.
            int nPatientInsuranceId = 0;

            // Any id of zero or less falls back to the patient's default primary policy. Explicit
            // ids are taken as given and are not checked against nPatientId.
            if (nPrimaryInsuranceId <= 0) {
                // Both 0 and negative ids reach this call. GetByPatientId passes -1, so on that
                // path the default primary policy is looked up every time. The lookup is its own
                // Client round trip, made before any SQL is built, so the batch later runs with
                // one fixed id rather than computing the default inside SQL. An exception from it
                // leaves the method before the batch is ever sent.
                nPatientInsuranceId = Client.PatientInsurance.GetPrimaryDefautlIdByPatientId(nPatientId);
            } else {
                // An explicit id such as 57 is bound unchanged, so a caller can fill a template
                // with a policy other than the default. That policy's carrier, rather than the
                // default policy's carrier, is then the one left out of "PatientOtherInsurance"
                // and "PatientOtherInsurance2".
                nPatientInsuranceId = nPrimaryInsuranceId;
            }

            // Like the primary id, the 0 start value is always replaced below. The resolved value
            // is bound as ?PatientInsuranceId2, which selects "PatientSecondaryInsurance" and
            // supplies the second carrier in each exclusion list. Example: primary policy 10 with
            // carrier 3 and secondary policy 11 with carrier 8 make the "other insurance" queries
            // skip carriers 3 and 8. Among the patient's remaining policies active now, they
            // choose the one with the lowest insurance type id.
            int nPatientInsuranceId2 = 0;
            // This follows the same rule for the secondary policy. If both resolve to the same
            // policy, the "other insurance" queries exclude only that one carrier.
            if (nSecondaryInsuranceId <= 0) {
                // This resolves independently of the primary. A caller may pass an explicit
                // primary such as 57 and leave the secondary at -1, and this lookup still supplies
                // the patient's default secondary policy. Like the primary lookup, it is a
                // separate Client call made before the batch.
                nPatientInsuranceId2 = Client.PatientInsurance.GetSecondaryDefautlIdByPatientId(nPatientId);
            } else {
                // An explicit secondary id is not compared with the primary id. Passing the same
                // policy for both makes "PatientPrimaryInsurance" and "PatientSecondaryInsurance"
                // hold the same row, and both exclusion slots then name the same carrier.
                nPatientInsuranceId2 = nSecondaryInsuranceId;
            }

            // The count feeds ?PatientInsurancesCount in the bill item query. With more than one
            // policy, "Allowed" is the largest allowed amount across all non-refund insurance
            // payments for that item. Otherwise it comes from the single row joined through the
            // last insurance payment.
            int nInsuranceCount = Client.PatientInsurance.GetCountByPatientId(nPatientId);
            // With nInsuranceCount = 1 the CASE in the bill item query takes its ELSE branch and
            // reads Allowed from the detail row joined through this id. An id that matches no
            // detail row leaves that LEFT JOIN empty, and IFNULL makes Allowed 0. With a count of
            // 2 or more, the CASE computes Allowed from its own subquery, and this id does not
            // feed that column.
            int nLastInsurancePatientBillPaymentId = 0;

            // The non-short-circuit "&" evaluates both operands. Both are plain values here, so
            // the result is the same as "&&". The lookup runs only when no plan id was given and
            // the caller asked for the most recent plan.
            if ((nPatientTreatmentPlanId < 1) & bLoadMostRecentTP) {
                // The plan id parameter is reassigned in place, so the resolved value both gates
                // the plan block ("> 0") and is bound as ?PatientTreatmentPlanId. Cases: id 12
                // with the flag set keeps 12 and skips the lookup. Id -1 with the flag set takes
                // the most recent plan's id. Id -1 with the flag clear stays -1, and no plan
                // tables are appended. A lookup result of 0 or less also leaves the plan block
                // out.
                nPatientTreatmentPlanId = Client.PatientTreatmentPlans.GetMRIdByPatientId(nPatientId);
            }

            // The second plan resolves independently. With both flags set and no ids, both blocks
            // load the same most-recent plan under different table names.
            if ((nPatientTreatmentPlanId2 < 1) & bLoadMostRecentTP2) {
                // The cases mirror the first plan: an explicit second id such as 20 is kept, and a
                // lookup result of 0 or less drops the "...2" tables. The two resolutions do not
                // see each other. An explicit first plan 12 combined with a second flag and id -1
                // resolves the second plan to 12 as well when 12 is the most recent plan, and both
                // plan blocks then describe the same plan.
                nPatientTreatmentPlanId2 = Client.PatientTreatmentPlans.GetMRIdByPatientId(nPatientId);
            }

            // This is one multi-statement batch. Each SELECT becomes one table, in order, and the
            // names in lstDataSetName label them. "Last..." queries use LIMIT 1 and return zero
            // rows when the patient has none. Rows with DeletedUserId = 0 count as live. The
            // "other insurance" queries skip the insurance carriers already chosen as primary and
            // secondary. They keep only policies whose dates cover NOW(), treating a date at or
            // before 1900-01-01 as open-ended, and take the lowest insurance type id. The second
            // pair of those queries also skips the carrier picked by the first pair, so
            // "PatientOtherInsurance2" is the next one in line.
            var strSql = new System.Text.StringBuilder(@"
                SELECT * FROM ClinicalAllergies WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND Active = 1 ORDER BY EntryDate DESC LIMIT 1;
                SELECT 
                    clinicalimmunizations.cimmunizationid, 
                    IFNULL(immunizations.immunization, IFNULL(Vaccines.VaccineName, '')) AS immunization, 
                    clinicalimmunizations.fecha1, 
                    clinicalimmunizations.fecha2, 
                    clinicalimmunizations.fecha3,
                    IFNULL(immunizations.immunizationid, 0) AS immunizationid,
			        clinicalimmunizations.VaccineId,
                    clinicalimmunizations.VaccineStartDate,
                    clinicalimmunizations.AdministeredAmount,
                    clinicalimmunizations.AdministeredUnit,
                    clinicalimmunizations.VaccineLotNumber,
                    clinicalimmunizations.ManufacturerName,
                    clinicalimmunizations.ManufacturerCode,
                    clinicalimmunizations.Active,
                    clinicalimmunizations.OrderDate,
                    clinicalimmunizations.OrderProviderId,
                    clinicalimmunizations.AdministeredStatus,
                    clinicalimmunizations.AdministeredRouteId,
                    clinicalimmunizations.AdministeredSiteId,
                    clinicalimmunizations.AdministeredProviderId,
                    clinicalimmunizations.RegistryStatusId,
                    clinicalimmunizations.RegistryPublicityCodeId,
                    clinicalimmunizations.RegistryProtection,
                    clinicalimmunizations.FundingProgramCategoryId,
                    clinicalimmunizations.RefusalReasonId,
                    clinicalimmunizations.EnteredById,
                    clinicalimmunizations.ExpirationDate, 
                    clinicalimmunizations.ManufacturerId,
                    clinicalimmunizations.RegistryStatusEffectiveDate,
                    clinicalimmunizations.PublicityCodeEffectiveDate,
                    clinicalimmunizations.ProtectionEffectiveDate,
                    clinicalimmunizations.VaccineStatementId_1,
                    clinicalimmunizations.PublishedDate_1,
                    clinicalimmunizations.PresentedDate_1,
                    clinicalimmunizations.VaccineStatementId_2,
                    clinicalimmunizations.PublishedDate_2,
                    clinicalimmunizations.PresentedDate_2,
                    clinicalimmunizations.VaccineStatementId_3,
                    clinicalimmunizations.PublishedDate_3,
                    clinicalimmunizations.PresentedDate_3
                FROM clinicalimmunizations  
                LEFT JOIN immunizations ON(clinicalimmunizations.immunizationid = immunizations.immunizationid)
                LEFT JOIN {SharedTablesPrefix}Vaccines ON(clinicalimmunizations.VaccineId = vaccines.VaccineId)
                WHERE clinicalimmunizations.PatientId = ?PatientId AND clinicalimmunizations.DeletedUserId = 0 
                ORDER BY DATE(clinicalimmunizations.VaccineStartDate) DESC, clinicalimmunizations.cimmunizationid DESC LIMIT 1;
                SELECT * FROM ClinicalDiagnoses WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND Active = 1 AND (LongTerm = 1 OR DATE(EndDate) >= CURDATE()) ORDER BY DATE(EntryDate) DESC, CDiagnosisId DESC LIMIT 1;
                SELECT * FROM clinicalhospitalizations WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY DATE(startdate) DESC LIMIT 1;
                SELECT * FROM ClinicalProcedures WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate Desc LIMIT 1;
                SELECT * FROM ClinicalSurgeries WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY SurgeryDate Desc, Reason LIMIT 1;
                SELECT 
                    patientprecertificationid, precertificationname, precertificationdate, certstatus, procfacilityid, inpatient, obs23hrs, 
                    outpatient, insuranceid, phonenumber, reason, lengthtime, previousattempts, comments, 
                    diagcode1, diagcode2, diagcode3, diagcode4, diagcode5, diagcode6, diagcode7, diagcode8, 
                    EnsAccountID, InsuranceID2, PlaceOfServiceID, InsuranceID1, ProcProviderID, CertificationTypeCode, 
                    ReleaseInfoCode, Authorization, PatientTreatmentPlanid
                FROM PatientPreCertifications 
                WHERE PatientId = ?PatientId AND DeletedUserId = 0 
                ORDER BY PreCertificationDate Desc, PreCertificationName LIMIT 1;
                SELECT IFNULL(group_concat(proccode ORDER BY proccode), '') AS Item FROM patientprecertificationprocedures WHERE patientprecertificationid = (SELECT PatientPrecertificationId FROM PatientPreCertifications WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY PreCertificationDate Desc, PreCertificationName LIMIT 1) ORDER BY description;
                SELECT * FROM ClinicalAllergies WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY entrydate DESC;
                SELECT * FROM ClinicalAllergies WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND Active = 1 ORDER BY entrydate DESC;
                SELECT clinicalimmunizations.cimmunizationid, 
                    IFNULL(immunizations.immunization, IFNULL(Vaccines.VaccineName, '')) AS immunization, 
                    clinicalimmunizations.fecha1, 
                    clinicalimmunizations.fecha2, 
                    clinicalimmunizations.fecha3,
                    IFNULL(immunizations.immunizationid, 0) AS immunizationid,
                    clinicalimmunizations.VaccineId,
                    clinicalimmunizations.VaccineStartDate,
                    clinicalimmunizations.AdministeredAmount,
                    clinicalimmunizations.AdministeredUnit,
                    clinicalimmunizations.VaccineLotNumber,
                    clinicalimmunizations.ManufacturerName,
                    clinicalimmunizations.ManufacturerCode,
                    clinicalimmunizations.Active,
                    clinicalimmunizations.OrderDate,
                    clinicalimmunizations.OrderProviderId,
                    clinicalimmunizations.AdministeredStatus,
                    clinicalimmunizations.AdministeredRouteId,
                    clinicalimmunizations.AdministeredSiteId,
                    clinicalimmunizations.AdministeredProviderId,
                    clinicalimmunizations.RegistryStatusId,
                    clinicalimmunizations.RegistryPublicityCodeId,
                    clinicalimmunizations.RegistryProtection,
                    clinicalimmunizations.FundingProgramCategoryId,
                    clinicalimmunizations.RefusalReasonId,
                    clinicalimmunizations.EnteredById,
                    clinicalimmunizations.ExpirationDate, 
                    clinicalimmunizations.ManufacturerId,
                    clinicalimmunizations.RegistryStatusEffectiveDate,
                    clinicalimmunizations.PublicityCodeEffectiveDate,
                    clinicalimmunizations.ProtectionEffectiveDate,
                    clinicalimmunizations.VaccineStatementId_1,
                    clinicalimmunizations.PublishedDate_1,
                    clinicalimmunizations.PresentedDate_1,
                    clinicalimmunizations.VaccineStatementId_2,
                    clinicalimmunizations.PublishedDate_2,
                    clinicalimmunizations.PresentedDate_2,
                    clinicalimmunizations.VaccineStatementId_3,
                    clinicalimmunizations.PublishedDate_3,
                    clinicalimmunizations.PresentedDate_3      
                FROM clinicalimmunizations
                    LEFT JOIN immunizations ON clinicalimmunizations.immunizationid = immunizations.immunizationid
                    LEFT JOIN {SharedTablesPrefix}Vaccines ON (clinicalimmunizations.VaccineId = vaccines.VaccineId)
                WHERE patientid = ?PatientId AND DeletedUserId = 0
                ORDER BY DATE(VaccineStartDate) DESC, clinicalimmunizations.cimmunizationid DESC;
                SELECT cdiagnosisid, patientid, entrydate, diagcode, description, Active, longterm, enddate FROM ClinicalDiagnoses WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY DATE(EntryDate) DESC, cdiagnosisid DESC;
                SELECT * FROM ClinicalDiagnoses WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND Active = 1 AND (LongTerm = 1 OR DATE(EndDate) >= CURDATE()) ORDER BY DATE(EntryDate) DESC, CDiagnosisId DESC;
                SELECT * FROM ClinicalHospitalizations WHERE patientid = ?PatientId AND deleteduserid = 0 ORDER BY DATE(startdate) DESC, chospitalizationid DESC;
                SELECT * FROM ClinicalMedications WHERE patientid = ?PatientId AND active = 1 AND LOWER(MedName) != 'up to date' AND deleteduserid = 0 ORDER BY entrydate DESC;
                SELECT * FROM ClinicalProcedures WHERE patientid = ?PatientId AND deleteduserid = 0 ORDER BY entrydate DESC;
                SELECT * FROM ClinicalSurgeries WHERE patientid = ?PatientId AND deleteduserid = 0 ORDER BY surgerydate DESC;
                SELECT clinicalsocialhistory.clinicalsocialhistoryid, clinicalsocialhistory.socialhistorydescriptionid,
                    clinicalsocialhistory.smokingstatusid, clinicalsocialhistory.myjaltalioid,
	                IFNULL(socialhistorydescriptions.label,'') AS SocialHistoryName, IFNULL(smokingstatus.Snomed,'') AS Snomed,
	                CONCAT(IFNULL(smokingstatus.recode,''),' ',IFNULL(smokingstatus.label,'')) AS Detail, clinicalsocialhistory.comments,
                    clinicalsocialhistory.entrydate
                FROM clinicalsocialhistory 
	            LEFT JOIN socialhistorydescriptions ON clinicalsocialhistory.socialhistorydescriptionid= socialhistorydescriptions.socialhistorydescriptionid
	            LEFT JOIN smokingstatus ON clinicalsocialhistory.smokingstatusid = smokingstatus.smokingstatusid 
                WHERE clinicalsocialhistory.patientid = ?PatientId AND clinicalsocialhistory.deleteduserid = 0 ORDER BY snomed DESC, entrydate DESC, clinicalsocialhistoryid DESC;
                SELECT clinicalfamilyhistory.clinicalfamilyhistoryid, clinicalfamilyhistory.entrydate, clinicalfamilyhistory.relationship, clinicalfamilyhistory.comments, 
                    IF(familyhistorydescription.label IS NULL, (IF(clinicalfamilyhistory.familyhistorydescriptionID = 0 AND clinicalfamilyhistory.relationship= '' AND LOWER(comments)='none indicated','None Indicated','')),
                    familyhistorydescription.label) as label
                FROM clinicalfamilyhistory 
                LEFT JOIN familyhistorydescription ON(clinicalfamilyhistory.familyhistorydescriptionID = familyhistorydescription.familyhistorydescriptionID)
                WHERE clinicalfamilyhistoryID IN (SELECT clinicalfamilyhistoryid FROM clinicalfamilyhistory WHERE patientid = ?PatientId AND deleteduserid = 0) 
                AND deleteduserid = 0 ORDER BY entrydate DESC;
                SELECT cc.PathologyDate, ps.PathologySite, pt.PathologyType, cc.pathologycomments
                FROM clinicalchiefcomplaints AS cc
                LEFT JOIN PathologySites AS ps ON cc.PathologySiteId = ps.PathologySiteId
                LEFT JOIN PathologyTypes AS pt ON cc.PathologyTypeId = pt.PathologyTypeId
                WHERE cc.PatientId = ?PatientId AND cc.DeletedUserId = 0 AND cc.PathologyTypeId > 0 ORDER BY cc.PathologyDate DESC;
                SELECT * FROM 
                (
                    SELECT 
                        ClinicalProblems.CProblemId, ClinicalProblems.EntryDate, Problems.Problem, ClinicalProblems.Comments, ClinicalProblems.ActiveProblem, 
	                    ClinicalProblems.InjuryDate, ClinicalProblems.ClaimNumber, ClinicalProblems.ClaimDescription, ClinicalProblems.EndDate, 1 AS TableType 
                    FROM ClinicalProblems, Problems 
                    WHERE ClinicalProblems.PatientId = ?PatientId AND ClinicalProblems.DeletedUserId = 0 AND ClinicalProblems.ProblemId > 0 AND Problems.ProblemId = ClinicalProblems.ProblemId 
                    UNION
                    SELECT
                        ClinicalProblems.CProblemId, ClinicalProblems.EntryDate, 'None Indicated' As Problem, '' AS Comments, 0, ClinicalProblems.InjuryDate, 
	                    0, '', ClinicalProblems.EndDate,2 AS TableType 
                    FROM ClinicalProblems
                    WHERE ClinicalProblems.PatientId = ?PatientId AND LOWER(ClinicalProblems.Comments) = 'none indicated' AND ClinicalProblems.DeletedUserId = 0 
                        AND ClinicalProblems.ProblemId = 0 AND YEAR(ClinicalProblems.EntryDate) > 1900 
                ) AS ClinicalProblems
                ORDER BY ClinicalProblems.EntryDate DESC, Problem;
                SELECT ClinicalChiefComplaints.CChiefComplaintId, ChiefComplaints.ChiefComplaintId, ClinicalChiefComplaints.EntryDate,
                    ChiefComplaints.Complaint,ClinicalChiefComplaints.Comments,
                    IFNULL(chiefcomplaintsize.size, '' ) as Size, IFNULL(chiefcomplaintlocation.location,'') as Location,clinicalChiefComplaints.pathologydate,
                    IFNULL(pathologytypes.pathologytype,'') as pathologytype, clinicalchiefcomplaints.pathologycomments,
                    IFNULL(pathologysites.pathologysite, '' ) as Site
                FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                left JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                left JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                left join pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                left join pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                WHERE ClinicalChiefComplaints.PatientId = ?PatientId 
                AND ClinicalChiefComplaints.DeletedUserId = 0 ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint;
                SELECT ClinicalChiefComplaints.CChiefComplaintId, ChiefComplaints.ChiefComplaintId, ClinicalChiefComplaints.EntryDate,
                    ChiefComplaints.Complaint,ClinicalChiefComplaints.Comments,
                    IFNULL(chiefcomplaintsize.size, '' ) as Size, IFNULL(chiefcomplaintlocation.location,'') as Location,clinicalChiefComplaints.pathologydate,
                    IFNULL(pathologytypes.pathologytype,'') as pathologytype, clinicalchiefcomplaints.pathologycomments,
                    IFNULL(pathologysites.pathologysite, '' ) as Site
                FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                left JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                left JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                left join pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                left join pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                WHERE ClinicalChiefComplaints.PatientId = ?PatientId 
                AND ClinicalChiefComplaints.DeletedUserId = 0 AND DATE(ClinicalChiefComplaints.entrydate) = Curdate() ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint;
                SELECT ClinicalChiefComplaints.CChiefComplaintId, ChiefComplaints.ChiefComplaintId, ClinicalChiefComplaints.EntryDate,
                    ChiefComplaints.Complaint,ClinicalChiefComplaints.Comments,
                    IFNULL(chiefcomplaintsize.size, '' ) as Size, IFNULL(chiefcomplaintlocation.location,'') as Location,clinicalChiefComplaints.pathologydate,
                    IFNULL(pathologytypes.pathologytype,'') as pathologytype, clinicalchiefcomplaints.pathologycomments,
                    IFNULL(pathologysites.pathologysite, '' ) as Site
                FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                left JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                left JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                left join pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                left join pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                WHERE ClinicalChiefComplaints.PatientId = ?PatientId 
                AND ClinicalChiefComplaints.DeletedUserId = 0 AND ClinicalChiefComplaints.entrydate < Curdate() ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint;
                SELECT ClinicalProducts.CProductId, Products.ProductName, Products.Style, Recipients.RecipientOrganization, Products.Disabled, ClinicalProducts.Qty, ClinicalProducts.Cost, 
                    ClinicalProducts.DateUsed, ClinicalProducts.LotNumber, ClinicalProducts.SerialNumber 
                FROM (Products, ClinicalProducts) 
                LEFT JOIN Recipients ON Recipients.RecipientId=Products.ManufacturerId 
                WHERE ClinicalProducts.PatientId = ?PatientId AND ClinicalProducts.DeletedUserId = 0 AND Products.ProductID = ClinicalProducts.ProductID AND DATE(DateUsed) = CURDATE() ORDER BY DateUsed Desc;
                SELECT ClinicalProducts.CProductId, Products.ProductName, Products.Style, Recipients.RecipientOrganization, Products.Disabled, ClinicalProducts.Qty, ClinicalProducts.Cost, 
                    ClinicalProducts.DateUsed, ClinicalProducts.LotNumber, ClinicalProducts.SerialNumber 
                FROM (Products, ClinicalProducts) 
                LEFT JOIN Recipients ON Recipients.RecipientId=Products.ManufacturerId 
                WHERE ClinicalProducts.PatientId = ?PatientId AND ClinicalProducts.DeletedUserId = 0 AND Products.ProductID = ClinicalProducts.ProductID AND DateUsed < CURDATE() ORDER BY DateUsed Desc;
                SELECT * FROM PatientAppointments WHERE DeletedUserId = 0 AND Cancelled = 0 AND PatientId = ?PatientId ORDER BY ApptDate DESC LIMIT 1;
                SELECT ClinicalProblems.CProblemId, ClinicalProblems.EntryDate,
                    IFNULL(Problems.Problem, IF(ClinicalProblems.ProblemId=0 AND LOWER(Comments)='none indicated','None Indicated','')) As Problem,
                    ClinicalProblems.Comments, ClinicalProblems.ActiveProblem, ClinicalProblems.InjuryDate, ClinicalProblems.ClaimNumber, 
                    ClinicalProblems.ClaimDescription, ClinicalProblems.EndDate
                FROM ClinicalProblems
                LEFT JOIN Problems ON(Problems.ProblemId = ClinicalProblems.ProblemId)
                WHERE ClinicalProblems.PatientId = ?PatientId AND ClinicalProblems.DeletedUserId = 0
                  AND IF(ClinicalProblems.ProblemId > 0, IFNULL(Problems.ProblemId, 0) > 0, LOWER(ClinicalProblems.Comments) = 'none indicated' AND YEAR(ClinicalProblems.EntryDate) > 1900)
                ORDER BY ClinicalProblems.EntryDate DESC, Problem LIMIT 1;
                SELECT cvs.*, IFNULL(st.Description, '---') AS skintype FROM ClinicalVitalSigns cvs
                LEFT JOIN {SharedTablesPrefix}skintypes st ON cvs.skintypeid = st.skintypeid
                WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate Desc, CVitalSignId DESC LIMIT 1;

                SELECT ClinicalInjectables.CInjectableId AS Item, ClinicalInjectables.EntryDate, ClinicalInjectables.Injectable, ClinicalInjectableLots.LotNumber,
                    ClinicalInjectableLots.ExpirationDate, ClinicalInjectableLots.Dilution, ClinicalInjectionSites.Site, ClinicalInjectionSites.Units, 
                    ClinicalInjectionSites.Comments, ClinicalInjectables.TotalUnits
                FROM ClinicalInjectables, ClinicalInjectionSites, ClinicalInjectableLots
                WHERE ClinicalInjectables.PatientId = ?PatientId AND ClinicalInjectables.DeletedUserId = 0
                    AND ClinicalInjectionSites.PatientId = ClinicalInjectables.PatientId AND ClinicalInjectionSites.CInjectableId = ClinicalInjectables.CInjectableId
                    AND ClinicalInjectionSites.DeletedUserId = 0 AND ClinicalInjectionSites.CInjectableLotId = ClinicalInjectableLots.CInjectableLotId
                    AND DATE(ClinicalInjectables.EntryDate) = (SELECT DATE(entrydate) FROM ClinicalInjectables WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate DESC LIMIT 1)
                ORDER BY ClinicalInjectables.CInjectableId DESC, ClinicalInjectionSites.Site + 0, ClinicalInjectionSites.Site, ClinicalInjectionSites.Units;

                SELECT CInjectableId AS Item FROM ClinicalInjectables WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate Desc, CInjectableId DESC LIMIT 1;
                SELECT * FROM ClinicalLaserTreatments WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate Desc, CLaserTreatmentId DESC LIMIT 1;
                SELECT * FROM ClinicalLaserTreatmentAreas WHERE PatientId = ?PatientId AND CLaserTreatmentId = (SELECT CLaserTreatmentId FROM ClinicalLaserTreatments WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate Desc, CLaserTreatmentId DESC LIMIT 1) AND DeletedUserId = 0 ORDER BY Area, TreatmentNumber;
                SELECT CLaserTreatmentId AS Item FROM ClinicalLaserTreatments WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate Desc, CLaserTreatmentId DESC LIMIT 1;
                SELECT * FROM ClinicalLipoMeasurements WHERE PatientId = ?PatientId AND PreOp = 1 AND DeletedUserId = 0 ORDER BY EntryDate DESC, CLipoMeasurementId DESC LIMIT 1;
                SELECT * FROM ClinicalLipoMeasurements WHERE PatientId = ?PatientId AND PreOp = 0 AND DeletedUserId = 0 ORDER BY EntryDate DESC, CLipoMeasurementId DESC LIMIT 1;
                SELECT ClinicalTEFillVolumeRecords.ctissueexpanderid, ClinicalTEFillVolumeRecords.entrydate, ClinicalTEFillVolumeRecords.ccfillvolume, ClinicalTEFillVolumeRecords.cumulativefillvolume, ClinicalTEFillVolumeRecords.comments,
                    IFNULL(ClinicalTissueExpanders.side,'') AS side, IFNULL(ClinicalTissueExpanders.product,'') AS product, IFNULL(ClinicalTissueExpanders.style,'') AS style, IFNULL(ClinicalTissueExpanders.size,'') AS size,
                    IFNULL(ClinicalTissueExpanders.serialnumber,'') AS serialnumber, IFNULL(ClinicalTissueExpanders.Manufacturer,'') AS Manufacturer, IFNULL(ClinicalTissueExpanders.catalognumber,'') AS catalognumber,
                    IFNULL(ClinicalTissueExpanders.lotnumber,'') AS lotnumber
                FROM ClinicalTEFillVolumeRecords
                INNER JOIN ClinicalTissueExpanders ON(ClinicalTEFillVolumeRecords.ctissueexpanderId = ClinicalTissueExpanders.CTissueExpanderId)
                WHERE ClinicalTEFillVolumeRecords.PatientId = ?PatientId AND ClinicalTEFillVolumeRecords.DeletedUserId = 0 AND ClinicalTissueExpanders.DeletedUserId = 0
                  AND ClinicalTissueExpanders.Side = 'Left'
                ORDER BY ClinicalTEFillVolumeRecords.EntryDate Desc, ClinicalTEFillVolumeRecords.CumulativeFillVolume DESC LIMIT 1;
                SELECT ClinicalTEFillVolumeRecords.ctissueexpanderid, ClinicalTEFillVolumeRecords.entrydate, ClinicalTEFillVolumeRecords.ccfillvolume, ClinicalTEFillVolumeRecords.cumulativefillvolume, ClinicalTEFillVolumeRecords.comments,
                    IFNULL(ClinicalTissueExpanders.side,'') AS side, IFNULL(ClinicalTissueExpanders.product,'') AS product, IFNULL(ClinicalTissueExpanders.style,'') AS style, IFNULL(ClinicalTissueExpanders.size,'') AS size,
                    IFNULL(ClinicalTissueExpanders.serialnumber,'') AS serialnumber, IFNULL(ClinicalTissueExpanders.Manufacturer,'') AS Manufacturer, IFNULL(ClinicalTissueExpanders.catalognumber,'') AS catalognumber,
                    IFNULL(ClinicalTissueExpanders.lotnumber,'') AS lotnumber
                FROM ClinicalTEFillVolumeRecords
                INNER JOIN ClinicalTissueExpanders ON(ClinicalTEFillVolumeRecords.ctissueexpanderId = ClinicalTissueExpanders.CTissueExpanderId)
                WHERE ClinicalTEFillVolumeRecords.PatientId = ?PatientId AND ClinicalTEFillVolumeRecords.DeletedUserId = 0 AND ClinicalTissueExpanders.DeletedUserId = 0
                  AND ClinicalTissueExpanders.Side = 'Right'
                ORDER BY ClinicalTEFillVolumeRecords.EntryDate Desc, ClinicalTEFillVolumeRecords.CumulativeFillVolume DESC LIMIT 1;
                SELECT * FROM ClinicalImplants WHERE PatientId = ?PatientId AND Side = 'Left' AND DeletedUserId = 0 ORDER BY EntryDate DESC, CImplantId DESC LIMIT 1;
                SELECT * FROM ClinicalImplants WHERE PatientId = ?PatientId AND Side = 'Right' AND DeletedUserId = 0 ORDER BY EntryDate DESC, CImplantId DESC LIMIT 1;
                SELECT * FROM ClinicalMassages WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate DESC, CMassageId DESC LIMIT 1;
                SELECT * FROM ClinicalFacials WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate DESC, CFacialId DESC LIMIT 1;
                SELECT * FROM ClinicalMicroderms WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate DESC, CMicrodermId DESC LIMIT 1;
                SELECT * FROM ClinicalPeels WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate DESC, CPeelId DESC LIMIT 1;
                SELECT * FROM ClinicalWaxings WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate DESC, CWaxingId DESC LIMIT 1;
                SELECT ClinicalProducts.CProductId, Products.ProductName, Products.Style,
                    Recipients.RecipientOrganization, Products.Disabled, ClinicalProducts.Qty, ClinicalProducts.Cost, ClinicalProducts.DateUsed, 
                    ClinicalProducts.LotNumber, ClinicalProducts.SerialNumber
                FROM (Products, ClinicalProducts)
                LEFT JOIN Recipients ON(Recipients.RecipientId = Products.ManufacturerId)
                WHERE ClinicalProducts.PatientId = ?PatientId AND ClinicalProducts.DeletedUserId = 0 AND Products.ProductId = ClinicalProducts.ProductId
                ORDER BY ClinicalProducts.DateUsed DESC, ClinicalProducts.CProductId DESC LIMIT 1;
                SELECT PD.PharmacyGuId AS Item
                FROM Prescriptions P
                INNER JOIN PrescriptionDetails PD ON(P.PrescriptionId = PD.PrescriptionId)
                INNER JOIN Prescribers ON(Prescribers.PrescriberId = P.PrescriberId)
                INNER JOIN Staff ON(Staff.StaffId = P.StaffId)
                WHERE P.PatientId = ?PatientId
                ORDER BY P.PrescriptionId DESC LIMIT 1;
                SELECT P.*
                FROM Prescriptions P
                INNER JOIN PrescriptionDetails PD ON(P.PrescriptionId = PD.PrescriptionId)
                INNER JOIN Prescribers ON(Prescribers.PrescriberId = P.PrescriberId)
                INNER JOIN Staff ON(Staff.StaffId = P.StaffId)
                WHERE P.PatientId = ?PatientId
                ORDER BY P.PrescriptionId DESC LIMIT 1;
                SELECT
                    P.PrescriberId AS Old_PrescriberId, P.StaffId, P.PrescriberLocationId, P.PrescriptionId, P.PrescribedDate, P.Allergies, P.Comments, PFPS.Pharmacy_StoreName AS PharmName, PFPS.Pharmacy_City AS PharmCity,
                    PFPS.Pharmacy_Address1 AS PharmLocation, PFPS.Pharmacy_Address2 AS PharmAddress, PFPS.Pharmacy_Telephone1 AS PharmPhone, PFPS.Pharmacy_Fax AS PharmFax, PD.ServiceFacilityId, PD.Provider,
                    CASE WHEN PROV_BY_ID.ProviderId IS NULL
                        THEN
                        CASE WHEN PROV_BY_NAME.ProviderId IS NULL
                            THEN
                                0
                            ELSE
                                PROV_BY_NAME.ProviderId
                            END
                        ELSE
                            PROV_BY_ID.ProviderId
                    END AS PrescriberId
                FROM Prescriptions P
                INNER JOIN PrescriptionDetails PD ON(P.PrescriptionId = PD.PrescriptionId)
                INNER JOIN Prescribers ON(Prescribers.PrescriberId = P.PrescriberId)
                INNER JOIN Staff ON(Staff.StaffId = P.StaffId)
                INNER JOIN PharmaciesFromPrescribeService PFPS ON(PD.PharmacyGuId = PFPS.PharmacyGuId)
                LEFT JOIN Providers PROV_BY_ID ON(PD.ProviderID = PROV_BY_ID.ProviderId)
                LEFT JOIN Providers PROV_BY_NAME ON(PD.Provider = PROV_BY_NAME.Provider)
                WHERE P.PatientId = ?PatientId
                ORDER BY P.PrescriptionId DESC LIMIT 1;
                SELECT * FROM PrescriptionDetails WHERE PrescriptionId = (SELECT Prescriptions.PrescriptionId FROM Prescriptions, PrescriptionDetails, Prescribers, Staff WHERE Prescriptions.PatientId = ?patientid AND Prescribers.PrescriberId = Prescriptions.PrescriberId AND Staff.StaffId = Prescriptions.StaffId AND PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId ORDER BY Prescriptions.PrescriptionId DESC LIMIT 1);
                SELECT orderid, patientid, ordertemplateid, orderdate, providerid, locname, city, loclocation, address, phone, fax, comments, faxjobid, userid, BillType, Timing, SentTo, SpecimensNumber, hl7File, hl7MessageControlId, ReferringProviderId, IF(CollectionDate > '1900-01-01', CollectionDate, '1900-01-01') AS CollectionDate, ICD9code, PatientInsuranceId1, PatientInsuranceId2, IncludeInsuranceCardCopy, SpecimenForId, SpecimenForOther, ClinicalData, HospitalPatientStatus, HistologyClinicalPhotoAttached, HistologySite, MicrobiologyAerobicBacterial, MicrobiologyFungus, MicrobiologyViral, MicrobiologyOther, Interface, SecondaryInsuranceInformationAttached, ServiceFacility, Requisition FROM Orders WHERE PatientId = ?PatientId ORDER BY OrderDate DESC, OrderId DESC LIMIT 1;
                SELECT ReferringDoctorId AS Item FROM ClinicalOtherProviders WHERE COtherProviderId = (SELECT ReferringProviderId FROM Orders WHERE PatientId = ?PatientId ORDER BY OrderDate DESC, OrderId DESC LIMIT 1);
                SELECT * FROM OrderDiagnoses WHERE OrderId = (SELECT OrderId FROM Orders WHERE Orders.PatientId = ?PatientId ORDER BY Orders.OrderDate Desc, Orders.OrderId DESC LIMIT 1);
                SELECT * FROM OrderServices WHERE OrderId = (SELECT OrderId FROM Orders WHERE Orders.PatientId = ?PatientId ORDER BY Orders.OrderDate Desc, Orders.OrderId DESC LIMIT 1);
                SELECT * FROM OrderHistology WHERE OrderId = (SELECT OrderId FROM Orders WHERE Orders.PatientId = ?PatientId ORDER BY Orders.OrderDate Desc, Orders.OrderId DESC LIMIT 1);
                SELECT cc.PathologyDate, ps.PathologySite, pt.PathologyType, cc.pathologycomments
                FROM clinicalchiefcomplaints AS cc
                LEFT JOIN PathologySites AS ps ON(cc.PathologySiteId = ps.PathologySiteId)
                LEFT JOIN PathologyTypes AS pt ON(cc.PathologyTypeId = pt.PathologyTypeId)
                WHERE cc.PatientId = ?PatientId AND cc.DeletedUserId = 0 AND cc.PathologyTypeId > 0
                ORDER BY cc.PathologyDate DESC LIMIT 1;
                SELECT cvs.*, IFNULL(st.Description, '---') AS skintype FROM ClinicalVitalSigns cvs
                LEFT JOIN {SharedTablesPrefix}skintypes st ON cvs.skintypeid = st.skintypeid
                WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate Desc, CVitalSignId DESC;
                
                SELECT IF(?CultureCode = 'en-AU', HeightCm, Height) AS Item FROM ClinicalVitalSigns WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND DATE(EntryDate) <= DATE(?CurrentDate) AND IF(?CultureCode = 'en-AU', HeightCm > 0, Height > 0) ORDER BY EntryDate Desc, CVitalSignId DESC LIMIT 1;
                SELECT IF(?CultureCode = 'en-AU', Weightkg, Weight) AS Item FROM ClinicalVitalSigns WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND DATE(EntryDate) <= DATE(?CurrentDate) AND IF(?CultureCode = 'en-AU', Weightkg > 0, Weight > 0) ORDER BY EntryDate Desc, CVitalSignId DESC LIMIT 1;
                SELECT * FROM ClinicalPastSurgeries WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY StartDate DESC LIMIT 1;
                SELECT * FROM ClinicalPastSurgeries WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY DATE(StartDate) DESC, CPastSurgeryId DESC;
                SELECT * FROM ClinicalChiefComplaints WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND PathologyTypeId > 0 AND DATE(PathologyDate) = DATE(?CurrentDate) ORDER BY PathologyDate Desc;
                SELECT DATE_FORMAT(clinicalChiefComplaints.pathologydate, '%c/%e/%Y') AS Item
                FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                left JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                left JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                left join pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                left join pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                WHERE ClinicalChiefComplaints.PatientId = ?PatientId AND ClinicalChiefComplaints.DeletedUserId = 0
                ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint LIMIT 1;
                SELECT IFNULL(pathologysites.pathologysite, '' ) AS Item
                FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                left JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                left JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                left join pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                left join pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                WHERE ClinicalChiefComplaints.PatientId = ?PatientId AND ClinicalChiefComplaints.DeletedUserId = 0
                ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint LIMIT 1;
                SELECT IFNULL(pathologytypes.pathologytype,'') AS Item
                FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                left JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                left JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                left join pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                left join pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                WHERE ClinicalChiefComplaints.PatientId = ?PatientId AND ClinicalChiefComplaints.DeletedUserId = 0
                ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint LIMIT 1;
                SELECT clinicalchiefcomplaints.pathologycomments AS Item
                FROM ClinicalChiefComplaints INNER JOIN ChiefComplaints ON ChiefComplaints.ChiefComplaintId=ClinicalChiefComplaints.ChiefComplaintId
                left JOIN chiefcomplaintsize ON chiefcomplaintsize.chiefcomplaintsizeid = clinicalchiefcomplaints.chiefcomplaintsizeid
                left JOIN chiefcomplaintlocation ON chiefcomplaintlocation.chiefcomplaintlocationid = clinicalchiefcomplaints.chiefcomplaintlocationid
                left join pathologytypes on pathologytypes.pathologytypeid = clinicalchiefcomplaints.pathologytypeid
                left join pathologysites on pathologysites.pathologysiteid = clinicalchiefcomplaints.pathologysiteid
                WHERE ClinicalChiefComplaints.PatientId = ?PatientId AND ClinicalChiefComplaints.DeletedUserId = 0
                ORDER BY ClinicalChiefComplaints.EntryDate Desc, ChiefComplaints.Complaint LIMIT 1;
                SELECT * FROM Patients WHERE PatientId = ?PatientId;
                SELECT GROUP_CONCAT(Races.Description ORDER BY Races.Description SEPARATOR ', ') AS Item FROM PatientRaces INNER JOIN {SharedTablesPrefix}Races ON(PatientRaces.RaceId = Races.RaceId) WHERE PatientId = ?PatientId;
                SELECT p.*, IFNULL(IF(rs.description = '' OR rs.description = null, rs.label, rs.description),'') As ReferralSource, 
                    IFNULL(ph.PharmName,'') AS PharmacyName, IFNULL(rd1.name,'') AS ReferringProvider, IFNULL(rd2.name,'') AS PrimaryCareProvider 
                FROM PatientPersonalInfo p 
	            LEFT JOIN RefSource rs ON rs.refsourceid = p.refsourceid 
	            LEFT JOIN Pharmacies ph ON ph.pharmacyid = p.pharmacy 
	            LEFT JOIN ClinicalOtherProviders cop1 ON cop1.cotherproviderid = p.cotherproviderid 
	            LEFT JOIN ReferringDoctors rd1 ON rd1.referringdoctorid = cop1.referringdoctorid 
	            LEFT JOIN ClinicalOtherProviders cop2 ON cop2.cotherproviderid = p.cprimaryproviderid 
	            LEFT JOIN ReferringDoctors rd2 ON rd2.referringdoctorid = cop2.referringdoctorid 
                WHERE p.PatientId = ?PatientId;
                SELECT ROUND(IFNULL(SUM(balancedue), 0), 2) AS Item FROM patientbills WHERE deleteduserid = 0 AND Locked = 1 AND patientid = ?PatientId;
                SELECT ReferringDoctorId FROM ClinicalOtherProviders WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND COtherProviderId = (SELECT cotherproviderid FROM PatientPersonalInfo WHERE PatientId=?patientId);
                SELECT IF(ReferringDoctors.FirstName = '' AND ReferringDoctors.LastName = '', ReferringDoctors.Name, CONCAT(ReferringDoctors.FirstName, ' ', ReferringDoctors.LastName)) AS Item
                FROM ReferringDoctors
                INNER JOIN ClinicalOtherProviders ON(ReferringDoctors.ReferringDoctorId = ClinicalOtherProviders.ReferringDoctorId)
                WHERE ClinicalOtherProviders.COtherProviderId = (SELECT CPrimaryProviderId FROM PatientPersonalInfo WHERE PatientId = ?PatientId);
                SELECT * FROM ClinicalOtherProviders WHERE PatientId = ?PatientId AND DeletedUserId = 0;
                SELECT * FROM PatientPresentAddress WHERE PatientId = ?PatientId;
                SELECT * FROM PatientPermAddress WHERE PatientId = ?PatientId;
                SELECT * FROM PatientEmployerAddress WHERE PatientId = ?PatientId;
                SELECT * FROM PatientEmergencyContact WHERE PatientId = ?PatientId;
                SELECT * FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId;
                SELECT CONCAT(lastname, ', ', firstname) AS Item FROM patients WHERE PatientId = ?PatientId;
                SELECT Employer AS Item FROM PatientEmployerAddress WHERE PatientId = ?PatientId;
                SELECT * FROM PatientRespParty WHERE PatientId = ?PatientId;
                SELECT * FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId2;
                SELECT PatientInsurance.PatientInsuranceId AS Item
                FROM PatientInsurance
                INNER JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON(PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                WHERE PatientId = ?PatientId
                AND PatientInsurance.insuranceid NOT IN(IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId), -1), IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId2), -1))
                AND NOW() BETWEEN IF(PatientInsurance.EffectiveDt > '1900-01-01', PatientInsurance.EffectiveDt, '1900-01-01') AND IF(PatientInsurance.ExpiresDt > '1900-01-01', PatientInsurance.ExpiresDt, '2900-01-01')
                ORDER BY ListPatientInsuranceTypes.PatientInsuranceTypeId LIMIT 1;
                SELECT PatientInsurance.*
                FROM PatientInsurance
                INNER JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON(PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                WHERE PatientId = ?PatientId
                AND PatientInsurance.insuranceid NOT IN(IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId), -1), IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId2), -1))
                AND NOW() BETWEEN IF(PatientInsurance.EffectiveDt > '1900-01-01', PatientInsurance.EffectiveDt, '1900-01-01') AND IF(PatientInsurance.ExpiresDt > '1900-01-01', PatientInsurance.ExpiresDt, '2900-01-01')
                ORDER BY ListPatientInsuranceTypes.PatientInsuranceTypeId LIMIT 1;
                SELECT PatientInsuranceId AS Item
                FROM PatientInsurance
                INNER JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON(PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                WHERE PatientId = ?PatientId
                AND PatientInsurance.insuranceid NOT IN
                (
                    IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId), -1), 
                    IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId2), -1), 
                    (
                        SELECT InsuranceId
                        FROM PatientInsurance
                        INNER JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON(PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                        WHERE PatientId = ?PatientId
                        AND PatientInsurance.insuranceid NOT IN(IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId), -1), IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId2), -1))
                        AND NOW() BETWEEN IF(PatientInsurance.EffectiveDt > '1900-01-01', PatientInsurance.EffectiveDt, '1900-01-01') AND IF(PatientInsurance.ExpiresDt > '1900-01-01', PatientInsurance.ExpiresDt, '2900-01-01')
                        ORDER BY ListPatientInsuranceTypes.PatientInsuranceTypeId LIMIT 1
                    )
                )
                AND NOW() BETWEEN IF(PatientInsurance.EffectiveDt > '1900-01-01', PatientInsurance.EffectiveDt, '1900-01-01') AND IF(PatientInsurance.ExpiresDt > '1900-01-01', PatientInsurance.ExpiresDt, '2900-01-01')
                ORDER BY ListPatientInsuranceTypes.PatientInsuranceTypeId LIMIT 1;
                SELECT PatientInsurance.*
                FROM PatientInsurance
                INNER JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON(PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                WHERE PatientId = ?PatientId
                AND PatientInsurance.insuranceid NOT IN
                (
                    IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId), -1), 
                    IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId2), -1), 
                    (
                        SELECT InsuranceId
                        FROM PatientInsurance
                        INNER JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON(PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                        WHERE PatientId = ?PatientId
                        AND PatientInsurance.insuranceid NOT IN(IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId), -1), IFNULL((SELECT InsuranceId FROM PatientInsurance WHERE PatientInsuranceId = ?PatientInsuranceId2), -1))
                        AND NOW() BETWEEN IF(PatientInsurance.EffectiveDt > '1900-01-01', PatientInsurance.EffectiveDt, '1900-01-01') AND IF(PatientInsurance.ExpiresDt > '1900-01-01', PatientInsurance.ExpiresDt, '2900-01-01')
                        ORDER BY ListPatientInsuranceTypes.PatientInsuranceTypeId LIMIT 1
                    )
                )
                AND NOW() BETWEEN IF(PatientInsurance.EffectiveDt > '1900-01-01', PatientInsurance.EffectiveDt, '1900-01-01') AND IF(PatientInsurance.ExpiresDt > '1900-01-01', PatientInsurance.ExpiresDt, '2900-01-01')
                ORDER BY ListPatientInsuranceTypes.PatientInsuranceTypeId LIMIT 1;
                SELECT PharmacyGuid AS Item FROM PatientPersonalInfo WHERE PatientId = ?PatientId;
                SELECT * FROM PharmaciesFromPrescribeService WHERE PharmacyGuid = (SELECT PharmacyGuid FROM PatientPersonalInfo WHERE PatientId = ?PatientId) LIMIT 1;
                SELECT IFNULL(SUM(AwardPoints),0) AS AwardPoints, IFNULL(SUM(AwardPointsAmount),0) AS AwardPointsAmount, IFNULL(SUM((AwardPointsAmount - AwardPointsAmountUsed)),0) AS AwardPointsAmountRemaining
                FROM PatientAwardPoints 
                WHERE PatientId = ?PatientId AND DeletedUserId = 0;
                SELECT * FROM ClinicalVitaminsSupplements WHERE PatientId = ?PatientId AND Active = 1 AND Description != 'Up to date' AND DeletedUserId = 0 ORDER BY EntryDate DESC;
                SELECT * FROM PatientAppointments WHERE Cancelled = 1 AND PatientId = ?PatientId ORDER BY ApptDate DESC LIMIT 1;
            ");

            // The names in this list are matched to the result sets by position, so the nth name
            // labels the nth SELECT in the batch above. Adding, removing or reordering a statement
            // in the SQL without making the same change here shifts every later table onto the
            // wrong name. Templates look tables up by these names, so the spellings must stay
            // exactly as they are, including "AllPhatology", "PatientHeigth" and "PatientWeigth".
            List<string> lstDataSetName = new List<string>(new string[]{
                "LastClinicalAllergy", "LastClinicalImmunization", "LastClinicalDiagnose", "LastClinicalHospitalization", "LastClinicalProcedure", "LastClinicalSurgery", "LastPatientPreCertifications", "PatientPreCertificationsProcCodes", "AllPatientAllergies", "CurrentPatientAllergies", "AllPatientClinicalImmunizations", "AllPatientClinicalDiagnoses", "CurrentPatientClinicalDiagnoses", "AllPatientClinicalHospitalizations", "CurrentClinicalMedications", "AllClinicalProcedures", "AllClinicalSurgeries", "AllClinicalSocialHistory", "AllClinicalFamilyHistory", "AllPhatology", "AllPatientClinicalProblems", "AllClinicalChiefComplaints", "CurrentClinicalChiefComplaints", "HistoryClinicalChiefComplaints", "CurrentProducts", "HistoryProducts", "LastPatientAppointment", "LastPatientProblem", "LastVitalSign", "LastClinicalInjectable", "LastClinicalInjectableId", "LastClinicalLaserTreatment", "ClinicalLaserTreatmentAreas", "LastClinicalLaserTreatmentsId", "LastClinicalLipoMeasurementsPre", "LastClinicalLipoMeasurementsPost", "LastClinicalTEFillVolumeRecordsLeft", "LastClinicalTEFillVolumeRecordsRight", "LastClinicalImplantsLeft", "LastClinicalImplantsRight", "LastClinicalMassages", "LastClinicalFacials", "LastClinicalMicroderms", "LastClinicalPeels", "LastClinicalWaxings", "LastClinicalProducts", "LastPrescriptionPharmacyGuid", "LastPatientPrescription", "LastPatientPrescriptionFromPrescribeService", "PatientPrescriptionDetails", "LastPatientOrder", "ReferringDoctorId", "PatientOrderDiagnoses", "PatientOrderServices", "PatientOrderHistology", "LastClinicalChiefComplaints", "PatientClinicalVitalSigns", "PatientHeigth", "PatientWeigth", "LastClinicalPastSurgery", "AllClinicalPastSurgeries", "CurrentPathologyInfo", "CurrentPathologyDate", "CurrentPathologySite", "CurrentPathologyType", "CurrentPathologyComments", "PatientGeneralInfo", "PatientRaces", "PatientPersonalInfo", "TotalCreditBalanceDue", "ReferringsDoctorIds", "PatientPrimaryCareProvider", "PatientClinicalOtherProviders", "PatientPresentAddress", "PatientPermAddress", "PatientEmployerAddress", "PatientEmergencyContact", "PatientPrimaryInsurance", "PatientName", "EmployerName", "PatientRespParty", "PatientSecondaryInsurance", "PatientInsuranceOtherId", "PatientOtherInsurance", "PatientInsuranceOtherId2", "PatientOtherInsurance2", "PatientPharmacyGuid", "PharmacyFromPrescribeService", "PatientAwardPoints", "CurrentSupplements", "LastAppointmentCancelled"
            });

            // The optional blocks are appended in a fixed order (quote, bill, plan, communication,
            // appointment, charge, second plan). Each appends its names right after its SQL, so
            // positional matching still holds. A new block must append both in the same place.
            if (nPatientQuoteId > 0) {
                // The quote block is the first optional block appended, so its three tables follow
                // the core tables directly. patientbillquoteid holds both bill and quote ids,
                // which is why totals and details are also filtered by ?QuoteFlag. In the detail
                // query, the procedures and products joins also test chargetypeid. A
                // procedureproductid is therefore looked up as a procedure only on procedure
                // charges and as a product only on product charges, and on any other charge type
                // both IFNULLs give ''. The INNER JOIN to patientquotes drops detail rows whose
                // quote row is missing.
                strSql.AppendLine(@"
                    SELECT * FROM PatientQuotes WHERE PatientQuoteId = ?PatientQuoteId;
                    SELECT chargetypeid, TotalTax1, TotalTax2, Totalcost, Totaldiscount, Finaltotal, TotalTax FROM patientchargetotals WHERE patientbillid = ?PatientQuoteId AND BillQuoteFlag = ?QuoteFlag;
                    SELECT chargetypeid, quantity, vPatientchargeDetailDescriptions.description, IFNULL(procedurecategories.name, ''), IFNULL(products.style, ''), priceeach, totaldiscount, totalprice - totaldiscount,
                        userentry, recoveryfacilitynights, quantity * priceeach, IFNULL(procedures.laymansterms,''), IFNULL(procedures.cptcode,''),PatientChargeDetail.patientchargedetailid,
                        IFNULL(vPatientDiscountComments.Comments, ''),
                        IFNULL(vPatientDiscountReasons.Reasons, ''), IFNULL(products.dontprint, 0) AS dontprint,
                        IFNULL(vPatientDiscountReasonsWithAmount.Reasons, '')
                    FROM PatientChargeDetail
                        INNER JOIN vPatientChargeDetailDescriptions ON(PatientChargeDetail.patientchargedetailid = vPatientChargeDetailDescriptions.patientchargedetailid)
                        LEFT JOIN procedures ON(PatientChargeDetail.procedureproductid = procedures.procedureid AND PatientChargeDetail.chargetypeid = ?ChargeTypeProcedures)
                        LEFT JOIN procedurecategories ON(procedures.procedurecategoryid = procedurecategories.procedurecategoryid)
                        LEFT JOIN products ON(PatientChargeDetail.procedureproductid = products.productid AND PatientChargeDetail.chargetypeid = ?ChargeTypeProducts)
                        INNER JOIN patientquotes ON(PatientChargeDetail.patientbillquoteid = patientquotes.patientquoteid)
                        LEFT JOIN vPatientDiscountComments ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountComments.PatientChargeDetailId)
                        LEFT JOIN vPatientDiscountReasons ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountReasons.PatientChargeDetailId)
                        LEFT JOIN vPatientDiscountReasonsWithAmount ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountReasonsWithAmount.PatientChargeDetailId)
                    WHERE patientbillquoteid = ?PatientQuoteId
                        AND billquoteflag = ?QuoteFlag
                    ORDER BY chargetypeid, PatientChargeDetail.patientchargedetailid;
                ");

                // There are three names for the three SELECTs in the quote block, in the same
                // order.
                lstDataSetName.AddRange(new[] {
                    "PatientQuotes", "PatientChargeTotalQuotes", "PatientChargeDetailQuoteItems"
                });
            }

            // Zero and negative bill ids both skip this block. Example: quote 8 and bill 55 give
            // the core tables, then the three quote tables, then the six bill tables, then
            // whatever later blocks apply. With bill 55 and no quote, the six bill tables follow
            // the core tables directly.
            if (nPatientBillId > 0) {
                // This id is used only by the bill item join on patientbillpaymentdetail. When no
                // bill is requested it stays 0, and the parameter is still bound because the
                // dictionary always lists it.
                nLastInsurancePatientBillPaymentId = Client.PatientBillPayments.GetLastInsurancePatientBillPaymentId(nPatientBillId);

                // PatientAwardPointsAmount is an aggregate with no GROUP BY, so it returns one row
                // even when nothing matches, with Item 0. MRChangesGiven takes the latest
                // payment's ChangeGiven through FORMAT(x, 2), so 1234.5 becomes "$1,234.50", and
                // with no payments that table is empty. In the item query, MySQL's IF treats a
                // nonzero PatientBillPaymentId as true, so those lines get a "(Refunded) " prefix.
                // Adjustments sums units times amount: units 2 at 15 and units 1 at -5 give 25.
                // Remaining is totalprice minus totalpaid: 200 and 150 give 50.
                strSql.AppendLine(@"
                    SELECT IFNULL(SUM(AwardPointsAmount), 0) AS Item FROM PatientAwardPoints WHERE PatientBillId = ?PatientBillId AND DeletedUserId = 0;
                    SELECT * FROM PatientBills WHERE PatientBillId = ?PatientBillId;
                    SELECT pbp.PaymentDate, IFNULL(PaymentTypes.Label, '') AS PaymentType, IFNULL(PaymentMethods.Label, '') AS PaymentMethod,
                        pbp.Amount, pbp.Comments, pbp.Gratuity
                    FROM PatientBillPayments pbp
                    LEFT JOIN PaymentTypes ON(PaymentTypes.PaymentTypeId = pbp.PaymentTypeId)
                    LEFT JOIN PaymentMethods ON(PaymentMethods.PaymentMethodId = pbp.PaymentMethodId)
                    WHERE pbp.PatientBillId = ?PatientBillId AND pbp.DeletedUserId = 0
                    ORDER BY pbp.PaymentDate DESC;
                    SELECT CONCAT(?CurrencySymbol, FORMAT(ChangeGiven, 2)) AS Item FROM patientbillpayments WHERE PatientBillId = ?PatientBillId AND DeletedUserId = 0  ORDER BY paymentdate DESC LIMIT 1;
                    SELECT chargetypeid, TotalTax1, TotalTax2, Totalcost, Totaldiscount, Finaltotal, TotalTax FROM patientchargetotals WHERE PatientBillId = ?PatientBillId AND BillQuoteFlag = ?BillFlag;
                    SELECT chargetypeid, quantity, CONCAT(IF(PatientChargeDetail.PatientBillPaymentId, '(Refunded) ', ''), vPatientChargeDetailDescriptions.description), IFNULL(procedurecategories.name, ''), IFNULL(products.style, ''), priceeach, totaldiscount, totalprice - totaldiscount,
                        IFNULL(procedures.cptcode, ''), IFNULL(diagcode, 0), diagcode1, diagcode2, diagcode3, diagcode4, diagcode5, diagcode6, diagcode7, diagcode8,
                        userentry, recoveryfacilitynights, quantity * priceeach, IFNULL(procedures.laymansterms,''), 
                        CASE WHEN ?PatientInsurancesCount > 1 THEN
                            (SELECT
                                IFNULL(MAX(IFNULL(PatientBillPaymentDetail.Allowed, 0)), 0) AS MaxAllowed
                            FROM PatientBillPaymentDetail
                            INNER JOIN PatientBillPayments ON(
                                PatientBillPaymentDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId
                                AND PatientBillPayments.InsurancePayment = 1
                                AND PatientBillPayments.deleteduserid <= 0
                                AND PatientBillPayments.Refund = 0 )
                            WHERE PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)                        
                        ELSE
                            IFNULL(patientbillpaymentdetail.allowed, 0)
                        END AS Allowed, 
                        IFNULL(
                            (
                            SELECT
                                IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0) AS Ajustment
                            FROM PatientBillPaymentDetailAdjustments
                            INNER JOIN patientbillpayments ON (
                                PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpayments.patientbillpaymentid
                                AND patientbillpayments.deleteduserid = 0 )
                            WHERE
                                PatientBillPaymentDetailAdjustments.patientchargedetailid = patientchargedetail.patientchargedetailid
                            ), 0) AS Adjustments,
                        IFNULL(vpatientchargedetailtotalpaid.totalpaid, 0), 
                        (patientchargedetail.totalprice - IFNULL(vpatientchargedetailtotalpaid.totalpaid, 0)) AS remaining, PatientChargeDetail.patientchargedetailid,
                        IFNULL(vPatientDiscountComments.Comments, ''),
                        IFNULL(vPatientDiscountReasons.Reasons, ''), PatientChargeDetail.procedureproductid, IFNULL(products.dontprint, 0) AS dontprint,
                        IFNULL(vPatientDiscountReasonsWithAmount.Reasons, ''),
                        received, receiveddate, IFNULL(providers.provider, '') AS receivedprovider
                    FROM PatientChargeDetail
                        INNER JOIN vPatientChargeDetailDescriptions ON(PatientChargeDetail.patientchargedetailid = vPatientChargeDetailDescriptions.patientchargedetailid)
                        LEFT JOIN vpatientchargedetailtotalpaid ON(PatientChargeDetail.patientchargedetailid = vpatientchargedetailtotalpaid.patientchargedetailid)
                        LEFT JOIN patientbillpaymentdetail ON(patientchargedetail.patientchargedetailid = patientbillpaymentdetail.patientchargedetailid 
                            AND patientbillpaymentdetail.PatientBillPaymentId = ?LastInsurancePatientBillPaymentId)
                        LEFT JOIN procedures ON(PatientChargeDetail.procedureproductid = procedures.procedureid AND PatientChargeDetail.chargetypeid = ?ChargeTypeProcedures)
                        LEFT JOIN procedurecategories ON(procedures.procedurecategoryid = procedurecategories.procedurecategoryid)
                        LEFT JOIN products ON(PatientChargeDetail.procedureproductid = products.productid AND PatientChargeDetail.chargetypeid = ?ChargeTypeProducts)
                        INNER JOIN patientbills ON(PatientChargeDetail.patientbillquoteid = patientbills.patientbillid)
                        LEFT JOIN vPatientDiscountComments ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountComments.PatientChargeDetailId)
                        LEFT JOIN vPatientDiscountReasons ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountReasons.PatientChargeDetailId)
                        LEFT JOIN vPatientDiscountReasonsWithAmount ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountReasonsWithAmount.PatientChargeDetailId)
                        LEFT JOIN providers ON (providers.providerid = PatientChargeDetail.receivedproviderid)
                    WHERE patientbillquoteid = ?PatientBillId
                        AND billquoteflag = ?BillFlag
                    ORDER BY chargetypeid, PatientChargeDetail.patientchargedetailid;
                ");

                // There are six names for the six SELECTs in the bill block.
                lstDataSetName.AddRange(new[] {
                    "PatientAwardPointsAmount", "PatientBills", "PatientBillPayments", "MRChangesGiven", "PatientChargeTotalBills", "PatientChargeDetailBillItems"
                });
            }

            // This tests the plan id after the optional most-recent resolution above, not the
            // value the caller passed. Example: the caller passes -1 with bLoadMostRecentTP true
            // and the lookup returns 12. The block is appended, and every plan query below reads
            // plan 12 through ?PatientTreatmentPlanId.
            if (nPatientTreatmentPlanId > 0) {
                // "PatientNextAppointment" and "PatientProcedureAppointment" follow the plan's
                // NextApptDateId and ProcedureDateId, and a pointer with no live appointment gives
                // an empty table. "PatientPreviousAppointments" is the latest non-cancelled
                // appointment dated before today. "PatientAppointments" lists every non-deleted
                // appointment, oldest first, with the plan id taken from a procedure-of-interest
                // link whose ProcedureCategoryId is 0, or 0 when there is none. An appointment
                // with two such links appears twice. The final SELECT returns the id only if the
                // plan row exists, so an empty "PatientTreatmentPlanId" table shows the id named
                // no plan.
                strSql.AppendLine(@"
                    SELECT * FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId;
                    SELECT * FROM PatientAppointments WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND Cancelled = 0 AND ApptDate < CURDATE() ORDER BY ApptDate DESC LIMIT 1;
                    SELECT * FROM PatientAppointments WHERE ApptId = (SELECT NextApptDateId FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId) AND PatientAppointments.DeletedUserId = 0;
                    SELECT * FROM PatientAppointments WHERE ApptId = (SELECT ProcedureDateId FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId) AND PatientAppointments.DeletedUserId = 0;
                    SELECT ClinicalProblems.CProblemId, ClinicalProblems.EntryDate, 
                        IFNULL(Problems.Problem, IF(ClinicalProblems.ProblemId=0 AND LOWER(Comments)='none indicated','None Indicated','')) As Problem,
                        ClinicalProblems.Comments, ClinicalProblems.ActiveProblem, ClinicalProblems.InjuryDate, 
                        ClinicalProblems.ClaimNumber, ClinicalProblems.ClaimDescription, ClinicalProblems.EndDate 
                    FROM ClinicalProblems
                    LEFT JOIN Problems ON (Problems.ProblemId=ClinicalProblems.ProblemId)
                    WHERE CProblemId = (SELECT CProblemId FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId);
                    SELECT PatientAppointments.apptid, PatientAppointments.apptdate, PatientAppointments.apptduration, 
                        PatientAppointments.provider, PatientAppointments.reason, IFNULL(patientappointmentprocedureofinterests.PatientTreatmentPlanId, 0) AS PatientTreatmentPlanId
                    FROM PatientAppointments 
                    LEFT JOIN  patientappointmentprocedureofinterests ON patientappointmentprocedureofinterests.PatientAppointmentId = PatientAppointments.apptid AND patientappointmentprocedureofinterests.ProcedureCategoryId = 0
                    WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.PatientId = ?PatientId 
                    ORDER BY PatientAppointments.ApptDate;
                    SELECT PatientTreatmentPlanId AS Item FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId;
                ");

                // There are seven names for the seven SELECTs in the plan block.
                // "PatientPreviousAppointments" and "PatientAppointments" depend only on the
                // patient, not the plan.
                lstDataSetName.AddRange(new[] {
                    "PatientTreatmentPlans", "PatientPreviousAppointments", "PatientNextAppointment", "PatientProcedureAppointment", "PatientProblemsForTreatmentPlan", "PatientAppointments", "PatientTreatmentPlanId"
                });
            }

            // Zero and negative ids skip this block. "PatientDOB" depends only on the patient, yet
            // it exists only when a communication is requested. The core "PatientGeneralInfo"
            // table selects every Patients column, DOB included, on every path.
            if (nPatientCommunicationId > 0) {
                // The communication row is selected by its own id alone, with no condition on
                // ?PatientId. The birth date, by contrast, always comes from ?PatientId, so the
                // two tables describe the requested patient and the requested communication
                // independently.
                strSql.AppendLine(@"
                    SELECT DOB AS Item FROM patients WHERE PatientId = ?PatientId;
                    SELECT * FROM PatientCommunications WHERE PatientCommunicationId = ?PatientCommunicationId;
                ");

                // There are two names, for the date of birth and the communication row.
                lstDataSetName.AddRange(new[] {
                    "PatientDOB", "PatientCommunications"
                });
            }

            // This stays empty when there is no appointment or no telehealth row, so the
            // TelehealthJoinURL column is then an empty string rather than null.
            string strTelehealthJoinURL = "";

            // The join URL is fetched through a separate call and injected into the batch as a
            // parameter, not joined in SQL.
            if (nApptId > 0) {
                // The telehealth call runs before the appointment SQL is appended and before the
                // batch executes. It is a separate Client request that takes a list of appointment
                // ids, and this method sends a one-element list. It runs only for positive ids, so
                // GetByPatientId and callers passing 0 make no telehealth request. An exception
                // from it leaves the method before the batch is sent.
                System.Data.DataSet dsTelehealthJoinURL = Client.PatientAppointmentTelehealth.GetDataFromPractice(new System.Collections.Generic.List<int> { nApptId });

                // This guards against an empty result. Only the first row's TeleHealthJoinURL is
                // used.
                if ((dsTelehealthJoinURL.Tables.Count > 0) && (dsTelehealthJoinURL.Tables[0].Rows.Count > 0)) {
                    // Convert.ToString returns an empty string for DBNull, so a row whose URL is
                    // null behaves like a missing row. Reading the column by name throws if the
                    // first table has no TeleHealthJoinURL column.
                    strTelehealthJoinURL = System.Convert.ToString(dsTelehealthJoinURL.Tables[0].Rows[0]["TeleHealthJoinURL"]);
                }
                
                // ?TelehealthJoinURL is selected as a constant, so the appointment row carries the
                // value fetched above rather than anything stored with the appointment. The first
                // query also requires DeletedUserId = 0, so a deleted appointment gives an empty
                // "PatientAppointmentsForLoadAppts". The facility query joins on pa.facility =
                // sf.Name. A facility name matching two ServiceFacilities rows yields two rows,
                // and a name matching none yields zero.
                strSql.AppendLine(@"
                    SELECT PatientAppointments.*,  
                        ?TelehealthJoinURL AS TelehealthJoinURL
                    FROM PatientAppointments
                    WHERE PatientAppointments.ApptId = ?PatientAppointmentId AND PatientAppointments.DeletedUserId = 0;

                    SELECT sf.name, sf.address, sf.city, sf.state, sf.zip, sf.phone, sf.fax, sf.website
                    FROM PatientAppointments pa 
                    INNER JOIN ServiceFacilities sf ON pa.facility = sf.Name
                    WHERE ApptId = ?PatientAppointmentId;
                ");

                // There are two names for the appointment row and its facility, which is matched
                // by facility name rather than id.
                lstDataSetName.AddRange(new[] {
                    "PatientAppointmentsForLoadAppts", "PatientAppointmentsFacilityName"
                });
            }

            // This test is ">= 0", while the other optional blocks use "> 0". Passing -1 leaves
            // the charge tables out, which is what GetByPatientId does. Passing 0 adds them, and
            // because they are then queried with PatientChargeId = 0 they normally come back
            // empty. Callers that expect the "PatientCharges" and "PatientChargeProcedures" tables
            // to exist must pass 0 or more.
            if (nPatientChargeId >= 0) {
                // ?PatientChargeId is the caller's value unchanged, so 0 reaches these queries as
                // an ordinary id and is not replaced by any lookup. Example: charge 0 appends both
                // tables and filters on PatientChargeId = 0, while charge 31 returns charge 31's
                // header and its procedures. Procedures come back in ascending
                // PatientChargeProcedureId order.
                strSql.AppendLine(@"
                    SELECT * FROM PatientCharges WHERE PatientChargeId = ?PatientChargeId;
                    SELECT * FROM PatientChargeProcedures WHERE PatientChargeId = ?PatientChargeId ORDER BY PatientChargeProcedureId;
                ");

                // There are two names for the charge header and its procedures.
                lstDataSetName.AddRange(new[] {
                    "PatientCharges", "PatientChargeProcedures"
                });
            }

            // This mirrors the first plan block against ?PatientTreatmentPlanId2. The names carry
            // a "2" suffix so both plans can coexist in one DataSet.
            if (nPatientTreatmentPlanId2 > 0) {
                // When both plan blocks run, "PatientPreviousAppointments2" and
                // "PatientAppointments2" hold the same rows as their unsuffixed twins, because
                // those two queries read only ?PatientId. Only the plan row, its next and
                // procedure appointments, its problem and the returned id differ. Example: plans
                // 12 and 20 give "PatientTreatmentPlans" for 12 and "PatientTreatmentPlans2" for
                // 20. This block is appended last, so its tables come after every other batch
                // table.
                strSql.AppendLine(@"
                    SELECT * FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId2;
                    SELECT * FROM PatientAppointments WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND Cancelled = 0 AND ApptDate < CURDATE() ORDER BY ApptDate DESC LIMIT 1;
                    SELECT * FROM PatientAppointments WHERE ApptId = (SELECT NextApptDateId FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId2) AND PatientAppointments.DeletedUserId = 0;
                    SELECT * FROM PatientAppointments WHERE ApptId = (SELECT ProcedureDateId FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId2) AND PatientAppointments.DeletedUserId = 0;
                    SELECT ClinicalProblems.CProblemId, ClinicalProblems.EntryDate, 
                        IFNULL(Problems.Problem, IF(ClinicalProblems.ProblemId=0 AND LOWER(Comments)='none indicated','None Indicated','')) AS Problem,
                        ClinicalProblems.Comments, ClinicalProblems.ActiveProblem, ClinicalProblems.InjuryDate, 
                        ClinicalProblems.ClaimNumber, ClinicalProblems.ClaimDescription, ClinicalProblems.EndDate 
                    FROM ClinicalProblems
                    LEFT JOIN Problems ON(Problems.ProblemId=ClinicalProblems.ProblemId)
                    WHERE CProblemId = (SELECT CProblemId FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId2);
                    SELECT PatientAppointments.apptid, PatientAppointments.apptdate, PatientAppointments.apptduration, 
                        PatientAppointments.provider, PatientAppointments.reason, IFNULL(patientappointmentprocedureofinterests.PatientTreatmentPlanId, 0) AS PatientTreatmentPlanId
                    FROM PatientAppointments 
                    LEFT JOIN  patientappointmentprocedureofinterests ON patientappointmentprocedureofinterests.PatientAppointmentId = PatientAppointments.apptid AND patientappointmentprocedureofinterests.ProcedureCategoryId = 0
                    WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.PatientId = ?PatientId 
                    ORDER BY PatientAppointments.ApptDate;
                    SELECT PatientTreatmentPlanId AS Item FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId2;
                ");

                // There are seven names matching the seven SELECTs of the second plan block.
                lstDataSetName.AddRange(new[] {
                    "PatientTreatmentPlans2", "PatientPreviousAppointments2", "PatientNextAppointment2", "PatientProcedureAppointment2", "PatientProblemsForTreatmentPlan2", "PatientAppointments2", "PatientTreatmentPlanId2"
                });
            }

            // Every parameter is bound even when its block was not appended, so unused entries are
            // harmless. The currency symbol is always "$", and the current date comes from the
            // server clock rather than the local machine.
            var dictVariables = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?CurrentDate", Client.JaltaLioClock.GetServerDateTime() },
                { "?CurrencySymbol", "$" },
                { "?CultureCode", strCultureCode },
                { "?PatientId", nPatientId },
                { "?PatientInsuranceId", nPatientInsuranceId },
                { "?PatientInsuranceId2", nPatientInsuranceId2 },
                { "?PatientAppointmentId", nApptId },
                { "?PatientTreatmentPlanId", nPatientTreatmentPlanId },
                { "?PatientTreatmentPlanId2", nPatientTreatmentPlanId2 },
                { "?PatientBillId", nPatientBillId },
                { "?PatientQuoteId", nPatientQuoteId },
                { "?PatientChargeId", nPatientChargeId },
                { "?PatientInsurancesCount", nInsuranceCount },
                { "?PatientCommunicationId", nPatientCommunicationId },
                { "?LastInsurancePatientBillPaymentId", nLastInsurancePatientBillPaymentId },
                { "?BillFlag", BillQuoteFlags.Bill },
                { "?QuoteFlag", BillQuoteFlags.Quote },
                { "?ChargeTypeProcedures", ChargeTypes.Procedure },
                { "?ChargeTypeProducts", ChargeTypes.Product },
                { "?MembershipUserName", Client.LoggedPracticeMembershipUserName },
                { "?TelehealthJoinURL", strTelehealthJoinURL }
            };

            // The SQL text and the name array are handed over together. A count mismatch between
            // statements and names breaks the labelling described at lstDataSetName.
            var dataSetReturn = Client.GetDataSet(strSql.ToString(), dictVariables, 30, null, null, lstDataSetName.ToArray());
            
            // The photo storage id is added after the batch, so "PatientStorageId" is always the
            // last table and is not part of the positional name list.
            dataSetReturn.AddDataTables(Client.PatientPhotos.GetStorageIdByPatientId(nPatientId), "PatientStorageId");

            // The table set depends on the arguments: core tables first, then the optional blocks
            // in append order, then "PatientStorageId". Example: arguments (patient, 0, 0, 0, 55,
            // 0, false, 0, 0, -1, 0, false) give the core tables, the six bill tables and
            // "PatientStorageId". Changing the charge id from -1 to 0 adds "PatientCharges" and
            // "PatientChargeProcedures" just before "PatientStorageId".
            return dataSetReturn;
        }

        /// <summary>
        /// Each list comes from its own call and is stored under a fixed table name. The lipo list
        /// is requested twice, once for pre-op (true) and once for post-op (false), under separate
        /// names.
        /// </summary>
        public System.Data.DataSet GetForMenuByPatientId(int nPatientId) {
            // Unlike the template path, which sends one batch, this issues one Client call per
            // table, one after another in the order below. The table order follows that order.
            // Besides the patient id, the only argument that reaches these calls is the lipo
            // pre-op flag.
            System.Data.DataSet dsReturn = new System.Data.DataSet();
            
            // "PatientAppointments" here is the menu list from GetForMenu. The template path also
            // has a "PatientAppointments" table, built by the plan block's own SQL. The two live
            // in different DataSets and nothing shown ties their columns together, so code that
            // reads one should not rely on the other's layout.
            dsReturn.AddDataTables(Client.PatientAppointments.GetForMenu(nPatientId), "PatientAppointments");
            // The template path keeps its own list of these providers as
            // "PatientClinicalOtherProviders", fetched by its own SQL in the batch. A change to
            // this menu source therefore does not reach templates.
            dsReturn.AddDataTables(Client.ClinicalOtherProviders.GetByPatientForMenu(nPatientId), "ClinicalOtherProviders");
            // This is the first of two tables drawn from the chief-complaint source. The template
            // path splits chief complaints into all, today's, earlier and latest tables with its
            // own date filters.
            dsReturn.AddDataTables(Client.ClinicalChiefComplaints.GetByPatientForMenu(nPatientId), "ClinicalChiefComplaints");
            // The template path builds "AllPatientClinicalProblems" and "LastPatientProblem" in
            // SQL, including rows whose ProblemId is 0 with the comment "none indicated". This
            // menu list comes from ClinicalProblems.GetByPatientForMenu instead.
            dsReturn.AddDataTables(Client.ClinicalProblems.GetByPatientForMenu(nPatientId), "ClinicalProblems");
            // Allergies arrive here as one list. The template path splits them into
            // "AllPatientAllergies", "CurrentPatientAllergies" and "LastClinicalAllergy" with its
            // own Active and date filters, so the menu and template views are computed separately.
            dsReturn.AddDataTables(Client.ClinicalAllergies.GetByPatientForMenu(nPatientId), "ClinicalAllergies");
            // The template counterparts are "LastClinicalImmunization" and
            // "AllPatientClinicalImmunizations". They take the immunization name from
            // immunizations or, failing that, from the vaccine name.
            dsReturn.AddDataTables(Client.ClinicalImmunizations.GetByPatientForMenu(nPatientId), "ClinicalImmunizations");
            // The template path's "CurrentClinicalMedications" keeps active rows and skips those
            // named "up to date". This menu list applies whatever rules
            // ClinicalMedications.GetByPatientForMenu has.
            dsReturn.AddDataTables(Client.ClinicalMedications.GetByPatientForMenu(nPatientId), "ClinicalMedications");
            // The vital-sign menu list is independent of the template tables "LastVitalSign",
            // "PatientClinicalVitalSigns", "PatientHeigth" and "PatientWeigth", which read
            // ClinicalVitalSigns directly in the batch.
            dsReturn.AddDataTables(Client.ClinicalVitalSigns.GetByPatientForMenu(nPatientId), "ClinicalVitalSigns");
            // On the template path, injectables appear as "LastClinicalInjectable", covering every
            // injection site from the latest entry date, and "LastClinicalInjectableId".
            dsReturn.AddDataTables(Client.ClinicalInjectables.GetByPatientForMenu(nPatientId), "ClinicalInjectables");
            // The template path keeps the latest laser treatment, its areas and its id as three
            // tables. The menu keeps this one list.
            dsReturn.AddDataTables(Client.ClinicalLaserTreatments.GetByPatientForMenu(nPatientId), "ClinicalLaserTreatments");
            // true requests the pre-op list. This matches the template path's split, where
            // "LastClinicalLipoMeasurementsPre" filters PreOp = 1.
            dsReturn.AddDataTables(Client.ClinicalLipoMeasurements.GetByPatientForMenu(nPatientId, true), "ClinicalLipoMeasurementsPreop");
            // false requests the post-op list, matching "LastClinicalLipoMeasurementsPost" with
            // PreOp = 0 on the template path. Swapping the two flags would swap which list each
            // table name holds.
            dsReturn.AddDataTables(Client.ClinicalLipoMeasurements.GetByPatientForMenu(nPatientId, false), "ClinicalLipoMeasurementsPostop");
            // The tissue-expander fill records go into one table here. The template path splits
            // them by expander side into "LastClinicalTEFillVolumeRecordsLeft" and
            // "LastClinicalTEFillVolumeRecordsRight".
            dsReturn.AddDataTables(Client.ClinicalTEFillVolumeRecords.GetByPatientForMenu(nPatientId), "ClinicalTEFillVolumeRecords");
            // Implants are one list here. The template path keeps the latest left and latest right
            // implant as separate tables.
            dsReturn.AddDataTables(Client.ClinicalImplants.GetByPatientForMenu(nPatientId), "ClinicalImplants");
            // This call and the four after it (facials, microderms, peels, waxings) each have a
            // single "Last..." table on the template path, holding the latest live row by entry
            // date.
            dsReturn.AddDataTables(Client.ClinicalMassages.GetByPatientForMenu(nPatientId), "ClinicalMassages");
            dsReturn.AddDataTables(Client.ClinicalFacials.GetByPatientForMenu(nPatientId), "ClinicalFacials");
            dsReturn.AddDataTables(Client.ClinicalMicroderms.GetByPatientForMenu(nPatientId), "ClinicalMicroderms");
            dsReturn.AddDataTables(Client.ClinicalPeels.GetByPatientForMenu(nPatientId), "ClinicalPeels");
            dsReturn.AddDataTables(Client.ClinicalWaxings.GetByPatientForMenu(nPatientId), "ClinicalWaxings");
            // The template counterparts are "LastClinicalDiagnose", "AllPatientClinicalDiagnoses"
            // and "CurrentPatientClinicalDiagnoses". The current one keeps long-term diagnoses and
            // those ending today or later.
            dsReturn.AddDataTables(Client.ClinicalDiagnoses.GetByPatientForMenu(nPatientId), "ClinicalDiagnoses");
            dsReturn.AddDataTables(Client.ClinicalProcedures.GetByPatientForMenu(nPatientId), "ClinicalProcedures");
            dsReturn.AddDataTables(Client.ClinicalSurgeries.GetByPatientForMenu(nPatientId), "ClinicalSurgeries");
            // Products on the template path are split into today's, earlier and latest tables,
            // each joined to product and manufacturer details in SQL.
            dsReturn.AddDataTables(Client.ClinicalProducts.GetByPatientForMenu(nPatientId), "ClinicalProducts");
            // This source's method is GetByPatientIdForMenu, while the other sources use
            // GetByPatientForMenu. Its table is stored as "Prescriptions".
            dsReturn.AddDataTables(Client.Prescriptions.GetByPatientIdForMenu(nPatientId), "Prescriptions");
            // "Orders" holds the menu list. The template path instead loads only the latest order,
            // with its diagnoses, services and histology, as separate tables.
            dsReturn.AddDataTables(Client.Orders.GetByPatientForMenu(nPatientId), "Orders");
            dsReturn.AddDataTables(Client.ClinicalHospitalizations.GetByPatientForMenu(nPatientId), "ClinicalHospitalizations");
            dsReturn.AddDataTables(Client.ClinicalPastSurgeries.GetByPatientForMenu(nPatientId), "ClinicalPastSurgeries");
            // The template path's "AllClinicalFamilyHistory" labels a row with no description,
            // relationship or matching label as "None Indicated" in SQL. This menu table comes
            // from the family-history source's own call.
            dsReturn.AddDataTables(Client.ClinicalFamilyHistory.GetByPatientForMenu(nPatientId), "ClinicalFamilyHistory");
            // This reads from the same chief-complaint source as the "ClinicalChiefComplaints"
            // table but returns the pathology list, so it needs its own table name.
            dsReturn.AddDataTables(Client.ClinicalChiefComplaints.GetPathologyByPatientForMenu(nPatientId), "ClinicalChiefComplaintsPathology");
            // The template path's "AllClinicalSocialHistory" sorts by Snomed, then entry date,
            // then id. The ordering here is whatever ClinicalSocialHistory.GetByPatientForMenu
            // returns.
            dsReturn.AddDataTables(Client.ClinicalSocialHistory.GetByPatientForMenu(nPatientId), "ClinicalSocialHistory");
            // This is the last menu table. A new table added after it leaves the earlier table
            // order unchanged, which matters to any code that reads these tables by index rather
            // than by name.
            dsReturn.AddDataTables(Client.ClinicalVitaminsSupplements.GetByPatientForMenu(nPatientId), "ClinicalVitaminsSupplements");

            // The DataSet holds only what the calls above returned, under the names given. This
            // method runs no query of its own.
            return dsReturn;
        }
    }
}
