/*
 * Builds and imports HL7 messages for patients. The two ADT getters return message text for one
 * server and patient, with extra values passed in a dictionary. CreateADTMessages takes a service
 * type instead of a server id and returns a string. CreateADTMessage returns a row for one event
 * code. The import pair shares the server, queue message, patient, tab and registration-field
 * arguments. GetDataToImport returns a DataSet, and ImportData takes a DataSet of selected data
 * plus a flag for all fields.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IHL7Messages : IDataAccessObject
    {
        string GetADTMessage(int hl7MessageServerId, bool bNewPatient, int nPatientId, Dictionary<string, object> parameters);
        /// <summary>
        /// Adds a medications-and-allergies flag, a provider and a service facility to the
        /// arguments of GetADTMessage.
        /// </summary>
        string GetADTMessage3(int hl7MessageServerId, bool bNewPatient, int nPatientId, bool medicationsAndAllergies, int nProviderId, int nServiceFacilityId, Dictionary<string, object> parameters);
        string CreateADTMessages(int nPatientId, bool bNewPatient, int nServiceType, bool bAvoidUpdatesForMyPN, int nProviderId, bool bDoNotRequireEmailAuthentication);
        DataRow CreateADTMessage(int hl7MessageServerId, string strEventCode, int nPatientId, bool bSaveFile, bool bHL7SendADTBeforeDFT, bool bHL7ValidateADT, Dictionary<string, object> parameters);
        DataSet GetDataToImport(int hl7MessageServerId, int nHL7QueuedMessageId, int nPatientID, DataTable dataTableTabs, DataTable dataTableRegistrationFields);
        string ImportData(int hl7MessageServerId, int nHL7QueuedMessageId, int nPatientID, bool bAllFields, DataSet dataSetDataSelected, DataTable dataTableTabs, System.Data.DataTable dataTableRegistrationFields);
    }
}
