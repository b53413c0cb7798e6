DROP TABLE IF EXISTS tmp_commissions;
CREATE TABLE tmp_commissions (
    CommissionType VARCHAR(20) NOT NULL DEFAULT '',
    UserId INT NOT NULL DEFAULT 0,
    UserCommissionId INT NOT NULL DEFAULT 0,
    PatientBillId INT NOT NULL DEFAULT 0,
    BillDate DATETIME NULL,
    InvoiceType INT NOT NULL DEFAULT 0,
    IncomeFacilityId INT NOT NULL DEFAULT 0,
    Item VARCHAR(255) NOT NULL DEFAULT '',
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
    Calc INT NOT NULL DEFAULT 0,
    Percent DECIMAL(7,3) NOT NULL DEFAULT 0,
    Flat DECIMAL(12,2) NOT NULL DEFAULT 0,
    Commission DECIMAL(12,2) NOT NULL DEFAULT 0
);

INSERT INTO tmp_commissions (CommissionType, UserId, UserCommissionId, PatientBillId, BillDate, InvoiceType, IncomeFacilityId, Item, Amount, Calc, Percent, Flat)
SELECT 'Seller', PatientChargeDetail.SellerUserId, UserCommissions.UserCommissionId, PatientBills.PatientBillId, PatientBills.BillDate, PatientBills.InvoiceType,
    PatientChargeDetail.IncomeFacilityId, IFNULL(PatientChargeDetail.Description, ''),
    IF(UserCommissions.`From` = 2, PatientChargeDetail.TotalPrice, PatientChargeDetail.TotalAmount), UserCommissions.Calc, UserCommissions.Percent, UserCommissions.Flat
FROM PatientChargeDetail
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
    INNER JOIN UserCommissions ON (UserCommissions.UserId = PatientChargeDetail.SellerUserId)
    INNER JOIN SystemList ON (SystemList.SystemListId = UserCommissions.CommissionTypeId AND SystemList.SystemListGroupId = 9 AND SystemList.Systemlistlabel = 'Seller')
WHERE 1=1
    AND PatientBills.BillDate BETWEEN '2014-01-01' AND '2015-12-31'
    AND PatientBills.Locked = 1 AND PatientBills.Voided = 0 AND PatientBills.DeletedUserId = 0 AND PatientChargeDetail.PatientBillPaymentId = 0
    AND UserCommissions.Deleted = 0 AND UserCommissions.Disabled = 0
    AND DATE(PatientBills.BillDate) >= DATE(UserCommissions.DateStart) AND (UserCommissions.HasDateEnd = 0 OR DATE(PatientBills.BillDate) <= DATE(UserCommissions.DateEnd))
    AND (UserCommissions.AllInvoiceTypes = 1 OR PatientBills.InvoiceType IN (SELECT InvoiceTypeId FROM UserCommissionInvoiceTypes WHERE UserCommissionInvoiceTypes.UserCommissionId = UserCommissions.UserCommissionId))
    AND (UserCommissions.AllFacilities = 1 OR PatientChargeDetail.IncomeFacilityId IN (SELECT FacilityId FROM UserCommissionFacilities WHERE UserCommissionFacilities.UserCommissionId = UserCommissions.UserCommissionId))
    AND ((PatientChargeDetail.ChargeTypeId = ?Procedures AND (UserCommissions.AllProcedures = 1 OR PatientChargeDetail.ProcedureProductId IN (SELECT ProcedureId FROM UserCommissionProcedures WHERE UserCommissionProcedures.UserCommissionId = UserCommissions.UserCommissionId)))
        OR (PatientChargeDetail.ChargeTypeId = ?Products AND (UserCommissions.AllProducts = 1 OR PatientChargeDetail.ProcedureProductId IN (SELECT ProductId FROM UserCommissionProducts WHERE UserCommissionProducts.UserCommissionId = UserCommissions.UserCommissionId))));

INSERT INTO tmp_commissions (CommissionType, UserId, UserCommissionId, PatientBillId, BillDate, InvoiceType, IncomeFacilityId, Item, Amount, Calc, Percent, Flat)
SELECT 'Provider', PatientChargeDetail.IncomeUserId, UserCommissions.UserCommissionId, PatientBills.PatientBillId, PatientBills.BillDate, PatientBills.InvoiceType,
    PatientChargeDetail.IncomeFacilityId, IFNULL(PatientChargeDetail.Description, ''),
    IF(UserCommissions.`From` = 2, PatientChargeDetail.TotalPrice, PatientChargeDetail.TotalAmount), UserCommissions.Calc, UserCommissions.Percent, UserCommissions.Flat
FROM PatientChargeDetail
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
    INNER JOIN UserCommissions ON (UserCommissions.UserId = PatientChargeDetail.IncomeUserId)
    INNER JOIN SystemList ON (SystemList.SystemListId = UserCommissions.CommissionTypeId AND SystemList.SystemListGroupId = 9 AND SystemList.Systemlistlabel = 'Provider')
WHERE 2=2
    AND PatientBills.BillDate BETWEEN '2014-01-01' AND '2015-12-31'
    AND PatientBills.Locked = 1 AND PatientBills.Voided = 0 AND PatientBills.DeletedUserId = 0 AND PatientChargeDetail.PatientBillPaymentId = 0
    AND UserCommissions.Deleted = 0 AND UserCommissions.Disabled = 0
    AND DATE(PatientBills.BillDate) >= DATE(UserCommissions.DateStart) AND (UserCommissions.HasDateEnd = 0 OR DATE(PatientBills.BillDate) <= DATE(UserCommissions.DateEnd))
    AND (UserCommissions.AllInvoiceTypes = 1 OR PatientBills.InvoiceType IN (SELECT InvoiceTypeId FROM UserCommissionInvoiceTypes WHERE UserCommissionInvoiceTypes.UserCommissionId = UserCommissions.UserCommissionId))
    AND (UserCommissions.AllFacilities = 1 OR PatientChargeDetail.IncomeFacilityId IN (SELECT FacilityId FROM UserCommissionFacilities WHERE UserCommissionFacilities.UserCommissionId = UserCommissions.UserCommissionId))
    AND ((PatientChargeDetail.ChargeTypeId = ?Procedures AND (UserCommissions.AllProcedures = 1 OR PatientChargeDetail.ProcedureProductId IN (SELECT ProcedureId FROM UserCommissionProcedures WHERE UserCommissionProcedures.UserCommissionId = UserCommissions.UserCommissionId)))
        OR (PatientChargeDetail.ChargeTypeId = ?Products AND (UserCommissions.AllProducts = 1 OR PatientChargeDetail.ProcedureProductId IN (SELECT ProductId FROM UserCommissionProducts WHERE UserCommissionProducts.UserCommissionId = UserCommissions.UserCommissionId))));

UPDATE tmp_commissions
    INNER JOIN (SELECT UserCommissionId, SUM(Amount) AS Total FROM tmp_commissions GROUP BY UserCommissionId) AS Totals ON (Totals.UserCommissionId = tmp_commissions.UserCommissionId)
    INNER JOIN UserCommissionSliding ON (UserCommissionSliding.UserCommissionId = tmp_commissions.UserCommissionId AND Totals.Total >= UserCommissionSliding.SlidingStart AND Totals.Total < UserCommissionSliding.SlidingEnd)
SET tmp_commissions.Percent = UserCommissionSliding.Percent
WHERE tmp_commissions.Calc = 2;

UPDATE tmp_commissions SET Commission = IF(Calc = 3, Flat, ROUND(Amount * Percent / 100, 2));

INSERT INTO tmp_commissions (CommissionType, UserId, PatientBillId, BillDate, InvoiceType, IncomeFacilityId, Item, Amount, Percent, Commission)
SELECT 'Tip', Providers.UserId, PatientBills.PatientBillId, PatientBills.BillDate, PatientBills.InvoiceType, PatientBills.IncomeFacilityId,
    CONCAT('Gratuity, ', PatientBills.BillName), PatientBillPaymentGratuity.Amount, 100, PatientBillPaymentGratuity.Amount
FROM PatientBillPaymentGratuity
    INNER JOIN PatientBillPayments ON (PatientBillPayments.PatientBillPaymentId = PatientBillPaymentGratuity.PatientBillPaymentId)
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientBillPayments.PatientBillId)
    INNER JOIN Providers ON (Providers.ProviderId = PatientBillPaymentGratuity.ProviderId)
WHERE 5=5
    AND PatientBills.BillDate BETWEEN '2014-01-01' AND '2015-12-31'
    AND PatientBillPayments.DeletedUserId = 0 AND PatientBills.DeletedUserId = 0;

SELECT
    IF(tmp_commissions.UserId = 0, '', IF(CONCAT(Users.FirstName, ' ', Users.LastName) != ' ', CONCAT(Users.FirstName, ' ', Users.LastName), Users.UserName)) AS UserName,
    tmp_commissions.CommissionType, tmp_commissions.PatientBillId, DATE(tmp_commissions.BillDate) AS BillDate, tmp_commissions.Item,
    tmp_commissions.Amount, tmp_commissions.Percent, tmp_commissions.Commission
FROM tmp_commissions
    LEFT JOIN Users ON (Users.UserId = tmp_commissions.UserId)
WHERE 4=4
ORDER BY UserName, tmp_commissions.CommissionType, tmp_commissions.PatientBillId
