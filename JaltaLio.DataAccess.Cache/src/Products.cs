/*
 * Answers product questions from the cached product table, which DataAccessCacheObject supplies.
 * Each method returns a single DataRow, a scalar read from one, or a DataSet that
 * DataAccessCacheExtensions.ToDataSet builds from an anonymous projection. Several list queries
 * join products to cached recipients or product categories reached through obj.Client, and many
 * drop disabled rows. Lookups by id go through GetById, and the scalar getters fall back to 0,
 * false or an empty string when no row matches. The two IfNeeded methods read the cached value
 * first and call the write method only when something differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class Products
    {
        /// <summary>
        /// The CoverWell filters compare against this exact name; when the include flag is false,
        /// rows with this name are excluded.
        /// </summary>
        static string CoverWellProductName = "CoverWell by InjectSure Protection";
        /// <summary>
        /// Joins each product to the recipient whose RecipientID equals the product's
        /// ManufacturerId, so products without a matching recipient are dropped. Only the implant,
        /// tissue-expander and general product types are kept, sorted by manufacturer organization
        /// and then by product name.
        /// </summary>
        public static DataSet GetForListView(this IProducts obj, bool bShowDisabled, bool bIncludeCoverWell)
        {
            int[] nProductTypes = { (int)ProductType.Implants, (int)ProductType.TissueExpanders, (int)ProductType.Products };

            // ToArray reads the recipient rows from the cache when this line runs, not later when
            // the query is enumerated.
            DataRow[] rows_recipients = DataAccessCacheObject.GetCacheDataRows(obj.Client.Recipients).ToArray();


            return DataAccessCacheExtensions.ToDataSet(
                            from row in DataAccessCacheObject.GetCacheDataRows(obj)
                            join rowRecipients in rows_recipients on Convert.ToInt32(row["ManufacturerId"]) equals Convert.ToInt32(rowRecipients["RecipientID"])
                            where nProductTypes.Contains(Convert.ToInt32(row["ProductType"])) &&
                                  (bIncludeCoverWell ? Convert.ToString(row["productname"]) != "" : Convert.ToString(row["productname"]) != CoverWellProductName) &&
                                  (bShowDisabled || !Convert.ToBoolean(row["disabled"]))
                            orderby rowRecipients["RecipientOrganization"], row["ProductName"]
                            select new
                            {
                                ProductId = Convert.ToInt32(row["ProductId"]),
                                Name = Convert.ToString(row["ProductName"]),
                                Style = Convert.ToString(row["Style"]),
                                Manufacturer = Convert.ToString(rowRecipients["RecipientOrganization"]) != null ? Convert.ToString(rowRecipients["RecipientOrganization"]) : "",
                                TypeName = getProductType(Convert.ToInt32(row["ProductType"])),
                                Disabled = Convert.ToBoolean(row["Disabled"]) ? "Yes" : "No"
                            }
            );
        }

        /// <summary>
        /// Returns the productid of the first row whose name and type both match exactly, or 0 when
        /// none does. Called with no arguments, it looks up Gift Card with type 0.
        /// </summary>
        public static int GetIdByNameAndType(this IProducts obj, string strProductName =  "Gift Card", int nProductType = 0)
        {
            var product = GetByNameAndType(obj, strProductName, nProductType);

            if(product != null)
            {
                return Convert.ToInt32(product["productid"]);
            }

            return 0;
        }

        /// <summary>
        /// Scans the cached rows one by one using ordinal, case-sensitive name comparison, and
        /// disabled rows are included. When several rows share the name and type, the first in
        /// cache order wins; when none match, the result is null.
        /// </summary>
        public static DataRow GetByNameAndType(this IProducts obj, string strProductName = "Gift Card", int nProductType = 0)
        {
            var foundProduct = from row in DataAccessCacheObject.GetCacheDataRows(obj)
                               where Convert.ToString(row["ProductName"]) == strProductName && Convert.ToInt32(row["ProductType"]) == nProductType
                               select row;

            return foundProduct.FirstOrDefault();
        }

        /// <summary>
        /// A manufacturer id of 0 or below switches off that filter. For example, nManufacturerId 0
        /// with nProductType 2 lists every enabled product of type 2, ordered by name.
        /// </summary>
        public static DataSet GetForComboBox(this IProducts obj, int nManufacturerId, int nProductType)
        {
            return DataAccessCacheExtensions.ToDataSet(
                         (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                             where !Convert.ToBoolean(row["Disabled"]) &&
                             (nManufacturerId > 0 ? Convert.ToInt32(row["ManufacturerId"]) == nManufacturerId : true) &&
                             Convert.ToInt32(row["ProductType"]) == nProductType
                             orderby row["ProductName"]
                             select row).Select(row =>
                                      new
                                      {
                                          Id = Convert.ToInt32(row["productid"]),
                                          Name = Convert.ToString(row["productname"])
                                      })
                      );
        }

        /// <summary>
        /// Works like the overload above, except it takes every product type but educational
        /// materials instead of one type.
        /// </summary>
        public static DataSet GetForComboBox(this IProducts obj, int nManufacturerId)
        {
            return DataAccessCacheExtensions.ToDataSet(
                         (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                          where !Convert.ToBoolean(row["Disabled"]) &&
                          (nManufacturerId > 0 ? Convert.ToInt32(row["ManufacturerId"]) == nManufacturerId : true) &&
                          Convert.ToInt32(row["ProductType"]) != (int)ProductType.EducationalMaterials
                          orderby row["ProductName"]
                          select row).Select(row => 
                                   new
                                   {
                                       Id = Convert.ToInt32(row["productid"]),
                                       Name = Convert.ToString(row["productname"])
                                   })
                      );
        }

        /// <summary>
        /// Each filter can be switched off. A category or manufacturer id of 0 or less matches all
        /// rows, bExcludeEducationalHandouts false keeps educational materials, and
        /// bIncludeCoverWell true keeps CoverWell while still dropping empty names. Disabled rows
        /// are always excluded.
        /// </summary>
        public static DataSet GetForComboBoxWithCategory(this IProducts obj, int nProductCategory, int nManufacturerId, bool bExcludeEducationalHandouts, bool bIncludeCoverWell)
        {
            return DataAccessCacheExtensions.ToDataSet(
                         (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                          where !Convert.ToBoolean(row["Disabled"]) && 
                          (nProductCategory > 0 ? Convert.ToInt32(row["productcategoryid"]) == nProductCategory : true) &&
                          (nManufacturerId > 0 ? Convert.ToInt32(row["ManufacturerId"]) == nManufacturerId : true) && 
                          (bExcludeEducationalHandouts ? Convert.ToInt32(row["ProductType"]) != (int)ProductType.EducationalMaterials : true) &&
                          (bIncludeCoverWell ? Convert.ToString(row["productname"]) != "" : Convert.ToString(row["productname"]) != CoverWellProductName) 
                          orderby row["ProductName"]
                          select row).Select(row =>
                                   new
                                   {
                                       Id = Convert.ToInt32(row["productid"]),
                                       Name = Convert.ToString(row["productname"])
                                   })
            );
        }

        /// <summary>
        /// Returns 0 both for an unknown product id and for a product whose ManufacturerId is 0, so
        /// the two cases look the same to callers.
        /// </summary>
        public static int GetManufacturerIdById(this IProducts obj, int id)
        {
            var productRow = GetById(obj, id);

            if (productRow != null)
            {
                return Convert.ToInt32(productRow["ManufacturerId"]);
            }

            return 0;
        }

        /// <summary>
        /// DataRowCollection.Find searches by the table's primary key and throws
        /// MissingPrimaryKeyException if none is set. A null or empty table returns null without
        /// calling Find.
        /// </summary>
        public static DataRow GetById(this IProducts obj, int id)
        {
            var dt = DataAccessCacheObject.GetCacheDataTable(obj);

            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows.Find(id);
            }

            return null;

        }

        public static void GetCostsById(this IProducts obj, int id, out double dPracticeCost, out double dPatientCost)
        {
            // Both out values are zeroed first so they have a defined value when the product is
            // missing.
            dPracticeCost = dPatientCost = 0;
            var productRow = GetById(obj, id);

            if (productRow != null)
            {
                dPracticeCost = Convert.ToDouble(productRow["LastCost"]);
                dPatientCost  = Convert.ToDouble(productRow["ClientCost"]);
            }
        }

        /// <summary>
        /// Only enabled products can match. The barcode is compared exactly, and the first match in
        /// cache order is returned, or null when there is none.
        /// </summary>
        public static DataRow GetByBarCode(this IProducts obj, string sBarcodeID)
        {
            var foundProduct = from row in DataAccessCacheObject.GetCacheDataRows(obj)
                               where !Convert.ToBoolean(row["Disabled"]) && Convert.ToString(row["BarcodeId"]) == sBarcodeID
                               select row;

            return foundProduct.FirstOrDefault();
        }

        /// <summary>
        /// Returns 0 when no product has this name.
        /// </summary>
        public static int GetIdByName(this IProducts obj, string sProductName)
        {
            var product = GetByName(obj, sProductName);

            if(product != null)
            {
                return Convert.ToInt32(product["productid"]);
            }

            return 0;
        }

        /// <summary>
        /// Unlike GetByNameAndType, this matches on the name alone across all types and includes
        /// disabled products; the first match in cache order wins.
        /// </summary>
        public static DataRow GetByName(this IProducts obj, string sProductName)
        {
            var foundProduct = from row in DataAccessCacheObject.GetCacheDataRows(obj)
                               where Convert.ToString(row["ProductName"]) == sProductName
                               select row;

            return foundProduct.FirstOrDefault();
        }

        /// <summary>
        /// Returns false both when the flag is false and when the id is unknown.
        /// </summary>
        public static bool GetDefaultTaxById(this IProducts obj, int id)
        {
            var productRow = GetById(obj, id);

            if (productRow != null)
            {
                return Convert.ToBoolean(productRow["defaulttaxproduct"]);
            }

            return false;
        }

        /// <summary>
        /// Follows the same pattern for the second tax flag, defaulting to false for an unknown id.
        /// </summary>
        public static bool GetDefaultTax2ById(this IProducts obj, int id)
        {
            var productRow = GetById(obj, id);

            if (productRow != null)
            {
                return Convert.ToBoolean(productRow["defaulttaxproduct2"]);
            }

            return false;
        }

        /// <summary>
        /// Returns false for an unknown id, just as it does when manual descriptions are not
        /// allowed.
        /// </summary>
        public static bool GetAllowManualDescriptionById(this IProducts obj, int id)
        {
            var productRow = GetById(obj, id);

            if (productRow != null)
            {
                return Convert.ToBoolean(productRow["AllowManualDescription"]);
            }

            return false;
        }

        /// <summary>
        /// Returns an empty string for an unknown id.
        /// </summary>
        public static string GetNameById(this IProducts obj, int id)
        {
            var productRow = GetById(obj, id);

            if (productRow != null)
            {
                return Convert.ToString(productRow["ProductName"]);
            }

            return "";
        }

        /// <summary>
        /// strProductsCategoryID is a comma-separated list of category ids, so "3,7" keeps products
        /// in category 3 or 7. A null string throws at the first Length check.
        /// </summary>
        public static DataSet GetForListViewByProductCategoryIds(this IProducts obj, string strProductsCategoryID, bool bShowDisabled, bool bIncludeCoverWell = true)
        {
            var productTypeIds = new List<int>();
            List<int> categoryList = null;

            // An empty string replaces the category filter with a product-type filter built from
            // the ids that SystemList.GetProductTypeIds returns.
            if(strProductsCategoryID.Length <= 0 )
            {
                productTypeIds = SystemList.GetProductTypeIds(obj.Client.SystemList);
            }

            if (strProductsCategoryID.Length > 0)
            {
                // Every comma-separated part must parse as an int. " 3" parses because int.Parse
                // allows surrounding whitespace, but "3," throws FormatException on its empty last
                // part.
                categoryList = strProductsCategoryID.Split(',')
                    .Select(category => int.Parse(category)).ToList();
            }

            return DataAccessCacheExtensions.ToDataSet(
                         (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                          where (bShowDisabled || !Convert.ToBoolean(row["Disabled"])) &&
                          ( strProductsCategoryID.Length > 0 ? categoryList.Contains(Convert.ToInt32(row["ProductCategoryID"])) : Convert.ToInt32(row["ProductID"]) > 0 && productTypeIds.Contains(Convert.ToInt32(row["ProductType"])) ) &&
                          (bIncludeCoverWell ? Convert.ToString(row["productname"]) != "": Convert.ToString(row["productname"]) != CoverWellProductName)
                          orderby row["productname"]
                          select row).Select(row =>
                                  new
                                  {
                                      Id = Convert.ToInt32(row["productid"]),
                                      Name = Convert.ToString(row["productname"])
                                  })
                     );
        }

        /// <summary>
        /// Products in nIds that are disabled are still left out. ProductId is returned as a string
        /// here, unlike the int Id in the combo-box queries.
        /// </summary>
        public static DataSet GetByIds(this IProducts obj, List<int> nIds)
        {
            return DataAccessCacheExtensions.ToDataSet(
                         (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                          where !Convert.ToBoolean(row["Disabled"]) && nIds.Contains(Convert.ToInt32(row["ProductID"]))
                          orderby row["ProductName"]
                          select row).Select(row =>
                                   new
                                   {
                                       ProductId = Convert.ToString(row["ProductID"]),
                                       ProductName = Convert.ToString(row["ProductName"])
                                   })
                      );
        }

        /// <summary>
        /// Left outer join: a product whose ProductCategoryId has no cached category still appears,
        /// with an empty CategoryName. Disabled products are filtered out before the join.
        /// </summary>
        public static DataSet GetForPriceList(this IProducts obj)
        {
            return DataAccessCacheExtensions.ToDataSet(
                         (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                          where !Convert.ToBoolean(row["Disabled"])
                          join productCategories in DataAccessCacheObject.GetCacheDataRows(obj.Client.ProductCategories) on Convert.ToInt32(row["ProductCategoryId"]) equals  Convert.ToInt32(productCategories["ProductCategoryId"]) into productCategoriesJoin
                          from productCategories in productCategoriesJoin.DefaultIfEmpty()
                          select new
                          {
                              ProductId = Convert.ToString(row["ProductId"]),
                              ProductName = Convert.ToString(row["ProductName"]),
                              ProductCategoryId = Convert.ToInt32(row["ProductCategoryId"]),
                              CategoryName = productCategories == null ? "" : Convert.ToString(productCategories["Name"]),
                              Price = Convert.ToDouble(row["ClientCost"])
                          })
                      );
        }

        /// <summary>
        /// Any value other than the three listed types maps to Unknown.
        /// </summary>
        private static string getProductType(int nProductType)
        {
            String strProductType = "Unknown";

            switch (nProductType)
            {
                case (int)ProductType.Implants:
                    strProductType = "Implants";
                    break;

                case (int)ProductType.TissueExpanders:
                    strProductType = "Tissue Expanders";
                    break;

                case (int)ProductType.Products:
                    strProductType = "Product";
                    break;

                default:
                    break;
            }

            return strProductType;
        }

        /// <summary>
        /// Returns 0 when the product is missing.
        /// </summary>
        public static double GetCoverWellPercentChargeById(this IProducts obj, int nProductID)
        {
            var productRow = GetById(obj, nProductID);

            if (productRow != null)
            {
                return Convert.ToDouble(productRow["CoverWellPercentCharge"]);
            }

            return 0;
        }

        public static void UpdateCoverWellPercentChargeIfNeeded(this IProducts obj, int nProductID, double value)
        {
            // Uses exact double equality against the cached value, so passing the current value
            // writes nothing. For a missing product the cached value reads as 0, so any non-zero
            // value triggers the update.
            if (obj.GetCoverWellPercentChargeById(nProductID) != value)
            {
                obj.UpdateCoverWellPercentCharge(nProductID, value);
            }
        }

        /// <summary>
        /// Returns the ids of enabled products flagged AssociatedWithCoverWell, excluding the
        /// CoverWell product itself, in ascending id order.
        /// </summary>
        public static List<int> GetAssociatedWithCoverWell(this IProducts obj)
        {
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    where !Convert.ToBoolean(row["Disabled"]) && Convert.ToBoolean(row["AssociatedWithCoverWell"]) && Convert.ToString(row["productname"]) != CoverWellProductName
                    orderby row["ProductId"]
                    select row).Select(row => Convert.ToInt32(row["ProductId"])).ToList();
        }

        public static bool GetAssociatedWithCoverWellById(this IProducts obj, int nProductID)
        {
            var productRow = GetById(obj, nProductID);

            if (productRow != null)
            {
                return Convert.ToBoolean(productRow["AssociatedWithCoverWell"]);
            }

            return false;
        }

        /// <summary>
        /// Collects only the ids whose cached flag differs from value and sends them in one
        /// UpdateAssociatedWithCoverWell call. Unknown ids read as false, so they are included when
        /// value is true. If no id needs a change, nothing is written.
        /// </summary>
        public static void UpdateAssociatedWithCoverWellIfNeeded(this IProducts obj, List<int> listProducts, bool value)
        {
            var listTemp = new List<int>();

            foreach (var productId in listProducts)
            {
                if (obj.GetAssociatedWithCoverWellById(productId) != value)
                {
                    listTemp.Add(productId);
                }
            }

            if (listTemp.Count > 0)
            {
                obj.UpdateAssociatedWithCoverWell(listTemp, value);
            }
        }
    }
}
