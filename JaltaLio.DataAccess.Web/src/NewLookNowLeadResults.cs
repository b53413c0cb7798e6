/*
 * Stores and queries lead results through the "NewLookNowLeadResults" resource. Insert posts the
 * lead, lead file and result ids with the rendered date and a clinical document id.
 * ExistsByNewLookNowLeadResultId asks by GET whether a result id is already stored, and
 * GetByRangeForListview returns a list-view data set for a range value. No call clears a cache.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class NewLookNowLeadResults : DataAccessObject, INewLookNowLeadResults
    {
        public Int32 Insert(Int32 nPnNewLookNowLeadId, Int32 nPnNewLookNowLeadFileId,
            Int32 nNewLookNowLeadResultId, DateTime dtNewLookNowRenderedDate,
            Int32 nClinicalDocumentId)
        {
            var parameters = new Dictionary<String, object> {
                {"nPnNewLookNowLeadId", nPnNewLookNowLeadId},
				{"nPnNewLookNowLeadFileId", nPnNewLookNowLeadFileId},
				{"nNewLookNowLeadResultId", nNewLookNowLeadResultId},
				{"dtNewLookNowRenderedDate", dtNewLookNowRenderedDate},
				{"nClinicalDocumentId", nClinicalDocumentId},
            };

            var nResult = Client.Execute<Int32>("NewLookNowLeadResults", "POST", parameters);

            return nResult;
        }

        /// <summary>
        /// The bool from the GET is returned as is, so a caller can test a result id before passing
        /// it to Insert.
        /// </summary>
        public bool ExistsByNewLookNowLeadResultId(Int32 nNewLookNowLeadResultId)
        {
            var parameters = new Dictionary<String, object> {
                {"nNewLookNowLeadResultId", nNewLookNowLeadResultId}
            };

            var result = Client.Execute<bool>("NewLookNowLeadResults/ExistsByNewLookNowLeadResultId", "GET", parameters);

            return result;
        }

        /// <summary>
        /// nRange is sent unchanged; how it bounds the rows is decided by the server.
        /// </summary>
        public DataSet GetByRangeForListview(Int32 nRange)
        {
            var parameters = new Dictionary<String, object> {
                {"nRange", nRange}
            };

            var result = Client.GetDataSet("NewLookNowLeadResults/GetByRangeForListview", "GET", parameters);

            return result;
        }
    }
}
