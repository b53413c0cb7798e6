namespace JaltaLio.DataAccess.Database.NewCropUpdate1 {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RenewalDetailV4 : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string formatTypeField;
        
        private string formatVersionField;
        
        private string compressionTypeField;
        
        private string renewalRequestGuidField;
        
        private string receivedTimestampField;
        
        private string externalLocationIdField;
        
        private string externalDoctorIdField;
        
        private string externalPatientIdField;
        
        private string externalPrescriptionIdField;
        
        private string ncpdpIdField;
        
        private string prescriberOrderNumberField;
        
        private string rxReferenceNumberField;
        
        private string locationNameField;
        
        private string prescriberFullNameField;
        
        private string prescriberPhoneNumberField;
        
        private string prescriberContactNumbersField;
        
        private string pharmacyInfoField;
        
        private string pharmacyFullInfoField;
        
        private string pharmacyStoreNameField;
        
        private string patientFirstNameField;
        
        private string patientMiddleNameField;
        
        private string patientLastNameField;
        
        private string patientSuffixField;
        
        private string patientDOBField;
        
        private string patientGenderField;
        
        private string patientAddressLine1Field;
        
        private string patientAddressLine2Field;
        
        private string patientAddressCityField;
        
        private string patientAddressStateField;
        
        private string patientAddressZipCodeField;
        
        private string patientPhoneNumberField;
        
        private string patientContactNumbersField;
        
        private string nDCField;
        
        private string drugInfoField;
        
        private string numberOfRefillsField;
        
        private string refillQualifierField;
        
        private string quantityField;
        
        private string quantityQualifierField;
        
        private string potencyUnitCodeField;
        
        private string sigField;
        
        private string pharmacistMessageField;
        
        private string substitutionAllowedField;
        
        private string writtenDateField;
        
        private string lastFillDateField;
        
        private string diagnosisCodesField;
        
        private string priorAuthorizationNumberField;
        
        private string priorAuthorizationQualifierField;
        
        private string daysSupplyField;
        
        private string deaScheduleField;
        
        private string stateDeaScheduleField;
        
        private string dispensedNDCField;
        
        private string dispensedDrugInfoField;
        
        private string dispensedNumberOfRefillsField;
        
        private string dispensedRefillQualifierField;
        
        private string dispensedQuantityField;
        
        private string dispensedQuantityQualifierField;
        
        private string dispensedPotencyUnitCodeField;
        
        private string dispensedSigField;
        
        private string dispensedPharmacistMessageField;
        
        private string dispensedSubstitutionAllowedField;
        
        private string dispensedWrittenDateField;
        
        private string dispensedLastFillDateField;
        
        private string dispensedDiagnosisCodesField;
        
        private string dispensedPriorAuthorizationNumberField;
        
        private string dispensedPriorAuthorizationQualifierField;
        
        private string dispensedDaysSupplyField;
        
        private string dispensedDeaScheduleField;
        
        private string dispensedStateDeaScheduleField;
        
        private string assignedToDoctorExternalIdField;
        
        private string assignedByStaffExternalIdField;
        
        private string spare1Field;
        
        private string spare2Field;
        
        private string spare3Field;
        
        private string spare4Field;
        
        private string spare5Field;
        
        private string spare6Field;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string FormatType {
            get {
                return this.formatTypeField;
            }
            set {
                this.formatTypeField = value;
                this.RaisePropertyChanged("FormatType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string FormatVersion {
            get {
                return this.formatVersionField;
            }
            set {
                this.formatVersionField = value;
                this.RaisePropertyChanged("FormatVersion");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string CompressionType {
            get {
                return this.compressionTypeField;
            }
            set {
                this.compressionTypeField = value;
                this.RaisePropertyChanged("CompressionType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string RenewalRequestGuid {
            get {
                return this.renewalRequestGuidField;
            }
            set {
                this.renewalRequestGuidField = value;
                this.RaisePropertyChanged("RenewalRequestGuid");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string ReceivedTimestamp {
            get {
                return this.receivedTimestampField;
            }
            set {
                this.receivedTimestampField = value;
                this.RaisePropertyChanged("ReceivedTimestamp");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string ExternalLocationId {
            get {
                return this.externalLocationIdField;
            }
            set {
                this.externalLocationIdField = value;
                this.RaisePropertyChanged("ExternalLocationId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string ExternalDoctorId {
            get {
                return this.externalDoctorIdField;
            }
            set {
                this.externalDoctorIdField = value;
                this.RaisePropertyChanged("ExternalDoctorId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string ExternalPatientId {
            get {
                return this.externalPatientIdField;
            }
            set {
                this.externalPatientIdField = value;
                this.RaisePropertyChanged("ExternalPatientId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string ExternalPrescriptionId {
            get {
                return this.externalPrescriptionIdField;
            }
            set {
                this.externalPrescriptionIdField = value;
                this.RaisePropertyChanged("ExternalPrescriptionId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string NcpdpId {
            get {
                return this.ncpdpIdField;
            }
            set {
                this.ncpdpIdField = value;
                this.RaisePropertyChanged("NcpdpId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string PrescriberOrderNumber {
            get {
                return this.prescriberOrderNumberField;
            }
            set {
                this.prescriberOrderNumberField = value;
                this.RaisePropertyChanged("PrescriberOrderNumber");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string RxReferenceNumber {
            get {
                return this.rxReferenceNumberField;
            }
            set {
                this.rxReferenceNumberField = value;
                this.RaisePropertyChanged("RxReferenceNumber");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string LocationName {
            get {
                return this.locationNameField;
            }
            set {
                this.locationNameField = value;
                this.RaisePropertyChanged("LocationName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string PrescriberFullName {
            get {
                return this.prescriberFullNameField;
            }
            set {
                this.prescriberFullNameField = value;
                this.RaisePropertyChanged("PrescriberFullName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string PrescriberPhoneNumber {
            get {
                return this.prescriberPhoneNumberField;
            }
            set {
                this.prescriberPhoneNumberField = value;
                this.RaisePropertyChanged("PrescriberPhoneNumber");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string PrescriberContactNumbers {
            get {
                return this.prescriberContactNumbersField;
            }
            set {
                this.prescriberContactNumbersField = value;
                this.RaisePropertyChanged("PrescriberContactNumbers");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string PharmacyInfo {
            get {
                return this.pharmacyInfoField;
            }
            set {
                this.pharmacyInfoField = value;
                this.RaisePropertyChanged("PharmacyInfo");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string PharmacyFullInfo {
            get {
                return this.pharmacyFullInfoField;
            }
            set {
                this.pharmacyFullInfoField = value;
                this.RaisePropertyChanged("PharmacyFullInfo");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string PharmacyStoreName {
            get {
                return this.pharmacyStoreNameField;
            }
            set {
                this.pharmacyStoreNameField = value;
                this.RaisePropertyChanged("PharmacyStoreName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string PatientFirstName {
            get {
                return this.patientFirstNameField;
            }
            set {
                this.patientFirstNameField = value;
                this.RaisePropertyChanged("PatientFirstName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string PatientMiddleName {
            get {
                return this.patientMiddleNameField;
            }
            set {
                this.patientMiddleNameField = value;
                this.RaisePropertyChanged("PatientMiddleName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string PatientLastName {
            get {
                return this.patientLastNameField;
            }
            set {
                this.patientLastNameField = value;
                this.RaisePropertyChanged("PatientLastName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public string PatientSuffix {
            get {
                return this.patientSuffixField;
            }
            set {
                this.patientSuffixField = value;
                this.RaisePropertyChanged("PatientSuffix");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public string PatientDOB {
            get {
                return this.patientDOBField;
            }
            set {
                this.patientDOBField = value;
                this.RaisePropertyChanged("PatientDOB");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public string PatientGender {
            get {
                return this.patientGenderField;
            }
            set {
                this.patientGenderField = value;
                this.RaisePropertyChanged("PatientGender");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public string PatientAddressLine1 {
            get {
                return this.patientAddressLine1Field;
            }
            set {
                this.patientAddressLine1Field = value;
                this.RaisePropertyChanged("PatientAddressLine1");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public string PatientAddressLine2 {
            get {
                return this.patientAddressLine2Field;
            }
            set {
                this.patientAddressLine2Field = value;
                this.RaisePropertyChanged("PatientAddressLine2");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public string PatientAddressCity {
            get {
                return this.patientAddressCityField;
            }
            set {
                this.patientAddressCityField = value;
                this.RaisePropertyChanged("PatientAddressCity");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public string PatientAddressState {
            get {
                return this.patientAddressStateField;
            }
            set {
                this.patientAddressStateField = value;
                this.RaisePropertyChanged("PatientAddressState");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public string PatientAddressZipCode {
            get {
                return this.patientAddressZipCodeField;
            }
            set {
                this.patientAddressZipCodeField = value;
                this.RaisePropertyChanged("PatientAddressZipCode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public string PatientPhoneNumber {
            get {
                return this.patientPhoneNumberField;
            }
            set {
                this.patientPhoneNumberField = value;
                this.RaisePropertyChanged("PatientPhoneNumber");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public string PatientContactNumbers {
            get {
                return this.patientContactNumbersField;
            }
            set {
                this.patientContactNumbersField = value;
                this.RaisePropertyChanged("PatientContactNumbers");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public string NDC {
            get {
                return this.nDCField;
            }
            set {
                this.nDCField = value;
                this.RaisePropertyChanged("NDC");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=33)]
        public string DrugInfo {
            get {
                return this.drugInfoField;
            }
            set {
                this.drugInfoField = value;
                this.RaisePropertyChanged("DrugInfo");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=34)]
        public string NumberOfRefills {
            get {
                return this.numberOfRefillsField;
            }
            set {
                this.numberOfRefillsField = value;
                this.RaisePropertyChanged("NumberOfRefills");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=35)]
        public string RefillQualifier {
            get {
                return this.refillQualifierField;
            }
            set {
                this.refillQualifierField = value;
                this.RaisePropertyChanged("RefillQualifier");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=36)]
        public string Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
                this.RaisePropertyChanged("Quantity");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=37)]
        public string QuantityQualifier {
            get {
                return this.quantityQualifierField;
            }
            set {
                this.quantityQualifierField = value;
                this.RaisePropertyChanged("QuantityQualifier");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=38)]
        public string PotencyUnitCode {
            get {
                return this.potencyUnitCodeField;
            }
            set {
                this.potencyUnitCodeField = value;
                this.RaisePropertyChanged("PotencyUnitCode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=39)]
        public string Sig {
            get {
                return this.sigField;
            }
            set {
                this.sigField = value;
                this.RaisePropertyChanged("Sig");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=40)]
        public string PharmacistMessage {
            get {
                return this.pharmacistMessageField;
            }
            set {
                this.pharmacistMessageField = value;
                this.RaisePropertyChanged("PharmacistMessage");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=41)]
        public string SubstitutionAllowed {
            get {
                return this.substitutionAllowedField;
            }
            set {
                this.substitutionAllowedField = value;
                this.RaisePropertyChanged("SubstitutionAllowed");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=42)]
        public string WrittenDate {
            get {
                return this.writtenDateField;
            }
            set {
                this.writtenDateField = value;
                this.RaisePropertyChanged("WrittenDate");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=43)]
        public string LastFillDate {
            get {
                return this.lastFillDateField;
            }
            set {
                this.lastFillDateField = value;
                this.RaisePropertyChanged("LastFillDate");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=44)]
        public string DiagnosisCodes {
            get {
                return this.diagnosisCodesField;
            }
            set {
                this.diagnosisCodesField = value;
                this.RaisePropertyChanged("DiagnosisCodes");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=45)]
        public string PriorAuthorizationNumber {
            get {
                return this.priorAuthorizationNumberField;
            }
            set {
                this.priorAuthorizationNumberField = value;
                this.RaisePropertyChanged("PriorAuthorizationNumber");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=46)]
        public string PriorAuthorizationQualifier {
            get {
                return this.priorAuthorizationQualifierField;
            }
            set {
                this.priorAuthorizationQualifierField = value;
                this.RaisePropertyChanged("PriorAuthorizationQualifier");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=47)]
        public string DaysSupply {
            get {
                return this.daysSupplyField;
            }
            set {
                this.daysSupplyField = value;
                this.RaisePropertyChanged("DaysSupply");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=48)]
        public string DeaSchedule {
            get {
                return this.deaScheduleField;
            }
            set {
                this.deaScheduleField = value;
                this.RaisePropertyChanged("DeaSchedule");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=49)]
        public string StateDeaSchedule {
            get {
                return this.stateDeaScheduleField;
            }
            set {
                this.stateDeaScheduleField = value;
                this.RaisePropertyChanged("StateDeaSchedule");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=50)]
        public string DispensedNDC {
            get {
                return this.dispensedNDCField;
            }
            set {
                this.dispensedNDCField = value;
                this.RaisePropertyChanged("DispensedNDC");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=51)]
        public string DispensedDrugInfo {
            get {
                return this.dispensedDrugInfoField;
            }
            set {
                this.dispensedDrugInfoField = value;
                this.RaisePropertyChanged("DispensedDrugInfo");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=52)]
        public string DispensedNumberOfRefills {
            get {
                return this.dispensedNumberOfRefillsField;
            }
            set {
                this.dispensedNumberOfRefillsField = value;
                this.RaisePropertyChanged("DispensedNumberOfRefills");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=53)]
        public string DispensedRefillQualifier {
            get {
                return this.dispensedRefillQualifierField;
            }
            set {
                this.dispensedRefillQualifierField = value;
                this.RaisePropertyChanged("DispensedRefillQualifier");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=54)]
        public string DispensedQuantity {
            get {
                return this.dispensedQuantityField;
            }
            set {
                this.dispensedQuantityField = value;
                this.RaisePropertyChanged("DispensedQuantity");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=55)]
        public string DispensedQuantityQualifier {
            get {
                return this.dispensedQuantityQualifierField;
            }
            set {
                this.dispensedQuantityQualifierField = value;
                this.RaisePropertyChanged("DispensedQuantityQualifier");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=56)]
        public string DispensedPotencyUnitCode {
            get {
                return this.dispensedPotencyUnitCodeField;
            }
            set {
                this.dispensedPotencyUnitCodeField = value;
                this.RaisePropertyChanged("DispensedPotencyUnitCode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=57)]
        public string DispensedSig {
            get {
                return this.dispensedSigField;
            }
            set {
                this.dispensedSigField = value;
                this.RaisePropertyChanged("DispensedSig");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=58)]
        public string DispensedPharmacistMessage {
            get {
                return this.dispensedPharmacistMessageField;
            }
            set {
                this.dispensedPharmacistMessageField = value;
                this.RaisePropertyChanged("DispensedPharmacistMessage");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=59)]
        public string DispensedSubstitutionAllowed {
            get {
                return this.dispensedSubstitutionAllowedField;
            }
            set {
                this.dispensedSubstitutionAllowedField = value;
                this.RaisePropertyChanged("DispensedSubstitutionAllowed");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=60)]
        public string DispensedWrittenDate {
            get {
                return this.dispensedWrittenDateField;
            }
            set {
                this.dispensedWrittenDateField = value;
                this.RaisePropertyChanged("DispensedWrittenDate");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=61)]
        public string DispensedLastFillDate {
            get {
                return this.dispensedLastFillDateField;
            }
            set {
                this.dispensedLastFillDateField = value;
                this.RaisePropertyChanged("DispensedLastFillDate");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=62)]
        public string DispensedDiagnosisCodes {
            get {
                return this.dispensedDiagnosisCodesField;
            }
            set {
                this.dispensedDiagnosisCodesField = value;
                this.RaisePropertyChanged("DispensedDiagnosisCodes");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=63)]
        public string DispensedPriorAuthorizationNumber {
            get {
                return this.dispensedPriorAuthorizationNumberField;
            }
            set {
                this.dispensedPriorAuthorizationNumberField = value;
                this.RaisePropertyChanged("DispensedPriorAuthorizationNumber");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=64)]
        public string DispensedPriorAuthorizationQualifier {
            get {
                return this.dispensedPriorAuthorizationQualifierField;
            }
            set {
                this.dispensedPriorAuthorizationQualifierField = value;
                this.RaisePropertyChanged("DispensedPriorAuthorizationQualifier");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=65)]
        public string DispensedDaysSupply {
            get {
                return this.dispensedDaysSupplyField;
            }
            set {
                this.dispensedDaysSupplyField = value;
                this.RaisePropertyChanged("DispensedDaysSupply");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=66)]
        public string DispensedDeaSchedule {
            get {
                return this.dispensedDeaScheduleField;
            }
            set {
                this.dispensedDeaScheduleField = value;
                this.RaisePropertyChanged("DispensedDeaSchedule");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=67)]
        public string DispensedStateDeaSchedule {
            get {
                return this.dispensedStateDeaScheduleField;
            }
            set {
                this.dispensedStateDeaScheduleField = value;
                this.RaisePropertyChanged("DispensedStateDeaSchedule");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=68)]
        public string AssignedToDoctorExternalId {
            get {
                return this.assignedToDoctorExternalIdField;
            }
            set {
                this.assignedToDoctorExternalIdField = value;
                this.RaisePropertyChanged("AssignedToDoctorExternalId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=69)]
        public string AssignedByStaffExternalId {
            get {
                return this.assignedByStaffExternalIdField;
            }
            set {
                this.assignedByStaffExternalIdField = value;
                this.RaisePropertyChanged("AssignedByStaffExternalId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=70)]
        public string Spare1 {
            get {
                return this.spare1Field;
            }
            set {
                this.spare1Field = value;
                this.RaisePropertyChanged("Spare1");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=71)]
        public string Spare2 {
            get {
                return this.spare2Field;
            }
            set {
                this.spare2Field = value;
                this.RaisePropertyChanged("Spare2");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=72)]
        public string Spare3 {
            get {
                return this.spare3Field;
            }
            set {
                this.spare3Field = value;
                this.RaisePropertyChanged("Spare3");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=73)]
        public string Spare4 {
            get {
                return this.spare4Field;
            }
            set {
                this.spare4Field = value;
                this.RaisePropertyChanged("Spare4");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=74)]
        public string Spare5 {
            get {
                return this.spare5Field;
            }
            set {
                this.spare5Field = value;
                this.RaisePropertyChanged("Spare5");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=75)]
        public string Spare6 {
            get {
                return this.spare6Field;
            }
            set {
                this.spare6Field = value;
                this.RaisePropertyChanged("Spare6");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
