/*
 * Stores the set of type values assigned to each sales package, one row per type. InsertTypes
 * replaces the whole set, and Insert clones it onto another package. ValidateSalesPackageTypes
 * checks a proposed set against procedure and membership plan links and returns either "OK" or a
 * refusal message. Writes refresh the SalesPackagesTypes data set and clear its cache key
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
    public class SalesPackagesTypes : DataAccessObject, ISalesPackagesTypes
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("SalesPackagesTypes");
        }
        public List<int> GetTypesBySalesPackagesId(int nSalesPackageId)
        {
            // The list is created up front, so the method returns an empty list, never null, when
            // there are no rows or no table.
            var listTypes = new List<int>();
            // Types come back sorted ascending by value.
            const string SQL = "SELECT Type FROM SalesPackagesTypes WHERE SalesPackagesId = ?SalesPackagesId ORDER BY Type";
            var Params = new Dictionary<string, object>
            {
                { "?SalesPackagesId", nSalesPackageId }
            };
            var dtSalesPackagesType = Client.GetDataSet(SQL, Params);
            if (dtSalesPackagesType != null && dtSalesPackagesType.Tables.Count > 0)
            {
                foreach (DataRow dr in dtSalesPackagesType.Tables[0].Rows)
                {
                    listTypes.Add(Convert.ToInt32(dr["Type"]));
                }
            }
            return listTypes;
        }
        public void Insert(int nSalesPackageId, int nNewSalesPackageId)
        {
            // Copies each type row of the source package onto the new id; the source keeps its own
            // rows.
            const string SQL = @"INSERT INTO SalesPackagesTypes (salespackagesid, type) 
                          SELECT ?newsalespackageid, type  FROM SalesPackagesTypes WHERE salespackagesid = ?salespackageid";
            var Params = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageId },
                { "?newsalespackageid", nNewSalesPackageId }
            };
            Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("SalesPackagesTypes");
            Client.CacheClient?.ClearCache("SalesPackagesTypes");
        }
        public void InsertTypes(int nSalesPackageId, ArrayList aList)
        {
            // This replaces the set rather than merging into it: every existing type is removed
            // first, so a null or empty list leaves the package with no types. Items go through
            // Convert.ToInt32, so e.g. the string "3" becomes type 3. The private insert does not
            // refresh caches, so the refresh happens once after the loop.
            Delete(nSalesPackageId);
            if (aList != null)
            {
                for (var i = 0; i <= aList.Count - 1; i++)
                {
                    var nType = Convert.ToInt32(aList[i]);
                    insert(nSalesPackageId, nType);
                }
            }
            Client.DataSetCaching.Update("SalesPackagesTypes");
            Client.CacheClient?.ClearCache("SalesPackagesTypes");
        }
        public void Delete(int nSalesPackageId)
        {
            const string SQL = "DELETE FROM SalesPackagestypes WHERE salespackagesid=?salespackageid";
            var Params = new Dictionary<string, object>
            {
                {"?salespackageid", nSalesPackageId}
            };
            Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("SalesPackagesTypes");
            Client.CacheClient?.ClearCache("SalesPackagesTypes");
        }
        /// <summary>
        /// Inserts a single type row without any cache refresh; callers must refresh afterwards, as
        /// InsertTypes does.
        /// </summary>
        void insert(int nSalesPackageId, int nType)
        {
            const string SQL = "INSERT INTO salespackagestypes (salespackagesid, type) VALUES(?salespackagesid, ?type)";
            var Params = new Dictionary<string, object>
            {
                { "?salespackagesid", nSalesPackageId },
                { "?type", nType }
            };
            Client.Execute(SQL, Params);
        }
        public string ValidateSalesPackageTypes(int nSalesPackageId , List<int> listNewSalesPackageTypesIds)
        {
            var Result = "OK";
            var bTypeMemberShipPlanSelect = false;
            var bTypeMemberShipPlan = false;
            var bProcedureExist = false;
            var bMemberShipPlanExist = false;

            // Type 6 is looked up in both the current set and the proposed set.
            var listCurrentSalesPackageTypesIds = GetTypesBySalesPackagesId(nSalesPackageId);
            bTypeMemberShipPlanSelect = listNewSalesPackageTypesIds.Contains(6);
            bTypeMemberShipPlan = listCurrentSalesPackageTypesIds.Contains(6);
            bProcedureExist = Client.ProcedureSalesPackages.ExistsBySalesPackageId(nSalesPackageId);
            bMemberShipPlanExist = Client.MembershipPlanSalesPackage.ExistsBySalesPackageId(nSalesPackageId);
            // Choosing type 6 is refused while a procedure is linked to the package.
            if (bTypeMemberShipPlanSelect && bProcedureExist)
            {
                Result = "It is not possible to change Sales Package Type because a Procedure is tied with this Sales Package.";
            }
            // Removing type 6 is refused while a membership plan still references the package. The
            // two checks cannot both match, because one needs 6 in the proposed set and the other
            // needs it absent. For example, current {6} and proposed {1} with a plan link return
            // the membership message.
            if (bTypeMemberShipPlan && !bTypeMemberShipPlanSelect && bMemberShipPlanExist)
            {
                Result = "It is not possible to change Sales Package Type because a Membership Plan is tied with this Sales Package.";
            }
            return Result;
        }
    }
}
