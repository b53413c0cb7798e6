/*
 * Rebuilds a staging table for a charges, payments and adjustments report in ten slices, with each
 * call inserting one row type. The rows are read from patients, bills, charge details and payments
 * changed after a cutoff. RefreshChargesPaymentsAdjustments2 picks one SELECT by segment index,
 * puts a shared INSERT column list in front of it, binds the cutoff as ?LastGenerated and runs the
 * statement through Client.Execute. Only segment 0 first calls
 * DeleteTmp_ChargesPaymentsAdjustmentsTable. Only segment 9 afterwards passes the run's start time
 * and check value to Client.ChargesPaymentsAdjustmentsReportLastGenerated.Update, so one complete
 * refresh is the calls for segments 0 through 9.
 */
using MySql.Data.MySqlClient;
using MySqlX.XDevAPI.Relational;
using MySqlX.XDevAPI.Relational;
using Newtonsoft.Json;
using JaltaLio.Log;
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlTypes;
    using System.Diagnostics.CodeAnalysis;
    using MySql.Data.MySqlClient;
    using JaltaLio.Log;
    using System.Data.SqlTypes;
    using System.Diagnostics.CodeAnalysis;
    using JaltaLio.Tracing;

    public partial class Reports : DataAccessObject, IReports
    {

        /// <summary>
        /// Each call runs exactly one INSERT ... SELECT, and the row type it writes is
        /// nIndexSegment + 1, so index 0 yields RowType 1 and index 9 yields RowType 10.
        /// dtLastGenerated is the cutoff for every query, while dtStarted and strLastCheckVal never
        /// reach the SQL and are only handed on after the last segment. An index outside 0 to 9
        /// skips the delete and then throws IndexOutOfRangeException when the array is read, before
        /// any statement runs. No exception is caught here, so a failure in any call leaves the
        /// method at that point.
        /// </summary>
        public void RefreshChargesPaymentsAdjustments2(int nIndexSegment, DateTime dtStarted, DateTime dtLastGenerated, string strLastCheckVal)
        {

            // The delete is tied to index 0, so in a run that calls the segments in order it
            // happens once and before any insert. Calls for indexes 1 to 9 only insert, so their
            // rows add to whatever the table holds after segment 0.
            if (nIndexSegment == 0)
            {
                // The same dtLastGenerated that later filters the SELECTs is passed in, so the
                // delete and the inserts of one run share one cutoff value. An exception from this
                // call leaves the method before the insert statement is even built.
                DeleteTmp_ChargesPaymentsAdjustmentsTable(dtLastGenerated);
            }

            // The 25 target columns are filled by position, not by name, from whichever SELECT is
            // appended below. Every segment must therefore return 25 expressions in exactly this
            // order, and the aliases inside the SELECTs have no effect on where a value lands.
            // Measures that do not belong to a row type are sent as 0, an empty PaymentMethod or
            // the date '1900-01-01'. Adding or reordering a column means changing this list and
            // all ten SELECTs together. Otherwise MySQL rejects a column count mismatch, or values
            // are written into the wrong columns.
            var strSQL = new StringBuilder(@"INSERT INTO `tmp_chargespaymentsadjustments`(`RowType`,`PatientId`,`PatientBillId`,`InvoiceType`,`PatientChargeDetailId`,`ProcCode`,`StartDate`,`Received`,`ReceivedDate`,`Charge`,
                                                    `TaxAmount`,`CosmeticDiscounts`,`CosmeticWriteOffs`,`InsuranceDiscounts`,`InsuranceAdjustments`,`InsuranceWriteOffs`,`PatientBillPaymentId`,`PaymentCreatedDate`,`PaymentDate`,
                                                    `Payments`,`PaymentMethod`,`Refunds`,`RefundCreditAmount`,`RefundAsCredit`,`RefundAsCreditUsed`)");


            // All ten queries share one row shape, and most share the same filters: locked,
            // non-voided bills whose patient and bill are not deleted, charge details with
            // Billquoteflag 0, and Traded and RefundTrade equal to 0, with NULL counted as 0.
            // StartDate falls back to the bill date when the detail's date is on or before
            // 1900-01-01, so a detail holding that placeholder reports the bill date instead.
            // RowTypes 1, 2 and 7 keep InvoiceType outside 4 and 5, while 3, 4, 5, 6 and 9 keep
            // only 4 and 5. RowTypes 8 and 10 do not filter on InvoiceType.
            string[] SQL_SECTION = { @"SELECT 
                1 AS `RowType`,
                `patients`.`patientid` AS `PatientId`,
                `patientbills`.`patientbillid` AS `PatientBillId`,
                `patientbills`.`InvoiceType` AS `InvoiceType`,
                `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                `patientchargedetail`.`ProcCode` AS `ProcCode`,
                IF((CAST(`patientchargedetail`.`StartDate` AS DATE) <= '1900-01-01'),
                    `patientbills`.`billdate`,
                    `patientchargedetail`.`StartDate`) AS `StartDate`,
                `patientchargedetail`.`Received` AS `Received`,
                `patientchargedetail`.`ReceivedDate` AS `ReceivedDate`,
                `patientchargedetail`.`Totalprice` AS `Charge`,
                `patientchargedetail`.`Taxamount` AS `TaxAmount`,
                `patientchargedetail`.`Totaldiscount` AS `CosmeticDiscounts`,
                0 AS `CosmeticWriteOffs`,
                0 AS `InsuranceDiscounts`,
                0 AS `InsuranceAdjustments`,
                0 AS `InsuranceWriteOffs`,
                0 AS `PatientBillPaymentId`,
                '1900-01-01' AS `PaymentCreatedDate`,
                '1900-01-01' AS `PaymentDate`,
                0 AS `Payments`,
                '' AS `PaymentMethod`,
                0 AS `Refunds`,
                0 AS `RefundCreditAmount`,
                0 AS `RefundAsCredit`,
                0 AS `RefundAsCreditUsed`
            FROM
                ((`patients`
                JOIN `patientbills` ON ((`patients`.`patientid` = `patientbills`.`patientid`)))
                JOIN `patientchargedetail` ON (((`patientbills`.`patientbillid` = `patientchargedetail`.`Patientbillquoteid`)
                    AND (`patientchargedetail`.`Billquoteflag` = 0))))
            WHERE
                ((0 = 0)
                    AND (`patients`.`deleteduserid` = 0)
                    AND (`patientbills`.`deleteduserid` = 0)
                    AND (`patientbills`.`Voided` = 0)
                    AND (`patientbills`.`locked` = 1)
                    AND (`patientbills`.`InvoiceType` NOT IN (4 , 5))
                    AND (`patientchargedetail`.`PatientBillPaymentId` = 0)
                    AND (IFNULL(`patientchargedetail`.`Traded`, 0) = 0)
                    AND (IFNULL(`patientchargedetail`.`RefundTrade`, 0) = 0)
                    AND ((`patientchargedetail`.`Totalprice` <> 0)
                    OR (`patientchargedetail`.`Taxamount` <> 0)
                    OR (`patientchargedetail`.`Totaldiscount` <> 0))
                    AND patientbills.LastModified > ?LastGenerated
                );",
            // 2:  Patient Write Offs - Line per write off: Full Date of write off, PatientChargeDetailID, Amount of write off for the charge detail = ChargeDetail Price * WriteOff Amount (Payment with Write-Off type) / Total Amount on Bill.
            @"SELECT 
                2 AS `RowType`,
                `patients`.`patientid` AS `PatientId`,
                `patientbills`.`patientbillid` AS `PatientBillId`,
                `patientbills`.`InvoiceType` AS `InvoiceType`,
                `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                `patientchargedetail`.`ProcCode` AS `ProcCode`,
                IF((CAST(`patientchargedetail`.`StartDate` AS DATE) <= '1900-01-01'),
                    `patientbills`.`billdate`,
                    `patientchargedetail`.`StartDate`) AS `StartDate`,
                `patientchargedetail`.`Received` AS `Received`,
                `patientchargedetail`.`ReceivedDate` AS `ReceivedDate`,
                0 AS `Charge`,
                0 AS `TaxAmount`,
                0 AS `CosmeticDiscounts`,
                ROUND(((((`patientchargedetail`.`Totalprice` - `patientchargedetail`.`Totaldiscount`) + `patientchargedetail`.`Taxamount`) / (SELECT 
                                IFNULL(SUM(((`items`.`Totalprice` - `items`.`Totaldiscount`) + `items`.`Taxamount`)),
                                            0) AS `ItemsTotal`
                            FROM
                                `patientchargedetail` `items`
                            WHERE
                                ((`items`.`Patientbillquoteid` = `patientchargedetail`.`Patientbillquoteid`)
                                    AND (`items`.`Billquoteflag` = 0)
                                    AND (`items`.`PatientBillPaymentId` = 0)
                                    AND (IFNULL(`items`.`Traded`, 0) = 0)
                                    AND (IFNULL(`items`.`RefundTrade`, 0) = 0)))) * `patientbillpayments`.`amount`),
                        2) AS `CosmeticWriteOffs`,
                0 AS `InsuranceDiscounts`,
                0 AS `InsuranceAdjustments`,
                0 AS `InsuranceWriteOffs`,
                `patientbillpayments`.`patientbillpaymentid` AS `PatientBillPaymentId`,
                `patientbillpayments`.`createddate` AS `PaymentCreatedDate`,
                `patientbillpayments`.`paymentdate` AS `PaymentDate`,
                0 AS `Payments`,
                '' AS `PaymentMethod`,
                0 AS `Refunds`,
                0 AS `RefundCreditAmount`,
                0 AS `RefundAsCredit`,
                0 AS `RefundAsCreditUsed`
            FROM
                `patientbills`
                JOIN `patientbillpayments` ON `patientbills`.`patientbillid` = `patientbillpayments`.`patientbillid`
                JOIN `paymenttypes` ON `paymenttypes`.`paymenttypeid` = `patientbillpayments`.`paymenttypeid`
                JOIN `paymentmethods` ON `paymentmethods`.`paymentmethodid` = `patientbillpayments`.`paymentmethodid`
                JOIN `patients` ON `patients`.`patientid` = `patientbills`.`patientid`
                JOIN `patientchargedetail` ON `patientbills`.`patientbillid` = `patientchargedetail`.`Patientbillquoteid` AND `patientchargedetail`.`Billquoteflag` = 0
            WHERE
                ((0 = 0)
                    AND (`patientbillpayments`.`deleteduserid` = 0)
                    AND (`patientbillpayments`.`refund` = 0)
                    AND (`paymenttypes`.`label` = 'write-off')
                    AND (`paymentmethods`.`label` = 'write-off')
                    AND (`patients`.`deleteduserid` = 0)
                    AND (`patientbills`.`deleteduserid` = 0)
                    AND (`patientbills`.`Voided` = 0)
                    AND (`patientbills`.`locked` = 1)
                    AND (`patientbills`.`InvoiceType` NOT IN (4 , 5))
                    AND (`patientchargedetail`.`PatientBillPaymentId` = 0)
                    AND (IFNULL(`patientchargedetail`.`Traded`, 0) = 0)
                    AND (IFNULL(`patientchargedetail`.`RefundTrade`, 0) = 0)
                    AND patientbills.LastModified > ?LastGenerated
                );",

            // 3:  Insurance Charge - Line per charge: PatientChargeDetailID, Charge, Tax Amount, Transaction Date, Procedure Code
            @"SELECT 
                    3 AS `RowType`,
                    `patients`.`patientid` AS `PatientId`,
                    `patientbills`.`patientbillid` AS `PatientBillId`,
                    `patientbills`.`InvoiceType` AS `InvoiceType`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    `patientchargedetail`.`ProcCode` AS `ProcCode`,
                    IF((CAST(`patientchargedetail`.`StartDate` AS DATE) <= '1900-01-01'),
                        `patientbills`.`billdate`,
                        `patientchargedetail`.`StartDate`) AS `StartDate`,
                    `patientchargedetail`.`Received` AS `Received`,
                    `patientchargedetail`.`ReceivedDate` AS `ReceivedDate`,
                    `patientchargedetail`.`Totalprice` AS `Charge`,
                    `patientchargedetail`.`Taxamount` AS `TaxAmount`,
                    0 AS `CosmeticDiscounts`,
                    0 AS `CosmeticWriteOffs`,
                    0 AS `InsuranceDiscounts`,
                    0 AS `InsuranceAdjustments`,
                    0 AS `InsuranceWriteOffs`,
                    0 AS `PatientBillPaymentId`,
                    '1900-01-01' AS `PaymentCreatedDate`,
                    '1900-01-01' AS `PaymentDate`,
                    0 AS `Payments`,
                    '' AS `PaymentMethod`,
                    0 AS `Refunds`,
                    0 AS `RefundCreditAmount`,
                    0 AS `RefundAsCredit`,
                    0 AS `RefundAsCreditUsed`
                FROM
                    ((`patients`
                    JOIN `patientbills` ON ((`patients`.`patientid` = `patientbills`.`patientid`)))
                    JOIN `patientchargedetail` ON (((`patientbills`.`patientbillid` = `patientchargedetail`.`Patientbillquoteid`)
                        AND (`patientchargedetail`.`Billquoteflag` = 0))))
                WHERE
                    ((0 = 0)
                        AND (`patients`.`deleteduserid` = 0)
                        AND (`patientbills`.`deleteduserid` = 0)
                        AND (`patientbills`.`Voided` = 0)
                        AND (`patientbills`.`locked` = 1)
                        AND (`patientbills`.`InvoiceType` IN (4 , 5))
                        AND (`patientchargedetail`.`PatientBillPaymentId` = 0)
                        AND (IFNULL(`patientchargedetail`.`Traded`, 0) = 0)
                        AND (IFNULL(`patientchargedetail`.`RefundTrade`, 0) = 0)
                        AND ((`patientchargedetail`.`Totalprice` <> 0)
                        OR (`patientchargedetail`.`Taxamount` <> 0)
                        OR (`patientchargedetail`.`Totaldiscount` > 0))
                        AND patientbills.LastModified > ?LastGenerated
                    );",
                // 4:  Insurance Adjustments - Line per payment and charge detail: Payment Date, PatientBillPaymentID, ChargeDetailID, Sum of adjustment units * amount
                @"SELECT 
                    4 AS `RowType`,
                    `patients`.`patientid` AS `PatientId`,
                    `patientbills`.`patientbillid` AS `PatientBillId`,
                    `patientbills`.`InvoiceType` AS `InvoiceType`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    `patientchargedetail`.`ProcCode` AS `ProcCode`,
                    IF((CAST(`patientchargedetail`.`StartDate` AS DATE) <= '1900-01-01'),
                        `patientbills`.`billdate`,
                        `patientchargedetail`.`StartDate`) AS `StartDate`,
                    `patientchargedetail`.`Received` AS `Received`,
                    `patientchargedetail`.`ReceivedDate` AS `ReceivedDate`,
                    0 AS `Charge`,
                    0 AS `TaxAmount`,
                    0 AS `CosmeticDiscounts`,
                    0 AS `CosmeticWriteOffs`,
                    0 AS `InsuranceDiscounts`,
                    IFNULL(SUM(IFNULL((`patientbillpaymentdetailadjustments`.`units` * `patientbillpaymentdetailadjustments`.`amount`),
                                    0)),
                            0) AS `InsuranceAdjustments`,
                    0 AS `InsuranceWriteOffs`,
                    `patientbillpayments`.`patientbillpaymentid` AS `PatientBillPaymentId`,
                    `patientbillpayments`.`createddate` AS `PaymentCreatedDate`,
                    `patientbillpayments`.`paymentdate` AS `PaymentDate`,
                    0 AS `Payments`,
                    '' AS `PaymentMethod`,
                    0 AS `Refunds`,
                    0 AS `RefundCreditAmount`,
                    0 AS `RefundAsCredit`,
                    0 AS `RefundAsCreditUsed`
                FROM
                    ((((`patients`
                    JOIN `patientbills` ON ((`patients`.`patientid` = `patientbills`.`patientid`)))
                    JOIN `patientchargedetail` ON (((`patientbills`.`patientbillid` = `patientchargedetail`.`Patientbillquoteid`)
                        AND (`patientchargedetail`.`Billquoteflag` = 0))))
                    JOIN `patientbillpaymentdetailadjustments` ON ((`patientbillpaymentdetailadjustments`.`patientchargedetailid` = `patientchargedetail`.`Patientchargedetailid`)))
                    JOIN `patientbillpayments` ON ((`patientbillpayments`.`patientbillpaymentid` = `patientbillpaymentdetailadjustments`.`patientbillpaymentid`)))
                WHERE
                    ((0 = 0)
                        AND (`patients`.`deleteduserid` = 0)
                        AND (`patientbills`.`deleteduserid` = 0)
                        AND (`patientbills`.`Voided` = 0)
                        AND (`patientbills`.`locked` = 1)
                        AND (`patientbills`.`InvoiceType` IN (4 , 5))
                        AND (`patientchargedetail`.`PatientBillPaymentId` = 0)
                        AND (IFNULL(`patientchargedetail`.`Traded`, 0) = 0)
                        AND (IFNULL(`patientchargedetail`.`RefundTrade`, 0) = 0)
                        AND (`patientbillpayments`.`deleteduserid` = 0)
                        AND (`patientbillpaymentdetailadjustments`.`units` > 0)
                        AND (`patientbillpaymentdetailadjustments`.`amount` > 0)
                        AND patientbills.LastModified > ?LastGenerated
                    )
                GROUP BY `patientbillpayments`.`patientbillpaymentid` , `patientchargedetail`.`Patientchargedetailid`;",
                // 5:  Insurance Write offs - Line per write off detail: Date of write off, PatientChargeDetailID, Patient write off + Insurance write off for the charge detail
                @"SELECT 
                    5 AS `RowType`,
                    `patients`.`patientid` AS `PatientId`,
                    `patientbills`.`patientbillid` AS `PatientBillId`,
                    `patientbills`.`InvoiceType` AS `InvoiceType`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    `patientchargedetail`.`ProcCode` AS `ProcCode`,
                    IF((CAST(`patientchargedetail`.`StartDate` AS DATE) <= '1900-01-01'),
                        `patientbills`.`billdate`,
                        `patientchargedetail`.`StartDate`) AS `StartDate`,
                    `patientchargedetail`.`Received` AS `Received`,
                    `patientchargedetail`.`ReceivedDate` AS `ReceivedDate`,
                    0 AS `Charge`,
                    0 AS `TaxAmount`,
                    0 AS `CosmeticDiscounts`,
                    0 AS `CosmeticWriteOffs`,
                    0 AS `InsuranceDiscounts`,
                    0 AS `InsuranceAdjustments`,
                    (`patientbillwriteoffdetail`.`PatientWriteOff` + `patientbillwriteoffdetail`.`InsuranceWriteOff`) AS `InsuranceWriteOffs`,
                    `patientbillpayments`.`patientbillpaymentid` AS `PatientBillPaymentId`,
                    `patientbillpayments`.`createddate` AS `PaymentCreatedDate`,
                    `patientbillpayments`.`paymentdate` AS `PaymentDate`,
                    0 AS `Payments`,
                    '' AS `PaymentMethod`,
                    0 AS `Refunds`,
                    0 AS `RefundCreditAmount`,
                    0 AS `RefundAsCredit`,
                    0 AS `RefundAsCreditUsed`
                FROM
                    `patients` 
                    JOIN `patientbills` ON `patients`.`patientid` = `patientbills`.`patientid`
                    JOIN `patientbillpayments` ON `patientbills`.`patientbillid` = `patientbillpayments`.`patientbillid`
                    JOIN `patientbillwriteoffdetail` ON `patientbillwriteoffdetail`.`patientbillpaymentid` = `patientbillpayments`.`patientbillpaymentid`
                    JOIN `patientchargedetail` ON `patientchargedetail`.`Patientchargedetailid` = `patientbillwriteoffdetail`.`patientchargedetailid`
                WHERE
                    ((0 = 0)
                        AND (`patientbillpayments`.`deleteduserid` = 0)
                        AND (`patientbillpayments`.`refund` = 0)
                        AND (`patients`.`deleteduserid` = 0)
                        AND (`patientbills`.`deleteduserid` = 0)
                        AND (`patientbills`.`Voided` = 0)
                        AND (`patientbills`.`locked` = 1)
                        AND (`patientbills`.`InvoiceType` IN (4 , 5))
                        AND (`patientchargedetail`.`PatientBillPaymentId` = 0)
                        AND (IFNULL(`patientchargedetail`.`Traded`, 0) = 0)
                        AND (IFNULL(`patientchargedetail`.`RefundTrade`, 0) = 0)                        
                        AND patientbills.LastModified > ?LastGenerated
);",
                // 6:  Insurance Payment - Line per payment: Full Date of payment, PatientChargeDetailID, Payment type, Payment Amount
                @"SELECT 
                    6 AS `RowType`,
                    `patients`.`patientid` AS `PatientId`,
                    `patientbills`.`patientbillid` AS `PatientBillId`,
                    `patientbills`.`InvoiceType` AS `InvoiceType`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    `patientchargedetail`.`ProcCode` AS `ProcCode`,
                    IF((CAST(`patientchargedetail`.`StartDate` AS DATE) <= '1900-01-01'),
                        `patientbills`.`billdate`,
                        `patientchargedetail`.`StartDate`) AS `StartDate`,
                    `patientchargedetail`.`Received` AS `Received`,
                    `patientchargedetail`.`ReceivedDate` AS `ReceivedDate`,
                    0 AS `Charge`,
                    0 AS `TaxAmount`,
                    0 AS `CosmeticDiscounts`,
                    0 AS `CosmeticWriteOffs`,
                    0 AS `InsuranceDiscounts`,
                    0 AS `InsuranceAdjustments`,
                    0 AS `InsuranceWriteOffs`,
                    `patientbillpayments`.`patientbillpaymentid` AS `PatientBillPaymentId`,
                    `patientbillpayments`.`createddate` AS `PaymentCreatedDate`,
                    `patientbillpayments`.`paymentdate` AS `PaymentDate`,
                    `patientbillpaymentdetail`.`Payment` AS `Payments`,
                    IFNULL(`paymentmethods`.`label`, '') AS `PaymentMethod`,
                    0 AS `Refunds`,
                    0 AS `RefundCreditAmount`,
                    0 AS `RefundAsCredit`,
                    0 AS `RefundAsCreditUsed`
                FROM
                    (((((`patients`
                    JOIN `patientbills` ON ((`patients`.`patientid` = `patientbills`.`patientid`)))
                    JOIN `patientchargedetail` ON (((`patientbills`.`patientbillid` = `patientchargedetail`.`Patientbillquoteid`)
                        AND (`patientchargedetail`.`Billquoteflag` = 0))))
                    JOIN `patientbillpaymentdetail` ON ((`patientchargedetail`.`Patientchargedetailid` = `patientbillpaymentdetail`.`patientchargedetailid`)))
                    JOIN `patientbillpayments` ON ((`patientbillpaymentdetail`.`patientbillpaymentid` = `patientbillpayments`.`patientbillpaymentid`)))
                    LEFT JOIN `paymentmethods` ON ((`paymentmethods`.`paymentmethodid` = `patientbillpayments`.`paymentmethodid`)))
                WHERE
                    ((0 = 0)
                        AND (`patients`.`deleteduserid` = 0)
                        AND (`patientbills`.`deleteduserid` = 0)
                        AND (`patientbills`.`Voided` = 0)
                        AND (`patientbills`.`locked` = 1)
                        AND (`patientbills`.`InvoiceType` IN (4 , 5))
                        AND (`patientchargedetail`.`PatientBillPaymentId` = 0)
                        AND (IFNULL(`patientchargedetail`.`Traded`, 0) = 0)
                        AND (IFNULL(`patientchargedetail`.`RefundTrade`, 0) = 0)
                        AND (`patientbillpayments`.`deleteduserid` = 0)
                        AND (`patientbillpayments`.`refund` = 0)
                        AND (`patientbillpaymentdetail`.`Payment` <> 0)
                        AND (patientbills.LastModified > ?LastGenerated OR 
                             paymentmethods.LastModified > ?LastGenerated)
                    );",
                // 7:  Patient Payment - Line per payment: Full Date of payment, PatientChargeDetailID, Payment type, Payment Amount
                @"SELECT 
                    7 AS `RowType`,
                    `patients`.`patientid` AS `PatientId`,
                    `patientbills`.`patientbillid` AS `PatientBillId`,
                    `patientbills`.`InvoiceType` AS `InvoiceType`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    `patientchargedetail`.`ProcCode` AS `ProcCode`,
                    IF((CAST(`patientchargedetail`.`StartDate` AS DATE) <= '1900-01-01'),
                        `patientbills`.`billdate`,
                        `patientchargedetail`.`StartDate`) AS `StartDate`,
                    `patientchargedetail`.`Received` AS `Received`,
                    `patientchargedetail`.`ReceivedDate` AS `ReceivedDate`,
                    0 AS `Charge`,
                    0 AS `TaxAmount`,
                    0 AS `CosmeticDiscounts`,
                    0 AS `CosmeticWriteOffs`,
                    0 AS `InsuranceDiscounts`,
                    0 AS `InsuranceAdjustments`,
                    0 AS `InsuranceWriteOffs`,
                    `patientbillpayments`.`patientbillpaymentid` AS `PatientBillPaymentId`,
                    `patientbillpayments`.`createddate` AS `PaymentCreatedDate`,
                    `patientbillpayments`.`paymentdate` AS `PaymentDate`,
                    IF(((SELECT 
                                IFNULL(SUM(((`items`.`Totalprice` - `items`.`Totaldiscount`) + `items`.`Taxamount`)),
                                            0) AS `ItemsTotal`
                            FROM
                                `patientchargedetail` `items`
                            WHERE
                                ((`items`.`Patientbillquoteid` = `patientchargedetail`.`Patientbillquoteid`)
                                    AND (`items`.`Billquoteflag` = 0)
                                    AND (`items`.`PatientBillPaymentId` = 0)
                                    AND (IFNULL(`items`.`Traded`, 0) = 0)
                                    AND (IFNULL(`items`.`RefundTrade`, 0) = 0))) = 0),
                        (`patientbillpayments`.`amount` / (SELECT 
                                IFNULL(COUNT(`items`.`Patientchargedetailid`),
                                            0) AS `ItemsTotal`
                            FROM
                                `patientchargedetail` `items`
                            WHERE
                                ((`items`.`Patientbillquoteid` = `patientchargedetail`.`Patientbillquoteid`)
                                    AND (`items`.`Billquoteflag` = 0)
                                    AND (`items`.`PatientBillPaymentId` = 0)
                                    AND (IFNULL(`items`.`Traded`, 0) = 0)
                                    AND (IFNULL(`items`.`RefundTrade`, 0) = 0)))),
                        ((((`patientchargedetail`.`Totalprice` - `patientchargedetail`.`Totaldiscount`) + `patientchargedetail`.`Taxamount`) / (SELECT 
                                IFNULL(SUM(((`items`.`Totalprice` - `items`.`Totaldiscount`) + `items`.`Taxamount`)),
                                            0) AS `ItemsTotal`
                            FROM
                                `patientchargedetail` `items`
                            WHERE
                                ((`items`.`Patientbillquoteid` = `patientchargedetail`.`Patientbillquoteid`)
                                    AND (`items`.`Billquoteflag` = 0)
                                    AND (`items`.`PatientBillPaymentId` = 0)
                                    AND (IFNULL(`items`.`Traded`, 0) = 0)
                                    AND (IFNULL(`items`.`RefundTrade`, 0) = 0)))) * `patientbillpayments`.`amount`)) AS `Payments`,
                    IFNULL(`paymentmethods`.`label`, '') AS `PaymentMethod`,
                    0 AS `Refunds`,
                    0 AS `RefundCreditAmount`,
                    0 AS `RefundAsCredit`,
                    0 AS `RefundAsCreditUsed`
                FROM
                    (((((`patients`
                    JOIN `patientbills` ON ((`patients`.`patientid` = `patientbills`.`patientid`)))
                    JOIN `patientchargedetail` ON (((`patientbills`.`patientbillid` = `patientchargedetail`.`Patientbillquoteid`)
                        AND (`patientchargedetail`.`Billquoteflag` = 0))))
                    JOIN `patientbillpayments` ON ((`patientbills`.`patientbillid` = `patientbillpayments`.`patientbillid`)))
                    LEFT JOIN `paymenttypes` ON ((`paymenttypes`.`paymenttypeid` = `patientbillpayments`.`paymenttypeid`)))
                    LEFT JOIN `paymentmethods` ON ((`paymentmethods`.`paymentmethodid` = `patientbillpayments`.`paymentmethodid`)))
                WHERE
                    ((0 = 0)
                        AND (`patients`.`deleteduserid` = 0)
                        AND (`patientbills`.`deleteduserid` = 0)
                        AND (`patientbills`.`Voided` = 0)
                        AND (`patientbills`.`locked` = 1)
                        AND (`patientbills`.`InvoiceType` NOT IN (4 , 5))
                        AND (`patientbillpayments`.`deleteduserid` = 0)
                        AND (`patientchargedetail`.`PatientBillPaymentId` = 0)
                        AND (`patientbillpayments`.`refund` = 0)
                        AND (`patientbillpayments`.`amount` <> 0)
                        AND (IFNULL(LCASE(`paymenttypes`.`label`), '') <> 'write-off')
                        AND (IFNULL(LCASE(`paymentmethods`.`label`), '') <> 'write-off')
                        AND (IFNULL(`patientchargedetail`.`Traded`, 0) = 0)
                        AND (IFNULL(`patientchargedetail`.`RefundTrade`, 0) = 0)
                        AND (patientbills.LastModified > ?LastGenerated OR 
                             paymentmethods.LastModified > ?LastGenerated)
                    );",
                // 8:  Pat. Pay. Ref. - Line per refund - Full Date of Refunds, PatientChargeDetailID (Full Refund = full ChargeDetail amount, Partial Refund = refund item(s))
                @"SELECT 
                    8 AS `RowType`,
                    `patients`.`patientid` AS `PatientId`,
                    `patientbills`.`patientbillid` AS `PatientBillId`,
                    `patientbills`.`InvoiceType` AS `InvoiceType`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    `patientchargedetail`.`ProcCode` AS `ProcCode`,
                    IF((CAST(`patientchargedetail`.`StartDate` AS DATE) <= '1900-01-01'),
                        `patientbills`.`billdate`,
                        `patientchargedetail`.`StartDate`) AS `StartDate`,
                    `patientchargedetail`.`Received` AS `Received`,
                    `patientchargedetail`.`ReceivedDate` AS `ReceivedDate`,
                    0 AS `Charge`,
                    IFNULL(SUM(`refunditem`.`Taxamount`), 0) AS `TaxAmount`,
                    IFNULL(SUM(`refunditem`.`Totaldiscount`), 0) AS `CosmeticDiscounts`,
                    0 AS `CosmeticWriteOffs`,
                    0 AS `InsuranceDiscounts`,
                    0 AS `InsuranceAdjustments`,
                    0 AS `InsuranceWriteOffs`,
                    `patientbillpayments`.`patientbillpaymentid` AS `PatientBillPaymentId`,
                    `patientbillpayments`.`createddate` AS `PaymentCreatedDate`,
                    `patientbillpayments`.`paymentdate` AS `PaymentDate`,
                    0 AS `Payments`,
                    '' AS `PaymentMethod`,
                    `patientbillpaymentdetail`.`Payment` AS `Refunds`,
                    `patientbillpayments`.`RefundCreditAmount` AS `RefundCreditAmount`,
                    IF((`paymentmethods`.`label` = 'Credit'),
                        `patientbillpaymentdetail`.`Payment`,
                        0) AS `RefundAsCredit`,
                    0 AS `RefundAsCreditUsed`
                FROM
                    ((((((`patientbillpaymentdetail`
                    JOIN `patientbillpayments` ON ((`patientbillpayments`.`patientbillpaymentid` = `patientbillpaymentdetail`.`patientbillpaymentid`)))
                    JOIN `patientbills` ON ((`patientbills`.`patientbillid` = `patientbillpayments`.`patientbillid`)))
                    JOIN `patients` ON ((`patients`.`patientid` = `patientbills`.`patientid`)))
                    JOIN `patientchargedetail` ON ((`patientchargedetail`.`Patientchargedetailid` = `patientbillpaymentdetail`.`patientchargedetailid`)))
                    LEFT JOIN `patientchargedetail` `refunditem` ON (((`refunditem`.`PatientBillPaymentIdDetail` = `patientchargedetail`.`Patientchargedetailid`)
                        AND (`refunditem`.`PatientBillPaymentId` = `patientbillpayments`.`patientbillpaymentid`))))
                    LEFT JOIN `paymentmethods` ON ((`paymentmethods`.`paymentmethodid` = `patientbillpayments`.`paymentmethodid`)))
                WHERE
                    ((0 = 0)
                        AND (`patientbillpayments`.`refund` = 1)
                        AND (`patientbillpayments`.`deleteduserid` = 0)
                        AND (`patientbills`.`deleteduserid` = 0)
                        AND (`patientbills`.`Voided` = 0)
                        AND (`patientbills`.`locked` = 1)
                        AND (`patients`.`deleteduserid` = 0)
                        AND (IFNULL(`patientchargedetail`.`Traded`, 0) = 0)
                        AND (IFNULL(`patientchargedetail`.`RefundTrade`, 0) = 0)
                        AND (patientbills.LastModified > ?LastGenerated OR 
                             paymentmethods.LastModified > ?LastGenerated)
                    )
                GROUP BY `patientchargedetail`.`Patientchargedetailid` , `patientbillpayments`.`patientbillpaymentid`;",

                // 9: Insurance - Insurance Discounts
                @"SELECT 
                    9 AS `RowType`,
                    `patients`.`patientid` AS `PatientId`,
                    `patientbills`.`patientbillid` AS `PatientBillId`,
                    `patientbills`.`InvoiceType` AS `InvoiceType`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    `patientchargedetail`.`ProcCode` AS `ProcCode`,
                    IF((CAST(`patientchargedetail`.`StartDate` AS DATE) <= '1900-01-01'),
                        `patientbills`.`billdate`,
                        `patientchargedetail`.`StartDate`) AS `StartDate`,
                    `patientchargedetail`.`Received` AS `Received`,
                    `patientchargedetail`.`ReceivedDate` AS `ReceivedDate`,
                    0 AS `Charge`,
                    0 AS `TaxAmount`,
                    0 AS `CosmeticDiscounts`,
                    0 AS `CosmeticWriteOffs`,
                    `patientbillpaymentdetail`.`Discount` AS `InsuranceDiscounts`,
                    0 AS `InsuranceAdjustments`,
                    0 AS `InsuranceWriteOffs`,
                    `patientbillpayments`.`patientbillpaymentid` AS `PatientBillPaymentId`,
                    `patientbillpayments`.`createddate` AS `PaymentCreatedDate`,
                    `patientbillpayments`.`paymentdate` AS `PaymentDate`,
                    0 AS `Payments`,
                    '' AS `PaymentMethod`,
                    0 AS `Refunds`,
                    0 AS `RefundCreditAmount`,
                    0 AS `RefundAsCredit`,
                    0 AS `RefundAsCreditUsed`
                FROM
                    ((((`patients`
                    JOIN `patientbills` ON ((`patients`.`patientid` = `patientbills`.`patientid`)))
                    JOIN `patientchargedetail` ON (((`patientbills`.`patientbillid` = `patientchargedetail`.`Patientbillquoteid`)
                        AND (`patientchargedetail`.`Billquoteflag` = 0))))
                    JOIN `patientbillpaymentdetail` ON ((`patientchargedetail`.`Patientchargedetailid` = `patientbillpaymentdetail`.`patientchargedetailid`)))
                    JOIN `patientbillpayments` ON ((`patientbillpaymentdetail`.`patientbillpaymentid` = `patientbillpayments`.`patientbillpaymentid`)))
                WHERE
                    ((0 = 0)
                        AND (`patients`.`deleteduserid` = 0)
                        AND (`patientbills`.`deleteduserid` = 0)
                        AND (`patientbills`.`Voided` = 0)
                        AND (`patientbills`.`locked` = 1)
                        AND (`patientbills`.`InvoiceType` IN (4 , 5))
                        AND (`patientchargedetail`.`PatientBillPaymentId` = 0)
                        AND (IFNULL(`patientchargedetail`.`Traded`, 0) = 0)
                        AND (IFNULL(`patientchargedetail`.`RefundTrade`, 0) = 0)
                        AND (`patientbillpayments`.`InsurancePayment` = 1)
                        AND (`patientbillpayments`.`deleteduserid` = 0)
                        AND (`patientbillpayments`.`refund` = 0)
                        AND (`patientbillpaymentdetail`.`Discount` = (SELECT 
                            IFNULL(MAX(`maxdiscount`.`Discount`), 0)
                        FROM
                            `patientbillpaymentdetail` `maxdiscount`
                        WHERE
                            (`maxdiscount`.`patientchargedetailid` = `patientbillpaymentdetail`.`patientchargedetailid`)))
                        AND patientbills.LastModified > ?LastGenerated
                    )
                GROUP BY `patientchargedetail`.`Patientchargedetailid`;",

                // 10: Credit used - Applied Credit on each item: Date of Credit Application, PatientChargeDetailID, Credit Amount - FULL OR PARTIAL
                @"SELECT 
                    10 AS `RowType`,
                    `patients`.`patientid` AS `PatientId`,
                    `patientbills`.`patientbillid` AS `PatientBillId`,
                    `patientbills`.`InvoiceType` AS `InvoiceType`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    `patientchargedetail`.`ProcCode` AS `ProcCode`,
                    IF((CAST(`patientchargedetail`.`StartDate` AS DATE) <= '1900-01-01'),
                        `patientbills`.`billdate`,
                        `patientchargedetail`.`StartDate`) AS `StartDate`,
                    `patientchargedetail`.`Received` AS `Received`,
                    `patientchargedetail`.`ReceivedDate` AS `ReceivedDate`,
                    0 AS `Charge`,
                    0 AS `TaxAmount`,
                    0 AS `CosmeticDiscounts`,
                    0 AS `CosmeticWriteOffs`,
                    0 AS `InsuranceDiscounts`,
                    0 AS `InsuranceAdjustments`,
                    0 AS `InsuranceWriteOffs`,
                    `patientbillpayments`.`patientbillpaymentid` AS `PatientBillPaymentId`,
                    `patientbillpayments`.`createddate` AS `PaymentCreatedDate`,
                    `patientbillpayments`.`paymentdate` AS `PaymentDate`,
                    0 AS `Payments`,
                    '' AS `PaymentMethod`,
                    0 AS `Refunds`,
                    0 AS `RefundCreditAmount`,
                    0 AS `RefundAsCredit`,
                    (ROUND(((IFNULL(SUM(`refunddetail`.`Payment`), 0) / (SELECT 
                                    IFNULL(SUM(`patientbillpayments`.`amount`), 0)
                                FROM
                                    (`patientbillpayments`
                                    JOIN `paymentmethods` ON (((`paymentmethods`.`paymentmethodid` = `patientbillpayments`.`paymentmethodid`)
                                        AND (`paymentmethods`.`label` = 'Credit'))))
                                WHERE
                                    ((`patientbillpayments`.`patientbillid` = `patientbills`.`patientbillid`)
                                        AND (`patientbillpayments`.`refund` = 1)
                                        AND (`patientbillpayments`.`deleteduserid` = 0)))) * `patientcreditdetail`.`Amount`),
                            2) * -(1)) AS `RefundAsCreditUsed`
                FROM
                    ((((((((`patientcreditdetail`
                    JOIN `patientbillpayments` ON (((`patientbillpayments`.`patientbillpaymentid` = `patientcreditdetail`.`PatientBillPaymentId`)
                        AND (`patientbillpayments`.`refund` = 0)
                        AND (`patientbillpayments`.`deleteduserid` = 0))))
                    JOIN `paymentmethods` ON (((`paymentmethods`.`paymentmethodid` = `patientbillpayments`.`paymentmethodid`)
                        AND (`paymentmethods`.`label` = 'Credit'))))
                    JOIN `patientbills` ON (((`patientbills`.`patientbillid` = `patientcreditdetail`.`PatientBillId`)
                        AND (`patientbills`.`deleteduserid` = 0)
                        AND (`patientbills`.`Voided` = 0)
                        AND (`patientbills`.`locked` = 1))))
                    JOIN `patients` ON (((`patients`.`patientid` = `patientbills`.`patientid`)
                        AND (`patients`.`deleteduserid` = 0))))
                    JOIN `patientchargedetail` ON (((`patientchargedetail`.`Patientbillquoteid` = `patientbills`.`patientbillid`)
                        AND (`patientchargedetail`.`Billquoteflag` = 0)
                        AND (`patientchargedetail`.`PatientBillPaymentId` = 0))))
                    JOIN `patientbillpayments` `refund` ON (((`refund`.`patientbillid` = `patientbills`.`patientbillid`)
                        AND (`refund`.`refund` = 1)
                        AND (`refund`.`deleteduserid` = 0))))
                    JOIN `paymentmethods` `refundmethod` ON (((`refundmethod`.`paymentmethodid` = `refund`.`paymentmethodid`)
                        AND (`refundmethod`.`label` = 'Credit'))))
                    JOIN `patientbillpaymentdetail` `refunddetail` ON (((`refunddetail`.`patientbillpaymentid` = `refund`.`patientbillpaymentid`)
                        AND (`refunddetail`.`patientchargedetailid` = `patientchargedetail`.`Patientchargedetailid`))))
                WHERE
                    ((0 = 0)
                        AND (`patientcreditdetail`.`DeletedUserId` = 0)
                        AND patientbills.LastModified > ?LastGenerated 
                    )
                GROUP BY `patientbillpayments`.`patientbillpaymentid` , `patientchargedetail`.`Patientchargedetailid`;"
            };


            // AppendLine places the chosen SELECT straight after the column list, forming one
            // INSERT ... SELECT. Two of the choices split a bill-level payment across its charge
            // details. RowType 2 divides each detail's net (Totalprice - Totaldiscount +
            // Taxamount) by the bill's net total, multiplies by the write-off amount and rounds to
            // 2 places, so a 95 detail on a 190 bill with a 40 write-off gives 20.00. RowType 7
            // does the same without rounding. When the bill's net total is 0, it instead divides
            // the payment evenly by the count of qualifying details, so 30 over 3 details gives 10
            // each.
            strSQL.AppendLine(SQL_SECTION[nIndexSegment]);

            // dtLastGenerated is bound as a parameter rather than formatted into the SQL text.
            // Every query requires patientbills.LastModified to be strictly later than it, so a
            // bill modified exactly at the cutoff is skipped. In RowTypes 6, 7 and 8 a row also
            // qualifies when the payment method's LastModified is past the cutoff, even if the
            // bill is older. Because those methods are LEFT JOINed, a payment with no method row
            // can qualify only through the bill's timestamp, since a comparison with NULL never
            // matches.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?practiceid", Client.LoggedPracticeId },
                { "?LastGenerated", dtLastGenerated }
            };

            // nCommandTimeout is passed along with the SQL text and parameters for this single
            // statement. The grouped queries decide how many rows land. RowType 4 gives one row
            // per payment and charge detail, summing units times amount over adjustments where
            // both are positive, so 2 units of 15 plus 1 of 10 gives 40. RowType 8 gives one row
            // per charge detail and refund payment, with RefundAsCredit equal to the refunded
            // payment only when the method label is 'Credit', else 0. RowType 9 gives one row per
            // charge detail, drawn from insurance payment details whose Discount equals that
            // charge detail's largest Discount.
            Client.Execute(strSQL.ToString(), parameters, nCommandTimeout);
            // Index 9 is the last entry of the ten-element array and produces RowType 10, so
            // recording happens on the call that writes the final row type. RowType 10 spreads
            // each credit application over charge details. It takes the detail's credit-method
            // refunds, divides by the bill's total credit-method refunds, multiplies by the credit
            // Amount, rounds to 2 places and negates the result. For example, 30 of 60 refunded
            // with a credit of 50 gives -25.00.
            if (nIndexSegment == 9)
            {
                // Reached only after the segment-9 insert has returned without throwing. No
                // transaction is opened in this method, so if this call fails, the rows inserted
                // by that segment and the earlier ones stay in place.
                Client.ChargesPaymentsAdjustmentsReportLastGenerated.Update(dtStarted, strLastCheckVal);
            }
        }



    }
}
