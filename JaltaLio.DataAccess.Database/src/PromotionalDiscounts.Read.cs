/*
 * Promotional discounts are stored here, along with the link rows that limit each one to certain
 * invoice types, facilities, procedures, products, vendors, manufacturers and product categories,
 * and they are matched against quote or bill lines to become patient discounts. Insert, Update and
 * DeleteItems write the discount and its link tables, then refresh the named cached data sets. The
 * read path starts from a quote or bill, or from a sales package. GetAllToApplyToPatient gathers
 * the candidate discount ids for the patient and date, and GetToApplyToItem filters them for each
 * item. AddQuoteInvoicePromotionalDiscounts then turns the matches into patient discounts and
 * lowers each charge detail's total.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
/// <summary>
/// Every lookup between methods goes through Client.PromotionalDiscounts rather than this, so
/// private helpers are reached through the client's instance. No field of this class holds state.
/// </summary>
public class PromotionalDiscounts : DataAccessObject, IPromotionalDiscounts, IDataAccessObject, IDataAccessCacheObject
{
/// <summary>
/// Returns the cached data set registered under "PromotionalDiscounts". This is the same name that
/// the write methods pass to DataSetCaching.Update after each change.
/// </summary>
public DataSet Get()
{
return Client.GetDataSetByName("PromotionalDiscounts");
}

/// <summary>
/// Lists discount ids whose date window contains dtDate, comparing whole days with inclusive
/// bounds. A null StartDate or EndDate leaves that side open. With bExcludeMembership set,
/// discounts flagged MembershipOnly are dropped, because those reach a patient only through
/// GetFromActivePatientMembershipPlans.
/// </summary>
private List<int> GetActive(DateTime dtDate, bool bExcludeMembership)
{
var strSQL = @"SELECT Id FROM PromotionalDiscounts WHERE DATE(?Date) BETWEEN DATE(IFNULL(StartDate, '0000-00-00')) AND DATE(IFNULL(EndDate, '9999-12-31'))";
if(bExcludeMembership)
strSQL += @" AND MembershipOnly = 0";
// Only the date part is sent, so a time of day on dtDate never moves the match to a neighbouring
// day.
var parameters = new Dictionary<string, object>() { { "?Date", dtDate.Date } };
return Client.GetList<int>(strSQL, parameters);
}

//Just return the table need to be process by the apply promotional discounts to patient method
public DataTable GetFromActivePatientMembershipPlans(int nPatientId, DateTime dtDate)
{
// Joins each discount to the patient's membership plans through the plan's charge detail on a bill
// (BillquoteFlag 0) and that bill's PatientId. It keeps plans that are active, not cancelled and
// whose dates contain dtDate, and discounts whose own window contains dtDate. The ORDER BY puts
// the earliest plan first, so a later first-match search links a discount to that plan.
var strSQL = @"SELECT 
                                    PromDisc.Id AS PromDiscId, 
                                    PtMemPlan.Id AS PtMemPlanId 
                                FROM 
                                    PromotionalDiscounts AS PromDisc 
                                    INNER JOIN MembershipPlanPromotionalDiscount AS MemPlanPromDisc ON(MemPlanPromDisc.PromotionalDiscountId = PromDisc.Id) 
                                    INNER JOIN MembershipPlans AS MemPlan ON(MemPlan.Id = MemPlanPromDisc.MembershipPlanId) 
                                    INNER JOIN PatientMembershipPlans AS PtMemPlan ON(PtMemPlan.MembershipPlanId = MemPlan.Id) 
                                    INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PtMemPlan.PatientChargeDetailId AND Pcd.BillquoteFlag = ?BillFlag) 
                                    INNER JOIN PatientBills AS PtBill ON(PtBill.PatientBillId = Pcd.PatientBillQuoteId) 
                                WHERE 
                                    PtBill.PatientId = ?PatientId 
                                    AND DATE(?Date) BETWEEN DATE(PtMemPlan.StartDate) AND DATE(PtMemPlan.EndDate) 
                                    AND PtMemPlan.Active = 1 
                                    AND PtMemPlan.Cancelled = 0 
                                    AND DATE(?Date) BETWEEN DATE(IFNULL(PromDisc.StartDate, '0000-00-00')) AND DATE(IFNULL(PromDisc.EndDate, '9999-12-31')) 
                                ORDER BY 
                                    PtMemPlan.StartDate, PtMemPlan.EndDate, PtMemPlan.Id, PromDisc.Id 
                                ";

// The query still runs when memberships are off, so callers always get a table with the PromDiscId
// and PtMemPlanId columns, just with no rows. The query text has a single WHERE, so the Replace
// touches only that clause.
if(!Client.Practices.IsMembershipsEnabled())
{ //Tricky if membership plans its not enable no need to execute the query, just cheat with where 1 = 2
strSQL = strSQL.Replace("WHERE", @"WHERE 1 = 2 AND ");
}

var parameters = new Dictionary<string, object>() { { "?BillFlag", 0 }, { "?PatientId", nPatientId }, { "?Date", dtDate.Date } };

return Client.GetDataTable(strSQL, parameters);
}

/// <summary>
/// Builds a two-table data set. "Result" is one row whose AllPromotionalDiscountsIds is a
/// comma-and-space joined id list: membership plan ids first, then active non-membership ids.
/// "PromDiscsFromPatMembershipPlans" is the raw plan table. Callers treat an empty id string as
/// "nothing to apply" and skip their item queries.
/// </summary>
private DataSet GetAllToApplyToPatient(int nPatientId, DateTime dtDate)
{
var ds = new DataSet();
var strAllPromDiscIdsSep = "";

//Get all promotional discounts ids from the active membership plans of the patient
var dtPromDiscFromPtMemPlans = Client.PromotionalDiscounts.GetFromActivePatientMembershipPlans(nPatientId, dtDate);

//Get ids of all the active promotional discounts
var lstAllActivePtDiscIds = Client.PromotionalDiscounts.GetActive(dtDate, true);

//Build the promotional discounts separated by comma ids that need to apply on the patient quote or bill
if(dtPromDiscFromPtMemPlans.Rows.Count > 0 || lstAllActivePtDiscIds.Count > 0)
{
// An id can be added twice, for example plan rows giving 4 and active ids 4, 9 produce "4, 4, 9".
// This is harmless because the string is only used inside an IN list.
foreach(DataRow row in dtPromDiscFromPtMemPlans.Rows)
{
if(strAllPromDiscIdsSep != "")
strAllPromDiscIdsSep += ", ";

strAllPromDiscIdsSep += Convert.ToString(row["PromDiscId"]);
}

foreach(var nPtDiscId in lstAllActivePtDiscIds)
{
if(strAllPromDiscIdsSep != "")
strAllPromDiscIdsSep += ", ";

strAllPromDiscIdsSep += nPtDiscId.ToString();
}

lstAllActivePtDiscIds.Clear();
lstAllActivePtDiscIds = null;
}
//EOB - Build the promotional discounts separated by comma ids that need to apply on the patient quote or bill

//Add the Result table
var oResult = new { AllPromotionalDiscountsIds = strAllPromDiscIdsSep };
// The Result table is added even when no ids were found, so callers can always read
// Tables["Result"].Rows[0].
ds.AddDataTables(oResult.ToDataRow(), "Result");

//Add the PromDiscsFromPatMembershipPlans table
ds.AddDataTables(dtPromDiscFromPtMemPlans, "PromDiscsFromPatMembershipPlans");

return ds;
}

/// <summary>
/// Inserts the discount row, treats the value returned by Client.Execute as the new discount id,
/// and writes link rows for each category whose All flag is false. A category whose All flag is
/// true gets no link rows, and its list argument is never read. The new id is returned.
/// </summary>
public int Insert(DateTime? dtStartDate, DateTime? dtEndDate, string strName, int nReasonDiscountId, bool bMembershipOnly, int nType, double dblPercent, double dblFlat, double dblFlatEach, string strNotes, bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts, bool bAllVendors, bool bAllManufacturers, bool bAllProductCategories, List<int> lstPromDsctInvoiceTypes, List<int> lstPromDsctFacilitys, List<int> lstPromDsctProcedures, List<int> lstPromDsctProducts, List<int> lstPromDsctVendors, List<int> lstPromDsctManufacturers, List<int> lstPromDsctProductCategories)
{
string strSQL = @"INSERT INTO promotionaldiscounts (startdate, enddate, name, reasondiscountid, membershiponly, type, percent, flat, flateach, notes, allinvoicetypes, allfacilities, allprocedures, allproducts, allvendors, allmanufacturers, AllProductCategories) 
                                    VALUES (?startdate, ?enddate, ?name, ?reasondiscountid, ?membershiponly, ?type, ?percent, ?flat, ?flateach, ?notes, ?allinvoicetypes, ?allfacilities, ?allprocedures, ?allproducts, ?allvendors, ?allmanufacturers, ?AllProductCategories);";

var parameters = new Dictionary<string, object>() { { "?startdate", dtStartDate }, { "?enddate", dtEndDate }, { "?name", strName }, { "?reasondiscountid", nReasonDiscountId }, { "?membershiponly", bMembershipOnly }, { "?type", nType }, { "?percent", dblPercent }, { "?flat", dblFlat }, { "?flateach", dblFlatEach }, { "?notes", strNotes }, { "?allinvoicetypes", bAllInvoiceTypes }, { "?allfacilities", bAllFacilities }, { "?allprocedures", bAllProcedures }, { "?allproducts", bAllProducts }, { "?allvendors", bAllVendors }, { "?allmanufacturers", bAllManufacturers }, { "?AllProductCategories", bAllProductCategories } };

var nPromotionalDiscountId = Client.Execute(strSQL, parameters);

// The discount cache is refreshed right after the main row is written, before any link rows exist.
// CacheClient?.ClearCache is skipped when no cache client is set.
Client.DataSetCaching.Update("PromotionalDiscounts");
Client.CacheClient?.ClearCache("PromotionalDiscounts");

//Insert here promotional discounts invoice types

if(!bAllInvoiceTypes)
{
// One Insert call per id in the list, in list order. An empty list writes nothing but still
// refreshes the cache below.
foreach(var nInvoiceTypeId in lstPromDsctInvoiceTypes)
Client.PromotionalDiscountInvoiceTypes.Insert(nPromotionalDiscountId, nInvoiceTypeId);

Client.DataSetCaching.Update("PromotionalDiscountInvoiceTypes");
Client.CacheClient?.ClearCache("PromotionalDiscountInvoiceTypes");
}
//EOB - Insert here promotional discounts invoice types

//Insert here promotional discounts facilities
if(!bAllFacilities)
{
foreach(var nFacilityId in lstPromDsctFacilitys)
Client.PromotionalDiscountFacilities.Insert(nPromotionalDiscountId, nFacilityId);

Client.DataSetCaching.Update("PromotionalDiscountFacilities");
Client.CacheClient?.ClearCache("PromotionalDiscountFacilities");
}
//EOB - Insert here promotional discounts facilities

//Insert here promotional discounts procedures

if(!bAllProcedures)
{
foreach(var nProcedureId in lstPromDsctProcedures)
Client.PromotionalDiscountProcedures.Insert(nPromotionalDiscountId, nProcedureId);

Client.DataSetCaching.Update("PromotionalDiscountProcedures");
Client.CacheClient?.ClearCache("PromotionalDiscountProcedures");
}
//EOB - Insert here promotional discounts procedures

//Insert here promotional discounts products

if(!bAllProducts)
{
foreach(var nProductId in lstPromDsctProducts)
Client.PromotionalDiscountProducts.Insert(nPromotionalDiscountId, nProductId);

Client.DataSetCaching.Update("PromotionalDiscountProducts");
Client.CacheClient?.ClearCache("PromotionalDiscountProducts");
}
//EOB - Insert here promotional discounts products

//Insert here promotional discounts vendors

if(!bAllVendors)
{
foreach(var nVendorId in lstPromDsctVendors)
Client.PromotionalDiscountVendors.Insert(nPromotionalDiscountId, nVendorId);

Client.DataSetCaching.Update("PromotionalDiscountVendors");
Client.CacheClient?.ClearCache("PromotionalDiscountVendors");
}

//EOB - Insert here promotional discounts vendors

//Insert here promotional discounts manufacturers

if(!bAllManufacturers)
{
foreach(var nManufacturerId in lstPromDsctManufacturers)
Client.PromotionalDiscountManufacturers.Insert(nPromotionalDiscountId, nManufacturerId);

Client.DataSetCaching.Update("PromotionalDiscountManufacturers");
Client.CacheClient?.ClearCache("PromotionalDiscountManufacturers");
}
//EOB - Insert here promotional discounts manufacturers

//Insert here promotional discounts product categories

if(!bAllProductCategories)
{
foreach(var nProductCategoryId in lstPromDsctProductCategories)
Client.PromotionalDiscountProductCategories.Insert(nPromotionalDiscountId, nProductCategoryId);

Client.DataSetCaching.Update("PromotionalDiscountProductCategories");
Client.CacheClient?.ClearCache("PromotionalDiscountProductCategories");
}
//EOB - Insert here promotional discounts product categories

return nPromotionalDiscountId;
}

/// <summary>
/// Overwrites every column of the discount row, then calls DeleteItems to remove all its link rows,
/// and then re-inserts link rows only for categories whose All flag is false. The given lists
/// therefore replace the stored ones rather than merging with them. Switching a category to All
/// leaves it with no link rows.
/// </summary>
public void Update(int nPromotionalDiscountId, DateTime? dtStartDate, DateTime? dtEndDate, string strName, int nReasonDiscountId, bool bMembershipOnly, int nType, double dblPercent, double dblFlat, double dblFlatEach, string strNotes, bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts, bool bAllVendors, bool bAllManufacturers, bool bAllProductCategories, List<int> lstPromDsctInvoiceTypes, List<int> lstPromDsctFacilitys, List<int> lstPromDsctProcedures, List<int> lstPromDsctProducts, List<int> lstPromDsctVendors, List<int> lstPromDsctManufacturers, List<int> lstPromDsctProductCategories)
{
string strSQL = @"UPDATE promotionaldiscounts SET startdate=?startdate, enddate=?enddate, name=?name, reasondiscountid=?reasondiscountid, membershiponly=?membershiponly, type=?type, percent=?percent, flat=?flat, flateach=?flateach, notes=?notes, 
                                    allinvoicetypes=?allinvoicetypes, allfacilities=?allfacilities, allprocedures=?allprocedures, allproducts=?allproducts, allvendors=?allvendors, allmanufacturers=?allmanufacturers, AllProductCategories = ?AllProductCategories
                                        WHERE id = ?promotionaldiscountid;";

var parameters = new Dictionary<string, object>() { { "?startdate", dtStartDate }, { "?enddate", dtEndDate }, { "?name", strName }, { "?reasondiscountid", nReasonDiscountId }, { "?membershiponly", bMembershipOnly }, { "?type", nType }, { "?percent", dblPercent }, { "?flat", dblFlat }, { "?flateach", dblFlatEach }, { "?notes", strNotes }, { "?allinvoicetypes", bAllInvoiceTypes }, { "?allfacilities", bAllFacilities }, { "?allprocedures", bAllProcedures }, { "?allproducts", bAllProducts }, { "?allvendors", bAllVendors }, { "?allmanufacturers", bAllManufacturers }, { "?AllProductCategories", bAllProductCategories }, { "?promotionaldiscountid", nPromotionalDiscountId } };

Client.Execute(strSQL, parameters);

Client.DataSetCaching.Update("PromotionalDiscounts");
Client.CacheClient?.ClearCache("PromotionalDiscounts");

//Delete the items

DeleteItems(nPromotionalDiscountId);

//Insert here promotional discounts invoice types

if(!bAllInvoiceTypes)
{
foreach(var nInvoiceTypeId in lstPromDsctInvoiceTypes)
Client.PromotionalDiscountInvoiceTypes.Insert(nPromotionalDiscountId, nInvoiceTypeId);

Client.DataSetCaching.Update("PromotionalDiscountInvoiceTypes");
Client.CacheClient?.ClearCache("PromotionalDiscountInvoiceTypes");
}
//EOB - Insert here promotional discounts invoice types

//Insert here promotional discounts facilities

if(!bAllFacilities)
{
foreach(var nFacilityId in lstPromDsctFacilitys)
Client.PromotionalDiscountFacilities.Insert(nPromotionalDiscountId, nFacilityId);

Client.DataSetCaching.Update("PromotionalDiscountFacilities");
Client.CacheClient?.ClearCache("PromotionalDiscountFacilities");
}
//EOB - Insert here promotional discounts facilities

//Insert here promotional discounts procedures

if(!bAllProcedures)
{
foreach(var nProcedureId in lstPromDsctProcedures)
Client.PromotionalDiscountProcedures.Insert(nPromotionalDiscountId, nProcedureId);

Client.DataSetCaching.Update("PromotionalDiscountProcedures");
Client.CacheClient?.ClearCache("PromotionalDiscountProcedures");
}
//EOB - Insert here promotional discounts procedures

//Insert here promotional discounts products

if(!bAllProducts)
{
foreach(var nProductId in lstPromDsctProducts)
Client.PromotionalDiscountProducts.Insert(nPromotionalDiscountId, nProductId);

Client.DataSetCaching.Update("PromotionalDiscountProducts");
Client.CacheClient?.ClearCache("PromotionalDiscountProducts");
}
//EOB - Insert here promotional discounts products

//Insert here promotional discounts vendors

if(!bAllVendors)
{
foreach(var nVendorId in lstPromDsctVendors)
Client.PromotionalDiscountVendors.Insert(nPromotionalDiscountId, nVendorId);

Client.DataSetCaching.Update("PromotionalDiscountVendors");
Client.CacheClient?.ClearCache("PromotionalDiscountVendors");
}

//EOB - Insert here promotional discounts vendors

//Insert here promotional discounts manufacturers

if(!bAllManufacturers)
{
foreach(var nManufacturerId in lstPromDsctManufacturers)
Client.PromotionalDiscountManufacturers.Insert(nPromotionalDiscountId, nManufacturerId);

Client.DataSetCaching.Update("PromotionalDiscountManufacturers");
Client.CacheClient?.ClearCache("PromotionalDiscountManufacturers");
}
//EOB - Insert here promotional discounts manufacturers

//Insert here promotional discounts product categories

if(!bAllProductCategories)
{
foreach(var nProductCategoryId in lstPromDsctProductCategories)
Client.PromotionalDiscountProductCategories.Insert(nPromotionalDiscountId, nProductCategoryId);

Client.DataSetCaching.Update("PromotionalDiscountProductCategories");
Client.CacheClient?.ClearCache("PromotionalDiscountProductCategories");
}
//EOB - Insert here promotional discounts product categories
}

/// <summary>
/// Removes the discount's link rows from all seven link tables in one multi-statement call that
/// shares the single ?promotionaldiscountid parameter. The promotionaldiscounts row itself is kept.
/// </summary>
public void DeleteItems(int nPromotionalDiscountId)
{
string strSQL = @"DELETE FROM promotionaldiscountinvoicetypes WHERE promotionaldiscountid = ?promotionaldiscountid;
                          DELETE FROM promotionaldiscountfacilities WHERE promotionaldiscountid = ?promotionaldiscountid;
                          DELETE FROM promotionaldiscountprocedures WHERE promotionaldiscountid = ?promotionaldiscountid;
                          DELETE FROM promotionaldiscountproducts WHERE promotionaldiscountid = ?promotionaldiscountid;
                          DELETE FROM promotionaldiscountvendors WHERE promotionaldiscountid = ?promotionaldiscountid;
                          DELETE FROM promotionaldiscountmanufacturers WHERE promotionaldiscountid = ?promotionaldiscountid;
                          DELETE FROM PromotionalDiscountProductCategories WHERE promotionaldiscountid = ?promotionaldiscountid;
                        ";

var parameters = new Dictionary<string, object>() { { "?promotionaldiscountid", nPromotionalDiscountId } };

Client.Execute(strSQL, parameters);

// The link-table caches are refreshed too, since their rows were just deleted, also for the
// categories that Update then sets to All.
Client.DataSetCaching.Update("PromotionalDiscounts");
Client.CacheClient?.ClearCache("PromotionalDiscounts");
foreach (var strName in new[] { "PromotionalDiscountInvoiceTypes", "PromotionalDiscountFacilities", "PromotionalDiscountProcedures", "PromotionalDiscountProducts", "PromotionalDiscountVendors", "PromotionalDiscountManufacturers", "PromotionalDiscountProductCategories" })
{
Client.DataSetCaching.Update(strName);
Client.CacheClient?.ClearCache(strName);
}
}

/// <summary>
/// Returns the names of the discounts that a sales package would receive, joined by ", " in
/// first-seen order. Each discount id is counted once even when several package items match it. A
/// null or empty table, for example when nSalesPackageId is 0 or negative, gives an empty string.
/// </summary>
public string GetNamesToApplyFromSalesPackage(int nPatientId, int nSalesPackageId, DateTime dtDate, int nInvoiceType, int nPatientAppointmentId)
{
int nPromotionalDiscountId = 0;
var lstIds = new List<int>();
var strDisc = "";

var dtToApplyPromDiscs = Client.PromotionalDiscounts.GetToApplyFromSalesPackage(nPatientId, nSalesPackageId, dtDate, nInvoiceType, nPatientAppointmentId);

if(dtToApplyPromDiscs != null && dtToApplyPromDiscs.Rows.Count > 0)
{
foreach(DataRow row in dtToApplyPromDiscs.Rows)
{
nPromotionalDiscountId = Convert.ToInt32(row["PromotionalDiscountId"]);

// lstIds tracks ids already named, so a discount that matches three package items adds its name
// only once.
if(!lstIds.Contains(nPromotionalDiscountId))
{
lstIds.Add(nPromotionalDiscountId);

if(strDisc != "")
strDisc += ", ";

strDisc += Convert.ToString(row["PromotionalDiscountName"]);
}
}
}

return strDisc;
}

/// <summary>
/// Turns matching discounts into patient discount rows for the given charge details and lowers each
/// detail's total by the discounted amount. With bRemoveCurrentPromDisc it first clears existing
/// promotional discounts from those details. An empty list returns before any query runs.
/// </summary>
public void AddQuoteInvoicePromotionalDiscounts(int nBillQuoteFlag, int nPatientBillQuoteId, List<int> lstPatientChargeDetails, bool bRemoveCurrentPromDisc = false)
{
DataTable dtDiscsToApply = null;

try
{
if(lstPatientChargeDetails.Count <= 0)
return;

// Sorts the caller's list in place, so ids are handled in ascending order and the caller sees the
// list reordered.
lstPatientChargeDetails.Sort();

//Get all related data with promotional discounts that need to applied on the items from quote or invoice
dtDiscsToApply = Client.PromotionalDiscounts.GetQuoteInvoicePromotionalDiscountsToApplyToPatientChargeDetailsOrItems(nBillQuoteFlag, nPatientBillQuoteId, lstPatientChargeDetails);
//EOB - Get all related data with promotional discounts that need to applied on the items from quote or invoice

if(bRemoveCurrentPromDisc)
{ //If its true need to remove all the discounts
// Deleting is needed when there are old promotional discounts to remove or new ones to add. When
// neither holds, nothing changes and the method returns early.
if(Client.PatientDiscounts.HasPromotionalDiscount(nPatientBillQuoteId, nBillQuoteFlag) || dtDiscsToApply.Rows.Count > 0)
{ //No need to delete them it thre's no patients discounts that are not promotional discounts
foreach(var nPatientChargeDetailId in lstPatientChargeDetails)
Client.PatientChargeDetail.DeletePatientDiscountsPromotionalDiscounts(nPatientChargeDetailId);
}
else
{
return;
}
}

//Add here the new promotional discounts if needed
if(dtDiscsToApply.Rows.Count > 0)
{
var nPatientChargeDetailId = 0;
var nPatientChargeDetailQuantity = 0d;
var nPatientChargeDetailTotalPrice = 0d;
var nPatientMembershipPlanId = 0;
var nPromotionalDiscountId = 0;
var nPromotionalDiscountReasonDiscountId = 0;
var nPromotionalDiscountType = 0;
var nPromotionalDiscountPercent = 0d;
var nPromotionalDiscountFlat = 0d;
var nPromotionalDiscountFlatEach = 0d;
var nDiscountValue = 0d;
var nDiscountedValue = 0d;

// Each row pairs one charge detail with one matching discount, so a detail matched by two
// discounts gets two patient discounts applied one after the other.
foreach(DataRow row in dtDiscsToApply.Rows)
{
nPatientChargeDetailId = Convert.ToInt32(row["PatientChargeDetailId"]);
nPatientChargeDetailQuantity = Convert.ToDouble(row["PatientChargeDetailQuantity"]);
nPatientChargeDetailTotalPrice = Convert.ToDouble(row["PatientChargeDetailTotalPrice"]);
nPatientMembershipPlanId = Convert.ToInt32(row["PatientMembershipPlanId"]);
nPromotionalDiscountId = Convert.ToInt32(row["PromotionalDiscountId"]);
nPromotionalDiscountReasonDiscountId = Convert.ToInt32(row["PromotionalDiscountReasonDiscountId"]);
nPromotionalDiscountType = Convert.ToInt32(row["PromotionalDiscountType"]);
nPromotionalDiscountPercent = Convert.ToDouble(row["PromotionalDiscountPercent"]);
nPromotionalDiscountFlat = Convert.ToDouble(row["PromotionalDiscountFlat"]);
nPromotionalDiscountFlatEach = Convert.ToDouble(row["PromotionalDiscountFlatEach"]);
nDiscountValue = 0d;
nDiscountedValue = 0d;

//Determine the discount value
if(nPromotionalDiscountType == 0)
{ //Its a percentage based
nDiscountValue = nPromotionalDiscountPercent;
nDiscountedValue = nPatientChargeDetailTotalPrice * (nPromotionalDiscountPercent / 100);
}
else if(nPromotionalDiscountType == 1)
{ //Its a flat discount 
nDiscountValue = nPromotionalDiscountFlat;
nDiscountedValue = nPromotionalDiscountFlat;
}
else
{ //Its a flat discount for each item
nDiscountValue = nPromotionalDiscountFlatEach;
nDiscountedValue = nPatientChargeDetailQuantity * nPromotionalDiscountFlatEach;
}
//EOB - Determine the discount value

if(Client.PatientChargeDetail.GetTotalAmountById(nPatientChargeDetailId) - nDiscountedValue >= 0)
{
Client.PatientDiscounts.Insert(nPatientChargeDetailId, nPromotionalDiscountType, nDiscountValue, nPromotionalDiscountReasonDiscountId, "", false, nPatientMembershipPlanId, nPromotionalDiscountId, 0, 0, 0, 0, 0);
Client.PatientChargeDetail.UpdateAddDiscountById(nPatientChargeDetailId, nDiscountedValue);
}
}
}
}catch(Exception)
{
// The rethrow leaves the exception unchanged; the finally block exists so the working table is
// cleared and disposed on both success and failure.
throw;
}finally
{
if(dtDiscsToApply != null)
{
dtDiscsToApply.Clear();
dtDiscsToApply.Dispose();
dtDiscsToApply = null;
}
}
}

/// <summary>
/// Runs the per-item matching for every line of a sales package, using the facilities the patient's
/// bill or quote would get for that date and appointment. Package lines have no charge detail,
/// quantity or price yet, so those are passed as null. Returns null when the package id is not
/// positive, and a table with no columns when nothing matches.
/// </summary>
private DataTable GetToApplyFromSalesPackage(int nPatientId, int nSalesPackageId, DateTime dtDate, int nInvoiceType, int nPatientAppointmentId)
{
if(nSalesPackageId <= 0)
return null;

var dtToReturn = new DataTable();

//Getting all data
var dsAllPromDiscsToPatient = Client.PromotionalDiscounts.GetAllToApplyToPatient(nPatientId, dtDate);
// Row 0 always exists here because GetAllToApplyToPatient always adds one Result row.
var strAllPromDiscsIdsSep = Convert.ToString(dsAllPromDiscsToPatient.Tables["Result"].Rows[0]["AllPromotionalDiscountsIds"]);

if(strAllPromDiscsIdsSep != "")
{ //Don't need to execute the queries if there's no active discounts for the patient
var nChargeTypeId = 0;
var nProcedureProductId = 0;
var nItemIncomeFacilityId = 0;
int nQuoteInvoiceProviderId = -1;
int nQuoteInvoiceIncomeFacilityId = -1;
int nQuoteInvoiceProductFacilityId = -1;

// The provider id is filled by this call but is not passed to GetToApplyToItem; only the two
// facility ids are.
Client.PatientBills.GetPatientBillQuoteProviderAndFacility(nPatientId, dtDate, nPatientAppointmentId, out nQuoteInvoiceProviderId, out nQuoteInvoiceIncomeFacilityId, out nQuoteInvoiceProductFacilityId);

var dtSalesPackageDetails = Client.SalesPackageDetails.GetBySalesPackageId(nSalesPackageId);

foreach(DataRow rowDetail in dtSalesPackageDetails.Rows)
{
nChargeTypeId = Convert.ToInt32(rowDetail["ChargeTypeId"]);
nProcedureProductId = Convert.ToInt32(rowDetail["ProcedureProductId"]);
nItemIncomeFacilityId = Convert.ToInt32(rowDetail["IncomeFacilityId"]);

var dtToApply = Client.PromotionalDiscounts.GetToApplyToItem(null, nChargeTypeId, nProcedureProductId, nItemIncomeFacilityId, null, null, nInvoiceType, nQuoteInvoiceIncomeFacilityId, nQuoteInvoiceProductFacilityId, strAllPromDiscsIdsSep, dsAllPromDiscsToPatient.Tables["PromDiscsFromPatMembershipPlans"]);

if(dtToApply != null && dtToApply.Rows.Count > 0)
{
// The first non-empty result supplies the schema. GetToApplyToItem always builds the same columns,
// so later rows import cleanly.
if(dtToReturn.Columns.Count <= 0)
dtToReturn = dtToApply.Clone();

dtToApply.AsEnumerable().ToList().ForEach(row => dtToReturn.ImportRow(row));
}
}
}

dsAllPromDiscsToPatient.Clear();
dsAllPromDiscsToPatient.Dispose();
dsAllPromDiscsToPatient = null;

return dtToReturn;
}

/// <summary>
/// Previews the discounts for one item not yet saved. It wraps the item in a one-row table, runs
/// the item matching for the quote or bill, and returns a "PromotionalDiscounts" table of discount
/// rows plus a "Result" row with the summed amount. For example, price 100 with a 10 percent
/// discount and a 5 flat discount gives 15.
/// </summary>
public DataSet GetQuoteInvoicePromotionalDiscountsToApplyToItem(int nBillQuoteFlag, int nPatientBillQuoteId, int nChargeTypeId, int nProcedureProductId, int nIncomeFacilityId, double dQuantity, double dTotalPrice)
{
var dtPromDiscsToApply = new DataTable();
var nDiscountedValue = 0d;

dtPromDiscsToApply.Columns.AddRange(new DataColumn[] { new DataColumn("DiscountType", typeof(int)), new DataColumn("DiscountValue", typeof(double)), new DataColumn("DiscountReasonId", typeof(int)), new DataColumn("DiscountNote", typeof(string)), new DataColumn("DiscountUserEntry", typeof(bool)), new DataColumn("PatientMembershipPlanId", typeof(int)), new DataColumn("PromotionalDiscountId", typeof(int)) });

//Prepare the data to send on the parameter dtItems
var dtPatientChargeDetails = new DataTable();
dtPatientChargeDetails.Columns.Add("ChargeTypeId");
dtPatientChargeDetails.Columns.Add("ProcedureProductId");
dtPatientChargeDetails.Columns.Add("IncomeFacilityId");
dtPatientChargeDetails.Rows.Add(nChargeTypeId, nProcedureProductId, nIncomeFacilityId);
//EOB - Prepare the data to send on the parameter dtItems

//Get all related data with promotional discounts that need to applied on the items from quote or invoice
var dtDiscsToApply = Client.PromotionalDiscounts.GetQuoteInvoicePromotionalDiscountsToApplyToPatientChargeDetailsOrItems(nBillQuoteFlag, nPatientBillQuoteId, dtItems: dtPatientChargeDetails);
//EOB - Get all related data with promotional discounts that need to applied on the items from quote or invoice

foreach(DataRow row in dtDiscsToApply.Rows)
{
var nDiscType = Convert.ToInt32(row["PromotionalDiscountType"]);
var nReasonDiscId = Convert.ToInt32(row["PromotionalDiscountReasonDiscountId"]);
var nPatMemPlanId = Convert.ToInt32(row["PatientMembershipPlanId"]);
var dPercent = Convert.ToDouble(row["PromotionalDiscountPercent"]);
var dFlat = Convert.ToDouble(row["PromotionalDiscountFlat"]);
var dFlatEach = Convert.ToDouble(row["PromotionalDiscountFlatEach"]);

var dDiscountValue = 0d;

//Append the new discount(s)
if(nDiscType == 0)
{
dDiscountValue = dPercent;
nDiscountedValue += dTotalPrice * (dPercent / 100);
}
else if(nDiscType == 1)
{
dDiscountValue = dFlat;
nDiscountedValue += dFlat;
}
else if(nDiscType == 2)
{
dDiscountValue = dFlatEach;
nDiscountedValue += dFlatEach * dQuantity;
}

dtPromDiscsToApply.Rows.Add(nDiscType, dDiscountValue, nReasonDiscId, "", false, nPatMemPlanId, Convert.ToInt32(row["PromotionalDiscountId"]));
}

dtDiscsToApply.Clear();
dtDiscsToApply.Dispose();
dtDiscsToApply = null;

var dsToReturn = new DataSet();
dsToReturn.AddDataTables(dtPromDiscsToApply, "PromotionalDiscounts");
dsToReturn.AddDataTables(new { PromotionalDiscountTotalAmount = nDiscountedValue }.ToDataRow(), "Result");

return dsToReturn;
}

//Return the promotional discounts that need to be applied
public DataTable GetQuoteInvoicePromotionalDiscountsToApply(int nBillQuoteFlag, int nPatientBillQuoteId)
{
//Get the items ids that need to apply the promotional discounts
var lstItemsIdsToApply = Client.PatientChargeDetail.GetItemsIdsToApplyPromotionalDiscounts(nBillQuoteFlag, nPatientBillQuoteId);
//EOB - Get the items ids that need to apply the promotional discounts

if(lstItemsIdsToApply.Count > 0)
return Client.PromotionalDiscounts.GetQuoteInvoicePromotionalDiscountsToApplyToPatientChargeDetailsOrItems(nBillQuoteFlag, nPatientBillQuoteId, lstPatientChargeDetails: lstItemsIdsToApply);

return new DataTable();
}

//The parameter lstPatientChargeDetails and dtItems can't be null at the same time
private DataTable GetQuoteInvoicePromotionalDiscountsToApplyToPatientChargeDetailsOrItems(int nBillQuoteFlag, int nPatientBillQuoteId, List<int> lstPatientChargeDetails = null, DataTable dtItems = null)
{
var dtToReturn = new DataTable();

if(lstPatientChargeDetails != null || dtItems != null)
{
var nQuotePatientId = 0;
// These defaults remain when the flag is neither Quote nor Bill or the record is not found, so
// candidates are then searched for patient 0 on this date.
var dQuoteDate = new DateTime(1900, 1, 1);
var nQuoteType = -1;
var nQuoteInvoiceIncomeFacilityId = 0;
var nQuoteInvoiceProductFacilityId = 0;

if(nBillQuoteFlag == BillQuoteFlags.Quote)
{
var dtQuote = Client.PatientQuotes.GetById(nPatientBillQuoteId);

if(dtQuote != null)
{
nQuotePatientId = Convert.ToInt32(dtQuote["PatientId"]);
dQuoteDate = Convert.ToDateTime(dtQuote["QuoteDate"]);
// A quote stores a quote type, so it is mapped to the matching invoice type; this lets invoice
// type link rows match quotes as well as bills.
nQuoteType = PatientQuotes.GetInvoiceTypeFromQuoteType((QuoteTypes)Convert.ToInt32(dtQuote["QuoteType"]));
nQuoteInvoiceIncomeFacilityId = Convert.ToInt32(dtQuote["IncomeFacilityId"]);
nQuoteInvoiceProductFacilityId = Convert.ToInt32(dtQuote["ProductFacilityId"]);
}
}
else if(nBillQuoteFlag == BillQuoteFlags.Bill)
{
var dtInvoice = Client.PatientBills.GetById(nPatientBillQuoteId);

if(dtInvoice != null)
{
nQuotePatientId = Convert.ToInt32(dtInvoice["PatientId"]);
dQuoteDate = Convert.ToDateTime(dtInvoice["BillDate"]);
nQuoteType = Convert.ToInt32(dtInvoice["InvoiceType"]);
nQuoteInvoiceIncomeFacilityId = Convert.ToInt32(dtInvoice["IncomeFacilityId"]);
nQuoteInvoiceProductFacilityId = Convert.ToInt32(dtInvoice["ProductFacilityId"]);
}
}

//Getting all data
var dsAllPromDiscsToPatient = Client.PromotionalDiscounts.GetAllToApplyToPatient(nQuotePatientId, dQuoteDate);
var strAllPromDiscsIdsSep = Convert.ToString(dsAllPromDiscsToPatient.Tables["Result"].Rows[0]["AllPromotionalDiscountsIds"]);

if(strAllPromDiscsIdsSep != "")
{ //Don't need to execute the queries if there's no active discounts for the patient
if(lstPatientChargeDetails != null)
dtToReturn = this.GetQuoteInvoicePromotionalDiscountsToApplyToPatientChargeDetails(lstPatientChargeDetails, nQuoteType, nQuoteInvoiceIncomeFacilityId, nQuoteInvoiceProductFacilityId, strAllPromDiscsIdsSep, dsAllPromDiscsToPatient.Tables["PromDiscsFromPatMembershipPlans"]);
else if(dtItems != null)
dtToReturn = this.GetQuoteInvoicePromotionalDiscountsToApplyToItems(dtItems, nQuoteType, nQuoteInvoiceIncomeFacilityId, nQuoteInvoiceProductFacilityId, strAllPromDiscsIdsSep, dsAllPromDiscsToPatient.Tables["PromDiscsFromPatMembershipPlans"]);
}

dsAllPromDiscsToPatient.Clear();
dsAllPromDiscsToPatient.Dispose();
dsAllPromDiscsToPatient = null;
}

return dtToReturn;
}

/// <summary>
/// Reads each charge detail's type, item, quantity, price and income facility, and matches it
/// separately. The result rows carry the detail id, quantity and total, which
/// AddQuoteInvoicePromotionalDiscounts needs to compute amounts.
/// </summary>
private DataTable GetQuoteInvoicePromotionalDiscountsToApplyToPatientChargeDetails(List<int> lstPatientChargeDetails, int nInvoiceType, int nQuoteInvoiceIncomeFacilityId, int nQuoteInvoiceProductFacilityId, string strPromotionalDiscountsIds, DataTable dtPromDiscFromPtMemPlans)
{
var dtToReturn = new DataTable();
var nChargeTypeId = 0;
var nProcedureProductId = 0;
var dQuantity = 0d;
var dTotalPrice = 0d;
var nItemIncomeFacilityId = 0;

foreach(var nPatientChargeDetailId in lstPatientChargeDetails)
{ //For each charge detail we need to get the promotional discounts that are apply to him, we need to do the validation for each one
var dtItemData = Client.PatientChargeDetail.GetPromotionalDiscountsFieldsById(nPatientChargeDetailId);

nChargeTypeId = Convert.ToInt32(dtItemData["ChargeTypeId"]);
nProcedureProductId = Convert.ToInt32(dtItemData["ProcedureProductId"]);
dQuantity = Convert.ToDouble(dtItemData["Quantity"]);
dTotalPrice = Convert.ToDouble(dtItemData["TotalPrice"]);
nItemIncomeFacilityId = Convert.ToInt32(dtItemData["IncomeFacilityId"]);

var dtToApply = Client.PromotionalDiscounts.GetToApplyToItem(nPatientChargeDetailId, nChargeTypeId, nProcedureProductId, nItemIncomeFacilityId, dQuantity, dTotalPrice, nInvoiceType, nQuoteInvoiceIncomeFacilityId, nQuoteInvoiceProductFacilityId, strPromotionalDiscountsIds, dtPromDiscFromPtMemPlans);

if(dtToApply != null && dtToApply.Rows.Count > 0)
{
if(dtToReturn.Columns.Count <= 0)
dtToReturn = dtToApply.Clone();

dtToApply.AsEnumerable().ToList().ForEach(row => dtToReturn.ImportRow(row));
}
}

return dtToReturn;
}

/// <summary>
/// Same merge as the charge detail variant, but rows come from dtItems, which must hold
/// ChargeTypeId, ProcedureProductId and IncomeFacilityId. Quantity, price and charge detail id are
/// left null in the results.
/// </summary>
private DataTable GetQuoteInvoicePromotionalDiscountsToApplyToItems(DataTable dtItems, int nInvoiceType, int nQuoteInvoiceIncomeFacilityId, int nQuoteInvoiceProductFacilityId, string strPromotionalDiscountsIds, DataTable dtPromDiscFromPtMemPlans)
{
var dtToReturn = new DataTable();
var nChargeTypeId = 0;
var nProcedureProductId = 0;
var nItemIncomeFacilityId = 0;

foreach(DataRow rowItem in dtItems.Rows)
{
nChargeTypeId = Convert.ToInt32(rowItem["ChargeTypeId"]);
nProcedureProductId = Convert.ToInt32(rowItem["ProcedureProductId"]);
nItemIncomeFacilityId = Convert.ToInt32(rowItem["IncomeFacilityId"]);

var dtToApply = Client.PromotionalDiscounts.GetToApplyToItem(null, nChargeTypeId, nProcedureProductId, nItemIncomeFacilityId, null, null, nInvoiceType, nQuoteInvoiceIncomeFacilityId, nQuoteInvoiceProductFacilityId, strPromotionalDiscountsIds, dtPromDiscFromPtMemPlans);

if(dtToApply != null && dtToApply.Rows.Count > 0)
{
if(dtToReturn.Columns.Count <= 0)
dtToReturn = dtToApply.Clone();

dtToApply.AsEnumerable().ToList().ForEach(row => dtToReturn.ImportRow(row));
}
}

return dtToReturn;
}

/// <summary>
/// Filters the candidate ids down to the discounts whose link rows, or All flags, admit this item's
/// invoice type, facility and item. Procedures are checked against procedures only; products are
/// also checked against vendor, manufacturer and category. Any other charge type returns an empty
/// table with no columns. Each result row is linked to the first matching membership plan, or 0.
/// </summary>
public DataTable GetToApplyToItem(int? nPatientChargeDetailId, int nChargeTypeId, int nProcedureProductId, int nItemIncomeFacilityId, double? dItemQuantity, double? dItemTotalPrice, int nInvoiceType, int nQuoteInvoiceIncomeFacilityId, int nQuoteInvoiceProductFacilityId, string strAllActivePromDiscIds, DataTable dtPromDiscFromPtMemPlans)
{
var dtToReturn = new DataTable();
var nFacilityId = nItemIncomeFacilityId; //The facility id from thw which we need to check the if is inside the discount facilities
var strProcedureProduct = "";
var strVendors = "";
var strManufacturers = "";
var strProductCategories = "";

//Get the clauses is different for each item charge type
if(nChargeTypeId == ChargeTypes.Procedure)
{
// An item without its own income facility (0 or less) falls back to the quote or bill facility:
// income facility for procedures, product facility for products.
if(nFacilityId <= 0)
nFacilityId = nQuoteInvoiceIncomeFacilityId; //We need to check in the promotional discounts facilities

strProcedureProduct = @"AND (PromDisc.AllProcedures = 1 OR (PromDisc.AllProcedures = 0 AND (SELECT COUNT(PromDiscProc.Id) FROM PromotionalDiscountProcedures AS PromDiscProc WHERE PromDiscProc.PromotionalDiscountId = PromDisc.Id AND PromDiscProc.ProcedureId = ?ProcedureId) > 0))";
// The id is an int written into the text, so only digits (and a sign) can enter the SQL. The
// vendor, manufacturer and category clauses below are filled the same way.
strProcedureProduct = strProcedureProduct.Replace("?ProcedureId", nProcedureProductId.ToString());
}
else if(nChargeTypeId == ChargeTypes.Product)
{
if(nFacilityId <= 0)
nFacilityId = nQuoteInvoiceProductFacilityId; //We need to check in the promotional discounts facilities

strProcedureProduct = @"AND (PromDisc.AllProducts = 1 OR (PromDisc.AllProducts = 0 AND (SELECT COUNT(PromDiscProd.Id) FROM PromotionalDiscountProducts AS PromDiscProd WHERE PromDiscProd.PromotionalDiscountId = PromDisc.Id AND PromDiscProd.ProductId = ?ProductId) > 0))";
strProcedureProduct = strProcedureProduct.Replace("?ProductId", nProcedureProductId.ToString());

// A product passes the vendor test when any of its vendor links that are not disabled is listed on
// the discount. A Disabled value of null counts as enabled.
strVendors = @"AND (PromDisc.AllVendors = 1 OR (PromDisc.AllVendors = 0 AND (SELECT COUNT(PromDiscVen.Id) FROM PromotionalDiscountVendors AS PromDiscVen WHERE PromDiscVen.PromotionalDiscountId = PromDisc.Id AND PromDiscVen.VendorId IN(SELECT ProdVen.RecipientId FROM ProductVendors AS ProdVen WHERE ProdVen.ProductId = ?ProductId AND IFNULL(ProdVen.Disabled, 0) = 0)) > 0))";
strVendors = strVendors.Replace("?ProductId", nProcedureProductId.ToString());

// The manufacturer is read separately and written into the clause, so the product's manufacturer
// is checked as a single id rather than by a subquery.
var nManufacturerId = Client.Products.GetManufacturerIdById(nProcedureProductId);

strManufacturers = @"AND (PromDisc.AllManufacturers = 1 OR (PromDisc.AllManufacturers = 0 AND (SELECT COUNT(PromDiscMan.Id) FROM PromotionalDiscountManufacturers AS PromDiscMan WHERE PromDiscMan.PromotionalDiscountId = PromDisc.Id AND PromDiscMan.ManufacturerId = ?ManufacturerId) > 0))";
strManufacturers = strManufacturers.Replace("?ManufacturerId", nManufacturerId.ToString());

strProductCategories = @"AND (PromDisc.AllProductCategories = 1 OR (PromDisc.AllProductCategories = 0 AND (SELECT COUNT(PromDiscProdCat.Id) FROM PromotionalDiscountProductCategories AS PromDiscProdCat WHERE PromDiscProdCat.PromotionalDiscountId = PromDisc.Id AND PromDiscProdCat.ProductCategoryId IN(SELECT Products.ProductCategoryId FROM Products WHERE Products.ProductId = ?ProductId)) > 0))";
strProductCategories = strProductCategories.Replace("?ProductId", nProcedureProductId.ToString());
}
else
{ //No promotional discounts to apply
return dtToReturn;
}
//EOB - Get the clauses is different for each item charge type

var strSQL = @"SELECT 
                                    PromDisc.Id, PromDisc.Name, PromDisc.ReasonDiscountId, IFNULL(ReasDic.Label, '') AS ReasonDiscount, PromDisc.Type, PromDisc.Percent, PromDisc.Flat, PromDisc.FlatEach 
                                FROM 
                                    PromotionalDiscounts AS PromDisc
                                    LEFT JOIN ReasonDiscount AS ReasDic ON(ReasDic.ReasonDiscountId = PromDisc.ReasonDiscountId)
                                WHERE
                                    PromDisc.Id IN(?PromDiscIds)
                                    AND (PromDisc.AllInvoiceTypes = 1 OR (PromDisc.AllInvoiceTypes = 0 AND (SELECT COUNT(PromDiscInv.Id) FROM PromotionalDiscountInvoiceTypes AS PromDiscInv WHERE PromDiscInv.PromotionalDiscountId = PromDisc.Id AND PromDiscInv.InvoiceTypeId = ?InvoiceType) > 0))
                                    AND (PromDisc.AllFacilities = 1 OR (PromDisc.AllFacilities = 0 AND (SELECT COUNT(PromDiscFac.Id) FROM PromotionalDiscountFacilities AS PromDiscFac WHERE PromDiscFac.PromotionalDiscountId = PromDisc.Id AND PromDiscFac.FacilityId = ?FacilityId) > 0))
                                    ?ProcedureProduct
                                    ?Vendors
                                    ?Manufacturers
                                    ?ProductCategories
                                GROUP BY
                                    PromDisc.Id
                                ";

//Only numeric ids are allowed inside the IN clause
var strSafePromDiscIds = string.Join(", ", (strAllActivePromDiscIds ?? "").Split(',').Select(strId => strId.Trim()).Where(strId => int.TryParse(strId, out _)));

// ?PromDiscIds is replaced first; the other placeholders are replaced whole and none is a prefix
// of another, so their order does not affect the text.
strSQL = strSQL.Replace("?PromDiscIds", strSafePromDiscIds);
strSQL = strSQL.Replace("?InvoiceType", nInvoiceType.ToString());
strSQL = strSQL.Replace("?FacilityId", nFacilityId.ToString());
strSQL = strSQL.Replace("?ProcedureProduct", strProcedureProduct);
strSQL = strSQL.Replace("?Vendors", strVendors);
strSQL = strSQL.Replace("?Manufacturers", strManufacturers);
strSQL = strSQL.Replace("?ProductCategories", strProductCategories);

var ds = Client.GetDataSet(strSQL);

if(ds != null && ds.Tables.Count > 0)
{
var nPatMemPlanId = 0;
var nPromDiscId = 0;
var strPromDiscName = "";
var nPromDiscReasonDiscId = 0;
var strPromDiscReasonDisc = "";
var nPromDiscType = 0;
var dPromDiscPercent = 0d;
var dPromDiscFlat = 0d;
var dPromDiscFlatEach = 0d;

foreach(DataRow row in ds.Tables[0].Rows)
{
// Columns are added only when the query returns at least one row, and without types. Values are
// therefore stored untyped and read back with Convert by callers, and null quantity or price
// become DBNull.
if(dtToReturn.Columns.Count <= 0)
{ //Add the columns
dtToReturn.Columns.Add("PatientChargeDetailId");
dtToReturn.Columns.Add("PatientChargeDetailQuantity");
dtToReturn.Columns.Add("PatientChargeDetailTotalPrice");
dtToReturn.Columns.Add("PatientMembershipPlanId");
dtToReturn.Columns.Add("PromotionalDiscountId");
dtToReturn.Columns.Add("PromotionalDiscountName");
dtToReturn.Columns.Add("PromotionalDiscountReasonDiscountId");
dtToReturn.Columns.Add("PromotionalDiscountReasonDiscount");
dtToReturn.Columns.Add("PromotionalDiscountType");
dtToReturn.Columns.Add("PromotionalDiscountPercent");
dtToReturn.Columns.Add("PromotionalDiscountFlat");
dtToReturn.Columns.Add("PromotionalDiscountFlatEach");
}

nPromDiscId = Convert.ToInt32(row["Id"]);

nPatMemPlanId = 0;

// The plan table is ordered by plan start date, so the first match links the discount to the
// patient's earliest plan. A discount found only among the non-membership ids keeps 0.
foreach(DataRow rowPromDisc in dtPromDiscFromPtMemPlans.Rows)
{
if(Convert.ToInt32(rowPromDisc["PromDiscId"]) == nPromDiscId)
{
nPatMemPlanId = Convert.ToInt32(rowPromDisc["PtMemPlanId"]);
break;
}
}

strPromDiscName = Convert.ToString(row["Name"]);
nPromDiscReasonDiscId = Convert.ToInt32(row["ReasonDiscountId"]);
strPromDiscReasonDisc = Convert.ToString(row["ReasonDiscount"]);
nPromDiscType = Convert.ToInt32(row["Type"]);
dPromDiscPercent = Convert.ToDouble(row["Percent"]);
dPromDiscFlat = Convert.ToDouble(row["Flat"]);
dPromDiscFlatEach = Convert.ToDouble(row["FlatEach"]);

dtToReturn.Rows.Add(nPatientChargeDetailId, dItemQuantity, dItemTotalPrice, nPatMemPlanId, nPromDiscId, strPromDiscName, nPromDiscReasonDiscId, strPromDiscReasonDisc, nPromDiscType, dPromDiscPercent, dPromDiscFlat, dPromDiscFlatEach);
}
}

return dtToReturn;
}

/// <summary>
/// Recomputes promotional discounts for a whole quote or bill: it gathers the eligible lines and
/// re-applies discounts with removal on, so stale promotional discounts are cleared first. Nothing
/// happens when no line qualifies.
/// </summary>
public void UpdateQuoteInvoicePromotionalDiscounts(int nBillQuoteFlag, int nPatientBillQuoteId)
{
//Get the items ids that need to apply the promotional discounts
var lstItemsIdsToApply = Client.PatientChargeDetail.GetItemsIdsToApplyPromotionalDiscounts(nBillQuoteFlag, nPatientBillQuoteId);
//EOB - Get the items ids that need to apply the promotional discounts

if(lstItemsIdsToApply.Count > 0)
Client.PromotionalDiscounts.AddQuoteInvoicePromotionalDiscounts(nBillQuoteFlag, nPatientBillQuoteId, lstItemsIdsToApply, true);
}
}
}
