/*
 * Reads and maintains the links between membership plans and sales packages in the
 * MembershipPlanSalesPackage table. Lookups run parameterized SQL through the inherited Client.
 * The write methods Insert and Delete also refresh the "MembershipPlanSalesPackage" entry in
 * Client.DataSetCaching and clear it in Client.CacheClient when that client is present, so Get,
 * which loads the data set by that name, sees the change. The out-parameter ExistsBySalesPackageId
 * overload builds on GetMembershipsBySalesPackageId. The total-cost method sums
 * Client.SalesPackages.GetTotalCost over the package ids linked to a plan.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class MembershipPlanSalesPackage : DataAccessObject, IMembershipPlanSalesPackage
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("MembershipPlanSalesPackage");
        }

        /// <summary>
        /// Returns the enabled packages linked to the plan whose date window contains the given
        /// date. A null StartDate or EndDate leaves that side open through the IFNULL bounds. Only
        /// the date part of the DateTime is sent and both bounds are inclusive, so a package whose
        /// EndDate is that same day still matches.
        /// </summary>
        public DataTable GetForMembershipPlan(int nMembershipPlanId, DateTime dtPatientMembershipPlanNextDateToAddSalesPackages)
        {
            string strCommand = @"SELECT
                                sp.SalesPackageId,
                                sp.SalesPackageName
                            FROM MembershipPlanSalesPackage AS mpsp
                                INNER JOIN SalesPackages AS sp ON(sp.SalesPackageId = mpsp.SalesPackageId)
                            WHERE
                                mpsp.MembershipPlanId = ?MembershipPlanId AND
                                sp.Disabled = 0 AND
                                DATE(?PatientMembershipPlanNextDateToAddSalesPackages) BETWEEN DATE(IFNULL(sp.StartDate, '0000-00-00')) AND DATE(IFNULL(sp.EndDate, '9999-12-31'))";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?MembershipPlanId", nMembershipPlanId },
                { "?PatientMembershipPlanNextDateToAddSalesPackages", dtPatientMembershipPlanNextDateToAddSalesPackages.Date }
            };

            DataSet dsData = Client.GetDataSet(strCommand, parameters);
            // A missing data set, or one with no tables, yields an empty table rather than null,
            // so callers can read Rows without a check.
            if (dsData != null && dsData.Tables.Count > 0)
            {
                return dsData.Tables[0];
            }
            else
            {
                return new DataTable();
            }
        }

        /// <summary>
        /// Adds one row per id, each in its own Execute call, with no check for links that already
        /// exist. The foreach casts each element to string and Convert.ToInt32 parses it, so a
        /// non-string element or non-numeric text throws partway and leaves the earlier rows
        /// inserted. The result is 0 in every case.
        /// </summary>
        public int Insert(int nMembershipPlanId, ArrayList lSalesPackagesIds)
        {
            if (lSalesPackagesIds != null)
            {
                foreach (string strSalesPackageId in lSalesPackagesIds)
                {
                    string strCommand = "INSERT INTO membershipplansalespackage (membershipplanid, salespackageid) VALUES (?membershipplanid, ?id)";

                    Dictionary<string, object> parameters = new Dictionary<string, object>()
                    {
                        { "?membershipplanid", nMembershipPlanId },
                        { "?id", Convert.ToInt32(strSalesPackageId) }
                    };

                    Client.Execute(strCommand, parameters);
                }

                // The cache refresh runs once after all inserts; with a null list nothing is
                // written and the caches are left alone.
                Client.DataSetCaching.Update("MembershipPlanSalesPackage");
                Client.CacheClient?.ClearCache("MembershipPlanSalesPackage");
            }

            return 0;
        }

        /// <summary>
        /// Removes every package link of the given plan in one statement and then refreshes the
        /// same caches as Insert.
        /// </summary>
        public void Delete(int nMembershipPlanId)
        {
            string strCommand = "DELETE FROM membershipplansalespackage WHERE membershipplanid = ?membershipplanid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?membershipplanid", nMembershipPlanId }
            };

            Client.Execute(strCommand, parameters);

            Client.DataSetCaching.Update("MembershipPlanSalesPackage");
            Client.CacheClient?.ClearCache("MembershipPlanSalesPackage");
        }

        /// <summary>
        /// Reads one boolean from the expression id &gt; 0 over the link rows of the package; what
        /// comes back when no row matches depends on Client.GetValue.
        /// </summary>
        public bool ExistsBySalesPackageId(int nSalesPackageId)
        {
            string strCommand = @"
                SELECT id > 0
                FROM membershipplansalespackage
                WHERE salespackageid = ?nSalesPackageId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?nSalesPackageId", nSalesPackageId }
            };

            return Client.GetValue<bool>(strCommand, parameters);
        }

        public DataTable GetMembershipsBySalesPackageId(int nSalesPackageId)
        {
            string strCommand = @"SELECT mps.Id, mps.MembershipPlanId, mp.Name AS MembershipPlanName 
                        FROM MembershipPlanSalesPackage AS mps 
                        INNER JOIN MembershipPlans AS mp ON(mp.Id = mps.MembershipPlanId) 
                        WHERE mps.SalesPackageId = ?nSalesPackageId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?nSalesPackageId", nSalesPackageId }
            };

            return Client.GetDataTable(strCommand, parameters);
        }

        /// <summary>
        /// Fetches the linked plans through Client.MembershipPlanSalesPackage rather than this
        /// instance, then joins their names with ", ". For example, plans Gold and Silver give
        /// "Gold, Silver". With no rows the result is false and the out value stays "". The table
        /// is cleared and disposed before returning.
        /// </summary>
        public bool ExistsBySalesPackageId(int nSalesPackageId, out string strMembershipPlansNames)
        {
            bool result = false;
            strMembershipPlansNames = "";

            DataTable dtResult = Client.MembershipPlanSalesPackage.GetMembershipsBySalesPackageId(nSalesPackageId);
            if (dtResult.Rows.Count > 0)
            {
                result = true;
                foreach (DataRow drResult in dtResult.Rows)
                {
                    // The separator is only added before the second and later names.
                    if (strMembershipPlansNames != "")
                    {
                        strMembershipPlansNames = strMembershipPlansNames + ", ";
                    }
                    strMembershipPlansNames = strMembershipPlansNames + Convert.ToString(drResult["MembershipPlanName"]);
                }
            }

            dtResult.Clear();
            dtResult.Dispose();
            dtResult = null;
            return result;
        }

        public List<int> GetMembershipIdsBySalesPackageId(int nSalesPackageId)
        {
            string strCommand = @"SELECT MembershipPlanId
                        FROM membershipplansalespackage
                        WHERE SalesPackageId = ?nSalesPackageId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?nSalesPackageId", nSalesPackageId }
            };

            return Client.GetList<int>(strCommand, parameters);
        }

        public List<int> GetSalesPackageIdsByMembershipId(int nMembershipPlanId)
        {
            string strCommand = @"SELECT SalesPackageId
                        FROM membershipplansalespackage
                        WHERE MembershipPlanId = ?nMembershipPlanId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?nMembershipPlanId", nMembershipPlanId }
            };

            return Client.GetList<int>(strCommand, parameters);
        }

        /// <summary>
        /// Sums GetTotalCost of each package linked to the plan; a plan with no packages gives 0.
        /// </summary>
        public double GetSalesPackagesTotalCostByMembershipId(int nMembershipPlanId)
        {
            double result = 0f;

            List<int> lstSalesPackageIds = Client.MembershipPlanSalesPackage.GetSalesPackageIdsByMembershipId(nMembershipPlanId);

            foreach(int nSalesPackageId in lstSalesPackageIds){
                result += Client.SalesPackages.GetTotalCost(nSalesPackageId);
            }

            return result;
        }
    }

}
