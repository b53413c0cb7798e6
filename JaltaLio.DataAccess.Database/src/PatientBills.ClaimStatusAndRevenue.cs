/*
 * Reads and updates patient bill rows for claim tracking, sales package defaults, revenue totals
 * and dashboard breakdowns, all through the shared Client that runs SQL text with a dictionary of
 * named parameters. Claim methods toggle the ClaimSent and ClaimError flags, and GetErrorClaims
 * lists the bills whose ClaimError flag is set. The closed amount reports start from a fixed query
 * and prepend optional filters by replacing its single WHERE keyword, then supply every parameter
 * whether or not a filter was added. GetIntervalBalances inserts optional provider and facility
 * filters through a placeholder, and SanitizeIdList reduces caller-supplied id lists to integers
 * first.
 */
using MySql.Data.MySqlClient;
using NLog;
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientBills : DataAccessObject, IPatientBills
    {
        /// <summary>
        /// Marca uma lista de Claims com Sent
        /// </summary>        
        public void MarkClaimAsSentByIds(List<int> lstPatientBillIds)
        {
            // Joining a List<int> gives only digits, minus signs and commas, e.g. [4, 9] becomes
            // "4,9", so the concatenated IN list holds numeric text only.
            string strIds = string.Join(",", lstPatientBillIds);
            string strSQL = "UPDATE PatientBills SET ClaimSent = 1 WHERE PatientBillID in (" + strIds + ");";
            Client.Execute(strSQL);
        }

        /// <summary>
        /// Lists each bill that still has ClaimError set, paired with its most recent claim
        /// processing attempt, for an error review grid.
        /// </summary>
        public DataSet GetErrorClaims()
        {
            // The derived table takes MAX(PatientBillsClaimProcessingId) per bill as its latest
            // attempt. The inner join that follows drops bills with no attempt at all. The payer
            // is the plan's company when it is non-empty, otherwise the patient insurance company,
            // otherwise ''. LOWER makes the 'error' match case-insensitive. Tag1 and Tag2 carry
            // the bill and patient ids. Rows come out oldest attempt first.
            string strSQL = @"
                SELECT 
                    PatientBillsClaimProcessing.PatientBillsClaimProcessingId,                    
                    '' AS spaceTmp,
                    CONCAT(Patients.LastName,', ', Patients.FirstName) AS patientname,
                    PatientBills.BillName,
                    DATE(PatientBills.BillDate) AS billdate,
                    IFNULL(ClaimBatch.BatchNumber, '') AS BatchNumber,
                    IF (IFNULL(InsurancePlans.Company,'') = '', IFNULL(PatientInsurance.Company,''), IFNULL(InsurancePlans.Company,'')) AS payer,
                    PatientBillsClaimProcessing.Result,
                    PatientBills.patientbillid as Tag1,
                    Patients.patientid as Tag2
                FROM PatientBills
                    INNER JOIN Patients ON(PatientBills.PatientId = Patients.PatientId)
                    LEFT JOIN ClaimBatch ON ClaimBatch.ClaimBatchId=PatientBills.ClaimBatchId 
                    LEFT JOIN (
                        SELECT
                            PatientBillsClaimProcessing.PatientBillId,
                            MAX(PatientBillsClaimProcessing.PatientBillsClaimProcessingId) AS PatientBillsClaimProcessingId
                        FROM PatientBillsClaimProcessing
                        GROUP BY PatientBillsClaimProcessing.PatientBillId) AS PatientBillsClaimProcessingMax
                        ON(PatientBills.PatientBillId = PatientBillsClaimProcessingMax.PatientBillId)
                    INNER JOIN PatientBillsClaimProcessing ON(PatientBillsClaimProcessing.PatientBillsClaimProcessingId = PatientBillsClaimProcessingMax.PatientBillsClaimProcessingId)
                    LEFT JOIN PatientInsurance ON PatientBillsClaimProcessing.PatientInsuranceId = PatientInsurance.PatientInsuranceId
                    LEFT JOIN InsurancePlans ON PatientInsurance.InsuranceId = InsurancePlans.InsurancePlanId
                WHERE PatientBills.ClaimError
                    AND PatientBills.DeletedUserId = 0
                    AND Patients.DeletedUserId = 0
                    AND LOWER(PatientBillsClaimProcessing.Result) = 'error'
                ORDER BY PatientBillsClaimProcessing.PatientBillsClaimProcessingId ASC;";

            return Client.GetDataSet(strSQL);
        }

        /// <summary>
        /// Mark a Claim as processed.
        /// </summary>        
        public void MarkClaimAsProcessedById(int nPatientBillId)
        {
            // Clearing ClaimError removes the bill from the GetErrorClaims list.
            string strSql = "UPDATE patientbills SET ClaimError = 0 WHERE PatientBillID = ?PatientBillID;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientBillID", nPatientBillId }
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Mark multiple Claims as processed.
        /// </summary>
        public void MarkClaimAsProcessedByIds(List<int> lstPatientBillIds)
        {
            // Same numeric-only IN list as MarkClaimAsSentByIds; every listed bill has ClaimError
            // cleared in one statement.
            string strIds = string.Join(",", lstPatientBillIds);
            string strSQL = "UPDATE patientbills SET ClaimError = 0 WHERE PatientBillID in (" + strIds + ");";
            Client.Execute(strSQL);
        }

        /// <summary>
        /// Mark a Claim as failed.
        /// </summary>        
        public void MarkClaimWithErrorById(int nPatientBillId)
        {
            // Setting ClaimError makes the bill eligible for GetErrorClaims, which also requires
            // its latest processing Result to be 'error'.
            string strSql = "UPDATE patientbills SET ClaimError = 1 WHERE PatientBillID = ?PatientBillID;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientBillID", nPatientBillId }
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Check wheter a Patient Bill is locked.
        /// </summary>        
        public bool IsLockedById(int nPatientBillId)
        {
            // Defaults to unlocked, so an id with no matching row reports false instead of
            // failing.
            bool locked = false;

            // Reads the whole row through the Client's PatientBills accessor and uses only its
            // "locked" column.
            DataRow patientBill = Client.PatientBills.GetById(nPatientBillId);

            if (patientBill != null)
            {
                // Convert.ToBoolean accepts numeric or boolean column values, with non-zero
                // meaning locked. A DBNull value throws InvalidCastException.
                locked = Convert.ToBoolean(patientBill["locked"]);
            }

            return locked;
        }

        /// <summary>
        /// Get the total credit balance due from a Patient.
        /// </summary>        
        public double GetTotalCreditBalanceDueById(int nPatientId)
        {
            // Only locked, non-deleted bills count. IFNULL turns the NULL that SUM gives over zero
            // rows into 0, so a patient without such bills yields 0.
            string strSql = "SELECT IFNULL(SUM(balancedue), 0) AS balancedue" + 
                " FROM patientbills WHERE deleteduserid = 0 AND Locked = 1 AND patientid = ?patientid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetValue<double>(strSql, parameters);
        }

        /// <summary>
        /// Updates Patient's Bill data with Sales Package data.
        /// </summary>        
        public void UpdateSalesPackagesById(int nPatientBillId, int nSalesPackagesId)
        {
            // The two-table UPDATE pairs the one bill row with the one package row picked by the
            // WHERE ids. If either id matches nothing, no row changes. Package values overwrite
            // the bill's fields, except providerid, which is replaced only when the package has
            // one above 0. The package comments are appended after a space, not substituted.
            string strSql = @"
                UPDATE PatientBills, SalesPackages SET
                    PatientBills.procfacilityId = SalesPackages.procfacilityId,
                    PatientBills.recoveryfacilityId = SalesPackages.recoveryfacilityId,
                    PatientBills.nurseid = SalesPackages.nurseid,
                    PatientBills.providerid = IF(SalesPackages.providerid > 0, SalesPackages.providerid, PatientBills.providerid),
                    PatientBills.anesthesiologistid = SalesPackages.anesthesiologistid,
                    PatientBills.productfacilityid = SalesPackages.productfacilityid,
                    PatientBills.IncomeFacilityId = SalesPackages.IncomeFacilityId,
                    PatientBills.insurance = SalesPackages.insurance,
                    PatientBills.comments = CONCAT(PatientBills.comments,' ',SalesPackages.comments),
                    PatientBills.recoveryfacilitynights = SalesPackages.recoveryfacilitynights
                WHERE PatientBills.PatientbillId = ?patientbillid
                    AND SalesPackages.SalesPackageId = ?salespackageid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientbillid", nPatientBillId },
                { "?salespackageid", nSalesPackagesId }
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Updates Patient's Bill data with Sales Package data unless there is a value already associated with it.
        /// </summary>        
        public void UpdateSalesPackagesByIdIfNotSet(int nPatientBillId, int nSalesPackagesId)
        {
            // Unlike UpdateSalesPackagesById, each field takes the package value only when the
            // bill's value is not above 0. Zero, negative and NULL all count as unset, since IF on
            // NULL > 0 picks the package side. For example, ProviderId 12 on the bill stays 12,
            // while NurseId 0 takes the package's nurse. Insurance is not touched here. TRIM drops
            // the separator space when either comment is empty.
            string strSql = @"
                UPDATE PatientBills, SalesPackages SET
                    PatientBills.ProcFacilityId         = IF(PatientBills.ProcFacilityId         > 0, PatientBills.ProcFacilityId        , SalesPackages.ProcFacilityId        ),
                    PatientBills.RecoveryFacilityId     = IF(PatientBills.RecoveryFacilityId     > 0, PatientBills.RecoveryFacilityId    , SalesPackages.RecoveryFacilityId    ),
                    PatientBills.NurseId                = IF(PatientBills.NurseId                > 0, PatientBills.NurseId               , SalesPackages.NurseId               ),
                    PatientBills.ProviderId             = IF(PatientBills.ProviderId             > 0, PatientBills.ProviderId            , SalesPackages.ProviderId            ),
                    PatientBills.AnesthesiologistId     = IF(PatientBills.AnesthesiologistId     > 0, PatientBills.AnesthesiologistId    , SalesPackages.AnesthesiologistId    ),
                    PatientBills.ProductFacilityId      = IF(PatientBills.ProductFacilityId      > 0, PatientBills.ProductFacilityId     , SalesPackages.ProductFacilityId     ),
                    PatientBills.IncomeFacilityId       = IF(PatientBills.IncomeFacilityId       > 0, PatientBills.IncomeFacilityId      , SalesPackages.IncomeFacilityId      ),
                    PatientBills.RecoveryFacilityNights = IF(PatientBills.RecoveryFacilityNights > 0, PatientBills.RecoveryFacilityNights, SalesPackages.RecoveryFacilityNights),
                    PatientBills.Comments               = TRIM(CONCAT(PatientBills.Comments, ' ', SalesPackages.Comments))
                WHERE PatientBills.PatientBillId = ?PatientBillId
                    AND SalesPackages.SalesPackageId = ?SalesPackageId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientBillId", nPatientBillId },
                { "?SalesPackageId", nSalesPackagesId }
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Updates Seler Id of a Patient Bill.
        /// </summary>        
        public void UpdateSellerIdById(int nPatientBillId, int nSellerId)
        {
            // Overwrites the seller unconditionally; a non-matching bill id changes no row.
            string strSql = "Update PatientBills Set sellerid = ?sellerid Where PatientBillId = ?patientbillid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?sellerid", nSellerId },
                { "?patientbillid", nPatientBillId }
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Get Total revenue in two dates.
        /// </summary>        
        public double GetTotalRevenue(DateTime dtStart, DateTime dtEnd)
        {
            // Sums totalcost of locked, non-voided, non-deleted bills whose billdate lies in the
            // inclusive BETWEEN range. The patients join is a LEFT JOIN, but its deleteduserid = 0
            // test in WHERE also excludes bills without a live patient row. BETWEEN compares full
            // datetimes, so an end value at midnight excludes later times on that day.
            string strSQL = @"
                        SELECT SUM(patientbills.totalcost) as TotalRevenue
                        FROM (jaltalio.patientbills patientbills
                            LEFT OUTER JOIN jaltalio.PatientPersonalInfo PatientPersonalInfo
                                ON (patientbills.patientid = PatientPersonalInfo.patientid))
                            LEFT OUTER JOIN jaltalio.patients patients
                                ON (patientbills.patientid = patients.patientid)
                        WHERE (patientbills.billdate BETWEEN ?dtStart AND ?dtEnd 
                            AND ((((patientbills.Voided = 0 AND patientbills.deleteduserid = 0)
                                    AND patients.deleteduserid = 0) AND patientbills.locked = 1)));";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?dtStart", dtStart },
                { "?dtEnd", dtEnd }
            };

            return Client.GetValue<double>(strSQL, parameters);
        }

        /// <summary>
        /// Get Total revenue in two dates and associated with a Sales Package.
        /// </summary>        
        public double GetTotalRevenueBySalesPackageId(DateTime dtStart, DateTime dtEnd, int nSalesPackageId)
        {
            // Adds the same filters as GetTotalRevenue and keeps only bills that have at least one
            // charge detail line (BillQuoteFlag = 0) for the package. IN counts such a bill once
            // even when several of its lines use the package. IFNULL makes an empty match return
            // 0.
            string strSQL = @"
                        SELECT IFNULL(SUM(patientbills.totalcost), 0) as TotalRevenue 
                        FROM (jaltalio.patientbills patientbills 
                            LEFT OUTER JOIN jaltalio.PatientPersonalInfo PatientPersonalInfo 
                                ON (patientbills.patientid = PatientPersonalInfo.patientid)) 
                            LEFT OUTER JOIN jaltalio.patients patients 
                                ON (patientbills.patientid = patients.patientid) 
                        WHERE (patientbills.billdate BETWEEN ?dtStart AND ?dtEnd 
                            AND ((((patientbills.Voided = 0 AND patientbills.deleteduserid = 0) 
                                AND patients.deleteduserid = 0)  AND patientbills.locked = 1) 
                                    AND patientbills.patientbillid IN (SELECT PatientBillQuoteId FROM PatientChargeDetail 
                                                                        WHERE PatientChargeDetail.SalesPackageId = ?iSalesPackageID 
                                    AND BillQuoteFlag = 0)));";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?dtStart", dtStart },
                { "?dtEnd", dtEnd },
                { "?iSalesPackageID", nSalesPackageId }
            };

            return Client.GetValue<double>(strSQL, parameters);
        }

        /// <summary>
        /// Get Patient Bill Id by the Patient ID and External ID2.
        /// </summary>        
        public int GetIdByPatientIdAndExternalId2(int nPatientId, string strExternalId2)
        {
            // Matches on both the patient and ExternalId2 among non-deleted bills only.
            const string strSQL = "SELECT PatientBillId FROM PatientBills " +
                "WHERE PatientId=?patientid AND ExternalId2 = ?externalid2 AND DeletedUserId = 0;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?externalid2", strExternalId2 }
            };

            return Client.GetValue<int>(strSQL, parameters);
        }

        /// <summary>
        /// Updates Patient Bill's External Id2.
        /// </summary>        
        public void UpdateExternalId2ById(int nPatientBillId, string strExternalId2)
        {
            // The SQL text names the placeholder ?externalid2 while the dictionary key is written
            // ?ExternalId2.
            const string strSQL = "UPDATE PatientBills SET ExternalId2 = ?externalid2 WHERE PatientBillId = ?patientbillid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?ExternalId2", strExternalId2 },
                { "?patientbillid", nPatientBillId }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Get a list of closed treatmente plans by Referral Source ID in a period of time.
        /// </summary>        
        public DataSet GetClosedAmountsByReferral(int nRefSourceId, bool bDateRange, DateTime dtStart, DateTime dtEnd)
        {
            // Rebuilds this user's rows in treferralsourcedata from the vReferralSourceData view,
            // deleting the old ones first so repeated calls do not pile up duplicates. Both
            // statements run in one Execute call.
            String strSQL = @"DELETE FROM treferralsourcedata WHERE userid = ?userid; 
                            INSERT INTO treferralsourcedata (userid, patienttreatmentplanid, refsourceid, refobjectid, refsourcedetail) 
                                SELECT ?userid, patienttreatmentplanid, refsourceid, refobjectid, refsourcedetail FROM vReferralSourceData;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId }
            };

            // Must run before the report query below, which joins treferralsourcedata filtered by
            // the same user id and reads only this fresh snapshot.
            Client.Execute(strSQL, parameters);

            // A non-positive id means no single source was chosen, so totals are grouped per
            // RefSource label. A positive id gives one total per RefSourceDetail within that
            // source.
            if (nRefSourceId <= 0)
            {
                // Sums TotalAmount + TaxAmount over charge lines (BillQuoteFlag = 0) of locked,
                // non-deleted bills, through each bill's PatientTreatmentPlanID1. Only lines with
                // PatientBillPaymentID = 0 and a positive sum count. Lines whose plan has no row
                // in the user's referral snapshot drop out through the inner joins.
                strSQL = @"         
                    SELECT RefSource.Label AS Description, SUM(PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount) AS Total
                    FROM PatientBills
                        INNER JOIN PatientChargeDetail ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND BillQuoteFlag = 0)
                        INNER JOIN PatientTreatmentPlans ON (PatientBills.PatientTreatmentPlanID1 = PatientTreatmentPlans.PatienTtreatmentPlanID AND PatientTreatmentPlans.DeletedUserID = 0)
                        INNER JOIN tReferralSourceData ON (PatientTreatmentPlans.PatienTtreatmentPlanID = tReferralSourceData.PatienTtreatmentPlanID AND tReferralSourceData.UserId = ?userid)
                        INNER JOIN RefSource ON (tReferralSourceData.RefSourceID = RefSource.RefSourceID)
                        LEFT JOIN  Patients ON (PatientBills.PatientID = Patients.PatientID)
                        LEFT JOIN  PatientPersonalInfo ON (PatientPersonalInfo.PatientID = Patients.PatientID)
                    WHERE PatientBills.DeletedUserID = 0
                        AND Patients.DeletedUserID = 0
                        AND PatientBills.Locked = 1
                        AND PatientChargeDetail.PatientBillPaymentID = 0
                        AND (PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount) > 0
                        AND tReferralSourceData.UserId = ?userid
                    GROUP BY RefSource.Label;";
            }
            else
            {
                // Also inner-joins vPatientChargeDetailLocations, so only charge lines with a row
                // in that view contribute here.
                strSQL = @"
                    SELECT tReferralSourceData.RefSourceDetail AS Description, SUM(PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount) AS Total
                    FROM PatientBills
                        INNER JOIN PatientChargeDetail ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND BillQuoteFlag = 0)
                        INNER JOIN vPatientChargeDetailLocations ON (PatientChargeDetail.PatientChargeDetailId = vPatientChargeDetailLocations.PatientChargeDetailId)
                        INNER JOIN PatientTreatmentPlans ON (PatientBills.PatientTreatmentPlanID1 = PatientTreatmentPlans.PatienTtreatmentPlanID AND PatientTreatmentPlans.DeletedUserID = 0)
                        INNER JOIN tReferralSourceData ON (PatientTreatmentPlans.PatienTtreatmentPlanID = tReferralSourceData.PatienTtreatmentPlanID AND tReferralSourceData.UserId = ?userid)
                        INNER JOIN RefSource ON (tReferralSourceData.RefSourceID = RefSource.RefSourceID)
                        LEFT JOIN  Patients ON (PatientBills.PatientID = Patients.PatientID)
                        LEFT JOIN  PatientPersonalInfo ON (PatientPersonalInfo.PatientID = Patients.PatientID)
                    WHERE PatientBills.DeletedUserID = 0
                        AND Patients.DeletedUserID = 0
                        AND PatientBills.Locked = 1
                        AND PatientChargeDetail.PatientBillPaymentID = 0
                        AND (PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount) > 0
                        AND tReferralSourceData.RefSourceID = ?nRefSourceID
                        AND tReferralSourceData.UserId = ?userid
                    GROUP BY tReferralSourceData.RefSourceDetail;";
            }
            // Replace changes every occurrence of "WHERE", and each query here has exactly one.
            // The date test therefore becomes the first condition, e.g. "WHERE
            // PatientBills.BillDate BETWEEN ?dtstart AND ?dtend AND PatientBills.DeletedUserID = 0
            // ...".
            if (bDateRange)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE PatientBills.BillDate BETWEEN ?dtstart AND ?dtend AND ");
            }
            // Replaces the earlier dictionary; all four keys are supplied whichever branch and
            // filters were chosen.
            parameters = new Dictionary<string, object>
            {
                { "?nRefSourceID", nRefSourceId },
                { "?dtstart", dtStart },
                { "?dtend", dtEnd },
                { "?userid", Client.LoggedUserId }
            };
            
            return (Client.GetDataSet(strSQL, parameters));
        }

        /// <summary>
        /// Get a list of closed treatmente plans by client coordinator in a period of time.
        /// </summary>        
        public DataSet GetClosedAmountsByCoordinator(int nCoordinatorId, bool bDateRange, DateTime dtStart, DateTime dtEnd)
        {
            // Totals TotalCost of locked, non-deleted bills with a positive total per coordinator,
            // shown as "LastName FirstName". The LEFT JOINs keep bills without a plan or
            // coordinator; CONCAT of NULLs gives NULL, so those bills fall into one NULL-described
            // group.
            String strSQL = @"
                    SELECT CONCAT(Coordinators.LastName, ' ', Coordinators.FirstName) AS Description, IFNULL(SUM(PatientBills.TotalCost),0) AS Total
                    FROM PatientBills
                        INNER JOIN Patients ON (PatientBills.PatientID = Patients.PatientID)
                        LEFT JOIN PatientTreatmentPlans ON (PatientBills.PatientTreatmentPlanID1 = PatientTreatmentPlans.PatientTreatmentPlanID)
                        LEFT JOIN Coordinators ON (PatientTreatmentPlans.CoordinatorID = Coordinators.CoordinatorID)
                    WHERE PatientBills.DeletedUserID = 0
                        AND PatientBills.Locked = 1
                        AND PatientBills.TotalCost > 0
                    GROUP BY CONCAT(Coordinators.LastName, ' ', Coordinators.FirstName);";

            // A positive id narrows to one coordinator. Zero or less leaves all coordinators.
            if (nCoordinatorId > 0)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE PatientTreatmentPlans.CoordinatorID = ?nCoordinatorID AND ");
            }

            // Applied after the coordinator filter, so it is prepended in front of it. With id 5
            // and a date range the clause reads "WHERE PatientBills.Billdate BETWEEN ... AND
            // PatientTreatmentPlans.CoordinatorID = ?nCoordinatorID AND PatientBills.DeletedUserID
            // = 0 ...".
            if (bDateRange)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE PatientBills.Billdate  BETWEEN ?dtstart AND ?dtend AND ");
            }

            // All keys are passed even when the filter text that uses them was not added.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?nCoordinatorID", nCoordinatorId },
                { "?dtstart", dtStart },
                { "?dtend", dtEnd }
            };

            return (Client.GetDataSet(strSQL, parameters));
        }

        /// <summary>
        /// Get a list of closed treatmente plans by ProviderID in a period of time.
        /// </summary>        
        public DataSet GetClosedAmountsByProvider(int nProviderId, bool bDateRange, DateTime dtStart, DateTime dtEnd)
        {
            // Totals TotalCost of locked, non-deleted bills with a positive total per provider
            // name. Bills without a matching provider are summed under a NULL description via the
            // LEFT JOIN.
            String strSQL = @"
                    SELECT Providers.Provider AS Description, IFNULL(SUM(PatientBills.TotalCost),0) AS Total
                    FROM PatientBills
                        LEFT JOIN Providers ON (PatientBills.ProviderID = Providers.ProviderID)
                    WHERE PatientBills.DeletedUserID = 0
                        AND PatientBills.Locked = 1
                        AND PatientBills.TotalCost > 0
                    GROUP BY Providers.Provider;";

            // A positive id keeps only that provider's bills; the date filter below is then
            // prepended in front of this one.
            if (nProviderId > 0)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE PatientBills.ProviderID = ?nProviderID AND ");
            }

            if (bDateRange)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE PatientBills.BillDate BETWEEN ?dtstart AND ?dtend AND ");
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?nProviderID", nProviderId },
                { "?dtstart", dtStart },
                { "?dtend", dtEnd }
            };

            return (Client.GetDataSet(strSQL, parameters));
        }

        /// <summary>
        /// Get a list of closed treatmente plans by FacilityID in a period of time.
        /// </summary>        
        public DataSet GetClosedAmountsByFacility(int nFacilityId, bool bDateRange, DateTime dtStart, DateTime dtEnd)
        {
            // Totals charge lines rather than whole bills: TotalAmount + TaxAmount for non-payment
            // lines (PatientBillPaymentID = 0) with a positive sum. A facility comes from
            // vPatientChargeDetailLocations. Grouping is by facility id, so two facilities sharing
            // a name stay separate rows, and lines with no matching facility form a NULL group.
            String strSQL = @"
                    SELECT ServiceFacilities.Name AS Description,
                            IFNULL(SUM(PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount),0) AS Total
                    FROM PatientBills
                            INNER JOIN Patients ON (PatientBills.PatientID = Patients.PatientID)
                            INNER JOIN PatientChargeDetail ON (PatientBills.PatientBillID = PatientChargeDetail.PatientBillQuoteID AND BillQuoteFlag = 0)
                            INNER JOIN vPatientChargeDetailLocations ON (PatientChargeDetail.PatientChargeDetailID = vPatientChargeDetailLocations.PatientChargeDetailID)
                            LEFT  JOIN ServiceFacilities ON (vPatientChargeDetailLocations.FacilityID = ServiceFacilities.ServiceFacilityID)
                    WHERE PatientBills.DeletedUserID = 0
                            AND Patients.DeletedUserID = 0
                            AND PatientBills.Locked = 1
                            AND PatientChargeDetail.PatientBillPaymentID = 0
                            AND (PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount) > 0
                    GROUP BY ServiceFacilities.ServiceFacilityID;";

            // Filters on the view's FacilityID, not on a column of PatientBills.
            if (nFacilityId > 0)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE vPatientChargeDetailLocations.FacilityID = ?nFacilityID AND ");
            }

            if (bDateRange)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE PatientBills.BillDate BETWEEN ?dtstart AND ?dtend AND ");
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?nFacilityID", nFacilityId },
                { "?dtstart", dtStart },
                { "?dtend", dtEnd }
            };

            return (Client.GetDataSet(strSQL, parameters));
        }

        /// <summary>
        /// Get a list of closed treatmente plans by Procedure Category in a period of time.
        /// </summary>        
        public DataSet GetClosedAmountsByProcedure(int nProcedureCategoryId, int nProcedureId, bool bDateRange, DateTime dtStart, DateTime dtEnd)
        {
            string strSQL = "";

            // A non-positive category id gives one total per procedure category, and nProcedureId
            // is then ignored. A positive id gives one total per procedure inside that category.
            if (nProcedureCategoryId <= 0)
            {
                // The SystemList join keeps only charge lines whose ChargeTypeID is the entry
                // labelled 'Procedure' in the 'Charge Item Type' group, so product and other
                // charge lines are left out.
                strSQL = @"
                    SELECT ProcedureCategories.Name AS Description, IFNULL(SUM(PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount),0) AS Total
                    FROM PatientBills
                        INNER JOIN PatientChargeDetail ON (PatientBills.PatientBillID = PatientChargeDetail.PatientBillQuoteID AND BillQuoteFlag = 0)
                        INNER JOIN SystemList ON (PatientChargeDetail.ChargeTypeID = SystemList.SystemListID AND SystemListGroupLabel = 'Charge Item Type' AND SystemListLabel = 'Procedure')
                        LEFT  JOIN Procedures ON (PatientChargeDetail.ProcedureProductID = Procedures.ProcedureID)
                        LEFT  JOIN ProcedureCategories ON (Procedures.ProcedureCategoryID = ProcedureCategories.ProcedureCategoryID)
                    WHERE PatientBills.DeletedUserID = 0
                        AND PatientChargeDetail.PatientBillPaymentID = 0
                        AND PatientBills.Locked = 1
                        AND (PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount) > 0
                    GROUP BY ProcedureCategories.Name;";
            }
            else
            {
                // The category test in WHERE discards rows where the LEFT JOINs found no procedure
                // or category, so unmatched lines are not counted here.
                strSQL = @"
                    SELECT Procedures.Name AS Description, IFNULL(SUM(PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount),0) AS Total
                    FROM PatientBills
                        INNER JOIN PatientChargeDetail ON (PatientBills.PatientBillID = PatientChargeDetail.PatientBillQuoteID AND BillQuoteFlag = 0)
                        INNER JOIN SystemList ON (PatientChargeDetail.ChargeTypeID = SystemList.SystemListID AND SystemListGroupLabel = 'Charge Item Type' AND SystemListLabel = 'Procedure')
                        LEFT  JOIN Procedures ON (PatientChargeDetail.ProcedureProductID = Procedures.ProcedureID)
                        LEFT  JOIN ProcedureCategories ON (Procedures.ProcedureCategoryID = ProcedureCategories.ProcedureCategoryID)
                    WHERE PatientBills.DeletedUserID = 0
                        AND PatientChargeDetail.PatientBillPaymentID = 0
                        AND PatientBills.Locked = 1
                        AND (PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount) > 0
                        AND ProcedureCategories.ProcedureCategoryID = ?nProcedureCategoryID
                    GROUP BY Procedures.Name;";

                // Narrows the category breakdown to one procedure, giving at most one row.
                if (nProcedureId > 0)
                {
                    strSQL = strSQL.Replace("WHERE", "WHERE Procedures.ProcedureID = ?nProcedureID AND ");
                }
            }
            // Runs after the procedure filter, so the date condition comes first in the final
            // WHERE.
            if (bDateRange)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE PatientBills.Billdate BETWEEN ?dtstart AND ?dtend AND ");
            }

            // Every key is always supplied; those whose filter was not added are simply not
            // referenced by the text.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?nProcedureCategoryID", nProcedureCategoryId },
                { "?nProcedureID", nProcedureId },
                { "?dtstart", dtStart },
                { "?dtend", dtEnd }
            };


            return (Client.GetDataSet(strSQL, parameters));
        }

        /// <summary>
        /// Get the balance due from timeframes of a patient.
        /// </summary>        
        public DataSet GetIntervalBalances(int nPatientId, bool bLimitProviders, string strMainProvidersId, bool bLimitFacilities, string strMainFacilitysId)
        {
            // Both limit strings start empty, so with no flags and no id lists the %ulimit
            // placeholder becomes nothing and only the patient filter applies.
            string strPrUserlimit = "";
            string strFacUserlimit = "";

            // Limits to patients whose main provider is assigned to the logged-in user in
            // UserProviders.
            if (bLimitProviders)
            {
                strPrUserlimit = " AND PatientPersonalInfo.MainProviderID IN (SELECT ProviderID FROM UserProviders WHERE UserID = ?currentuserid) ";
            }
            if (bLimitFacilities)
            {
                strFacUserlimit = " AND PatientPersonalInfo.MainFacilityID IN (SELECT ServiceFacilityID FROM UserFacilities WHERE UserID = ?currentuserid2) ";
            }

            // A null or empty list adds nothing. A non-empty list is ANDed with the user limit, so
            // both must hold when both are present.
            if (strMainProvidersId != null)
                if (strMainProvidersId.Length > 0)
                {
                    // SanitizeIdList keeps only integer entries, so the IN list never carries
                    // arbitrary text.
                    strPrUserlimit = strPrUserlimit + " AND PatientPersonalInfo.MainProviderID IN (" + SanitizeIdList(strMainProvidersId) + ") ";
                }
            // Same pattern for facilities: skipped when null or empty, otherwise ANDed with the
            // user facility limit.
            if (strMainFacilitysId != null)
                if (strMainFacilitysId.Length > 0)
                {
                    strFacUserlimit = strFacUserlimit + " AND PatientPersonalInfo.MainFacilityID IN (" + SanitizeIdList(strMainFacilitysId) + ") ";
                }

            // Ages the patient's balance due into buckets by bill date, with DATE_FORMAT dropping
            // the time part. A1 holds bills dated today or later, A2 1–30 days old, A3 31–60, A4
            // 61–90 and A5 91 or more; Total sums all. For example, a bill 45 days old with 200
            // due adds 200 to A3 and to Total. IFNULL makes each column 0 when nothing matches.
            const string strSQL = @"
                    SELECT
                        IFNULL(SUM(IF(DATE_FORMAT(PatientBills.BillDate,'%Y-%m-%d') > DATE_SUB(CURRENT_DATE, INTERVAL 1 DAY),PatientBills.BalanceDue,0)),0) AS A1,
					    IFNULL(SUM(IF(DATE_FORMAT(PatientBills.BillDate,'%Y-%m-%d') BETWEEN DATE_SUB(CURRENT_DATE, INTERVAL 30 DAY) AND DATE_SUB(CURRENT_DATE, INTERVAL 1 DAY),PatientBills.BalanceDue,0)),0) AS A2,
					    IFNULL(SUM(IF(DATE_FORMAT(PatientBills.BillDate,'%Y-%m-%d') BETWEEN DATE_SUB(CURRENT_DATE, INTERVAL 60 DAY) AND DATE_SUB(CURRENT_DATE, INTERVAL 31 DAY),PatientBills.BalanceDue,0)),0) AS A3,
					    IFNULL(SUM(IF(DATE_FORMAT(PatientBills.BillDate,'%Y-%m-%d') BETWEEN DATE_SUB(CURRENT_DATE, INTERVAL 90 DAY) AND DATE_SUB(CURRENT_DATE, INTERVAL 61 DAY),PatientBills.BalanceDue,0)),0) AS A4,
					    IFNULL(SUM(IF(DATE_FORMAT(PatientBills.BillDate,'%Y-%m-%d') <= DATE_SUB(CURRENT_DATE, INTERVAL 91 DAY),balancedue,0)),0) AS A5,
					    IFNULL(SUM(balancedue),0) AS Total
                    FROM PatientBills
                        INNER JOIN Patients ON (PatientBills.PatientId = Patients.PatientID)
                        LEFT JOIN PatientPersonalInfo ON (Patients.PatientID = PatientPersonalInfo.PatientId)
                    WHERE
                        PatientBills.deleteduserid = 0
                        AND patients.DeletedUserID = 0
                        AND Patients.PatientID = ?nPatient %ulimit;";

            // The extra conditions are appended after the patient test; provider text comes before
            // facility text.
            string strFinal = strSQL.Replace("%ulimit", strPrUserlimit + strFacUserlimit);

            // The provider and facility subqueries each use their own placeholder name, so the
            // same logged-in user id is bound twice.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?nPatient", nPatientId },
                { "?currentuserid", Client.LoggedUserId },
                { "?currentuserid2", Client.LoggedUserId }
            };

            return (Client.GetDataSet(strFinal, parameters));
        }

        /// <summary>
        /// Keeps only the numeric ids of a comma separated list.
        /// </summary>
        private static string SanitizeIdList(string strIds)
        {
            // Turns a comma-separated id string into a safe IN list by reparsing each entry.
            List<string> lstIds = new List<string>();

            foreach (string strId in strIds.Split(','))
            {
                int nId;
                // Entries are trimmed first, so " 7" is kept and "x" or "" are dropped. " 3, x,7"
                // becomes "3,7", and "007" is rewritten as "7".
                if (int.TryParse(strId.Trim(), out nId))
                {
                    lstIds.Add(nId.ToString());
                }
            }

            // When no entry parses, the result is "NULL". IN (NULL) is never true in SQL, so the
            // filter then matches no patients instead of producing an empty, invalid IN ().
            return lstIds.Count > 0 ? string.Join(",", lstIds) : "NULL";
        }
    }
}
