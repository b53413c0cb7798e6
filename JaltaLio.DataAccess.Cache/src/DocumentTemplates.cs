using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Cache;
using JaltaLio.DataAccess.Web;

namespace JaltaLio.DataAccess.Cache
{
    public static class DocumentTemplates
    {
        #region Class - public methods

        public static DataSet GetForListView(this IDocumentTemplates obj, int nTemplateType, bool bShowDisabled, bool bCblPathIntegration, bool bLabCorpIntegration, bool bDPathIntegration)
        {
            // The three integration flags only hide rows of type Document whose TemplateName is
            // exactly "CBLPath", "LabCorp" or "D-Path". The comparison is case sensitive. Rows of
            // any other type with those names are always kept. Ids of 0 or below are always
            // excluded, which also drops templates with negative ids.
            var ds = ((DataAccessCacheObject.GetCacheDataRows(obj)).Where((row) => bShowDisabled || !Convert.ToBoolean(row["Disabled"]))
                          .Where((row) => (Convert.ToInt32(row["TemplateType"]) == nTemplateType
                              && (Convert.ToInt32(row["DocumentTemplateId"]) > 0)
                              && ((Convert.ToInt32(row["TemplateType"]) != (int)DocumentTemplateTypes.Document) || (Convert.ToString(row["TemplateName"]) != "CBLPath") || bCblPathIntegration)
                              && ((Convert.ToInt32(row["TemplateType"]) != (int)DocumentTemplateTypes.Document) || (Convert.ToString(row["TemplateName"]) != "LabCorp") || bLabCorpIntegration)
                              && ((Convert.ToInt32(row["TemplateType"]) != (int)DocumentTemplateTypes.Document) || (Convert.ToString(row["TemplateName"]) != "D-Path") || bDPathIntegration != false)))
                      .OrderBy((row) => row["TemplateName"])
                          .Select((row) => new
                          {
                              DocumentTemplateId = Convert.ToInt32(row["DocumentTemplateId"]),
                              TemplateName = Convert.ToString(row["TemplateName"]),
                              DisplayName = Convert.ToString(row["DisplayName"]),
                              DocumentType = Convert.ToString(row["DocumentType"]),
                              TabValue = Convert.ToString(row["TabValue"]),
                              Disabled = Convert.ToBoolean(row["Disabled"]),
                              TemplateType = Convert.ToString(row["TemplateType"])
                          })).ToDataSet();

            return ds;
        }

        /// <summary>
        /// Gets a dataset containing the enabled document templates that match either of the template types indicated.
        /// </summary>
        public static DataSet GetForListViewByTemplateType(this IDocumentTemplates obj, int nTemplateType1, int nTemplateType2)
        {
            // Rows matching either type are included, and passing the same type twice behaves like
            // a single type filter. Ids of 0 or below are left out. The rows are sorted by
            // TemplateName while Name shows DisplayName when it is filled, so the list may not
            // look alphabetical.
            var ds = ((DataAccessCacheObject.GetCacheDataRows(obj))
                          .Where((row) => ((Convert.ToInt32(row["TemplateType"]) == nTemplateType1)
                              || (Convert.ToInt32(row["TemplateType"]) == nTemplateType2)) && (Convert.ToInt32(row["DocumentTemplateId"]) > 0) && !Convert.ToBoolean(row["Disabled"]))
                      .OrderBy((row) => row["TemplateName"])
                          .Select((row) => new
                          {
                              Id = Convert.ToInt32(row["DocumentTemplateId"]),
                              Name = Convert.ToString(row["DisplayName"]).Length > 0 ? Convert.ToString(row["DisplayName"]) : Convert.ToString(row["TemplateName"])
                          })).ToDataSet();

            return ds;
        }

        /// <summary>
        /// Gets the for list view select.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nTemplateType">Type of the n template.</param>
        /// <param name="nIdsToInclude">The n ids to include.</param>
        /// <param name="nIdsToExclude">The n ids to exclude.</param>
        /// <param name="bUseDisplayName">if set to <c>true</c> [use display name].</param>
        /// <param name="bIncludeDisabled">if set to <c>true</c> [b include disabled].</param>
        /// <returns>System.Data.DataSet.</returns>
        public static DataSet GetForListViewSelect(this IDocumentTemplates obj, int nTemplateType, List<int> nIdsToInclude = null, List<int> nIdsToExclude = null, bool bUseDisplayName = true, bool bIncludeDisabled = false)
        {
            // A template type of 0 means any type. A null include list means no restriction, while
            // an empty include list returns no rows. When an id is on both lists, the exclude list
            // wins. Unlike GetForListView, ids of 0 and below are kept here; negative ids get the
            // " (HTML)" suffix.
            var ds = ((DataAccessCacheObject.GetCacheDataRows(obj))
                          .Where((row) => (bIncludeDisabled || !Convert.ToBoolean(row["Disabled"]))
                              && ((nTemplateType == 0) || (Convert.ToInt32(row["TemplateType"]) == nTemplateType))
                              && ((nIdsToInclude == null) || nIdsToInclude.Contains(Convert.ToInt32(row["DocumentTemplateId"])))
                              && ((nIdsToExclude == null) || !nIdsToExclude.Contains(Convert.ToInt32(row["DocumentTemplateId"]))))
                      .OrderBy((row) => getName(row, bUseDisplayName))
                          .Select((row) => new
                          {
                              Id = Convert.ToInt32(row["DocumentTemplateId"]),
                              Name = getName(row, bUseDisplayName),
                              Disabled = Convert.ToBoolean(row["Disabled"]),
                              ForeColor = Convert.ToBoolean(row["Disabled"])
                            ? "Gray" : ""
                          }))
                              .ToDataSet();

            return ds;
        }

        /// <summary>
        /// Gets a dataset containing the enabled document templates that can be synchronized to MyJaltaLio.
        /// </summary>
        public static DataSet GetForListViewSyncToMyJaltaLio(this IDocumentTemplates obj)
        {
            // Ids of 0 and below are not filtered out here.
            var ds = ((DataAccessCacheObject.GetCacheDataRows(obj))
                          .Where((row) => !Convert.ToBoolean(row["Disabled"]) && (Convert.ToInt32(row["TemplateType"]) == (int)DocumentTemplateTypes.SyncToMyJaltaLio))
                      .OrderBy((row) => getName(row, true))
                          .Select((row) => new
                          {
                              Id = Convert.ToInt32(row["DocumentTemplateId"]),
                              Name = getName(row, true),
                              SyncToMyPN = Convert.ToBoolean(row["SyncToMyPN"]),
                              SyncToMyPNRequired = Convert.ToBoolean(row["SyncToMyPNRequired"]),
                              Enabled = !Convert.ToBoolean(row["SyncToMyPNRequired"])
                          }))
                              .ToDataSet();

            return ds;
        }

        /// <summary>
        /// Gets for combo box.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nTemplateType">Type of the n template.</param>
        /// <param name="bUseDisplayName">if set to <c>true</c> [use display name].</param>
        /// <returns>System.Data.DataSet.</returns>
        public static DataSet GetForComboBox(this IDocumentTemplates obj, int nTemplateType = 0, bool bUseDisplayName = true)
        {
            // A template type of 0 means all types. Only enabled templates are included.
            var ds = ((DataAccessCacheObject.GetCacheDataRows(obj))
                          .Where((row) => !Convert.ToBoolean(row["Disabled"])
                              && ((nTemplateType == 0) || (Convert.ToInt32(row["TemplateType"]) == nTemplateType)))
                      .OrderBy((row) => getName(row, bUseDisplayName))
                          .Select((row) => new
                          {
                              Id = Convert.ToInt32(row["DocumentTemplateId"]),
                              Name = getName(row, bUseDisplayName)
                          })).ToDataSet();

            return ds;
        }

        /// <summary>
        /// Gets the for combo box appointments.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nTemplateType">Type of the n template.</param>
        /// <returns>System.Data.DataSet.</returns>
        public static DataSet GetForComboBoxAppointments(this IDocumentTemplates obj, int nTemplateType = 0)
        {
            // The placeholder entry with Id -1 is built first so that it comes first. Merge
            // appends the template rows after it.
            DataSet dsCombo = new[] { new { Id = -1, Name = "<Display Template Menu>" } }.ToDataSet();
            var ds = obj.GetForComboBox(nTemplateType);

            // When the combo query yields no table, the result holds only the placeholder.
            if ((ds != null) && (ds.Tables.Count > 0))
            {
                dsCombo.Merge(ds);
            }
            return dsCombo;
        }

        /// <summary>
        /// Gets a data table containing document templates that are due to be synchronized to MyJaltaLio.
        /// </summary>
        public static DataTable GetForMyJaltaLioSync(this IDocumentTemplates obj, int nHL7MessageServerId)
        {
            // SingleOrDefault throws if more than one server row has this id. Convert.ToDateTime
            // throws on a DBNull ConsentFormsLastSynched, so the matching server row must hold a
            // date.
            var hl7MessageServer = (from rowHL7MessageServers in (DataAccessCacheObject.GetCacheDataRows(obj.Client.HL7MessageServers)).Where((rowHL7MessageServers) => Convert.ToInt32(rowHL7MessageServers["HL7MessageServerID"]) == nHL7MessageServerId)
                                    select new
                                    {
                                        ConsentFormsLastSynched = Convert.ToDateTime(rowHL7MessageServers["ConsentFormsLastSynched"])
                                    }).SingleOrDefault();
            // Modified reads hl7MessageServer.ConsentFormsLastSynched. hl7MessageServer is null
            // when no server row matches nHL7MessageServerId, or when the matching row is filtered
            // out by the query above. In that case every template that passes the filter is
            // marked Modified.
            var ds = ((DataAccessCacheObject.GetCacheDataRows(obj)).Where((rowDocumentTemplates) => (Convert.ToInt32(rowDocumentTemplates["TemplateType"]) == (int)DocumentTemplateTypes.SyncToMyJaltaLio)
                                                   && (Convert.ToBoolean(rowDocumentTemplates["SyncToMyPN"]) == true)
                                                   && (Convert.ToBoolean(rowDocumentTemplates["UploadedToMyJaltaLio"]) == false))
                      .OrderBy((rowDocumentTemplates) => rowDocumentTemplates["TemplateName"])
                          .Select((rowDocumentTemplates) => new
                          {
                              DocumentTemplateId = Convert.ToInt32(rowDocumentTemplates["DocumentTemplateId"]),
                              TemplateName = Convert.ToString(rowDocumentTemplates["TemplateName"]),
                              Disabled = Convert.ToBoolean(rowDocumentTemplates["Disabled"]),
                              SyncToMyPN = Convert.ToBoolean(rowDocumentTemplates["SyncToMyPN"]),
                              SyncToMyPNRequired = Convert.ToBoolean(rowDocumentTemplates["SyncToMyPNRequired"]),
                              HasTemplateRtf = (Convert.ToInt32(rowDocumentTemplates["TemplateRtfStorageId"]) > 0),
                              Modified = ((hl7MessageServer == null) || (hl7MessageServer.ConsentFormsLastSynched < Convert.ToDateTime(rowDocumentTemplates["LastModified"]))),
                              TemplateRtfStorageId = Convert.ToInt32(rowDocumentTemplates["TemplateRtfStorageId"])
                          }))
                              .ToDataTable();

            return ds;
        }

        /// <summary>
        /// Gets the by identifier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nId">The n identifier.</param>
        /// <returns>System.Data.DataRow.</returns>
        public static DataRow GetById(this IDocumentTemplates obj, int nId)
        {
            // Rows.Find needs a primary key on the cached table. It is assumed to be
            // DocumentTemplateId, since callers pass template ids. The function returns null both
            // for an empty or missing table and for an unknown id.
            var dt = DataAccessCacheObject.GetCacheDataTable(obj);
            if ((dt != null) && (dt.Rows.Count > 0))
            {
                return dt.Rows.Find(nId);
            }
            return null;
        }

        /// <summary>
        /// Gets name of the template by identifier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nId">The n identifier.</param>
        /// <returns>System.String.</returns>
        public static string GetTemplateNameById(this IDocumentTemplates obj, int nId)
        {
            var row = obj.GetById(nId);
            if (row != null)
            {
                return Convert.ToString(row["TemplateName"]);
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the tab value by identifier.
        /// </summary>
        /// <param name="nId">The n identifier.</param>
        public static string GetTabValueById(this IDocumentTemplates obj, int nId)
        {
            var row = obj.GetById(nId);
            if (row != null)
            {
                return Convert.ToString(row["TabValue"]);
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the type by identifier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nId">The n identifier.</param>
        /// <returns>System.Int32.</returns>
        public static int GetTemplateTypeById(this IDocumentTemplates obj, int nId)
        {
            var row = obj.GetById(nId);
            if (row != null)
            {
                return Convert.ToInt32(row["TemplateType"]);
            }
            // A return of 0 means the template was not found. It can also be a real stored value,
            // so callers cannot tell the two apart.
            return 0;
        }

        /// <summary>
        /// Gets the lightning method by identifier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nId">The n identifier.</param>
        /// <returns>System.Int32.</returns>
        public static int GetLightningMethodById(this IDocumentTemplates obj, int nId)
        {
            var row = obj.GetById(nId);
            if (row != null)
            {
                return Convert.ToInt32(row["LightningMethod"]);
            }
            return 0;
        }

        /// <summary>
        /// Gets the document type by identifier.
        /// </summary>
        public static string GetDocumentTypeById(this IDocumentTemplates obj, int nId)
        {
            var row = obj.GetById(nId);
            if (row != null)
            {
                return Convert.ToString(row["DocumentType"]);
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the document header identifier by identifier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nId">The n identifier.</param>
        /// <returns>System.Int32.</returns>
        public static int GetDocumentHeaderIdById(this IDocumentTemplates obj, int nId)
        {
            var row = obj.GetById(nId);
            if (row != null)
            {
                return Convert.ToInt32(row["DocumentHeaderId"]);
            }
            // Not found is reported as -1 here rather than 0.
            return -1;
        }

        /// <summary>
        /// Gets the type of the object by identifier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nId">The n identifier.</param>
        /// <returns>System.Int32.</returns>
        public static int GetObjectTypeById(this IDocumentTemplates obj, int nId)
        {
            var row = obj.GetById(nId);
            if (row != null)
            {
                return Convert.ToInt32(row["objecttype"]);
            }
            return 0;
        }

        /// <summary>
        /// Gets the identifier of the document template that matches a template name and template type.
        /// </summary>
        public static int GetIdByTemplateName(this IDocumentTemplates obj, string strTemplateName, int nTemplateType)
        {
            // The lookup compares exact, case-sensitive names. When several rows share a name and
            // type, the first row in cache order wins. 0 means no match.
            var row = (DataAccessCacheObject.GetCacheDataRows(obj))
                    .Where((rowTemplate) => (Convert.ToString(rowTemplate["TemplateName"]) == strTemplateName) && 
                        (Convert.ToInt32(rowTemplate["TemplateType"]) == nTemplateType))
                       .FirstOrDefault();
            if (row != null)
            {
                return Convert.ToInt32(row["DocumentTemplateId"]);
            }
            return 0;
        }

        /// <summary>
        /// Gets the type of the template by template name.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="strTemplateName">Name of the string template.</param>
        /// <returns>System.Int32.</returns>
        public static int GetTemplateTypeByTemplateName(this IDocumentTemplates obj, string strTemplateName)
        {
            // The first row with this name in cache order decides the result, whatever its type. 0
            // means no match.
            var row = (DataAccessCacheObject.GetCacheDataRows(obj)).Where((rowTemplate) => Convert.ToString(rowTemplate["TemplateName"]) == strTemplateName)
                       .FirstOrDefault();
            if (row != null)
            {
                return Convert.ToInt32(row["templatetype"]);
            }
            return 0;
        }

        /// <summary>
        /// Gets the template RTF storage identifier by identifier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nId">The n identifier.</param>
        /// <returns>System.Int32.</returns>
        public static int GetTemplateRtfStorageIdByIdCache(this IDocumentTemplates obj, int nId)
        {
            // If nothing matches, FirstOrDefault returns 0.
            return (from row in (DataAccessCacheObject.GetCacheDataRows(obj)).Where((row) => Convert.ToInt32(row["DocumentTemplateId"]) == nId)
                    select Convert.ToInt32(row["TemplateRtfStorageId"])).FirstOrDefault();
        }

        /// <summary>
        /// Gets whether the document template has been disabled; an unknown template counts as disabled.
        /// </summary>
        public static bool GetDisabledById(this IDocumentTemplates obj, int nId)
        {
            var row = obj.GetById(nId);
            if (row != null)
            {
                return Convert.ToBoolean(row["Disabled"]);
            }
            // An unknown id counts as disabled, so callers treat a missing template as unusable.
            return true;
        }

        /// <summary>
        /// Gets the name by identifier.
        /// </summary>
        public static string GetNameById(this IDocumentTemplates obj, int nId)
        {
            var row = obj.GetById(nId);
            if (row != null)
            {
                // Unlike the list methods, this passes appendHtml false, so no " (HTML)" suffix is
                // added.
                return getName(row, true, false);
            }
            return "";
        }

        /// <summary>
        /// Gets the name of the HTML by identifier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nId">The n identifier.</param>
        /// <returns>System.String.</returns>
        public static string GetHtmlNameById(this IDocumentTemplates obj, int nId)
        {
            var row = obj.GetById(nId);
            if (row != null)
            {
                return getName(row, true, true);
            }
            return "";
        }

        /// <summary>
        /// Gets the ids by sync to my pn.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>List&lt;System.Int32&gt;.</returns>
        public static List<int> GetIdsBySyncToMyPN(this IDocumentTemplates obj)
        {
            List<int> result = new List<int>();

            // SyncToMyPN may be DBNull here, so DBNull is mapped to 0 (false) before the
            // conversion. The other methods in this class convert the same column directly, and
            // Convert.ToBoolean(DBNull.Value) throws.
            var ds = ((DataAccessCacheObject.GetCacheDataRows(obj)).Where((row) => Convert.ToBoolean(row["SyncToMyPN"] == DBNull.Value ? 0 : row["SyncToMyPN"]))
                      .OrderBy((row) => row["TemplateName"])
                          .Select((row) => new { Id = Convert.ToInt32(row["DocumentTemplateId"]) })).ToDataSet();

            // The results are copied through a DataSet, and the list keeps the TemplateName order.
            if ((ds != null)
                && (ds.Tables.Count > 0))
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    result.Add(Convert.ToInt32(row["Id"]));
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the ids from package.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nPackageId">The n package identifier.</param>
        /// <param name="nTemplateType">Type of the n template.</param>
        /// <returns>List&lt;System.Int32&gt;.</returns>
        public static List<int> GetIdsFromPackage(this IDocumentTemplates obj, int nPackageId, int nTemplateType)
        {
            // The join keys are the boxed column values, so the Id types in both tables must match
            // for rows to pair up. A template listed twice in the package appears twice in the
            // result.
            var ds = (from row in ((DataAccessCacheObject.GetCacheDataRows(obj)).Join(
                       DataAccessCacheObject.GetCacheDataRows(obj.Client.PackageDocumentTemplates),
                       (row => row["DocumentTemplateId"]),
                       (rowPackage => rowPackage["DocumentTemplateId"]),
                           (row, rowPackage) => new { row = row, rowPackage = rowPackage })
                       .Where((a) => (Convert.ToBoolean(a.row["Disabled"]) == false) && (Convert.ToInt32(a.rowPackage["PackageId"]) == nPackageId) && (Convert.ToInt32(a.row["templatetype"]) == nTemplateType))
                       .OrderBy((a) => a.row["TemplateName"])
                           .Select((a) => Convert.ToInt32(a.row["DocumentTemplateId"])))
                              select row).ToList();
            return ds;
        }

        /// <summary>
        /// Gets the by object identifier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nObjectId">The n object identifier.</param>
        /// <returns>System.Data.DataSet.</returns>
        public static DataSet GetByObjectId(this IDocumentTemplates obj, int nObjectId)
        {
            // DocumentTemplateId is compared with nObjectId. The result can hold at most one row
            // per id, and it is returned as a DataSet rather than a DataRow.
            var ds = ((DataAccessCacheObject.GetCacheDataRows(obj)).Where((row) => Convert.ToInt32(row["DocumentTemplateId"]) == nObjectId)
                      .OrderBy((row) => row["TemplateName"])
                          .Select((row) => new
                          {
                              DocumentTemplateId = Convert.ToInt32(row["DocumentTemplateId"]),
                              TemplateType = Convert.ToInt32(row["TemplateType"]),
                              TemplateName = Convert.ToString(row["TemplateName"]),
                              DisplayName = Convert.ToString(row["DisplayName"])
                          })).ToDataSet();

            return ds;
        }

        /// <summary>
        /// Gets from package cache.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nPackageId">The n package identifier.</param>
        /// <returns>System.Data.DataSet.</returns>
        public static DataSet GetFromPackageCache(this IDocumentTemplates obj, int nPackageId)
        {
            // Only enabled templates are included. Any template that is linked to the package more
            // than once appears once per link. Any of the storage-id columns holding DBNull would
            // make Convert.ToInt32 throw.
            var ds = (from row in ((DataAccessCacheObject.GetCacheDataRows(obj)).Join(
                       DataAccessCacheObject.GetCacheDataRows(obj.Client.PackageDocumentTemplates),
                       (row => row["DocumentTemplateId"]),
                       (rowPackage => rowPackage["DocumentTemplateId"]),
                           (row, rowPackage) => new { row = row, rowPackage = rowPackage })
                       .Where((a) => (Convert.ToBoolean(a.row["Disabled"]) == false) && (Convert.ToInt32(a.rowPackage["PackageId"]) == nPackageId))
                       .OrderBy((a) => a.row["TemplateName"])
                           .Select((a) => new
                           {
                               DocumentTemplateId = Convert.ToInt32(a.row["DocumentTemplateId"]),
                               TemplateType = Convert.ToInt32(a.row["TemplateType"]),
                               TemplateName = Convert.ToString(a.row["TemplateName"]),
                               DisplayName = Convert.ToString(a.row["DisplayName"]),
                               ObjectType = Convert.ToInt32(a.row["ObjectType"]),
                               FileStorageId = Convert.ToInt32(a.row["FileStorageId"]),
                               TemplateRtfStorageId = Convert.ToInt32(a.row["TemplateRtfStorageId"]),
                               TemplatePdfStorageId = Convert.ToInt32(a.row["TemplatePdfStorageId"])
                           }))
                              select row).ToDataSet();
            return ds;
        }

        /// <summary>
        /// Gets the by template type.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nTemplateType">Type of the n template.</param>
        /// <returns>System.Data.DataSet.</returns>
        public static DataSet GetByTemplateType(this IDocumentTemplates obj, int nTemplateType)
        {
            // Only enabled templates are included, ordered by TemplateName.
            var ds = ((DataAccessCacheObject.GetCacheDataRows(obj)).Where((row) => Convert.ToBoolean(row["Disabled"]) == false
                && Convert.ToInt32(row["TemplateType"]) == nTemplateType)
                      .OrderBy((row) => row["TemplateName"])
                          .Select((row) => new
                          {
                              DocumentTemplateId = Convert.ToInt32(row["DocumentTemplateId"]),
                              TemplateType = Convert.ToInt32(row["TemplateType"]),
                              TemplateName = Convert.ToString(row["TemplateName"]),
                              DisplayName = Convert.ToString(row["DisplayName"])
                          })).ToDataSet();

            return ds;
        }

        /// <summary>
        /// Gets the email subject by identifier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="nId">The n identifier.</param>
        /// <returns>System.String.</returns>
        public static string GetEmailSubjectById(this IDocumentTemplates obj, int nId)
        {
            var row = obj.GetById(nId);
            if (row != null)
            {

                // An empty DisplayName falls back to TemplateName. No " (HTML)" suffix is ever
                // added here.
                if (Convert.ToString(row["DisplayName"]).Length > 0)
                    return Convert.ToString(row["DisplayName"]);
                return Convert.ToString(row["TemplateName"]);
            }
            return string.Empty;
        }

        #endregion

        #region private statements

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="bUseDisplayName">if set to <c>true</c> [use display name].</param>
        /// <param name="appendHtml">if set to <c>true</c> [append HTML].</param>
        /// <returns>System.String.</returns>
        private static string getName(DataRow dataRow, bool bUseDisplayName, bool appendHtml = true)
        {
            // Returns an empty string for a null row. DisplayName and TemplateName each serve as
            // the fallback for the other, so a row with only one of them filled still gets a name.
            // Example: DisplayName "" and TemplateName "Consent" give "Consent" whichever flag is
            // passed.
            string result = "";
            if (dataRow != null)
            {
                int nId = Convert.ToInt32(dataRow["DocumentTemplateId"]);
                string strTemplateName = Convert.ToString(dataRow["TemplateName"]);
                string strDisplayName = Convert.ToString(dataRow["DisplayName"]);
                if (bUseDisplayName)
                {
                    result = strDisplayName.Length > 0 ? strDisplayName : strTemplateName;
                }
                else
                {
                    result = strTemplateName.Length > 0 ? strTemplateName : strDisplayName;
                }
                // Templates with a negative DocumentTemplateId get " (HTML)" added to the chosen
                // name. Callers that pass no third argument, such as the list and combo queries,
                // sort by this suffixed text, so "Consent (HTML)" sorts after "Consent".
                if (appendHtml && nId < 0)
                {
                    result += " (HTML)";
                }
            }
            return result;
        }

        #endregion
    }
}
