/*
 * Reads and writes the clinicaldocumenttags rows attached to a clinical document, keyed by
 * ClinicalDocumentId, through the shared Client with ?-named parameters. Tags are added one row at
 * a time and read back either as whole rows or as a plain list of tag names. Copy duplicates one
 * document's tags onto another in a single INSERT…SELECT. Delete removes a document's tag rows
 * outright rather than flagging them.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalDocumentTags : DataAccessObject, IClinicalDocumentTags
    {
        /// <summary>
        /// Each call adds one tag row, and nothing stops the same Tag from being stored twice for
        /// one document. The return value is the document id that was passed in, not an id for the
        /// new row.
        /// </summary>
        public int Insert(int nClinicalDocumentId, string Tag, string Value, double NumericValue, DateTime DateValue)
        {
            string strQuery = "INSERT INTO clinicaldocumenttags (ClinicalDocumentId, Tag, Value, NumericValue, DateValue) VALUES (?ClinicalDocumentId, ?Tag, ?Value, ?NumericValue, ?DateValue);";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?ClinicalDocumentId", nClinicalDocumentId},
                {"?Tag", Tag},
                {"?Value", Value},
                {"?NumericValue", NumericValue},
                {"?DateValue", DateValue}
            };

            Client.Execute(strQuery, parameters);

            return nClinicalDocumentId;
        }

        public DataSet GetByClinicalDocumentId(int nClinicalDocumentId)
        {
            string strQuery = "SELECT * FROM ClinicalDocumentTags WHERE ClinicalDocumentId=?cdocumentid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?cdocumentid", nClinicalDocumentId}
            };

            return Client.GetDataSet(strQuery, parameters);
        }
        
        /// <summary>
        /// Returns only the Tag column, one string per row, with duplicates kept. No ORDER BY is
        /// given, so the order is whatever the database yields.
        /// </summary>
        public List<string> GetTagByClinicalDocumentId(int nClinicalDocumentId) 
        {
            string strQuery = "SELECT Tag FROM clinicaldocumenttags WHERE clinicaldocumenttags.ClinicalDocumentId = ?cdocumentid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?cdocumentid", nClinicalDocumentId}
            };

            return Client.GetList<string>(strQuery, parameters);
        }

        /// <summary>
        /// The target id is bound as a constant in the SELECT list, so each tag row of the source
        /// is copied with only ClinicalDocumentId changed. If the source has no tags, nothing is
        /// inserted. Tags already on the target stay, so copying twice doubles them.
        /// </summary>
        public void Copy(int nClinicalDocumentIdFrom, int nClinicalDocumentIdTo)
        {
            string strQuery = @"INSERT INTO clinicaldocumenttags (ClinicalDocumentId, Tag, Value, NumericValue, DateValue)
                                SELECT ?CDocumentIdTo, Tag, Value, NumericValue, DateValue FROM clinicaldocumenttags WHERE ClinicalDocumentId = ?CDocumentIdFrom;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?CDocumentIdFrom", nClinicalDocumentIdFrom },
                { "?CDocumentIdTo", nClinicalDocumentIdTo }
            };

            Client.Execute(strQuery, parameters);
        }

        public void Delete(int nClinicalDocumentId)
        {
            string strQuery = "DELETE FROM clinicaldocumenttags WHERE ClinicalDocumentId = ?ClinicalDocumentId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?ClinicalDocumentId", nClinicalDocumentId}
            };

            Client.Execute(strQuery, parameters);
        }
    }
}
