/*
 * Reads and writes slide show records through Client, using resource paths under "SlideShows".
 * Reads return a DataSet, a single DataRow or an integer. Insert returns the integer its POST
 * yields, and the update and delete calls return nothing. None of these methods touches
 * Client.CacheClient, so unlike the service facility classes, no cache entry is cleared after a
 * write. Every id and setting is passed as a dictionary entry keyed by its parameter name.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class SlideShows : DataAccessObject, ISlideShows
    {

        /// <summary>
        /// Uses GetDataSet with an explicit path, a verb and a null parameter dictionary, rather
        /// than GetDataSetByName as the lookup-list classes do.
        /// </summary>
        public DataSet GetForComboBox()
        {
            return Client.GetDataSet("SlideShows/GetForComboBox", "GET", null);
        }

        /// <summary>
        /// Returns a single DataRow for the given id. What comes back for an id with no row is
        /// decided by Client.GetDataRow, not here.
        /// </summary>
        public DataRow GetById(int nSlideShowId)
        {
            var parameters = new Dictionary<string,object>() {
                { "nSlideShowId",nSlideShowId}
            };
            return Client.GetDataRow("SlideShows/GetById", "GET", parameters);
        }

        /// <summary>
        /// Reads one integer for the show's background image through its own sub-path, using the
        /// same nSlideShowId key as GetById.
        /// </summary>
        public int GetBGImageStorageIdById(int nSlideShowId)
        {
            var parameters = new Dictionary<string, object>() {
                { "nSlideShowId",nSlideShowId}
            };
            return Client.Execute<int>("SlideShows/GetBGImageStorageIdById", "GET", parameters);
        }

        #region INSERT

        /// <summary>
        /// Sends only the title. The display settings are not part of this POST; they are sent by
        /// the UpdateSettings methods.
        /// </summary>
        public int Insert(string strTitle)
        {
            var parameters = new Dictionary<string, object>() {
                { "strTitle", strTitle }
            };
            return Client.Execute<int>("SlideShows", "POST", parameters);
        }

        #endregion INSERT

        #region UPDATE

        /// <summary>
        /// Changes only the title, through a PUT on the base "SlideShows" path.
        /// </summary>
        public void Update(int nSlideShowId, string strTitle)
        {
            var parameters = new Dictionary<string, object>() {
                { "strTitle", strTitle },
                { "nSlideShowId", nSlideShowId }
            };
            Client.Execute("SlideShows", "PUT", parameters);
        }

        /// <summary>
        /// Sends eleven values to "SlideShows/UpdateSettings": the id, three style strings, delay,
        /// step, four flags and a default size.
        /// </summary>
        public void UpdateSettings(int nSlideShowId, string strBgColor, string strBgImageStyle, string strBgBorderStyle, int nDelay, int nStep, bool bStrechImage, bool bCenterImage, bool bAspectratio, bool bClearClientArea, int nDefaultSize)
        {
            var parameters = new Dictionary<string, object>() {
                { "nSlideShowId", nSlideShowId },
                { "strBgColor", strBgColor },
                { "strBgImageStyle", strBgImageStyle },
                { "strBgBorderStyle", strBgBorderStyle },
                { "nDelay", nDelay },
                { "nStep", nStep },
                { "bStrechImage", bStrechImage },
                { "bCenterImage", bCenterImage },
                { "bAspectratio", bAspectratio },
                { "bClearClientArea", bClearClientArea },
                { "nDefaultSize", nDefaultSize }
            };

            Client.Execute("SlideShows/UpdateSettings", "PUT", parameters);
        }

        /// <summary>
        /// Sends the same eleven keys as UpdateSettings plus nHeightCanvas and nWidthCanvas, to its
        /// own sub-path. Height comes before width in both the signature and the dictionary.
        /// </summary>
        public void UpdateSettingsAndImageCanvas(int nSlideShowId, string strBgColor, string strBgImageStyle, string strBgBorderStyle, int nDelay, int nStep, bool bStrechImage, bool bCenterImage, bool bAspectratio, bool bClearClientArea, int nDefaultSize, int nHeightCanvas, int nWidthCanvas)
        {
            var parameters = new Dictionary<string, object>() {
                { "nSlideShowId", nSlideShowId },
                { "strBgColor", strBgColor },
                { "strBgImageStyle", strBgImageStyle },
                { "strBgBorderStyle", strBgBorderStyle },
                { "nDelay", nDelay },
                { "nStep", nStep },
                { "bStrechImage", bStrechImage },
                { "bCenterImage", bCenterImage },
                { "bAspectratio", bAspectratio },
                { "bClearClientArea", bClearClientArea },
                { "nDefaultSize", nDefaultSize },
                { "nHeightCanvas", nHeightCanvas },
                { "nWidthCanvas", nWidthCanvas }
            };

            Client.Execute("SlideShows/UpdateSettingsAndImageCanvas", "PUT", parameters);
        }

        /// <summary>
        /// Has the same signature as UpdateSettingsAndImageCanvas, but its two extra values are
        /// keyed nHeight and nWidth and go to "SlideShows/UpdateSettingsAndImageSize". The two
        /// methods are therefore not interchangeable even though their argument lists match.
        /// </summary>
        public void UpdateSettingsAndImageSize(int nSlideShowId, string strBgColor, string strBgImageStyle, string strBgBorderStyle, int nDelay, int nStep, bool bStrechImage, bool bCenterImage, bool bAspectratio, bool bClearClientArea, int nDefaultSize, int nHeight, int nWidth)
        {
            var parameters = new Dictionary<string, object>() {
                { "nSlideShowId", nSlideShowId },
                { "strBgColor", strBgColor },
                { "strBgImageStyle", strBgImageStyle },
                { "strBgBorderStyle", strBgBorderStyle },
                { "nDelay", nDelay },
                { "nStep", nStep },
                { "bStrechImage", bStrechImage },
                { "bCenterImage", bCenterImage },
                { "bAspectratio", bAspectratio },
                { "bClearClientArea", bClearClientArea },
                { "nDefaultSize", nDefaultSize },
                { "nHeight", nHeight },
                { "nWidth", nWidth }
            };

            Client.Execute("SlideShows/UpdateSettingsAndImageSize", "PUT", parameters);
        }

        #endregion UPDATE

        #region DELETE

        /// <summary>
        /// Sends only the show id; this method does not call anything in Slides.
        /// </summary>
        public void Delete(int nSlideShowId)
        {
            var parameters = new Dictionary<string, object>() {
                { "nSlideShowId", nSlideShowId }
            };
            Client.Execute("SlideShows", "DELETE", parameters);
        }

        #endregion DELETE
    }
}
