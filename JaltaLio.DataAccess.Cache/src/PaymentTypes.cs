/*
 * Serves payment type data from cached rows as extension methods on IPaymentTypes, fetched through
 * DataAccessCacheObject on each call. List and combo methods filter rows, sort them by OrderNum
 * then Label, and project them into anonymous objects that ToDataSet converts. Lookups go by
 * primary key or exact label, and GetIdByLabel maps a miss to 0. Nothing here inserts missing
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.Web;

namespace JaltaLio.DataAccess.Cache
{
    public static class PaymentTypes
    {
        /// <summary>
        /// Get Payment Types For List View
        /// </summary>
        public static DataSet GetForListView(this IPaymentTypes obj)
        {
            //---------------------------------------------
            return (
                from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .OrderBy(row => row["OrderNum"])
                    .ThenBy(row => row["Label"])
                select new
                {
                    // There is no Disabled filter, so every cached type is listed, with its flag
                    // and with OrderNum as a string.
                    Id = Convert.ToInt32(row["paymenttypeid"]),
                    Name = Convert.ToString(row["label"]),
                    OrderNum = Convert.ToString(row["ordernum"]),
                    Disabled = Convert.ToBoolean(row["disabled"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }

        /// <summary>
        /// Disabled rows are always dropped. With bHideWriteOffs true, the row labelled exactly
        /// Write-Off is also dropped, while false keeps it.
        /// </summary>
        public static DataSet GetForListViewWithWriteOff(this IPaymentTypes obj, bool bHideWriteOffs)
        {
            //---------------------------------------------
            return (
                from row in
                    DataAccessCacheObject.GetCacheDataRows(obj)
                        .Where(row => Convert.ToBoolean(row["Disabled"]) == false
                                && (bHideWriteOffs
                                    ? Convert.ToString(row["label"]) != "Write-Off"
                                    : true)
                        )
                        .OrderBy(row => row["OrderNum"])
                        .ThenBy(row => row["Label"])
                select new
                {
                    Id = Convert.ToInt32(row["paymenttypeid"]),
                    Name = Convert.ToString(row["label"]),
                    OrderNum = Convert.ToString(row["ordernum"]),
                    Disabled = Convert.ToBoolean(row["disabled"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }

        /// <summary>
        /// Get Payment Types For Combo
        /// </summary>
        public static DataSet GetForComboBox(this IPaymentTypes obj)
        {
            //---------------------------------------------
            return (
                from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => !Convert.ToBoolean(row["Disabled"]))
                    .OrderBy(row => row["OrderNum"])
                    .ThenBy(row => row["Label"])
                select new
                {
                    // Combo rows are enabled ones only, exposing just Id and Name.
                    Id = Convert.ToInt32(row["paymenttypeid"]),
                    Name = Convert.ToString(row["label"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }

        /// <summary>
        /// Returns 0 for an unknown label, which is indistinguishable from a real id of 0.
        /// </summary>
        public static int GetIdByLabel(this IPaymentTypes obj, string strLabel)
        {
            //---------------------------------------------
            var data = obj.GetByLabel(strLabel);
            if (data != null)
            {
                return Convert.ToInt32(data["PaymentTypeId"]);
            }
            return 0;
            //---------------------------------------------
        }

        /// <summary>
        /// Returns the first exact, case-sensitive label match in cache order, disabled rows
        /// included.
        /// </summary>
        public static DataRow GetByLabel(this IPaymentTypes obj, string strLabel)
        {
            //-------------------------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                                         .Where(row => Convert.ToString(row["Label"]) == strLabel)
                select row).FirstOrDefault();
            //-------------------------------------------------------------
        }

        public static DataRow GetById(this IPaymentTypes obj, int id)
        {
            var dt = DataAccessCacheObject.GetCacheDataTable(obj);
            // Find needs a primary key on the cached table; a null or empty table returns null
            // instead.
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows.Find(id);
            }
            return null;
        }

        /// <summary>
        /// Unlike the payment method version, results are sorted by OrderNum then Label. Disabled
        /// or unknown ids are skipped, and Id is a string.
        /// </summary>
        public static DataSet GetByIds(this IPaymentTypes obj, List<int> nIds)
        {
            //---------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => !Convert.ToBoolean(row["Disabled"])
                        && nIds.Contains(Convert.ToInt32(row["PaymentTypeId"])))
                    .OrderBy(row => row["OrderNum"])
                    .ThenBy(row => row["Label"])
                select new
                {
                    Id = Convert.ToString(row["PaymentTypeId"]),
                    Name = Convert.ToString(row["label"])
                }
            ).ToDataSet();
            //---------------------------------------------
        }
    }
}
