/*
 * Manages a patient's injectable treatment records: their list and menu queries, joined reports of
 * lots and injection sites, and the diagram image kept in Storage. Rows are soft-deleted
 * (DeletedUserId, then a date), every read filters on DeletedUserId=0, and changes to the record
 * itself are written to ClinicalAuditTrail. The image path runs from Insert, which can copy a
 * template image's stored file into the new record's storage slot, to GetImage, which downloads
 * that file and may upscale it once, upload it back, and clear the Resize flags so later reads
 * skip the step. TotalUnits is a cached sum of the injection-site units, and UpdateTotalUnits has
 * to run again after those sites change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalInjectables : DataAccessObject, IClinicalInjectables
    {

        /// <summary>
        /// Tag1 is the stored LastToolUsed. When that is 0, a value is derived from the default
        /// markup tool of the Images row linked through the injectabletype whose label equals this
        /// injectable's name: 0 or NULL gives 11, 1 gives 21, 2 gives 31, 3 gives 41, 4 gives 51,
        /// and any other value gives NULL. Tag2 to Tag4 carry Resize, ResizeMaxWidth and StorageId,
        /// the inputs the four-argument GetImage takes.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = @"SELECT cinjectableid,
                                DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                injectable,
                                format(totalunits,2) as totalunits,
                                IF(LastToolUsed = 0,
                                    (SELECT CASE WHEN IFNULL(Images.defaultmarkuptool, 0) = 0 THEN 11
                                                 WHEN IFNULL(Images.defaultmarkuptool, 0) = 1 THEN 21
                                                 WHEN IFNULL(Images.defaultmarkuptool, 0) = 2 THEN 31
                                                 WHEN IFNULL(Images.defaultmarkuptool, 0) = 3 THEN 41
                                                 WHEN IFNULL(Images.defaultmarkuptool, 0) = 4 THEN 51
                                            END AS LastToolUsed
                                     FROM Images
                                     WHERE Images.imageid = (SELECT imageid FROM injectabletype WHERE label = ClinicalInjectables.injectable LIMIT 1)),
                                  LastToolUsed) AS Tag1,
                                ClinicalInjectables.Resize AS Tag2,
                                ClinicalInjectables.ResizeMaxWidth AS Tag3,
                                ClinicalInjectables.StorageId AS Tag4
                          FROM ClinicalInjectables
                          WHERE PatientId=?patientid 
                          AND DeletedUserId=0 
                          ORDER BY DATE(entrydate) DESC, CInjectableId DESC";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(sSql, oParams);
        }

        /// <summary>
        /// Builds "date - injectable" labels for the six newest non-deleted records.
        /// GetByPatientForComboBox returns the same labels without the limit.
        /// </summary>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = @"SELECT cinjectableid, CONCAT(DATE_FORMAT(entrydate,'%m/%d/%Y'), ' - ', injectable) as label FROM ClinicalInjectables WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 6";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(sSql, oParams);
        }

        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = @"SELECT cinjectableid, CONCAT( DATE_FORMAT(entrydate,'%m/%d/%Y'), ' - ', injectable) as label FROM clinicalinjectables WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(sSql, oParams);
        }

        /// <summary>
        /// Produces one row per non-deleted injection site of this injectable, joined to the site's
        /// lot, through a comma join. Sites are ordered by Site + 0, which MySQL evaluates
        /// numerically, so "2" comes before "10", and text sites such as "A" evaluate to 0 and sort
        /// first. The plain Site column then breaks ties by text, and Units breaks the rest.
        /// </summary>
        public DataSet GetInfoById(int nCInjectableID)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = @"SELECT ClinicalInjectables.CInjectableId as item, ClinicalInjectables.EntryDate, ClinicalInjectables.Injectable, ClinicalInjectableLots.LotNumber, ClinicalInjectableLots.ExpirationDate, ClinicalInjectableLots.Dilution, ClinicalInjectionSites.Site, ClinicalInjectionSites.Units, ClinicalInjectionSites.Comments, ClinicalInjectables.TotalUnits FROM ClinicalInjectables, ClinicalInjectionSites, ClinicalInjectableLots WHERE ClinicalInjectables.CInjectableId=?cinjectableid AND ClinicalInjectionSites.PatientId=ClinicalInjectables.PatientId AND ClinicalInjectionSites.CInjectableID=ClinicalInjectables.CInjectableID AND ClinicalInjectionSites.DeletedUserId=0 AND ClinicalInjectionSites.CInjectableLotID=ClinicalInjectableLots.CInjectableLotID ORDER BY ClinicalInjectionSites.Site + 0, ClinicalInjectionSites.Site, ClinicalInjectionSites.Units";

            oParams = new Dictionary<string, Object>() {
                { "?cinjectableid", nCInjectableID }
            };

            return Client.GetDataSet(sSql, oParams);
        }

        public DataRow GetById(int nCInjectableID)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "SELECT * FROM ClinicalInjectables WHERE CInjectableId=?cinjectableid";

            oParams = new Dictionary<string, Object>() {
                { "?cinjectableid", nCInjectableID }
            };

            return Client.GetDataRow(sSql, oParams);
        }

        /// <summary>
        /// Ties on EntryDate go to the higher id, so the record created later wins.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = @"SELECT CInjectableId 
                        FROM ClinicalInjectables 
                        WHERE PatientId=?patientid
                        AND DeletedUserId=0 ORDER BY EntryDate Desc, CInjectableId DESC LIMIT 1";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId }
            };

            return Client.GetValue<int>(sSql, oParams);
        }

        /// <summary>
        /// Passes the table, key column and storage column names to Storage.GetStorageIdBy, which
        /// resolves this record's storage slot.
        /// </summary>
        public int GetStorageIdById(int nCInjectableID)
        {
            return Client.Storage.GetStorageIdBy("ClinicalInjectables", "CInjectableId", nCInjectableID, "StorageId", "ClinicalInjectables", true, "png", null);
        }

        /// <summary>
        /// Loads both lists for one injectable into a single DataSet, as tables named
        /// ClinicalInjectableLots and ClinicalInjectionSites.
        /// </summary>
        public DataSet GetLotsAndInjectionSitesByPatientForListViews(int nPatientId, int nCInjectableID)
        {
            DataSet ds = new DataSet();

            ds.AddDataTables(Client.ClinicalInjectableLots.GetByPatientForListView(nPatientId, nCInjectableID), "ClinicalInjectableLots");
            ds.AddDataTables(Client.ClinicalInjectionSites.GetByPatientForListView(nPatientId, nCInjectableID), "ClinicalInjectionSites");

            return ds;
        }

        /// <summary>
        /// The row is inserted and audited first, so that GetStorageIdById can find it when it
        /// looks up the storage slot. Only when nImageId is positive is that image's stored file
        /// copied into the new record's slot; otherwise the record starts with no image copied.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, string strInjectable, int nImageId)
        {
            string sSql;
            Dictionary<string, Object> oParams;
            int id, new_id;

            sSql = "INSERT INTO ClinicalInjectables (PatientId, EntryDate, Injectable, UserID) VALUES (?patientid,?entrydt,?injectable,?userid)";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId },
                { "?entrydt", dtEntry },
                { "?injectable", strInjectable },
                { "?userid", Client.LoggedUserId }
            };

            id = Client.Execute(sSql, oParams);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalInjectables, id, (int)Actions.ActionAdd);

            if (nImageId > 0)
            {
                int new_storage_id = Client.ClinicalInjectables.GetStorageIdById(id);
                int storage_id = Client.Images.GetStorageIdById(nImageId);
                Client.Storage.Copy(storage_id, new_storage_id);
            }

            return id;
        }

        /// <summary>
        /// Changes only EntryDate and Injectable. UserID, TotalUnits and the image fields stay as
        /// they are.
        /// </summary>
        public void Update(int nPatientId, int nCInjectableID, DateTime dtEntry, string strInjectable)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "UPDATE ClinicalInjectables SET EntryDate=?entrydt, Injectable=?injectable WHERE CInjectableId=?cinjectableid";

            oParams = new Dictionary<string, Object>() {
                { "?entrydt", dtEntry },
                { "?injectable", strInjectable },
                { "?cinjectableid", nCInjectableID }
            };

            Client.Execute(sSql, oParams);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalInjectables, nCInjectableID, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Recomputes TotalUnits from the non-deleted sites of this injectable. If no such site
        /// exists, SUM yields NULL, so TotalUnits becomes NULL rather than 0. The id is bound
        /// twice, under two placeholder names, because it appears in both the subquery and the
        /// outer WHERE.
        /// </summary>
        public void UpdateTotalUnits(int nCInjectableID)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "UPDATE ClinicalInjectables SET TotalUnits = (SELECT SUM(units) FROM ClinicalInjectionSites WHERE cinjectableid=?cinjectableid1 AND DeletedUserId=0) WHERE CInjectableId=?cinjectableid2";

            oParams = new Dictionary<string, Object>() {
                { "?cinjectableid1", nCInjectableID },
                { "?cinjectableid2", nCInjectableID }
            };

            Client.Execute(sSql, oParams);
        }

        /// <summary>
        /// Stores the tool code that the list view returns as Tag1 when it is not 0.
        /// </summary>
        public void UpdateLastToolUsed(int nCInjectableID, int nLastToolUsed)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "UPDATE ClinicalInjectables SET LastToolUsed=?LastToolUsed WHERE CInjectableId=?cinjectableid";

            oParams = new Dictionary<string, Object>() {
                { "?LastToolUsed", nLastToolUsed },
                { "?cinjectableid", nCInjectableID }
            };

            Client.Execute(sSql, oParams);
        }

        /// <summary>
        /// Sets Resize to false and ResizeMaxWidth to 0, which turns off the upscaling condition in
        /// GetImage for this record.
        /// </summary>
        public void UpdateNotResize(int nCInjectableID)
        {
            string sSql;
            Dictionary<string, object> oParams;

            sSql = "UPDATE ClinicalInjectables SET Resize = ?Resize, ResizeMaxWidth = ?ResizeMaxWidth WHERE CInjectableId = ?CInjectableId";

            oParams = new Dictionary<string, object>() {
                { "?Resize", false },
                { "?ResizeMaxWidth", 0 },
                { "?CInjectableId", nCInjectableID }
            };

            Client.Execute(sSql, oParams);
        }

        public void Delete(int nPatientId, int nCInjectableID)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "UPDATE ClinicalInjectables SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CInjectableId = ?cinjectableid";

            oParams = new Dictionary<string, Object>() {
                { "?userid", Client.LoggedUserId },
                { "?cinjectableid", nCInjectableID }
            };

            Client.Execute(sSql, oParams);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalInjectables, nCInjectableID, (int)Actions.ActionDelete);
        }

        /// <summary>
        /// Returns the ids of records whose InjectionSitesImage column is still filled, whether or
        /// not they are soft-deleted.
        /// </summary>
        public DataSet GetAllIdsWithInjectionSitesimage()
        {
            string sSql;

            sSql = "SELECT CInjectableId FROM ClinicalInjectables WHERE !ISNULL(InjectionSitesimage)";

            return Client.GetDataSet(sSql, null, 10000);
        }

        public Byte[] GetInjectionSitesImageById(int nCInjectableID)
        {
            string sSql;
            Dictionary<string, Object>  oParams;

            sSql = "SELECT InjectionSitesImage FROM ClinicalInjectables WHERE CInjectableId = ?cinjectableid";

            oParams = new Dictionary<string, object>() {
                { "?cinjectableid", nCInjectableID }
            };

            return Client.GetValue<Byte[]>(sSql, oParams);
        }

        public void DeleteInjectionSitesImageById(int nCInjectableID)
        {
            string sSql;
            Dictionary<string, object> oParams;

            sSql = "UPDATE ClinicalInjectables SET InjectionSitesImage = NULL WHERE CInjectableId = ?cinjectableid";

            oParams = new Dictionary<string, object>() {
                { "?cinjectableid", nCInjectableID }
            };

            Client.Execute(sSql, oParams);
        }

        /// <summary>
        /// Reads the resize settings and storage id from the row, then hands them to the overload
        /// below. It returns null for a non-positive id or a missing row.
        /// </summary>
        public Image GetImage(int nCInjectableID)
        {
            bool bResize;
            int nResizeMaxWidth, nStorageId;
            DataRow row;

            if (nCInjectableID > 0)
            {
                row = GetById(nCInjectableID);
                if (row != null)
                {
                    bResize = Convert.ToBoolean(row["Resize"]);
                    nResizeMaxWidth = Convert.ToInt32(row["ResizeMaxWidth"]);
                    nStorageId = Convert.ToInt32(row["StorageId"]);

                    return GetImage(nCInjectableID, bResize, nResizeMaxWidth, nStorageId); 
                }
            }

            return null;
        }

        /// <summary>
        /// When resizing is on and the image is narrower than nResizeMaxWidth, both sides are
        /// scaled by the same percentage. The percentage is computed in integer arithmetic before
        /// it becomes a double, so for a 300x200 image with a maximum of 1000, (700*100)/300 gives
        /// 233, and the new size is 999x666. The resized PNG replaces the stored file, and the
        /// flags are cleared so this happens once. Because the downloaded image and the resized
        /// bitmap are disposed when their using blocks end, a new Bitmap copy is returned.
        /// </summary>
        public Image GetImage(int nCInjectableID, bool bResize, int nResizeMaxWidth, Int32 nStorageId)
        {
            if (nCInjectableID > 0)
            {
                using (Image image = Client.Storage.DownloadImage(nStorageId))
                {
                    if (image != null)
                    {
                        if (bResize && nResizeMaxWidth > 0 && image.Width < nResizeMaxWidth)
                        {
                            double perc = (nResizeMaxWidth - image.Width) * 100 / image.Width;

                            double newWidth = image.Width + (image.Width * (perc / 100));
                            double newHeight = image.Height + (image.Height * (perc / 100));
                            using (Bitmap imageNueva = new Bitmap(image, (int)newWidth, (int)newHeight))
                            {
                                using (MemoryStream memory = new MemoryStream())
                                {
                                    imageNueva.Save(memory, ImageFormat.Png);
                                    byte[] data = memory.ToArray();

                                    Client.Storage.Upload(nStorageId, data);
                                    UpdateNotResize(nCInjectableID);

                                    return new Bitmap(imageNueva);
                                }
                            }
                        }
                        else
                        {
                            return new Bitmap(image);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the calendar day of the patient's latest non-deleted injectable, then returns the
        /// site-level rows of every non-deleted injectable on that same day. The rows are grouped
        /// by injectable id and ordered within each injectable the same way as in GetInfoById.
        /// </summary>
        public DataSet GetLastInfoByPatientId(int nPatientId)
        {
            string sSql;
            Dictionary<string, Object> oParams;
            DateTime entryDate = getLastEntryDateByPatientId(nPatientId);

            sSql = @"SELECT ClinicalInjectables.CInjectableId AS Item, ClinicalInjectables.EntryDate, ClinicalInjectables.Injectable, ClinicalInjectableLots.LotNumber, ClinicalInjectableLots.ExpirationDate, ClinicalInjectableLots.Dilution, ClinicalInjectionSites.Site, ClinicalInjectionSites.Units, ClinicalInjectionSites.Comments, ClinicalInjectables.TotalUnits FROM ClinicalInjectables, ClinicalInjectionSites, ClinicalInjectableLots WHERE ClinicalInjectables.PatientId=?patientid AND ClinicalInjectables.DeletedUserId=0 AND DATE(ClinicalInjectables.EntryDate) = DATE(?entrydate) AND ClinicalInjectionSites.PatientId=ClinicalInjectables.PatientId AND ClinicalInjectionSites.CInjectableID=ClinicalInjectables.CInjectableID AND ClinicalInjectionSites.DeletedUserId=0 AND ClinicalInjectionSites.CInjectableLotID=ClinicalInjectableLots.CInjectableLotID ORDER BY ClinicalInjectables.CInjectableId, ClinicalInjectionSites.Site + 0, ClinicalInjectionSites.Site, ClinicalInjectionSites.Units";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId },
                { "?entrydate", entryDate }
            };

            return Client.GetDataSet(sSql, oParams);
        }

        /// <summary>
        /// Takes the EntryDate of the single newest non-deleted injectable for the patient. Only
        /// its date part is used, in GetLastInfoByPatientId.
        /// </summary>
        private DateTime getLastEntryDateByPatientId(int nPatientId)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "SELECT entrydate FROM ClinicalInjectables WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate DESC LIMIT 1";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId }
            };

            return Client.GetValue<DateTime>(sSql, oParams);
        }
    }
}
