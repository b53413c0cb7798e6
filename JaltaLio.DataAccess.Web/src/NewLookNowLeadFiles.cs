/*
 * Inserts and updates lead file rows through the "NewLookNowLeadFiles" resource. Insert posts a
 * lead id, a clinical document id and a page number and returns the call's Int32 result. Update
 * puts a second id against the row given by nId. Neither write clears any cache.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class NewLookNowLeadFiles : DataAccessObject, INewLookNowLeadFiles
    {
        public Int32 Insert(Int32 nPnNewLookNowLeadId, Int32 nClinicalDocumentId, Int32 nPageNumber)
        {
            var parameters = new Dictionary<String, object> {
                {"nPnNewLookNowLeadId", nPnNewLookNowLeadId},
				{"nClinicalDocumentId", nClinicalDocumentId},
				{"nPageNumber", nPageNumber}
            };

            var nResult = Client.Execute<Int32>("NewLookNowLeadFiles", "POST", parameters);

            return nResult;
        }

        public void Update(Int32 nId, Int32 nNewLookNowLeadFileId)
        {
            var parameters = new Dictionary<String, object> {
                {"nId", nId},
				{"nNewLookNowLeadFileId", nNewLookNowLeadFileId}
            };

            Client.Execute("NewLookNowLeadFiles", "PUT", parameters);
        }
    }
}
