using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace JaltaLio.DataAccess.Database
{
    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum MessagingEntityType : int
    {
        LicensedPrescriber = 0,
        Staff = 1,
        InterestedParty = 2,
        SupervisingDoctor = 3,
        MidlevelPrescriber = 4,
        Account = 5,
        Location = 6,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum MessagingNetworkType : int
    {
        SureScripts = 0,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum MessagingProtocolType : int
    {
        Direct = 0,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum PersonNamePrefix : int
    {
        [XmlEnum("Ms.")]
        Ms = 0,
        [XmlEnum("Ms")]
        Ms1 = 1,
        Miss = 2,
        [XmlEnum("Mr.")]
        Mr = 3,
        [XmlEnum("Mr")]
        Mr1 = 4,
        [XmlEnum("Mrs.")]
        Mrs = 5,
        [XmlEnum("Mrs")]
        Mrs1 = 6,
        [XmlEnum("Dr.")]
        Dr = 7,
        [XmlEnum("Dr")]
        Dr1 = 8,
        [XmlEnum("Sr.")]
        Sr = 9,
        [XmlEnum("Sr")]
        Sr1 = 10,
        [XmlEnum("Sra.")]
        Sra = 11,
        [XmlEnum("Sra")]
        Sra1 = 12,
        Fr = 13,
        Rev = 14,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum PersonNameSuffix : int
    {
        DDS = 0,
        DO = 1,
        Jr = 2,
        LVN = 3,
        MD = 4,
        NP = 5,
        PA = 6,
        RN = 7,
        Sr = 8,
        I = 9,
        II = 10,
        III = 11,
        PhD = 12,
        PharmD = 13,
        RPh = 14,
        MA = 15,
        OD = 16,
        CNP = 17,
        CNM = 18,
        RPAC = 19,
        FACC = 20,
        FACP = 21,
        LPN = 22,
        [XmlEnum("Jr.")]
        Jr1 = 23,
        [XmlEnum("Sr.")]
        Sr1 = 24,
        [XmlEnum("Esq.")]
        Esq = 25,
        [XmlEnum("Esq")]
        Esq1 = 26,
        IV = 27,
        DPM = 28,
        PAC = 29,
        CNS = 30,
        RD = 31,
        CRNP = 32,
        FNP = 33,
        ANP = 34,
        GNP = 35,
        PNP = 36,
        APRN = 37,
        ARNP = 38,
        ABOC = 39,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum PrescriberNetwork : int
    {
        SureScripts = 0,
        RxHub = 1,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum PrescriberStatus : int
    {
        Active = 0,
        Inactive = 1,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum PrescriptionArchiveType : int
    {
        Yes = 0,
        No = 1,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum PrescriptionAuditDeliveryType : int
    {
        Print = 0,
        Fax = 1,
        ElectronicRetail = 2,
        ElectronicMailOrder = 3,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum PrescriptionStatusType : int
    {
        Current = 0,
        Pending = 1,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum PrescriptionSubStatusType : int
    {
        InProcess = 0,
        NeedsDoctorReview = 1,
        NeedsStaffReview = 2,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum RequestedPageType : int
    {
        compose = 0,
        admin = 1,
        manager = 2,
        status = 3,
        [XmlEnum("ws-rx-send")]
        wsrxsend = 4,
        [XmlEnum("ws-rx-bulk")]
        wsrxbulk = 5,
        [XmlEnum("ws-rx-bulk-no-match")]
        wsrxbulknomatch = 6,
        [XmlEnum("ws-renewal-send")]
        wsrenewalsend = 7,
        [XmlEnum("ws-register-licensedPrescriber")]
        wsregisterlicensedPrescriber = 8,
        [XmlEnum("ws-image-rx-send")]
        wsimagerxsend = 9,
        [XmlEnum("ws-pbm-eligibility")]
        wspbmeligibility = 10,
        medentry = 11,
        patientDetail = 12,
        transmit = 13,
        resource = 14,
        maintainHealthplans = 15,
        [XmlEnum("ws-register")]
        wsregister = 16,
        route = 17,
        [XmlEnum("rxhistory-external")]
        rxhistoryexternal = 18,
        [XmlEnum("renewal-confirmation")]
        renewalconfirmation = 19,
        [XmlEnum("ws-process-renewal")]
        wsprocessrenewal = 20,
        rxdetail = 21,
        renewal = 22,
        [XmlEnum("ws-gen-test-renewal")]
        wsgentestrenewal = 23,
        dosing = 24,
        [XmlEnum("formulary-coverage-detail")]
        formularycoveragedetail = 25,
        [XmlEnum("ws-patient-bulk")]
        wspatientbulk = 26,
        [XmlEnum("ws-rx-audit")]
        wsrxaudit = 27,
        [XmlEnum("user-agreement")]
        useragreement = 28,
        [XmlEnum("reports-rx-daily")]
        reportsrxdaily = 29,
        staywell = 30,
        [XmlEnum("lab-orders")]
        laborders = 31,
        [XmlEnum("lab-results")]
        labresults = 32,
        [XmlEnum("epcs-transmit")]
        epcstransmit = 33,
        [XmlEnum("epcs-admin")]
        epcsadmin = 34,
        [XmlEnum("subscription-administration")]
        subscriptionadministration = 35,
        [XmlEnum("ws-registry-send")]
        wsregistrysend = 36,
        [XmlEnum("clinicalMessaging-inbox")]
        clinicalMessaginginbox = 37,
        [XmlEnum("clinicalMessaging-compose")]
        clinicalMessagingcompose = 38,
        [XmlEnum("clinicalMessaging-sent")]
        clinicalMessagingsent = 39,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum ResponseCodeType : int
    {
        Accept = 0,
        Deny = 1,
        UnableToProcess = 2,
        Undetermined = 3,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum ResponseDenyCodeType : int
    {
        PatientUnknownToThePrescriber = 0,
        PatientNeverUnderPrescriberCare = 1,
        PatientNoLongerUnderPrescriberCare = 2,
        PatientHasRequestedRefillTooSoon = 3,
        MedicationNeverPrescribedForThePatient = 4,
        PatientShouldContactPrescriberFirst = 5,
        RefillNotAppropriate = 6,
        PatientHasPickedUpPrescription = 7,
        PatientHasPickedUpPartialFillOfPrescription = 8,
        PatientHasNotPickedUpPrescriptionDrugReturnedToStock = 9,
        ChangeNotAppropriate = 10,
        PatientNeedsAppointment = 11,
        PrescriberNotAssociatedWithThisPracticeOrLocation = 12,
        NoAttemptWillBeMadeToObtainPriorAuthorization = 13,
        DeniedNewPrescriptionToFollow = 14,
        RequestAlreadyRespondedToByOtherMeans = 15,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum RoleType : int
    {
        doctor = 0,
        nurse = 1,
        admin = 2,
        manager = 3,
        nurseNoRx = 4,
        doctorNoRx = 5,
        doctorReadOnly = 6,
        nurseReadOnly = 7,
        interestedPartyReadOnly = 8,
        supervisingDoctor = 9,
        midlevelPrescriber = 10,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.17929")]
    [XmlType(Namespace = "http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
    public enum UserType : int
    {
        LicensedPrescriber = 0,
        Staff = 1,
        InterestedParty = 2,
        SupervisingDoctor = 3,
        MidlevelPrescriber = 4,
    }
}
