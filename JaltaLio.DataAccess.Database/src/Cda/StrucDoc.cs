/*
 * Maps the CDA narrative block to XmlSerializer classes. StrucDocText is the root of a section's
 * text and holds content, paragraph, list and table children, which in turn nest items, captions,
 * rows and cells. Where an array mixes element kinds, the runtime type of each entry picks the
 * element name, and entries are written in array order. Text arrays become text nodes, and null
 * members are left out.
 */
using System;
using System.Xml.Serialization;

// The CDA narrative block (StrucDoc.*): the human-readable text of a section.
namespace JaltaLio.Cda
{
    [Serializable]
    [XmlType(TypeName = "StrucDoc.Text", Namespace = Hl7.Namespace)]
    public class StrucDocText
    {
        /// <summary>
        /// Each entry must be one of the four listed types, e.g. a StrucDocTable entry is written
        /// as &lt;table&gt;; other objects have no element mapped.
        /// </summary>
        [XmlElement("content", typeof(StrucDocContent))]
        [XmlElement("paragraph", typeof(StrucDocParagraph))]
        [XmlElement("list", typeof(StrucDocList))]
        [XmlElement("table", typeof(StrucDocTable))]
        public object[] Items;

        [XmlText]
        public string[] Text;
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.Content", Namespace = Hl7.Namespace)]
    public class StrucDocContent
    {
        [XmlText]
        public string[] Text;

        /// <summary>
        /// Written as the ID attribute only when set.
        /// </summary>
        [XmlAttribute]
        public string ID;
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.Paragraph", Namespace = Hl7.Namespace)]
    public class StrucDocParagraph
    {
        [XmlText]
        public string[] Text;
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.List", Namespace = Hl7.Namespace)]
    public class StrucDocList
    {
        [XmlElement("item")]
        public StrucDocItem[] item;

        /// <summary>
        /// Without a DefaultValue the attribute is always written, so an untouched list carries
        /// listType="unordered".
        /// </summary>
        [XmlAttribute]
        public StrucDocListListType listType = StrucDocListListType.unordered;
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.Item", Namespace = Hl7.Namespace)]
    public class StrucDocItem
    {
        [XmlElement("content", typeof(StrucDocContent))]
        public object[] Items;
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.Caption", Namespace = Hl7.Namespace)]
    public class StrucDocCaption
    {
        [XmlText]
        public string[] Text;
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.Table", Namespace = Hl7.Namespace)]
    public class StrucDocTable
    {
        public StrucDocCaption caption;

        public StrucDocThead thead;

        /// <summary>
        /// Each tbody is its own element with no wrapper, so two entries give two &lt;tbody&gt;
        /// siblings.
        /// </summary>
        [XmlElement("tbody")]
        public StrucDocTbody[] tbody;

        [XmlAttribute]
        public string width;

        [XmlAttribute]
        public string border;
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.Thead", Namespace = Hl7.Namespace)]
    public class StrucDocThead
    {
        [XmlElement("tr")]
        public StrucDocTr[] tr;
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.Tbody", Namespace = Hl7.Namespace)]
    public class StrucDocTbody
    {
        [XmlElement("tr")]
        public StrucDocTr[] tr;
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.Tr", Namespace = Hl7.Namespace)]
    public class StrucDocTr
    {
        /// <summary>
        /// th and td may alternate within a row; the type of each entry picks which element is
        /// written.
        /// </summary>
        [XmlElement("th", typeof(StrucDocTh))]
        [XmlElement("td", typeof(StrucDocTd))]
        public object[] Items;
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.Th", Namespace = Hl7.Namespace)]
    public class StrucDocTh
    {
        [XmlText]
        public string[] Text;

        [XmlAttribute]
        public string colspan;
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.Td", Namespace = Hl7.Namespace)]
    public class StrucDocTd
    {
        /// <summary>
        /// A cell can hold content elements and plain text together.
        /// </summary>
        [XmlElement("content", typeof(StrucDocContent))]
        public object[] Items;

        [XmlText]
        public string[] Text;
    }
}
