using System;
using System.Xml.Serialization;

// Coded attribute values of the CDA R2 schema used by the document builders.
namespace JaltaLio.Cda
{
    internal static class Hl7
    {
        public const string Namespace = "urn:hl7-org:v3";
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public enum x_ActRelationshipEntry
    {
        COMP,
        DRIV,
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public enum x_ActRelationshipEntryRelationship
    {
        REFR,
        SUBJ,
        MFST,
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public enum x_ActMoodDocumentObservation
    {
        INT,
        EVN,
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public enum x_ActClassDocumentEntryAct
    {
        ACT,
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public enum x_ActClassDocumentEntryOrganizer
    {
        BATTERY,
        CLUSTER,
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public enum x_DocumentActMood
    {
        INT,
        ARQRESULT,
        EVN,
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public enum x_DocumentEncounterMood
    {
        INT,
        ARQ,
        RQO,
        EVN,
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public enum x_DocumentSubstanceMood
    {
        INT,
        EVN,
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public enum x_ServiceEventPerformer
    {
        PRF,
    }

    [Serializable]
    [XmlType(Namespace = Hl7.Namespace)]
    public enum RoleClassManufacturedProduct
    {
        MANU,
    }

    [Serializable]
    [XmlType(TypeName = "StrucDoc.List.listType", Namespace = Hl7.Namespace)]
    public enum StrucDocListListType
    {
        ordered,
        unordered,
    }

    /// <summary>
    /// Ids of the clinical summary sections a practice selects; the rows of the DataSet handed to
    /// CdaDocument.GetXml point at them through id and ParentId. The numbers are those of
    /// JaltaLio.DataAccess.ClinicalSummaryType (1 to 3, demographics, provider and facility, are
    /// read as plain numbers). Encounters, ProblemsAndConcerns, Assessments and Goals hold the care
    /// plan rows that getCarePlan reads as diagnostic tests pending, future appointments, referrals
    /// to other providers and future scheduled tests.
    /// </summary>
    public enum CommonClinicalSummaryTypes
    {
        ReasonForVisit = 4,
        SocialHistory = 5,
        Allergies = 6,
        MedicationAdministration = 7,
        Medication = 8,
        Problems = 9,
        Procedures = 10,
        VitalSigns = 11,
        LabResults = 12,
        Immunizations = 13,
        CarePlans = 14,
        ClinicalInstructions = 15,
        Encounters = 16,
        Goals = 17,
        ProblemsAndConcerns = 18,
        Assessments = 19,
        CognitiveFunctioningStatus = 21,
    }
}
