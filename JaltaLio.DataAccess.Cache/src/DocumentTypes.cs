/*
 * Extension methods on IDocumentTypes that answer document-type queries from the rows
 * DataAccessCacheObject holds for the instance. The list and combo methods filter the rows, sort
 * them by DocumentTypeName and project them into anonymous objects, which ToDataSet turns into a
 * DataSet. The id-based getters all go through GetById, a primary-key lookup on the cached
 * DataTable. Each getter returns its own fallback when no row matches.
 */
#region Using Directives

using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class DocumentTypes
    {
        /// <summary>
        /// With the default bShowDisabled = true every cached row is returned; passing false drops
        /// rows whose Disabled flag is true. Column names appear in mixed casing, which works
        /// because DataRow name lookup falls back to a case-insensitive match.
        /// </summary>
        public static DataSet GetForListView(this IDocumentTypes obj, bool bShowDisabled = true)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => bShowDisabled || !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["DocumentTypeName"])
                .Select(row => new
                {
                    DocumentTypeId = Convert.ToInt32(row["documenttypeid"]),
                    DocumentTypeName = Convert.ToString(row["documenttypename"]),
                    DocumentTypeDesc = Convert.ToString(row["documenttypedesc"]),
                    Extension = Convert.ToString(row["extension"]),
                    Disabled = Convert.ToBoolean(row["Disabled"]),
                })
                .ToDataSet();
        }

        public static DataSet GetByExtensionsForListView(this IDocumentTypes obj, string strExtension1, string strExtension2, string strExtension3)
        {
            // Empty arguments are skipped, so ("pdf", "", "") filters on one extension. Each
            // argument must be non-null because its Length is read.
            List<string> lstExtensions = new List<string>();
            if (strExtension1.Length > 0)
                lstExtensions.Add(strExtension1);
            if (strExtension2.Length > 0)
                lstExtensions.Add(strExtension2);
            if (strExtension3.Length > 0)
                lstExtensions.Add(strExtension3);

            // Disabled types are always excluded here, unlike GetForListView, and the output has
            // no Disabled column.
            var rslt = DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["DocumentTypeName"])
                .Select(row => new
                {
                    DocumentTypeId = Convert.ToInt32(row["documenttypeid"]),
                    DocumentTypeName = Convert.ToString(row["documenttypename"]),
                    DocumentTypeDesc = Convert.ToString(row["documenttypedesc"]),
                    Extension = Convert.ToString(row["extension"]),
                });

            // When all three arguments are empty, no extension filter is added and every enabled
            // type is returned. Matching uses List.Contains, so it is exact and case-sensitive.
            if (lstExtensions.Count > 0)
                rslt = rslt.Where(x => lstExtensions.Contains(x.Extension));

            return rslt.ToDataSet();
        }

        /// <summary>
        /// A row passes when it is enabled and either it matches strExtension, or strExtension2 is
        /// non-empty and matches. An empty strExtension makes the first test true, so ("", "doc")
        /// returns every enabled type and strExtension2 has no effect. ("pdf", "doc") returns the
        /// pdf and doc types.
        /// </summary>
        public static DataSet GetForComboBox(this IDocumentTypes obj, string strExtension="", string strExtension2 = "")
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row =>
                           !Convert.ToBoolean(row["Disabled"]) &&
                           ((strExtension.Length > 0 ? Convert.ToString(row["Extension"]) == strExtension : true) ||
                            (strExtension2.Length > 0 ? Convert.ToString(row["Extension"]) == strExtension2 : false)
                           )
                      )
                .OrderBy(row => row["DocumentTypeName"])
                .Select(row => new
                {
                    DocumentTypeId = Convert.ToInt32(row["documenttypeid"]),
                    DocumentTypeName = Convert.ToString(row["documenttypename"]),
                    Extension = Convert.ToString(row["extension"]),
                })
                .ToDataSet();
        }

        /// <summary>
        /// The name comparison is exact and case-sensitive, while GetIdByDocumentTypeName ignores
        /// case. A name can therefore exist for one method and not the other.
        /// </summary>
        public static bool ExistsByDocumentTypeName(this IDocumentTypes obj, string strDocumentTypeName)
        {
            return DataAccessCacheObject
            .GetCacheDataRows(obj)
            .Where(row => Convert.ToString(row["DocumentTypeName"]) == strDocumentTypeName).Count() > 0;
        }

        /// <summary>
        /// Returns null when the cached table is missing or empty. Otherwise Rows.Find uses the
        /// table's primary key and returns null when no row has that key.
        /// </summary>
        public static DataRow GetById(this IDocumentTypes obj, int nId)
        {
            DataTable dt = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(nId);
            return null;
        }

        /// <summary>
        /// Both sides are lowercased, so the match ignores case. Because FirstOrDefault runs over
        /// int, a missing name yields 0, and the first matching row in cache order wins when names
        /// repeat.
        /// </summary>
        public static int GetIdByDocumentTypeName(this IDocumentTypes obj, string strDocumentTypeName)
        {
            return DataAccessCacheObject
            .GetCacheDataRows(obj)
            .Where(row => Convert.ToString(row["DocumentTypeName"]).ToLower() == strDocumentTypeName.ToLower())
            .Select(row => Convert.ToInt32(row["documenttypeid"]))
            .FirstOrDefault();
        }

        /// <summary>
        /// Case-sensitive match. Returns null, not an empty string, when no type has this name.
        /// </summary>
        public static string GetExtensionByDocumentTypeName(this IDocumentTypes obj, string strDocumentTypeName)
        {
            return DataAccessCacheObject
            .GetCacheDataRows(obj)
            .Where(row => Convert.ToString(row["DocumentTypeName"]) == strDocumentTypeName)
            .Select(row => Convert.ToString(row["extension"]))
            .FirstOrDefault();
        }

        /// <summary>
        /// Returns -1 when no row has this id. The sibling getters below fall back to string.Empty
        /// and 0 instead.
        /// </summary>
        public static int GetDocumentStorageLocationIdById(this IDocumentTypes obj, int nId)
        {
            DataRow dr = GetById(obj, nId);
            if (dr != null)
                return Convert.ToInt32(dr["documentstoragelocationid"]);
            return -1;
        }

        public static string GetDocumentTypeNameById(this IDocumentTypes obj, int nId)
        {
            DataRow dr = GetById(obj, nId);
            if (dr != null)
                return Convert.ToString(dr["documenttypename"]);
            return string.Empty;
        }

        /// <summary>
        /// Returns 0 when the id is not found. A caller cannot tell that apart from a stored 0.
        /// </summary>
        public static int GetMetaDataStorageLocationIdById(this IDocumentTypes obj, int nId)
        {
            DataRow dr = GetById(obj, nId);
            if (dr != null)
                return Convert.ToInt32(dr["MetaDataStorageLocationId"]);
            return 0;
        }
    }
}
