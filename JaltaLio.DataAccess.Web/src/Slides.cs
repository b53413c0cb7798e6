/*
 * Reads and writes individual slides through Client. GetBySlideShowId returns the data set for one
 * show, GetById and GetSlideStorageIdById read one slide, and Insert, Update and Delete send POST,
 * PUT and DELETE to the "Slides" path. No cache is cleared after any write here.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Slides : DataAccessObject, ISlides
    {
        public DataSet GetBySlideShowId(int nSlideShowId)
        {
            var parameters = new Dictionary<string, object>() {
                { "nSlideShowId", nSlideShowId }
            };

            return Client.GetDataSet("Slides/GetBySlideShowId", "GET", parameters);
        }

        public DataRow GetById(int nSlideId)
        {
            var parameters = new Dictionary<string, object>() {
                { "nSlideId", nSlideId }
            };

            // Unlike the other reads, this uses the base "Slides" path with GET, told apart only
            // by the nSlideId parameter.
            return Client.GetDataRow("Slides", "GET", parameters);
        }

        public int GetSlideStorageIdById(int nSlideId)
        {
            var parameters = new Dictionary<string, object>() {
                { "nSlideId", nSlideId }
            };

            return Client.Execute<int>("Slides/GetSlideStorageIdById", "GET", parameters);
        }

        #region INSERT

        /// <summary>
        /// The slide's show is given by nSlideShowId at insert. Update sends no show id, so it
        /// changes title, style, transition and show time only.
        /// </summary>
        public int Insert(int nSlideShowId, string strTitle, int nStyle, int nTransition, int nShowTime)
        {
            var parameters = new Dictionary<string, object>() {
                { "nSlideShowId", nSlideShowId },
                { "strTitle", strTitle },
                { "nStyle", nStyle },
                { "nTransition", nTransition },
                { "nShowTime", nShowTime }
            };
            return Client.Execute<int>("Slides", "POST", parameters);
        }

        #endregion INSERT

        #region UPDATE

        public void Update(int nSlideId, string strTitle, int nStyle, int nTransition, int nShowTime)
        {
            var parameters = new Dictionary<string, object>() {
                { "strTitle", strTitle },
                { "nStyle", nStyle },
                { "nTransition", nTransition },
                { "nShowTime", nShowTime },
                { "nSlideId", nSlideId }
            };
            Client.Execute("Slides", "PUT", parameters);
        }

        #endregion UPDATE

        #region DELETE

        /// <summary>
        /// Sends only the slide id to a DELETE on the base "Slides" path.
        /// </summary>
        public void Delete(int nSlideId)
        {
            var parameters = new Dictionary<string, object>() {
                { "nSlideId", nSlideId }
            };
            Client.Execute("Slides", "DELETE", parameters);
        }

        #endregion DELETE
    }
}
