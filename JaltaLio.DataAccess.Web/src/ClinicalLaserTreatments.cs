/*
 * Wraps laser treatment entries for a patient, keyed by nCLaserTreatmentID, through Client calls
 * that each pass a route, an HTTP verb and a new Dictionary<String, Object>. Reads return list and
 * combo-box DataSets, a single DataRow, or scalar Int32 values via Execute<Int32> over GET. Insert
 * posts a new entry and returns an Int32, Update, UpdateNotResize and UpdateLastToolUsed change it
 * with PUT, and Delete removes it. ClinicalLaserTreatmentAreas uses the same id for its area
 * records, and no state is held between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    public class ClinicalLaserTreatments : DataAccessObject, IClinicalLaserTreatments {
        /// <summary>
        /// The list-view and combo-box reads send the same patient id and differ only in route
        /// suffix.
        /// </summary>
        public DataSet GetByPatientForListView(Int32 nPatientId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId }
            };
            return Client.GetDataSet("ClinicalLaserTreatments/GetByPatientForListView", "GET", oParameters);
        }

        public DataSet GetByPatientForComboBox(Int32 nPatientId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId }
            };
            return Client.GetDataSet("ClinicalLaserTreatments/GetByPatientForComboBox", "GET", oParameters);
        }

        /// <summary>
        /// Uses the bare route with GET; Insert, Update and Delete pass the same route with POST,
        /// PUT and DELETE.
        /// </summary>
        public DataRow GetById(Int32 nCLaserTreatmentID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCLaserTreatmentID", nCLaserTreatmentID }
            };
            return Client.GetDataRow("ClinicalLaserTreatments", "GET", oParameters);
        }

        /// <summary>
        /// Returns a single Int32 for the patient instead of a table, without any check applied
        /// here.
        /// </summary>
        public Int32 GetLastIdByPatientId(Int32 nPatientId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId }
            };
            return Client.Execute<Int32>("ClinicalLaserTreatments/GetLastIdByPatientId", "GET", oParameters);
        }

        /// <summary>
        /// Keyed by the entry id rather than the patient id; as in the previous method, the Int32
        /// is returned unchecked.
        /// </summary>
        public Int32 GetStorageIdById(Int32 nCLaserTreatmentID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCLaserTreatmentID", nCLaserTreatmentID }
            };
            return Client.Execute<Int32>("ClinicalLaserTreatments/GetStorageIdById", "GET", oParameters);
        }

        /// <summary>
        /// nImageId is accepted only here. Update has no image parameter, so the image id is sent
        /// once, at creation. The skin, cosmetics and photo fields are all free-text strings that
        /// are not checked in this method.
        /// </summary>
        public Int32 Insert(Int32 nPatientId, DateTime dtEntry, String strTech, String strTreatmentType, String strTattoos, String strPermMakeup, String strSkinType, String strSkinTypeLevel, String strCosmeticsRemoved, String strPhotosTaken, String strComments, Int32 nImageId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "strTech", strTech },
                { "strTreatmentType", strTreatmentType },
                { "strTattoos", strTattoos },
                { "strPermMakeup", strPermMakeup },
                { "strSkinType", strSkinType },
                { "strSkinTypeLevel", strSkinTypeLevel },
                { "strCosmeticsRemoved", strCosmeticsRemoved },
                { "strPhotosTaken", strPhotosTaken },
                { "strComments", strComments },
                { "nImageId", nImageId }
            };
            // Convert.ToInt32 on the Int32 from Execute<Int32> changes nothing, so the POST's
            // result reaches the caller as is.
            return Convert.ToInt32(Client.Execute<Int32>("ClinicalLaserTreatments", "POST", oParameters));
        }

        /// <summary>
        /// Sends the same fields as Insert minus nImageId, with the entry id placed second, after
        /// the patient id.
        /// </summary>
        public void Update(Int32 nPatientId, Int32 nCLaserTreatmentID, DateTime dtEntry, String strTech, String strTreatmentType, String strTattoos, String strPermMakeup, String strSkinType, String strSkinTypeLevel, String strCosmeticsRemoved, String strPhotosTaken, String strComments) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCLaserTreatmentID", nCLaserTreatmentID },
                { "dtEntry", dtEntry },
                { "strTech", strTech },
                { "strTreatmentType", strTreatmentType },
                { "strTattoos", strTattoos },
                { "strPermMakeup", strPermMakeup },
                { "strSkinType", strSkinType },
                { "strSkinTypeLevel", strSkinTypeLevel },
                { "strCosmeticsRemoved", strCosmeticsRemoved },
                { "strPhotosTaken", strPhotosTaken },
                { "strComments", strComments }
            };
            Client.Execute("ClinicalLaserTreatments", "PUT", oParameters);
        }

        /// <summary>
        /// Sends only the entry id to a named PUT route, so the route name alone defines the
        /// change, as in ClinicalInjectables.UpdateNotResize.
        /// </summary>
        public void UpdateNotResize(Int32 nCLaserTreatmentID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCLaserTreatmentID", nCLaserTreatmentID }
            };
            Client.Execute("ClinicalLaserTreatments/UpdateNotResize", "PUT", oParameters);
        }

        /// <summary>
        /// Changes one value through its own route, so the fields Update sends are not sent again.
        /// </summary>
        public void UpdateLastToolUsed(Int32 nCLaserTreatmentID, Int32 nLastToolUsed) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCLaserTreatmentID", nCLaserTreatmentID },
                { "nLastToolUsed", nLastToolUsed }
            };
            Client.Execute("ClinicalLaserTreatments/UpdateLastToolUsed", "PUT", oParameters);
        }

        /// <summary>
        /// Sends the patient and entry ids; the area records filed under this entry are not named
        /// in the request.
        /// </summary>
        public void Delete(Int32 nPatientId, Int32 nCLaserTreatmentID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCLaserTreatmentID", nCLaserTreatmentID }
            };
            Client.Execute("ClinicalLaserTreatments", "DELETE", oParameters);
        }
    }
}
