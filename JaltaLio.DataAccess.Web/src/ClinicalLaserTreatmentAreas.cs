/*
 * Wraps laser treatment area records, each belonging to a patient and a treatment entry, through
 * Client calls that take a route, an HTTP verb and a new Dictionary<String, Object>. Two reads
 * return a DataSet per patient and treatment, GetById returns one DataRow, Insert returns an
 * Int32, and Update and Delete return nothing. Insert and Update send the same sixteen values, and
 * Update adds only the row id in front. No fields are kept, so calls do not depend on each other.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    public class ClinicalLaserTreatmentAreas : DataAccessObject, IClinicalLaserTreatmentAreas {
        public DataSet GetByPatientForListView(Int32 nPatientId, Int32 nCLaserTreatmentID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCLaserTreatmentID", nCLaserTreatmentID }
            };
            return Client.GetDataSet("ClinicalLaserTreatmentAreas/GetByPatientForListView", "GET", oParameters);
        }

        /// <summary>
        /// Sends the same two ids as GetByPatientForListView; only the route differs.
        /// </summary>
        public DataSet GetByPatientId(Int32 nPatientId, Int32 nCLaserTreatmentID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCLaserTreatmentID", nCLaserTreatmentID }
            };
            return Client.GetDataSet("ClinicalLaserTreatmentAreas/GetByPatientId", "GET", oParameters);
        }

        public DataRow GetById(Int32 nCLaserTreatmentAreaID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCLaserTreatmentAreaID", nCLaserTreatmentAreaID }
            };
            return Client.GetDataRow("ClinicalLaserTreatmentAreas", "GET", oParameters);
        }

        /// <summary>
        /// strJcm2, strMSec, strHtz and strSpotSize are passed as strings, so no numeric check or
        /// conversion happens here, while nSpots and nDiscomfortLevel are Int32 and dPulse is a
        /// Double. For example, dPulse of 1.5 travels as the Double 1.5, but strHtz given as "10"
        /// stays the string "10".
        /// </summary>
        public Int32 Insert(Int32 nPatientId, Int32 nCLaserTreatmentID, String strArea, String strTreatmentNumber, String strJcm2, String strMSec, String strHtz, Int32 nSpots, String strSpotSize, Double dPulse, String strEyeWearWorn, String strErythema, Int32 nDiscomfortLevel, String strComments, String strFollowUp, Boolean bComplications) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCLaserTreatmentID", nCLaserTreatmentID },
                { "strArea", strArea },
                { "strTreatmentNumber", strTreatmentNumber },
                { "strJcm2", strJcm2 },
                { "strMSec", strMSec },
                { "strHtz", strHtz },
                { "nSpots", nSpots },
                { "strSpotSize", strSpotSize },
                { "dPulse", dPulse },
                { "strEyeWearWorn", strEyeWearWorn },
                { "strErythema", strErythema },
                { "nDiscomfortLevel", nDiscomfortLevel },
                { "strComments", strComments },
                { "strFollowUp", strFollowUp },
                { "bComplications", bComplications }
            };
            // Convert.ToInt32 leaves the Int32 from Execute<Int32> unchanged, so the caller
            // receives the call's result as is.
            return Convert.ToInt32(Client.Execute<Int32>("ClinicalLaserTreatmentAreas", "POST", oParameters));
        }

        /// <summary>
        /// Insert and Update each build their own dictionary, so a new value has to be added to
        /// both to be sent on create and on edit.
        /// </summary>
        public void Update(Int32 nCLaserTreatmentAreaID, Int32 nPatientId, Int32 nCLaserTreatmentID, String strArea, String strTreatmentNumber, String strJcm2, String strMSec, String strHtz, Int32 nSpots, String strSpotSize, Double dPulse, String strEyeWearWorn, String strErythema, Int32 nDiscomfortLevel, String strComments, String strFollowUp, Boolean bComplications) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCLaserTreatmentAreaID", nCLaserTreatmentAreaID },
                { "nPatientId", nPatientId },
                { "nCLaserTreatmentID", nCLaserTreatmentID },
                { "strArea", strArea },
                { "strTreatmentNumber", strTreatmentNumber },
                { "strJcm2", strJcm2 },
                { "strMSec", strMSec },
                { "strHtz", strHtz },
                { "nSpots", nSpots },
                { "strSpotSize", strSpotSize },
                { "dPulse", dPulse },
                { "strEyeWearWorn", strEyeWearWorn },
                { "strErythema", strErythema },
                { "nDiscomfortLevel", nDiscomfortLevel },
                { "strComments", strComments },
                { "strFollowUp", strFollowUp },
                { "bComplications", bComplications }
            };
            Client.Execute("ClinicalLaserTreatmentAreas", "PUT", oParameters);
        }

        /// <summary>
        /// The treatment id is not sent; only the patient and area ids go into this request.
        /// </summary>
        public void Delete(Int32 nPatientId, Int32 nCLaserTreatmentAreaID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCLaserTreatmentAreaID", nCLaserTreatmentAreaID }
            };
            Client.Execute("ClinicalLaserTreatmentAreas", "DELETE", oParameters);
        }
    }
}
