/*
 * Extension methods that read the cached ProcedureProducts rows, which pair a procedure with a
 * product and a quantity, and return them as DataSets. Each query keeps only rows whose
 * deleteduserId is 0. The list view and the full listing join to the cached Products rows through
 * Client to add names, costs and tax flags.
 */
using JaltaLio.DataAccess.Cache;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ProcedureProducts
    {
        /// <summary>
        /// Returns product id and quantity for the row with this procedureproductid; no record is
        /// produced when that row is deleted or absent.
        /// </summary>
        public static DataSet GetEnabledById(this IProcedureProducts obj, int nProcedureproductId)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["procedureproductid"]) == nProcedureproductId && Convert.ToInt32(row["deleteduserId"]) == 0
                    select new { productid = Convert.ToInt32(row["productid"]), quantity = Convert.ToDouble(row["quantity"]) }).ToDataSet();
        }

        /// <summary>
        /// Left join: a row whose product is missing from the cache is kept with an empty product
        /// name and, since its sort key is the empty string, sorts ahead of named products.
        /// </summary>
        public static DataSet GetForListView(this IProcedureProducts obj, int nProcedureId)
        {
            return (from procedureProducts in obj.GetCacheDataRows()
                    from rowProducts in obj.Client.Products.GetCacheDataRows().Where(rowProducts => Convert.ToInt32(procedureProducts["productid"]) == Convert.ToInt32(rowProducts["productid"])).DefaultIfEmpty()
                    select new { procedureProducts, products = rowProducts }
                   ).Where(a => Convert.ToInt32(a.procedureProducts["procedureid"]) == nProcedureId && Convert.ToInt32(a.procedureProducts["deleteduserId"]) == 0
                   ).OrderBy(a => a.products == null ? "" : a.products["productname"]
                   ).Select(a => new
                   {
                       procedureproductId = Convert.ToInt32(a.procedureProducts["procedureproductid"]),
                       quantity = Convert.ToDouble(a.procedureProducts["quantity"]),
                       products = a.products == null ? "" : Convert.ToString(a.products["ProductName"])
                   }
                  ).ToDataSet();
        }

        /// <summary>
        /// Inner join, unlike GetForListView: a row whose product is not in the cache is dropped,
        /// which lets the projection read the product's columns without null checks. The patient
        /// cost comes from the product's clientcost, not from the procedure row.
        /// </summary>
        public static DataSet GetAllByProcedureId(this IProcedureProducts obj, int nProcedureId)
        {
            return (from procedureProducts in obj.GetCacheDataRows()
                    from rowProducts in obj.Client.Products.GetCacheDataRows().Where(rowProducts => Convert.ToInt32(procedureProducts["productid"]) == Convert.ToInt32(rowProducts["productid"]))
                    select new { procedureProducts, products = rowProducts }
                   ).Where(a => Convert.ToInt32(a.procedureProducts["procedureid"]) == nProcedureId && Convert.ToInt32(a.procedureProducts["deleteduserId"]) == 0
                    ).Select(a => new { productID = Convert.ToInt32(a.procedureProducts["productid"]),
                                        quantity = Convert.ToDouble(a.procedureProducts["quantity"]),
                                        costToPatient = Convert.ToDouble(a.products["clientcost"]),
                                        taxation = Convert.ToBoolean(a.products["DefaultTaxProduct"]),
                                        taxation2 = Convert.ToBoolean(a.products["DefaultTaxProduct2"]),
                                        lastcost = Convert.ToDouble(a.products["lastcost"])
                                      }
                    ).ToDataSet();
        }
    }
}
