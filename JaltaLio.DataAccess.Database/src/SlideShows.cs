/*
 * Manages slide show records in the SlideShows table and the background image file that belongs to
 * each show. Reads and writes go through parameterized statements on Client. Images are found on
 * disk under the default document storage location, in a presentations folder for each show.
 * Delete ties the pieces together: it removes the show's slides through Client.Slides, reads the
 * background image storage id while the row still exists, deletes the row and then the stored
 * item. Reading an image gives null when the file is absent or, with last-modified checks enabled,
 * too old.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace JaltaLio.DataAccess.Database
{
    public class SlideShows : DataAccessObject, ISlideShows
    {
        #region ISlideShows Members

        /// <summary>
        /// Returns every show sorted by title for filling a combo box, with no filtering applied.
        /// </summary>
        public DataSet GetForComboBox()
        {
            const string strSQL = "SELECT * FROM SlideShows ORDER BY Title";
            return (Client.GetDataSet(strSQL, null, DataAccessObject.DEFAULT_TIMEOUT));
        }

        /// <summary>
        /// Returns the single row for the id; when no row matches, the result is whatever
        /// Client.GetDataRow gives.
        /// </summary>
        public DataRow GetById(int nSlideShowId)
        {
            const string strSQL = "SELECT * FROM SlideShows WHERE SlideShowId=?slideshowid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?slideshowid", nSlideShowId}
            };
            return (Client.GetDataRow(strSQL, dictParams));
        }

        /// <summary>
        /// Delegates to Client.Storage with the table, key column, id and storage-id column that
        /// locate this show's background image storage id.
        /// </summary>
        public int GetBGImageStorageIdById(int nSlideShowId)
        {
            return Client.Storage.GetStorageIdBy("SlideShows", "SlideShowId", nSlideShowId, "BGImageStorageId", "SlideShows/BGImage");
        }

        public int Insert(string strTitle)
        {
            const string strSQL = "INSERT INTO SlideShows (Title) VALUES (?title)";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?title", strTitle}
            };
            // Returns the value that Client.Execute reports for the insert, unchanged.
            return (Client.Execute(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT, false));
        }

        /// <summary>
        /// Changes the title only; the settings columns are written by the UpdateSettings methods.
        /// </summary>
        public void Update(int nSlideShowId, string strTitle)            
        {
            const string strSQL = "UPDATE SlideShows SET Title=?title WHERE SlideShowId=?slideshowid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?title", strTitle},
                {"?slideshowid", nSlideShowId}
            };
            Client.Execute(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        /// <summary>
        /// Writes the display settings only and leaves the image size and canvas columns untouched;
        /// the two variants below add those.
        /// </summary>
        public void UpdateSettings(int nSlideShowId, string strBgColor, string strBgImageStyle, string strBgBorderStyle, int nDelay, int nStep, bool bStrechImage, 
                                    bool bCenterImage, bool bAspectratio, bool bClearClientArea, int nDefaultSize)
        {
            const string strSQL = "UPDATE slideshows SET bgcolor = ?strBgColor, bgimagestyle = ?strBgImageStyle, bgborderstyle=?strBgBorderStyle, delay = ?nDelay, step = ?nStep, " + 
                            "stretchimage = ?bStrechImage, centerimage = ?bCenterImage, aspectratio = ?bAspectratio, clearclientarea = ?bClearClientArea, defaultsize = ?nDefaultSize " +                               
                            "WHERE SlideShowId=?slideshowid";            
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?slideshowid", nSlideShowId},
                {"?strBgColor", strBgColor},
                {"?strBgImageStyle", strBgImageStyle},
                {"?strBgBorderStyle", strBgBorderStyle},
                {"?nDelay", nDelay},
                {"?nStep", nStep},
                {"?bStrechImage", bStrechImage},
                {"?bCenterImage", bCenterImage},
                {"?bAspectratio", bAspectratio},
                {"?bClearClientArea", bClearClientArea},
                {"?nDefaultSize", nDefaultSize}
            };
            Client.Execute(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        /// <summary>
        /// Same as UpdateSettings, but also stores the canvas height and width in imageheightcanvas
        /// and imagewidthcanvas.
        /// </summary>
        public void UpdateSettingsAndImageCanvas(int nSlideShowId, string strBgColor, string strBgImageStyle, string strBgBorderStyle, int nDelay, int nStep, bool bStrechImage,
                                    bool bCenterImage, bool bAspectratio, bool bClearClientArea, int nDefaultSize, int nHeightCanvas, int nWidthCanvas)
        {
            const string strSQL = "UPDATE slideshows SET bgcolor = ?strBgColor, bgimagestyle = ?strBgImageStyle, bgborderstyle=?strBgBorderStyle, delay = ?nDelay, step = ?nStep, " +
                            "stretchimage = ?bStrechImage, centerimage = ?bCenterImage, aspectratio = ?bAspectratio, clearclientarea = ?bClearClientArea, defaultsize = ?nDefaultSize, imageheightcanvas = ?nHeightCanvas, imagewidthcanvas = ?nWidthCanvas  " +
                            "WHERE SlideShowId=?slideshowid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?slideshowid", nSlideShowId},
                {"?strBgColor", strBgColor},
                {"?strBgImageStyle", strBgImageStyle},
                {"?strBgBorderStyle", strBgBorderStyle},
                {"?nDelay", nDelay},
                {"?nStep", nStep},
                {"?bStrechImage", bStrechImage},
                {"?bCenterImage", bCenterImage},
                {"?bAspectratio", bAspectratio},
                {"?bClearClientArea", bClearClientArea},
                {"?nDefaultSize", nDefaultSize},
                {"?nHeightCanvas", nHeightCanvas},
                {"?nWidthCanvas", nWidthCanvas}
            };
            Client.Execute(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        /// <summary>
        /// Same as UpdateSettings, but also stores the image height and width in imageheight and
        /// imagewidth, leaving the canvas columns as they are.
        /// </summary>
        public void UpdateSettingsAndImageSize(int nSlideShowId, string strBgColor, string strBgImageStyle, string strBgBorderStyle, int nDelay, int nStep, bool bStrechImage,
                                    bool bCenterImage, bool bAspectratio, bool bClearClientArea, int nDefaultSize, int nHeight, int nWidth)
        {
            const string strSQL = "UPDATE slideshows SET bgcolor = ?strBgColor, bgimagestyle = ?strBgImageStyle, bgborderstyle=?strBgBorderStyle, delay = ?nDelay, step = ?nStep, " +
                            "stretchimage = ?bStrechImage, centerimage = ?bCenterImage, aspectratio = ?bAspectratio, clearclientarea = ?bClearClientArea, defaultsize = ?nDefaultSize, imageheight = ?nHeight, imagewidth = ?nWidth " +
                            "WHERE SlideShowId=?slideshowid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?slideshowid", nSlideShowId},
                {"?strBgColor", strBgColor},
                {"?strBgImageStyle", strBgImageStyle},
                {"?strBgBorderStyle", strBgBorderStyle},
                {"?nDelay", nDelay},
                {"?nStep", nStep},
                {"?bStrechImage", bStrechImage},
                {"?bCenterImage", bCenterImage},
                {"?bAspectratio", bAspectratio},
                {"?bClearClientArea", bClearClientArea},
                {"?nDefaultSize", nDefaultSize},
                {"?nHeight", nHeight},
                {"?nWidth", nWidth}
            };
            Client.Execute(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        public void Delete(int nSlideShowId)
        {
            // Slides are removed first. The storage id is read before the row is deleted, because
            // the row is where that id is kept; after delete the lookup would have nothing to
            // read.
            Client.Slides.DeleteBySlideShowId(nSlideShowId);
            int nStorageId = GetBGImageStorageIdById(nSlideShowId);
            delete(nSlideShowId);
            // The stored background image is removed last, using the id captured before the row
            // went away.
            Client.Storage.Delete(nStorageId);
        }

        /// <summary>
        /// Returns only the SlideShowId column of every row, unsorted.
        /// </summary>
        public DataSet GetAllIds()
        {
            const string strSQL = "SELECT SlideShowId FROM SlideShows";
            return Client.GetDataSet(strSQL, null, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Returns null both when the path lookup yields null and when the file is missing, since
        /// File.Exists returns false for a null path.
        /// </summary>
        public byte[] GetBGImageById(int nSlideShowId)
        {
            string strFileName = getFullBGImageById(nSlideShowId);
            if (File.Exists(strFileName)) return File.ReadAllBytes(strFileName);
            return null;
        }

        /// <summary>
        /// Sets the BGImage column to an empty string; the file on disk and the storage entry are
        /// not touched.
        /// </summary>
        public void DeleteBGImageById(int nSlideShowId)
        {
            const string strSQL = "UPDATE SlideShows SET BGImage = '' WHERE SlideShowId = ?SlideShowId";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?SlideShowId", nSlideShowId}
            };
            Client.Execute(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Builds &lt;server directory&gt;\presentations\&lt;id&gt;\backgroundimage.jpg under the
        /// default document storage location; for show 7 that is
        /// ...\presentations\7\backgroundimage.jpg.
        /// </summary>
        private string getFullBGImageById(int nSlideShowId)
        {
            int nStorageId = Client.StorageLocations.GetDefaultDocumentStorageLocationId();
            string strServerDirectory = Client.StorageLocations.GetServerDirectoryById(nStorageId);
            var strPath = strServerDirectory + @"\presentations\" + nSlideShowId + @"\backgroundimage.jpg";
            if (File.Exists(strPath))
            {
                if (Client.StorageClient.LastModifiedTimeEnabled)
                {
                    // With last-modified checks on, the file counts only if it was written after
                    // midnight today minus LastModifiedTimeDays. With 30 days, a file last written
                    // 31 days ago gives null.
                    if (File.GetLastWriteTime(strPath) > (DateTime.Today.AddDays(-Client.StorageClient.LastModifiedTimeDays)))
                        return strPath;
                    else
                        return null;
                }
                else
                    return strPath;
            }
            return null;
        }

        /// <summary>
        /// Removes only the SlideShows row; Delete handles the slides and storage around this call.
        /// </summary>
        private void delete(int nSlideShowId)
        {
            const string strSQL = "DELETE FROM SlideShows WHERE SlideShowId = ?slideshowid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?slideshowid", nSlideShowId}
            };
            Client.Execute(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT, false);
        }
        #endregion
    }
}
