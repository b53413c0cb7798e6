/*
 * Defines the XmlSerializer classes for HL7 v3 data values. Each class maps to a schema type in
 * the urn:hl7-org:v3 namespace, and its fields become attributes, child elements or mixed text.
 * ANY is the root, and its XmlInclude list lets a field typed as a base class hold any listed
 * subtype, which the serializer then writes with xsi:type. Where one field can hold several
 * element names, the choice is made by the runtime type (address and name parts) or, where two
 * names share a type, by a parallel enum array (IVL_TS). Fields left null are omitted from the
 * output.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

// HL7 v3 data types of the CDA R2 schema (namespace urn:hl7-org:v3), with the members the
// document builders set.
namespace JaltaLio.Cda
{
    /// <summary>
    /// Each subtype must stay in this include list; the serializer rejects a subtype it does not
    /// know when it sits in a field declared as ANY or another base type.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    [XmlInclude(typeof(CD)), XmlInclude(typeof(CE)), XmlInclude(typeof(CS)), XmlInclude(typeof(ED)), XmlInclude(typeof(ST))]
    [XmlInclude(typeof(PQ)), XmlInclude(typeof(IVL_PQ)), XmlInclude(typeof(INT)), XmlInclude(typeof(IVL_INT)), XmlInclude(typeof(RTO_PQ_PQ))]
    [XmlInclude(typeof(TS)), XmlInclude(typeof(IVXB_TS)), XmlInclude(typeof(SXCM_TS)), XmlInclude(typeof(IVL_TS)), XmlInclude(typeof(PIVL_TS))]
    [XmlInclude(typeof(BL)), XmlInclude(typeof(II)), XmlInclude(typeof(TEL)), XmlInclude(typeof(AD)), XmlInclude(typeof(PN)), XmlInclude(typeof(ON))]
    public class ANY
    {
        /// <summary>
        /// Inherited by every data type, so any value can carry it; null leaves the attribute out.
        /// </summary>
        [XmlAttribute]
        public string nullFlavor;
    }

    /// <summary>
    /// Encapsulated data: mixed text with an optional reference to narrative content.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class ED : ANY
    {
        public TEL reference;

        /// <summary>
        /// Mixed text: the strings become text nodes of the element, next to the reference child.
        /// </summary>
        [XmlText]
        public string[] Text;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class ST : ED
    {
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class CD : ANY
    {
        /// <summary>
        /// A child element, while the four coded fields below are attributes; each one left null is
        /// omitted.
        /// </summary>
        public ED originalText;

        [XmlAttribute]
        public string code;

        [XmlAttribute]
        public string codeSystem;

        [XmlAttribute]
        public string codeSystemName;

        [XmlAttribute]
        public string displayName;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class CE : CD
    {
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class CS : CE
    {
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class II : ANY
    {
        [XmlAttribute]
        public string root;

        [XmlAttribute]
        public string extension;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class BL : ANY
    {
        /// <summary>
        /// Written only when valueSpecified is true, because XmlSerializer pairs a field named
        /// valueSpecified with value; a BL with only nullFlavor set has no value attribute.
        /// </summary>
        [XmlAttribute]
        public bool value;

        [XmlIgnore]
        public bool valueSpecified;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class TEL : ANY
    {
        [XmlAttribute]
        public string value;

        /// <summary>
        /// An array attribute is written as one space-separated list, e.g. { "A", "B" } becomes
        /// use="A B".
        /// </summary>
        [XmlAttribute]
        public string[] use;
    }

    /// <summary>
    /// An address part; the subclasses name the element (streetAddressLine, city, ...).
    /// </summary>
    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class ADXP : ST
    {
    }

    [Serializable]
    [XmlType(TypeName = "adxp.streetAddressLine", Namespace = Hl7.Namespace)]
    public class adxpstreetAddressLine : ADXP
    {
    }

    [Serializable]
    [XmlType(TypeName = "adxp.city", Namespace = Hl7.Namespace)]
    public class adxpcity : ADXP
    {
    }

    [Serializable]
    [XmlType(TypeName = "adxp.state", Namespace = Hl7.Namespace)]
    public class adxpstate : ADXP
    {
    }

    [Serializable]
    [XmlType(TypeName = "adxp.postalCode", Namespace = Hl7.Namespace)]
    public class adxppostalCode : ADXP
    {
    }

    [Serializable]
    [XmlType(TypeName = "adxp.country", Namespace = Hl7.Namespace)]
    public class adxpcountry : ADXP
    {
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class AD : ANY
    {
        /// <summary>
        /// The runtime type of each item picks its element name, e.g. an adxpcity is written as
        /// &lt;city&gt;; items keep their array order, and a plain ADXP has no element name mapped
        /// here.
        /// </summary>
        [XmlElement("streetAddressLine", typeof(adxpstreetAddressLine))]
        [XmlElement("city", typeof(adxpcity))]
        [XmlElement("state", typeof(adxpstate))]
        [XmlElement("postalCode", typeof(adxppostalCode))]
        [XmlElement("country", typeof(adxpcountry))]
        public ADXP[] Items;

        [XmlText]
        public string[] Text;

        /// <summary>
        /// The same space-separated list as TEL.use.
        /// </summary>
        [XmlAttribute]
        public string[] use;
    }

    /// <summary>
    /// A name part; the subclasses name the element (given, family, prefix, suffix).
    /// </summary>
    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class ENXP : ST
    {
    }

    [Serializable]
    [XmlType(TypeName = "en.given", Namespace = Hl7.Namespace)]
    public class engiven : ENXP
    {
    }

    [Serializable]
    [XmlType(TypeName = "en.family", Namespace = Hl7.Namespace)]
    public class enfamily : ENXP
    {
    }

    [Serializable]
    [XmlType(TypeName = "en.prefix", Namespace = Hl7.Namespace)]
    public class enprefix : ENXP
    {
    }

    [Serializable]
    [XmlType(TypeName = "en.suffix", Namespace = Hl7.Namespace)]
    public class ensuffix : ENXP
    {
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class EN : ANY
    {
        /// <summary>
        /// Likewise an engiven is written as &lt;given&gt;; a part may repeat, e.g. two given items
        /// for two given names.
        /// </summary>
        [XmlElement("prefix", typeof(enprefix))]
        [XmlElement("given", typeof(engiven))]
        [XmlElement("family", typeof(enfamily))]
        [XmlElement("suffix", typeof(ensuffix))]
        public ENXP[] Items;

        [XmlText]
        public string[] Text;

        [XmlAttribute]
        public string[] use;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class PN : EN
    {
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class ON : EN
    {
    }

    /// <summary>
    /// Abstract, so it serves only as a field type; the IVL_TS bounds are typed QTY so one array
    /// can hold both TS and IVXB_TS.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public abstract class QTY : ANY
    {
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class INT : QTY
    {
        /// <summary>
        /// The number is kept as text and written as given, with no parsing or formatting here.
        /// </summary>
        [XmlAttribute]
        public string value;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class IVL_INT : INT
    {
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class PQ : QTY
    {
        /// <summary>
        /// Both are free text, e.g. value="5" unit="mg".
        /// </summary>
        [XmlAttribute]
        public string value;

        [XmlAttribute]
        public string unit;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class IVL_PQ : PQ
    {
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class RTO_PQ_PQ : QTY
    {
        /// <summary>
        /// Both are child elements; a ratio of 1 mg per 2 mL sets numerator 1 mg and denominator 2
        /// mL.
        /// </summary>
        public PQ numerator;

        public PQ denominator;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class TS : QTY
    {
        /// <summary>
        /// The timestamp text is written unchanged, so the caller must format it.
        /// </summary>
        [XmlAttribute]
        public string value;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class IVXB_TS : TS
    {
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class SXCM_TS : TS
    {
        [XmlAttribute("operator")]
        [DefaultValue(SetOperator.I)]
        public SetOperator @operator = SetOperator.I;
    }

    /// <summary>
    /// An interval of time. Items holds the bounds and ItemsElementName names each one, item
    /// for item: low and high are IVXB_TS, center is a TS.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class IVL_TS : SXCM_TS
    {
        /// <summary>
        /// low and high share the type IVXB_TS, so the type alone cannot name the element and
        /// ItemsElementName is consulted; center maps to TS.
        /// </summary>
        [XmlElement("center", typeof(TS))]
        [XmlElement("high", typeof(IVXB_TS))]
        [XmlElement("low", typeof(IVXB_TS))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public QTY[] Items;

        /// <summary>
        /// Must have one entry per item, in the same order: Items { IVXB_TS, IVXB_TS } with
        /// ItemsElementName { low, high } writes &lt;low&gt; then &lt;high&gt;.
        /// </summary>
        [XmlIgnore]
        public ItemsChoiceType2[] ItemsElementName;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace, IncludeInSchema = false)]
    public enum ItemsChoiceType2
    {
        /// <summary>
        /// The member names must equal the element names in IVL_TS.Items, because the serializer
        /// matches them by name; IncludeInSchema false keeps this enum out of a generated schema.
        /// </summary>
        center,
        high,
        low,
    }

    /// <summary>
    /// A periodic time, such as a dosing frequency.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public class PIVL_TS : SXCM_TS
    {
        public PQ period;

        /// <summary>
        /// Written as the institutionSpecified attribute; false equals the default and is left out,
        /// so only true appears.
        /// </summary>
        [XmlAttribute("institutionSpecified")]
        [DefaultValue(false)]
        public bool institutionSpecified1;
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public enum SetOperator
    {
        /// <summary>
        /// The member names are written as the operator attribute text; SXCM_TS starts at I.
        /// </summary>
        A,
        E,
        H,
        I,
        P,
    }
}
