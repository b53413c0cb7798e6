/*
 * Describes the incoming patient update message, an ADT A08 by the constants on its header, as one
 * root object with nine group properties. Each group is a class whose properties carry HL7Data
 * attributes naming a segment, a field and optionally a component. The groups cover the MSH
 * header, the EVN event, the patient's PID record, the PV1 visit and providers, PD1 primary care,
 * NK1 emergency contact, the GT1 guarantor segment, and two insurance lists built from IN1 and IN2
 * segments. HL7Format attributes add a date pattern such as yyyyMMdd or a constant that the field
 * is paired with. Most leaf values are strings; only Timestamp, the PID DateOfBirth and the IN1
 * EffectiveDate are DateTime, and DeathDateIndicator is bool.
 */
using JaltaLio.HL7;
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.Compass.Incoming
{
    public class PatientMessage : HL7Message
    {
        /// <summary>
        /// Group properties take HL7Data(null) and name no segment; the segment, field and
        /// component positions sit on the group class's own members.
        /// </summary>
        [HL7Data(null)]
        public HeaderInfo Header { set; get; }

        [HL7Data(null)]
        public EventInfo Event { set; get; }

        [HL7Data(null)]
        public PatientInfo Patient { set; get; }

        [HL7Data(null)]
        public ProviderInfo Provider { set; get; }

        [HL7Data(null)]
        public PrimaryCareProviderInfo PrimaryCareProvider { set; get; }

        [HL7Data(null)]
        public PatientEmergencyContactInfo PatientEmergencyContact { set; get; }

        [HL7Data(null)]
        public PatientGeneralInfo PatientGeneral { set; get; }

        /// <summary>
        /// IN1 and IN2 rows are held in two separate lists, and no property in InsuranceInfo1 or
        /// InsuranceInfo2 links an entry in one list to an entry in the other.
        /// </summary>
        [HL7Data(null)]
        public InsurancePatient1 Insurance1 { set; get; }

        [HL7Data(null)]
        public InsurancePatient2 Insurance2 { set; get; }
    }

    /// <summary>
    /// Same MSH layout as the other incoming headers; MSH-1 and MSH-2 are not bound, so the first
    /// mapped field is MSH-3.
    /// </summary>
    public class HeaderInfo
    {

        [HL7Data(Segment.MSH, 3)]
        public string SendingApplication { set; get; }

        [HL7Data(Segment.MSH, 4)]
        public string SendingFacilityName { set; get; }

        [HL7Data(Segment.MSH, 5)]
        public string RecevingApplication { set; get; }

        [HL7Data(Segment.MSH, 6)]
        public string RecevingFacility { set; get; }

        /// <summary>
        /// The pattern names year, month and day only, with no time part.
        /// </summary>
        [HL7Data(Segment.MSH, 7)]
        [HL7Format(Format = "yyyyMMdd")]
        public DateTime Timestamp { set; get; }

        /// <summary>
        /// MSH-9 component 1 is paired with ADT and component 2 with A08; EventInfo pairs EVN-1
        /// with the same A08.
        /// </summary>
        [HL7Data(Segment.MSH, 9, 1)]
        [HL7Format(ConstValue = "ADT")]
        public string MessageType { set; get; }
        [HL7Data(Segment.MSH, 9, 2)]
        [HL7Format(ConstValue = "A08")]
        public string EventType { set; get; }
        [HL7Data(Segment.MSH, 10)]
        public string MessageControl { set; get; }
        /// <summary>
        /// P and 2.6 are the HL7 processing ID and version values tied to MSH-11 and MSH-12.
        /// </summary>
        [HL7Data(Segment.MSH, 11)]
        [HL7Format(ConstValue = "P")]
        public string ProcessingId { set; get; }
        [HL7Data(Segment.MSH, 12)]
        [HL7Format(ConstValue = "2.6")]
        public string VersionId { set; get; }


        /// <summary>
        /// MSH-13 to MSH-15 are not bound; MSH-16 is kept as text.
        /// </summary>
        [HL7Data(Segment.MSH, 16)]
        public string MessageText { get; set; }
    }

    public class EventInfo
    {
        [HL7Data(Segment.EVN, 1)]
        [HL7Format(ConstValue = "A08")]
        public string EventType { set; get; }

        [HL7Data(Segment.EVN, 4)]
        [HL7Format(ConstValue = "01")]
        public string EventReason { set; get; }
    }

    public class PatientInfo
    {
        /// <summary>
        /// The set ID constant 1 is also used for PV1-1 and GT1-1 below.
        /// </summary>
        [HL7Data(Segment.PID, 1)]
        [HL7Format(ConstValue = "1")]
        public string SetId { set; get; }
        /// <summary>
        /// No component index is given for PID-2 and PID-3, unlike the name and address fields that
        /// follow.
        /// </summary>
        [HL7Data(Segment.PID, 2)]
        public string InternalId { set; get; }
        [HL7Data(Segment.PID, 3)]
        public string ExternalId { set; get; }
        /// <summary>
        /// PID-5 is split by component in the order last, first and middle name, with Title at
        /// component 4.
        /// </summary>
        [HL7Data(Segment.PID, 5, 1)]
        public string LastName { set; get; }
        [HL7Data(Segment.PID, 5, 2)]
        public string FirstName { set; get; }
        [HL7Data(Segment.PID, 5, 3)]
        public string MiddleName { set; get; }
        [HL7Data(Segment.PID, 5, 4)]
        public string Title { set; get; }
        /// <summary>
        /// Here the birth date is a DateTime read with yyyyMMdd, while the GT1 DateOfBirth below is
        /// kept as a plain string.
        /// </summary>
        [HL7Data(Segment.PID, 7)]
        [HL7Format(Format = "yyyyMMdd")]
        public DateTime DateOfBirth { set; get; }
        [HL7Data(Segment.PID, 8)]
        public string Sex { set; get; }
        [HL7Data(Segment.PID, 10, 1)]
        public string RaceCode { set; get; }
        [HL7Data(Segment.PID, 10, 2)]
        public string RaceDescription { set; get; }
        /// <summary>
        /// PID-11 components 1 to 7 give address line, apartment, city, state, zip, country and a
        /// type code paired with H.
        /// </summary>
        [HL7Data(Segment.PID, 11, 1)]
        public string Address { set; get; }
        [HL7Data(Segment.PID, 11, 2)]
        public string Apt { set; get; }
        [HL7Data(Segment.PID, 11, 3)]
        public string City { set; get; }
        [HL7Data(Segment.PID, 11, 4)]
        public string State { set; get; }
        [HL7Data(Segment.PID, 11, 5)]
        public string Zip { set; get; }
        [HL7Data(Segment.PID, 11, 6)]
        public string Country { set; get; }
        [HL7Data(Segment.PID, 11, 7)]
        [HL7Format(ConstValue = "H")]
        public string AddressTypeCode { set; get; }
        /// <summary>
        /// PID-13 components 1, 6, 7 and 9 feed HomePhone1 to HomePhone4.
        /// </summary>
        [HL7Data(Segment.PID, 13, 1)]
        public string HomePhone1 { set; get; }
        [HL7Data(Segment.PID, 13, 4)]
        public string Email { set; get; }
        [HL7Data(Segment.PID, 13, 4)]
        public string Cell { set; get; }
        [HL7Data(Segment.PID, 13, 6)]
        public string HomePhone2 { set; get; }
        [HL7Data(Segment.PID, 13, 7)]
        public string HomePhone3 { set; get; }
        [HL7Data(Segment.PID, 13, 9)]
        public string HomePhone4 { set; get; }
        /// <summary>
        /// PID-14 components 1, 6 and 7 feed CellPhone1 to CellPhone3.
        /// </summary>
        [HL7Data(Segment.PID, 14, 1)]
        public string CellPhone1 { set; get; }
        [HL7Data(Segment.PID, 14, 6)]
        public string CellPhone2 { set; get; }
        [HL7Data(Segment.PID, 14, 7)]
        public string CellPhone3 { set; get; }
        /// <summary>
        /// Language, marital status and, further down, ethnic group are each split into a code in
        /// component 1 and a description in component 2.
        /// </summary>
        [HL7Data(Segment.PID, 15, 1)]
        public string LanguageCode { set; get; }
        [HL7Data(Segment.PID, 15, 2)]
        public string LanguageDescription { set; get; }
        [HL7Data(Segment.PID, 16, 1)]
        public string MaritalStatusCode { set; get; }
        [HL7Data(Segment.PID, 16, 2)]
        public string MaritalStatusDescription { set; get; }
        [HL7Data(Segment.PID, 17)]
        public string Religion { set; get; }
        [HL7Data(Segment.PID, 18)]
        public string ChartId { set; get; }
        [HL7Data(Segment.PID, 19)]
        public string SSN { set; get; }
        /// <summary>
        /// PID-20 and PID-21 are not bound, so the next field after the SSN is PID-22.
        /// </summary>
        [HL7Data(Segment.PID, 22, 1)]
        public string EthnicGroupCode { set; get; }
        [HL7Data(Segment.PID, 22, 2)]
        public string EthnicGroupDescription { set; get; }
        /// <summary>
        /// A plain string with no format, unlike DateOfBirth.
        /// </summary>
        [HL7Data(Segment.PID, 29)]
        public string DeathDate { set; get; }
        [HL7Data(Segment.PID, 30)]
        [HL7Format(Format = "Y", ConstValue = false)]
        public bool DeathDateIndicator { set; get; }
    }

    public class ProviderInfo
    {
        /// <summary>
        /// PV1-2 is paired with O, the HL7 outpatient patient class.
        /// </summary>
        [HL7Data(Segment.PV1, 1)]
        [HL7Format(ConstValue = "1")]
        public string SetId { set; get; }
        [HL7Data(Segment.PV1, 2)]
        [HL7Format(ConstValue = "O")]
        public string Code { set; get; }
        /// <summary>
        /// PV1-3 components 1 and 2 give the service facility's external ID and name.
        /// </summary>
        [HL7Data(Segment.PV1, 3, 1)]
        public string ServiceFacilityExternalId { set; get; }
        [HL7Data(Segment.PV1, 3, 2)]
        public string ServiceFacilityName { set; get; }
        /// <summary>
        /// PV1-7 and PV1-8 share one layout: component 1 ID, 2 last, 3 first, 4 middle name and 7
        /// UPIN; components 5 and 6 are not read.
        /// </summary>
        [HL7Data(Segment.PV1, 7, 1)]
        public string ProviderExternalId { set; get; }
        [HL7Data(Segment.PV1, 7, 2)]
        public string ProviderLastName { set; get; }
        [HL7Data(Segment.PV1, 7, 3)]
        public string ProviderFirstName { set; get; }
        [HL7Data(Segment.PV1, 7, 4)]
        public string ProviderMiddleName { set; get; }
        [HL7Data(Segment.PV1, 7, 7)]
        public string ProviderUPIN { set; get; }
        [HL7Data(Segment.PV1, 8, 1)]
        public string ExtReferringProviderId { set; get; }
        [HL7Data(Segment.PV1, 8, 2)]
        public string ReferringProviderLastName { set; get; }
        [HL7Data(Segment.PV1, 8, 3)]
        public string ReferringProviderFirstName { set; get; }
        [HL7Data(Segment.PV1, 8, 4)]
        public string ReferringProviderMiddleName { set; get; }
        [HL7Data(Segment.PV1, 8, 7)]
        public string ReferringProviderUPIN { set; get; }
    }

    public class PrimaryCareProviderInfo
    {
        /// <summary>
        /// Only components 1 and 2 of PD1-4 are bound, to last and first name.
        /// </summary>
        [HL7Data(Segment.PD1, 4, 1)]
        public string PrimaryCareProviderLastName { set; get; }
        [HL7Data(Segment.PD1, 4, 2)]
        public string PrimaryCareProviderFirstName { set; get; }
    }

    public class PatientEmergencyContactInfo
    {
        /// <summary>
        /// NK1-2 gives the name in components 1 to 4; NK1-4 gives the address in components 1 to 5,
        /// with no country.
        /// </summary>
        [HL7Data(Segment.NK1, 2, 1)]
        public string LastName { set; get; }
        [HL7Data(Segment.NK1, 2, 2)]
        public string FirstName { set; get; }
        [HL7Data(Segment.NK1, 2, 3)]
        public string MiddleName { set; get; }
        [HL7Data(Segment.NK1, 2, 4)]
        public string NickName { set; get; }
        [HL7Data(Segment.NK1, 3)]
        public string RelationShip { set; get; }
        [HL7Data(Segment.NK1, 4, 1)]
        public string Address { set; get; }
        [HL7Data(Segment.NK1, 4, 2)]
        public string Apt { set; get; }
        [HL7Data(Segment.NK1, 4, 3)]
        public string City { set; get; }
        [HL7Data(Segment.NK1, 4, 4)]
        public string State { set; get; }
        [HL7Data(Segment.NK1, 4, 5)]
        public string Zip { set; get; }
        /// <summary>
        /// NK1-5 is read whole, while NK1-6 below is split by component into cell phone (1) and
        /// work phone (3).
        /// </summary>
        [HL7Data(Segment.NK1, 5)]
        public string HomePhone { set; get; }
        [HL7Data(Segment.NK1, 6, 1)]
        public string CellPhone { set; get; }
        [HL7Data(Segment.NK1, 6, 3)]
        public string WorkPhone { set; get; }
    }

    /// <summary>
    /// The GT1 group follows the name, address and phone pattern of PID, with employer details in
    /// GT1-16 to GT1-20 and Occupation far out at GT1-49.
    /// </summary>
    public class PatientGeneralInfo
    {
        [HL7Data(Segment.GT1, 1)]
        [HL7Format(ConstValue = "1")]
        public string SetId { set; get; }
        [HL7Data(Segment.GT1, 3, 1)]
        public string LastName { set; get; }
        [HL7Data(Segment.GT1, 3, 2)]
        public string FirstName { set; get; }
        [HL7Data(Segment.GT1, 3, 3)]
        public string MiddleName { set; get; }
        [HL7Data(Segment.GT1, 4)]
        public string NickName { set; get; }
        [HL7Data(Segment.GT1, 5, 1)]
        public string Address { set; get; }
        [HL7Data(Segment.GT1, 5, 2)]
        public string Apt { set; get; }
        [HL7Data(Segment.GT1, 5, 3)]
        public string City { set; get; }
        [HL7Data(Segment.GT1, 5, 4)]
        public string State { set; get; }
        [HL7Data(Segment.GT1, 5, 5)]
        public string Zip { set; get; }
        [HL7Data(Segment.GT1, 5, 6)]
        public string CountryCode { set; get; }
        /// <summary>
        /// GT1-6 components 1, 6 and 7 and GT1-7 components 1, 2, 6 and 7 feed the numbered phone
        /// properties.
        /// </summary>
        [HL7Data(Segment.GT1, 6, 1)]
        public string PatientHomePhone1 { set; get; }
        [HL7Data(Segment.GT1, 6, 6)]
        public string PatientHomePhone2 { set; get; }
        [HL7Data(Segment.GT1, 6, 7)]
        public string PatientHomePhone3 { set; get; }
        [HL7Data(Segment.GT1, 7, 1)]
        public string PatientCellPhone1 { set; get; }
        [HL7Data(Segment.GT1, 7, 2)]
        public string PatientCellPhone2 { set; get; }
        [HL7Data(Segment.GT1, 7, 6)]
        public string PatientCellPhone3 { set; get; }
        [HL7Data(Segment.GT1, 7, 7)]
        public string PatientCellPhone4 { set; get; }
        /// <summary>
        /// Kept as a string, so GT1-8 is not tied to any date pattern.
        /// </summary>
        [HL7Data(Segment.GT1, 8)]
        public string DateOfBirth { set; get; }
        [HL7Data(Segment.GT1, 9)]
        public string Sex { set; get; }
        /// <summary>
        /// GT1-11 components 1 and 2 are kept as two separate relationship strings.
        /// </summary>
        [HL7Data(Segment.GT1, 11, 1)]
        public string RelationShip1 { set; get; }
        [HL7Data(Segment.GT1, 11, 2)]
        public string RelationShip2 { set; get; }
        [HL7Data(Segment.GT1, 12)]
        public string SSN { set; get; }
        [HL7Data(Segment.GT1, 14)]
        public string RetiredDate { set; get; }
        [HL7Data(Segment.GT1, 16)]
        public string Employer { set; get; }
        /// <summary>
        /// GT1-17 component 2 is not bound, so the employer address has no second line.
        /// </summary>
        [HL7Data(Segment.GT1, 17, 1)]
        public string EmployerAddress { set; get; }
        [HL7Data(Segment.GT1, 17, 3)]
        public string EmployerCity { set; get; }
        [HL7Data(Segment.GT1, 17, 4)]
        public string EmployerState { set; get; }
        [HL7Data(Segment.GT1, 17, 5)]
        public string EmployerZip { set; get; }
        [HL7Data(Segment.GT1, 17, 6)]
        public string EmployerCountryCode { set; get; }
        /// <summary>
        /// GT1-18 components 1, 6, 7 and 8 map to fax, two phones and Ext1.
        /// </summary>
        [HL7Data(Segment.GT1, 18, 1)]
        public string EmployerFax { set; get; }
        [HL7Data(Segment.GT1, 18, 6)]
        public string EmployerPhone1 { set; get; }
        [HL7Data(Segment.GT1, 18, 7)]
        public string EmployerPhone2 { set; get; }
        [HL7Data(Segment.GT1, 18, 8)]
        public string Ext1 { set; get; }
        [HL7Data(Segment.GT1, 20)]
        public string EmployeeStatusText { set; get; }
        [HL7Data(Segment.GT1, 49)]
        public string Occupation { set; get; }
    }

    /// <summary>
    /// Only the segment name IN1 is given on the list; every member of the element type points at
    /// an IN1 field.
    /// </summary>
    public class InsurancePatient1
    {
        [HL7Data(Segment.IN1)]
        public List<InsuranceInfo1> InsuranceRecord1 { get; set; }
    }

    /// <summary>
    /// Same pattern for IN2: the list names the segment, and InsuranceInfo2 members carry the field
    /// numbers.
    /// </summary>
    public class InsurancePatient2
    {
        [HL7Data(Segment.IN2)]
        public List<InsuranceInfo2> InsuranceRecord2 { get; set; }
    }

    /// <summary>
    /// Incoming IN1 layout, close to the outgoing InsuranceInfo1 but with differences: Phone takes
    /// IN1-7 component 1 with PhoneType from component 2, EffectiveDate is a non-nullable DateTime,
    /// and ExpiresDate and iDateOfBirth stay strings.
    /// </summary>
    public class InsuranceInfo1
    {
        [HL7Data(Segment.IN1, 1)]
        [HL7Format(ConstValue = "1")]
        public string SeqId { get; set; }
        [HL7Data(Segment.IN1, 2)]
        public string Code { get; set; }
        [HL7Data(Segment.IN1, 3)]
        public string IngenixId { get; set; }
        [HL7Data(Segment.IN1, 4)]
        public string Company { get; set; }
        [HL7Data(Segment.IN1, 5, 1)]
        public string Address { get; set; }
        [HL7Data(Segment.IN1, 5, 3)]
        public string City { get; set; }
        [HL7Data(Segment.IN1, 5, 4)]
        public string State { get; set; }
        [HL7Data(Segment.IN1, 5, 5)]
        public string Zip { get; set; }
        [HL7Data(Segment.IN1, 7, 1)]
        public string Phone { get; set; }
        [HL7Data(Segment.IN1, 7, 2)]
        public string PhoneType { get; set; }
        [HL7Data(Segment.IN1, 8)]
        public string InsGroup { get; set; }
        [HL7Data(Segment.IN1, 9)]
        public string GroupName { get; set; }
        /// <summary>
        /// IN1-10 is not bound; IN1-11 and IN1-14 are read here but have no counterpart in the
        /// outgoing class.
        /// </summary>
        [HL7Data(Segment.IN1, 11)]
        public string Employee { set; get; }
        /// <summary>
        /// Non-nullable, so an absent IN1-12 has no null state in this property, unlike the
        /// nullable outgoing counterpart.
        /// </summary>
        [HL7Data(Segment.IN1, 12)]
        [HL7Format(Format = "yyyyMMdd")]
        public DateTime EffectiveDate { get; set; }
        [HL7Data(Segment.IN1, 13)]
        public string ExpiresDate { get; set; }
        [HL7Data(Segment.IN1, 14)]
        public string Notes { get; set; }
        [HL7Data(Segment.IN1, 15, 1)]
        public string PlanClassificationCode { get; set; }
        [HL7Data(Segment.IN1, 15, 2)]
        public string PlanClassification { get; set; }

        /// <summary>
        /// The i-prefixed properties read IN1-16 to IN1-19 and IN1-44; IN1-16 is split into last,
        /// first and middle initial, and IN1-19 into five address components.
        /// </summary>
        [HL7Data(Segment.IN1, 16, 1)]
        public string iLastname { get; set; }
        [HL7Data(Segment.IN1, 16, 2)]
        public string iFirstname { get; set; }
        [HL7Data(Segment.IN1, 16, 3)]
        public string iMiddleInitial { get; set; }
        [HL7Data(Segment.IN1, 17)]
        public string iRelationship { get; set; }
        [HL7Data(Segment.IN1, 18)]
        public string iDateOfBirth { get; set; }
        [HL7Data(Segment.IN1, 19, 1)]
        public string iAddress { get; set; }
        [HL7Data(Segment.IN1, 19, 2)]
        public string iApt { get; set; }
        [HL7Data(Segment.IN1, 19, 3)]
        public string iCity { get; set; }
        [HL7Data(Segment.IN1, 19, 4)]
        public string iState { get; set; }
        [HL7Data(Segment.IN1, 19, 5)]
        public string iZip { get; set; }
        [HL7Data(Segment.IN1, 21)]
        public string CoordinationOfBenefits { get; set; }
        [HL7Data(Segment.IN1, 22)]
        public string CoordinationOfBenefitsPriority { get; set; }
        [HL7Data(Segment.IN1, 36)]
        public string Policy { get; set; }


        /// <summary>
        /// IN1-29, IN1-30 and IN1-37 are read as strings with no date format, so VerifyDate arrives
        /// unparsed.
        /// </summary>
        [HL7Data(Segment.IN1, 29)]
        public string VerifyDate { set; get; }
        [HL7Data(Segment.IN1, 30)]
        public string VerifyStaff { set; get; }
        [HL7Data(Segment.IN1, 37)]
        public string Deductible { set; get; }
        [HL7Data(Segment.IN1, 42)]
        public string EmployeeStatusText { get; set; }
        [HL7Data(Segment.IN1, 43)]
        public string Sex { get; set; }
        /// <summary>
        /// IN1-44 components 1, 3, 4 and 5 are bound; component 2 is not read.
        /// </summary>
        [HL7Data(Segment.IN1, 44, 1)]
        public string iEmployerAddress { get; set; }
        [HL7Data(Segment.IN1, 44, 3)]
        public string iEmployerCity { get; set; }
        [HL7Data(Segment.IN1, 44, 4)]
        public string iEmployerState { get; set; }
        [HL7Data(Segment.IN1, 44, 5)]
        public string iEmployerZip { get; set; }
        [HL7Data(Segment.IN1, 46)]
        public string PatientInsuranceId { get; set; }
    }

    /// <summary>
    /// Binds only IN2 fields 2, 3 and 63; unlike the outgoing InsuranceInfo2, it maps no set ID at
    /// IN2-1, and its names have no i prefix.
    /// </summary>
    public class InsuranceInfo2
    {
        [HL7Data(Segment.IN2, 2)]
        public string SSN { set; get; }

        [HL7Data(Segment.IN2, 3)]
        public string Employer { set; get; }
        [HL7Data(Segment.IN2, 63)]
        public string HomePhone { set; get; }
    }
}
