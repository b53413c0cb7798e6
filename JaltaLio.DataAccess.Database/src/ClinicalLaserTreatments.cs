/*
 * Manages laser-treatment records for patients, together with the image each record keeps in
 * external storage. Listing queries feed a list view, a menu and a combo box, and all of them
 * filter on DeletedUserId = 0. Delete sets that column instead of removing the row, and insert,
 * update and delete each add an audit-trail entry. Insert can seed the new record's image by
 * copying a template image's stored file. GetImage loads the stored image and, when the row's
 * Resize flag is set, scales it up once, uploads the result over the same storage entry and clears
 * the flag so later loads skip the step.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalLaserTreatments : DataAccessObject, IClinicalLaserTreatments
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // Both joins are LEFT and match on the type's label text, so a treatment with no
            // matching type or image still lists. skint is '' when the skin type is empty or NULL,
            // because a NULL comparison sends IF to its else branch. Tag1 to Tag3 return the
            // resize flag, the maximum width and the storage id. Tag4 is LastToolUsed unless that
            // is 0; then the image's default markup tool 0 to 4 maps to 11, 21, 31, 41 or 51, and
            // any other value, or no image, gives NULL.
            string sql = @"SELECT 
                                clasertreatmentid, 
                                DATE_FORMAT(entrydate,'%m/%d/%Y') AS entrydate,
                                tech,
                                treatmenttype,
                                photostaken,
                                IF(skintype!='', CONCAT(skintype, ' - ', skintypelevel), '') as skint,
                                ClinicalLaserTreatments.Resize AS Tag1,
                                ClinicalLaserTreatments.ResizeMaxWidth AS Tag2,
                                ClinicalLaserTreatments.StorageId AS Tag3,
                                IF(LastToolUsed = 0, 
                                    CASE WHEN IFNULL(Images.defaultmarkuptool, 0) = 0 THEN 11
                                         WHEN IFNULL(Images.defaultmarkuptool, 0) = 1 THEN 21
                                         WHEN IFNULL(Images.defaultmarkuptool, 0) = 2 THEN 31
                                         WHEN IFNULL(Images.defaultmarkuptool, 0) = 3 THEN 41
                                         WHEN IFNULL(Images.defaultmarkuptool, 0) = 4 THEN 51
                                    END,
                                  LastToolUsed) AS Tag4
                            FROM ClinicalLaserTreatments
                            LEFT JOIN LaserTreatmentType ON LaserTreatmentType.label = ClinicalLaserTreatments.TreatmentType
                            LEFT JOIN Images ON Images.imageid = LaserTreatmentType.imageid
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0 
                            ORDER BY DATE(EntryDate) DESC, CLaserTreatmentId DESC, Tech";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // Returns at most the six newest live treatments, each labelled 'mm/dd/yyyy - tech'.
            // Entries with the same date order by id, newest first.
            string sql = @"SELECT clasertreatmentid, 
                                CONCAT(DATE_FORMAT(entrydate,'%m/%d/%Y'), ' - ', tech) AS label 
                            FROM ClinicalLaserTreatments 
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0 
                            ORDER BY EntryDate Desc, CLaserTreatmentId DESC, Tech LIMIT 6";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

        }

        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            // Like the menu query, but with no row limit and with the treatment type appended to
            // each label.
            string sql = @"SELECT clasertreatmentid, CONCAT( DATE_FORMAT(entrydate,'%m/%d/%Y'), ' - ', tech, ' - ', treatmenttype) as label FROM clinicallasertreatments WHERE clinicallasertreatments.PatientId=?patientid AND clinicallasertreatments.DeletedUserId=0 ORDER BY clinicallasertreatments.EntryDate Desc, CLaserTreatmentId DESC";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        public DataRow GetById(int nCLaserTreatmentID)
        {
            // Reads any row by key, soft-deleted or not. GetImage relies on it for Resize,
            // ResizeMaxWidth and StorageId.
            string sql = "SELECT * FROM ClinicalLaserTreatments WHERE CLaserTreatmentId=?clasertreatmentid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?clasertreatmentid", nCLaserTreatmentID }
            };

            return Client.GetDataRow(sql, parameters);

        }

        public int GetLastIdByPatientId(int nPatientId)
        {
            // Picks the newest by EntryDate, with the higher id winning a tie. This matches the
            // first row of the menu and combo-box lists.
            string sql = "SELECT CLaserTreatmentId FROM ClinicalLaserTreatments WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc, CLaserTreatmentId DESC LIMIT 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetValue<int>(sql, parameters);
        }

        public int GetStorageIdById(int nCLaserTreatmentID)
        {
            // Passes this table, its key column and its StorageId column to Storage.GetStorageIdBy
            // for the given treatment, along with the table name again, true and "png".
            return Client.Storage.GetStorageIdBy("ClinicalLaserTreatments", "CLaserTreatmentId", nCLaserTreatmentID, "StorageId", "ClinicalLaserTreatments", true, "png");
        }

        public int Insert(int nPatientId, DateTime dtEntry, string strTech, string strTreatmentType, string strTattoos, string strPermMakeup, string strSkinType, string strSkinTypeLevel, string strCosmeticsRemoved, string strPhotosTaken, string strComments, int nImageId)
        {
            string sql = @"INSERT INTO ClinicalLaserTreatments (PatientId,
                                                                EntryDate,
                                                                Tech,
                                                                TreatmentType,
                                                                Tattoos,
                                                                PermMakeup,
                                                                SkinType,
                                                                SkinTypeLevel,
                                                                CosmeticsRemoved,
                                                                PhotosTaken,
                                                                Comments,
                                                                UserID) 
                                                            VALUES (?patientid,
                                                                ?entrydt,
                                                                ?tech,
                                                                ?treatmenttype,
                                                                ?tattoos,
                                                                ?permmakeup,
                                                                ?skintype,
                                                                ?skintypelevel,
                                                                ?cosmeticsremoved,
                                                                ?photostaken,
                                                                ?comments,
                                                                ?userid)";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?entrydt", dtEntry },
                { "?tech", strTech },
                { "?treatmenttype", strTreatmentType },
                { "?tattoos", strTattoos },
                { "?permmakeup", strPermMakeup },
                { "?skintype", strSkinType },
                { "?skintypelevel", strSkinTypeLevel },
                { "?cosmeticsremoved", strCosmeticsRemoved },
                { "?photostaken", strPhotosTaken },
                { "?comments", strComments },
                { "?userid", Client.LoggedUserId }
            };

            // The value Execute returns serves as the new treatment's id for the audit entry, for
            // the image copy and as the result.
            int nPosId = Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalLaserTreatments, nPosId, (int)Actions.ActionAdd, "");

            // A positive nImageId names a template image whose stored file is copied into the new
            // treatment's storage entry. That entry can only be resolved after the insert has
            // produced nPosId. With an id of 0 or less, nothing is copied.
            if (nImageId > 0)
            {
                int nStorageId = Client.Images.GetStorageIdById(nImageId);
                int nNewStoragId = Client.ClinicalLaserTreatments.GetStorageIdById(nPosId);
                Client.Storage.Copy(nStorageId, nNewStoragId);
            }

            return nPosId;
        }

        public void Update(int nPatientId, int nCLaserTreatmentID, DateTime dtEntry, string strTech, string strTreatmentType, string strTattoos, string strPermMakeup, string strSkinType, string strSkinTypeLevel, string strCosmeticsRemoved, string strPhotosTaken, string strComments)
        {
            // PatientId, StorageId, Resize, ResizeMaxWidth and LastToolUsed are left untouched;
            // nPatientId only labels the audit entry.
            string sql = @"UPDATE ClinicalLaserTreatments SET EntryDate=?entrydt, 
                                                            Tech=?tech,
                                                            TreatmentType=?treatmenttype,
                                                            Tattoos=?tattoos,
                                                            PermMakeup=?permmakeup,
                                                            SkinType=?skintype,
                                                            SkinTypeLevel=?skintypelevel,
                                                            CosmeticsRemoved=?cosmeticsremoved,
                                                            PhotosTaken=?photostaken,
                                                            Comments=?comments 
                                                        WHERE CLaserTreatmentId=?clasertreatmentid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?entrydt", dtEntry },
                { "?tech", strTech },
                { "?treatmenttype", strTreatmentType },
                { "?tattoos", strTattoos },
                { "?permmakeup", strPermMakeup },
                { "?skintype", strSkinType },
                { "?skintypelevel", strSkinTypeLevel },
                { "?cosmeticsremoved", strCosmeticsRemoved },
                { "?photostaken", strPhotosTaken },
                { "?comments", strComments },
                { "?clasertreatmentid", nCLaserTreatmentID }
            };

            Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalLaserTreatments, nCLaserTreatmentID, (int)Actions.ActionEdit, "");
        }

        public void UpdateNotResize(int nCLaserTreatmentID)
        {
            // Resize false with a width of 0 is what GetImage writes after saving a scaled image,
            // so the scaling is not repeated for this record.
            string sql = @"UPDATE ClinicalLaserTreatments 
                            SET  Resize = ?Resize, ResizeMaxWidth = ?ResizeMaxWidth WHERE CLaserTreatmentId = ?CLaserTreatmentId";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Resize", false },
                { "?ResizeMaxWidth", 0 },
                { "?CLaserTreatmentId", nCLaserTreatmentID }
            };

            Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        public void UpdateLastToolUsed(int nCLaserTreatmentID, int nLastToolUsed)
        {
            // A non-zero value here overrides the image default in the list view's Tag4, and
            // writing 0 brings that default back.
            string sql = @"UPDATE ClinicalLaserTreatments 
                            SET LastToolUsed=?LastToolUsed WHERE CLaserTreatmentId=?CLaserTreatmentId";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?LastToolUsed", nLastToolUsed },
                { "?CLaserTreatmentId", nCLaserTreatmentID }
            };

            Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        public void Delete(int nPatientId, int nCLaserTreatmentID)
        {
            // This is a soft delete. The patient-level queries filter on DeletedUserId = 0, so the
            // treatment disappears from the lists, the menu and GetLastIdByPatientId. GetById
            // still reads it, and its stored image is left in place.
            string sql = "UPDATE ClinicalLaserTreatments SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CLaserTreatmentId = ?clasertreatmentid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId },
                { "?clasertreatmentid", nCLaserTreatmentID }
            };

            Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalLaserTreatments, nCLaserTreatmentID, (int)Actions.ActionDelete, "");
        }

        public DataSet GetAllIdsWithInjectionSitesImage()
        {
            // Scans every patient's treatments with no parameters under the long timeout. It
            // returns the ids whose LaserTreatmentSitesImage column is not NULL.
            string sql = "SELECT clasertreatmentid FROM ClinicalLaserTreatments WHERE !ISNULL(LaserTreatmentSitesImage)";

            return Client.GetDataSet(sql, null, DataAccessObject.DEFAULT_TIMEOUT_LONG);
        }

        public byte[] GetLasertreatmentSitesImageById(int nCLaserTreatmentID)
        {
            string sql = @"SELECT LaserTreatmentSitesImage FROM ClinicalLaserTreatments 
                                WHERE CLaserTreatmentId = ?CLaserTreatmentId";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?CLaserTreatmentId", nCLaserTreatmentID }
            };

            // Returns the column's raw bytes for one treatment; no image decoding happens here.
            return Client.GetValue<byte[]>(sql, parameters);
        }

        public void DeleteLasertreatmentSitesImageById(int nCLaserTreatmentID)
        {
            // Clears only this column; the image held in storage under StorageId is separate and
            // is not affected.
            string sql = @"UPDATE ClinicalLaserTreatments SET LaserTreatmentSitesImage = NULL WHERE CLaserTreatmentId = ?clasertreatmentid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?clasertreatmentid", nCLaserTreatmentID }
            };

            Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        public System.Drawing.Image GetImage(int nCLaserTreatmentID)
        {
            // An id of 0 or less, or an id with no row, gives null. Otherwise the row's resize
            // settings and storage id drive the overload below.
            if(nCLaserTreatmentID > 0)
            {
                DataRow drI = GetById(nCLaserTreatmentID);

                if(drI != null)
                {
                    bool bResize = Convert.ToBoolean(drI["Resize"]);
                    int nResizeMaxWidth = Convert.ToInt32(drI["ResizeMaxWidth"]);
                    int nStorageId = Convert.ToInt32(drI["StorageId"]);

                    return GetImage(nCLaserTreatmentID, bResize, nResizeMaxWidth, nStorageId);
                } 
            }

            return null;
        }

        public System.Drawing.Image GetImage(int nCLaserTreatmentID, bool bResize, int nResizeMaxWidth, int nStorageId)
        {
            if(nCLaserTreatmentID > 0)
            {
                // The downloaded image is disposed when this block ends, so both return paths hand
                // back a new Bitmap copy rather than the downloaded object.
                using(System.Drawing.Image image = Client.Storage.DownloadImage(nStorageId))
                {
                    if (image != null)
                    {
                        // Only scales up. The image is returned unscaled when the flag is off,
                        // when the width limit is 0, or when the image is already as wide as
                        // ResizeMaxWidth or wider.
                        if(bResize && nResizeMaxWidth > 0 && image.Width < nResizeMaxWidth)
                        {
                            // The percentage is computed in integer arithmetic and truncated
                            // before it becomes a double. For a 300×200 image and a maximum of
                            // 800, (500*100)/300 gives 166. The new size is then 300+300*1.66 =
                            // 798 by 200+200*1.66 = 532, which keeps the aspect ratio but lands
                            // just under the maximum.
                            double nWidthPorc = ((nResizeMaxWidth - image.Width) * 100) / image.Width;

                            double nNewWidth = image.Width + ((image.Width) * (nWidthPorc / 100));
                            double nNewHeight = image.Height + ((image.Height) * (nWidthPorc / 100));

                            using (System.Drawing.Bitmap bmpNew = new System.Drawing.Bitmap(image, (int)nNewWidth, (int)nNewHeight))
                            {
                                using(System.IO.MemoryStream ms = new System.IO.MemoryStream())
                                {
                                    // The scaled bitmap is stored as PNG, overwriting the original
                                    // entry at the same storage id.
                                    bmpNew.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                    byte[] imageData = ms.ToArray();

                                    Client.Storage.Upload(nStorageId, imageData);

                                    // The flag is cleared only after the upload, so if the upload
                                    // throws, Resize stays set and the next load tries again.
                                    UpdateNotResize(nCLaserTreatmentID);

                                    // Copied because bmpNew is disposed when its using block
                                    // exits.
                                    return new System.Drawing.Bitmap(bmpNew);
                                }
                            }
                        }
                        else
                        {
                           return new System.Drawing.Bitmap(image);
                        }
                    }
                }
            }

            return null;
        }

    }
}
