/*
 * Reads and writes a patient's ClinicalMicroderms records through Client. Each method builds a
 * parameter dictionary keyed by its argument names and passes it with a path and an HTTP verb. The
 * list view has its own subpath. Get, insert, update and delete share the bare ClinicalMicroderms
 * path and are told apart by GET, POST, PUT and DELETE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalMicroderms : DataAccessObject, IClinicalMicroderms
    {
        /// <summary>
        /// Only the patient id is sent; rows come back as a DataSet.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);

           

            return Client.GetDataSet("ClinicalMicroderms/GetByPatientForListView", "GET", parameters);
        }
      
        /// <summary>
        /// Looks up one row by nCMicrodermID, without a patient id.
        /// </summary>
        public DataRow GetById(int nCMicrodermID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nCMicrodermID", nCMicrodermID);

            return Client.GetDataRow("ClinicalMicroderms", "GET", parameters);
        }
        /// <summary>
        /// dPressure is the only numeric field. The strings are positional, so strArea, strWands
        /// and strProducts can be swapped without a compile error. The POST's int is returned
        /// unchanged.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, string strArea, string strWands, double dPressure, string strProducts, string strComments)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("dtEntry", dtEntry);
            parameters.Add("strArea", strArea);
            parameters.Add("strWands", strWands);
            parameters.Add("dPressure", dPressure);
            parameters.Add("strProducts", strProducts);
            parameters.Add("strComments", strComments);

            return Client.Execute<int>("ClinicalMicroderms", "POST", parameters);
        }
        /// <summary>
        /// Takes patient id before record id, as Delete does, and resends every field on each
        /// update.
        /// </summary>
        public void Update(int nPatientId, int nCMicrodermID, DateTime dtEntry, string strArea, string strWands, double dPressure, string strProducts, string strComments)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nCMicrodermID", nCMicrodermID);
            parameters.Add("dtEntry", dtEntry);
            parameters.Add("strArea", strArea);
            parameters.Add("strWands", strWands);
            parameters.Add("dPressure", dPressure);
            parameters.Add("strProducts", strProducts);
            parameters.Add("strComments", strComments);

            Client.Execute( "ClinicalMicroderms", "PUT", parameters );
        }
        /// <summary>
        /// DELETE on the bare path, carrying both the patient id and the record id.
        /// </summary>
        public void Delete(int nPatientId, int nCMicrodermID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nCMicrodermID", nCMicrodermID);

            Client.Execute("ClinicalMicroderms", "DELETE", parameters);
        }
    }
}
