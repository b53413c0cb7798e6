using MySql.Data.MySqlClient;
using MySql.Data.Types;
using NodaTime;
using JaltaLio.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// PatientBills Data Access Object used to create, retrieve, modify and delete Patient Bills records in the DB Management System according to the Database Schema.
    /// </summary>
    /// <remarks>
    /// <para>The <c>PatientBills</c> class encapsulates all the logic necessary to access the Patient Bills data store
    /// found in the DB Management System, using the System.Data.MySql,
    /// architecture.</para>
    /// <para>Patient Bills information store contains data regarding the financial aspects entries that belong to Patients.
    /// This information may include the adquisition date of the Bill, related Facilities, related professional providers, diagnoses,
    /// type of invoice, income source, AR account, insurance information, treatment plan, recovery information and who was the seller of the bill.
    /// </para>
    /// </remarks>
    public partial class PatientBills : DataAccessObject, IPatientBills
    {
        #region "Insert"

        /// <summary>
        /// Inserts a new Patient Bill record into the Patient Bills data store.
        /// </summary>
        /// <param name="nPatientId">The specific Patient ID of the entry.</param>
        /// <param name="strBillName">The Bill Name (ie: Invoice Number).</param>
        /// <param name="dtBill">The entry acquisition date.</param>
        /// <param name="nProcFacilityId">The specific Procedure Facility ID of the device Brand.</param>
        /// <param name="nProviderId">The specific Professional Provider ID.</param>
        /// <param name="strDiagCode1">The Diagnose Code #1.</param>
        /// <param name="strDiagCode2">The Diagnose Code #2.</param>
        /// <param name="strDiagCode3">The Diagnose Code #3.</param>
        /// <param name="strDiagCode4">The Diagnose Code #4.</param>
        /// <param name="strDiagCode5">The Diagnose Code #5.</param>
        /// <param name="strDiagCode6">The Diagnose Code #6.</param>
        /// <param name="strDiagCode7">The Diagnose Code #7.</param>
        /// <param name="strDiagCode8">The Diagnose Code #8.</param>
        /// <param name="nInvoiceType">The specific Invoice Type ID of the entry.</param>
        /// <param name="nIncomeFacilityId">The specific Income Facility ID.</param>
        /// <param name="nEnsAccountId">The specific AR Account ID.</param>
        /// <param name="nPatientInsuranceId">The specific Insurance ID.</param>
        /// <param name="nPatientTreatmentPlanId">The specific Treatment Plan ID.</param>
        /// <param name="nRecoveryFacilityId">The specific Recovery Facility ID.</param>
        /// <param name="nNurseId">The specific Nurswe ID.</param>
        /// <param name="nSellerId">The specific Seller ID.</param>
        /// <param name="nPatientInsuranceId2">The specific Insurance ID #2.</param>
        /// <returns>The unique auto-generated ID that JaltaLio assigns to the entry.</returns>
        public int Insert(int nPatientId, string strBillName, DateTime dtBill, int nProcFacilityId,
                    int nProdFacilityId, int nProviderId, string strDiagCode1, string strDiagCode2,
                    string strDiagCode3, string strDiagCode4, string strDiagCode5,
                    string strDiagCode6, string strDiagCode7, string strDiagCode8,
                    int nInvoiceType, int nIncomeFacilityId, int nEnsAccountId,
                    int nPatientInsuranceId, int nPatientTreatmentPlanId, int nRecoveryFacilityId,
                    int nNurseId, int nPatientInsuranceId2, int nSellerId)
        {
            // The referring provider is not a parameter. It is read from the patient's personal
            // info at insert time, so later changes to the patient do not alter existing bills.
            int _refProviderId = 0;
            string _query = "SELECT cotherproviderid FROM patientpersonalinfo WHERE patientid =  ?patientid;";

            Dictionary<string, object> _params = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };

            _refProviderId = Client.GetValue<int>(_query, _params);

            // Both claim frequency ids are always stored as 1. The admission date is always set to
            // the bill date.
            _query =
            @"INSERT INTO PatientBills (PatientId, BillName, BillDate, ProcFacilityId, ProviderId, DiagCode1, DiagCode2, DiagCode3, DiagCode4, DiagCode5, DiagCode6, DiagCode7, DiagCode8, UserID, InvoiceType, ProductFacilityId, IncomeFacilityId, ENSAccountId, PatientInsuranceId, AdmissionDate, ReferringProviderCOtherProviderId, PatientTreatmentPlanId1, RecoveryFacilityId, NurseId, SellerId, PatientInsuranceId2, ClaimFrequencyId1, ClaimFrequencyId2) 
                                            VALUES (?patientid,?billname,?billdate,?procfacilityid,?providerid,?diagcode1,?diagcode2,?diagcode3,?diagcode4,?diagcode5,?diagcode6,?diagcode7,?diagcode8,?userid,?InvoiceType,?ProductFacilityId, ?IncomeFacilityId, ?ENSAccountId, ?PatientInsuranceId, ?AdmissionDate, ?ReferringProviderCOtherProviderId, ?PatientTreatmentPlanId1, ?nRecoveryFacilityId, ?nNurseId, ?nSellerId, ?PatientInsuranceId2, ?ClaimFrequencyId1, ?ClaimFrequencyId2);";

            _params = new Dictionary<string, object>
            {
                {"?patientid", nPatientId},
                {"?billname", strBillName},
                {"?billdate", dtBill},
                {"?procfacilityid", nProcFacilityId},
                {"?productfacilityid", nProdFacilityId},
                {"?providerid", nProviderId},
                {"?diagcode1", strDiagCode1},
                {"?diagcode2", strDiagCode2},
                {"?diagcode3", strDiagCode3},
                {"?diagcode4", strDiagCode4},
                {"?diagcode5", strDiagCode5},
                {"?diagcode6", strDiagCode6},
                {"?diagcode7", strDiagCode7},
                {"?diagcode8", strDiagCode8},
                {"?userid", Client.LoggedUserId},
                {"?InvoiceType", nInvoiceType},
                {"?IncomeFacilityId", nIncomeFacilityId},
                {"?ENSAccountId", nEnsAccountId},
                {"?PatientInsuranceId", nPatientInsuranceId},
                {"?AdmissionDate", dtBill},
                {"?ReferringProviderCOtherProviderId", _refProviderId},
                {"?PatientTreatmentPlanId1", nPatientTreatmentPlanId},
                {"?nRecoveryFacilityId", nRecoveryFacilityId},
                {"?nNurseId", nNurseId },
                {"?nSellerId", nSellerId},
                {"?PatientInsuranceId2", nPatientInsuranceId2},
                {"?ClaimFrequencyId1", 1},
                {"?ClaimFrequencyId2", 1}
            };

            // Every new bill immediately gets a claim-processing row marked "Created" with zero
            // amounts. Anything that creates bills without going through an Insert overload would
            // skip this row.
            int nPatientBillId = Client.Execute(_query, _params);
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, 0d, "Success", 0, "", "", "Created", "");
            return nPatientBillId;
        }

        /// <summary>
        /// Inserts a new Patient Bill record into the Patient Bills data store.
        /// </summary>
        /// <param name="nPatientId">The specific Patient ID of the entry.</param>
        /// <param name="strBillName">The Bill Name (ie: Invoice Number).</param>
        /// <param name="dtBill">The entry acquisition date.</param>
        /// <param name="nProcFacilityId">The specific Procedure Facility ID of the device Brand.</param>
        /// <param name="nProviderId">The specific Professional Provider ID.</param>
        /// <param name="strDiagCode1">The Diagnose Code #1.</param>
        /// <param name="strDiagCode2">The Diagnose Code #2.</param>
        /// <param name="strDiagCode3">The Diagnose Code #3.</param>
        /// <param name="strDiagCode4">The Diagnose Code #4.</param>
        /// <param name="strDiagCode5">The Diagnose Code #5.</param>
        /// <param name="strDiagCode6">The Diagnose Code #6.</param>
        /// <param name="strDiagCode7">The Diagnose Code #7.</param>
        /// <param name="strDiagCode8">The Diagnose Code #8.</param>
        /// <param name="nInvoiceType">The specific Invoice Type ID of the entry.</param>
        /// <param name="nIncomeFacilityId">The specific Income Facility ID.</param>
        /// <param name="nEnsAccountId">The specific AR Account ID.</param>
        /// <param name="nPatientInsuranceId">The specific Insurance ID.</param>
        /// <param name="nPatientTreatmentPlanId">The specific Treatment Plan ID.</param>
        /// <param name="nRecoveryFacilityId">The specific Recovery Facility ID.</param>
        /// <param name="nNurseId">The specific Nurswe ID.</param>
        /// <param name="nPatientInsuranceId2">The specific Insurance ID #2.</param>
        /// <param name="nDiagCode1IcdVersion">The Diagnose Code #1 version.</param>
        /// <param name="nDiagCode2IcdVersion">The Diagnose Code #2 version.</param>
        /// <param name="nDiagCode3IcdVersion">The Diagnose Code #3 version.</param>
        /// <param name="nDiagCode4IcdVersion">The Diagnose Code #4 version.</param>
        /// <param name="nDiagCode5IcdVersion">The Diagnose Code #5 version.</param>
        /// <param name="nDiagCode6IcdVersion">The Diagnose Code #6 version.</param>
        /// <param name="nDiagCode7IcdVersion">The Diagnose Code #7 version.</param>
        /// <param name="nDiagCode8IcdVersion">The Diagnose Code #8 version.</param>
        /// <param name="strDiagCode1Description">The Diagnose Code #1 description.</param>
        /// <param name="strDiagCode2Description">The Diagnose Code #2 description.</param>
        /// <param name="strDiagCode3Description">The Diagnose Code #3 description.</param>
        /// <param name="strDiagCode4Description">The Diagnose Code #4 description.</param>
        /// <param name="strDiagCode5Description">The Diagnose Code #5 description.</param>
        /// <param name="strDiagCode6Description">The Diagnose Code #6 description.</param>
        /// <param name="strDiagCode7Description">The Diagnose Code #7 description.</param>
        /// <param name="strDiagCode8Description">The Diagnose Code #8 description.</param>
        /// <param name="nPatientMembershipPlanId">The specific membership plan id.</param>
        /// <returns>The unique auto-generated ID that JaltaLio assigns to the entry.</returns>
        public int Insert(int nPatientId, string strBillName, DateTime dtBill, int nProcFacilityId,
                    int nProdFacilityId, int nProviderId, string strDiagCode1, string strDiagCode2,
                    string strDiagCode3, string strDiagCode4, string strDiagCode5,
                    string strDiagCode6, string strDiagCode7, string strDiagCode8,
                    int nInvoiceType, int nIncomeFacilityId, int nEnsAccountId,
                    int nPatientInsuranceId, int nPatientTreatmentPlanId, int nRecoveryFacilityId,
                    int nNurseId, int nPatientInsuranceId2,
                    int nDiagCode1IcdVersion, int nDiagCode2IcdVersion, int nDiagCode3IcdVersion, int nDiagCode4IcdVersion, int nDiagCode5IcdVersion, int nDiagCode6IcdVersion, int nDiagCode7IcdVersion, int nDiagCode8IcdVersion,
                    string strDiagCode1Description, string strDiagCode2Description, string strDiagCode3Description, string strDiagCode4Description, string strDiagCode5Description, string strDiagCode6Description, string strDiagCode7Description, string strDiagCode8Description,
                    int nPatientMembershipPlanId)
        {
            // The referring provider is taken from the patient record, just as in the other
            // overloads.
            int _refProviderId = 0;
            string _query = "SELECT cotherproviderid FROM patientpersonalinfo WHERE patientid =  ?patientid;";

            Dictionary<string, object> _params = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };

            _refProviderId = Client.GetValue<int>(_query, _params);

            _query =
            @"INSERT INTO PatientBills 
                        (PatientId, BillName, BillDate, ProcFacilityId, ProviderId, DiagCode1, DiagCode2, DiagCode3, DiagCode4, DiagCode5, DiagCode6, DiagCode7, DiagCode8, UserID, InvoiceType, ProductFacilityId, 
                        IncomeFacilityId, ENSAccountId, PatientInsuranceId, AdmissionDate, ReferringProviderCOtherProviderId, PatientTreatmentPlanId1, RecoveryFacilityId, NurseId, SellerId, PatientInsuranceId2, ClaimFrequencyId1, ClaimFrequencyId2, 
                        diagCode1IcdVersion, diagCode2IcdVersion, diagCode3IcdVersion, diagCode4IcdVersion, diagCode5IcdVersion, diagCode6IcdVersion, diagCode7IcdVersion, diagCode8IcdVersion, 
                        diagCode1Description, diagCode2Description, diagCode3Description, diagCode4Description, diagCode5Description, diagCode6Description, diagCode7Description, diagCode8Description,
                        PatientMembershipPlanId) 
                    VALUES 
                        (?patientid,?billname,?billdate,?procfacilityid,?providerid,?diagcode1,?diagcode2,?diagcode3,?diagcode4,?diagcode5,?diagcode6,?diagcode7,?diagcode8,?userid,?InvoiceType,?ProductFacilityId, 
                        ?IncomeFacilityId, ?ENSAccountId, ?PatientInsuranceId, ?AdmissionDate, ?ReferringProviderCOtherProviderId, ?PatientTreatmentPlanId1, ?nRecoveryFacilityId, ?nNurseId, ?nSellerId, ?PatientInsuranceId2, ?ClaimFrequencyId1, ?ClaimFrequencyId2, 
                        ?diagCode1IcdVersion, ?diagCode2IcdVersion, ?diagCode3IcdVersion, ?diagCode4IcdVersion, ?diagCode5IcdVersion, ?diagCode6IcdVersion, ?diagCode7IcdVersion, ?diagCode8IcdVersion, 
                        ?diagCode1Description, ?diagCode2Description, ?diagCode3Description, ?diagCode4Description, ?diagCode5Description, ?diagCode6Description, ?diagCode7Description, ?diagCode8Description,
                        ?PatientMembershipPlanId);";

            // In this overload the seller is always the logged-in user. The caller cannot choose a
            // seller, and the membership plan id is stored as given.
            _params = new Dictionary<string, object>
            {
                {"?patientid", nPatientId},
                {"?billname", strBillName},
                {"?billdate", dtBill},
                {"?procfacilityid", nProcFacilityId},
                {"?productfacilityid", nProdFacilityId},
                {"?providerid", nProviderId},
                {"?diagcode1", strDiagCode1},
                {"?diagcode2", strDiagCode2},
                {"?diagcode3", strDiagCode3},
                {"?diagcode4", strDiagCode4},
                {"?diagcode5", strDiagCode5},
                {"?diagcode6", strDiagCode6},
                {"?diagcode7", strDiagCode7},
                {"?diagcode8", strDiagCode8},
                {"?userid", Client.LoggedUserId},
                {"?InvoiceType", nInvoiceType},
                {"?IncomeFacilityId", nIncomeFacilityId},
                {"?ENSAccountId", nEnsAccountId},
                {"?PatientInsuranceId", nPatientInsuranceId},
                {"?AdmissionDate", dtBill},
                {"?ReferringProviderCOtherProviderId", _refProviderId},
                {"?PatientTreatmentPlanId1", nPatientTreatmentPlanId},
                {"?nRecoveryFacilityId", nRecoveryFacilityId},
                {"?nNurseId", nNurseId},
                {"?nSellerId", Client.LoggedUserId},
                {"?PatientInsuranceId2", nPatientInsuranceId2},
                {"?ClaimFrequencyId1", 1},
                {"?ClaimFrequencyId2", 1},
                {"?diagCode1IcdVersion", nDiagCode1IcdVersion},
                {"?diagCode2IcdVersion", nDiagCode2IcdVersion},
                {"?diagCode3IcdVersion", nDiagCode3IcdVersion},
                {"?diagCode4IcdVersion", nDiagCode4IcdVersion},
                {"?diagCode5IcdVersion", nDiagCode5IcdVersion},
                {"?diagCode6IcdVersion", nDiagCode6IcdVersion},
                {"?diagCode7IcdVersion", nDiagCode7IcdVersion},
                {"?diagCode8IcdVersion", nDiagCode8IcdVersion},
                {"?diagCode1Description", strDiagCode1Description},
                {"?diagCode2Description", strDiagCode2Description},
                {"?diagCode3Description", strDiagCode3Description},
                {"?diagCode4Description", strDiagCode4Description},
                {"?diagCode5Description", strDiagCode5Description},
                {"?diagCode6Description", strDiagCode6Description},
                {"?diagCode7Description", strDiagCode7Description},
                {"?diagCode8Description", strDiagCode8Description},
                {"?PatientMembershipPlanId", nPatientMembershipPlanId}
            };

            // The claim-processing "Created" row follows the insert here as well.
            int nPatientBillId = Client.Execute(_query, _params);
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, 0d, "Success", 0, "", "", "Created", "");
            return nPatientBillId;
        }

        /// <summary>
        /// Inserts a new Patient Bill record into the Patient Bills data store.
        /// </summary>
        /// <param name="nPatientId">The specific Patient ID of the entry.</param>
        /// <param name="strBillName">The Bill Name (ie: Invoice Number).</param>
        /// <param name="dtBill">The entry acquisition date.</param>
        /// <param name="nProcFacilityId">The specific Procedure Facility ID of the device Brand.</param>
        /// <param name="nProviderId">The specific Professional Provider ID.</param>
        /// <param name="nInvoiceType">The specific Invoice Type ID of the entry.</param>
        /// <param name="nIncomeFacilityId">The specific Income Facility ID.</param>
        /// <param name="nEnsAccountId">The specific AR Account ID.</param>
        /// <param name="nPatientInsuranceId">The specific Insurance ID.</param>
        /// <param name="nPatientTreatmentPlanId">The specific Treatment Plan ID.</param>
        /// <param name="nRecoveryFacilityId">The specific Recovery Facility ID.</param>
        /// <param name="nNurseId">The specific Nurswe ID.</param>
        /// <param name="nSellerId">The specific Seller ID.</param>
        /// <param name="nPatientInsuranceId2">The specific Insurance ID #2.</param>
        /// <param name="lstDiagnoses">Diagnoses list.</param>
        /// <returns>The unique auto-generated ID that JaltaLio assigns to the entry.</returns>
        public int Insert(int nPatientId, string strBillName, DateTime dtBill, int nProcFacilityId,
                    int nProdFacilityId, int nProviderId, int nInvoiceType, int nIncomeFacilityId, int nEnsAccountId,
                    int nPatientInsuranceId, int nPatientTreatmentPlanId, int nRecoveryFacilityId,
                    int nNurseId, int nSellerId, int nPatientInsuranceId2, List<ICD9cm.Diagnosis> lstDiagnoses, PatientBillsCreatedSource eCreatedSource = PatientBillsCreatedSource.None)
        {
            // Slots with no diagnosis keep an empty code, an empty description and version 0,
            // which is what an empty list stores in all eight slots.
            string strDiagCode1 = "";
            string strDiagCode2 = "";
            string strDiagCode3 = "";
            string strDiagCode4 = "";
            string strDiagCode5 = "";
            string strDiagCode6 = "";
            string strDiagCode7 = "";
            string strDiagCode8 = "";
            int
              nDiagCode1IcdVersion = 0,
              nDiagCode2IcdVersion = 0,
              nDiagCode3IcdVersion = 0,
              nDiagCode4IcdVersion = 0,
              nDiagCode5IcdVersion = 0,
              nDiagCode6IcdVersion = 0,
              nDiagCode7IcdVersion = 0,
              nDiagCode8IcdVersion = 0;
            string strDiagCode1Description = "";
            string strDiagCode2Description = "";
            string strDiagCode3Description = "";
            string strDiagCode4Description = "";
            string strDiagCode5Description = "";
            string strDiagCode6Description = "";
            string strDiagCode7Description = "";
            string strDiagCode8Description = "";

            // Diagnoses fill slots 1 to 8 in list order. Entries past the eighth match no case and
            // are ignored. A null list throws on Count.
            for (int dx = 0; dx < lstDiagnoses.Count; dx++)
            {
                switch (dx + 1)
                {
                    case 1:
                        strDiagCode1 = lstDiagnoses[dx].Code;
                        nDiagCode1IcdVersion = lstDiagnoses[dx].IcdVersion;
                        strDiagCode1Description = lstDiagnoses[dx].Description;
                        break;
                    case 2:
                        strDiagCode2 = lstDiagnoses[dx].Code;
                        nDiagCode2IcdVersion = lstDiagnoses[dx].IcdVersion;
                        strDiagCode2Description = lstDiagnoses[dx].Description;
                        break;
                    case 3:
                        strDiagCode3 = lstDiagnoses[dx].Code;
                        nDiagCode3IcdVersion = lstDiagnoses[dx].IcdVersion;
                        strDiagCode3Description = lstDiagnoses[dx].Description;
                        break;
                    case 4:
                        strDiagCode4 = lstDiagnoses[dx].Code;
                        nDiagCode4IcdVersion = lstDiagnoses[dx].IcdVersion;
                        strDiagCode4Description = lstDiagnoses[dx].Description;
                        break;
                    case 5:
                        strDiagCode5 = lstDiagnoses[dx].Code;
                        nDiagCode5IcdVersion = lstDiagnoses[dx].IcdVersion;
                        strDiagCode5Description = lstDiagnoses[dx].Description;
                        break;
                    case 6:
                        strDiagCode6 = lstDiagnoses[dx].Code;
                        nDiagCode6IcdVersion = lstDiagnoses[dx].IcdVersion;
                        strDiagCode6Description = lstDiagnoses[dx].Description;
                        break;
                    case 7:
                        strDiagCode7 = lstDiagnoses[dx].Code;
                        nDiagCode7IcdVersion = lstDiagnoses[dx].IcdVersion;
                        strDiagCode7Description = lstDiagnoses[dx].Description;
                        break;
                    case 8:
                        strDiagCode8 = lstDiagnoses[dx].Code;
                        nDiagCode8IcdVersion = lstDiagnoses[dx].IcdVersion;
                        strDiagCode8Description = lstDiagnoses[dx].Description;
                        break;
                }
            }

            // This forwards to the overload that takes explicit versions, descriptions and a
            // created source, so the created source reaches the CreatedSource column.
            return Insert(nPatientId, strBillName, dtBill, nProcFacilityId,
                      nProdFacilityId, nProviderId, strDiagCode1, strDiagCode2,
                      strDiagCode3, strDiagCode4, strDiagCode5,
                      strDiagCode6, strDiagCode7, strDiagCode8,
                      nInvoiceType, nIncomeFacilityId, nEnsAccountId,
                      nPatientInsuranceId, nPatientTreatmentPlanId, nRecoveryFacilityId,
                      nNurseId, nSellerId, nPatientInsuranceId2, 
                      nDiagCode1IcdVersion, nDiagCode2IcdVersion, nDiagCode3IcdVersion, nDiagCode4IcdVersion, nDiagCode5IcdVersion, nDiagCode6IcdVersion, nDiagCode7IcdVersion, nDiagCode8IcdVersion,
                      strDiagCode1Description, strDiagCode2Description, strDiagCode3Description, strDiagCode4Description, strDiagCode5Description, strDiagCode6Description, strDiagCode7Description, strDiagCode8Description, eCreatedSource
              );
        }

        /// <summary>
        /// Inserts a new Patient Bill record into the Patient Bills data store.
        /// </summary>
        /// <param name="nPatientId">The specific Patient ID of the entry.</param>
        /// <param name="strBillName">The Bill Name (ie: Invoice Number).</param>
        /// <param name="dtBill">The entry acquisition date.</param>
        /// <param name="nProcFacilityId">The specific Procedure Facility ID of the device Brand.</param>
        /// <param name="nProviderId">The specific Professional Provider ID.</param>
        /// <param name="strDiagCode1">The Diagnose Code #1.</param>
        /// <param name="strDiagCode2">The Diagnose Code #2.</param>
        /// <param name="strDiagCode3">The Diagnose Code #3.</param>
        /// <param name="strDiagCode4">The Diagnose Code #4.</param>
        /// <param name="strDiagCode5">The Diagnose Code #5.</param>
        /// <param name="strDiagCode6">The Diagnose Code #6.</param>
        /// <param name="strDiagCode7">The Diagnose Code #7.</param>
        /// <param name="strDiagCode8">The Diagnose Code #8.</param>
        /// <param name="nInvoiceType">The specific Invoice Type ID of the entry.</param>
        /// <param name="nIncomeFacilityId">The specific Income Facility ID.</param>
        /// <param name="nEnsAccountId">The specific AR Account ID.</param>
        /// <param name="nPatientInsuranceId">The specific Insurance ID.</param>
        /// <param name="nPatientTreatmentPlanId">The specific Treatment Plan ID.</param>
        /// <param name="nRecoveryFacilityId">The specific Recovery Facility ID.</param>
        /// <param name="nNurseId">The specific Nurswe ID.</param>
        /// <param name="nSellerId">The specific Seller ID.</param>
        /// <param name="nPatientInsuranceId2">The specific Insurance ID #2.</param>
        /// <param name="nDiagCode1IcdVersion">The Diagnose Code #1 version.</param>
        /// <param name="nDiagCode2IcdVersion">The Diagnose Code #2 version.</param>
        /// <param name="nDiagCode3IcdVersion">The Diagnose Code #3 version.</param>
        /// <param name="nDiagCode4IcdVersion">The Diagnose Code #4 version.</param>
        /// <param name="nDiagCode5IcdVersion">The Diagnose Code #5 version.</param>
        /// <param name="nDiagCode6IcdVersion">The Diagnose Code #6 version.</param>
        /// <param name="nDiagCode7IcdVersion">The Diagnose Code #7 version.</param>
        /// <param name="nDiagCode8IcdVersion">The Diagnose Code #8 version.</param>
        /// <param name="strDiagCode1Description">The Diagnose Code #1 description.</param>
        /// <param name="strDiagCode2Description">The Diagnose Code #2 description.</param>
        /// <param name="strDiagCode3Description">The Diagnose Code #3 description.</param>
        /// <param name="strDiagCode4Description">The Diagnose Code #4 description.</param>
        /// <param name="strDiagCode5Description">The Diagnose Code #5 description.</param>
        /// <param name="strDiagCode6Description">The Diagnose Code #6 description.</param>
        /// <param name="strDiagCode7Description">The Diagnose Code #7 description.</param>
        /// <param name="strDiagCode8Description">The Diagnose Code #8 description.</param>
        /// <returns>The unique auto-generated ID that JaltaLio assigns to the entry.</returns>
        public int Insert(int nPatientId, string strBillName, DateTime dtBill, int nProcFacilityId,
                    int nProdFacilityId, int nProviderId, string strDiagCode1, string strDiagCode2,
                    string strDiagCode3, string strDiagCode4, string strDiagCode5,
                    string strDiagCode6, string strDiagCode7, string strDiagCode8,
                    int nInvoiceType, int nIncomeFacilityId, int nEnsAccountId,
                    int nPatientInsuranceId, int nPatientTreatmentPlanId, int nRecoveryFacilityId,
                    int nNurseId, int nSellerId, int nPatientInsuranceId2,
                    int nDiagCode1IcdVersion, int nDiagCode2IcdVersion, int nDiagCode3IcdVersion, int nDiagCode4IcdVersion, int nDiagCode5IcdVersion, int nDiagCode6IcdVersion, int nDiagCode7IcdVersion, int nDiagCode8IcdVersion,
                    string strDiagCode1Description, string strDiagCode2Description, string strDiagCode3Description, string strDiagCode4Description, string strDiagCode5Description, string strDiagCode6Description, string strDiagCode7Description, string strDiagCode8Description, PatientBillsCreatedSource eCreatedSource)
        {
            int _refProviderId = 0;
            string _query = "SELECT cotherproviderid FROM patientpersonalinfo WHERE patientid =  ?patientid;";

            Dictionary<string, object> _params = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };

            _refProviderId = Client.GetValue<int>(_query, _params);

            // Unknown is stored as NULL rather than as its enum value. Every other source is
            // stored as its integer value.
            int? nCreatedSource = null;
            if (eCreatedSource != PatientBillsCreatedSource.None)
            {
                nCreatedSource = (int)eCreatedSource;
            }

            _query =
            @"INSERT INTO PatientBills 
                                    (PatientId, BillName, BillDate, ProcFacilityId, ProviderId, DiagCode1, DiagCode2, DiagCode3, DiagCode4, DiagCode5, DiagCode6, DiagCode7, DiagCode8, UserID, InvoiceType, ProductFacilityId, 
                                    IncomeFacilityId, ENSAccountId, PatientInsuranceId, AdmissionDate, ReferringProviderCOtherProviderId, PatientTreatmentPlanId1, RecoveryFacilityId, NurseId, SellerId, PatientInsuranceId2, ClaimFrequencyId1, ClaimFrequencyId2, 
                                    diagCode1IcdVersion, diagCode2IcdVersion, diagCode3IcdVersion, diagCode4IcdVersion, diagCode5IcdVersion, diagCode6IcdVersion, diagCode7IcdVersion, diagCode8IcdVersion, 
                                    diagCode1Description, diagCode2Description, diagCode3Description, diagCode4Description, diagCode5Description, diagCode6Description, diagCode7Description, diagCode8Description, CreatedSource) 
                                VALUES 
                                    (?patientid,?billname,?billdate,?procfacilityid,?providerid,?diagcode1,?diagcode2,?diagcode3,?diagcode4,?diagcode5,?diagcode6,?diagcode7,?diagcode8,?userid,?InvoiceType,?ProductFacilityId, 
                                    ?IncomeFacilityId, ?ENSAccountId, ?PatientInsuranceId, ?AdmissionDate, ?ReferringProviderCOtherProviderId, ?PatientTreatmentPlanId1, ?nRecoveryFacilityId, ?nNurseId, ?nSellerId, ?PatientInsuranceId2, ?ClaimFrequencyId1, ?ClaimFrequencyId2, 
                                    ?diagCode1IcdVersion, ?diagCode2IcdVersion, ?diagCode3IcdVersion, ?diagCode4IcdVersion, ?diagCode5IcdVersion, ?diagCode6IcdVersion, ?diagCode7IcdVersion, ?diagCode8IcdVersion, 
                                    ?diagCode1Description, ?diagCode2Description, ?diagCode3Description, ?diagCode4Description, ?diagCode5Description, ?diagCode6Description, ?diagCode7Description, ?diagCode8Description, ?CreatedSource);";

            _params = new Dictionary<string, object>
            {
                {"?patientid", nPatientId},
                {"?billname", strBillName},
                {"?billdate", dtBill},
                {"?procfacilityid", nProcFacilityId},
                {"?productfacilityid", nProdFacilityId},
                {"?providerid", nProviderId},
                {"?diagcode1", strDiagCode1},
                {"?diagcode2", strDiagCode2},
                {"?diagcode3", strDiagCode3},
                {"?diagcode4", strDiagCode4},
                {"?diagcode5", strDiagCode5},
                {"?diagcode6", strDiagCode6},
                {"?diagcode7", strDiagCode7},
                {"?diagcode8", strDiagCode8},
                {"?userid", Client.LoggedUserId},
                {"?InvoiceType", nInvoiceType},
                {"?IncomeFacilityId", nIncomeFacilityId},
                {"?ENSAccountId", nEnsAccountId},
                {"?PatientInsuranceId", nPatientInsuranceId},
                {"?AdmissionDate", dtBill},
                {"?ReferringProviderCOtherProviderId", _refProviderId},
                {"?PatientTreatmentPlanId1", nPatientTreatmentPlanId},
                {"?nRecoveryFacilityId", nRecoveryFacilityId},
                {"?nNurseId", nNurseId },
                {"?nSellerId", nSellerId},
                {"?PatientInsuranceId2", nPatientInsuranceId2},
                {"?ClaimFrequencyId1", 1},
                {"?ClaimFrequencyId2", 1},
                {"?diagCode1IcdVersion", nDiagCode1IcdVersion},
                {"?diagCode2IcdVersion", nDiagCode2IcdVersion},
                {"?diagCode3IcdVersion", nDiagCode3IcdVersion},
                {"?diagCode4IcdVersion", nDiagCode4IcdVersion},
                {"?diagCode5IcdVersion", nDiagCode5IcdVersion},
                {"?diagCode6IcdVersion", nDiagCode6IcdVersion},
                {"?diagCode7IcdVersion", nDiagCode7IcdVersion},
                {"?diagCode8IcdVersion", nDiagCode8IcdVersion},
                {"?diagCode1Description", strDiagCode1Description},
                {"?diagCode2Description", strDiagCode2Description},
                {"?diagCode3Description", strDiagCode3Description},
                {"?diagCode4Description", strDiagCode4Description},
                {"?diagCode5Description", strDiagCode5Description},
                {"?diagCode6Description", strDiagCode6Description},
                {"?diagCode7Description", strDiagCode7Description},
                {"?diagCode8Description", strDiagCode8Description},
                {"?CreatedSource", nCreatedSource}
            };

            // Execute's result is used as the new bill id, which is also the key for the
            // claim-processing row.
            int nPatientBillId = Client.Execute(_query, _params);
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, 0d, "Success", 0, "", "", "Created", "");
            return nPatientBillId;
        }

        /// <summary>
        /// Inserts a new invoice from patient quote
        /// </summary>
        /// <param name="nPatientQuoteId">Quote Id</param>
        /// <param name="dtInvoiceDate">Invoice date</param>
        /// <param name="strInvoiceName">Invoice name</param>
        /// <param name="nInvoiceType">Invoice Type</param>
        /// <param name="nPatientTreatmentPlanId">Patient treatment plan Id</param>
        /// <param name="nIncomeFacilityId">Income Facility Id</param>
        /// <param name="nProviderId">Provider Id</param>
        /// <param name="bAwardPointsForInsuranceInvoices">If the points should be awarded for insurance invoices</param>
        /// <returns></returns>
        public int InsertFromQuote(int nPatientQuoteId, DateTime dtInvoiceDate, string strInvoiceName, int nInvoiceType, int nPatientTreatmentPlanId, int nIncomeFacilityId, int nProviderId, bool bAwardPointsForInsuranceInvoices,
                                   Nullable<int> nMembershipPlanId = null, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan = MembershipPlanPaymentPlan.None,
                                   Nullable<DateTime> dtMembershipStartDate = null, Nullable<int> nMembershipNumber = null, Nullable<int> nMembershipTotalNumber = null, Nullable<int> nMembershipChargeMonthDay = null)
        {
            // The quote row supplies the patient, facilities, staff, recovery nights and the three
            // money amounts. Every column read here is passed through Convert, so a DBNull in the
            // integer or double columns throws before any invoice row is written.
            DataRow drQuote = Client.PatientQuotes.GetById(nPatientQuoteId);
            int nPatientId = Convert.ToInt32(drQuote["PatientId"]);
            int nProcFacilityId = Convert.ToInt32(drQuote["ProcFacilityId"]);
            int nProdFacilityId = Convert.ToInt32(drQuote["ProductFacilityId"]);
            int nAnesthesiologistId = Convert.ToInt32(drQuote["AnesthesiologistId"]);
            int nNurseId = Convert.ToInt32(drQuote["NurseId"]);
            int nRecoveryFacilityId = Convert.ToInt32(drQuote["RecoveryFacilityId"]);
            int nSellerId = Convert.ToInt32(drQuote["SellerId"]);
            int nRecoveryFacilityNights = Convert.ToInt32(drQuote["RecoveryFacilityNights"]);
            double dConsultCredit = Convert.ToDouble(drQuote["ConsultCredit"]);
            double dDeposit = Convert.ToDouble(drQuote["Deposit"]);
            double dOther = Convert.ToDouble(drQuote["Other"]);
            string strComments = Convert.ToString(drQuote["Comments"]);

            // The default primary and secondary insurances are looked up at invoice time rather
            // than taken from the quote, so the invoice follows the patient's current coverage.
            int nPatientPrimaryInsuranceId = Client.PatientInsurance.GetPrimaryDefautlIdByPatientId(nPatientId);
            int nPatientSecondaryInsuranceId = Client.PatientInsurance.GetSecondaryDefautlIdByPatientId(nPatientId);

            // Diagnoses are imported for the invoice date. When none are found, the patient's most
            // recent clinical diagnosis is used as a single fallback, so a quote-based invoice can
            // still carry at least one code.
            List<ICD9cm.Diagnosis> lstDiagnoses = Client.ClinicalDiagnoses.GetToImport(nPatientId, dtInvoiceDate);
            if (lstDiagnoses.Count <= 0)
            {
                // The fallback row may be null, for example when the patient has no clinical
                // diagnoses. In that case the invoice is created with no diagnosis codes at all.
                DataRow drLastDiagnosis = Client.ClinicalDiagnoses.GetById(Client.ClinicalDiagnoses.GetLastIdByPatientId(nPatientId));
                if (drLastDiagnosis != null)
                {
                    lstDiagnoses.Add(new ICD9cm.Diagnosis(Convert.ToString(drLastDiagnosis["diagcode"]), Convert.ToString(drLastDiagnosis["description"]), Convert.ToInt32(drLastDiagnosis["diagCodeIcdVersion"])));
                }
            }

            // -1 is passed as the AR account both here and in the Update call that follows. The
            // diagnosis list overload keeps at most the first eight entries.
            int nPatientBillId = Client.PatientBills.Insert(nPatientId, strInvoiceName, dtInvoiceDate, nProcFacilityId, nProdFacilityId, nProviderId, nInvoiceType, nIncomeFacilityId, -1, nPatientPrimaryInsuranceId,
                                                                    nPatientTreatmentPlanId, nRecoveryFacilityId, nNurseId, nSellerId, nPatientSecondaryInsuranceId, lstDiagnoses);

            // The insert does not take comments, anesthesiologist or recovery nights, so this
            // update fills them in right after the row exists. It must run after the insert
            // because it needs the new bill id.
            Client.PatientBills.Update(nPatientBillId, strInvoiceName, dtInvoiceDate, nPatientTreatmentPlanId, strComments,
                                       nProviderId, nProdFacilityId, nProcFacilityId, nAnesthesiologistId, nRecoveryFacilityId, nNurseId, nRecoveryFacilityNights, nInvoiceType, nIncomeFacilityId, -1, nPatientPrimaryInsuranceId,
                                       0, dtInvoiceDate, -1, 0, 0);
            // The link back to the quote is stored only after the bill exists. Later steps copy
            // charges by the quote id, not through this link.
            Client.PatientBills.UpdatePatientQuoteIdById(nPatientBillId, nPatientQuoteId);

            // Each facility decides whether its product, OR, anesthesia and recovery charges move
            // from the quote to the invoice. The product flag is read from the product facility,
            // the recovery flag from the recovery facility, and the OR and anesthesia flags from
            // the procedure facility.
            bool bMoveProduct = Client.ServiceFacilities.GetMoveProductsToInvoiceById(nProdFacilityId);
            bool bMoveSupplies = Client.ServiceFacilities.GetMoveORToInvoiceById(nProcFacilityId);
            bool bMoveAnesthesia = Client.ServiceFacilities.GetMoveAnesthesiaToInvoiceById(nProcFacilityId);
            bool bMoveRecoveryFacility = Client.ServiceFacilities.GetMoveRecoveryToInvoiceById(nRecoveryFacilityId);
            // Invoice type 6 attaches a membership plan instead of copying quote charges. For that
            // type, nMembershipNumber, nMembershipTotalNumber, nMembershipPlanId and
            // nMembershipChargeMonthDay must all have values, or .Value throws after the bill row
            // and its claim-processing row have already been written.
            if (nInvoiceType == 6)
            {
                Client.PatientMembershipPlans.InsertToPatient(nPatientId, BillQuoteFlags.Bill, nPatientBillId, nSellerId, nProviderId, nIncomeFacilityId, Convert.ToDateTime(dtMembershipStartDate), nMembershipNumber.Value, nMembershipTotalNumber.Value, nMembershipPlanId.Value, eMembershipPlanPaymentPlan, nMembershipChargeMonthDay.Value, true, bAwardPointsForInsuranceInvoices);
            }
            else
            {
                // Charges are copied from the quote as bill charges dated on the invoice date. The
                // four flags are paired with the four charge types in the same order, so changing
                // one list means changing the other.
                Client.PatientChargeDetail.CopyFromQuote(nPatientBillId, BillQuoteFlags.Bill, nPatientQuoteId, BillQuoteFlags.Quote, dtInvoiceDate,
                                                            bMoveProduct, bMoveSupplies, bMoveAnesthesia, bMoveRecoveryFacility,
                                                            ChargeTypes.Product, ChargeTypes.ORFee, ChargeTypes.Anesthesia, ChargeTypes.Recovery);

                // Copied product charges are marked as not printed on the bill.
                Client.PatientChargeDetail.UpdateDontPrintByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product);
                
            }

            // A zero consult credit adds nothing. A nonzero amount, including a negative one, is
            // applied either as a discount or as a payment, depending on the global setting.
            if (dConsultCredit != 0)
            {
                if (Client.GlobalSettings.GetConsultCreditAsDiscount())
                {
                    // As a discount, the credit goes on the first procedure charge. It falls back
                    // to a product charge only when no procedure charge is found.
                    int nPatientChargeId = Client.PatientChargeDetail.GetIdByByPatientBillQuoteIdAndChageType(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure);
                    if (nPatientChargeId <= 0)
                        nPatientChargeId = Client.PatientChargeDetail.GetIdByByPatientBillQuoteIdAndChageType(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product);

                    // When the bill has neither a procedure nor a product charge, the consult
                    // credit is silently dropped: no discount and no payment is recorded.
                    if (nPatientChargeId > 0)
                    {
                        int nReasonDiscountId = Client.ReasonDiscount.GetIdByLabel("Consult Credit");
                        // The discount row and the charge's procedure discount are both raised by
                        // the same amount. They must stay in step, or charge totals and discount
                        // records disagree.
                        Client.PatientDiscounts.Insert(nPatientChargeId, 4, dConsultCredit, nReasonDiscountId, "Quote Consult Credit", true, 0, 0, 0, 0, 0, 0, 0);
                        Client.PatientChargeDetail.IncreaseProcedureDiscount(nPatientChargeId, dConsultCredit);
                    }
                }
                else
                {
                    // Credit, deposit and other amounts are posted as payments dated on the
                    // server's current date, not on the invoice date. Each uses its own payment
                    // type code.
                    Client.PatientBillPayments.Insert(0, nPatientBillId, Client.JaltaLioClock.GetServerDateTime().Date, 5, 0, dConsultCredit, "", 0, 0, 0, 0d, 0d, 0, "", "", "", 0d, "", 0, "", 0);
                }
            }
            if (dDeposit != 0)
                Client.PatientBillPayments.Insert(0, nPatientBillId, Client.JaltaLioClock.GetServerDateTime().Date, 2, 0, dDeposit, "", 0, 0, 0, 0d, 0d, 0, "", "", "", 0d, "", 0, "", 0);
            if (dOther != 0)
                Client.PatientBillPayments.Insert(0, nPatientBillId, Client.JaltaLioClock.GetServerDateTime().Date, 4, 0, dOther, "", 0, 0, 0, 0d, 0d, 0, "", "", "", 0d, "", 0, "", 0);


            // Totals are recomputed only after every charge, discount and payment is in place.
            // Charge totals come first, then bill totals, then total paid, then projected income,
            // because each step reads what the one before it wrote.
            Client.PatientChargeTotals.UpdateByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);

            Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);

            // Awarding points for insurance invoices follows the caller's flag.
            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);


            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

            return nPatientBillId;
        }

        /// <summary>
        /// Inserts an invoice from a precertification
        /// </summary>
        /// <param name="nPreCertificationId">Pre-certification id</param>
        /// <param name="dtInvoiceDate">Invoice date</param>
        /// <param name="strInvoiceName">Invoice number</param>
        /// <param name="nInvoiceType">Type of invoice</param>
        /// <param name="nPatientTreatmentPlanId">Patient treatment plan id</param>
        /// <param name="nIncomeFacilityId">Income facility id</param>
        /// <param name="nProviderId">Provider id</param>
        /// <param name="bAwardPointsForInsuranceInvoices">If the points should be awarded for insurance invoices</param>
        /// <returns></returns>
        public int InsertFromPrecertification(int nPreCertificationId, DateTime dtInvoiceDate, string strInvoiceName, int nInvoiceType, int nPatientTreatmentPlanId, int nIncomeFacilityId, int nProviderId, bool bAwardPointsForInsuranceInvoices)
        {
            // Only the patient id is taken from the pre-certification. Facilities, staff and
            // comments start empty or zero, and the logged-in user is recorded as the seller.
            int nPatientId = Convert.ToInt32(Client.PatientPreCertifications.GetAllById(nPreCertificationId)["PatientId"]);
            int nProdFacilityId = 0;
            int nProcFacilityId = 0;
            int nAnesthesiologistId = 0;
            int nNurseId = 0;
            int nRecoveryFacilityId = 0;
            string strComments = "";
            int nUserID = Client.LoggedUserId;
            int nPatientPrimaryInsuranceId = Client.PatientInsurance.GetPrimaryDefautlIdByPatientId(nPatientId);
            int nPatientSecondaryInsuranceId = Client.PatientInsurance.GetSecondaryDefautlIdByPatientId(nPatientId);
            // Whether the primary insurance counts as Medicaid decides how the pre-certification
            // charge lines are priced further down.
            bool bIsMedicaId = JaltaLio.DataAccess.PatientInsurance.IsMedicaId(Client.PatientInsurance, nPatientPrimaryInsuranceId);

            // The pre-certification supplies the diagnoses. Only the first eight are kept on the
            // bill.
            List<ICD9cm.Diagnosis> lstDiagnoses = Client.PatientPreCertifications.GetDiagnosesListById(nPreCertificationId);

            int nPatientBillId = Client.PatientBills.Insert(nPatientId, strInvoiceName, dtInvoiceDate, nProcFacilityId, nProdFacilityId, nProviderId, nInvoiceType, nIncomeFacilityId, 0, nPatientPrimaryInsuranceId,
                                                            nPatientTreatmentPlanId, nRecoveryFacilityId, nNurseId, nUserID, nPatientSecondaryInsuranceId, lstDiagnoses);
            // Unlike the quote path, this update passes the secondary insurance id, and it uses 0
            // where the quote path uses -1.
            Client.PatientBills.Update(nPatientBillId, strInvoiceName, dtInvoiceDate, nPatientTreatmentPlanId, strComments,
                                       nProviderId, nProdFacilityId, nProcFacilityId, nAnesthesiologistId, nRecoveryFacilityId, nNurseId, 0, nInvoiceType, nIncomeFacilityId, 0, nPatientPrimaryInsuranceId,
                                       nPatientSecondaryInsuranceId, dtInvoiceDate, 0, 0, 0);

            // These defaults stay in effect when the income facility row is missing. Place of
            // service -1 is still looked up for its code.
            int nMedicareFeeScheduleId = -1;
            int nMedicaIdAgencyId = -1;
            bool bOutsideLab = false;
            double dOutsideLabCharge = 0.0;
            int nPlaceOfService = -1;
            bool bIsMedicareWithProviderWithoutMedicareId = false;

            // The income facility supplies the Medicare fee schedule, Medicaid agency, outside-lab
            // settings and place of service that are used when building the charge lines.
            DataRow dr = Client.ServiceFacilities.GetById(nIncomeFacilityId);
            if (dr != null)
            {
                nMedicareFeeScheduleId = Convert.ToInt32(dr["MedicareFeeScheduleId"]);
                nMedicaIdAgencyId = Convert.ToInt32(dr["MedicaidAgencyId"]);
                bOutsideLab = Convert.ToBoolean(dr["OutsideLab"]);
                dOutsideLabCharge = Convert.ToDouble(dr["OutsideLabCharges"]);
                nPlaceOfService = Convert.ToInt32(dr["PlaceOfServiceId"]);
            }

            string strPlaceOfService = Client.ListPlaceOfServices.GetCodeById(nPlaceOfService);

            // This runs before any charges are inserted, so at this point it only affects product
            // charges that already exist on the bill.
            Client.PatientChargeDetail.UpdateDontPrintByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product);
            // Charge lines are built from the pre-certification, using the provider, the facility
            // pricing settings and the invoice date.
            Client.PatientChargeDetail.InsertPatientBillDetailsFromPrecertification(nPatientBillId, nPreCertificationId, nProviderId, nIncomeFacilityId, nPlaceOfService, strPlaceOfService, nMedicareFeeScheduleId, nMedicaIdAgencyId, bIsMedicaId, dtInvoiceDate);

            Client.PatientBills.UpdatePatientPrecertificationIdById(nPatientBillId, nPreCertificationId);

            // Procedure costs are refreshed before totals so the totals reflect the newly inserted
            // charge lines.
            Client.PatientChargeDetail.UpdateProcedureCostsByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
            Client.PatientChargeTotals.UpdateByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);

            Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);

            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);

            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

            // Claim details are written last. The invoice date is used for both claim dates, and
            // the Medicare-without-Medicare-id flag is always false here.
            Client.PatientBills.UpdateClaimDetails(nPatientBillId, bIsMedicareWithProviderWithoutMedicareId, bOutsideLab, dOutsideLabCharge, dtInvoiceDate, dtInvoiceDate, false);

            return nPatientBillId;
        }
        #endregion

        #region "Update"
        /// <summary>
        /// Updates a specific Patient Bill record by its unique ID.
        /// </summary>
        /// <param name="nPatientBillId">The specific Patient Bill ID of the entry.</param>
        /// <param name="nClaimBatchId">Claim batch id.</param>
        public void UpdateClaimBatchIdById(int nPatientBillId, int nClaimBatchId)
        {
            // This overwrites any earlier batch assignment without checking the bill's lock state.
            string _query = "UPDATE PatientBills SET ClaimBatchId = ?claimbatchid WHERE PatientBillId = ?patientbillid;";

            Dictionary<string, object> _params = new Dictionary<string, object> 
            {
                {"?claimbatchid", nClaimBatchId},
                {"?patientbillid", nPatientBillId}
            };

            Client.Execute(_query, _params);
        }

        /// <summary>
        /// Locks the bill under the logged-in user. The lock date comes from the database server's
        /// NOW(), not from the client clock. The invoice type and date arguments are not used in
        /// the statement.
        /// </summary>
        public void LockById(int nPatientBillId, int nInvoiceType, DateTime dtInvoiceDate)
        {
            string _query = @"UPDATE PatientBills SET Locked = 1, LockedUserId = ?lockeduserid, LockedDate = NOW() WHERE PatientBillId = ?patientbillid;";
            Dictionary<string, object> _params = new Dictionary<string, object>
            {
                {"?lockeduserid", Client.LoggedUserId},
                {"?patientbillid", nPatientBillId}
            };

            Client.Execute(_query, _params);
        }

        #endregion
    }
}
