/*
 * Reads and writes facial records for a patient. Each method makes one call to Client, passing a
 * dictionary keyed by parameter name. Reads return either a DataSet for the patient list view or
 * one DataRow by record id. Insert, Update and Delete all target the ClinicalFacials path and
 * differ only by verb. Nothing is cached or shared between calls.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalFacials : DataAccessObject, IClinicalFacials
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId}
            };

            var result = Client.GetDataSet("ClinicalFacials/GetByPatientForListView", "GET", parameters);
            return result;
        }

        public DataRow GetById(int nCFacialID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCFacialID", nCFacialID}
            };

            // GetById uses the base path with GET and sends only nCFacialID, so the patient id
            // plays no part in this lookup.
            var result = Client.GetDataRow("ClinicalFacials", "GET", parameters);
            return result;
        }

        public int Insert(int nPatientId, DateTime dtEntry, string strFacialType, string strSkinType, string strModalities, string strExtractions, string strProducts, string strComments)
        {
            // Collection-initializer entries go through Dictionary.Add, so a repeated key would
            // throw ArgumentException at runtime. Each argument is listed once under its own name.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "strFacialType", strFacialType },
                { "strSkinType", strSkinType },
                { "strModalities", strModalities },
                { "strExtractions", strExtractions },
                { "strProducts", strProducts },
                { "strComments", strComments },
            };

            var result = Client.Execute<int>("ClinicalFacials", "POST", parameters, WebExecuteType.Data);
            return result;
        }

        public void Update(int nPatientId, int nCFacialID, DateTime dtEntry, string strFacialType, string strSkinType, string strModalities, string strExtractions, string strProducts, string strComments)
        {
            // Update sends the patient id, nCFacialID and every field together. A caller changing
            // one field must still pass values for all the others.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nCFacialID", nCFacialID },
                { "dtEntry", dtEntry },
                { "strFacialType", strFacialType },
                { "strSkinType", strSkinType },
                { "strModalities", strModalities },
                { "strExtractions", strExtractions },
                { "strProducts", strProducts },
                { "strComments", strComments }
            };

            Client.Execute("ClinicalFacials", "PUT", parameters, WebExecuteType.Data);
        }

        public void Delete(int nPatientId, int nCFacialID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nCFacialID", nCFacialID},
            };

            // Delete sends the patient id as well as the record id. Any result of Execute is not
            // read here.
            Client.Execute("ClinicalFacials", "DELETE", parameters, WebExecuteType.Data);
        }
    }
}
