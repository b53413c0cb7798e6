namespace JaltaLio.DataAccess.Database
{
    using System.Xml.Serialization;
    using System.Collections.Generic;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7", IsNullable=true)]
    public class NewPrescriptionImageType :EntityBase<NewPrescriptionImageType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string imageDataType {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public string imageDataFormat {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=2)]
            public string imageDataWidth {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=3)]
            public string imageDataHeight {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=4)]
            public string imageDataSize {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=5)]
            public string imageData {get;set;}
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string ID {get;set;}
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
        [System.SerializableAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
        [System.Xml.Serialization.XmlRootAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7", IsNullable=true)]
        public class NewPrescriptionWithImagesType :EntityBase<NewPrescriptionWithImagesType>
        {
            [System.Xml.Serialization.XmlElementAttribute(Order=0)]
            public string pharmacyIdentifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public string drugName {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=2)]
            public string drugStrength {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=3)]
            public string drugStrengthUOM {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=4)]
            public string drugRoute {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=5)]
            public string drugForm {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=6)]
            public string drugIdentifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=7)]
            public DrugDatabaseType drugIdentifierType {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool drugIdentifierTypeSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=8)]
            public string dispenseNumber {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=9)]
            public string dosage {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=10)]
            public string refillCount {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=11)]
            public DrugSubstitutionType substitution {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool substitutionSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=12)]
            public string pharmacistMessage {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute("images", Order=13)]
            public List<NewPrescriptionImageType> images {get;set;}
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string ID {get;set;}
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
        [System.SerializableAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
        [System.Xml.Serialization.XmlRootAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7", IsNullable=true)]
        public class OutsidePrescriptionType :EntityBase<OutsidePrescriptionType>
        {
            [System.Xml.Serialization.XmlElementAttribute(Order=0)]
            public string externalId {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public string pharmacyIdentifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=2)]
            public string pharmacyPhone {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=3)]
            public string pharmacyFax {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=4)]
            public string date {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=5)]
            public string doctorName {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=6)]
            public string drug {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=7)]
            public string dosage {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=8)]
            public string dispenseNumber {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=9)]
            public string sig {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=10)]
            public string refillCount {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=11)]
            public DrugSubstitutionType substitution {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool substitutionSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=12)]
            public string pharmacistMessage {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=13)]
            public string drugIdentifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=14)]
            public DrugDatabaseType drugIdentifierType {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool drugIdentifierTypeSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=15)]
            public string prescriptionType {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=16)]
            public ExternalDrugOverrideType externalOverrideDrug {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=17)]
            public string renewalRequestIdentifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=18)]
            public CodifiedSigType codifiedSigType {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=19)]
            public DrugTakeAsNeededType prn {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool prnSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=20)]
            public PrescriptionStatusType prescriptionStatus {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool prescriptionStatusSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=21)]
            public PrescriptionSubStatusType prescriptionSubStatus {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool prescriptionSubStatusSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=22)]
            public PrescriptionArchiveType prescriptionArchiveStatus {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool prescriptionArchiveStatusSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=23)]
            public string dispenseNumberQualifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=24)]
            public string daysSupply {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=25)]
            public string potencyUnitCode {get;set;}
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string ID {get;set;}
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
        [System.SerializableAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
        [System.Xml.Serialization.XmlRootAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7", IsNullable=true)]
        public class PrescriptionRenewalResponseType :EntityBase<PrescriptionRenewalResponseType>
        {
            [System.Xml.Serialization.XmlElementAttribute(Order=0)]
            public string renewalRequestIdentifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public ResponseCodeType responseCode {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=2)]
            public string refillCount {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=3)]
            public DrugScheduleType drugSchedule {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool drugScheduleSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=4)]
            public ResponseDenyCodeType responseDenyCode {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool responseDenyCodeSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=5)]
            public string messageToPharmacist {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=6)]
            public string refillQuantityQualifier {get;set;}
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string ID {get;set;}
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
        [System.SerializableAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
        [System.Xml.Serialization.XmlRootAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7", IsNullable=true)]
        public class PatientPharmacyType :EntityBase<PatientPharmacyType>
        {
            [System.Xml.Serialization.XmlElementAttribute(Order=0)]
            public string pharmacyIdentifier {get;set;}
        }
    }
