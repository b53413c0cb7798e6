/*
 * Models an outgoing lab order as a tree of plain property classes, each leaf tagged with its HL7
 * v2 position. OutgoingORMMessage, which derives from HL7Message, holds one object or one list per
 * segment group. Every leaf property carries an HL7Data attribute with a segment id, a field
 * number and a component index. Some leaves also carry an HL7Format attribute holding either a
 * date pattern or literal values such as "ORM", "P", "2.3", "NW" or "Y". CommonOrderInfo nests an
 * OrderDetailInfo, so each ORC entry carries its own OBR detail. The classes contain no logic,
 * only data and attribute metadata.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.LabsLabCorp
{
    /// <summary>
    /// Root of the order message. Each property here has only a parameterless HL7Data, while the
    /// segment positions sit on the members of each property's type. A single-object property holds
    /// one segment group. A List property (Insurance, Diagnosis, CommonOrder, AOEs, Specimens,
    /// NotesComments) can hold several entries of the same group. All of these are auto-properties
    /// of reference type, so any group that is never assigned stays null, including the lists,
    /// which are not created empty.
    /// </summary>
    public class OutgoingORMMessage : HL7Message
	{
        /// <summary>
        /// MSH group. HeaderInfo pins the message type, processing id and version through literal
        /// values in its HL7Format attributes, so the caller mainly supplies the applications, the
        /// facilities, the timestamp and the control id.
        /// </summary>
        [HL7Data]
        public HeaderInfo Header { get; set; }

        /// <summary>
        /// PID group for the patient; its date of birth is a DateTime, so it is never null and
        /// defaults to DateTime.MinValue when not set.
        /// </summary>
        [HL7Data]
        public PatientInfo Patient { get; set; }

        /// <summary>
        /// NK1 group. The property shares its name with its type NextOfKin, which C# allows; inside
        /// this class the name refers to the property.
        /// </summary>
        [HL7Data]
        public NextOfKin NextOfKin { get; set; }
        
        /// <summary>
        /// PV1 group. Only PV1-1 and PV1-2 are modelled, and the patient class carries the literal
        /// "O".
        /// </summary>
        [HL7Data]
        public PatientVisit PatientVisit { get; set; }

        /// <summary>
        /// Courtesy-copy group typed CourtesyCopyZCC. Segment ids that start with Z are
        /// site-defined under HL7 v2 rather than part of the base standard.
        /// </summary>
        [HL7Data]
        public CourtesyCopyZCC CC { get; set; }

        /// <summary>
        /// IN1 groups. A list lets several insurers be sent; each InsuranceInfo carries its own
        /// IN1-1 SetID, which the caller must fill because nothing in these classes numbers the
        /// entries.
        /// </summary>
        [HL7Data]
        public List<InsuranceInfo> Insurance { get; set; }

        /// <summary>
        /// GT1 group for the guarantor; held as a single object, so only one guarantor fits in this
        /// model.
        /// </summary>
        [HL7Data]
        public GuarantorInfo Guarantor { get; set; }

        /// <summary>
        /// DG1 groups; each DiagnosisInfo holds one code with its own SetID, and the list allows
        /// several diagnoses per message.
        /// </summary>
        [HL7Data]
        public List<DiagnosisInfo> Diagnosis { get; set; }
        
        /// <summary>
        /// Clinical-information group typed ClinicalInfoZCI, another site-defined Z segment.
        /// </summary>
        [HL7Data]
        public ClinicalInfoZCI Clinical { get; set; }

        /// <summary>
        /// ORC groups. Each CommonOrderInfo nests its own OrderDetailInfo, so every ordered test
        /// pairs one ORC with one OBR.
        /// </summary>
        [HL7Data]
        public List<CommonOrderInfo> CommonOrder { get; set; }

        /// <summary>
        /// List of AOEZAP entries; being a list, it allows any number of these Z-segment entries
        /// per message.
        /// </summary>
        [HL7Data]
        public List<AOEZAP> AOEs { get; set; }

        /// <summary>
        /// Single BloodLeadZBL group, a site-defined Z segment held as one object.
        /// </summary>
        [HL7Data]
        public  BloodLeadZBL BloodLead { get; set; }

        /// <summary>
        /// Single CytologyZCY group, a site-defined Z segment held as one object.
        /// </summary>
        [HL7Data]
        public CytologyZCY Cytology { get; set; }

        /// <summary>
        /// Single MaternalSerumZSA group, a site-defined Z segment held as one object.
        /// </summary>
        [HL7Data]
        public MaternalSerumZSA Maternal { get; set; }

        /// <summary>
        /// List of Specimen entries, allowing several specimens in one message.
        /// </summary>
        [HL7Data]
        public List<Specimen> Specimens { get; set; }

        /// <summary>
        /// NTE groups built from NotesCommentsInfo, the same type ObservationResult uses for its
        /// notes. Its NTE-2 source is fixed to "P".
        /// </summary>
        [HL7Data]
        public List<NotesCommentsInfo> NotesComments { get; set; }

        /// <summary>
        /// Single Medication group held as one object.
        /// </summary>
        [HL7Data]
        public Medication Medication { get; set; }
    }

    /// <summary>
    /// MSH fields 3 through 12. Under HL7 v2, the literals in the third HL7Format slot mean message
    /// type "ORM" in MSH-9, processing id "P" (production) in MSH-11 and version "2.3" in MSH-12.
    /// The Timestamp pattern yyyyMMddHHmm produces 12 digits: four for the year, then two each for
    /// month, day, 24-hour hour and minute, with seconds dropped. Timestamp is a DateTime, so
    /// leaving it unset yields DateTime.MinValue rather than an empty field.
    /// </summary>
    public class HeaderInfo
    {
        /// <summary>
        /// MSH - 3
        /// </summary>        
        [HL7Format(null, null, "SOLNETIA", null)]
        [HL7Data("MSH", 3, 0)]
        public string SendingApplicationNamespaceId { get; set; }
        
        /// <summary>
        /// MSH - 4
        /// </summary>         
        [HL7Data("MSH", 4, 0)]         
        public string SendingFacilityName { get; set; }
        
        /// <summary>
        /// MSH - 5
        /// </summary>         
        [HL7Data("MSH", 5, 0)]         
        public string RecevingApplication { get; set; }
        
        /// <summary>
        /// MSH - 6: LABS
        /// </summary> 
        [HL7Data("MSH", 6, 0)]         
        public string RecevingFacility { get; set; }
        
        /// <summary>
        /// MSH - 7
        /// </summary> 
        [HL7Data("MSH", 7, 0)]
        [HL7Format("yyyyMMddHHmm")]        
        public DateTime Timestamp { get; set; }
        
        /// <summary>
        ///  MSH - 9: ORM^O01^ORM_O01 
        /// </summary>
        [HL7Format(null, null, "ORM", null)]
        [HL7Data("MSH", 9, 0)]
        public string MessageType { get; set; }
        
        /// <summary>
        ///  MSH - 10
        /// </summary> 
        [HL7Data("MSH", 10, 0)]
        public string MessageControl { get; set; }
        
        /// <summary>
        /// MSH - 11 
        /// </summary>
        [HL7Format(null, null, "P", null)]
        [HL7Data("MSH", 11, 0)]
        public string ProcessingId { get; set; }
        
        /// <summary>
        /// MSH - 12: 2.3
        /// </summary>
        [HL7Format(null, null, "2.3", null)]
        [HL7Data("MSH", 12, 0)]         
        public string VersionId { get; set; }
    }

    /// <summary>
    /// PID segment. PID-1 carries the literal "1" because one patient is sent per message.
    /// DateOfBirth uses yyyyMMdd, giving eight digits with no time part. PID-5 and PID-11 split the
    /// name and the address into numbered components 1 to 5. Every property from PID-13.1 onward
    /// has "Y" in HL7Format's fourth slot, and none before PID-13.1 has it. The PID-18 components 4
    /// to 7 (BillType, ABNFlag, SpecimenStatus, Fasting) are separate values within the one
    /// account-number field.
    /// </summary>
    public class PatientInfo
    {
        /// <summary>
        /// PID - 1
        /// </summary>
        [HL7Format(null, null, "1", null)]
        [HL7Data("PID", 1, 0)]
        public string SetId { get; set; }
        
        /// <summary>
        /// PID - 2 : External Id
        /// </summary>
        [HL7Data("PID",2,0)]
        public string ExternalId { get; set; }
        
        /// <summary>
        /// PID -3
        /// </summary>
        [HL7Data("PID", 3, 0)]
        public string InternalId { get; set; }
        
        /// <summary>
        ///  PID - 4
        /// </summary>
        [HL7Data("PID", 4, 0)]
        public string PatientId { get; set; }
        
        /// <summary>
        /// Last Name - 5.1
        /// </summary>
        [HL7Data("PID", 5, 1)]
        public string LastName { get; set; }
        
        /// <summary>
        /// First Name - 5.2
        /// </summary>
        [HL7Data("PID", 5, 2)]
        public string FirstName { get; set; }
        
        /// <summary>
        /// Middle name - 5.3
        /// </summary>
        [HL7Data("PID", 5, 3)]
        public string MiddleName { get; set; }
        
        /// <summary>
        ///  PID - 7
        /// </summary>
        [HL7Format("yyyyMMdd")]
        [HL7Data("PID", 7, 0)]
        public DateTime DateOfBirth { get; set; }
        
        /// <summary>
        /// PID - 8
        /// </summary>
        [HL7Data("PID", 8, 0)]
        public string Sex { get; set; }
       
        /// <summary>
        /// PID - 10:
        /// </summary>
        [HL7Data("PID", 10, 0)]
        public string Race { get; set; }
        
        /// <summary>
        /// address 11.1
        /// </summary>
        [HL7Data("PID", 11, 1)]
        public string AddressLine1 { get; set; }
        
        /// <summary>
        /// address 11.2
        /// </summary>
        [HL7Data("PID", 11, 2)]
        public string AddressLine2 { get; set; }
        
        /// <summary>
        /// PID 11.3
        /// </summary>
        [HL7Data("PID", 11, 3)]
        public string City { get; set; }
       
        /// <summary>
        /// PID 11.4
        /// </summary>
        [HL7Data("PID", 11, 4)]
        public string State { get; set; }
        
        /// <summary>
        /// 11.5
        /// </summary>
        [HL7Data("PID", 11, 5)]
        public string Zip { get; set; }
       
        /// <summary>
        /// PID - 13.1
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 13, 1)]
        public string Phone { get; set; }
        
        /// <summary>
        /// PID - 13.2
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 13, 2)]
        public string UseCode { get; set; }
        
        /// <summary>
        /// PID 13.3
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 13, 3)]
        public string PhoneType { get; set; }
        
        /// <summary>
        /// PID 13.4
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 13, 4)]
        public string Email { get; set; }
        
        /// <summary>
        /// PID 18.1
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 18, 1)]
        public string AccountNumber { get; set; }
        
        /// <summary>
        /// PID18.4 - 18.7
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 18, 4)]
        public string BillType { get; set; }
       
        /// <summary>
        /// PID 18.5
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 18, 5)]
        public string ABNFlag { get; set; }

        /// <summary>
        /// PID18.6
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 18, 6)]
        public string SpecimenStatus { get; set; }
        
        /// <summary>
        /// PID18.7
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 18, 7)]
        public string Fasting { get; set; }

        /// <summary>
        /// PID 19
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 19, 0)]
        public string Unused_19 { get; set; }
        
        /// <summary>
        /// PID 20
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 20, 0)]
        public string Unused_20 { get; set; }
        
        /// <summary>
        /// PID 21
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 21, 0)]
        public string Unsued_21 { get; set; }
        
        /// <summary>
        /// ETHNIC GROUP 22
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("PID", 22, 0)]
        public string Ethnicity { get; set; }
    }

    /// <summary>
    /// NK1 segment. The name uses NK1-2 components 1 and 2 for the caller's values, while
    /// components 3 to 5 are the Unused_ properties marked "Y" in HL7Format's fourth slot. The
    /// address fills NK1-4 components 1 to 5, and the phone takes the whole of NK1-5.
    /// </summary>
    public class NextOfKin {
        /// <summary>
        /// NK1 - 1
        /// </summary>        
        [HL7Data("NK1", 1, 0)]
        public string SetId { get; set; }
        
        /// <summary>
        /// NK1 - 2.1 Last Name
        /// </summary>
        [HL7Data("NK1", 2, 1)]
        public string LastName { get; set; }
        
        /// <summary>
        /// NK 1-2.2
        /// </summary>
        [HL7Data("NK1", 2, 2)]
        public string FirstName { get; set; }
        
        /// <summary>
        /// NK1-2.3 
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("NK1", 2, 3)]
        public string Unused_2_3 { get; set; }
        
        /// <summary>
        ///  NK1-2.4
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("NK1", 2, 4)]
        public string Unused_2_4 { get; set; }
        
        /// <summary>
        /// NK1-2.5
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("NK1", 2, 5)]
        public string Unused_2_5 { get; set; }
        
        /// <summary>
        /// NK1 - 3 Relationship
        /// </summary>
        [HL7Data("NK1", 3, 0)]
        public string Relationship { get; set; }
        
        /// <summary>
        /// NK1 - 4.1
        /// </summary>
        [HL7Data("NK1", 4, 1)]
        public string AddressLine1 { get; set; }
        
        /// <summary>
        /// NK1-4.2
        /// </summary>
        [HL7Data("NK1", 4, 2)]
        public string AddressLine2 { get; set; }
        
        /// <summary>
        /// NK1 - 4.3
        /// </summary>
        [HL7Data("NK1", 4, 3)]
        public string City { get; set; }
        
        /// <summary>
        /// NK1 - 4.4
        /// </summary>
        [HL7Data("NK1", 4, 4)]
        public string State { get; set; }
        
        /// <summary>
        /// NK1-4.5
        /// </summary>
        [HL7Data("NK1", 4, 5)]
        public string Zip { get; set; }
        
        /// <summary>
        /// NK1 - 5
        /// </summary>
        [HL7Data("NK1", 5, 0)]
        public string Phone { get; set; }
    }

    /// <summary>
    /// PV1 segment. PatientClass carries the literal "O", which HL7 v2 defines as outpatient. SetId
    /// has no literal, so the caller supplies it.
    /// </summary>
    public class PatientVisit
    {
        /// <summary>
        /// PV1-1: Required by HL7 spec
        /// </summary>
        [HL7Data("PV1", 1, 0)]
        public string SetId { get; set; }
        
        /// <summary>
        /// PV1-2. Patient Class
        /// </summary>
        [HL7Data("PV1", 2, 0)]
        [HL7Format(null, null, "O", null)]
        public string PatientClass { get; set; }
    }

    /// <summary>
    /// ORC segment, one for each ordered test. ORC-1 carries the literal "NW", the HL7 v2 code for
    /// a new order. ORC-2 and ORC-3 split placer and filler numbers into components, with component
    /// 2 of each marked "Y". Fields 4 to 11 are plain Unused_ string properties without HL7Format,
    /// whereas fields 13 to 16.3 carry "Y". ORC-12 holds the ordering provider in components 1 to
    /// 4; components 5 to 7 are marked "Y" and component 8 carries the literal "N".
    /// </summary>
    public class CommonOrderInfo
    {
        /// <summary>
        /// ORC - 1
        /// </summary>
        [HL7Format(null, null, "NW", null)]
        [HL7Data("ORC",1, 0)]
        public string OrderControl { get; set; }

        /// <summary>
        /// ORC - 2.1
        /// </summary>
        [HL7Data("ORC", 2, 1)]
        public string OrderNumber { get; set; }
       
        /// <summary>
        /// ORC - 2.2
        /// </summary>
        [HL7Data("ORC", 2, 2)]
        [HL7Format(null, null, null, "Y")]
        public string Unused_2_2 { get; set; }
       
        /// <summary>
        /// ORC - 3.1
        /// </summary>
        [HL7Data("ORC", 3, 1)]
        public string FillerNumber { get; set; }
        
        /// <summary>
        /// ORC - 3.2
        /// </summary>
        [HL7Data("ORC", 3, 2)]
        [HL7Format(null, null, null, "Y")]
        public string Owner { get; set; } 

        /// <summary>
        /// ORC - 4
        /// </summary>
        [HL7Data("ORC", 4, 0)]
        public string Unused_4 { get; set; } 

        /// <summary>
        /// ORC - 5
        /// </summary>
        [HL7Data("ORC", 5, 0)]
        public string Unused_5 { get; set; } 

        /// <summary>
        /// ORC - 6
        /// </summary>
        [HL7Data("ORC", 6, 0)]
        public string Unused_6 { get; set; } 

        /// <summary>
        /// ORC -7
        /// </summary>
        [HL7Data("ORC", 7, 0)]
        public string Unused_7 { get; set; } 

        /// <summary>
        /// ORC - 8
        /// </summary>
        [HL7Data("ORC", 8, 0)]
        public string Unused_8 { get; set; } 

        /// <summary>
        /// ORC -9
        /// </summary>
        [HL7Data("ORC", 9, 0)]
        public string Unused_9 { get; set; } 

        /// <summary>
        /// ORC - 10
        /// </summary>
        [HL7Data("ORC", 10, 0)]
        public string Unused_10 { get; set; }

        /// <summary>
        /// ORC - 11
        /// </summary>
        [HL7Data("ORC", 11, 0)]
        public string Unused_11 { get; set; } 

        /// <summary>
        /// ORC - 12.1
        /// </summary>
        [HL7Data("ORC", 12, 1)]
        public string ProviderID { get; set; }

        /// <summary>
        /// ORC - 12.2
        /// </summary>
        [HL7Data("ORC", 12, 2)]
        public string LastName { get; set; }

        /// <summary>
        /// ORC - 12.3
        /// </summary>
        [HL7Data("ORC", 12, 3)]
        public string FirstName { get; set; }

        /// <summary>
        /// ORC - 12.4
        /// </summary>
        [HL7Data("ORC", 12, 4)]
        public string MiddleName { get; set; }

        /// <summary>
        /// ORC - 12.5
        /// </summary>
        [HL7Data("ORC", 12, 5)]
        [HL7Format(null, null, null, "Y")]
        public string Unused_12_5 { get; set; }

        /// <summary>
        /// ORC - 12.6
        /// </summary>
        [HL7Data("ORC", 12, 6)]
        [HL7Format(null, null, null, "Y")]
        public string Unused_12_6 { get; set; }

        /// <summary>
        /// ORC - 12.7
        /// </summary>
        [HL7Data("ORC", 12, 7)]
        [HL7Format(null, null, null, "Y")]
        public string Unused_12_7 { get; set; }

        /// <summary>
        /// ORC - 12.8
        /// </summary>
        [HL7Data("ORC", 12, 8)]
        [HL7Format(null, null, "N", null)]
        public string SourceTable { get; set; }

        /// <summary>
        /// ORC-13
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("ORC", 13, 0)]
        public string Unused_13 { get; set; }

        /// <summary>
        /// ORC - 14
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("ORC", 14, 0)]
        public string Unused_14 { get; set; }

        /// <summary>
        /// ORC-15
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("ORC", 15, 0)]
        public string Unused_15 { get; set; }

        /// <summary>
        /// ORC -16.1
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("ORC", 16, 1)]
        public string Unused_16_1 { get; set; }

        /// <summary>
        /// ORC-16.2
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("ORC", 16, 2)]
        public string Unused_16_2 { get; set; }

        /// <summary>
        /// ORC-16.3
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("ORC", 16, 3)]
        public string Unused_16_3 { get; set; }

       /// <summary>
       /// The nested OrderDetailInfo ties this ORC to its OBR. Because it sits inside each
       /// CommonOrderInfo rather than on the root, every order entry in the root's CommonOrder list
       /// brings its own test detail.
       /// </summary>
       [HL7Data]
       public OrderDetailInfo OrderDetailInfo { get; set; }
    }

    /// <summary>
    /// OBR segment with the detail for one ordered test. OBR-4.3 carries the literal "L", which
    /// marks a local coding system in HL7 v2, so TestCode is a lab-local code rather than a
    /// standard one. CollectionDate (OBR-7) and ReceivedDate (OBR-14) are DateTime values formatted
    /// as 12 digits by yyyyMMddHHmm, while ResultDateTime (OBR-22) is a plain string with no
    /// pattern. OBR-16 repeats the ordering-provider layout of ORC-12, including the literal "N" in
    /// component 8. OBR-11 also carries "N", and OBR-20.1 lacks the "Y" that 20.2 and 20.3 have.
    /// </summary>
    public class OrderDetailInfo
    {
        /// <summary>
        /// OBR - 1
        /// </summary>
        [HL7Data("OBR", 1, 0)]
        public string SetID { get; set; }
        
        /// <summary>
        /// OBR - 2
        /// </summary>
        [HL7Data("OBR", 2, 0)]
        public string OrderNumber { get; set; }

        /// <summary>
        /// OBR - 2.2
        /// </summary>
        [HL7Data("OBR", 2, 2)]
        [HL7Format(null, null, null, "Y")]
        public string Unused_2_2 { get; set; }

        /// <summary>
        /// OBR - 3.1
        /// </summary>
        [HL7Data("OBR", 3, 1)]
        public string FillerNumber { get; set; }
        
        /// <summary>
        /// OBR - 3.2
        /// </summary>
        [HL7Data("OBR", 3, 2)]
        [HL7Format(null, null, null, "Y")]
        public string Owner { get; set; }
        
        /// <summary>
        /// OBR - 4.1
        /// </summary>
        [HL7Data("OBR", 4, 1)]
        public string TestCode { get; set; }

        /// <summary>
        /// OBR - 4.2
        /// </summary>
        [HL7Data("OBR", 4, 2)]
        public string TestCodeName { get; set; }
        
        /// <summary>
        /// OBR - 4.3
        /// </summary>
        [HL7Data("OBR", 4, 3)]
        [HL7Format(null, null, "L", null)]
        public string CodingSystem { get; set; }
        
        /// <summary>
        /// OBR - 7
        /// </summary>
        [HL7Data("OBR", 7, 0)]
        [HL7Format("yyyyMMddHHmm")]
        public DateTime CollectionDate { get; set; }

        /// <summary>
        /// OBR - 9.1
        /// </summary>
        [HL7Data("OBR", 9, 1)]
        public string Volume { get; set; }
        
        /// <summary>
        /// OBR - 9.2
        /// </summary>
        [HL7Data("OBR", 9, 2)]
        [HL7Format(null, null, null, "Y")]
        public string UOM { get; set; }
        
        /// <summary>
        /// OBR - 11
        /// </summary>
        [HL7Data("OBR", 11, 0)]
        [HL7Format(null, null, "N", null)]
        public string SpecimanActionCode { get; set; }

        /// <summary>
        ///  OBR - 13.1
        /// </summary>
        [HL7Data("OBR", 13, 1)]
        public string ClinicalInformation { get; set; }
     
        /// <summary>
        /// OBR - 13.2
        /// </summary>
        [HL7Data("OBR", 13, 2)]
        [HL7Format(null, null, null, "Y")]
        public string Unused_13_2 { get; set; }
        
        /// <summary>
        /// OBR - 14
        /// </summary>
        [HL7Data("OBR", 14, 0)]
        [HL7Format("yyyyMMddHHmm")]
        public DateTime ReceivedDate { get; set; }
        
        /// <summary>
        /// OBR - 15
        /// </summary>
        [HL7Data("OBR", 15, 0)]
        public string SpecimenSource { get; set; }
        
        /// <summary>
        /// OBR - 16.1
        /// </summary>
        [HL7Data("OBR", 16, 1)]
        public string ProviderID { get; set; }

        /// <summary>
        /// OBR - 16.2
        /// </summary>
        [HL7Data("OBR", 16, 2)]
        public string LastName { get; set; }

        /// <summary>
        /// OBR - 16.3
        /// </summary>
        [HL7Data("OBR", 16, 3)]
        public string FirstName { get; set; }

        /// <summary>
        /// OBR - 16.4
        /// </summary>
        [HL7Data("OBR", 16, 4)]
        [HL7Format(null, null, null, "Y")]
        public string Unused_16_4 { get; set; }

        /// <summary>
        /// OBR - 16.5
        /// </summary>
        [HL7Data("OBR", 16, 5)]
        [HL7Format(null, null, null, "Y")]
        public string Unused_16_5 { get; set; }

        /// <summary>
        /// OBR - 16.6
        /// </summary>
        [HL7Data("OBR", 16, 6)]
        [HL7Format(null, null, null, "Y")]
        public string Unused_16_6 { get; set; }
        
        /// <summary>
        /// OBR - 16.7
        /// </summary>
        [HL7Data("OBR", 16, 7)]
        [HL7Format(null, null, null, "Y")]
        public string Unused_16_7 { get; set; }

        /// <summary>
        /// OBR - 16.8
        /// </summary>
        [HL7Data("OBR", 16, 8)]
        [HL7Format(null, null, "N", null)]
        public string SourceTable { get; set; }

        
        /// <summary>
         ///  OBR 18   00100722061
        /// </summary>
        [HL7Data("OBR", 18, 0)]
        public string AltOrderNumber { get; set; }
        
        /// <summary>
        /// OBR 20.1
        /// </summary>
        [HL7Data("OBR", 20, 1)]        
        public string Unsued_20_1 { get; set; }
        
        /// <summary>
        /// OBR 20.2
        /// </summary>
        [HL7Data("OBR", 20, 2)]
        [HL7Format(null, null, null, "Y")] 
        public string Unsued_20_2 { get; set; }
        
        /// <summary>
        ///  OBR 20.3
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("OBR", 20, 3)]         
        public string Unsued_20_3 { get; set; }       
        
        /// <summary>
        /// OBR22: result date ime
        /// </summary>
        [HL7Data("OBR", 22, 0)]         
        public string ResultDateTime { get; set; }
                
        /// <summary>
        /// OBR 26.1
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("OBR", 26, 1)]        
        public string Unsued_26_1 { get; set; }

        /// <summary>
        /// OBR 26.2
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("OBR", 26, 2)]        
        public string Unsued_26_2 { get; set; }

        /// <summary>
        /// OBR 27
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("OBR", 27, 0)]         
        public string Priority { get; set; }

        /// <summary>
        /// OBR - 28
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("OBR", 28, 0)]
        public string Unused_28 { get; set; }

        /// <summary>
        /// OBR - 29
        /// </summary>
        [HL7Format(null, null, null, "Y")]
        [HL7Data("OBR", 29, 0)]
        public string Unused_29 { get; set; }
    }

    /// <summary>
    /// IN1 segment, one for each insurer in the root's list. The company address sits in IN1-5 and
    /// the insured person's address in IN1-19, each split into components 1 to 5. IN1-31 carries
    /// the literal "N" in HL7Format's third slot. Only the fields shown are mapped.
    /// </summary>
    public class InsuranceInfo
    {
        /// <summary>
        /// IN1-1 set id. With several InsuranceInfo entries, each needs its own value so the
        /// receiver can tell the repeated IN1 segments apart.
        /// </summary>
        [HL7Data("IN1", 1, 0)]
        public string SetID { get; set; }

        /// <summary>
        /// IN1 - 3.1
        /// </summary>
        [HL7Data("IN1", 3, 1)]
        public string CompanyCode { get; set; }

        /// <summary>
        /// IN1 - 3.2
        /// </summary>
        [HL7Data("IN1", 3, 2)]
        public string CompanyID { get; set; }
        
        /// <summary>
        /// IN1 - 4
        /// </summary>
        [HL7Data("IN1", 4, 0)]
        public string CompanyName { get; set; }
        
        /// <summary>
        /// IN1 - 5.1
        /// </summary>
        [HL7Data("IN1", 5, 1)]
        public string AddressLine1 { get; set; }
        
        /// <summary>
        /// IN1 - 5.2
        /// </summary>
        [HL7Data("IN1", 5, 2)]
        public string AddressLine2 { get; set; }
        
        /// <summary>
        /// IN1 -5.3
        /// </summary>
        [HL7Data("IN1", 5, 3)]
        public string City { get; set; }
        
        /// <summary>
        /// IN1 5.4
        /// </summary>
        [HL7Data("IN1", 5, 4)]
        public string State { get; set; }
        
        /// <summary>
        /// IN1 5.5
        /// </summary>
        [HL7Data("IN1", 5, 5)]
        public string Zip { get; set; }
        
        /// <summary>
        /// IN1 - 8
        /// </summary>
        [HL7Data("IN1", 8, 0)]
        public string Group { get; set; }
        
        /// <summary>
        /// IN1 - 11
        /// </summary>
        [HL7Data("IN1", 11, 0)]
        public string EmployerName { get; set; }
        
        /// <summary>
        /// IN1 - 15
        /// </summary>
        [HL7Data("IN1", 15, 0)]
        public string PlanType { get; set; }
        
        /// <summary>
        /// IN1 - 16.1
        /// </summary>
        [HL7Data("IN1", 16, 1)]
        public string LastName { get; set; }

        /// <summary>
        /// IN1 - 16.2
        /// </summary>
        [HL7Data("IN1", 16, 2)]
        public string FirstName { get; set; }
        
        /// <summary>
        /// IN1 - 16.3
        /// </summary>
        [HL7Data("IN1", 16, 3)]
        public string MiddleName { get; set; }
        
        /// <summary>
        /// IN1 - 17
        /// </summary>
        [HL7Data("IN1", 17, 0)]
        public string InsuredRelationship { get; set; }
        
        /// <summary>
        /// IN1 - 19.1
        /// </summary>
        [HL7Data("IN1", 19, 1)]
        public string InsuredAddress { get; set; }
        
        /// <summary>
        /// IN1 - 19.2
        /// </summary>
        [HL7Data("IN1", 19, 2)]
        public string InsuredAddress2 { get; set; }
        
        /// <summary>
        /// IN1 - 19.3
        /// </summary>
        [HL7Data("IN1", 19, 3)]
        public string InsuredCity { get; set; }
        
        /// <summary>
        /// IN1 - 19.4
        /// </summary>
        [HL7Data("IN1", 19, 4)]
        public string InsuredState { get; set; }
        
        /// <summary>
        /// IN1 - 19.5
        /// </summary>
        [HL7Data("IN1", 19, 5)]
        public string InsuredZip { get; set; }
        
        /// <summary>
        /// IN1 - 31
        /// </summary>
        [HL7Format(null, null, "N", null)]
        [HL7Data("IN1", 31, 0)]
        public string WorkersCompFlag { get; set; }
        
        /// <summary>
        /// IN1 - 36
        /// </summary>
        [HL7Data("IN1", 36, 0)]
        public string PolicyNumber { get; set; }
    }

    /// <summary>
    /// GT1 segment for the guarantor. The name uses GT1-3 components 1 to 3, even though its
    /// summary reads GT1 3, and the address uses GT1-5 components 1 to 5. None of its properties
    /// carries HL7Format, so each value appears exactly as the caller sets it.
    /// </summary>
    public class GuarantorInfo
    {
        /// <summary>
        /// GT1 - 1
        /// </summary>
        [HL7Data("GT1", 1, 0)]
        public string SetID { get; set; }
        
        /// <summary>
        /// GT1 3
        /// </summary>
        [HL7Data("GT1", 3, 1)]
        public string LastName { get; set; }
        
        /// <summary>
        /// GT1 3.2
        /// </summary>
        [HL7Data("GT1", 3, 2)]
        public string FirstName { get; set; }
        
        /// <summary>
        /// GT1 3.3
        /// </summary>
        [HL7Data("GT1", 3, 3)]
        public string MiddleName { get; set; }
        
        /// <summary>
        /// GT1 - 5.1
        /// </summary>
        [HL7Data("GT1", 5, 1)]
        public string AddressLine1 { get; set; }
        
        /// <summary>
        /// GT1 - 5.2
        /// </summary>
        [HL7Data("GT1", 5, 2)]
        public string AddressLine2 { get; set; }
        
        /// <summary>
        /// GT1 - 5.3
        /// </summary>
        [HL7Data("GT1", 5, 3)]
        public string City { get; set; }
        
        /// <summary>
        /// GTI - 5.4
        /// </summary>
        [HL7Data("GT1", 5, 4)]
        public string State { get; set; }
        
        /// <summary>
        /// GT1 - 5.5
        /// </summary>
        [HL7Data("GT1", 5, 5)]
        public string Zip { get; set; }
        
        /// <summary>
        /// GT1 - 6
        /// </summary>
        [HL7Data("GT1", 6, 0)]
        public string Phone { get; set; }
        
        /// <summary>
        /// GT1 - 11
        /// </summary>
        [HL7Data("GT1", 11, 0)]
        public string Relationship { get; set; }
        
        /// <summary>
        /// GT1 - 16
        /// </summary>
        [HL7Data("GT1", 16, 0)]
        public string EmployerName { get; set; }
    }

    /// <summary>
    /// DG1 segment, one per diagnosis in the root's list. Code, description and coding system sit
    /// in DG1-3 components 1 to 3. Unlike OBR-4.3, the coding system has no literal here, so the
    /// caller must supply it.
    /// </summary>
    public class DiagnosisInfo
    {
        /// <summary>
        /// DG1 - 1
        /// </summary>
        [HL7Data("DG1",1, 0)]
        public string SetID { get; set; }

        /// <summary>
        /// DG1- 3.1
        /// </summary>
        [HL7Data("DG1", 3, 1)]
        public string DiagnosisCode { get; set; }

        /// <summary>
        /// DG1 - 3.2
        /// </summary>
        [HL7Data("DG1", 3, 2)]
        public string DiagnosisDescription { get; set; }
        
        /// <summary>
        /// DG1 - 3.3
        /// </summary>
        [HL7Data("DG1", 3, 3)]
        public string CodingSystem { get; set; }
    }

    /// <summary>
    /// NTE segment shared by outgoing orders and by ObservationResult. NTE-2 carries the literal
    /// "P", which HL7 v2 defines as a comment whose source is the orderer (placer). NoteText takes
    /// the whole of NTE-3, and SetID numbers repeated notes within one list.
    /// </summary>
    public class NotesCommentsInfo
    {
        /// <summary>
        /// NTE - 1
        /// </summary>
        [HL7Data("NTE", 1, 0)]
        public string SetID { get; set; }
        
        /// <summary>
        /// NTE - 2
        /// </summary>
        [HL7Format(null, null, "P", null)]
        [HL7Data("NTE", 2, 0)]
        public string Source { get; set; }
        
        /// <summary>
        /// NTE - 3
        /// </summary>
        [HL7Data("NTE", 3, 0)]
        public string NoteText { get; set; }
    }
	
	/// <summary>
	/// SPM-9 specimen source site modifier, split into an id, a text and a coding system in
	/// components 1 to 3.
	/// </summary>
	public class SPMModifiers
	{
		/// <summary>
        /// SPM - 9.1 Source Site Modifier ID
        /// </summary>
         
        [HL7Data("SPM", 9, 1)]
		public string SourceSiteModiferId { get; set; }

        /// <summary>
        /// SPM - 9.2 Source Site Modifier Text
        /// </summary>
         
         
        [HL7Data("SPM", 9, 2)]
		public string SourceSiteModiferText { get; set; }

        /// <summary>
        /// Coding system for the modifier, carrying the literal "L" in HL7Format's third slot, the
        /// same local coding system literal used on OBR-4.3.
        /// </summary>
        [HL7Format(null, null, "L", null)] 
        [HL7Data("SPM", 9, 3)]
		public string SourceSiteModiferCoding { get; set; }
	}
}
