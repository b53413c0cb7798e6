namespace JaltaLio.DataAccess.Database.NewCropUpdate1 {
    using System.Xml.Serialization;
    using System;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://secure.newcropaccounts.com/interfaceV7")]
    public partial class PatientRxHealthplanType : object, System.ComponentModel.INotifyPropertyChanged {

        private string rxBinField;

        private string rxPcnField;

        private string rxGroupField;

        private string rxMemberIdField;

        private string rxHealthplanNameField;

        private string rxHealthplanGroupIdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public string rxBin {
            get {
                return this.rxBinField;
            }
            set {
                this.rxBinField = value;
                this.RaisePropertyChanged("rxBin");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public string rxPcn {
            get {
                return this.rxPcnField;
            }
            set {
                this.rxPcnField = value;
                this.RaisePropertyChanged("rxPcn");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
        public string rxGroup {
            get {
                return this.rxGroupField;
            }
            set {
                this.rxGroupField = value;
                this.RaisePropertyChanged("rxGroup");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
        public string rxMemberId {
            get {
                return this.rxMemberIdField;
            }
            set {
                this.rxMemberIdField = value;
                this.RaisePropertyChanged("rxMemberId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 4)]
        public string rxHealthplanName {
            get {
                return this.rxHealthplanNameField;
            }
            set {
                this.rxHealthplanNameField = value;
                this.RaisePropertyChanged("rxHealthplanName");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 5)]
        public string rxHealthplanGroupId {
            get {
                return this.rxHealthplanGroupIdField;
            }
            set {
                this.rxHealthplanGroupIdField = value;
                this.RaisePropertyChanged("rxHealthplanGroupId");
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
