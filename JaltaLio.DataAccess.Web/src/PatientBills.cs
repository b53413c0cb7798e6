/*
 * Exposes invoice operations (lookup, creation, editing, locking, claim handling, sales packages,
 * received items and balances) as calls to a remote service through the inherited Client. Every
 * method has the same shape: it copies its arguments into a string-keyed dictionary whose keys
 * repeat the parameter names, then passes a route under PatientBills, an HTTP verb string and that
 * dictionary to Client. The return type picks the Client call. GetDataSet, GetDataTable or
 * GetDataRow serve tabular results, Execute<T> returns a single typed value, and plain Execute
 * serves commands with no result. The class declares no fields of its own and checks no argument
 * locally, so ids, nulls, empty lists and date ranges go out exactly as given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    /// <summary>
    /// Implements IPatientBills on top of DataAccessObject, whose Client member is the only path by
    /// which any method here reaches the service.
    /// </summary>
    public class PatientBills : DataAccessObject, IPatientBills {
        /// <summary>
        /// Sends the two filter flags as booleans and returns whatever DataSet Client builds from
        /// the GetOpenInvoices response; the flags are not combined or interpreted here.
        /// </summary>
        public DataSet GetOpenInvoices(bool bLimitProviders, bool bLimitFacilities) {
            // Keys are the names under which values reach Client, so renaming a key changes the
            // request even when the C# parameter name stays the same. Because a collection
            // initializer calls Add, two entries with the same key would throw ArgumentException
            // when the method runs, not at compile time.
            var queryParameters = new Dictionary<string, object>() {
                { "bLimitProviders", bLimitProviders },
                { "bLimitFacilities", bLimitFacilities }
            };

            // The verb is passed as a plain string; Client receives "GET" verbatim, with no enum
            // or constant to catch a misspelling.
            return Client.GetDataSet("PatientBills/GetOpenInvoices", "GET", queryParameters);
        }

        /// <summary>
        /// Takes the same flag pair as GetOpenInvoices and builds an identical dictionary, so both
        /// queries are filtered the same way; only the route differs.
        /// </summary>
        public DataSet GetInvoicesBalanceDue(bool bLimitProviders, bool bLimitFacilities) {
            var queryParameters = new Dictionary<string, object>() {
                { "bLimitProviders", bLimitProviders },
                { "bLimitFacilities", bLimitFacilities }
            };

            return Client.GetDataSet("PatientBills/GetInvoicesBalanceDue", "GET", queryParameters);
        }

        /// <summary>
        /// Sends one patient id plus two flags that the service uses to shape the result; passing
        /// both flags as false still sends both keys, since every key is always present.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, bool bHideNonInsuranceInvoices, bool bAwardPointsForInsuranceInvoices) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "bHideNonInsuranceInvoices", bHideNonInsuranceInvoices },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices }
            };

            // The result is a whole DataSet, so callers may receive several tables from this one
            // GET.
            return Client.GetDataSet("PatientBills/GetByPatientId", "GET", queryParameters);
        }

        /// <summary>
        /// Returns a single DataTable rather than a DataSet. Unlike the closed-invoice variant
        /// below, this one also sends nBillFlag, which the caller must supply.
        /// </summary>
        public DataTable GetOpenInvoicesForDeletePatientWarning(int nPatientId, int nBillFlag) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "nBillFlag", nBillFlag }
            };

            return Client.GetDataTable("PatientBills/GetOpenInvoicesForDeletePatientWarning", "GET", queryParameters);
        }

        /// <summary>
        /// Takes only the patient id; calling the open and closed variants with the same id gives
        /// the two halves a caller can combine for one patient.
        /// </summary>
        public DataTable GetClosedInvoicesForDeletePatientWarning(int nPatientId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataTable("PatientBills/GetClosedInvoicesForDeletePatientWarning", "GET", queryParameters);
        }

        /// <summary>
        /// Passes only the patient id; any totals are computed by the service and come back inside
        /// the DataSet.
        /// </summary>
        public DataSet GetTotalsByPatientId(int nPatientId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataSet("PatientBills/GetTotalsByPatientId", "GET", queryParameters);
        }

        /// <summary>
        /// Both ids are required ints; there is no overload that looks up by precertification id
        /// alone.
        /// </summary>
        public DataSet GetPrecertification(int nPatientId, int nPatientPrecertificationId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "nPatientPrecertificationId", nPatientPrecertificationId }
            };

            return Client.GetDataSet("PatientBills/GetPrecertification", "GET", queryParameters);
        }

        /// <summary>
        /// Execute&lt;int&gt; asks Client to turn the response into an int. What comes back when no
        /// bill matches is decided by Client and the service, not by this method.
        /// </summary>
        public int GetPatientIdById(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            return Client.Execute<int>("PatientBills/GetPatientIdById", "GET", queryParameters);
        }

        /// <summary>
        /// Carries nSalesPackageId and nInvoiceType in addition to the patient, date and
        /// appointment values that GetToInsert also takes. The method name places it ahead of an
        /// insert, but nothing in this class enforces that order.
        /// </summary>
        public DataRow GetMessagesBeforeInsert(int nPatientId, int nSalesPackageId, DateTime dtDate, int nInvoiceType, int nPatientAppointmentId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "nSalesPackageId", nSalesPackageId },
                { "dtDate", dtDate },
                { "nInvoiceType", nInvoiceType },
                { "nPatientAppointmentId", nPatientAppointmentId }
            };

            // Returns a single DataRow, so any messages arrive as columns of one row rather than
            // as a list.
            return Client.GetDataRow("PatientBills/GetMessagesBeforeInsert", "GET", queryParameters);
        }

        /// <summary>
        /// Sends the patient, date and appointment triple that also appears in
        /// GetMessagesBeforeInsert, so a caller can reuse the same three values for both calls.
        /// </summary>
        public DataSet GetToInsert(int nPatientId, DateTime dtDate, int nPatientAppointmentId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "dtDate", dtDate },
                { "nPatientAppointmentId", nPatientAppointmentId }
            };

            return Client.GetDataSet("PatientBills/GetToInsert", "GET", queryParameters);
        }

        /// <summary>
        /// Creates an invoice and returns the int from Execute&lt;int&gt;. Sixteen parameters are
        /// required and fourteen are optional. A call that gives only the sixteen required
        /// arguments still produces a dictionary with all thirty keys: twelve of them null (the
        /// nullable ints and dates) and two false (bImportProcedures and bImportDiagnosis).
        /// eMembershipPlanPaymentPlan is an int? here, unlike InsertFromQuote, where it is an enum
        /// with a non-null default.
        /// </summary>
        public int Insert(
            int nPatientId, 
            DateTime dtInvoiceDate, 
            string strInvoiceName, 
            int nInvoiceType, 
            int nSalesPackageId, 
            int nPatientTreatmentPlanId, 
            int nSellerId, 
            int nPatientAppointmentId, 
            bool bAwardPointsForInsuranceInvoices, 
            bool bAddPromotionalDiscounts, 
            string strComputerName, 
            string strComputerUserName, 
            bool bAddGiftCard, 
            string strGiftCardId, 
            double dGiftCardAmount, 
            int nGiftCardFor,
            int? nProviderId = null,
            int? nLocationId = null,
            int? nProductLocationId = null,
            bool bImportProcedures = false,
            bool bImportDiagnosis = false,
            DateTime? dtImportProceduresDiagnosisStartDate = null,
            DateTime? dtImportProceduresDiagnosisEndDate = null,
            int? nMembershipPlanId = null,
            DateTime? dtMembershipStartDate = null,
            int? eMembershipPlanPaymentPlan = null,
            int? nMembershipNumber = null,
            int? nMembershipTotalNumber = null,
            int? nMembershipChargeMonthDay = null,
            int? nFromPatientMembershipPlanId = null
        ) {
            // The blank line splits required from optional entries. Optional entries are added
            // even when unset, and boxing an empty int? or DateTime? stores a null reference, so
            // the service always sees these keys, some with null values.
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "dtInvoiceDate", dtInvoiceDate },
                { "strInvoiceName", strInvoiceName },
                { "nInvoiceType", nInvoiceType },
                { "nSalesPackageId", nSalesPackageId },
                { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
                { "nSellerId", nSellerId },
                { "nPatientAppointmentId", nPatientAppointmentId },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "bAddPromotionalDiscounts", bAddPromotionalDiscounts },
                { "strComputerName", strComputerName },
                { "strComputerUserName", strComputerUserName },
                { "bAddGiftCard", bAddGiftCard },
                { "strGiftCardId", strGiftCardId },
                { "dGiftCardAmount", dGiftCardAmount },
                { "nGiftCardFor", nGiftCardFor },

                { "nProviderId", nProviderId },
                { "nLocationId", nLocationId },
                { "nProductLocationId", nProductLocationId },
                { "bImportProcedures", bImportProcedures },
                { "bImportDiagnosis", bImportDiagnosis },
                { "dtImportProceduresDiagnosisStartDate", dtImportProceduresDiagnosisStartDate },
                { "dtImportProceduresDiagnosisEndDate", dtImportProceduresDiagnosisEndDate },
                { "nMembershipPlanId", nMembershipPlanId },
                { "dtMembershipStartDate", dtMembershipStartDate },
                { "eMembershipPlanPaymentPlan", eMembershipPlanPaymentPlan },
                { "nMembershipNumber", nMembershipNumber },
                { "nMembershipTotalNumber", nMembershipTotalNumber },
                { "nMembershipChargeMonthDay", nMembershipChargeMonthDay },
                { "nFromPatientMembershipPlanId", nFromPatientMembershipPlanId }
            };

            // The route string, not the method name, selects the endpoint, so this overload goes
            // to Insert4 while the other Insert overload goes to Insert2.
            return Client.Execute<int>("PatientBills/Insert4", "POST", queryParameters);
        }

        /// <summary>
        /// The other Insert overload takes thirty-nine required parameters and no optional ones. It
        /// uses strBillName and dtBill where the first overload uses strInvoiceName and
        /// dtInvoiceDate. Each of the eight diagnosis slots is spread over three parallel parameter
        /// groups: strDiagCode3, nDiagCode3IcdVersion and strDiagCode3Description all describe slot
        /// 3. A caller must keep those positions aligned, because many adjacent ints and strings
        /// can be swapped without a compiler error.
        /// </summary>
        public int Insert(int nPatientId, string strBillName, DateTime dtBill, int nProcFacilityId, int nProdFacilityId, int nProviderId, string strDiagCode1, string strDiagCode2, string strDiagCode3, string strDiagCode4, string strDiagCode5, string strDiagCode6, string strDiagCode7, string strDiagCode8, int nInvoiceType, int nIncomeFacilityId, int nEnsAccountId, int nPatientInsuranceId, int nPatientTreatmentPlanId, int nRecoveryFacilityId, int nNurseId, int nPatientInsuranceId2,
            int nDiagCode1IcdVersion, int nDiagCode2IcdVersion, int nDiagCode3IcdVersion, int nDiagCode4IcdVersion, int nDiagCode5IcdVersion, int nDiagCode6IcdVersion, int nDiagCode7IcdVersion, int nDiagCode8IcdVersion,
            string strDiagCode1Description,
            string strDiagCode2Description,
            string strDiagCode3Description,
            string strDiagCode4Description,
            string strDiagCode5Description,
            string strDiagCode6Description,
            string strDiagCode7Description,
            string strDiagCode8Description, int nPatientMembershipPlanId) {
            // Entries follow the parameter order one for one, so the key count matches the
            // thirty-nine parameters. nEnsAccountId is written with this casing here, while Update
            // writes nENSAccountId; keys go out exactly as spelled.
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "strBillName", strBillName },
                { "dtBill", dtBill },
                { "nProcFacilityId", nProcFacilityId },
                { "nProdFacilityId", nProdFacilityId },
                { "nProviderId", nProviderId },
                { "strDiagCode1", strDiagCode1 },
                { "strDiagCode2", strDiagCode2 },
                { "strDiagCode3", strDiagCode3 },
                { "strDiagCode4", strDiagCode4 },
                { "strDiagCode5", strDiagCode5 },
                { "strDiagCode6", strDiagCode6 },
                { "strDiagCode7", strDiagCode7 },
                { "strDiagCode8", strDiagCode8 },
                { "nInvoiceType", nInvoiceType },
                { "nIncomeFacilityId", nIncomeFacilityId },
                { "nEnsAccountId", nEnsAccountId },
                { "nPatientInsuranceId", nPatientInsuranceId },
                { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
                { "nRecoveryFacilityId", nRecoveryFacilityId },
                { "nNurseId", nNurseId },
                { "nPatientInsuranceId2", nPatientInsuranceId2 },
                { "nDiagCode1IcdVersion", nDiagCode1IcdVersion },
                { "nDiagCode2IcdVersion", nDiagCode2IcdVersion },
                { "nDiagCode3IcdVersion", nDiagCode3IcdVersion },
                { "nDiagCode4IcdVersion", nDiagCode4IcdVersion },
                { "nDiagCode5IcdVersion", nDiagCode5IcdVersion },
                { "nDiagCode6IcdVersion", nDiagCode6IcdVersion },
                { "nDiagCode7IcdVersion", nDiagCode7IcdVersion },
                { "nDiagCode8IcdVersion", nDiagCode8IcdVersion },
                { "strDiagCode1Description", strDiagCode1Description },
                { "strDiagCode2Description", strDiagCode2Description },
                { "strDiagCode3Description", strDiagCode3Description },
                { "strDiagCode4Description", strDiagCode4Description },
                { "strDiagCode5Description", strDiagCode5Description },
                { "strDiagCode6Description", strDiagCode6Description },
                { "strDiagCode7Description", strDiagCode7Description },
                { "strDiagCode8Description", strDiagCode8Description },
                { "nPatientMembershipPlanId", nPatientMembershipPlanId }
            };

            // The created record's int comes back through Execute<int>, just as in the other
            // Insert overload, but from the Insert2 route.
            return Client.Execute<int>("PatientBills/Insert2", "POST", queryParameters);
        }

        /// <summary>
        /// Builds a new invoice from a quote id and returns an int. The membership fields are
        /// optional. eMembershipPlanPaymentPlan defaults to MembershipPlanPaymentPlan.None instead
        /// of null, so an omitted payment plan is sent as the enum value None, while the other
        /// omitted membership fields are sent as null.
        /// </summary>
        public int InsertFromQuote(int nPatientQuoteId, DateTime dtInvoiceDate, string strInvoiceName, int nInvoiceType, int nPatientTreatmentPlanId, int nIncomeFacilityId, int nProviderId, bool bAwardPointsForInsuranceInvoices, int? nMembershipPlanId = null, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan = MembershipPlanPaymentPlan.None, DateTime? dtMembershipStartDate = null, int? nMembershipNumber = null, int? nMembershipTotalNumber = null, int? nMembershipChargeMonthDay = null) {
            // The dictionary holds the enum value itself, not a converted int; how it is rendered
            // on the wire is up to Client.
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientQuoteId", nPatientQuoteId },
                { "dtInvoiceDate", dtInvoiceDate },
                { "strInvoiceName", strInvoiceName },
                { "nInvoiceType", nInvoiceType },
                { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
                { "nIncomeFacilityId", nIncomeFacilityId },
                { "nProviderId", nProviderId },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "nMembershipPlanId", nMembershipPlanId },
                { "eMembershipPlanPaymentPlan", eMembershipPlanPaymentPlan },
                { "dtMembershipStartDate", dtMembershipStartDate },
                { "nMembershipNumber", nMembershipNumber },
                { "nMembershipTotalNumber", nMembershipTotalNumber },
                { "nMembershipChargeMonthDay", nMembershipChargeMonthDay }
            };

            return Client.Execute<int>("PatientBills/InsertFromQuote", "POST", queryParameters);
        }

        /// <summary>
        /// Takes the same eight arguments as the first eight of InsertFromQuote, with a
        /// precertification id as the source and no membership fields at all.
        /// </summary>
        public int InsertFromPrecertification(int nPreCertificationId, DateTime dtInvoiceDate, string strInvoiceName, int nInvoiceType, int nPatientTreatmentPlanId, int nIncomeFacilityId, int nProviderId, bool bAwardPointsForInsuranceInvoices) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPreCertificationId", nPreCertificationId },
                { "dtInvoiceDate", dtInvoiceDate },
                { "strInvoiceName", strInvoiceName },
                { "nInvoiceType", nInvoiceType },
                { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
                { "nIncomeFacilityId", nIncomeFacilityId },
                { "nProviderId", nProviderId },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices }
            };

            // Sent with POST and read back as an int through Execute<int>, like the other creation
            // methods.
            return Client.Execute<int>("PatientBills/InsertFromPrecertification", "POST", queryParameters);
        }

        /// <summary>
        /// Sends the bill id together with the machine name and the user name on that machine;
        /// these two strings recur in many of the edit and lock methods below.
        /// </summary>
        public void UnlockById(int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "strComputerName", strComputerName },
                { "strComputerUserName", strComputerUserName }
            };

            // A void command: plain Execute returns nothing, so a caller learns of a refused
            // unlock only through whatever Client does on failure.
            Client.Execute("PatientBills/UnlockById", "PUT", queryParameters);
        }

        /// <summary>
        /// Returns one DataRow for the bill id; the shape of that row is defined by the service.
        /// </summary>
        public DataRow GetById(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            return Client.GetDataRow("PatientBills/GetById", "GET", queryParameters);
        }

        /// <summary>
        /// A GET that still carries bAddComputerToOpenedOnComputers and the computer name. It
        /// shares its bill id and computer name arguments with ClosePatientBillOnComputer.
        /// </summary>
        public DataSet GetForSelectionById(int nPatientBillId, bool bAwardPointsForInsuranceInvoices, bool bAddComputerToOpenedOnComputers, string strComputerName) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "bAddComputerToOpenedOnComputers", bAddComputerToOpenedOnComputers },
                { "strComputerName", strComputerName }
            };

            return Client.GetDataSet("PatientBills/GetForSelectionById", "GET", queryParameters);
        }

        /// <summary>
        /// Reads a single int for the bill; callers can compare two reads of it to see whether the
        /// bill changed between them.
        /// </summary>
        public int GetVersionById(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            return Client.Execute<int>("PatientBills/GetVersionById", "GET", queryParameters);
        }

        /// <summary>
        /// Sends the new bBillToPatient value together with the award-points setting, which recurs
        /// in most methods that change a bill.
        /// </summary>
        public void UpdateBillToPatientById(int nPatientBillId, bool bBillToPatient, bool bAwardPointsForInsuranceInvoices) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "bBillToPatient", bBillToPatient },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices }
            };

            Client.Execute("PatientBills/UpdateBillToPatientById", "PUT", queryParameters);
        }

        /// <summary>
        /// bCalculateAwardPoints and bAwardPointsForInsuranceInvoices are sent separately, so a
        /// caller can turn off the calculation while still passing the insurance setting.
        /// </summary>
        public DataRow GetPatientBalancesByPatientId(int nPatientId, bool bCalculateAwardPoints, bool bAwardPointsForInsuranceInvoices) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "bCalculateAwardPoints", bCalculateAwardPoints },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices }
            };

            return Client.GetDataRow("PatientBills/GetPatientBalancesByPatientId", "GET", queryParameters);
        }

        /// <summary>
        /// This method and the next two name their arguments iPatientID and iProvider rather than
        /// nPatientId, and the keys copy those names, so the service receives iPatientID here.
        /// </summary>
        public DataRow GetPatientWeightCounceling(int iPatientID, int iProvider, DateTime dtApptDate) {
            var queryParameters = new Dictionary<string, object>() {
                { "iPatientID", iPatientID },
                { "iProvider", iProvider },
                { "dtApptDate", dtApptDate }
            };

            return Client.GetDataRow("PatientBills/GetPatientWeightCounceling", "GET", queryParameters);
        }

        /// <summary>
        /// Takes the same patient, provider and appointment-date triple as
        /// GetPatientWeightCounceling and returns one DataRow for it.
        /// </summary>
        public DataRow GetPatientHyperTensionDiagnosesFromInvoiceData(int iPatientID, int iProvider, DateTime dtApptDate) {
            var queryParameters = new Dictionary<string, object>() {
                { "iPatientID", iPatientID },
                { "iProvider", iProvider },
                { "dtApptDate", dtApptDate }
            };

            return Client.GetDataRow("PatientBills/GetPatientHyperTensionDiagnosesFromInvoiceData", "GET", queryParameters);
        }

        /// <summary>
        /// Sends a provider, a date range and an age range as plain values. Whether the bounds are
        /// inclusive, and what happens when iAgeMin exceeds iAgeMax or dtStart follows dtEnd, is
        /// left to the service.
        /// </summary>
        public DataSet GetInitialPatientPopulationByInvoice(int nProviderId, DateTime dtStart, DateTime dtEnd, int iAgeMin, int iAgeMax) {
            var queryParameters = new Dictionary<string, object>() {
                { "nProviderId", nProviderId },
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "iAgeMin", iAgeMin },
                { "iAgeMax", iAgeMax }
            };

            return Client.GetDataSet("PatientBills/GetInitialPatientPopulationByInvoice", "GET", queryParameters);
        }

        /// <summary>
        /// Execute&lt;bool&gt; turns the response into a yes/no answer for the patient, provider
        /// and appointment date given.
        /// </summary>
        public bool HadCervicalCancerScreening(int iPatientID, int iProvider, DateTime dtApptDate) {
            var queryParameters = new Dictionary<string, object>() {
                { "iPatientID", iPatientID },
                { "iProvider", iProvider },
                { "dtApptDate", dtApptDate }
            };

            return Client.Execute<bool>("PatientBills/HadCervicalCancerScreening", "GET", queryParameters);
        }

        /// <summary>
        /// nBillQuoteFlag is a plain int that is also passed by InsertFromBill, LockInvoices,
        /// SendClaims, PrintClaims and one CheckClaimStatus overload; each of these passes it
        /// through unchanged.
        /// </summary>
        public void UpdateTotals(int nPatientBillId, int nBillQuoteFlag) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "nBillQuoteFlag", nBillQuoteFlag }
            };

            Client.Execute("PatientBills/UpdateTotals", "PUT", queryParameters);
        }

        /// <summary>
        /// Sends three separate double amounts without relating them. A balance of 100 with patient
        /// 60 and insurance 40 goes out as given, and so does 100, 70 and 40; any rule tying them
        /// together lives with the service.
        /// </summary>
        public void UpdateDuesById(int nPatientBillId, double dBalanceDue, double dPatientDue, double dInsuranceDue) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "dBalanceDue", dBalanceDue },
                { "dPatientDue", dPatientDue },
                { "dInsuranceDue", dInsuranceDue }
            };

            Client.Execute("PatientBills/UpdateDuesById", "PUT", queryParameters);
        }

        /// <summary>
        /// Only the bill id is sent; the projected-income values come from the service, unlike
        /// Update, which sends them explicitly.
        /// </summary>
        public void UpdateProjectedIncomeData(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            Client.Execute("PatientBills/UpdateProjectedIncomeData", "PUT", queryParameters);
        }

        /// <summary>
        /// Execute&lt;DateTime&gt; reads one date; the method name and the route use the same
        /// spelling, so they stay in step.
        /// </summary>
        public DateTime GetEarliestBillDateByPtientId(int nPatientId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId }
            };

            return Client.Execute<DateTime>("PatientBills/GetEarliestBillDateByPtientId", "GET", queryParameters);
        }

        /// <summary>
        /// Uses the bare PatientBills route with the DELETE verb and sends a user id, whereas
        /// DeleteById uses its own route and sends the computer name and user name instead.
        /// </summary>
        public void Delete(int nPatientBillId, int nUserId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "nUserId", nUserId }
            };

            Client.Execute("PatientBills", "DELETE", queryParameters);
        }

        /// <summary>
        /// Takes the same four arguments as UnlockById, and they go into the dictionary in the same
        /// order under the same keys.
        /// </summary>
        public void DeleteById(int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "strComputerName", strComputerName },
                { "strComputerUserName", strComputerUserName }
            };

            Client.Execute("PatientBills/DeleteById", "DELETE", queryParameters);
        }

        /// <summary>
        /// Returns the invoice type as a raw int, the same kind of value that the Insert and Update
        /// methods accept as nInvoiceType.
        /// </summary>
        public int GetInvoiceTypeById(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            return Client.Execute<int>("PatientBills/GetInvoiceTypeById", "GET", queryParameters);
        }

        /// <summary>
        /// Creates a record from an existing bill and returns an int; nBillQuoteFlag travels with
        /// it, as in UpdateTotals.
        /// </summary>
        public int InsertFromBill(string strBillName, DateTime dtBill, int nPatientBillId, int nBillQuoteFlag) {
            var queryParameters = new Dictionary<string, object>() {
                { "strBillName", strBillName },
                { "dtBill", dtBill },
                { "nPatientBillId", nPatientBillId },
                { "nBillQuoteFlag", nBillQuoteFlag }
            };

            return Client.Execute<int>("PatientBills/InsertFromBill", "POST", queryParameters);
        }

        /// <summary>
        /// Counterpart of GetMessagesBeforeInsert for an existing bill; it needs only the bill id
        /// and returns a single DataRow.
        /// </summary>
        public DataRow GetMessagesBeforeUpdate(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            return Client.GetDataRow("PatientBills/GetMessagesBeforeUpdate", "GET", queryParameters);
        }

        /// <summary>
        /// Sends twenty-nine values to the Update3 route. Only dtProjectedIncomeDate and
        /// dProjectedIncomeAmount are nullable, so they alone can go out as null. Every other
        /// field, including dtAdmissionDate and dDeposit, must be given a concrete value on each
        /// call.
        /// </summary>
        public void Update(int nPatientBillId, string strBillName, DateTime dtInvoiceDate, int nTreatmentPlanId, string strComments, int nProviderProcedureId, int nProductLocationId, int nORLocationId, int nAnesthesiologistId, int nRecoveryLocationId, int nAssistantId, int nRecoveryFacilityNights, double dDeposit, int nInvoiceType, int nIncomeFacilityId, int nENSAccountId, int nPatientInsuranceId, int nPatientInsuranceId2, DateTime dtAdmissionDate, int nENSAccountId2, int nClaimFrequencyId1, int nClaimFrequencyId2, int nSellerId, DateTime? dtProjectedIncomeDate, double? dProjectedIncomeAmount, bool bUpdatePromotionalDiscounts, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName) {
            // Every parameter gets its own entry; there is no partial update here, so a caller
            // changing one field must still resend all the others.
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "strBillName", strBillName },
                { "dtInvoiceDate", dtInvoiceDate },
                { "nTreatmentPlanId", nTreatmentPlanId },
                { "strComments", strComments },
                { "nProviderProcedureId", nProviderProcedureId },
                { "nProductLocationId", nProductLocationId },
                { "nORLocationId", nORLocationId },
                { "nAnesthesiologistId", nAnesthesiologistId },
                { "nRecoveryLocationId", nRecoveryLocationId },
                { "nAssistantId", nAssistantId },
                { "nRecoveryFacilityNights", nRecoveryFacilityNights },
                { "dDeposit", dDeposit },
                { "nInvoiceType", nInvoiceType },
                { "nIncomeFacilityId", nIncomeFacilityId },
                { "nENSAccountId", nENSAccountId },
                { "nPatientInsuranceId", nPatientInsuranceId },
                { "nPatientInsuranceId2", nPatientInsuranceId2 },
                { "dtAdmissionDate", dtAdmissionDate },
                { "nENSAccountId2", nENSAccountId2 },
                { "nClaimFrequencyId1", nClaimFrequencyId1 },
                { "nClaimFrequencyId2", nClaimFrequencyId2 },
                { "nSellerId", nSellerId },
                { "dtProjectedIncomeDate", dtProjectedIncomeDate },
                { "dProjectedIncomeAmount", dProjectedIncomeAmount },
                { "bUpdatePromotionalDiscounts", bUpdatePromotionalDiscounts },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "strComputerName", strComputerName },
                { "strComputerUserName", strComputerUserName }
            };

            Client.Execute("PatientBills/Update3", "PUT", queryParameters);
        }

        /// <summary>
        /// Takes a smaller field set than Update, mostly insurance, claim-frequency and
        /// projected-income fields, plus comments and a treatment plan sent under the key
        /// nPatientTreatmentPlanId1. It sends no computer or user name.
        /// </summary>
        public void UpdateLockedPatientBill(int nPatientBillId, int nPatientId, bool bCalculateAwardPoints, bool bAwardPointsForInsuranceInvoices, int nPatientTreatmentPlanId1, string strComments, int nENSAccountId, int nPatientInsuranceId, int nPatientInsuranceId2, DateTime dtAdmissionDate, int nENSAccountId2, int nClaimFrequencyId1, int nClaimFrequencyId2, DateTime? dtProjectedIncomeDate, double? dProjectedIncomeAmount) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "nPatientId", nPatientId },
                { "bCalculateAwardPoints", bCalculateAwardPoints },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "nPatientTreatmentPlanId1", nPatientTreatmentPlanId1 },
                { "strComments", strComments },
                { "nENSAccountId", nENSAccountId },
                { "nPatientInsuranceId", nPatientInsuranceId },
                { "nPatientInsuranceId2", nPatientInsuranceId2 },
                { "dtAdmissionDate", dtAdmissionDate },
                { "nENSAccountId2", nENSAccountId2 },
                { "nClaimFrequencyId1", nClaimFrequencyId1 },
                { "nClaimFrequencyId2", nClaimFrequencyId2 },
                { "dtProjectedIncomeDate", dtProjectedIncomeDate },
                { "dProjectedIncomeAmount", dProjectedIncomeAmount }
            };

            Client.Execute("PatientBills/UpdateLockedPatientBill", "PUT", queryParameters);
        }

        /// <summary>
        /// Returns the diagnosis data for the bill as one DataRow.
        /// </summary>
        public DataRow GetDiagnosesById(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            return Client.GetDataRow("PatientBills/GetDiagnosesById", "GET", queryParameters);
        }

        /// <summary>
        /// Parameter names such as EmergencyBasis and AccidentAuto carry no type prefix, and the
        /// keys copy them. HappenedAtWorkDate, AccidentDate and both hospitalization dates are
        /// non-nullable DateTime, so a date must be supplied even when the matching flag is false.
        /// </summary>
        public void UpdateClaimDetails(int nPatientBillId, bool EmergencyBasis, int PatientPrecertificationId, bool AcceptAssignment, bool HappenedAtWork, DateTime HappenedAtWorkDate, int CProblemId, bool AccidentAuto, int AccidentAutoStateId, bool AccidentOther, int ReferringProviderCOtherProviderId, int AttendingPhysicianCOtherProviderId, int OrderingPhysicianCOtherProviderId, int UsePhysicianForCMS1500, DateTime AccidentDate, bool bOutsideLab, double dOutsideLabCharges, DateTime dtHospitalizationDateFrom, DateTime dtHospitalizationDateTo, bool bHospitalization, bool bForTrackingPurposesOnly) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "EmergencyBasis", EmergencyBasis },
                { "PatientPrecertificationId", PatientPrecertificationId },
                { "AcceptAssignment", AcceptAssignment },
                { "HappenedAtWork", HappenedAtWork },
                { "HappenedAtWorkDate", HappenedAtWorkDate },
                { "CProblemId", CProblemId },
                { "AccidentAuto", AccidentAuto },
                { "AccidentAutoStateId", AccidentAutoStateId },
                { "AccidentOther", AccidentOther },
                { "ReferringProviderCOtherProviderId", ReferringProviderCOtherProviderId },
                { "AttendingPhysicianCOtherProviderId", AttendingPhysicianCOtherProviderId },
                { "OrderingPhysicianCOtherProviderId", OrderingPhysicianCOtherProviderId },
                { "UsePhysicianForCMS1500", UsePhysicianForCMS1500 },
                { "AccidentDate", AccidentDate },
                { "bOutsideLab", bOutsideLab },
                { "dOutsideLabCharges", dOutsideLabCharges },
                { "dtHospitalizationDateFrom", dtHospitalizationDateFrom },
                { "dtHospitalizationDateTo", dtHospitalizationDateTo },
                { "bHospitalization", bHospitalization },
                { "bForTrackingPurposesOnly", bForTrackingPurposesOnly }
            };

            // Sent with PUT as a void command; twenty-one keys go out, one per parameter.
            Client.Execute("PatientBills/UpdateClaimDetails", "PUT", queryParameters);
        }

        /// <summary>
        /// Drops AcceptAssignment, HappenedAtWork, CProblemId and the accident fields from
        /// UpdateClaimDetails. It adds a claim note, delay-reason and note-reference code ids, two
        /// claim-number strings and a place-of-service id, and keeps the hospitalization dates as
        /// non-nullable.
        /// </summary>
        public void UpdateClaimDetails2(int nPatientBillId, bool EmergencyBasis, int PatientPrecertificationId, int ReferringProviderCOtherProviderId, int AttendingPhysicianCOtherProviderId, int OrderingPhysicianCOtherProviderId, int UsePhysicianForCMS1500, bool bOutsideLab, double dOutsideLabCharges, DateTime dtHospitalizationDateFrom, DateTime dtHospitalizationDateTo, bool bHospitalization, string strClaimNote, bool bForTrackingPurposesOnly, int nDelayReasonCodeId, int nClaimNoteReferenceCodeId, string strClaimNumber1, string strClaimNumber2, int nPlaceOfServiceId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "EmergencyBasis", EmergencyBasis },
                { "PatientPrecertificationId", PatientPrecertificationId },
                { "ReferringProviderCOtherProviderId", ReferringProviderCOtherProviderId },
                { "AttendingPhysicianCOtherProviderId", AttendingPhysicianCOtherProviderId },
                { "OrderingPhysicianCOtherProviderId", OrderingPhysicianCOtherProviderId },
                { "UsePhysicianForCMS1500", UsePhysicianForCMS1500 },
                { "bOutsideLab", bOutsideLab },
                { "dOutsideLabCharges", dOutsideLabCharges },
                { "dtHospitalizationDateFrom", dtHospitalizationDateFrom },
                { "dtHospitalizationDateTo", dtHospitalizationDateTo },
                { "bHospitalization", bHospitalization },
                { "strClaimNote", strClaimNote },
                { "bForTrackingPurposesOnly", bForTrackingPurposesOnly },
                { "nDelayReasonCodeId", nDelayReasonCodeId },
                { "nClaimNoteReferenceCodeId", nClaimNoteReferenceCodeId },
                { "strClaimNumber1", strClaimNumber1 },
                { "strClaimNumber2", strClaimNumber2 },
                { "nPlaceOfServiceId", nPlaceOfServiceId }
            };

            Client.Execute("PatientBills/UpdateClaimDetails2", "PUT", queryParameters);
        }

        /// <summary>
        /// The treatment plan id is sent along with the patient id, and the single int result comes
        /// back through Execute&lt;int&gt;.
        /// </summary>
        public int GetMostRecentOpenInvoiceByPatientId(int nPatientId, int nPatientTreatmentPlanId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "nPatientTreatmentPlanId", nPatientTreatmentPlanId }
            };

            return Client.Execute<int>("PatientBills/GetMostRecentOpenInvoiceByPatientId", "GET", queryParameters);
        }

        /// <summary>
        /// The range bounds are named dtStartIn and dtEndIn, and the keys copy those names.
        /// </summary>
        public DataSet GetSentClaims(DateTime dtStartIn, DateTime dtEndIn) {
            var queryParameters = new Dictionary<string, object>() {
                { "dtStartIn", dtStartIn },
                { "dtEndIn", dtEndIn }
            };

            return Client.GetDataSet("PatientBills/GetSentClaims", "GET", queryParameters);
        }

        /// <summary>
        /// Passes null as the parameter collection because this call takes no arguments.
        /// </summary>
        public DataSet GetUnsentClaims() {
            return Client.GetDataSet("PatientBills/GetUnsentClaims", "GET", null);
        }

        /// <summary>
        /// The whole List&lt;int&gt; is stored as one dictionary value under lstPatientBillIds; an
        /// empty list is passed on as is.
        /// </summary>
        public void MarkClaimAsSentByIds(List<int> lstPatientBillIds) {
            var queryParameters = new Dictionary<string, object>() {
                { "lstPatientBillIds", lstPatientBillIds }
            };

            Client.Execute("PatientBills/MarkClaimAsSentByIds", "PUT", queryParameters);
        }

        /// <summary>
        /// Like GetUnsentClaims, this call takes no arguments and passes null for the parameter
        /// collection.
        /// </summary>
        public DataSet GetErrorClaims() {
            return Client.GetDataSet("PatientBills/GetErrorClaims", "GET", null);
        }

        /// <summary>
        /// Same shape as MarkClaimAsSentByIds, with one list value sent by PUT, but a different
        /// route.
        /// </summary>
        public void MarkClaimAsProcessedByIds(List<int> lstPatientBillIds) {
            var queryParameters = new Dictionary<string, object>() {
                { "lstPatientBillIds", lstPatientBillIds }
            };

            Client.Execute("PatientBills/MarkClaimAsProcessedByIds", "PUT", queryParameters);
        }

        /// <summary>
        /// Returns a double computed by the service for the date range; this method does no
        /// arithmetic of its own.
        /// </summary>
        public double GetTotalRevenue(DateTime dtStart, DateTime dtEnd) {
            var queryParameters = new Dictionary<string, object>() {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd }
            };

            return Client.Execute<double>("PatientBills/GetTotalRevenue", "GET", queryParameters);
        }

        /// <summary>
        /// Adds a sales package id to the same date range that GetTotalRevenue takes.
        /// </summary>
        public double GetTotalRevenueBySalesPackageId(DateTime dtStart, DateTime dtEnd, int nSalesPackageId) {
            var queryParameters = new Dictionary<string, object>() {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "nSalesPackageId", nSalesPackageId }
            };

            return Client.Execute<double>("PatientBills/GetTotalRevenueBySalesPackageId", "GET", queryParameters);
        }

        /// <summary>
        /// Sends the user name under strUserName, where the edit methods use strComputerUserName.
        /// bSetItemsAsUnreceived also travels with the lock request.
        /// </summary>
        public void LockInvoiceProcess(int nPatientId, int nPatientBillId, int nInvoiceType, DateTime dtInvoiceDate, bool bUpdateAwardPoints, string strComputerName, string strUserName, bool bAwardPointsForInsuranceInvoices, bool bSetItemsAsUnreceived) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "nPatientBillId", nPatientBillId },
                { "nInvoiceType", nInvoiceType },
                { "dtInvoiceDate", dtInvoiceDate },
                { "bUpdateAwardPoints", bUpdateAwardPoints },
                { "strComputerName", strComputerName },
                { "strUserName", strUserName },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "bSetItemsAsUnreceived", bSetItemsAsUnreceived }
            };

            Client.Execute("PatientBills/LockInvoiceProcess", "POST", queryParameters);
        }

        /// <summary>
        /// Sent with POST and takes the same bill id and computer name that GetForSelectionById
        /// receives.
        /// </summary>
        public void ClosePatientBillOnComputer(int nPatientBillId, string strComputerName) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "strComputerName", strComputerName }
            };

            Client.Execute("PatientBills/ClosePatientBillOnComputer", "POST", queryParameters);
        }

        /// <summary>
        /// The batch form of locking. The list parameter and its key are both spelled
        /// lstPatientBillId, in the singular. The single bool from Execute&lt;bool&gt; is the only
        /// outcome a caller receives for the whole batch.
        /// </summary>
        public bool LockInvoices(List<int> lstPatientBillId, int nBillQuoteFlag, bool bUpdateAwardPoints, string strComputerName, string strUserName, bool bAwardPointsForInsuranceInvoices) {
            var queryParameters = new Dictionary<string, object>() {
                { "lstPatientBillId", lstPatientBillId },
                { "nBillQuoteFlag", nBillQuoteFlag },
                { "bUpdateAwardPoints", bUpdateAwardPoints },
                { "strComputerName", strComputerName },
                { "strUserName", strUserName },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices }
            };

            return Client.Execute<bool>("PatientBills/LockInvoices", "POST", queryParameters);
        }

        /// <summary>
        /// Returns one DataRow describing lockability for the given bill and computer.
        /// </summary>
        public DataRow CanBeLockedById(int nPatientBillId, string strComputerName) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "strComputerName", strComputerName }
            };

            return Client.GetDataRow("PatientBills/CanBeLockedById", "GET", queryParameters);
        }

        /// <summary>
        /// Takes exactly the same arguments as CanBeLockedById; only the route differs.
        /// </summary>
        public DataRow CanBeLockedById2(int nPatientBillId, string strComputerName) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "strComputerName", strComputerName }
            };

            return Client.GetDataRow("PatientBills/CanBeLockedById2", "GET", queryParameters);
        }

        /// <summary>
        /// Takes only the bill id and returns one DataRow, with no computer name, unlike the
        /// lockability checks.
        /// </summary>
        public DataRow CanPrintClaimById(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            return Client.GetDataRow("PatientBills/CanPrintClaimById", "GET", queryParameters);
        }

        /// <summary>
        /// nInsuranceType is sent as a raw int beside the bill id.
        /// </summary>
        public void UpdateAsClaimPrintedById(int nPatientBillId, int nInsuranceType) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "nInsuranceType", nInsuranceType }
            };

            Client.Execute("PatientBills/UpdateAsClaimPrintedById", "POST", queryParameters);
        }

        /// <summary>
        /// This overload, with three arguments, targets the CheckClaimStatus2 route, while the
        /// eight-argument overload below targets CheckClaimStatus. Which route runs therefore
        /// depends on the overload the caller's arguments bind to.
        /// </summary>
        public DataSet CheckClaimStatus(int nPatientBillId, int nInsuranceNumber, int nDefaultEnsAccountId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "nInsuranceNumber", nInsuranceNumber },
                { "nDefaultEnsAccountId", nDefaultEnsAccountId }
            };

            return Client.GetDataSet("PatientBills/CheckClaimStatus2", "GET", queryParameters);
        }

        /// <summary>
        /// The longer overload adds the patient id, the bill-quote flag, award-point settings, a
        /// claim-processing id (sent under the key nPatientBilClaimProcessingId) and the computer
        /// name.
        /// </summary>
        public DataSet CheckClaimStatus(int nPatientId, int nPatientBillId, int nBillQuoteFlag, bool bUpdateAwardPoints, int nPatientBilClaimProcessingId, int nDefaultEnsAccountId, string strComputerName, bool bAwardPointsForInsuranceInvoices) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "nPatientBillId", nPatientBillId },
                { "nBillQuoteFlag", nBillQuoteFlag },
                { "bUpdateAwardPoints", bUpdateAwardPoints },
                { "nPatientBilClaimProcessingId", nPatientBilClaimProcessingId },
                { "nDefaultEnsAccountId", nDefaultEnsAccountId },
                { "strComputerName", strComputerName },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices }
            };

            return Client.GetDataSet("PatientBills/CheckClaimStatus", "GET", queryParameters);
        }

        /// <summary>
        /// Sends a single claim with GET, while the batch SendClaims below uses POST.
        /// bSendAsOriginalClaim and nInsuranceNumber pick which claim is sent.
        /// </summary>
        public DataSet SendClaim(int nPatientBillId, int nInsuranceNumber, bool bSendAsOriginalClaim, int nDefaultEnsAccountId, bool bRenameProblemsTab, string strComputerName) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "nInsuranceNumber", nInsuranceNumber },
                { "bSendAsOriginalClaim", bSendAsOriginalClaim },
                { "nDefaultEnsAccountId", nDefaultEnsAccountId },
                { "bRenameProblemsTab", bRenameProblemsTab },
                { "strComputerName", strComputerName }
            };

            return Client.GetDataSet("PatientBills/SendClaim", "GET", queryParameters);
        }

        /// <summary>
        /// The batch send returns a DataSet and carries the lock-related values (bill-quote flag,
        /// award points, user name) alongside the send options.
        /// </summary>
        public DataSet SendClaims(List<int> lstPatientBillIds, int nBillQuoteFlag, bool bUpdateAwardPoints, int nDefaultEnsAccountId, bool bRenameProblemsTab, string strComputerName, string strUserName, bool bAwardPointsForInsuranceInvoices) {
            var queryParameters = new Dictionary<string, object>() {
                { "lstPatientBillIds", lstPatientBillIds },
                { "nBillQuoteFlag", nBillQuoteFlag },
                { "bUpdateAwardPoints", bUpdateAwardPoints },
                { "nDefaultEnsAccountId", nDefaultEnsAccountId },
                { "bRenameProblemsTab", bRenameProblemsTab },
                { "strComputerName", strComputerName },
                { "strUserName", strUserName },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices }
            };

            return Client.GetDataSet("PatientBills/SendClaims", "POST", queryParameters);
        }

        /// <summary>
        /// Unlike SendClaims, this returns a single DataTable and takes no bill-quote flag or
        /// award-update flag.
        /// </summary>
        public DataTable ResendClaims(List<int> lstPatientBillIds, int nDefaultEnsAccountId, bool bRenameProblemsTab, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName) {
            var queryParameters = new Dictionary<string, object>() {
                { "lstPatientBillIds", lstPatientBillIds },
                { "nDefaultEnsAccountId", nDefaultEnsAccountId },
                { "bRenameProblemsTab", bRenameProblemsTab },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "strComputerName", strComputerName },
                { "strComputerUserName", strComputerUserName }
            };

            return Client.GetDataTable("PatientBills/ResendClaims", "POST", queryParameters);
        }

        /// <summary>
        /// Returns a DataSet built from the list. Marking claims as printed is a separate call,
        /// MarkClaimsAsPrinted.
        /// </summary>
        public DataSet PrintClaims(List<int> lstPatientBillIds, int nBillQuoteFlag, bool bUpdateAwardPoints, string strComputerName, bool bAwardPointsForInsuranceInvoices) {
            var queryParameters = new Dictionary<string, object>() {
                { "lstPatientBillIds", lstPatientBillIds },
                { "nBillQuoteFlag", nBillQuoteFlag },
                { "bUpdateAwardPoints", bUpdateAwardPoints },
                { "strComputerName", strComputerName },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices }
            };

            return Client.GetDataSet("PatientBills/PrintClaims", "POST", queryParameters);
        }

        /// <summary>
        /// Sends only the id list by PUT; it takes no computer name or insurance type, unlike
        /// UpdateAsClaimPrintedById.
        /// </summary>
        public void MarkClaimsAsPrinted(List<int> lstPatientBillIds) {
            var queryParameters = new Dictionary<string, object>() {
                { "lstPatientBillIds", lstPatientBillIds }
            };

            Client.Execute("PatientBills/MarkClaimsAsPrinted", "PUT", queryParameters);
        }

        /// <summary>
        /// Adds a package starting at dtStartDate. The parameter and key are spelled
        /// nSalePackageId, without the s used by nSalesPackageId elsewhere. A six-argument call
        /// binds to this overload.
        /// </summary>
        public void AddSalesPackage(int nPatientBillId, DateTime dtStartDate, int nSalePackageId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "dtStartDate", dtStartDate },
                { "nSalePackageId", nSalePackageId },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "strComputerName", strComputerName },
                { "strComputerUserName", strComputerUserName }
            };

            Client.Execute("PatientBills/AddSalesPackage", "PUT", queryParameters);
        }

        /// <summary>
        /// Returns the gift-card data for one bill as a DataRow.
        /// </summary>
        public DataRow GetGiftCardsDataById(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            return Client.GetDataRow("PatientBills/GetGiftCardsDataById", "GET", queryParameters);
        }

        /// <summary>
        /// Gathers the claim-print data for one bill into a DataSet.
        /// </summary>
        public DataSet GetDataToPrintClaim(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            return Client.GetDataSet("PatientBills/GetDataToPrintClaim", "GET", queryParameters);
        }

        /// <summary>
        /// The two include flags let a caller choose whether deleted patients and deleted invoices
        /// appear in the result.
        /// </summary>
        public DataSet GetPatientBillsByDateRange(DateTime dtStartDate, DateTime dtEndDate, bool bIncludePatientDelete, bool bIncludeInvoiceDelete) {
            var queryParameters = new Dictionary<string, object>() {
                { "dtStartDate", dtStartDate },
                { "dtEndDate", dtEndDate },
                { "bIncludePatientDelete", bIncludePatientDelete },
                { "bIncludeInvoiceDelete", bIncludeInvoiceDelete }
            };

            return Client.GetDataSet("PatientBills/GetPatientBillsByDateRange", "GET", queryParameters);
        }

        /// <summary>
        /// Takes the patient id that SetReceivedItems also takes and returns a DataSet of items.
        /// </summary>
        public DataSet GetUnreceivedItems(int nPatientId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataSet("PatientBills/GetUnreceivedItems", "GET", queryParameters);
        }

        /// <summary>
        /// Puts an entire DataTable into the dictionary as one value. Which rows or columns the
        /// service reads from it is not decided here.
        /// </summary>
        public void SetReceivedItems(int nPatientId, DataTable table) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientId", nPatientId },
                { "table", table }
            };

            Client.Execute("PatientBills/SetReceivedItems", "POST", queryParameters);
        }

        /// <summary>
        /// Execute&lt;string&gt; returns the token text; this class does not parse or check it.
        /// </summary>
        public string GetReceiptToken(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            return Client.Execute<string>("PatientBills/GetReceiptToken", "GET", queryParameters);
        }

        /// <summary>
        /// Like the six-argument AddSalesPackage, but adds an int multiplier and goes to its own
        /// route. The multiplier is sent as given, including zero or a negative number.
        /// </summary>
        public void AddSalesPackageWithMultiplier(int nPatientBillId, DateTime dtStartDate, int nSalePackageId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, int multiplier) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "dtStartDate", dtStartDate },
                { "nSalePackageId", nSalePackageId },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "strComputerName", strComputerName },
                { "strComputerUserName", strComputerUserName },
                { "multiplier", multiplier }
            };

            Client.Execute("PatientBills/AddSalesPackageWithMultiplier", "PUT", queryParameters);
        }

        /// <summary>
        /// Adding a seventh bool argument binds a call to this overload, which goes to the
        /// AddSalesPackage2 route and also sends bAddPromotionalDiscounts.
        /// </summary>
        public void AddSalesPackage(int nPatientBillId, DateTime dtStartDate, int nSalePackageId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, bool bAddPromotionalDiscounts) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId },
                { "dtStartDate", dtStartDate },
                { "nSalePackageId", nSalePackageId },
                { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                { "strComputerName", strComputerName },
                { "strComputerUserName", strComputerUserName },
                { "bAddPromotionalDiscounts", bAddPromotionalDiscounts }
            };

            Client.Execute("PatientBills/AddSalesPackage2", "PUT", queryParameters);
        }

        /// <summary>
        /// Returns the bill's balance due as a double, the same type UpdateDuesById sends as
        /// dBalanceDue.
        /// </summary>
        public double GetBalanceDueById(int nPatientBillId) {
            var queryParameters = new Dictionary<string, object>() {
                { "nPatientBillId", nPatientBillId }
            };

            return Client.Execute<double>("PatientBills/GetBalanceDueById", "GET", queryParameters);
        }
    }
}
