/*
 * Sends a patient's clinical vitamin and supplement entries to a remote service and returns its
 * answers. Every method builds a dictionary keyed by its parameter names and calls the inherited
 * Client, with WebUrl.Action named after the method. The verb depends on the kind of call: GET for
 * the three reads, POST for the three inserts, PUT for the three updates and DELETE for Delete.
 * Inserts return the int from Execute<int>, reads return a DataRow or DataSet, and updates and
 * Delete return nothing. Besides ordinary entries, there are separate insert and update calls for
 * the NoneIndicated and UpToDate variants.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="ClinicalVitaminsSupplements"/>
    /// </summary>
    public class ClinicalVitaminsSupplements : DataAccessObject, IClinicalVitaminsSupplements
    {
        /// <summary>
        /// Web version of <see cref="IClinicalVitaminsSupplements.GetById(int)"/>
        /// </summary>
        public DataRow GetById(int nId)
        {
            // Only the id is sent, and a single row is expected back, so GetDataRow is used
            // instead of GetDataSet.
            var requestDictionary = new Dictionary<string, object>
            {
                { "nId", nId }
            };
            return Client.GetDataRow(WebUrl.Action("GetById"), HttpMethods.GET, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="IClinicalVitaminsSupplements.GetByPatientIdForListView(int)"/>
        /// </summary>
        public DataSet GetByPatientIdForListView(int nPatientId)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };
            // The list-view read differs from GetByPatientId below only in its action name and in
            // sending no filter flags.
            return Client.GetDataSet(WebUrl.Action("GetByPatientIdForListView"), HttpMethods.GET, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="IClinicalVitaminsSupplements.GetByPatientId(int, bool, bool)"/>
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, bool bActiveOnly, bool bIncludeNoneIndicated)
        {
            // Both flags are forwarded exactly as given, and this method applies no filtering of
            // its own to the returned DataSet.
            var requestDictionary = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "bActiveOnly", bActiveOnly }, { "bIncludeNoneIndicated", bIncludeNoneIndicated }
            };
            return Client.GetDataSet(WebUrl.Action("GetByPatientId"), HttpMethods.GET, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="IClinicalVitaminsSupplements.Insert(int, DateTime, bool, string, string, string, string, string, string, int?)"/>
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntryDate, bool bActive, string strDescription, string strBrand,
            string strInstructions, string strFullscriptClinicId, string strFullscriptTreatmentPlanId, string strFullscriptVariantId, int? nFullscriptQuantityRecommended)
        {
            // Ten values go out, four of them Fullscript fields. nFullscriptQuantityRecommended is
            // an int?, so a null is stored as a null dictionary value rather than left out.
            var requestDictionary = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "dtEntryDate", dtEntryDate },
                { "bActive", bActive },
                { "strDescription", strDescription },
                { "strBrand", strBrand },
                { "strInstructions", strInstructions },
                { "strFullscriptClinicId", strFullscriptClinicId },
                { "strFullscriptTreatmentPlanId", strFullscriptTreatmentPlanId },
                { "strFullscriptVariantId", strFullscriptVariantId },
                { "nFullscriptQuantityRecommended", nFullscriptQuantityRecommended }
            };
            // The int from Execute<int> is returned as is.
            return Client.Execute<int>(WebUrl.Action("Insert"), HttpMethods.POST, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="IClinicalVitaminsSupplements.InsertNoneIndicated(int)"/>
        /// </summary>
        public int InsertNoneIndicated(int nPatientId)
        {
            // Only the patient id is sent; unlike Insert, no date, description, brand or active
            // flag is passed.
            var requestDictionary = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };
            return Client.Execute<int>(WebUrl.Action("InsertNoneIndicated"), HttpMethods.POST, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="IClinicalVitaminsSupplements.InsertUpToDate(int)"/>
        /// </summary>
        public int InsertUpToDate(int nPatientId)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };
            // This has the same shape as InsertNoneIndicated, and only the action name tells the
            // two apart.
            return Client.Execute<int>(WebUrl.Action("InsertUpToDate"), HttpMethods.POST, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="IClinicalVitaminsSupplements.Update(int, int, DateTime, bool, string, string, string, int?)"/>
        /// </summary>
        public void Update(int nId, int nPatientId, DateTime dtEntryDate, bool bActive, string strDescription,
           string strBrand, string strInstructions, int? nFullscriptQuantityRecommended)
        {
            // Update sends the row id with the patient id but only one Fullscript value, the
            // quantity; the clinic, treatment plan and variant ids that Insert takes are not part
            // of this request.
            var requestDictionary = new Dictionary<string, object>
            {
                { "nId", nId },
                { "nPatientId", nPatientId },
                { "dtEntryDate", dtEntryDate },
                { "bActive", bActive },
                { "strDescription", strDescription },
                { "strBrand", strBrand },
                { "strInstructions", strInstructions },
                { "nFullscriptQuantityRecommended", nFullscriptQuantityRecommended }
            };
            // PUT is used with no return value, and whatever Client.Execute yields is not
            // inspected.
            Client.Execute(WebUrl.Action("Update"), HttpMethods.PUT, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="IClinicalVitaminsSupplements.UpdateNoneIndicated(int, int, DateTime)"/>
        /// </summary>
        public void UpdateNoneIndicated(int nPatientId, int nId, DateTime dtEntryDate)
        {
            // The parameter order here is patient id then row id, the reverse of Update and
            // Delete. The keys are fixed, so swapped positional arguments at a call site would
            // send each id under the other's key.
            var requestDictionary = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nId", nId },
                { "dtEntryDate", dtEntryDate }
            };
            Client.Execute(WebUrl.Action("UpdateNoneIndicated"), HttpMethods.PUT, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="IClinicalVitaminsSupplements.UpdateUpToDate(int, int, DateTime)"/>
        /// </summary>
        public void UpdateUpToDate(int nPatientId, int nId, DateTime dtEntryDate)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nId", nId },
                { "dtEntryDate", dtEntryDate }
            };
            // This has the same three keys and PUT verb as UpdateNoneIndicated; only the action
            // name differs.
            Client.Execute(WebUrl.Action("UpdateUpToDate"), HttpMethods.PUT, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="IClinicalVitaminsSupplements.Delete(int, int)"/>
        /// </summary>
        public void Delete(int nId, int nPatientId)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "nId", nId }, { "nPatientId", nPatientId }
            };
            // Both the row id and the patient id go out under the DELETE verb.
            Client.Execute(WebUrl.Action("Delete"), HttpMethods.DELETE, requestDictionary);
        }

    }
}
