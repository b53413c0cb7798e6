/*
 * Wraps the remote PatientCharges endpoints that create, read, change, copy and send patient
 * charges. Each method copies its arguments into a dictionary keyed by the argument names and
 * passes it to the inherited Client with a route and an HTTP verb. The verb on the bare
 * PatientCharges route selects the action: POST inserts, PUT updates and DELETE removes.
 * Sub-routes cover narrower changes such as one diagnosis or the sent and printed markers. Methods
 * that return an int hand back whatever Execute<int> yields, and the class keeps no state between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PatientCharges : DataAccessObject, IPatientCharges
    {
        #region Public Members

        /// <summary>
        /// The two flags are passed through unchanged. Any limiting by provider or facility is
        /// decided by the endpoint and not by this code.
        /// </summary>
        public DataSet GetUnsentCharges(bool bLimitProviders, bool bLimitFacilities)
        {
            var parameters = new Dictionary<string, object>
            {
                {"bLimitProviders", bLimitProviders},
                {"bLimitFacilities", bLimitFacilities}
            };
            return Client.GetDataSet("PatientCharges/GetUnsentCharges", "GET", parameters);
        }

        /// <summary>
        /// Returns all charges for one patient as a DataSet, with the patient id as the only
        /// filter.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId}
            };
            return Client.GetDataSet("PatientCharges/GetByPatientId", "GET", parameters);
        }

        /// <summary>
        /// Creates a charge in one call with up to eight diagnosis slots. Each slot is sent as
        /// three parallel fields: code, ICD version and description. For example, slot 3 is sent as
        /// strDiagCode3, nDiagCode3IcdVersion and strDiagCode3Description.
        /// </summary>
        public int Insert(int nPatientId, string strChargeName, DateTime dtCharge,
                          int nProcFacilityId, int nProviderId,
                          string strDiagCode1, string strDiagCode2, string strDiagCode3, string strDiagCode4,
                          string strDiagCode5, string strDiagCode6, string strDiagCode7, string strDiagCode8,
                          int nChargeType, int nPatientType, int nUserPatientChargesId, int nPlaceOfServiceId,
                          int nDiagCode1IcdVersion, int nDiagCode2IcdVersion, int nDiagCode3IcdVersion,
                          int nDiagCode4IcdVersion, int nDiagCode5IcdVersion, int nDiagCode6IcdVersion,
                          int nDiagCode7IcdVersion, int nDiagCode8IcdVersion,
                          string strDiagCode1Description, string strDiagCode2Description, string strDiagCode3Description,
                          string strDiagCode4Description, string strDiagCode5Description, string strDiagCode6Description,
                          string strDiagCode7Description, string strDiagCode8Description)
        {
            // Thirty-three entries are sent. Adding a slot means adding three keys here and three
            // arguments above, and reusing an existing key throws when the dictionary is built.
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"strChargeName", strChargeName},
                {"dtCharge", dtCharge},
                {"nProcFacilityId", nProcFacilityId},
                {"nProviderId", nProviderId},
                {"strDiagCode1", strDiagCode1},
                {"strDiagCode2", strDiagCode2},
                {"strDiagCode3", strDiagCode3},
                {"strDiagCode4", strDiagCode4},
                {"strDiagCode5", strDiagCode5},
                {"strDiagCode6", strDiagCode6},
                {"strDiagCode7", strDiagCode7},
                {"strDiagCode8", strDiagCode8},
                {"nChargeType", nChargeType},
                {"nPatientType", nPatientType},
                {"nUserPatientChargesId", nUserPatientChargesId},
                {"nPlaceOfServiceId", nPlaceOfServiceId},
                {"nDiagCode1IcdVersion", nDiagCode1IcdVersion},
                {"nDiagCode2IcdVersion", nDiagCode2IcdVersion},
                {"nDiagCode3IcdVersion", nDiagCode3IcdVersion},
                {"nDiagCode4IcdVersion", nDiagCode4IcdVersion},
                {"nDiagCode5IcdVersion", nDiagCode5IcdVersion},
                {"nDiagCode6IcdVersion", nDiagCode6IcdVersion},
                {"nDiagCode7IcdVersion", nDiagCode7IcdVersion},
                {"nDiagCode8IcdVersion", nDiagCode8IcdVersion},
                {"strDiagCode1Description", strDiagCode1Description},
                {"strDiagCode2Description", strDiagCode2Description},
                {"strDiagCode3Description", strDiagCode3Description},
                {"strDiagCode4Description", strDiagCode4Description},
                {"strDiagCode5Description", strDiagCode5Description},
                {"strDiagCode6Description", strDiagCode6Description},
                {"strDiagCode7Description", strDiagCode7Description},
                {"strDiagCode8Description", strDiagCode8Description}
            };
            // Returns the int the endpoint answers with for the new charge.
            return Client.Execute<int>("PatientCharges", "POST", parameters);
        }

        /// <summary>
        /// Changes only the header fields of a charge; no diagnosis fields are sent, so diagnosis
        /// changes go through UpdateDiagnosis.
        /// </summary>
        public void Update(int nPatientId, int nPatientChargeId, string strChargeName, DateTime dtCharge,
                           int nProcFacilityId, int nProviderId,
                           int nChargeType, int nPatientType, int nPlaceOfServiceId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"nPatientChargeId", nPatientChargeId},
                {"strChargeName", strChargeName},
                {"dtCharge", dtCharge},
                {"nProcFacilityId", nProcFacilityId},
                {"nProviderId", nProviderId},
                {"nChargeType", nChargeType},
                {"nPatientType", nPatientType},
                {"nPlaceOfServiceId", nPlaceOfServiceId}
            };
            Client.Execute("PatientCharges", "PUT", parameters);
        }

        /// <summary>
        /// Sends one diagnosis at a time, with nDiagIndex alongside a single code, description and
        /// version, instead of the eight numbered field sets that Insert sends.
        /// </summary>
        public void UpdateDiagnosis(int nPatientChargeId, int nDiagIndex, String strDiagCode, String strDescription, int nIcdVersion)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId},
                {"nDiagIndex", nDiagIndex},
                {"strDiagCode", strDiagCode},
                {"strDescription", strDescription},
                {"nIcdVersion", nIcdVersion}
            };
            Client.Execute("PatientCharges/UpdateDiagnosis", "PUT", parameters);
        }

        /// <summary>
        /// Sends both the charge id and the patient id, unlike UpdateMarkAsSent, which takes a list
        /// of charge ids alone.
        /// </summary>
        public void UpdateSent(int nPatientChargeId, int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId},
                {"nPatientId", nPatientId}
            };
            Client.Execute("PatientCharges/UpdateSent", "PUT", parameters);
        }

        /// <summary>
        /// Marks many charges in one request by sending the whole list as a single parameter value.
        /// </summary>
        public void UpdateMarkAsSent(List<int> lstPatientChargeIds)
        {
            var parameters = new Dictionary<string, object>
            {
                {"lstPatientChargeIds", lstPatientChargeIds}
            };
            Client.Execute("PatientCharges/UpdateMarkAsSent", "PUT", parameters);
        }

        /// <summary>
        /// Only the charge id is sent; no date is passed from the client side.
        /// </summary>
        public void UpdatePrintedDate(int nPatientChargeId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId}
            };
            Client.Execute("PatientCharges/UpdatePrintedDate", "PUT", parameters);
        }

        /// <summary>
        /// Records the insurance value as a string against one charge.
        /// </summary>
        public void UpdateSentInsurance(int nPatientChargeId, string strInsurance)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId},
                {"strInsurance", strInsurance}
            };
            Client.Execute("PatientCharges/UpdateSentInsurance", "PUT", parameters);
        }

        /// <summary>
        /// Sends the patient id together with the charge id, as Update and UpdateSent do.
        /// </summary>
        public void Delete(int nPatientId, int nPatientChargeId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"nPatientChargeId", nPatientChargeId}
            };
            Client.Execute("PatientCharges", "DELETE", parameters);
        }

        /// <summary>
        /// Returns a single row for one charge, where GetForSelectionById returns a DataSet for the
        /// same id.
        /// </summary>
        public DataRow GetById(int nPatientChargeId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId}
            };
            return Client.GetDataRow("PatientCharges/GetById", "GET", parameters);
        }

        public DataSet GetForSelectionById(int nPatientChargeId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId}
            };

            return Client.GetDataSet("PatientCharges/GetForSelectionById", "GET", parameters);
        }

        /// <summary>
        /// Reads only the patient id for a charge as an int, without fetching the whole row through
        /// GetById.
        /// </summary>
        public int GetPatientIdById(int nPatientChargeId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId}
            };

            return Client.Execute<int>("PatientCharges/GetPatientIdById", "GET", parameters);
        }

        /// <summary>
        /// Posts the source charge id and a create date, and returns the int the endpoint answers
        /// with.
        /// </summary>
        public int Copy(int nPatientChargeId, DateTime dtCreateDate)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientChargeId", nPatientChargeId},
                {"dtCreateDate", dtCreateDate}
            };

            return Client.Execute<int>("PatientCharges/Copy", "POST", parameters);
        }

        /// <summary>
        /// Sends many charge ids in one POST. Unlike the update methods, it uses POST on its own
        /// sub-route.
        /// </summary>
        public void SendChargeToPM(List<int> lstPatientChargeId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"lstPatientChargeId", lstPatientChargeId}
            };

            Client.Execute("PatientCharges/SendChargeToPM", "POST", parameters);
        }

        #endregion
    }
}
