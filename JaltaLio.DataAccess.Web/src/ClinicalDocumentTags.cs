/*
 * Sends the tags of a clinical document over web calls. Each method packs its arguments into a
 * dictionary keyed by parameter name and passes it to Client with a resource path and an HTTP verb
 * string. Insert, Copy and Delete all use the one path ClinicalDocumentTags, so only the verb
 * tells them apart, while the two reads call their own sub-paths. No fields are kept, so calls
 * need no particular order.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalDocumentTags : DataAccessObject, IClinicalDocumentTags
    {
        public int Insert(int nClinicalDocumentId, string Tag, string Value, double NumericValue, System.DateTime DateValue)
        {
            // Text, number and date values are all sent on every Insert. NumericValue and
            // DateValue are value types and cannot be null, so the caller must always supply some
            // value for each.
            var parameters = new Dictionary<string, object>
            {
                {"nClinicalDocumentId", nClinicalDocumentId},
                {"Tag", Tag},
                {"Value", Value},
                {"NumericValue", NumericValue},
                {"DateValue", DateValue},
            };

            var result = Client.Execute<int>("ClinicalDocumentTags", "POST", parameters, WebExecuteType.Data);

            return result;
        }

        public DataSet GetByClinicalDocumentId(int nClinicalDocumentId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nClinicalDocumentId", nClinicalDocumentId}
            };

            var result = Client.GetDataSet("ClinicalDocumentTags/GetByClinicalDocumentId", "GET", parameters);

            return result;
        }

        /// <summary>
        /// Takes the same single key as GetByClinicalDocumentId but calls a different sub-path, and
        /// reads the answer as a List&lt;string&gt; instead of a DataSet.
        /// </summary>
        public List<string> GetTagByClinicalDocumentId(int nClinicalDocumentId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nClinicalDocumentId", nClinicalDocumentId}
            };

            var result = Client.Execute<List<string>>("ClinicalDocumentTags/GetTagByClinicalDocumentId", "GET", parameters, WebExecuteType.Data);

            return result;
        }

        public void Copy(int nClinicalDocumentIdFrom, int nClinicalDocumentIdTo)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nClinicalDocumentIdFrom", nClinicalDocumentIdFrom},
                {"nClinicalDocumentIdTo", nClinicalDocumentIdTo}
            };

            // Copy sends both document ids and reads no result from Execute, so a failed copy
            // shows up here only if Client throws.
            Client.Execute("ClinicalDocumentTags", "PUT", parameters, WebExecuteType.Data);
        }

        public void Delete(int nClinicalDocumentId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nClinicalDocumentId", nClinicalDocumentId}
            };

            Client.Execute("ClinicalDocumentTags", "DELETE", parameters, WebExecuteType.Data);
        }
    }

}
