namespace JaltaLio.DataAccess.Database.NewCropUpdate1 {
    using System.Xml.Serialization;
    using System;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://secure.newcropaccounts.com/interfaceV7")]
    public partial class PrescriptionRenewalRequestType : object, System.ComponentModel.INotifyPropertyChanged {

        private string pharmacyIdentifierField;

        private string drugNDCField;

        private string drugField;

        private string dispenseNumberField;

        private string dosageField;

        private string lastFillDateField;

        private string writtenDateField;

        private string daysSupplyField;

        private DrugSubstitutionType substitutionField;

        private string refillsField;

        private string pharmacistMessageField;

        private string idField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public string pharmacyIdentifier {
            get {
                return this.pharmacyIdentifierField;
            }
            set {
                this.pharmacyIdentifierField = value;
                this.RaisePropertyChanged("pharmacyIdentifier");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public string drugNDC {
            get {
                return this.drugNDCField;
            }
            set {
                this.drugNDCField = value;
                this.RaisePropertyChanged("drugNDC");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
        public string drug {
            get {
                return this.drugField;
            }
            set {
                this.drugField = value;
                this.RaisePropertyChanged("drug");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
        public string dispenseNumber {
            get {
                return this.dispenseNumberField;
            }
            set {
                this.dispenseNumberField = value;
                this.RaisePropertyChanged("dispenseNumber");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 4)]
        public string dosage {
            get {
                return this.dosageField;
            }
            set {
                this.dosageField = value;
                this.RaisePropertyChanged("dosage");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 5)]
        public string lastFillDate {
            get {
                return this.lastFillDateField;
            }
            set {
                this.lastFillDateField = value;
                this.RaisePropertyChanged("lastFillDate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 6)]
        public string writtenDate {
            get {
                return this.writtenDateField;
            }
            set {
                this.writtenDateField = value;
                this.RaisePropertyChanged("writtenDate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 7)]
        public string daysSupply {
            get {
                return this.daysSupplyField;
            }
            set {
                this.daysSupplyField = value;
                this.RaisePropertyChanged("daysSupply");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 8)]
        public DrugSubstitutionType substitution {
            get {
                return this.substitutionField;
            }
            set {
                this.substitutionField = value;
                this.RaisePropertyChanged("substitution");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 9)]
        public string refills {
            get {
                return this.refillsField;
            }
            set {
                this.refillsField = value;
                this.RaisePropertyChanged("refills");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 10)]
        public string pharmacistMessage {
            get {
                return this.pharmacistMessageField;
            }
            set {
                this.pharmacistMessageField = value;
                this.RaisePropertyChanged("pharmacistMessage");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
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
