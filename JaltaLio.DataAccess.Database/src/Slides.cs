/*
 * Manages slides in the Slides table and the PNG file stored for each slide. Each slide belongs to
 * a slide show and is ordered within it by OrderNum. Insert places a new slide after the current
 * last one of its show. The read path finds a slide's file by first looking up its show id and
 * then building a path under the default document storage location. Deleting a single slide or all
 * of a show's slides reads the storage ids before removing the rows, then deletes the stored items
 * whose ids are positive.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace JaltaLio.DataAccess.Database
{
    public class Slides : DataAccessObject, ISlides
    {
        #region ISlides Members

        public DataSet GetBySlideShowId(int nSlideShowId)
        {
            // Rows come back in OrderNum order, which is the order Insert assigns.
            const string strSQL = "SELECT * FROM Slides WHERE SlideShowId=?slideshowid ORDER BY OrderNum";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?slideshowid", nSlideShowId}
            };
            return (Client.GetDataSet(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT));
        }

        public DataRow GetById(int nSlideId)
        {
            const string strSQL = "SELECT * FROM Slides WHERE SlideId=?slideid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?slideid", nSlideId}
            };
            return (Client.GetDataRow(strSQL, dictParams));
        }

        public int GetSlideStorageIdById(int nSlideId)
        {
            return Client.Storage.GetStorageIdBy("Slides", "SlideId", nSlideId, "SlideStorageId", "Slides");
        }

        public int Insert(int nSlideShowId, string strTitle, int nStyle, int nTransition, int nShowTime)
        {
            // The order number is taken before the insert: for a show whose highest OrderNum is 4,
            // the new slide gets 5, and for a show with no slides it gets 1.
            int nOrderNum = getNextOrderNumBySlideShowId(nSlideShowId);
            const string strSQL = "INSERT INTO Slides (SlideShowId, SlideTitle, Style, Transition, ShowTime, OrderNum) VALUES (?slideshowid,?title,?style,?transition,?showtime,?ordernum)";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?slideshowid", nSlideShowId},
                {"?title", strTitle},
                {"?style", nStyle},
                {"?transition", nTransition},
                {"?showtime", nShowTime},
                {"?ordernum", nOrderNum}
            };
            return Client.Execute(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        /// <summary>
        /// OrderNum and SlideShowId are not changed here, so a slide keeps its position and its
        /// show.
        /// </summary>
        public void Update(int nSlideId, string strTitle, int nStyle, int nTransition, int nShowTime)
        {
            const string strSQL = "UPDATE Slides SET SlideTitle=?title, Style=?style, Transition=?transition, ShowTime=?showtime WHERE SlideId=?slideid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?title", strTitle},
                {"?style", nStyle},
                {"?transition", nTransition},
                {"?showtime", nShowTime},
                {"?slideid", nSlideId}
            };
            Client.Execute(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        public void Delete(int nSlideId)
        {
            // The storage id is read before the row is deleted, since the row holds it. An id of
            // zero or less means there is no stored item, and the storage delete is skipped.
            int nSlideStorageId = GetSlideStorageIdById(nSlideId);
            delete(nSlideId);
            if(nSlideStorageId > 0) Client.Storage.Delete(nSlideStorageId);
        }

        public DataSet GetAllIds()
        {
            const string strSQL = "SELECT SlideId FROM Slides";
            return Client.GetDataSet(strSQL, null, DataAccessObject.DEFAULT_TIMEOUT);
        }

        public byte[] GetSlideById(int nSlideId)
        {
            string strFileName = getFullFileNameById(nSlideId);
            if (File.Exists(strFileName)) return File.ReadAllBytes(strFileName);
            return null;
        }

        public void DeleteSlideById(int nSlideId)
        {

        }

        public void DeleteBySlideShowId(int nSlideShowId)
        {
            // The rows are loaded before they are deleted, so their SlideStorageId values are
            // still available for removing the stored items afterwards.
            DataSet ds = GetBySlideShowId(nSlideShowId);
            // When the query yields no data set or no tables, nothing is deleted, neither rows nor
            // storage.
            if (ds != null && ds.Tables.Count > 0)
            {
                deleteBySlideShowId(nSlideShowId);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // A slide row with a null SlideStorageId has no stored file and is skipped.
                    if (Convert.IsDBNull(dr["SlideStorageId"])) continue;
                    var nSlideStorageId = Convert.ToInt32(dr["SlideStorageId"]);
                    if (nSlideStorageId > 0) Client.Storage.Delete(nSlideStorageId);
                }
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Builds &lt;server directory&gt;\presentations\&lt;show id&gt;\&lt;slide id&gt;.png, so
        /// slide 40 of show 12 maps to ...\presentations\12\40.png. The same last-modified rule as
        /// the background image applies before the path is returned.
        /// </summary>
        private string getFullFileNameById(int nSlideId)
        {
            int nStorageId = Client.StorageLocations.GetDefaultDocumentStorageLocationId();
            string strServerDirectory = Client.StorageLocations.GetServerDirectoryById(nStorageId);
            int nSlideShowId = getSlideShowIdById(nSlideId);

            var strPath = strServerDirectory + @"\presentations\" + nSlideShowId + @"\" + nSlideId + ".png";
            if (File.Exists(strPath))
            {
                if (Client.StorageClient.LastModifiedTimeEnabled)
                {
                    // With the check on, only files written after midnight today minus
                    // LastModifiedTimeDays count; older files give null, as do missing ones.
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
        /// Looks up the owning show id, which the file path needs because slide files sit in their
        /// show's folder.
        /// </summary>
        private int getSlideShowIdById(int nSlideId)
        {
            const string strSQL = "SELECT SlideShowId FROM Slides WHERE SlideId = ?SlideId";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?SlideId", nSlideId}
            };
            return Client.GetValue<int>(strSQL, dictParams);
        }

        private int getNextOrderNumBySlideShowId(int nSlideShowId)
        {
            // IFNULL turns the MAX of an empty set into 0, so the caller's +1 starts numbering at
            // 1.
            const string strSQL = "SELECT IFNULL(MAX(OrderNum),0) as ordernum FROM Slides WHERE SlideShowId=?slideshowid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?slideshowid", nSlideShowId}
            };
            return Client.GetValue<int>(strSQL, dictParams) + 1;
        }

        private void delete(int nSlideId)
        {
            const string strSQL = "DELETE FROM Slides WHERE SlideId = ?slideid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?slideid", nSlideId}
            };
            Client.Execute(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        /// <summary>
        /// Deletes all of the show's slide rows in one statement; the caller removes the stored
        /// files.
        /// </summary>
        private void deleteBySlideShowId(int nSlideShowId)
        {
            const string strSQL = "DELETE FROM Slides WHERE SlideShowId = ?slideshowid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?slideshowid", nSlideShowId}
            };
            Client.Execute(strSQL, dictParams, DataAccessObject.DEFAULT_TIMEOUT, false);
        }
        #endregion
    }
}
