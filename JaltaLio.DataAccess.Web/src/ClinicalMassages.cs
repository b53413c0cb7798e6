/*
 * Reads and writes a patient's massage records through Client. Each method packs its arguments
 * into a dictionary keyed by the parameter names and passes it along with a resource path and an
 * HTTP verb. The list view uses a GetByPatientForListView subpath. Get-by-id, insert, update and
 * delete share the bare ClinicalMassages path and are told apart by GET, POST, PUT and DELETE.
 * Nothing is cached or shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalMassages : DataAccessObject, IClinicalMassages
    {
        /// <summary>
        /// Only the patient id is sent; the service returns the rows as a DataSet.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);

            return Client.GetDataSet("ClinicalMassages/GetByPatientForListView", "GET", parameters);
        }
        /// <summary>
        /// Looks up a single row by nCMassageID alone, with no patient id.
        /// </summary>
        public DataRow GetById(int nCMassageID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nCMassageID", nCMassageID);

            return Client.GetDataRow("ClinicalMassages", "GET", parameters );
        }
        /// <summary>
        /// Sends ten keys and returns the POST's int as is. The trailing six strings are
        /// positional, so swapping two of them compiles but stores each text under the wrong key.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, bool bRecentSurgery, bool bRecentInjury, string strMassageFrequency, string strAreasOfFocus, string strMassageType, string strAromaTherapy, string strMusicPreference, string strComments)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("dtEntry", dtEntry);
            parameters.Add("bRecentSurgery", bRecentSurgery);
            parameters.Add("bRecentInjury", bRecentInjury);
            parameters.Add("strMassageFrequency", strMassageFrequency);
            parameters.Add("strAreasOfFocus", strAreasOfFocus);
            parameters.Add("strMassageType", strMassageType);
            parameters.Add("strAromaTherapy", strAromaTherapy);
            parameters.Add("strMusicPreference", strMusicPreference);
            parameters.Add("strComments", strComments);


            return Client.Execute<int>("ClinicalMassages", "POST", parameters);
        }
        /// <summary>
        /// Patient id comes before record id here, as in Delete. Both are ints, so the compiler
        /// does not catch a swap. All ten data fields are resent on every update.
        /// </summary>
        public void Update(int nPatientId, int nCMassageID, DateTime dtEntry, bool bRecentSurgery, bool bRecentInjury, string strMassageFrequency, string strAreasOfFocus, string strMassageType, string strAromaTherapy, string strMusicPreference, string strComments)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nCMassageID", nCMassageID);
            parameters.Add("dtEntry", dtEntry);
            parameters.Add("bRecentSurgery", bRecentSurgery);
            parameters.Add("bRecentInjury", bRecentInjury);
            parameters.Add("strMassageFrequency", strMassageFrequency);
            parameters.Add("strAreasOfFocus", strAreasOfFocus);
            parameters.Add("strMassageType", strMassageType);
            parameters.Add("strAromaTherapy", strAromaTherapy);
            parameters.Add("strMusicPreference", strMusicPreference);
            parameters.Add("strComments", strComments);

            Client.Execute( "ClinicalMassages", "PUT", parameters );
        }
        /// <summary>
        /// Sends both ids with DELETE on the bare path that GetById, Insert and Update also use.
        /// </summary>
        public void Delete(int nPatientId, int nCMassageID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nCMassageID", nCMassageID);

            Client.Execute("ClinicalMassages", "DELETE", parameters);
        }
    }
}
