/*
 * Stores page-level file records of a lead. Insert links one page number of a clinical document to
 * a local lead id, and Update later writes a NewLookNowLeadFileId onto a stored row.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class NewLookNowLeadFiles : DataAccessObject, INewLookNowLeadFiles
    {
        /// <summary>
        /// One row per page; the return value is whatever Client.Execute reports for the insert.
        /// </summary>
        public int Insert(int nPnNewLookNowLeadId, int nClinicalDocumentId, int nPageNumber)
        {
            string strCommand = @"INSERT INTO NewLookNowLeadFiles (PnNewLookNowLeadId, ClinicalDocumentId, PageNumber) VALUES (?PnNewLookNowLeadId, ?ClinicalDocumentId, ?PageNumber)";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PnNewLookNowLeadId", nPnNewLookNowLeadId },
                { "?ClinicalDocumentId", nClinicalDocumentId },
                { "?PageNumber", nPageNumber }
            };

            return Client.Execute(strCommand, parameters);
        }

        /// <summary>
        /// nId selects the local row by Id; only its NewLookNowLeadFileId column changes.
        /// </summary>
        public void Update(int nId, int nNewLookNowLeadFileId)
        {
            string strCommand = "UPDATE NewLookNowLeadFiles SET NewLookNowLeadFileId = ?NewLookNowLeadFileId WHERE Id = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?NewLookNowLeadFileId", nNewLookNowLeadFileId },
                { "?Id", nId }
            };

            Client.Execute(strCommand, parameters);
        }
    }
}
