/*
 * XmlSerializer object model for an NCScript request document. Every class derives from EntityBase
 * with itself as the type argument, so Serialize on any of them writes that type as its own root
 * element. NCScript is the usual root, holding credentials, role, destination, account, location,
 * prescribers, staff and patient; nested types build the rest of the tree. XmlElement Order values
 * fix the child sequence, XmlAttribute properties become ID attributes, and bool properties ending
 * in Specified decide whether an optional value-type element is written at all. Null reference
 * properties and null lists produce no element.
 */
namespace JaltaLio.DataAccess.Database
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Base of the NCScript schema classes: writes the object as its XML document.
    /// </summary>
    public abstract class EntityBase<T> where T : class
    {
        /// <summary>
        /// Static in a generic class, so each closed type such as EntityBase&lt;NCScript&gt; keeps
        /// its own cached serializer; building an XmlSerializer generates serialization code, which
        /// is costly to repeat on every call.
        /// </summary>
        private static XmlSerializer serializer;

        private static XmlSerializer Serializer
        {
            // Created on first use and reused afterwards; the null check plus assignment makes
            // later calls a plain field read.
            get { return serializer ?? (serializer = new XmlSerializer(typeof(T))); }
        }

        /// <summary>
        /// Serializes this object with the serializer for T into memory, then reads the bytes back
        /// as text. The serializer writes UTF-8 with an XML declaration, and StreamReader detects
        /// and consumes the byte order mark, so the returned string starts at the declaration.
        /// </summary>
        public virtual string Serialize()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                Serializer.Serialize(memoryStream, this);
                // Without rewinding, the reader would start at the end of the written bytes and
                // ReadToEnd would return an empty string.
                memoryStream.Seek(0, SeekOrigin.Begin);
                using (StreamReader streamReader = new StreamReader(memoryStream))
                {
                    // Disposing the reader also disposes the memory stream; the outer using
                    // disposing it again has no further effect on a MemoryStream.
                    return streamReader.ReadToEnd();
                }
            }
        }
    }

    /// <summary>
    /// The request document the e-prescribing pages and web services take: who sends it, the page
    /// asked for, the practice account, location, prescribers, staff and patient.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7", IsNullable=false)]
    public class NCScript : EntityBase<NCScript>
    {
        /// <summary>
        /// XmlSerializer requires that once one member of a class has an Order, every element
        /// member has one, and it throws InvalidOperationException otherwise; a new element
        /// property here needs its own Order, and the numbers set where it appears among siblings.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public CredentialsType Credentials {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public UserRoleType UserRole {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public DestinationType Destination {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public AccountType Account {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public LocationType Location {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public LicensedPrescriberType LicensedPrescriber {get;set;}

        /// <summary>
        /// Shares LicensedPrescriberType with LicensedPrescriber; the element name comes from the
        /// property, so the two are told apart only by name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public LicensedPrescriberType SupervisingDoctor {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public MidlevelPrescriberType MidlevelPrescriber {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public StaffType Staff {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public PatientType Patient {get;set;}

        /// <summary>
        /// A list under XmlElement writes each item as its own OutsidePrescription element directly
        /// under NCScript with no wrapper; an empty list writes nothing. Example: three items give
        /// three sibling elements between Patient and PrescriptionRenewalResponse.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public List<OutsidePrescriptionType> OutsidePrescription {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public PrescriptionRenewalResponseType PrescriptionRenewalResponse {get;set;}
    }

    /// <summary>
    /// Element names come straight from these property names, case included, so renaming a property
    /// renames the element in the output.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class CredentialsType : EntityBase<CredentialsType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string partnerName {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string name {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string password {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string productName {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string productVersion {get;set;}
    }

    /// <summary>
    /// Holds the user and role elements in that order.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class UserRoleType : EntityBase<UserRoleType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public UserType user {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public RoleType role {get;set;}
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class DestinationType : EntityBase<DestinationType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public RequestedPageType requestedPage {get;set;}
    }

    /// <summary>
    /// Account details; the nested address element is named AccountAddress after its property, not
    /// after its type.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class AccountType : EntityBase<AccountType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string accountName {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string siteID {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public AddressType AccountAddress {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string accountPrimaryPhoneNumber {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string accountPrimaryFaxNumber {get;set;}

        /// <summary>
        /// Written as an ID attribute on the Account element rather than as a child; attributes
        /// take no Order, and a null ID leaves the attribute out.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {get;set;}
    }

    /// <summary>
    /// Address fields in the order written: two address lines, city, state, zip, zip4, country.
    /// Each string is written as given, with no formatting or length check here.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class AddressType : EntityBase<AddressType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string address1 {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string address2 {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string city {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string state {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string zip {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string zip4 {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string country {get;set;}
    }

    /// <summary>
    /// Same members and order as AddressType, but XmlSerializer treats it as a separate XML type
    /// with its own name in the same namespace; PatientAddress uses this one, account and location
    /// addresses the other.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class AddressOptionalType : EntityBase<AddressOptionalType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string address1 {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string address2 {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string city {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string state {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string zip {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string zip4 {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string country {get;set;}
    }

    /// <summary>
    /// Location details; like Account, its ID becomes an attribute.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class LocationType : EntityBase<LocationType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string locationName {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public AddressType LocationAddress {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string primaryPhoneNumber {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string primaryFaxNumber {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string pharmacyContactNumber {get;set;}

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {get;set;}
    }

    /// <summary>
    /// Name parts written last, first, middle in that order, matching the Order values rather than
    /// the usual reading order.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class PersonNameType : EntityBase<PersonNameType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string last {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string first {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string middle {get;set;}
    }

    /// <summary>
    /// Prescriber identity fields in fixed order; all are strings written as given, except
    /// prescriberStatus, whose output depends on its Specified flag.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class LicensedPrescriberType : EntityBase<LicensedPrescriberType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public PersonNameType LicensedPrescriberName {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string dea {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string upin {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string licenseState {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string licenseNumber {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string npi {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string freeformCredentials {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public PrescriberStatus prescriberStatus {get;set;}

        /// <summary>
        /// XmlSerializer checks this flag before writing prescriberStatus: false, the default,
        /// omits the element whatever the status holds, so callers must set it true to send a
        /// status. Example: status set but flag left false produces no prescriberStatus element.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool prescriberStatusSpecified {get;set;}

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {get;set;}
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class MidlevelPrescriberType : EntityBase<MidlevelPrescriberType>
    {
        /// <summary>
        /// The midlevel type reuses the element name LicensedPrescriberName, so its XML has the
        /// same shape as a licensed prescriber's.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public PersonNameType LicensedPrescriberName {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string dea {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string upin {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string licenseState {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string licenseNumber {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string npi {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string freeformCredentials {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public PrescriberStatus prescriberStatus {get;set;}

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool prescriberStatusSpecified {get;set;}

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {get;set;}
    }

    /// <summary>
    /// Staff holds only a name element and an ID attribute.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class StaffType : EntityBase<StaffType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public PersonNameType StaffName {get;set;}

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {get;set;}
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class PatientType : EntityBase<PatientType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public PersonNameType PatientName {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string medicalRecordNumber {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string memo {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public AddressOptionalType PatientAddress {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public ContactType PatientContact {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public PatientCharacteristicsType PatientCharacteristics {get;set;}

        /// <summary>
        /// Each allergy in the list becomes a sibling element named PatientAllergies after the
        /// property, with no wrapper; two allergies give two PatientAllergies elements. The two
        /// lists after it follow the same pattern.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public List<PatientAllergyType> PatientAllergies {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public List<PatientAllergyFreeformType> PatientFreeformAllergy {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public List<PatientPharmacyType> PatientPharmacies {get;set;}

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {get;set;}
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class ContactType : EntityBase<ContactType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string homeTelephone {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string workTelephone {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string cellularTelephone {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string email {get;set;}
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class PatientCharacteristicsType : EntityBase<PatientCharacteristicsType>
    {
        /// <summary>
        /// dob is a string, so the date is written exactly as the caller formats it; no date
        /// conversion happens here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string dob {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public GenderType gender {get;set;}

        /// <summary>
        /// Same rule as prescriberStatusSpecified: gender is written only when this is true.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool genderSpecified {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string height {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string heightUnits {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string weight {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string weightUnits {get;set;}
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class PatientAllergyType : EntityBase<PatientAllergyType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string allergyID {get;set;}

        /// <summary>
        /// allergyTypeID has no Specified companion, so it is always written, taking the enum's
        /// default value when never set.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public DrugDatabaseType allergyTypeID {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public AllergySeverityType allergySeverityTypeID {get;set;}

        /// <summary>
        /// Controls whether allergySeverityTypeID is written; false, the default, leaves the
        /// severity element out.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool allergySeverityTypeIDSpecified {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string allergyComment {get;set;}
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    public class PatientAllergyFreeformType : EntityBase<PatientAllergyFreeformType>
    {
        /// <summary>
        /// Free-text allergy by name, with the same optional severity rule as the coded allergy
        /// plus an ID attribute.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string allergyName {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public AllergySeverityType allergySeverityTypeID {get;set;}

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool allergySeverityTypeIDSpecified {get;set;}

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string allergyComment {get;set;}

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {get;set;}
    }

    /// <summary>
    /// These enums sit in their own XML namespace, separate from the other types. Members serialize
    /// as their names, so DrugTakeAsNeededType.Y is written as Y.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum DrugTakeAsNeededType
    {
        Y,
        N,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum DrugScheduleType
    {
        /// <summary>
        /// Members take implicit values None = 0 through V = 4, so an unset DrugScheduleType field
        /// holds None, which is still written by name as None.
        /// </summary>
        None,
        II,
        III,
        IV,
        V,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum DrugOTCType
    {
        /// <summary>
        /// Same Y and N pair as DrugTakeAsNeededType, but a distinct XML type; values of the two
        /// cannot be assigned to each other without a cast.
        /// </summary>
        Y,
        N,
    }
}
