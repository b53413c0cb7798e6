/*
 * Reads and writes fill volume entries for a patient's tissue expanders through the inherited
 * Client. List reads take both the patient id and nCTissueExpanderID, so one call covers one
 * expander, while single reads take nCTEFillVoluumeID. The cumulative fill volume is not computed
 * in this class. Insert and Update send whatever dCumulativeFillVolume the caller passes, and
 * GetCumulativeByPatientId is the read that returns such a figure from the receiving side.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalTEFillVolumeRecords : DataAccessObject, IClinicalTEFillVolumeRecords
    {
        public DataSet GetByPatientForListView(int nPatientId, int nCTissueExpanderID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "nCTissueExpanderID", nCTissueExpanderID }
            };

            return Client.GetDataSet("ClinicalTEFillVolumeRecords/GetByPatientForListView", "GET", parameters);
        }
        
        public DataRow GetById(int nCTEFillVoluumeID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCTEFillVoluumeID", nCTEFillVoluumeID }
            };

            return Client.GetDataRow("ClinicalTEFillVolumeRecords", "GET", parameters);
        }

        /// <summary>
        /// Same id and key as GetById, but read from the GetInfoById subroute.
        /// </summary>
        public DataRow GetInfoById(int nCTEFillVoluumeID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCTEFillVoluumeID", nCTEFillVoluumeID }
            };

            return Client.GetDataRow("ClinicalTEFillVolumeRecords/GetInfoById", "GET", parameters);
        }

        /// <summary>
        /// Sends the patient, the expander, a date and an entry id. The entry key here is
        /// nCTEFillVoluumeId with a lower-case d, unlike nCTEFillVoluumeID elsewhere, and keys go
        /// out exactly as written.
        /// </summary>
        public double GetCumulativeByPatientId(int nPatientId, int nCTissueExpanderID, System.DateTime dtFecha, int nCTEFillVoluumeId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "nCTissueExpanderID", nCTissueExpanderID }, { "dtFecha", dtFecha }, { "nCTEFillVoluumeId", nCTEFillVoluumeId }
            };

            return Convert.ToDouble(Client.Execute<double>("ClinicalTEFillVolumeRecords/GetCumulativeByPatientId", "GET", parameters));
        }

        /// <summary>
        /// strSide defaults to an empty string, and its key is sent on every call even when the
        /// caller omits it. Unlike the list read, no expander id is sent.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId, string strSide = "")
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "strSide", strSide }
            };

            return Client.Execute<int>("ClinicalTEFillVolumeRecords/GetLastIdByPatientId", "GET", parameters);
        }

        /// <summary>
        /// Both the single fill dCCFillVolume and the running dCumulativeFillVolume are sent as
        /// given. Nothing here checks one against the other.
        /// </summary>
        public int Insert(int nPatientId, int nCTissueExpanderID, System.DateTime dtEntry, double dCCFillVolume, double dCumulativeFillVolume, string strComments)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "nCTissueExpanderID", nCTissueExpanderID }, { "dtEntry", dtEntry }, { "dCCFillVolume", dCCFillVolume }, { "dCumulativeFillVolume", dCumulativeFillVolume }, { "strComments", strComments }
            };

            return Client.Execute<int>("ClinicalTEFillVolumeRecords", "POST", parameters);
        }

        /// <summary>
        /// Sends the entry id plus every field Insert sends, so patient and expander ids go out
        /// again on each update.
        /// </summary>
        public void Update(int nCTEFillVoluumeID, int nPatientId, int nCTissueExpanderID, System.DateTime dtEntry, double dCCFillVolume, double dCumulativeFillVolume, string strComments)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCTEFillVoluumeID", nCTEFillVoluumeID }, { "nPatientId", nPatientId }, { "nCTissueExpanderID", nCTissueExpanderID }, { "dtEntry", dtEntry }, { "dCCFillVolume", dCCFillVolume }, { "dCumulativeFillVolume", dCumulativeFillVolume }, { "strComments", strComments }
            };

            Client.Execute("ClinicalTEFillVolumeRecords", "PUT", parameters);
        }

        /// <summary>
        /// Needs all three ids: patient, entry and expander.
        /// </summary>
        public void Delete(int nPatientId, int nCTEFillVoluumeID, int nCTissueExpanderID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "nCTEFillVoluumeID", nCTEFillVoluumeID }, { "nCTissueExpanderID", nCTissueExpanderID }
            };

            Client.Execute("ClinicalTEFillVolumeRecords", "DELETE", parameters);
        }
    }
}
