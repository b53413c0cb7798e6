/*
 * Builds, stores and serializes one patient's HL7 ADT data, plus SIU appointment data in a
 * subclass. An instance is filled one of two ways: loaded from storage by patient id through
 * DataAccessClient, or parsed from received message text. Either way, the segments are registered
 * with the base class through addSegment or addSegments. Save writes the Patient segment first,
 * then stamps its PatientId onto the dependent segments before saving each one. GetHL7Message
 * builds the outgoing text from line templates: it records the config on the instance, numbers
 * repeating lines through a {SeqId} token, and has replaceFields fill each line from its segment.
 * HL7SIUData adds an appointment segment and its own SCH/RGS/AIG/AIL/AIP/NTE lines, and two small
 * exception types carry error text.
 */
using JaltaLio.Cda;
using JaltaLio.Identity.MySql;
using JaltaLio.Tracing;
using System;
using System.Linq;
using System.Text;
using System.Web;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Holds the segments of one patient for an ADT message. Which fields are filled depends on the
    /// constructor, the server's service type and MedicationsAndAllergies. Fields a mode does not
    /// load stay null, so Save and GetHL7Message check many of the lists for null and for a zero
    /// Count before using them.
    /// </summary>
    public class HL7ADTData : HL7Data
    {
        /// <summary>
        /// This is set only by the full constructor. When true for a MyPrinoRix server, only
        /// allergy and medication lists are loaded and GetHL7Message emits the shorter "ADTMA"
        /// message.
        /// </summary>
        public bool MedicationsAndAllergies { get; private set; }

        /// <summary>
        /// Root segment. In the message constructor, its PatientId.Value is passed to every segment
        /// parsed after it. Save reads the same value after saving it and copies it into the
        /// dependent segments.
        /// </summary>
        public HL7PatientSegment Patient;
        /// <summary>
        /// In the database constructor this segment supplies MainProviderId, MainFacilityId,
        /// COtherProviderId and Ethnicity. So it must be loaded before the provider, facility,
        /// other-provider and ethnicity segments.
        /// </summary>
        public HL7PatientPersonalInfoSegment PatientPersonalInfo;
        public Hl7ServiceFacilitiesSegment ServiceFacility;
        public HL7RaceSegment Race;
        public HL7EthnicSegment Ethnic;
        public HL7PatientPresentAddressSegment PatientPresentAddress;
        public HL7PatientEmployerAddressSegment PatientEmployerAddress;
        public HL7PatientEmergencyContactSegment PatientEmergencyContact;
        public HL7PatientRespPartySegment PatientResponsibleParty;
        public HL7ClinicalProblemsSegment ClinicalProblem;
        /// <summary>
        /// These list fields are enumerable collections with Count and an indexer. GetHL7Message
        /// walks them by index so that each item gets its 1-based position as {SeqId}.
        /// </summary>
        public HL7ClinicalAllergiesSegments ClinicalAllergies;
        public HL7PatientInsuranceSegments PatientInsurances;
        public HL7PatientConsentSegment PatientConsent;
        public HL7PatientFamilySegments PatientFamily;
        public HL7PatientHeightWeightSegment HeightWeight;
        public HL7ClinicalProblemsSegments ClinicalProblems;
        public HL7ClinicalHospitalizationsSegments ClinicalHospitalizations;
        public HL7ClinicalPastSurgeriesSegments ClinicalPastSurgeries;
        public HL7ClinicalFamilyHistorySegments ClinicalFamilyHistory;
        public HL7ClinicalImmunizationsSegments ClinicalImmunizations;
        public HL7ClinicalMedicationsSegments ClinicalMedications;
        public HL7PatientConsentFormsSegmentList ConsentForms;
        public HL7ClinicalSocialHistorySegmentList SocialHistory;
        public HL7PatientRaceSegmentList PatientRaces;

        /// <summary>
        /// These four segments form a lookup chain in the database constructor. The credential id
        /// comes from Provider, and the referring doctor id comes from OtherProvider, which in turn
        /// comes from PatientPersonalInfo. The message constructor never sets them.
        /// </summary>
        public HL7ProvidersSegment Provider;
        public HL7ProviderCredentialSegment ProviderCredential;
        public HL7ClinicalOtherProviderSegment OtherProvider;
        public HL7ReferringDoctorsSegment ReferringDoctors;

        //no HL7Massenger object, used when JaltaLio begin HL7 message receiver.
        //have to add segments manually
        public HL7ADTData(int patientId, DataAccessClient dataAccessClient) : this(patientId, null, false, 0, 0, dataAccessClient) { }

        //This version create HL7ADTData with given HL7Massenger (endPoint and dirFrom/dirTo)
        public HL7ADTData(int patientId, HL7MessageServerConfig hL7MessageServerConfig, DataAccessClient dataAccessClient) : this(patientId, hL7MessageServerConfig, false, 0, 0, dataAccessClient) { }

        //nProviderId - sending link providerId to get data from this provider
        //nServiceFacilityId - sending link facilityid to get data from this facility
        public HL7ADTData(int patientId, HL7MessageServerConfig hL7MessageServerConfig, bool medicationsAndAllergies, int nProviderId, int nServiceFacilityId, DataAccessClient dataAccessClient) : base(hL7MessageServerConfig, dataAccessClient)
        {
            // Stored first. GetHL7Message later reads this flag, together with the service type,
            // to choose the short ADTMA message.
            MedicationsAndAllergies = medicationsAndAllergies;

            // Patient and personal info are loaded first because the lookups below read ids from
            // PatientPersonalInfo. Each (int) cast of a .Value needs that value to be set and to
            // hold an int.
            Patient = (HL7PatientSegment)addSegment(new HL7PatientSegment(patientId, dataAccessClient));
            PatientPersonalInfo = (HL7PatientPersonalInfoSegment)addSegment(new HL7PatientPersonalInfoSegment(patientId, hL7MessageServerConfig, dataAccessClient));

            // A positive nProviderId overrides the patient's main provider. Zero or a negative
            // value falls back to MainProviderId. Example: the two short constructors pass 0, so
            // the provider loaded is the one stored as the patient's main provider.
            if (nProviderId > 0)
                Provider = (HL7ProvidersSegment)addSegment(new HL7ProvidersSegment(nProviderId, dataAccessClient));
            else Provider = (HL7ProvidersSegment)addSegment(new HL7ProvidersSegment((int)PatientPersonalInfo.MainProviderId.Value, dataAccessClient));

            // Same rule for the facility: a positive nServiceFacilityId wins, otherwise
            // MainFacilityId from personal info is used. With 0 the patient's main facility is
            // loaded.
            if (nServiceFacilityId > 0)
                ServiceFacility = (Hl7ServiceFacilitiesSegment)addSegment(new Hl7ServiceFacilitiesSegment(nServiceFacilityId, dataAccessClient));
            else ServiceFacility = (Hl7ServiceFacilitiesSegment)addSegment(new Hl7ServiceFacilitiesSegment((int)PatientPersonalInfo.MainFacilityId.Value, dataAccessClient));

            // Must follow the Provider assignment, because the credential id is read from the
            // provider segment. The referring-doctor segment likewise needs OtherProvider to be
            // loaded first.
            ProviderCredential = (HL7ProviderCredentialSegment)addSegment(new HL7ProviderCredentialSegment((int)Provider.ProviderCredentialId.Value, dataAccessClient));
            OtherProvider = (HL7ClinicalOtherProviderSegment)addSegment(new HL7ClinicalOtherProviderSegment((int)PatientPersonalInfo.COtherProviderId.Value, dataAccessClient));
            ReferringDoctors = (HL7ReferringDoctorsSegment)addSegment(new HL7ReferringDoctorsSegment((int)OtherProvider.ReferringDoctorId.Value, dataAccessClient));
            Race = (HL7RaceSegment)addSegment(new HL7RaceSegment(patientId, dataAccessClient));
            // Ethnicity is passed as the string stored in personal info, not as a patient id as
            // Race is.
            Ethnic = (HL7EthnicSegment)addSegment(new HL7EthnicSegment((string)PatientPersonalInfo.Ethnicity.Value, dataAccessClient));

            PatientPresentAddress = (HL7PatientPresentAddressSegment)addSegment(new HL7PatientPresentAddressSegment(patientId, dataAccessClient));
            PatientEmployerAddress = (HL7PatientEmployerAddressSegment)addSegment(new HL7PatientEmployerAddressSegment(patientId, dataAccessClient));
            // The emergency contact also receives the server config, which is null when one of the
            // two shorter constructors is used.
            PatientEmergencyContact = (HL7PatientEmergencyContactSegment)addSegment(new HL7PatientEmergencyContactSegment(patientId, hL7MessageServerConfig, dataAccessClient));
            PatientResponsibleParty = (HL7PatientRespPartySegment)addSegment(new HL7PatientRespPartySegment(patientId, dataAccessClient));

            // The null check covers the shorter constructors, which pass no config. A null config,
            // or any service type other than MyPrinoRix, takes the else branch, which loads only
            // allergies and insurances.
            if (hL7MessageServerConfig != null && hL7MessageServerConfig.servicetype == (int)ServiceType.MyPrinoRix)
            {
                // Full MyPrinoRix load. Without the flag, every clinical list is loaded so the
                // long message can be built.
                if (!medicationsAndAllergies)
                {
                    PatientConsent = (HL7PatientConsentSegment)addSegment(new HL7PatientConsentSegment(patientId, dataAccessClient));
                    // Multi-item collections go through addSegments, and single segments go
                    // through addSegment. The cast depends on addSegments returning the collection
                    // it was given.
                    PatientFamily = (HL7PatientFamilySegments)addSegments(new HL7PatientFamilySegments(patientId, dataAccessClient));

                    HeightWeight = (HL7PatientHeightWeightSegment)addSegment(new HL7PatientHeightWeightSegment(patientId, dataAccessClient));
                    ClinicalProblems = (HL7ClinicalProblemsSegments)addSegments(new HL7ClinicalProblemsSegments(patientId, hL7MessageServerConfig, dataAccessClient));
                    ClinicalHospitalizations = (HL7ClinicalHospitalizationsSegments)addSegments(new HL7ClinicalHospitalizationsSegments(patientId, dataAccessClient));
                    ClinicalPastSurgeries = (HL7ClinicalPastSurgeriesSegments)addSegments(new HL7ClinicalPastSurgeriesSegments(patientId, dataAccessClient));
                    ClinicalFamilyHistory = (HL7ClinicalFamilyHistorySegments)addSegments(new HL7ClinicalFamilyHistorySegments(patientId, hL7MessageServerConfig, dataAccessClient));
                    // From here on, the lists are only constructed. Unlike the segments above,
                    // they are not passed to addSegment or addSegments, so Save and GetHL7Message
                    // reach them only through these fields.
                    PatientInsurances = new HL7PatientInsuranceSegments(patientId, dataAccessClient);
                    ClinicalAllergies = new HL7ClinicalAllergiesSegments(patientId, hL7MessageServerConfig, dataAccessClient);
                    ClinicalImmunizations = new HL7ClinicalImmunizationsSegments(patientId, dataAccessClient);
                    ClinicalMedications = new HL7ClinicalMedicationsSegments(patientId, dataAccessClient);
                    ConsentForms = new HL7PatientConsentFormsSegmentList(patientId, dataAccessClient);
                    SocialHistory = new HL7ClinicalSocialHistorySegmentList(patientId, dataAccessClient);
                    PatientRaces = new HL7PatientRaceSegmentList(patientId, dataAccessClient);
                }
                else
                {
                    // In medications-and-allergies mode only these two lists are loaded. Every
                    // other MyPrinoRix field stays null.
                    ClinicalAllergies = new HL7ClinicalAllergiesSegments(patientId, hL7MessageServerConfig, dataAccessClient);
                    // GetHL7Message's short branch emits MED and AL1 lines only from these two
                    // lists.
                    ClinicalMedications = new HL7ClinicalMedicationsSegments(patientId, dataAccessClient);
                }
            }
            else
            {
                // Outside MyPrinoRix only these two lists exist. GetHL7Message uses allergies only
                // when HL7Certification is set, and uses insurances for the GT1 and IN1 lines.
                ClinicalAllergies = new HL7ClinicalAllergiesSegments(patientId, hL7MessageServerConfig, dataAccessClient);
                PatientInsurances = new HL7PatientInsuranceSegments(patientId, dataAccessClient);
            }
        }

        //This version HL7ADTData create from message HL7ADT received.

        /// <summary>
        /// Parse hl7 message used in HL7ADTData.
        /// </summary>
        /// <param name="messageText">Complete hl7 message.</param>
        /// <param name="hl7MessageServer">Hl7 message server configurations.</param>
        /// <param name="dataAccessClient">Data access client.</param>
        public HL7ADTData(string messageText, HL7MessageServerConfig hl7MessageServer, DataAccessClient dataAccessClient) : base(hl7MessageServer, dataAccessClient)
        {
            // Patient is parsed first because its PatientId becomes the patient key passed to
            // every segment parsed afterwards. This constructor never sets
            // MedicationsAndAllergies, so it stays false, and it loads no provider, facility, race
            // or ethnicity segments.
            Patient = (HL7PatientSegment)addSegment(new HL7PatientSegment(messageText, hl7MessageServer, dataAccessClient));
            PatientPersonalInfo = (HL7PatientPersonalInfoSegment)addSegment(new HL7PatientPersonalInfoSegment(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient));

            PatientPresentAddress = (HL7PatientPresentAddressSegment)addSegment(new HL7PatientPresentAddressSegment(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient));
            PatientEmployerAddress = (HL7PatientEmployerAddressSegment)addSegment(new HL7PatientEmployerAddressSegment(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient));
            PatientEmergencyContact = (HL7PatientEmergencyContactSegment)addSegment(new HL7PatientEmergencyContactSegment(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient));
            PatientResponsibleParty = (HL7PatientRespPartySegment)addSegment(new HL7PatientRespPartySegment(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient));

            // Collections are built from the message text, then each item is registered with
            // addSegment one at a time, so every parsed allergy becomes its own segment.
            ClinicalAllergies = new HL7ClinicalAllergiesSegments(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient);
            foreach (HL7ClinicalAllergiesSegment item in ClinicalAllergies)
                addSegment(item);

            PatientInsurances = new HL7PatientInsuranceSegments(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient);
            foreach (HL7PatientInsuranceSegment item in PatientInsurances)
                addSegment(item);

            // Unlike the database constructor, servicetype is read here without a null check, so
            // this constructor needs a non-null config.
            if (hl7MessageServer.servicetype == (int)ServiceType.MyPrinoRix)
            {
                // The assignment inside the call sets the field and registers it in one step. The
                // value returned by addSegment is ignored here.
                addSegment(HeightWeight = new HL7PatientHeightWeightSegment(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient));
                addSegments(ClinicalProblems = new HL7ClinicalProblemsSegments(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient));
                addSegments(ClinicalHospitalizations = new HL7ClinicalHospitalizationsSegments(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient));
                addSegments(ClinicalPastSurgeries = new HL7ClinicalPastSurgeriesSegments(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient));
                addSegments(ClinicalFamilyHistory = new HL7ClinicalFamilyHistorySegments(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient));

                // Consent is a single segment. Family, immunizations, medications, consent forms,
                // social history and races are lists, and each of their items is added separately
                // below.
                PatientConsent = (HL7PatientConsentSegment)addSegment(new HL7PatientConsentSegment(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient));
                PatientFamily = new HL7PatientFamilySegments(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient);
                foreach (HL7PatientFamilySegment item in PatientFamily)
                    addSegment(item);

                ClinicalImmunizations = new HL7ClinicalImmunizationsSegments(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient);
                foreach (HL7ClinicalImmunizationSegment item in ClinicalImmunizations)
                    addSegment(item);

                ClinicalMedications = new HL7ClinicalMedicationsSegments(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient);
                foreach (HL7ClinicalMedicationSegment item in ClinicalMedications)
                    addSegment(item);

                ConsentForms = new HL7PatientConsentFormsSegmentList(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient);
                foreach (HL7PatientConsentFormsSegment item in ConsentForms)
                    addSegment(item);

                SocialHistory = new HL7ClinicalSocialHistorySegmentList(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient);
                foreach (HL7ClinicalSocialHistorySegment item in SocialHistory)
                    addSegment(item);

                PatientRaces = new HL7PatientRaceSegmentList(messageText, hl7MessageServer, (int)Patient.PatientId.Value, dataAccessClient);
                foreach (HL7PatientRaceSegment item in PatientRaces)
                    addSegment(item);
            }
        }

        /// <summary>
        /// Writes everything to storage, starting with Patient. Dependent segments are saved only
        /// after they have been given the patient id read back from it. In the MyPrinoRix branch,
        /// HeightWeight, PatientConsent and the four history lists are used without null checks.
        /// </summary>
        public override void Save()
        {
            //Save Patient, PatientPersonalInfo, PatientPresentAdress/EmplAdress, 
            //PatientEmergCont/RespParty

            Patient.Save();

            // Read after Patient.Save, so any id that save assigned to a new patient is the one
            // copied onto the other segments.
            int nPatientId = (int)Patient.PatientId.Value;

            // Single segments carry the patient key in Id. List items and HeightWeight carry it in
            // PatientId.Value, and those are rewritten per item below.
            PatientPersonalInfo.Id = nPatientId;
            PatientPresentAddress.Id = nPatientId;
            PatientEmployerAddress.Id = nPatientId;
            PatientEmergencyContact.Id = nPatientId;
            PatientResponsibleParty.Id = nPatientId;

            PatientPersonalInfo.Save();
            PatientPresentAddress.Save();
            PatientEmployerAddress.Save();
            PatientEmergencyContact.Save();
            PatientResponsibleParty.Save();

            if (ClinicalProblem != null)
                ClinicalProblem.Save();
            // Null or empty lists are skipped. Each item whose PatientId differs is overwritten
            // before its own Save. Example: a family member parsed with PatientId 0 while the
            // patient saved as 42 is set to 42 and then saved.
            if (PatientFamily != null && PatientFamily.Count > 0)
            {
                foreach (HL7PatientFamilySegment item in PatientFamily)
                {
                    if ((int)item.PatientId.Value != nPatientId)
                        item.PatientId.Value = nPatientId;

                    item.Save();
                }
            }
            if (ClinicalAllergies != null && ClinicalAllergies.Count > 0)
            {
                foreach (HL7ClinicalAllergiesSegment item in ClinicalAllergies)
                {
                    if ((int)item.PatientId.Value != nPatientId)
                        item.PatientId.Value = nPatientId;

                    item.Save();
                }
            }
            if (PatientInsurances != null && PatientInsurances.Count > 0)
            {
                foreach (HL7PatientInsuranceSegment item in PatientInsurances)
                {
                    if ((int)item.PatientId.Value != nPatientId)
                        item.PatientId.Value = nPatientId;

                    item.Save();
                }
            }
            // This branch assumes HeightWeight, PatientConsent and the four history lists are
            // non-null. The message constructor always sets them on a MyPrinoRix server.
            if (hl7MessageServer.servicetype == (int)ServiceType.MyPrinoRix)
            {
                // Same id stamping as the list items, then the segment is saved.
                if ((int)HeightWeight.PatientId.Value != nPatientId)
                    HeightWeight.PatientId.Value = nPatientId;
                HeightWeight.Save();

                PatientConsent.Id = nPatientId;
                PatientConsent.Save();

                // These four collections take the patient id as an argument instead of having it
                // set on each item here.
                ClinicalProblems.Save(nPatientId);
                ClinicalHospitalizations.Save(nPatientId);
                ClinicalPastSurgeries.Save(nPatientId);
                ClinicalFamilyHistory.Save(nPatientId);
                if (ClinicalImmunizations != null && ClinicalImmunizations.Count > 0)
                {
                    foreach (HL7ClinicalImmunizationSegment item in ClinicalImmunizations)
                    {
                        if ((int)item.PatientId.Value != nPatientId)
                            item.PatientId.Value = nPatientId;

                        item.Save();
                    }
                }

                // Medications are saved only when the list has items. An empty list makes no Save
                // call at all.
                if (ClinicalMedications != null && ClinicalMedications.Count > 0)
                    ClinicalMedications.Save(nPatientId);

                // Social history always triggers DeleteByPatientId. It passes an empty string when
                // there are no items, and SocialHistory.getIDList() otherwise. In both cases the
                // tracing parameter for the current social history id is reset, when a tracing
                // client exists, before any item is saved.
                if (SocialHistory == null || SocialHistory.Count == 0)
                {
                    _dataAccessClient.ClinicalSocialHistory.DeleteByPatientId(nPatientId, "");
                    if (_dataAccessClient.TracingClient != null)
                        _dataAccessClient.TracingClient.ResetParameter(TracingParameter.CurrentClinicalSocialHistoryId);
                }
                else
                {
                    // The delete and reset run before the loop, so they finish before the current
                    // items are written.
                    _dataAccessClient.ClinicalSocialHistory.DeleteByPatientId(nPatientId, SocialHistory.getIDList());
                    if (_dataAccessClient.TracingClient != null) _dataAccessClient.TracingClient.ResetParameter(TracingParameter.CurrentClinicalSocialHistoryId);
                    foreach (HL7ClinicalSocialHistorySegment item in SocialHistory)
                    {
                        if ((int)item.PatientId.Value != nPatientId)
                            item.PatientId.Value = nPatientId;

                        item.Save();
                    }
                }

                // Races follow the same pattern as family and allergies: stamp the id if it
                // differs, then save each item.
                if (PatientRaces != null && (PatientRaces.Count > 0))
                {
                    foreach (HL7PatientRaceSegment item in PatientRaces)
                    {
                        if ((int)item.PatientId.Value != nPatientId)
                            item.PatientId.Value = nPatientId;

                        item.Save();
                    }
                }
            } //MyPrinoRix
        }

        /// <summary>
        /// Passes an empty practice id. The string overload then passes false for email
        /// authentication and includes the header.
        /// </summary>
        public override string GetHL7Message(HL7MessageServerConfig hl7MessageServer, bool bNewPatient)
        {
            return GetHL7Message(hl7MessageServer, bNewPatient, "");
        }

        /// <summary>
        /// Keeps the caller's email-authentication flag, uses an empty practice id and includes the
        /// MSH and EVN lines.
        /// </summary>
        public override string GetHL7Message(HL7MessageServerConfig hl7MessageServer, bool bNewPatient, bool bDoNotRequireEmailAuthentication)
        {
            return GetHL7Message(hl7MessageServer, bNewPatient, "", bDoNotRequireEmailAuthentication, true);
        }

        /// <summary>
        /// Practice-id overload. Email authentication is passed as false and the header is
        /// included.
        /// </summary>
        public string GetHL7Message(HL7MessageServerConfig hl7MessageServer, bool bNewPatient, string strPractideId)
        {
            return GetHL7Message(hl7MessageServer, bNewPatient, strPractideId, false, true);
        }

        /// <summary>
        /// The output depends on the service type: a short medication/allergy message, a full
        /// MyPrinoRix message, or a standard ADT message. When bIncludeHeader is false, the MSH and
        /// EVN lines are left out so the body can be appended to another message.
        /// </summary>
        public string GetHL7Message(HL7MessageServerConfig hl7MessageServer, bool bNewPatient, string strPractideId, bool bDoNotRequireEmailAuthentication, bool bIncludeHeader = true)
        {
            // Set on the instance before any line builder or replaceFields call, so code that
            // reads hl7MessageServerTempGetMessage while this message is built sees this config.
            hl7MessageServerTempGetMessage = hl7MessageServer;
            string sHL7Message = "";
            // The event code comes from the config: ADTPatientCreate for a new patient,
            // ADTPatientModify otherwise. It goes into both the MSH and EVN lines of the branches
            // below.
            string sEventCode = (bNewPatient) ? hl7MessageServer.ADTPatientCreate : hl7MessageServer.ADTPatientModify;

            // The short branch needs both MyPrinoRix and the flag. With MedicationsAndAllergies
            // set but a different service type, the last else branch builds a standard ADT message
            // instead.
            if (hl7MessageServer.servicetype == (int)ServiceType.MyPrinoRix && MedicationsAndAllergies)
            {
                // Without the header, the output begins at the PID line.
                if (bIncludeHeader)
                    sHL7Message += replaceFields(getMSHLine(hl7MessageServer, "ADTMA", sEventCode));
                if (bIncludeHeader)
                    sHL7Message += replaceFields(getEVNLine(hl7MessageServer, "ADTMA", sEventCode));
                sHL7Message += replaceFields(getPIDLineMyPNOW(hl7MessageServer));

                // Each repeating template is built once. Per item, {SeqId} is replaced with the
                // 1-based index before replaceFields fills the line from that item. Example: three
                // medications give three MED lines numbered 1, 2 and 3.
                if (ClinicalMedications != null && ClinicalMedications.Count > 0)
                {
                    string sLine = getMEDLine(hl7MessageServer);
                    for (int i = 0; i < ClinicalMedications.Count; i++)
                        sHL7Message += replaceFields(sLine.Replace("{SeqId}", (i + 1).ToString()), ClinicalMedications[i]);
                }
                if (ClinicalAllergies != null && ClinicalAllergies.Count > 0)
                {
                    string sLine = getAL1Line(hl7MessageServer);
                    for (int i = 0; i < ClinicalAllergies.Count; i++)
                        sHL7Message += replaceFields(sLine.Replace("{SeqId}", (i + 1).ToString()), ClinicalAllergies[i]);
                }
            }
            else if (hl7MessageServer.servicetype == (int)ServiceType.MyPrinoRix && !MedicationsAndAllergies)
            {
                if (bIncludeHeader)
                    sHL7Message += replaceFields(getMSHLine(hl7MessageServer, "ADT", sEventCode));
                if (bIncludeHeader)
                    sHL7Message += replaceFields(getEVNLine(hl7MessageServer, "ADT", sEventCode));
                sHL7Message += replaceFields(getPIDLineMyPNOW(hl7MessageServer));
                sHL7Message += replaceFields(getNK1Line(hl7MessageServer, NKLineType.EmergencyContact));
                sHL7Message += replaceFields(getNK1Line(hl7MessageServer, NKLineType.EmployerAddress));
                sHL7Message += replaceFields(getGT1Line(hl7MessageServer, null));

                if (PatientInsurances != null && PatientInsurances.Count > 0)
                {
                    // IN1 and IN2 are interleaved per insurance and share one SeqId. Example: two
                    // insurances give IN1 1, IN2 1, IN1 2, IN2 2.
                    string sLineIN1 = getIN1Line(hl7MessageServer, null, -1);
                    string sLineIN2 = getIN2Line(hl7MessageServer);
                    for (int i = 0; i < PatientInsurances.Count; i++)
                    {
                        sHL7Message += replaceFields(sLineIN1.Replace("{SeqId}", (i + 1).ToString()), PatientInsurances[i]);
                        sHL7Message += replaceFields(sLineIN2.Replace("{SeqId}", (i + 1).ToString()), PatientInsurances[i]);
                    }
                }

                // The only place the email-authentication flag affects the output.
                sHL7Message += replaceFields(getCONLine(hl7MessageServer, bDoNotRequireEmailAuthentication));

                if (PatientFamily != null && PatientFamily.Count > 0)
                {
                    // Family members reuse the NK1 template. Their SeqId numbering starts again at
                    // 1, as it does for every list in this method.
                    string sLineNK1PF = getNK1Line(hl7MessageServer, NKLineType.PatientFamilyMember);
                    for (int i = 0; i < PatientFamily.Count; i++)
                        sHL7Message += replaceFields(sLineNK1PF.Replace("{SeqId}", (i + 1).ToString()), PatientFamily[i]);
                }

                sHL7Message += replaceFields(getMHWLine(hl7MessageServer));

                if (ClinicalAllergies != null && ClinicalAllergies.Count > 0)
                {
                    string sLineAL1 = getAL1Line(hl7MessageServer);
                    for (int i = 0; i < ClinicalAllergies.Count; i++)
                        sHL7Message += replaceFields(sLineAL1.Replace("{SeqId}", (i + 1).ToString()), ClinicalAllergies[i]);
                }
                if (ClinicalProblems != null && ClinicalProblems.Count > 0)
                {
                    string sLineDG1 = getDG1Line(hl7MessageServer);
                    for (int i = 0; i < ClinicalProblems.Count; i++)
                        sHL7Message += replaceFields(sLineDG1.Replace("{SeqId}", (i + 1).ToString()), ClinicalProblems[i]);
                }
                if (ClinicalHospitalizations != null && ClinicalHospitalizations.Count > 0)
                {
                    string sLine = getMDHLine(hl7MessageServer);
                    for (int i = 0; i < ClinicalHospitalizations.Count; i++)
                        sHL7Message += replaceFields(sLine.Replace("{SeqId}", (i + 1).ToString()), ClinicalHospitalizations[i]);
                }
                if (ClinicalPastSurgeries != null && ClinicalPastSurgeries.Count > 0)
                {
                    string sLine = getMDSLine(hl7MessageServer);
                    for (int i = 0; i < ClinicalPastSurgeries.Count; i++)
                        sHL7Message += replaceFields(sLine.Replace("{SeqId}", (i + 1).ToString()), ClinicalPastSurgeries[i]);
                }
                if (ClinicalFamilyHistory != null && ClinicalFamilyHistory.Count > 0)
                {
                    string sLine = getFMHLine(hl7MessageServer);
                    for (int i = 0; i < ClinicalFamilyHistory.Count; i++)
                        sHL7Message += replaceFields(sLine.Replace("{SeqId}", (i + 1).ToString()), ClinicalFamilyHistory[i]);
                }
                if (ClinicalImmunizations != null && ClinicalImmunizations.Count > 0)
                {
                    string sLine = getVACLine(hl7MessageServer);
                    for (int i = 0; i < ClinicalImmunizations.Count; i++)
                        sHL7Message += replaceFields(sLine.Replace("{SeqId}", (i + 1).ToString()), ClinicalImmunizations[i]);
                }
                if (ClinicalMedications != null && ClinicalMedications.Count > 0)
                {
                    string sLine = getMEDLine(hl7MessageServer);
                    for (int i = 0; i < ClinicalMedications.Count; i++)
                        sHL7Message += replaceFields(sLine.Replace("{SeqId}", (i + 1).ToString()), ClinicalMedications[i]);
                }
                if (SocialHistory != null && SocialHistory.Count > 0)
                {
                    string sLine = getZSHLine(hl7MessageServer);
                    for (int i = 0; i < SocialHistory.Count; i++)
                        sHL7Message += replaceFields(sLine.Replace("{SeqId}", (i + 1).ToString()), SocialHistory[i]);
                }
                if (PatientRaces != null && PatientRaces.Count > 0)
                {
                    string sLine = getZPRLine(hl7MessageServer);
                    for (int i = 0; i < PatientRaces.Count; i++)
                        sHL7Message += replaceFields(sLine.Replace("{SeqId}", (i + 1).ToString()), PatientRaces[i]);
                }
            }
            else
            {
                // Standard ADT, used for a null service match or any non-MyPrinoRix server.
                if (bIncludeHeader)
                    sHL7Message += replaceFields(getMSHLine(hl7MessageServer, "ADT", sEventCode));
                if (bIncludeHeader)
                    sHL7Message += replaceFields(getEVNLine(hl7MessageServer, "ADT", sEventCode));
                // HL7Certification switches to the certification PID and adds an emergency-contact
                // NK1. Otherwise only the plain PID is written.
                if (hl7MessageServer.HL7Certification)
                {
                    sHL7Message += replaceFields(getPIDLineCertification(hl7MessageServer));
                    sHL7Message += replaceFields(getNK1Line(hl7MessageServer, NKLineType.EmergencyContact));
                }
                else
                    sHL7Message += replaceFields(getPIDLine(hl7MessageServer));
                // PV1 is written in every case in this branch, between PID and the optional lines.
                sHL7Message += replaceFields(getPV1Line(hl7MessageServer, null));

                // In this branch allergies appear only under certification. Without it, no AL1
                // lines are written, even if allergies are loaded.
                if (hl7MessageServer.HL7Certification && ClinicalAllergies != null && ClinicalAllergies.Count > 0)
                {
                    string sLine = getAL1Line(hl7MessageServer);
                    for (int i = 0; i < ClinicalAllergies.Count; i++)
                    {
                        sHL7Message += replaceFields(sLine.Replace("{SeqId}", (i + 1).ToString()), ClinicalAllergies[i]);
                    }
                }

                // GT1 is written here only when at least one insurance exists. The MyPrinoRix
                // branch writes GT1 unconditionally.
                if (PatientInsurances != null && PatientInsurances.Count > 0)
                {
                    sHL7Message += replaceFields(getGT1Line(hl7MessageServer, null));
                    string sLine = getIN1Line(hl7MessageServer, null, -1);
                    for (int i = 0; i < PatientInsurances.Count; i++)
                    {
                        sHL7Message += replaceFields(sLine.Replace("{SeqId}", (i + 1).ToString()), PatientInsurances[i]);
                    }
                }
            }

            // The lines are simply concatenated. Each builder supplies its own line ending.
            return sHL7Message;
        }
    }

    /// <summary>
    /// Adds one appointment segment to the ADT patient data and builds an SIU scheduling message
    /// from it. Save and GetHL7Message here deal with the appointment and the patient PID line.
    /// </summary>
    public class HL7SIUData : HL7ADTData
    {
        /// <summary>
        /// Source of every {PatientAppointments.*} placeholder in the line builders below.
        /// </summary>
        public HL7AppointmentSegment Appointment;

        /// <summary>
        /// This uses the patient-only base constructor, so there is no server config or MyPrinoRix
        /// data.
        /// </summary>
        public HL7SIUData(int nPatientId, int nApptId, DataAccessClient dataAccessClient) : base(nPatientId, dataAccessClient)
        {
            // Uses the _dataAccessClient that the base constructor was given, since this
            // constructor stores nothing itself.
            Appointment = (HL7AppointmentSegment)addSegment(new HL7AppointmentSegment(nApptId, _dataAccessClient));
        }

        public HL7SIUData(string messageText, HL7MessageServerConfig hl7MessageServer, DataAccessClient dataAccessClient) : base(messageText, hl7MessageServer, dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;
            this.hl7MessageServer = hl7MessageServer;
            // The appointment is parsed after the base constructor, so Patient and its PatientId
            // already exist.
            Appointment = (HL7AppointmentSegment)addSegment(new HL7AppointmentSegment(messageText, hl7MessageServer, (int)Patient.PatientId.Value, _dataAccessClient));
        }

        /// <summary>
        /// Replaces the base Save completely. Only the appointment is written, and no patient
        /// segment is saved.
        /// </summary>
        public override void Save()
        {
            Appointment.Save();
        }

        /// <summary>
        /// Event code comes from the caller, and the EVN line gets an empty message type. There is
        /// no header switch. When Patient.Id is zero or negative, the message ends after the SCH
        /// line.
        /// </summary>
        public string GetHL7Message(HL7MessageServerConfig hl7MessageServer, string strEventCode)
        {
            hl7MessageServerTempGetMessage = hl7MessageServer;
            string sHL7Message = "";
            sHL7Message += replaceFields(getMSHLine(hl7MessageServer, "SIU", strEventCode));
            sHL7Message += replaceFields(getEVNLine(hl7MessageServer, "", strEventCode));

            sHL7Message += replaceFields(getSCHLine(hl7MessageServer));
            if (Patient.Id > 0)
            {
                sHL7Message += replaceFields(getPIDLine(hl7MessageServer));
                sHL7Message += replaceFields(getRSGLine(hl7MessageServer));
                sHL7Message += replaceFields(getAIGLine(hl7MessageServer));
                sHL7Message += replaceFields(getAILLine(hl7MessageServer));
                sHL7Message += replaceFields(getAIPLine(hl7MessageServer));
                sHL7Message += replaceFields(getNTELine(hl7MessageServer));
            }
            return sHL7Message;
        }

        /// <summary>
        /// HL7 fields are positional: each separator closes one field, so an empty field is just a
        /// separator. Removing one would shift every later field, including the status at the end.
        /// </summary>
        protected string getSCHLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sLine = new StringBuilder();
            sLine.Append("SCH" + separator); //segment ID
            sLine.Append("{PatientAppointments.ApptId}" + subSeparator + "{PatientAppointments.ApptId}" + separator); //placer appointment id
            sLine.Append("{PatientAppointments.ApptId}" + subSeparator + "{PatientAppointments.ApptId}" + separator); //filler appointment id
            sLine.Append(separator); //occurance
            sLine.Append(separator); //placer group number
            sLine.Append(separator); //schedule id
            sLine.Append(separator); //event reason
            // For a DELETED appointment, the five fields from reason to timing are left empty but
            // still delimited. The status still lands in the same position.
            if (this.Appointment.Status.Value.ToString() != "DELETED")
            {
                sLine.Append(subSeparator + "{PatientAppointments.Comments}" + separator);//reason of appointment
                sLine.Append("{PatientAppointments.AppointmentTypeCode}" + subSeparator + "{PatientAppointments.AppointmentTypeName}" + separator);//appointment type
                sLine.Append("{PatientAppointments.ApptDuration}" + separator);//appointment length
                sLine.Append("m" + separator);//appointment length unit
                // Timing composite: two empty components, then the duration in seconds, then the
                // start and end times, each placeholder carrying a yyyyMMddHHmmss pattern.
                sLine.Append(subSeparator + subSeparator + "{PatientAppointments.ApptDurationSeconds}" + subSeparator + "{PatientAppointments.ApptDate:yyyyMMddHHmmss}" + subSeparator + "{PatientAppointments.ApptDateEnd:yyyyMMddHHmmss}" + separator);//start end stimes
            }
            else
            {
                sLine.Append(separator);//reason of appointment
                sLine.Append(separator);//appointment type
                sLine.Append(separator);//appointment length
                sLine.Append(separator);//appointment length unit
                sLine.Append(separator);//start end stimes
            }
            sLine.Append(separator);//placer contact person
            sLine.Append(separator);//placer contact phone
            sLine.Append(separator);//placer contact address
            sLine.Append(separator);//placer contact location
            sLine.Append(separator);//filler contact person
            sLine.Append(separator);//filler contact phone
            sLine.Append(separator);//filler contact address
            sLine.Append(separator);//filler contact location
            sLine.Append(separator);//entered by person
            sLine.Append(separator);//entered by phone
            sLine.Append(separator);//entered by location
            sLine.Append(separator);//parent placer appointment id
            sLine.Append(separator);//parent filler appointment id
            // Last field, with no trailing separator, followed by the line ending.
            sLine.Append("{PatientAppointments.Status}");//filler status code
            sLine.Append(lineSeparator);

            return sLine.ToString();
        }

        protected string getRSGLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sLine = new StringBuilder();
            // Writes the RGS segment with fixed set id 1 and action code A, followed by the
            // appointment id.
            sLine.Append("RGS" + separator); //segment ID
            sLine.Append("1" + separator); //set id
            sLine.Append("A" + separator); //segment action code
            sLine.Append("{PatientAppointments.ApptId}");
            sLine.Append(lineSeparator);

            return sLine.ToString();
        }

        protected string getAIGLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sLine = new StringBuilder();
            // Resource line for the person id, given twice as composite components. The start time
            // and duration are in minutes, with the unit spelled out as "Minutes", whereas SCH
            // uses "m".
            sLine.Append("AIG" + separator); //segment ID
            sLine.Append("1" + separator); //set id
            sLine.Append(separator);
            sLine.Append("{PatientAppointments.ResourcePersonId}" + subSeparator + "{PatientAppointments.ResourcePersonId}" + separator);
            sLine.Append(separator);//resource type
            sLine.Append(separator);//resource group
            sLine.Append(separator);//resource quantity
            sLine.Append(separator);//resource quantity units
            sLine.Append("{PatientAppointments.ApptDate:yyyyMMddHHmmss}" + separator); //appointment time
            sLine.Append(separator); //start time offse
            sLine.Append(separator); //start time units
            sLine.Append("{PatientAppointments.ApptDuration}" + separator); //duration
            sLine.Append("Minutes"); //duration unit
            sLine.Append(lineSeparator);

            return sLine.ToString();
        }

        protected string getAILLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sLine = new StringBuilder();
            // Location resource: a composite of location id, location name and facility id,
            // followed by the fixed text "Place of Service".
            sLine.Append("AIL" + separator); //segment ID
            sLine.Append("1" + separator); //set id
            sLine.Append(separator);//segment action code
            sLine.Append("{PatientAppointments.ResourceLocationId}" + subSeparator + "{PatientAppointments.ResourceLocation}" + subSeparator + "{PatientAppointments.FacilityId}" + separator);
            sLine.Append("Place of Service");
            sLine.Append(lineSeparator);

            return sLine.ToString();
        }

        protected string getAIPLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sLine = new StringBuilder();
            // Provider resource: a composite of provider id and last, first and middle names, with
            // the fixed role "Doctor" and the same start time and duration as AIG.
            sLine.Append("AIP" + separator); //segment ID
            sLine.Append("1" + separator); //set id
            sLine.Append(separator);
            sLine.Append("{PatientAppointments.ProviderId}" + subSeparator + "{PatientAppointments.ProviderLastName}" + subSeparator + "{PatientAppointments.ProviderFirstName}" + subSeparator + "{PatientAppointments.ProviderMiddleName}" + separator);
            sLine.Append("Doctor" + separator);
            sLine.Append(separator); //resource group
            sLine.Append("{PatientAppointments.ApptDate:yyyyMMddHHmmss}" + separator); //appointment time
            sLine.Append(separator); //star time offset
            sLine.Append(separator); //start time offset units
            sLine.Append("{PatientAppointments.ApptDuration}" + separator); // duration
            sLine.Append("Minutes"); //duration unit
            sLine.Append(lineSeparator);

            return sLine.ToString();
        }

        protected string getNTELine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sLine = new StringBuilder();
            // The fixed label "Appointment Notes" fills the second field, and the appointment
            // comments fill the third.
            sLine.Append("NTE" + separator); //segment ID
            sLine.Append("Appointment Notes" + separator);
            sLine.Append("{PatientAppointments.Comments}");
            sLine.Append(lineSeparator);

            return sLine.ToString();
        }
    }

    /// <summary>
    /// Carries only a message string, passed straight to Exception.
    /// </summary>
    public class HL7DFTExeception : Exception
    {
        public HL7DFTExeception(string strError) : base(strError) { }
    }

    /// <summary>
    /// Carries only a message string, passed straight to Exception.
    /// </summary>
    public class HL7ConfigExeception : Exception
    {
        public HL7ConfigExeception(string message) : base(message) { }
    }
}
