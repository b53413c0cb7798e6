/*
 * Builds and imports HL7 messages, and every call here is a POST on the client. The ADT calls each
 * take a patient id plus differing sets of flags and ids. Most of them return a string, while
 * CreateADTMessage returns a DataRow. GetDataToImport and ImportData share the server,
 * queued-message and patient ids and the tabs and registration-field tables. ImportData adds a
 * selected-data set and an all-fields flag.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class HL7Messages : DataAccessObject, IHL7Messages
    {
        #region IHL7Messages Members

        /// <summary>
        /// The caller's parameters dictionary is not merged into the request; it travels as one
        /// value under the key "parameters".
        /// </summary>
        public string GetADTMessage(int hl7MessageServerId, bool bNewPatient, int nPatientId, Dictionary<string, object> parameters)
        {
            var requestData = new Dictionary<string, object>
            {
                { "hl7MessageServerId", hl7MessageServerId },
                { "bNewPatient", bNewPatient },
                { "nPatientId", nPatientId },
                { "parameters", parameters }
            };

            return Client.Execute<String>("HL7Messages/GetADTMessage", "POST", requestData);
        }

        /// <summary>
        /// Extends GetADTMessage with a medications-and-allergies flag plus provider and service
        /// facility ids, and posts to the GetADTMessage3 route.
        /// </summary>
        public string GetADTMessage3(int hl7MessageServerId, bool bNewPatient, int nPatientId, bool medicationsAndAllergies,
                                    int nProviderId, int nServiceFacilityId, Dictionary<string, object> parameters)
        {
            var requestData = new Dictionary<string, object>
            {
                { "hl7MessageServerId", hl7MessageServerId },
                { "bNewPatient", bNewPatient },
                { "nPatientId", nPatientId },
                { "medicationsAndAllergies", medicationsAndAllergies },
                { "nProviderId", nProviderId },
                { "nServiceFacilityId", nServiceFacilityId },
                { "parameters", parameters }
            };

            return Client.Execute<String>("HL7Messages/GetADTMessage3", "POST", requestData);
        }

        /// <summary>
        /// Unlike the other ADT calls, this takes no server id or extra parameters dictionary; it
        /// sends a service type and two flags instead.
        /// </summary>
        public string CreateADTMessages(int nPatientId, bool bNewPatient, int nServiceType, bool bAvoidUpdatesForMyPN,
                                        int nProviderId, bool bDoNotRequireEmailAuthentication)
        {
            var requestData = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "bNewPatient", bNewPatient },
                { "nServiceType", nServiceType },
                { "bAvoidUpdatesForMyPN", bAvoidUpdatesForMyPN },
                { "nProviderId", nProviderId },
                { "bDoNotRequireEmailAuthentication", bDoNotRequireEmailAuthentication }
            };

            return Client.Execute<String>("HL7Messages/CreateADTMessages", "POST", requestData);
        }

        /// <summary>
        /// Takes an event code string along with save, ADT-before-DFT and validation flags, and
        /// returns the reply as a DataRow rather than a string.
        /// </summary>
        public DataRow CreateADTMessage(int hl7MessageServerId, string strEventCode, int nPatientId, bool bSaveFile,
                                        bool bHL7SendADTBeforeDFT, bool bHL7ValidateADT, Dictionary<string, object> parameters)
        {
            var requestData = new Dictionary<string, object>
            {
                { "hl7MessageServerId", hl7MessageServerId },
                { "strEventCode", strEventCode },
                { "nPatientId", nPatientId },
                { "bSaveFile", bSaveFile },
                { "bHL7SendADTBeforeDFT", bHL7SendADTBeforeDFT },
                { "bHL7ValidateADT", bHL7ValidateADT },
                { "parameters", parameters }
            };

            return Client.GetDataRow("HL7Messages/CreateADTMessage", "POST", requestData);
        }

        /// <summary>
        /// Passes whole DataTable objects as request values alongside the three ids and gets a
        /// DataSet back.
        /// </summary>
        public DataSet GetDataToImport(int hl7MessageServerId, int nHL7QueuedMessageId, int nPatientID, DataTable dataTableTabs,
                                        DataTable dataTableRegistrationFields)
        {
            var requestData = new Dictionary<string, object>
            {
                { "hl7MessageServerId", hl7MessageServerId },
                { "nHL7QueuedMessageId", nHL7QueuedMessageId },
                { "nPatientID", nPatientID },
                { "dataTableTabs", dataTableTabs },
                { "dataTableRegistrationFields", dataTableRegistrationFields }
            };

            return Client.GetDataSet("HL7Messages/GetDataToImport", "POST", requestData);
        }

        /// <summary>
        /// Sends the same ids and tables as GetDataToImport, plus the selected DataSet and the
        /// bAllFields flag, and returns the client's string reply.
        /// </summary>
        public string ImportData(int hl7MessageServerId, int nHL7QueuedMessageId, int nPatientID, bool bAllFields,
                                DataSet dataSetDataSelected, DataTable dataTableTabs, DataTable dataTableRegistrationFields)
        {
            var requestData = new Dictionary<string, object>
            {
                { "hl7MessageServerId", hl7MessageServerId },
                { "nHL7QueuedMessageId", nHL7QueuedMessageId },
                { "nPatientID", nPatientID },
                { "dataSetDataSelected", dataSetDataSelected },
                { "bAllFields", bAllFields },
                { "dataTableTabs", dataTableTabs },
                { "dataTableRegistrationFields", dataTableRegistrationFields }
            };

            return Client.Execute<String>("HL7Messages/ImportData", "POST", requestData);
        }

        #endregion
    }
}
