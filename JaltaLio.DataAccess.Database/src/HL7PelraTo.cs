using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using JaltaLio.Tracing;
using JaltaLio.Log;
using JaltaLio.HL7;

using JaltaLio.HL7.PelraTo.Outgoing;
using JaltaLio.HL7.PelraTo.Incoming;

using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.Database.Common;


namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Reaches all storage and messaging through the inherited Client member and declares no fields
    /// of its own, so each call works only from its arguments, the config and what Client returns.
    /// </summary>
    public class HL7PelraTo : DataAccessObject
    {

        #region Patient sending

        /// <summary>
        /// Queues an ADT message with event type A04 for a newly created patient, with no provider
        /// filter.
        /// </summary>
        public void PatientCreated(HL7.Config config, DataSet dataSet)
        {
            // The event type string is copied into both the message header and the event segment
            // by GetPatientMessage.
            patientProcessed(config, dataSet, "A04");
        }

        /// <summary>
        /// Queues an ADT A08 update. A positive nSendOnlyForProviderId limits sending to that one
        /// configured provider and suppresses the general copy, so with no provider list configured
        /// nothing is queued; null or zero keeps the normal behaviour.
        /// </summary>
        public void PatientEdited(HL7.Config config, DataSet dataSet, int? nSendOnlyForProviderId = null)
        {
            patientProcessed(config, dataSet, "A08", nSendOnlyForProviderId);
        }

        /// <summary>
        /// Sends the same A08 event type as an edit, so a deletion reaches the receiver as an
        /// ordinary patient update, and no provider filter is applied.
        /// </summary>
        public void PatientDeleted(HL7.Config config, DataSet dataSet)
        {
            patientProcessed(config, dataSet, "A08");
        }

        /// <summary>
        /// Decides which copies of the patient message to queue. The general copy goes out only
        /// when no positive provider filter is given and config has no non-empty provider list;
        /// otherwise one copy is queued for each configured provider that also appears in the
        /// patient's TriggersPelraToPatientProviders rows.
        /// </summary>
        private void patientProcessed(HL7.Config config, DataSet dataSet, string strEventType, int? nSendOnlyForProviderId = null)
        {
            // Built once and reused for every copy; the provider loop below changes its header in
            // place.
            var doc = GetPatientMessage(config, dataSet, strEventType);
            // Serialized before the provider loop touches the header, so the general copy keeps
            // the facility ids from config and the control id set in GetPatientMessage.
            string strData = doc.Serialize();

            bool bSendGeneralMessage = true;
            // Any positive provider filter turns the general copy off here, before the provider
            // list is even checked.
            if (nSendOnlyForProviderId != null && nSendOnlyForProviderId > 0)
            {
                bSendGeneralMessage = false;
            }

            // A null provider list leaves the earlier decision about the general copy unchanged.
            if (config.PelraToProviders != null)
            {
                if (config.PelraToProviders.Length > 0)
                {
                    // A non-empty provider list always replaces the general copy, even when the
                    // provider table is missing or empty, in which case no copy at all is queued.
                    bSendGeneralMessage = false;

                    if (dataSet.Tables.Contains("TriggersPelraToPatientProviders"))
                    {
                        if (dataSet.Tables["TriggersPelraToPatientProviders"].Rows.Count > 0)
                        {
                            // Collects the patient's provider ids. Convert.ToInt32 throws on a
                            // DBNull ProviderId, so each row must carry one.
                            List<int> arrProviderId = dataSet.Tables["TriggersPelraToPatientProviders"].AsEnumerable().Select(r => Convert.ToInt32(r["ProviderId"])).ToList();

                            // Example: configured providers 7 and 9, patient rows 9 and 12: only
                            // provider 9 gets a copy. With nSendOnlyForProviderId = 7 the loop
                            // skips provider 9 as well and nothing is queued.
                            for (int i = 0; i < config.PelraToProviders.Length; i++)
                            {
                                if (arrProviderId.Contains(config.PelraToProviders[i].ProviderId))
                                {
                                    // Skips configured providers other than the requested one; the
                                    // general-copy flag was already cleared above, so the filter
                                    // cannot fall back to a general copy.
                                    if (nSendOnlyForProviderId != null && nSendOnlyForProviderId > 0 && config.PelraToProviders[i].ProviderId != nSendOnlyForProviderId)
                                    {
                                        continue;
                                    }

                                    // The same doc is reused for each provider, so each copy
                                    // overwrites the header values of the previous one before it
                                    // is serialized.
                                    doc.Header.SendingFacilityName = config.PelraToProviders[i].FacilityId;
                                    doc.Header.RecevingFacility = config.PelraToProviders[i].ThirdPartyFacilityId;
                                    // A fresh GUID gives each queued provider copy its own message
                                    // control id, distinct from the general copy's.
                                    doc.Header.MessageControl = Guid.NewGuid().ToString();
                                    string strProviderData = doc.Serialize();

                                    Client.HL7.CreateMessage(strProviderData);
                                }
                            }
                        }
                    }
                }
            }

            // Only reached as true when neither a provider filter nor a provider list applied.
            if (bSendGeneralMessage)
            {
                Client.HL7.CreateMessage(strData);
            }
        }

        #region Patient/provider documents sending

        /// <summary>
        /// Builds the ADT message from single-row lookups: every patient field reads row 0 of its
        /// table through HL7.getValue, so only the first patient, address, responsible-party and
        /// last-visit row ever count. The header carries the config's own and third-party
        /// application and facility ids and a new GUID control id. The header timestamp goes
        /// through HL7.getDateTime and the event timestamp through Convert.ToDateTime, both from
        /// Triggers.CreatedDate row 0.
        /// </summary>
        private PatientMessage GetPatientMessage(HL7.Config config, DataSet dataSet, string strEventType)
        {
            PatientMessage doc = new PatientMessage();

            // MessageType ADT with the caller's event type; the per-provider copies later
            // overwrite only the facility names and the control id.
            doc.Header = new JaltaLio.HL7.PelraTo.Outgoing.HeaderInfo()
            {
                SendingApplication = config.PelraToApplicationId,
                SendingFacilityName = config.PelraToFacilityId,
                RecevingApplication = config.PelraToThirdPartyApplicationId,
                RecevingFacility = config.PelraToThirdPartyFacilityId,
                Timestamp = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                MessageType = "ADT",
                EventType = strEventType,
                MessageControl = Guid.NewGuid().ToString()
            };

            // The event segment repeats the event type passed by the caller together with the
            // trigger's creation time.
            doc.Event = new JaltaLio.HL7.PelraTo.Outgoing.EventInfo()
            {
                EventType = strEventType,
                Timestamp = Convert.ToDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0))
            };

            // Patient identity and contact data. ExternalId comes from patientnumber and
            // InternalId from patientid; incoming invoices read Patient.InternalId back as the
            // patient id. Zip values join the zip and zip4 columns through HL7.getZip9. Two
            // contact entries are sent in this order: home phone with email, then the cell number.
            // Ethnic code and description are both derived from the same ethnicValue column, so
            // they always agree.
            doc.Patient = new JaltaLio.HL7.PelraTo.Outgoing.PatientInfo()
            {
                ExternalId = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "patientnumber", 0)),
                InternalId = HL7.getString(HL7.getValue(dataSet, "Patients", "patientid", 0)),
                LastName = HL7.getString(HL7.getValue(dataSet, "Patients", "lastname", 0)),
                FirstName = HL7.getString(HL7.getValue(dataSet, "Patients", "firstname", 0)),
                MiddleName = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "middleinitial", 0)),
                Title = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "title", 0)),
                DateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "dob", 0)),
                Sex = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "sex", 0)),
                NickName = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "NickName", 0)),
                RaceCode = HL7.getString(HL7.getValue(dataSet, "races", "RaceValue", 0)),
                RaceDescription = HL7.getString(HL7.getValue(dataSet, "races", "description", 0)),
                Address = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "address", 0)),
                Apt = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "apt", 0)),
                City = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "city", 0)),
                State = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "state", 0)),
                Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "zip4", 0))),
                PatientContact = new List<ContactInfo>(new ContactInfo[] {
                    new ContactInfo()
                    {
                        Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "homephone", 0)),
                        EmailAddress = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "email", 0))
                    },
                    new ContactInfo()
                    {
                        Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "cell", 0))
                    }
                }),
                WorkPhone = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "phone", 0)),
                LanguageDescription = HL7.getString(HL7.getValue(dataSet, "patientlanguages", "Language", 0)),
                MaritalStatusCode = HL7.getString(HL7.getValue(dataSet, "MaritalStatus", "Code", 0)),
                SocialSecurityNumber = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "SSN", 0)),
                EthnicGroupCode = GetEthnicValuePelraTo(HL7.getString(HL7.getValue(dataSet, "Ethnics", "ethnicValue", 0))),
                EthnicGroupDescription = GetEthnicDescriptionPelraTo(HL7.getString(HL7.getValue(dataSet, "Ethnics", "ethnicValue", 0)))
            };

            // Responsible-party block with a fixed set id of 1, read from row 0 of
            // PatientRespParty. Its relationship text goes through GetRelationShipPelraTo, so an
            // empty value is sent as SELF and a null one as an empty string.
            doc.PatientGeneral = new PatientGeneralInfo()
            {
                SetId = "1",
                LastName = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "LastName", 0)),
                FirstName = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "FirstName", 0)),
                MiddleName = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "MiddleInitial", 0)),
                Address = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Address", 0)),
                Apt = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Apt", 0)),
                City = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "City", 0)),
                State = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "State", 0)),
                Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Zip4", 0))),
                PatientHomePhone = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "HomePhone", 0)),
                PatientEmployerPhone = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerPhone", 0)),
                DateOfBirth = HL7.getDateTime(HL7.getValue(dataSet, "PatientRespParty", "dob", 0)),
                Sex = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Sex", 0)),
                RelationShip = GetRelationShipPelraTo(HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "RelationShip", 0))),
                SSN = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "SSN", 0))
            };

            // Insurance entries come in pairs per policy row, in the order of the PatientInsurance
            // rows.
            doc.Insurance = GetInsurance(dataSet);

            // The provider block carries only the last visit date, read from row 0 of
            // PatientAppointmentsLastVisit with the nullable date conversion.
            doc.Provider = new JaltaLio.HL7.PelraTo.Outgoing.ProviderInfo()
            {
                LastVisitDate = HL7.getNullableDateTime(HL7.getValue(dataSet, "PatientAppointmentsLastVisit", "ApptDate", 0))
            };

            return doc;
        }

        /// <summary>
        /// Returns an empty list when the data set is null or PatientInsurance has no rows. Each
        /// row with InsuredType 0, 1 or 2 adds two entries: an InsuranceInfo1 with policy and
        /// insured details and an InsuranceInfo2 with the insured SSN and employer phone, both
        /// numbered by row position plus one. Rows of other types add nothing, but numbering still
        /// follows the row index: types 2, 3, 0 give set ids 1, 1, 3, 3.
        /// </summary>
        private List<InsuranceInfo> GetInsurance(DataSet dataSet)
        {
            List<InsuranceInfo> colInsuranceInfo = new List<InsuranceInfo>();

            if (dataSet != null)
            {
                DataTable dtablePatientInsurance = dataSet.Tables["PatientInsurance"];
                DataTable dtableListPatientInsuranceTypes = dataSet.Tables["ListPatientInsuranceTypes"];

                if (dtablePatientInsurance != null && dtablePatientInsurance.Rows.Count > 0)
                {
                    for (int i = 0; i < dtablePatientInsurance.Rows.Count; i++)
                    {
                        // Convert.ToInt32 needs a non-null InsuredType on every row; the value
                        // decides where the insured person's details are read from.
                        int nInsuranceType = Convert.ToInt32(dtablePatientInsurance.Rows[i]["InsuredType"]);

                        // Type 2: the insured is a separate person whose name, address, birth
                        // date, employer and SSN are stored on the insurance row itself at index
                        // i.
                        if (nInsuranceType == 2)
                        {
                            // Company, group, dates and policy come from row i; the type text is
                            // found in ListPatientInsuranceTypes by the row's InsuranceType id.
                            var insurance1 = new InsuranceInfo1()
                            {
                                SeqId = (i + 1).ToString(),
                                Code = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Code", i)),
                                Company = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Company", i)),
                                Address = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Address", i)),
                                City = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "City", i)),
                                State = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "State", i)),
                                Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip", i)), HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip4", i))),
                                Phone = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Phone", i)),
                                InsGroup = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "InsGroup", i)),
                                GroupName = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "GroupName", i)),
                                iEmployer = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployer", i)),
                                EffectiveDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "EffectiveDt", i)),
                                ExpiresDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "ExpiresDt", i)),
                                InsuranceTypeText = HL7.getString(HL7.getValueById(dataSet, "ListPatientInsuranceTypes", "PatientInsuranceTypeId", dtablePatientInsurance.Rows[i]["InsuranceType"].ToString(), "Description")),
                                iLastname = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iLastname", i)),
                                iFirstname = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iFirstname", i)),
                                iMiddleInitial = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iMiddleInitial", i)),
                                iRelationship = GetRelationShipPelraTo(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iRelationship", i))),
                                iDateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "PatientInsurance", "iDob", i)),
                                iAddress = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iAddress", i)),
                                iApt = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iApt", i)),
                                iCity = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iCity", i)),
                                iState = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iState", i)),
                                iZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iZip", i)), HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iZip4", i))),
                                Policy = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Policy", i)),
                                Sex = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Sex", i)),
                                iEmployerAddress = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployerAddress", i)),
                                iEmployerCity = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployerCity", i)),
                                iEmployerState = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployerState", i)),
                                iEmployerZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployerZip", i)), HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployerZip4", i)))
                            };

                            // Second entry of the pair, carrying the same SeqId as the entry added
                            // just before it.
                            var insurance2 = new InsuranceInfo2()
                            {
                                SeqId = (i + 1).ToString(),
                                iSsn = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iSsn", i)),
                                iEmployerPhone = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployerPhone", i))
                            };

                            // The InsuranceInfo1 entry is always added ahead of its InsuranceInfo2
                            // partner in every branch.
                            colInsuranceInfo.Add(insurance1);
                            colInsuranceInfo.Add(insurance2);
                        }
                        else if (nInsuranceType == 1)
                        {
                            // Type 1: policy and company still come from row i, but the insured
                            // person, employer and sex come from row 0 of PatientRespParty, so
                            // every type-1 policy on a patient names the same responsible party.
                            var insurance1 = new InsuranceInfo1()
                            {
                                SeqId = (i + 1).ToString(),
                                Code = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Code", i)),
                                Company = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Company", i)),
                                Address = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Address", i)),
                                City = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "City", i)),
                                State = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "State", i)),
                                Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip", i)), HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip4", i))),
                                Phone = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Phone", i)),
                                InsGroup = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "InsGroup", i)),
                                GroupName = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "GroupName", i)),
                                iEmployer = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Employer", 0)),
                                EffectiveDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "EffectiveDt", i)),
                                ExpiresDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "ExpiresDt", i)),
                                InsuranceTypeText = HL7.getString(HL7.getValueById(dataSet, "ListPatientInsuranceTypes", "PatientInsuranceTypeId", dtablePatientInsurance.Rows[i]["InsuranceType"].ToString(), "Description")),
                                iLastname = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Lastname", 0)),
                                iFirstname = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Firstname", 0)),
                                iMiddleInitial = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "MiddleInitial", 0)),
                                iRelationship = GetRelationShipPelraTo(HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Relationship", 0))),
                                iDateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "PatientRespParty", "dob", 0)),
                                iAddress = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Address", 0)),
                                iApt = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Apt", 0)),
                                iCity = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "city", 0)),
                                iState = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "state", 0)),
                                iZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Zip4", 0))),
                                Policy = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Policy", i)),
                                Sex = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Sex", 0)),
                                iEmployerAddress = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerAddress", 0)),
                                iEmployerCity = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerCity", 0)),
                                iEmployerState = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerState", 0)),
                                iEmployerZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerZip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerZip4", 0)))
                            };

                            // SSN and employer phone also come from the responsible party rather
                            // than the policy row.
                            var insurance2 = new InsuranceInfo2()
                            {
                                SeqId = (i + 1).ToString(),
                                iSsn = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "ssn", 0)),
                                iEmployerPhone = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerPhone", 0))
                            };

                            colInsuranceInfo.Add(insurance1);
                            colInsuranceInfo.Add(insurance2);
                        }
                        else if (nInsuranceType == 0)
                        {
                            // Type 0: the patient is the insured. Names, birth date, address and
                            // sex come from the patient's own tables, the employer details from
                            // PatientEmployerAddress, and the relationship is fixed as SELF.
                            var insurance1 = new InsuranceInfo1()
                            {
                                SeqId = (i + 1).ToString(),
                                Code = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Code", i)),
                                Company = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Company", i)),
                                Address = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Address", i)),
                                City = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "City", i)),
                                State = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "State", i)),
                                Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip", i)), HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip4", i))),
                                Phone = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Phone", i)),
                                InsGroup = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "InsGroup", i)),
                                GroupName = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "GroupName", i)),
                                iEmployer = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Employer", 0)),
                                EffectiveDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "EffectiveDt", i)),
                                ExpiresDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "ExpiresDt", i)),
                                InsuranceTypeText = HL7.getString(HL7.getValueById(dataSet, "ListPatientInsuranceTypes", "PatientInsuranceTypeId", dtablePatientInsurance.Rows[i]["InsuranceType"].ToString(), "Description")),
                                iLastname = HL7.getString(HL7.getValue(dataSet, "Patients", "Lastname", 0)),
                                iFirstname = HL7.getString(HL7.getValue(dataSet, "Patients", "Firstname", 0)),
                                iMiddleInitial = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "MiddleInitial", 0)),
                                iRelationship = GetRelationShipPelraTo("Self"),
                                iDateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "dob", 0)),
                                iAddress = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Address", 0)),
                                iApt = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Apt", 0)),
                                iCity = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "city", 0)),
                                iState = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "state", 0)),
                                iZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Zip4", 0))),
                                Policy = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Policy", i)),
                                Sex = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "Sex", 0)),
                                iEmployerAddress = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Address", 0)),
                                iEmployerCity = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "City", 0)),
                                iEmployerState = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "State", 0)),
                                iEmployerZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Zip4", 0)))
                            };

                            // The patient's own SSN and employer phone complete the pair.
                            var insurance2 = new InsuranceInfo2()
                            {
                                SeqId = (i + 1).ToString(),
                                iSsn = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "ssn", 0)),
                                iEmployerPhone = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Phone", 0))
                            };

                            colInsuranceInfo.Add(insurance1);
                            colInsuranceInfo.Add(insurance2);
                        }
                    }
                }
            }

            // Rows of unknown types leave no trace, so the list may be shorter than twice the row
            // count.
            return colInsuranceInfo;
        }

        #endregion

        #endregion

        #region Invoice receiving

        /// <summary>
        /// Builds and stores the HL7 ACK answering incoming message nMessageId. AA is the standard
        /// application-accept code and AE the application-error code. The incoming message's
        /// timestamp and control id are echoed in both the header and the acknowledgement segment,
        /// and the header's event type is left empty.
        /// </summary>
        private void AckProcessed(HL7.Config config, int nMessageId, DateTime dtTimestamp, string strMessageControl, bool bError, string strError)
        {
            // Accept unless the caller reports an error.
            string strResult = "AA";

            if (bError)
            {
                strResult = "AE";
            }

            AckMessage doc = new AckMessage()
            {
                Header = new HeaderAckInfo()
                {
                    SendingApplication = config.PelraToApplicationId,
                    SendingFacilityName = config.PelraToFacilityId,
                    RecevingApplication = config.PelraToThirdPartyApplicationId,
                    RecevingFacility = config.PelraToThirdPartyFacilityId,
                    Timestamp = dtTimestamp,
                    MessageType = "ACK",
                    EventType = "",
                    MessageControl = strMessageControl
                },
                Ack = new AckInfo()
                {
                    Result = strResult,
                    MessageControl = strMessageControl
                }
            };

            // The error segment exists only on failure, so a successful ACK serializes without it.
            if (bError)
            {
                doc.AckError = new AckErrorInfo()
                {
                    ErrorText = strError
                }; 
            }

            // The ACK is serialized with the same Serialize call the outgoing ADT messages use.
            string strData = doc.Serialize();
            // Tied to the incoming message id through CreateResponse, where the sending path uses
            // CreateMessage.
            Client.HL7.CreateResponse(nMessageId, strData);
        }

        /// <summary>
        /// Entry point for an incoming invoice. Any exception from UpdateInvoice is caught and
        /// becomes an AE acknowledgement, so the caller learns of failure only through bError and
        /// strErrorText, and an ACK is sent in both outcomes. Because out parameters write straight
        /// to the caller's variables, nPatientId keeps the id UpdateInvoice parsed even when a
        /// later step throws, and stays -1 if parsing itself throws.
        /// </summary>
        public void InvoiceReceived(HL7.Config config, int nMessageId, InvoiceMessage messageData, out int nPatientId, out bool bError, out string strErrorText)
        {
            nPatientId = -1;
            bError = false;
            strErrorText = "";

            try
            {
                UpdateInvoice(config, messageData, out nPatientId);
            }
            catch (Exception ex)
            {
                bError = true;
                // Carriage-return and line-feed pairs are replaced by spaces, so the error text
                // placed in the ACK has no such line breaks.
                strErrorText = ex.Message.Replace("\r\n", " ");
            }

            // Runs outside the try block, so an exception inside AckProcessed itself is not caught
            // here and reaches the caller.
            AckProcessed(config, nMessageId, messageData.Header.Timestamp, messageData.Header.MessageControl, bError, strErrorText);
        }
        
        /// <summary>
        /// First pass over the invoice records: collects every diagnosis of the whole message into
        /// eight ordered slots before any bill exists, so the bill header saved on the first record
        /// already carries all of them. The per-record slot mask summed here is not used;
        /// UpdateInvoiceDetail rebuilds it record by record against the filled slots.
        /// </summary>
        private void UpdateInvoice(HL7.Config config, InvoiceMessage messageData, out int nPatientId)
        {
            // A null internal id is read as an empty string; the bills and lines are filed under
            // the patient id parsed here.
            nPatientId = HL7.getInt(messageData.Patient.InternalId ?? "");

            // Eight parallel slots: code, ICD version and description share an index. Codes start
            // as empty strings because AddDiagCode treats an empty code as a free slot; versions
            // start at 0.
            int[] nDiagCodeVersion = new int[8];
            string[] strDiagCode = new string[] { "", "", "", "", "", "", "", "" };
            string[] strDiagCodeDescription = new string[] { "", "", "", "", "", "", "", "" };

            // Records are walked in message order, so slot order follows the first appearance of
            // each code across the whole message.
            foreach (var values in messageData.InvoiceInfo.InvoiceRecord)
            {
                int nDiagCode = 0;

                // Diagnoses are separated by ~ and each entry's parts by ^. Trim applies only to
                // the whole field, not to each entry.
                string[] strDiags = values.Diagcodes.Trim().Split('~');
                if (strDiags.Length > 0)
                {
                    // Distinct removes only exact repeats of whole entries; two entries with the
                    // same code but different other parts both remain.
                    string[] strDiagsDistinct = strDiags.Distinct().ToArray();

                    for (int i = 0; i < strDiagsDistinct.Length; i++)
                    {
                        // Split diags
                        string strDiag = "";
                        // Version defaults to 9; only a third component equal to I10 selects 10.
                        // Example: X1^text^I10 gives code X1 with version 10, while X1^text or a
                        // third part of I9 gives version 9.
                        int nDiagVersion = 9;
                        string strDiagDescription = "";

                        string[] strDiagSplit = strDiagsDistinct[i].Split('^');
                        if (strDiagSplit.Length > 0)
                        {
                            // Split always returns at least one element, so the code is the first
                            // component; an empty entry gives an empty code, which AddDiagCode
                            // ignores.
                            strDiag = strDiagSplit[0];
                        }
                        if (strDiagSplit.Length > 2)
                        {
                            nDiagVersion = strDiagSplit[2] == "I10" ? 10 : 9;
                        }

                        // The description comes from the code service by code and version, not
                        // from the message's second component.
                        strDiagDescription = Client.OptumCodeService.GetDiagDescription(strDiag, nDiagVersion);

                        // Assign diags
                        nDiagCode += AddDiagCode(strDiag, nDiagVersion, strDiagDescription, ref strDiagCode, ref nDiagCodeVersion, ref strDiagCodeDescription);
                    }
                }
            }

            // All slots are filled before the detail pass begins.
            UpdateInvoiceDetail(config, messageData, nPatientId, strDiagCode, nDiagCodeVersion, strDiagCodeDescription);
        }

        /// <summary>
        /// Second pass: for each record resolves the procedure, quantity, diagnosis mask, provider,
        /// facility and service dates, then saves one line on a single bill per message. The bill
        /// is found or created on the first record and reused for the rest. The invoice type
        /// becomes 4 once a CPT record is seen and is 0 otherwise; it goes unchanged to bill
        /// lookup, line saving and the final CalculateInvoice, which runs once after all records.
        /// </summary>
        private void UpdateInvoiceDetail(HL7.Config config, InvoiceMessage messageData, int nPatientId, string[] strDiagCode, int[] nDiagCodeVersion, string[] strDiagCodeDescription)
        {
            int nPatientBillId = 0;
            int nInvoiceType = 0;
            // Default bill date; each record overwrites it with its parsed start date, so the bill
            // is created with the first record's date and CalculateInvoice receives the last
            // record's.
            DateTime dtBillDate = Client.JaltaLioClock.GetServerDateTime();
            foreach (var values in messageData.InvoiceInfo.InvoiceRecord)
            {  
                // The procedure type decides between CPT pricing and product pricing for this
                // record.
                string strProcedureType = values.ProcedureType;
                string strProcedureCode = values.ProcedureCode;
                string strProcedureDescription = "";
                string strModifier1 = values.Modifier1;
                int nProcProductId = 0;
                int nDiagCode = 0;
                // Quantity defaults to 1 and is reset before each record's conversion.
                double dQuantity = 1;
                DateTime dtEndDate;

                // Procedure code
                if (strProcedureType == "CPT")
                {
                    // CPT codes are searched in custom codes first, then the CPT table, then
                    // HCPCS; the first table that returns a row supplies long_desc.
                    DataRow drw = Client.CustomCpts.GetByCPTCode(strProcedureCode);
                    if (drw != null)
                    {
                        strProcedureDescription = drw["long_desc"].ToString();
                    }
                    else
                    {
                        drw = Client.Cpt.GetByCTPCode(strProcedureCode);
                        if (drw != null)
                        {
                            strProcedureDescription = drw["long_desc"].ToString();
                        }
                        else
                        {
                            drw = Client.HCPCS.GetByCode(strProcedureCode);
                            if (drw != null)
                            {
                                strProcedureDescription = drw["long_desc"].ToString();
                            }
                        }
                    }

                    // A code found in none of the three tables, or an empty code, aborts the whole
                    // message with HL7DFTExeception, which InvoiceReceived turns into an AE
                    // acknowledgement carrying this text.
                    if (strProcedureDescription.Trim() == string.Empty)
                    {
                        string strError = "";
                        if (strProcedureCode.Trim() == string.Empty)
                        {
                            strError = "The procedure code is empty.";
                        }
                        else
                        {
                            strError = string.Format("The procedure code '{0}' is not valid.", strProcedureCode);
                        }

                        throw new HL7DFTExeception(strError);
                    }

                    // From here on the message counts as a CPT invoice for every later step that
                    // reads the type.
                    nInvoiceType = 4;
                }
                else
                {
                    // Other procedure types are stored as procedure products keyed by external id
                    // rather than priced by code.
                    string strExternaId = values.ProcedureCode;
                    string strName = values.ProcedureName;

                    // A non-CPT procedure with no code is filed under the fixed id "PelraTo". A
                    // missing name is built from the code, so a lookup miss can still create a
                    // product record.
                    if (strExternaId == "")
                    {
                        strExternaId = "PelraTo";
                        strName = "Unknown PelraTo Procedure";
                    }
                    if (strName == "")
                    {
                        strName = "PelraTo Procedure " + strExternaId;
                    }

                    // Ids below 1 mean not found, as with every other lookup in this file.
                    nProcProductId = Client.Procedures.GetIdByExternalId2(strExternaId);
                    // The procedure and its "PelraTo" category are created on first sight. Later
                    // messages with the same external id find the product and reuse it, so the
                    // display name is only taken from the first message that carries it.
                    if (nProcProductId < 1)
                    {
                        // The product category is shared by all such procedures and is created
                        // only when no category with external id PelraTo exists yet.
                        int nProductCategoryId = Client.ProcedureCategories.GetIdByExternalId("PelraTo");
                        if (nProductCategoryId < 1)
                        {
                            nProductCategoryId = Client.ProcedureCategories.InsertExternalId("Modernizing Medicine", "PelraTo", 0);
                        }
                        // The new product is filed under that category with the chosen name and
                        // the external id used for later lookups.
                        nProcProductId = Client.Procedures.InsertExternalId2(nProductCategoryId, strName, "", "", false, strExternaId, 0);
                    }
                }

                // Quantity
                dQuantity = 1;
                try
                {
                    // A quantity that cannot be converted leaves the default of 1; the exception
                    // is swallowed so a bad quantity never fails the message.
                    dQuantity = Convert.ToDouble(values.Quantity);
                }
                catch { }
               
                // Diagcodes
                nDiagCode = 0;
                // Same parsing as UpdateInvoice. Because the slots already hold every code of the
                // message, AddDiagCode finds each code in its slot and returns that slot's bit,
                // and the sum is the record's diagnosis mask. Example: slots A, B, C and a record
                // listing C and A give 4 + 1 = 5.
                string[] strDiags = values.Diagcodes.Trim().Split('~');
                if (strDiags.Length > 0)
                {
                    string[] strDiagsDistinct = strDiags.Distinct().ToArray();

                    for (int i = 0; i < strDiagsDistinct.Length; i++)
                    {
                        // Split diags
                        string strDiag = "";
                        int nDiagVersion = 9;
                        string strDiagDescription = "";

                        string[] strDiagSplit = strDiagsDistinct[i].Split('^');
                        if (strDiagSplit.Length > 0)
                        {
                            strDiag = strDiagSplit[0];
                        }
                        if (strDiagSplit.Length > 2)
                        {
                            nDiagVersion = strDiagSplit[2] == "I10" ? 10 : 9;
                        }

                        // Looked up again per record, so the code service is called twice for each
                        // entry across the two passes.
                        strDiagDescription = Client.OptumCodeService.GetDiagDescription(strDiag, nDiagVersion);

                        // Assign diags
                        nDiagCode += AddDiagCode(strDiag, nDiagVersion, strDiagDescription, ref strDiagCode, ref nDiagCodeVersion, ref strDiagCodeDescription);
                    }
                }

                // Provider
                int nProviderId = 0;
                int nIncomeUserId = 0;
                string strProviderLastName = values.ProviderLastName;
                string strProviderFirstName = values.ProviderFirstName;

                nProviderId = 0;
                // Provider resolution order: the record's last and first name (both must be
                // non-empty), then the record's external id, then the message-level provider
                // through GetProviderInvoiceId, which ends at the default provider from global
                // settings.
                if ((strProviderLastName != "") && (strProviderFirstName != ""))
                {
                    nProviderId = Client.Providers.GetIdByLastNameAndFirstName(strProviderLastName, strProviderFirstName);
                }
                if (nProviderId < 1)
                {
                    string strProviderId = values.ProviderExternalId;
                    if (strProviderId != "")
                    {
                        nProviderId = Client.Providers.GetIdByExternalId(strProviderId);
                    }
                    if (nProviderId < 1)
                    {
                        // Message-level provider fields may be null, so each is coalesced to an
                        // empty string before the lookup.
                        nProviderId = GetProviderInvoiceId(messageData.Provider.ProviderLastName ?? "", messageData.Provider.ProviderFirstName ?? "", messageData.Provider.ProviderExternalId ?? "");
                    }
                }
                // The user linked to the resolved provider; only product lines store it.
                nIncomeUserId = Client.Providers.GetUserIdById(nProviderId);   

                // Income Facility
                int nIncomeFacilityId = 0;
                string strIncomeFacilityName = values.IncomeFacilityName;

                // Facility resolution follows the same order as the provider: record name, record
                // external id, then the message-level facility with the global default facility as
                // last resort.
                if (strIncomeFacilityName != "")
                {
                    // The two boolean arguments are passed the same way here as in
                    // GetIncomeFacilityInvoiceId.
                    nIncomeFacilityId = Client.ServiceFacilities.GetIdByName(strIncomeFacilityName, true, false);
                }
                if (nIncomeFacilityId < 1)
                {
                    string strIncomeFacilityExternalId = values.IncomeFacilityExternalId;
                    if (strIncomeFacilityExternalId != "")
                    {
                        nIncomeFacilityId = Client.ServiceFacilities.GetIdByExternalId(strIncomeFacilityExternalId);
                    }
                    if (nIncomeFacilityId < 1)
                    {
                        nIncomeFacilityId = GetIncomeFacilityInvoiceId(messageData.Provider.ServiceFacilityName ?? "", messageData.Provider.ServiceFacilityExternalId ?? "");
                    }
                }

                // Dates
                try
                {
                    // Only the first eight characters are parsed as yyyyMMdd, so a timestamp that
                    // also carries time and zone is cut to its date part. A null, short or
                    // non-numeric value throws, and the message fails with the start-date error.
                    string strStart = values.BillStartDate;
                    if (strStart.Length > 8)
                    {
                        strStart = strStart.Substring(0, 8);
                    }
                    dtBillDate = DateTime.ParseExact(strStart, "yyyyMMdd", null);
                }
                catch (Exception ex)
                {
                    throw new HL7DFTExeception(string.Format("The service start date is in a wrong format ({0}).", ex.Message));
                }

                dtEndDate = Client.JaltaLioClock.GetServerDateTime();
                try
                {
                    // Same eight-character yyyyMMdd rule as the start date, with its own error
                    // text on failure.
                    string strStart = values.BillEndDate;
                    if (strStart.Length > 8)
                    {
                        strStart = strStart.Substring(0, 8);
                    }
                    dtEndDate = DateTime.ParseExact(strStart, "yyyyMMdd", null);
                }
                catch (Exception ex)
                {
                    throw new HL7DFTExeception(string.Format("The service end date is in a wrong format ({0}).", ex.Message));
                }

                // Invoice
                if (nPatientBillId < 1)
                {
                    // Looks for an existing bill of this patient whose ExternalId2 equals the
                    // visit id in integer form; a bill found this way receives this message's
                    // lines instead of a new bill being created.
                    nPatientBillId = GetPatientBillId(config, nInvoiceType, nPatientId, HL7.getInt(messageData.Provider.ServiceFacilityExternalId2).ToString());
                    // Name and comments carry the raw visit id from ServiceFacilityExternalId2.
                    string strInvoiceName = "PelraTo Invoice: " + messageData.Provider.ServiceFacilityExternalId2;
                    string strComments = "Imported from PelraTo, visit " + messageData.Provider.ServiceFacilityExternalId2;
                    if (nPatientBillId < 1)
                    {
                        // Created only when no bill was found; SaveInvoice returns -1 and creates
                        // nothing when the patient id is not positive.
                        nPatientBillId = SaveInvoice(config, messageData, nPatientId, nInvoiceType, strInvoiceName, strComments, dtBillDate, nIncomeFacilityId, nProviderId, strDiagCode, nDiagCodeVersion, strDiagCodeDescription);
                    }
                }

                // Invoice Detail
                SaveInvoiceDetail(config, nInvoiceType, nPatientBillId, strProcedureCode, strProcedureDescription, nProcProductId, nProviderId, nIncomeFacilityId, nIncomeUserId, strModifier1, nDiagCode, dQuantity, dtBillDate, dtEndDate);
            }

            // Runs once after every record is saved, with the invoice type left by the records and
            // the last record's bill date.
            CalculateInvoice(config, messageData, nPatientBillId, nInvoiceType, nPatientId, dtBillDate);
        }

        /// <summary>
        /// Creates the bill header and returns its id, or -1 when nPatientId is not positive. For
        /// types 4 and 5 the charge-capture setting chooses between a PatientCharges record, which
        /// also stores the eight diagnosis versions and descriptions, and a PatientBills record;
        /// other types always go to PatientBills. PatientBills records are linked to the patient's
        /// default primary and secondary insurance, get their comments through a follow-up Update,
        /// and store the visit id as ExternalId2 so GetPatientBillId can find them again.
        /// </summary>
        private int SaveInvoice(HL7.Config config, InvoiceMessage messageData, int nPatientId, int nInvoiceType, string strBillName, string strComments, DateTime dtBillDate, int nIncomeFacilityId, int nProviderId, string[] strDiagCode, int[] nDiagCodeVersion, string[] strDiagCodeDescription)
        {
            int nPatientBillId = -1;

            if (nPatientId > 0)
            {
                if (nInvoiceType == 4 || nInvoiceType == 5)
                {
                    if (config.PelraToSaveDFTToChargeCapture)
                    {
                        // The eight codes, then eight versions, then eight descriptions are passed
                        // slot by slot in index order, so slot 0 stays the first diagnosis on the
                        // record.
                        nPatientBillId = Client.PatientCharges.Insert(nPatientId, strBillName, dtBillDate, nIncomeFacilityId, nProviderId, strDiagCode[0], strDiagCode[1], strDiagCode[2], strDiagCode[3], strDiagCode[4], strDiagCode[5], strDiagCode[6], strDiagCode[7], 0, 0, Client.LoggedUserId, -1, nDiagCodeVersion[0], nDiagCodeVersion[1], nDiagCodeVersion[2], nDiagCodeVersion[3], nDiagCodeVersion[4], nDiagCodeVersion[5], nDiagCodeVersion[6], nDiagCodeVersion[7], strDiagCodeDescription[0], strDiagCodeDescription[1], strDiagCodeDescription[2], strDiagCodeDescription[3], strDiagCodeDescription[4], strDiagCodeDescription[5], strDiagCodeDescription[6], strDiagCodeDescription[7]);
                        
                        // ExternalId2 is written in a separate call after the insert;
                        // GetPatientBillId matches on this value.
                        Client.PatientCharges.UpdateExternalId2(nPatientBillId, messageData.Provider.ServiceFacilityExternalId2 ?? "");
                    }
                    else
                    {
                        // The patient's default primary and secondary policies are attached to the
                        // bill, and the same ids are passed again to Update.
                        int nPrimaryInsuranceId = Client.PatientInsurance.GetPrimaryDefautlIdByPatientId(nPatientId);
                        int nSecondartInsuranceId = Client.PatientInsurance.GetSecondaryDefautlIdByPatientId(nPatientId);

                        nPatientBillId = Client.PatientBills.Insert(nPatientId, strBillName, dtBillDate, nIncomeFacilityId, -1, nProviderId, strDiagCode[0], strDiagCode[1], strDiagCode[2], strDiagCode[3], strDiagCode[4], strDiagCode[5], strDiagCode[6], strDiagCode[7], nInvoiceType, nIncomeFacilityId, -1, nPrimaryInsuranceId, -1, -1, -1, nSecondartInsuranceId, 1);

                        // Update stores the comments text, which Insert does not take.
                        Client.PatientBills.Update(nPatientBillId, strComments, -1, nPrimaryInsuranceId, nSecondartInsuranceId, dtBillDate, -1, 1, 1);

                        Client.PatientBills.UpdateExternalId2ById(nPatientBillId, messageData.Provider.ServiceFacilityExternalId2 ?? "");
                    }
                }
                else
                {
                    // Non-CPT types use the PatientBills path whatever the charge-capture setting.
                    int nPrimaryInsuranceId = Client.PatientInsurance.GetPrimaryDefautlIdByPatientId(nPatientId);
                    int nSecondartInsuranceId = Client.PatientInsurance.GetSecondaryDefautlIdByPatientId(nPatientId);

                    nPatientBillId = Client.PatientBills.Insert(nPatientId, strBillName, dtBillDate, nIncomeFacilityId, -1, nProviderId, strDiagCode[0], strDiagCode[1], strDiagCode[2], strDiagCode[3], strDiagCode[4], strDiagCode[5], strDiagCode[6], strDiagCode[7], nInvoiceType, nIncomeFacilityId, -1, nPrimaryInsuranceId, -1, -1, -1, nSecondartInsuranceId, 1);

                    Client.PatientBills.Update(nPatientBillId, strComments, -1, nPrimaryInsuranceId, nSecondartInsuranceId, dtBillDate, -1, 1, 1);

                    Client.PatientBills.UpdateExternalId2ById(nPatientBillId, messageData.Provider.ServiceFacilityExternalId2 ?? "");
                }
            }

            return nPatientBillId;
        }

        /// <summary>
        /// Saves one procedure line on the bill. Types 4 and 5 are priced by CPT code: the facility
        /// row supplies the place of service and fee schedule ids, an RVU fee is looked up with
        /// fallbacks, and BillingPrice returns price and co-pay flag; the line then goes to
        /// PatientChargeProcedures for charge capture or to PatientChargeDetail otherwise. Other
        /// types are priced from the product's per-location hours and fee.
        /// </summary>
        private void SaveInvoiceDetail(HL7.Config config, int nInvoiceType, int nPatientBillId, string strProcCode, string strProcDescription, int nProcProductId, int nProviderId, int nIncomeFacilityId, int nIncomeUserId, string strModifier1, int nDiagCode, double dQuantity, DateTime dtBillDate, DateTime dtEndDate)
        {
            if (nInvoiceType == 4 || nInvoiceType == 5)
            {
                if (config.PelraToSaveDFTToChargeCapture)
                {
                    int nProviderId2 = nProviderId;
                    int nLocationId = nIncomeFacilityId;

                    int nPlaceOfServiceId = 0;
                    string strPlaceOfServiceCode = "";
                    int nMedicareFeeScheduleId = 0;
                    int nMedicaidAgencyId = 0;

                    double dRVUFee = 0;
                    bool bIsCoPay = false;
                    bool bAllowManualPricing = false;

                    double dPrice = 0;

                    // A missing facility row leaves place of service and fee schedule ids at 0;
                    // when the row exists, Convert.ToInt32 needs these columns to be non-null.
                    DataRow dr = Client.ServiceFacilities.GetById(nLocationId);
                    if (dr != null)
                    {
                        nPlaceOfServiceId = Convert.ToInt32(dr["PlaceOfServiceId"]);
                        nMedicareFeeScheduleId = Convert.ToInt32(dr["MedicareFeeScheduleId"]);
                        nMedicaidAgencyId = Convert.ToInt32(dr["MedicaidAgencyId"]);
                    }
                    // The place of service code is needed for the fee lookups below, which take
                    // the code rather than its id.
                    strPlaceOfServiceCode = Client.ListPlaceOfServices.GetCodeById(nPlaceOfServiceId);


                    // The RVU fee comes first; only a non-positive value triggers the Medicaid or
                    // Medicare fee lookup, chosen by bIsCoPay, and the result is passed to
                    // BillingPrice as the base fee.
                    dRVUFee = Client.Cpt_Set11.GetRVUFee(strProcCode);
                    if (dRVUFee <= 0)
                    {
                        if (bIsCoPay)
                        {
                            dRVUFee = Client.MedicaidFees.GetFeeByMedicaidAgencyId(strProcCode, strModifier1, strPlaceOfServiceCode, nMedicaidAgencyId);
                        }
                        else
                        {
                            dRVUFee = Client.MedicareFees.GetFeeBynMedicareLocalityId(strProcCode, strPlaceOfServiceCode, nMedicareFeeScheduleId);
                        }
                    }

                    // Without a price row the line is saved with price 0 and the co-pay flag
                    // false.
                    DataRow drst = Client.BillingPrice.GetProcedureCodePrice(strProcCode, nProviderId2, nLocationId, nPlaceOfServiceId, dRVUFee);
                    if (drst != null)
                    {
                        dPrice = Convert.ToDouble(drst["price"]);
                        bIsCoPay = Convert.ToBoolean(drst["iscopay"]);
                        bAllowManualPricing = Convert.ToBoolean(drst["allowmanualpricing"]);
                        double dMult = Convert.ToDouble(drst["multiplier"]);
                    }

                    // Charge-capture lines carry the place of service id but no service dates,
                    // multiplier or RVU fee.
                    Client.PatientChargeProcedures.Insert(nPatientBillId, strProcCode, strProcDescription, strModifier1, "", "", "", nDiagCode, dQuantity, dPrice, bIsCoPay, "", nPlaceOfServiceId);
                }
                else
                {
                    // The bill path resolves facility and fees in the same way, then also keeps
                    // the multiplier.
                    int nProviderId2 = nProviderId;
                    int nLocationId = nIncomeFacilityId;

                    int nPlaceOfServiceId = 0;
                    string strPlaceOfServiceCode = "";
                    int nMedicareFeeScheduleId = 0;
                    int nMedicaidAgencyId = 0;

                    double dRVUFee = 0;
                    bool bIsCoPay = false;
                    bool bAllowManualPricing = false;

                    double dPrice = 0;
                    double dMult = 0;

                    DataRow dr = Client.ServiceFacilities.GetById(nLocationId);
                    if (dr != null)
                    {
                        nMedicareFeeScheduleId = Convert.ToInt32(dr["MedicareFeeScheduleId"]);
                        nMedicaidAgencyId = Convert.ToInt32(dr["MedicaidAgencyId"]);
                        nPlaceOfServiceId = Convert.ToInt32(dr["PlaceOfServiceId"]);
                    }
                    strPlaceOfServiceCode = Client.ListPlaceOfServices.GetCodeById(nPlaceOfServiceId);

                    
                    dRVUFee = Client.Cpt_Set11.GetRVUFee(strProcCode);
                    if (dRVUFee <= 0)
                    {
                        if (bIsCoPay)
                        {
                            dRVUFee = Client.MedicaidFees.GetFeeByMedicaidAgencyId(strProcCode, strModifier1, strPlaceOfServiceCode, nMedicaidAgencyId);
                        }
                        else
                        {
                            dRVUFee = Client.MedicareFees.GetFeeBynMedicareLocalityId(strProcCode, strPlaceOfServiceCode, nMedicareFeeScheduleId);
                        }
                    }

                    DataRow drst = Client.BillingPrice.GetProcedureCodePrice(strProcCode, nProviderId2, nLocationId, nPlaceOfServiceId, dRVUFee);
                    if (drst != null)
                    {
                        dPrice = Convert.ToDouble(drst["price"]);
                        bIsCoPay = Convert.ToBoolean(drst["iscopay"]);
                        bAllowManualPricing = Convert.ToBoolean(drst["allowmanualpricing"]);
                        dMult = Convert.ToDouble(drst["multiplier"]);
                    }

                    // Bill lines are inserted as procedure charges with the record's service
                    // period; the returned line id is then used to store the multiplier and RVU
                    // fee, which the insert does not take.
                    int nPatientChargeDetailId = Client.PatientChargeDetail.InsertInsuranceProcedure(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure, strProcCode, strProcDescription, strModifier1, "", "", "", nDiagCode, dQuantity, dPrice, dtBillDate, dtEndDate, "");

                    Client.PatientChargeDetail.UpdateMultiplierMedicareFeeById(nPatientChargeDetailId, dMult, dRVUFee);
                }
            }
            else
            {
                // Product lines take hours and fee from the product's settings for this provider
                // and location. Example: quantity 2, 0.5 hours and fee 40 per unit give 1 hour and
                // 80 in both computed amount arguments, with 0 between them.
                int nProviderId2 = nProviderId;
                Client.Providers.GetUserIdById(nProviderId2);
                int nLocationId = nIncomeFacilityId;
                int nProductId = nProcProductId;
                double dQty = dQuantity;

                double dHours = Client.ProcedureFeesByLocation.GetHoursByLocation(nProductId, nProviderId2, nLocationId);
                // Hours from the location settings are per unit and are scaled by the quantity
                // here.
                dHours *= dQuantity;
                double dFeeToPatient = Client.ProcedureFeesByLocation.GetFeeToPatientByLocation(nProductId, nProviderId2, nLocationId);

                Client.PatientChargeDetail.InsertProcedure(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure, nProductId, dQty, dHours, dFeeToPatient, dQty * dFeeToPatient, 0, dQty * dFeeToPatient, false, false, nDiagCode, nIncomeUserId, nIncomeFacilityId, dtBillDate, dtEndDate, nIncomeUserId, "");
            }
        }

        /// <summary>
        /// Recomputes costs and totals and locks the bill after all lines are saved. Charge-capture
        /// records for types 4 and 5 return at once, so none of the total, lock or projected-income
        /// steps run for them. Other CPT bills only recompute procedure costs before the shared
        /// tail; product-based bills run the full price, OR, anesthesia, assistant, recovery and
        /// tax sequence first.
        /// </summary>
        private void CalculateInvoice(HL7.Config config, InvoiceMessage messageData, int nPatientBillId, int nInvoiceType, int nPatientId, DateTime dtBillDate)
        {
            if (nInvoiceType == 4 || nInvoiceType == 5)
            {
                if (config.PelraToSaveDFTToChargeCapture)
                {
                    // Charge-capture records get no totals, lock or projected income from this
                    // method.
                    return;
                }
                else
                {
                    // CPT bill lines are recosted in one call before the shared tail.
                    Client.PatientChargeDetail.UpdateProcedureCostsByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
                }
            }
            else
            {
                // The ids passed to the recalculations come from the message-level fields, not the
                // per-record ones used for the lines; both facility ids come from the same lookup.
                int nProviderId = GetProviderInvoiceId(messageData.Provider.ProviderLastName ?? "", messageData.Provider.ProviderFirstName ?? "", messageData.Provider.ProviderExternalId ?? "");
                int nIncomeFacilityId = GetIncomeFacilityInvoiceId(messageData.Provider.ServiceFacilityName ?? "", messageData.Provider.ServiceFacilityExternalId ?? "");
                int nServiceFacilityId = GetIncomeFacilityInvoiceId(messageData.Provider.ServiceFacilityName ?? "", messageData.Provider.ServiceFacilityExternalId ?? "");
                int nProviderIdAnesthesia = 0;
                DateTime dtServiceDate = dtBillDate;

                // Runs the don't-print update for product lines first, then prices procedure lines
                // for the resolved provider and facility.
                Client.PatientChargeDetail.UpdateDontPrintByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product);

                Client.PatientChargeDetail.UpdatePrice(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure, nProviderId, nIncomeFacilityId);

                // Each cost step receives the other charge types it works alongside, the patient
                // id and the fixed arguments 3, System and Administrator; the order OR,
                // anesthesia, assistant, recovery, then taxes keeps taxes after every cost update.
                Client.PatientChargeDetail.UpdateORCost(nPatientBillId, BillQuoteFlags.Bill,
                                ChargeTypes.Procedure, ChargeTypes.ORFee, nProviderId, nServiceFacilityId, false,
                                dtServiceDate, ChargeTypes.Anesthesia, ChargeTypes.Product, nPatientId, 3, "System", "Administrator");

                Client.PatientChargeDetail.UpdateAnesthesiaCost(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure,
                                        ChargeTypes.Anesthesia, nProviderId, nServiceFacilityId, false,
                                        dtServiceDate, ChargeTypes.ORFee, ChargeTypes.Product,
                                        nPatientId, 3, "System", "Administrator");

                Client.PatientChargeDetail.UpdateAssistantCost(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure,
                                        ChargeTypes.Assistant, nProviderId, nServiceFacilityId,
                                        nProviderIdAnesthesia, dtServiceDate, ChargeTypes.ORFee,
                                        ChargeTypes.Anesthesia, ChargeTypes.Product,
                                        nPatientId, 3, "System", "Administrator");

                Client.PatientChargeDetail.UpdateRecoveryCost(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure,
                                        ChargeTypes.Recovery, nProviderId, nServiceFacilityId,
                                        0, dtServiceDate, ChargeTypes.ORFee,
                                        ChargeTypes.Anesthesia, ChargeTypes.Product,
                                        nPatientId, 3, "System", "Administrator");

                // Taxes are updated last in this branch, over procedure, product and the four cost
                // charge types.
                Client.PatientChargeDetail.UpdateTaxesByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, true, true, true, true,
                                        ChargeTypes.Procedure, ChargeTypes.Product, ChargeTypes.ORFee,
                                        ChargeTypes.Anesthesia, ChargeTypes.Assistant, ChargeTypes.Recovery);
            }

            
            // Shared tail for both bill paths, in this order: line totals, bill totals, the lock,
            // then projected income.
            Client.PatientChargeTotals.UpdateByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);

            Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);

            // The lock receives the final invoice type and bill date, here the last record's start
            // date.
            Client.PatientBills.LockInvoiceProcess(nPatientId, nPatientBillId, nInvoiceType, dtBillDate, true, "System", "Administrator", false, false);

            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);
        }

        #region Utilities

        /// <summary>
        /// Places a diagnosis in the first of eight slots that is empty or already holds the same
        /// code, stores its version and description there, and returns that slot's bit: 1, 2, 4 up
        /// to 128. An empty code returns 0 and changes nothing, as does a ninth different code when
        /// all slots hold others. A code already present keeps its slot and has version and
        /// description overwritten by the latest call. Example: empty slots, calls with A, B, A
        /// return 1, 2, 1.
        /// </summary>
        public int AddDiagCode(string strDiag, int version, string description, ref string[] strDiagCode, ref int[] nDiagCodeVersion, ref string[] strDiagCodeDescription)
        {
            int nDiagCode = 0;

            if (strDiag != "")
            {
                // Slots are scanned in order, so a code always lands in the lowest free or
                // matching slot and slot order follows first appearance.
                if ((strDiagCode[0] == "") || (strDiagCode[0] == strDiag))
                {
                    strDiagCode[0] = strDiag;
                    nDiagCodeVersion[0] = version;
                    strDiagCodeDescription[0] = description;
                    nDiagCode = 1;
                }
                else if ((strDiagCode[1] == "") || (strDiagCode[1] == strDiag))
                {
                    strDiagCode[1] = strDiag;
                    nDiagCodeVersion[1] = version;
                    strDiagCodeDescription[1] = description;
                    nDiagCode = 2;
                }
                else if ((strDiagCode[2] == "") || (strDiagCode[2] == strDiag))
                {
                    strDiagCode[2] = strDiag;
                    nDiagCodeVersion[2] = version;
                    strDiagCodeDescription[2] = description;
                    nDiagCode = 4;
                }
                else if ((strDiagCode[3] == "") || (strDiagCode[3] == strDiag))
                {
                    strDiagCode[3] = strDiag;
                    nDiagCodeVersion[3] = version;
                    strDiagCodeDescription[3] = description;
                    nDiagCode = 8;
                }
                else if ((strDiagCode[4] == "") || (strDiagCode[4] == strDiag))
                {
                    strDiagCode[4] = strDiag;
                    nDiagCodeVersion[4] = version;
                    strDiagCodeDescription[4] = description;
                    nDiagCode = 16;
                }
                else if ((strDiagCode[5] == "") || (strDiagCode[5] == strDiag))
                {
                    strDiagCode[5] = strDiag;
                    nDiagCodeVersion[5] = version;
                    strDiagCodeDescription[5] = description;
                    nDiagCode = 32;
                }
                else if ((strDiagCode[6] == "") || (strDiagCode[6] == strDiag))
                {
                    strDiagCode[6] = strDiag;
                    nDiagCodeVersion[6] = version;
                    strDiagCodeDescription[6] = description;
                    nDiagCode = 64;
                }
                else if ((strDiagCode[7] == "") || (strDiagCode[7] == strDiag))
                {
                    strDiagCode[7] = strDiag;
                    nDiagCodeVersion[7] = version;
                    strDiagCodeDescription[7] = description;
                    nDiagCode = 128;
                }
            }

            return nDiagCode;
        }

        /// <summary>
        /// Finds an existing bill for the patient by ExternalId2 in the same table SaveInvoice
        /// would write to: PatientCharges for types 4 and 5 with charge capture on, PatientBills
        /// otherwise. The lookup's own not-found value is returned as it is; UpdateInvoiceDetail
        /// treats anything below 1 as not found.
        /// </summary>
        private int GetPatientBillId(HL7.Config config, int nInvoiceType, int nPatientId, string strExternalId2)
        {
            int nPatientBillId = -1;

            if (nInvoiceType == 4 || nInvoiceType == 5)
            {
                if (config.PelraToSaveDFTToChargeCapture)
                {
                    nPatientBillId = Client.PatientCharges.GetIdByPatientIdAndExternalId2(nPatientId, strExternalId2);
                }
                else
                {
                    nPatientBillId = Client.PatientBills.GetIdByPatientIdAndExternalId2(nPatientId, strExternalId2);
                }
            }
            else
            {
                nPatientBillId = Client.PatientBills.GetIdByPatientIdAndExternalId2(nPatientId, strExternalId2);
            }
            
            return nPatientBillId;
        }

        /// <summary>
        /// Resolves a facility by name, then by external id, then falls back to the default
        /// facility from global settings. The name lookup runs only for a non-empty name, while the
        /// external-id lookup is skipped only for null; both callers coalesce to an empty string,
        /// so it runs whenever the name lookup fails.
        /// </summary>
        private int GetIncomeFacilityInvoiceId(string strServiceFacilityName, string strServiceFacilityExternalId)
        {
            int nIncomeFacilityId = -1;

            if (strServiceFacilityName != "")
            {
                nIncomeFacilityId = Client.ServiceFacilities.GetIdByName(strServiceFacilityName, true, false);
            }

            if (nIncomeFacilityId < 1)
            {
                if (strServiceFacilityExternalId != null)
                {
                    nIncomeFacilityId = Client.ServiceFacilities.GetIdByExternalId(strServiceFacilityExternalId);
                }

                if (nIncomeFacilityId < 1)
                {
                    // The global default is the last resort, so callers get whatever id it returns
                    // even if it is below 1.
                    nIncomeFacilityId = Client.GlobalSettings.GetDefaultFacilityIdById();
                }
            }

            return nIncomeFacilityId;
        }

        /// <summary>
        /// Resolves a provider by last and first name when both are non-empty, then by external id
        /// when it is non-empty, and finally falls back to the default provider from global
        /// settings; values below 1 count as not found at each step.
        /// </summary>
        private int GetProviderInvoiceId(string strLastName, string strFirstName, string strProviderExternalId)
        {
            int nProviderId = -1;

            if ((strLastName != "") && (strFirstName != ""))
            {
                nProviderId = Client.Providers.GetIdByLastNameAndFirstName(strLastName, strFirstName);
            }

            if (nProviderId < 1)
            {
                if (strProviderExternalId != "")
                {
                    nProviderId = Client.Providers.GetIdByExternalId(strProviderExternalId);
                }

                if (nProviderId < 1)
                {
                    nProviderId = Client.GlobalSettings.GetDefaultProviderIdById(); 
                }
            }

            return nProviderId;
        }

        #endregion

        #endregion

        #region Static utilities

        /// <summary>
        /// Passes H and N through and maps anything else, including null or lower-case values, to
        /// U; the switch is case-sensitive.
        /// </summary>
        public static string GetEthnicValuePelraTo(string strEthnicValue)
        {
            switch (strEthnicValue)
            {
                case "H":
                    return "H";
                case "N":
                    return "N";
            }

            return "U";
        }

        /// <summary>
        /// Description for the same H, N or other split as GetEthnicValuePelraTo, so code and text
        /// stay consistent.
        /// </summary>
        public static string GetEthnicDescriptionPelraTo(string strEthnicValue)
        {
            switch (strEthnicValue)
            {
                case "H":
                    return "Hispanic or Latino";
                case "N":
                    return "Not Hispanic or Latino";
            }

            return "Unknown";
        }

        /// <summary>
        /// Normalises relationship text case-insensitively to SELF, CHILD, SPOUSE or OTHER. Empty
        /// text counts as SELF and null returns an empty string. Example: spouse gives SPOUSE and
        /// Parent gives OTHER.
        /// </summary>
        public static string GetRelationShipPelraTo(string strRelationShip)
        {
            string strRelactionShipFinal = "";

            if (strRelationShip != null)
            {
                // The empty check comes first, so a patient-owned policy with no relationship text
                // is treated as the patient's own.
                if (strRelationShip == "" || strRelationShip.ToUpper() == "SELF")
                {
                    strRelactionShipFinal = "SELF";
                }
                else if (strRelationShip.ToUpper() == "CHILD")
                {
                    strRelactionShipFinal = "CHILD";
                }
                else if (strRelationShip.ToUpper() == "SPOUSE")
                {
                    strRelactionShipFinal = "SPOUSE";
                }
                else
                {
                    strRelactionShipFinal = "OTHER";
                }
            }

            return strRelactionShipFinal;
        }

        #endregion
    }
}
