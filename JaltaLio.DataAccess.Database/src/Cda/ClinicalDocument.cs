/*
 * Classes that XmlSerializer maps onto CDA elements: a caller builds a tree of these objects
 * starting at POCD_MT000040ClinicalDocument and calls its Serialize, the one method here, to get
 * the XML text. Each public field becomes a child element named after the field or its XmlElement
 * name, fields marked XmlAttribute become attributes, and reference fields left null are not
 * written. Array fields with an XmlElement attribute give one sibling element per item with no
 * wrapper, and object fields called Item hold a choice whose element name follows the runtime type
 * of the value. A few constructors preset fixed classCode, moodCode or typeCode values.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

// The CDA R2 document classes (POCD_MT000040), members in schema order.
namespace JaltaLio.Cda
{
    /// <summary>
    /// The root of a clinical document; Serialize gives its CDA XML.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    [XmlRoot("ClinicalDocument", Namespace = Hl7.Namespace, IsNullable = false)]
    public class POCD_MT000040ClinicalDocument
    {
        /// <summary>
        /// Declaration order is the order XmlSerializer writes, so moving a field moves its
        /// element; a null or empty array here writes no realmCode at all.
        /// </summary>
        [XmlElement("realmCode")]
        public CS[] realmCode;
        /// <summary>
        /// Written as a typeId element; its class differs from II only in the XML type name.
        /// </summary>
        public POCD_MT000040InfrastructureRoottypeId typeId;
        [XmlElement("templateId")]
        public II[] templateId;
        /// <summary>
        /// id, code, title and the other single-valued fields below hold at most one element each,
        /// unlike the arrays around them.
        /// </summary>
        public II id;
        public CE code;
        public ST title;
        public TS effectiveTime;
        public CE confidentialityCode;
        public CS languageCode;
        public II setId;
        public INT versionNumber;
        /// <summary>
        /// recordTarget, author and the other arrays below repeat their element once per item, so
        /// two authors give two sibling author elements.
        /// </summary>
        [XmlElement("recordTarget")]
        public POCD_MT000040RecordTarget[] recordTarget;
        [XmlElement("author")]
        public POCD_MT000040Author[] author;
        public POCD_MT000040DataEnterer dataEnterer;
        [XmlElement("informant")]
        public POCD_MT000040Informant12[] informant;
        public POCD_MT000040Custodian custodian;
        [XmlElement("informationRecipient")]
        public POCD_MT000040InformationRecipient[] informationRecipient;
        public POCD_MT000040LegalAuthenticator legalAuthenticator;
        [XmlElement("authenticator")]
        public POCD_MT000040Authenticator[] authenticator;
        [XmlElement("participant")]
        public POCD_MT000040Participant1[] participant;
        [XmlElement("inFulfillmentOf")]
        public POCD_MT000040InFulfillmentOf[] inFulfillmentOf;
        [XmlElement("documentationOf")]
        public POCD_MT000040DocumentationOf[] documentationOf;
        [XmlElement("authorization")]
        public POCD_MT000040Authorization[] authorization;
        public POCD_MT000040Component1 componentOf;
        public POCD_MT000040Component2 component;
        /// <summary>
        /// classCode and moodCode are attributes of the root element; being strings, they vanish
        /// from the output if set to null.
        /// </summary>
        [XmlAttribute]
        public string classCode;
        [XmlAttribute]
        public string moodCode;

        /// <summary>
        /// Presets both attributes, so a new document writes classCode DOCCLIN and moodCode EVN
        /// unless a caller changes them.
        /// </summary>
        public POCD_MT000040ClinicalDocument()
        {
            classCode = "DOCCLIN";
            moodCode = "EVN";
        }

        /// <summary>
        /// The document as UTF-8 XML text, with urn:hl7-org:v3 as the default namespace.
        /// </summary>
        public string Serialize()
        {
            // Prefix mappings passed to Serialize replace the serializer's default ones, so only
            // the two declared here appear on the root element.
            var namespaces = new XmlSerializerNamespaces();
            // The empty prefix makes this namespace the default one, so every element is written
            // without a prefix.
            namespaces.Add("", Hl7.Namespace);
            // Declares xsi once at the root, so any xsi attribute the serializer writes deeper in
            // the tree reuses this prefix.
            namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            using (var stream = new MemoryStream())
            {
                // UTF8Encoding(false) writes no byte order mark, so the returned string does not
                // begin with one; the writer is disposed at the end of this statement, which
                // flushes it before the stream is read.
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                    new XmlSerializer(typeof(POCD_MT000040ClinicalDocument)).Serialize(writer, this, namespaces);
                // Decoding the bytes keeps encoding="utf-8" in the XML declaration, where writing
                // to a StringWriter would have declared utf-16.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    /// <summary>
    /// Adds no members to II; the TypeName only renames the XML type, so typeId serializes with the
    /// same content as any II value.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "POCD_MT000040.InfrastructureRoot.typeId", Namespace = Hl7.Namespace)]
    public class POCD_MT000040InfrastructureRoottypeId : II
    {
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040RecordTarget
    {
        /// <summary>
        /// A record target may carry both the patient role and a provider organization; either one
        /// left null is skipped.
        /// </summary>
        public POCD_MT000040PatientRole patientRole;
        public POCD_MT000040Organization providerOrganization;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040PatientRole
    {
        /// <summary>
        /// Several ids, addresses and telecoms are allowed; each array item becomes its own id,
        /// addr or telecom element.
        /// </summary>
        [XmlElement("id")]
        public II[] id;
        [XmlElement("addr")]
        public AD[] addr;
        [XmlElement("telecom")]
        public TEL[] telecom;
        public POCD_MT000040Patient patient;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Patient
    {
        [XmlElement("name")]
        public PN[] name;
        public CE administrativeGenderCode;
        public TS birthTime;
        public CE maritalStatusCode;
        public CE religiousAffiliationCode;
        public CE raceCode;
        public CE ethnicGroupCode;
        /// <summary>
        /// Guardians are written after ethnicGroupCode and before birthplace, following field
        /// order.
        /// </summary>
        [XmlElement("guardian")]
        public POCD_MT000040Guardian[] guardian;
        public POCD_MT000040Birthplace birthplace;
        [XmlElement("languageCommunication")]
        public POCD_MT000040LanguageCommunication[] languageCommunication;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Guardian
    {
        public CE code;
        [XmlElement("addr")]
        public AD[] addr;
        [XmlElement("telecom")]
        public TEL[] telecom;
        /// <summary>
        /// A POCD_MT000040Organization value is written as guardianOrganization and a
        /// POCD_MT000040Person as guardianPerson; a value of any other type makes serialization
        /// fail.
        /// </summary>
        [XmlElement("guardianOrganization", typeof(POCD_MT000040Organization))]
        [XmlElement("guardianPerson", typeof(POCD_MT000040Person))]
        public object Item;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Birthplace
    {
        /// <summary>
        /// A birthplace wraps a place, which wraps a single addr, so an address here needs two
        /// objects around it.
        /// </summary>
        public POCD_MT000040Place place;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Place
    {
        public AD addr;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040LanguageCommunication
    {
        public CS languageCode;
        public CE modeCode;
        public CE proficiencyLevelCode;
        /// <summary>
        /// Left null, no preferenceInd element is written.
        /// </summary>
        public BL preferenceInd;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Author
    {
        public TS time;
        public POCD_MT000040AssignedAuthor assignedAuthor;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040AssignedAuthor
    {
        [XmlElement("id")]
        public II[] id;
        public CE code;
        [XmlElement("addr")]
        public AD[] addr;
        [XmlElement("telecom")]
        public TEL[] telecom;
        /// <summary>
        /// Only one choice is declared, so Item must be null or a POCD_MT000040Person, written as
        /// assignedPerson; any other type fails at serialization.
        /// </summary>
        [XmlElement("assignedPerson", typeof(POCD_MT000040Person))]
        public object Item;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Person
    {
        [XmlElement("name")]
        public PN[] name;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Organization
    {
        /// <summary>
        /// Unlike CustodianOrganization, this organization allows any number of ids, names,
        /// telecoms and addresses.
        /// </summary>
        [XmlElement("id")]
        public II[] id;
        [XmlElement("name")]
        public ON[] name;
        [XmlElement("telecom")]
        public TEL[] telecom;
        [XmlElement("addr")]
        public AD[] addr;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040DataEnterer
    {
        public POCD_MT000040AssignedEntity assignedEntity;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040AssignedEntity
    {
        [XmlElement("id")]
        public II[] id;
        public CE code;
        [XmlElement("addr")]
        public AD[] addr;
        [XmlElement("telecom")]
        public TEL[] telecom;
        /// <summary>
        /// Person and organization are plain fields, not an Item choice, so both can be present at
        /// once.
        /// </summary>
        public POCD_MT000040Person assignedPerson;
        public POCD_MT000040Organization representedOrganization;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Informant12
    {
        /// <summary>
        /// Each informant holds either an assigned entity or a related entity; the runtime type
        /// picks the element name, and other types fail.
        /// </summary>
        [XmlElement("assignedEntity", typeof(POCD_MT000040AssignedEntity))]
        [XmlElement("relatedEntity", typeof(POCD_MT000040RelatedEntity))]
        public object Item;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040RelatedEntity
    {
        public CE code;
        [XmlElement("addr")]
        public AD[] addr;
        [XmlElement("telecom")]
        public TEL[] telecom;
        public POCD_MT000040Person relatedPerson;
        /// <summary>
        /// classCode has no default here; null leaves the attribute out.
        /// </summary>
        [XmlAttribute]
        public string classCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Custodian
    {
        public POCD_MT000040AssignedCustodian assignedCustodian;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040AssignedCustodian
    {
        public POCD_MT000040CustodianOrganization representedCustodianOrganization;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040CustodianOrganization
    {
        [XmlElement("id")]
        public II[] id;
        /// <summary>
        /// name, telecom and addr are single here, so a custodian organization carries at most one
        /// of each while its ids may repeat.
        /// </summary>
        public ON name;
        public TEL telecom;
        public AD addr;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040InformationRecipient
    {
        public POCD_MT000040IntendedRecipient intendedRecipient;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040IntendedRecipient
    {
        public POCD_MT000040Person informationRecipient;
        public POCD_MT000040Organization receivedOrganization;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040LegalAuthenticator
    {
        public TS time;
        public CS signatureCode;
        /// <summary>
        /// LegalAuthenticator and Authenticator have the same members; legalAuthenticator appears
        /// at most once, authenticator any number of times.
        /// </summary>
        public POCD_MT000040AssignedEntity assignedEntity;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Authenticator
    {
        public TS time;
        public CS signatureCode;
        public POCD_MT000040AssignedEntity assignedEntity;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Participant1
    {
        /// <summary>
        /// time is an interval (IVL_TS), unlike the single TS times of authors and authenticators.
        /// </summary>
        public IVL_TS time;
        public POCD_MT000040AssociatedEntity associatedEntity;
        /// <summary>
        /// Set by the caller; nothing gives typeCode a default.
        /// </summary>
        [XmlAttribute]
        public string typeCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040AssociatedEntity
    {
        public CE code;
        [XmlElement("addr")]
        public AD[] addr;
        [XmlElement("telecom")]
        public TEL[] telecom;
        public POCD_MT000040Person associatedPerson;
        [XmlAttribute]
        public string classCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040InFulfillmentOf
    {
        public POCD_MT000040Order order;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Order
    {
        [XmlElement("id")]
        public II[] id;
        /// <summary>
        /// Both attributes of the order are plain strings with no default; null values are left
        /// out.
        /// </summary>
        [XmlAttribute]
        public string classCode;
        [XmlAttribute]
        public string moodCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040DocumentationOf
    {
        public POCD_MT000040ServiceEvent serviceEvent;
        [XmlAttribute]
        public string typeCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040ServiceEvent
    {
        public CE code;
        public IVL_TS effectiveTime;
        [XmlElement("performer")]
        public POCD_MT000040Performer1[] performer;
        [XmlAttribute]
        public string classCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Performer1
    {
        public CE functionCode;
        public IVL_TS time;
        public POCD_MT000040AssignedEntity assignedEntity;
        /// <summary>
        /// An enum attribute with no Specified companion, so it is written on every performer
        /// element even when never set.
        /// </summary>
        [XmlAttribute]
        public x_ServiceEventPerformer typeCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Authorization
    {
        public POCD_MT000040Consent consent;
        [XmlAttribute]
        public string typeCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Consent
    {
        [XmlElement("id")]
        public II[] id;
        public CE code;
        public CS statusCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Component1
    {
        /// <summary>
        /// componentOf holds at most one encompassing encounter.
        /// </summary>
        public POCD_MT000040EncompassingEncounter encompassingEncounter;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040EncompassingEncounter
    {
        [XmlElement("id")]
        public II[] id;
        public CE code;
        public IVL_TS effectiveTime;
        /// <summary>
        /// One responsible party but any number of encounter participants, each wrapping an
        /// assigned entity.
        /// </summary>
        public POCD_MT000040ResponsibleParty responsibleParty;
        [XmlElement("encounterParticipant")]
        public POCD_MT000040EncounterParticipant[] encounterParticipant;
        public POCD_MT000040Location location;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040ResponsibleParty
    {
        public POCD_MT000040AssignedEntity assignedEntity;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040EncounterParticipant
    {
        public POCD_MT000040AssignedEntity assignedEntity;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Location
    {
        public POCD_MT000040HealthCareFacility healthCareFacility;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040HealthCareFacility
    {
        [XmlElement("id")]
        public II[] id;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Component2
    {
        /// <summary>
        /// Only structuredBody is declared, so Item must be null or a POCD_MT000040StructuredBody.
        /// </summary>
        [XmlElement("structuredBody", typeof(POCD_MT000040StructuredBody))]
        public object Item;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040StructuredBody
    {
        /// <summary>
        /// Each item becomes a component element wrapping one top-level section.
        /// </summary>
        [XmlElement("component")]
        public POCD_MT000040Component3[] component;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Component3
    {
        public POCD_MT000040Section section;
    }

    /// <summary>
    /// Same shape as Component3 but used by Section.component, so sections can nest to any depth
    /// through this class.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Component5
    {
        public POCD_MT000040Section section;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Section
    {
        [XmlElement("templateId")]
        public II[] templateId;
        public CE code;
        public ST title;
        /// <summary>
        /// text comes before entry and component in the output, following field order.
        /// </summary>
        public StrucDocText text;
        [XmlElement("entry")]
        public POCD_MT000040Entry[] entry;
        [XmlElement("component")]
        public POCD_MT000040Component5[] component;
        /// <summary>
        /// nullFlavor is a plain string attribute, written only when set.
        /// </summary>
        [XmlAttribute]
        public string nullFlavor;
        [XmlAttribute]
        public string classCode;
        [XmlAttribute]
        public string moodCode;

        /// <summary>
        /// Every new section starts with classCode DOCSECT and moodCode EVN.
        /// </summary>
        public POCD_MT000040Section()
        {
            classCode = "DOCSECT";
            moodCode = "EVN";
        }
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Entry
    {
        /// <summary>
        /// The runtime type of Item picks one of five element names (act, encounter, observation,
        /// organizer, substanceAdministration); a null Item writes an entry with no child.
        /// </summary>
        [XmlElement("act", typeof(POCD_MT000040Act))]
        [XmlElement("encounter", typeof(POCD_MT000040Encounter))]
        [XmlElement("observation", typeof(POCD_MT000040Observation))]
        [XmlElement("organizer", typeof(POCD_MT000040Organizer))]
        [XmlElement("substanceAdministration", typeof(POCD_MT000040SubstanceAdministration))]
        public object Item;
        /// <summary>
        /// An enum attribute without a Specified field, so it is always written, even when the
        /// caller never set it.
        /// </summary>
        [XmlAttribute]
        public x_ActRelationshipEntry typeCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040EntryRelationship
    {
        /// <summary>
        /// Only observation is declared, so Item must be null or a POCD_MT000040Observation.
        /// </summary>
        [XmlElement("observation", typeof(POCD_MT000040Observation))]
        public object Item;
        [XmlAttribute]
        public x_ActRelationshipEntryRelationship typeCode;
        /// <summary>
        /// inversionInd is written only while inversionIndSpecified is true; setting the bool alone
        /// leaves it out.
        /// </summary>
        [XmlAttribute]
        public bool inversionInd;
        /// <summary>
        /// XmlIgnore keeps this flag out of the XML; XmlSerializer finds it by the name pattern
        /// inversionInd plus Specified.
        /// </summary>
        [XmlIgnore]
        public bool inversionIndSpecified;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Act
    {
        [XmlElement("templateId")]
        public II[] templateId;
        [XmlElement("id")]
        public II[] id;
        /// <summary>
        /// Act, Observation, Organizer and SubstanceAdministration use CD for code, where most
        /// other classes here use CE.
        /// </summary>
        public CD code;
        public ED text;
        public CS statusCode;
        public IVL_TS effectiveTime;
        [XmlElement("entryRelationship")]
        public POCD_MT000040EntryRelationship[] entryRelationship;
        /// <summary>
        /// Both attributes are enums with no Specified field, so every act writes classCode and
        /// moodCode.
        /// </summary>
        [XmlAttribute]
        public x_ActClassDocumentEntryAct classCode;
        [XmlAttribute]
        public x_DocumentActMood moodCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Encounter
    {
        [XmlElement("templateId")]
        public II[] templateId;
        [XmlElement("id")]
        public II[] id;
        public ED text;
        public CS statusCode;
        public IVL_TS effectiveTime;
        /// <summary>
        /// The encounter's classCode is a free string, while its moodCode is an enum written on
        /// every encounter.
        /// </summary>
        [XmlAttribute]
        public string classCode;
        [XmlAttribute]
        public x_DocumentEncounterMood moodCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Observation
    {
        [XmlElement("templateId")]
        public II[] templateId;
        [XmlElement("id")]
        public II[] id;
        public CD code;
        public ED text;
        public CS statusCode;
        public IVL_TS effectiveTime;
        /// <summary>
        /// Every item is written as a value element whatever its data type; an empty array writes
        /// none.
        /// </summary>
        [XmlElement("value")]
        public ANY[] value;
        [XmlElement("interpretationCode")]
        public CE[] interpretationCode;
        [XmlElement("targetSiteCode")]
        public CD[] targetSiteCode;
        [XmlElement("performer")]
        public POCD_MT000040Performer2[] performer;
        [XmlElement("participant")]
        public POCD_MT000040Participant2[] participant;
        [XmlElement("entryRelationship")]
        public POCD_MT000040EntryRelationship[] entryRelationship;
        /// <summary>
        /// referenceRange items are the last elements, after entryRelationship.
        /// </summary>
        [XmlElement("referenceRange")]
        public POCD_MT000040ReferenceRange[] referenceRange;
        [XmlAttribute]
        public string classCode;
        /// <summary>
        /// moodCode, an enum, is always written; classCode, a string, only when not null.
        /// </summary>
        [XmlAttribute]
        public x_ActMoodDocumentObservation moodCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040ReferenceRange
    {
        /// <summary>
        /// A reference range carries only text, through observationRange.
        /// </summary>
        public POCD_MT000040ObservationRange observationRange;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040ObservationRange
    {
        public ED text;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Organizer
    {
        [XmlElement("templateId")]
        public II[] templateId;
        [XmlElement("id")]
        public II[] id;
        public CD code;
        public CS statusCode;
        public IVL_TS effectiveTime;
        /// <summary>
        /// Each component wraps one observation through Component4.
        /// </summary>
        [XmlElement("component")]
        public POCD_MT000040Component4[] component;
        /// <summary>
        /// Here classCode is the enum and moodCode the string, the reverse of Encounter.
        /// </summary>
        [XmlAttribute]
        public x_ActClassDocumentEntryOrganizer classCode;
        [XmlAttribute]
        public string moodCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Component4
    {
        /// <summary>
        /// Only observation is declared for an organizer component.
        /// </summary>
        [XmlElement("observation", typeof(POCD_MT000040Observation))]
        public object Item;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Performer2
    {
        public POCD_MT000040AssignedEntity assignedEntity;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Participant2
    {
        public POCD_MT000040ParticipantRole participantRole;
        [XmlAttribute]
        public string typeCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040ParticipantRole
    {
        /// <summary>
        /// Only playingEntity is declared, so Item must be null or a POCD_MT000040PlayingEntity.
        /// </summary>
        [XmlElement("playingEntity", typeof(POCD_MT000040PlayingEntity))]
        public object Item;
        [XmlAttribute]
        public string classCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040PlayingEntity
    {
        public CE code;
        [XmlAttribute]
        public string classCode;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040SubstanceAdministration
    {
        [XmlElement("templateId")]
        public II[] templateId;
        [XmlElement("id")]
        public II[] id;
        public CD code;
        public ED text;
        public CS statusCode;
        /// <summary>
        /// effectiveTime is an array here, so a substance administration may write several
        /// effectiveTime elements in a row.
        /// </summary>
        [XmlElement("effectiveTime")]
        public SXCM_TS[] effectiveTime;
        public IVL_INT repeatNumber;
        public CE routeCode;
        [XmlElement("approachSiteCode")]
        public CD[] approachSiteCode;
        /// <summary>
        /// Dose and rate are intervals of physical quantities; maxDoseQuantity is a ratio of two.
        /// </summary>
        public IVL_PQ doseQuantity;
        public IVL_PQ rateQuantity;
        public RTO_PQ_PQ maxDoseQuantity;
        public CE administrationUnitCode;
        public POCD_MT000040Consumable consumable;
        [XmlElement("performer")]
        public POCD_MT000040Performer2[] performer;
        [XmlAttribute]
        public string classCode;
        [XmlAttribute]
        public x_DocumentSubstanceMood moodCode;
        /// <summary>
        /// negationInd follows the same Specified pattern: negationIndSpecified starts false, so no
        /// negationInd attribute is written unless a caller sets both.
        /// </summary>
        [XmlAttribute]
        public bool negationInd;
        [XmlIgnore]
        public bool negationIndSpecified;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Consumable
    {
        public POCD_MT000040ManufacturedProduct manufacturedProduct;
        [XmlAttribute]
        public string typeCode;

        /// <summary>
        /// Every consumable starts with typeCode CSM.
        /// </summary>
        public POCD_MT000040Consumable()
        {
            typeCode = "CSM";
        }
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040ManufacturedProduct
    {
        [XmlElement("templateId")]
        public II[] templateId;
        [XmlElement("id")]
        public II[] id;
        /// <summary>
        /// Only manufacturedMaterial is declared, so Item must be null or a POCD_MT000040Material.
        /// </summary>
        [XmlElement("manufacturedMaterial", typeof(POCD_MT000040Material))]
        public object Item;
        public POCD_MT000040Organization manufacturerOrganization;
        /// <summary>
        /// This enum classCode is written only while classCodeSpecified is true.
        /// </summary>
        [XmlAttribute]
        public RoleClassManufacturedProduct classCode;
        [XmlIgnore]
        public bool classCodeSpecified;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class POCD_MT000040Material
    {
        public CE code;
        /// <summary>
        /// A single lot number, written after code.
        /// </summary>
        public ST lotNumberText;
        [XmlAttribute]
        public string classCode;
    }
}
