/*
 * Reads and writes the products used for a patient through the inherited Client. Reads return one
 * patient's DataSet or a single product's DataRow, from either the bare route or GetInfoById.
 * Writes pack their parameters into a dictionary keyed by name, and all but
 * InsertFromProductPackage pass the INSERT_OR_UPDATE_OR_DELETE type to Execute. No state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalProducts : DataAccessObject, IClinicalProducts
    {
        #region GETS
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("ClinicalProducts/GetByPatientForListView", "GET", args);
        }

        public DataRow GetInfoById(int nCProductID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCProductID", nCProductID }
            };
            return this.Client.GetDataRow("ClinicalProducts/GetInfoById", "GET", args);
        }

        public DataRow GetById(int nCProductID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCProductID", nCProductID }
            };
            return this.Client.GetDataRow("ClinicalProducts", "GET", args);
        }
        #endregion

        #region INSERT UPDATE DELETE
        /// <summary>
        /// Quantity and cost are doubles passed as given, with no rounding and no check against
        /// zero or negative values here.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtUsed, int nProductID, double dQuantity, double dCost, string strLotNumber, string strSerialNumber, int nIncomeUserId, int nSellerUserId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtUsed", dtUsed },
                { "nProductID", nProductID },
                { "dQuantity", dQuantity },
                { "dCost", dCost },
                { "strLotNumber", strLotNumber },
                { "strSerialNumber", strSerialNumber },
                { "nIncomeUserId", nIncomeUserId },
                { "nSellerUserId", nSellerUserId },
            };
            return this.Client.Execute<int>("ClinicalProducts", "POST", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Posts a package id instead of a single product, and calls Execute&lt;int&gt; without the
        /// INSERT_OR_UPDATE_OR_DELETE type the other writes pass. bUsePackagePricing is sent as
        /// given.
        /// </summary>
        public int InsertFromProductPackage(int nPatientId, int nPackageId, bool bUsePackagePricing)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nPackageId", nPackageId },
                { "bUsePackagePricing", bUsePackagePricing }
            };
            return this.Client.Execute<int>("ClinicalProducts/InsertFromProductPackage", "POST", args);
        }

        /// <summary>
        /// Sends no nIncomeUserId or nSellerUserId, which Insert does send. nCProductID is placed
        /// last in the dictionary though it is second among the parameters.
        /// </summary>
        public void Update(int nPatientId, int nCProductID, DateTime dtUsed, int nProductID, double dQuantity, double dCost, string strLotNumber, string strSerialNumber)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "dtUsed", dtUsed },
                { "nProductID", nProductID },
                { "dQuantity", dQuantity },
                { "dCost", dCost },
                { "strLotNumber", strLotNumber },
                { "strSerialNumber", strSerialNumber },
                { "nCProductID", nCProductID },
            };
            this.Client.Execute("ClinicalProducts", "PUT", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Both the patient id and the product id are sent, as in the other delete methods.
        /// </summary>
        public void Delete(int nPatientId, int nCProductID)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCProductID", nCProductID },
            };
            this.Client.Execute("ClinicalProducts", "DELETE", args, JaltaLio.DataAccess.Web.Common.WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }
        #endregion
    }
}
