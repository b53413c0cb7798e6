namespace JaltaLio.DataAccess.Database
{
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7", IsNullable=true)]
    public class NewPrescriptionType :EntityBase<NewPrescriptionType>
    {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string pharmacyIdentifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public string drugIdentifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=2)]
            public DrugDatabaseType drugIdentifierType {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=3)]
            public string dispenseNumber {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=4)]
            public string dosage {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=5)]
            public string refillCount {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=6)]
            public DrugSubstitutionType substitution {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=7)]
            public string pharmacistMessage {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=8)]
            public ExternalDrugOverrideType externalOverrideDrug {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=9)]
            public string renewalRequestIdentifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=10)]
            public CodifiedSigType codifiedSigType {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=11)]
            public DrugTakeAsNeededType prn {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool prnSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=12)]
            public string dispenseNumberQualifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=13)]
            public string daysSupply {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=14)]
            public PrescriptionAuditDeliveryType prescriptionAuditDelivery {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool prescriptionAuditDeliverySpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=15)]
            public string refillQuantityQualifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=16)]
            public string potencyUnitCode {get;set;}
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string ID {get;set;}
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
        [System.SerializableAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
        [System.Xml.Serialization.XmlRootAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7", IsNullable=true)]
        public class ExternalDrugOverrideType :EntityBase<ExternalDrugOverrideType>
        {
            [System.Xml.Serialization.XmlElementAttribute(Order=0)]
            public string externalDrugConcept {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public string externalDrugName {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=2)]
            public string externalDrugStrength {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=3)]
            public string externalDrugStrengthUOM {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=4)]
            public string externalDrugStrengthWithUOM {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=5)]
            public string externalDrugDosageForm {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=6)]
            public string externalDrugRoute {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=7)]
            public string externalDrugIdentifier {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=8)]
            public string externalDrugIdentifierType {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=9)]
            public DrugScheduleType externalDrugSchedule {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=10)]
            public DrugOTCType externalDrugOverTheCounter {get;set;}
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool externalDrugOverTheCounterSpecified {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=11)]
            public string externalDrugNdc {get;set;}
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
        [System.SerializableAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7")]
        [System.Xml.Serialization.XmlRootAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7", IsNullable=true)]
        public class CodifiedSigType :EntityBase<CodifiedSigType>
        {
            [System.Xml.Serialization.XmlElementAttribute(Order=0)]
            public string ActionType {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public string NumberType {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=2)]
            public string FormType {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=3)]
            public string RouteType {get;set;}
            
            [System.Xml.Serialization.XmlElementAttribute(Order=4)]
            public string FrequencyType {get;set;}
        }
    }
