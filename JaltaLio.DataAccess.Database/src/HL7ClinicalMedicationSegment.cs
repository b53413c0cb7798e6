/*
 * Moves a patient's medications between database rows and HL7 MED lines. A row constructor looks
 * up the route and frequency texts from their ids, and a message constructor reads a numbered MED
 * line and looks the ids up from those texts. Amounts such as "10 mg" are split into a number and
 * a unit. Fill registers the stored fields and four text-only fields that carry the combined forms
 * written into the line. Only fields the message gave a value for are marked as modified, LongTerm
 * aside, and Save copies the resulting id back into the key field.
 */
using System;
using System.Globalization;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Maps one medication between a ClinicalMedications row and one MED line of an HL7 message:
    /// MED|seq|LongTerm|EntryDate|ExpirationDate|MedName|Strength|Dose|Route|Frequency|Prescriber
    /// and, for service type 9, |ExternalId|CMedicationId|DrugId|DrugDBTypeId (the layout getMEDLine writes).
    /// </summary>
    public class HL7ClinicalMedicationSegment : HL7Segment
    {
        /// <summary>
        /// Sets the table and key column the base segment works on; both constructors call this
        /// first.
        /// </summary>
        private void Initialize()
        {
            table = "ClinicalMedications";
            idField = "CMedicationId";
        }

        /// <summary>
        /// Column names for the stored fields; the four text fields are registered under names of
        /// their own in Fill.
        /// </summary>
        private class FIELDS
        {
            public static string CMedicationId = "CMedicationId";
            public static string PatientId = "PatientId";
            public static string LongTerm = "LongTerm";
            public static string EntryDate = "EntryDate";
            public static string ExpirationDate = "ExpirationDate";
            public static string MedName = "MedName";
            public static string Strength = "Strength";
            public static string StrengthUnit = "StrengthUnit";
            public static string Dose = "Dose";
            public static string DoseUnit = "DoseUnit";
            public static string RouteId = "RouteId";
            public static string FrequencyId = "FrequencyId";
            public static string Prescriber = "Prescriber";
            public static string ExternalId = "ExternalId";
            public static string DrugId = "DrugId";
            public static string DrugDBTypeId = "DrugDBTypeId";
        }

        private class FIELDS_DESCRIPTION
        {
            public static string CMedicationId = "Clinical Medication Id";
            public static string PatientId = "Patient Id";
            public static string LongTerm = "Long Term";
            public static string EntryDate = "Entry Date";
            public static string ExpirationDate = "Expiration Date";
            public static string MedName = "Medication";
            public static string Strength = "Strength";
            public static string StrengthUnit = "Strength Unit";
            public static string Dose = "Dose";
            public static string DoseUnit = "Dose Unit";
            public static string RouteId = "Route";
            public static string FrequencyId = "Frequency";
            public static string Prescriber = "Prescriber";
            public static string ExternalId = "External Id";
            public static string DrugId = "Drug Id";
            public static string DrugDBTypeId = "Drug DB Type";
        }

        public HL7Field CMedicationId;
        public HL7Field PatientId;
        public HL7Field LongTerm;
        public HL7Field EntryDate;
        public HL7Field ExpirationDate;
        public HL7Field MedName;
        public HL7Field Strength;
        public HL7Field StrengthUnit;
        public HL7Field Dose;
        public HL7Field DoseUnit;
        public HL7Field RouteId;
        public HL7Field FrequencyId;
        public HL7Field Prescriber;
        public HL7Field ExternalId;
        public HL7Field DrugId;
        public HL7Field DrugDBTypeId;
        public HL7Field StrengthText;
        public HL7Field DoseText;
        public HL7Field RouteText;
        public HL7Field FrequencyText;

        private int nCMedicationId;
        private int nPatientId;
        private int nLongTerm;
        /// <summary>
        /// Years of 1900 or earlier mean "no date", as in the other segments.
        /// </summary>
        private DateTime dtEntryDate = new DateTime(1900, 1, 1);
        private DateTime dtExpirationDate = new DateTime(1900, 1, 1);
        private string strMedName = "";
        private double dStrength;
        private string strStrengthUnit = "";
        private double dDose;
        private string strDoseUnit = "";
        private int nRouteId;
        private int nFrequencyId;
        private string strPrescriber = "";
        private int nExternalId;
        private int nDrugId;
        private string strDrugDBTypeId = "";
        private string strRouteText = "";
        private string strFrequencyText = "";

        /// <summary>
        /// Builds a segment from a stored row; nothing is marked modified.
        /// </summary>
        public HL7ClinicalMedicationSegment(int nCMedicationId, int nPatientId, int nLongTerm, DateTime dtEntryDate, DateTime dtExpirationDate, string strMedName,
                                            double dStrength, string strStrengthUnit, double dDose, string strDoseUnit, int nRouteId, int nFrequencyId,
                                            string strPrescriber, int nExternalId, int nDrugId, string strDrugDBTypeId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            id = nCMedicationId;
            this.nCMedicationId = nCMedicationId;
            this.nPatientId = nPatientId;
            this.nLongTerm = nLongTerm;
            this.dtEntryDate = dtEntryDate;
            this.dtExpirationDate = dtExpirationDate;
            this.strMedName = strMedName;
            this.dStrength = dStrength;
            this.strStrengthUnit = strStrengthUnit;
            this.dDose = dDose;
            this.strDoseUnit = strDoseUnit;
            this.nRouteId = nRouteId;
            this.nFrequencyId = nFrequencyId;
            this.strPrescriber = strPrescriber;
            this.nExternalId = nExternalId;
            this.nDrugId = nDrugId;
            this.strDrugDBTypeId = strDrugDBTypeId;
            // Ids of 0 or less skip the lookups, and a null from a lookup becomes an empty text,
            // so the text fields are never null.
            if (nRouteId > 0) this.strRouteText = _dataAccessClient.MedicationRoutes.GetMemonicAndNameById(nRouteId) ?? "";
            if (nFrequencyId > 0) this.strFrequencyText = _dataAccessClient.MedicationFrequencies.GetNameById(nFrequencyId) ?? "";
            Fill();
        }

        /// <summary>
        /// Reads the MED line numbered ocurrence (from 1). Only fields with a value are marked
        /// modified, so empty message fields leave stored values alone.
        /// </summary>
        public HL7ClinicalMedicationSegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            setHL7MessageLines(messageText);
            this.nPatientId = nPatientId;

            string longTerm = getHL7Field("MED", 2, 0, ocurrence);
            // The match ignores case: "1", "true" or "yes" give 1, and anything else gives 0, an
            // empty field included. For example, "YES" gives 1 and "Y" gives 0.
            this.nLongTerm = longTerm == "1" || longTerm.ToLower() == "true" || longTerm.ToLower() == "yes" ? 1 : 0;
            // Empty or badly formed dates keep the 1900 default through parseDate, so the date
            // checks below leave them unmarked.
            this.dtEntryDate = parseDate(getHL7Field("MED", 3, 0, ocurrence), this.dtEntryDate);
            this.dtExpirationDate = parseDate(getHL7Field("MED", 4, 0, ocurrence), this.dtExpirationDate);
            this.strMedName = getHL7Field("MED", 5, 0, ocurrence);
            // Strength and dose each split into a number and a unit, which are stored in separate
            // columns.
            splitAmount(getHL7Field("MED", 6, 0, ocurrence), out dStrength, out strStrengthUnit);
            splitAmount(getHL7Field("MED", 7, 0, ocurrence), out dDose, out strDoseUnit);

            // The route travels as "Mnemonic: Name", the form MedicationRoutes gives it.
            string route = strRouteText = getHL7Field("MED", 8, 0, ocurrence);
            // A separator index above 0 needs a non-empty mnemonic: "PO: Oral" gives index 2,
            // mnemonic "PO" and name "Oral". Text without ": " leaves the route id at 0 but keeps
            // the text.
            int separatorIndex = route.IndexOf(": ");
            if (separatorIndex > 0)
                this.nRouteId = _dataAccessClient.MedicationRoutes.GetIdByMemonicAndName(route.Substring(0, separatorIndex), route.Substring(separatorIndex + 2));
            string frequency = strFrequencyText = getHL7Field("MED", 9, 0, ocurrence);
            // An empty frequency skips the lookup and leaves the id at 0, while the text is kept
            // for RouteText-style output either way.
            if (frequency.Length > 0)
                this.nFrequencyId = _dataAccessClient.MedicationFrequencies.GetIdByName(frequency);
            this.strPrescriber = getHL7Field("MED", 10, 0, ocurrence);

            // Fields 11 to 14 are read only for the MyPrinoRix service type. For other types the
            // ids stay 0 and the drug type stays empty, so id is 0.
            if (hl7MessageServer.servicetype == (int)ServiceType.MyPrinoRix)
            {
                this.nExternalId = HL7Data.intParse(getHL7Field("MED", 11, 0, ocurrence));
                this.nCMedicationId = HL7Data.intParse(getHL7Field("MED", 12, 0, ocurrence));
                this.nDrugId = HL7Data.intParse(getHL7Field("MED", 13, 0, ocurrence));
                this.strDrugDBTypeId = getHL7Field("MED", 14, 0, ocurrence);
            }

            this.id = nCMedicationId;
            // Fill has to run before the marking below, because it creates the field objects that
            // get marked.
            Fill();

            // LongTerm is always marked, so it counts as modified even when the message field was
            // empty and it holds 0.
            LongTerm.SetAsModified();
            if (dtEntryDate.Year > 1900) EntryDate.SetAsModified();
            if (dtExpirationDate.Year > 1900) ExpirationDate.SetAsModified();
            if (strMedName.Length > 0) MedName.SetAsModified();
            // Amount and unit are marked as a pair. "mg" alone marks Strength as 0 together with
            // the unit "mg", and an empty field marks neither.
            if (strStrengthUnit.Length > 0 || dStrength != 0) { Strength.SetAsModified(); StrengthUnit.SetAsModified(); }
            if (strDoseUnit.Length > 0 || dDose != 0) { Dose.SetAsModified(); DoseUnit.SetAsModified(); }
            if (nRouteId > 0) RouteId.SetAsModified();
            if (nFrequencyId > 0) FrequencyId.SetAsModified();
            if (strPrescriber.Length > 0) Prescriber.SetAsModified();
            if (nExternalId > 0) ExternalId.SetAsModified();
            if (nDrugId > 0) DrugId.SetAsModified();
            if (strDrugDBTypeId.Length > 0) DrugDBTypeId.SetAsModified();
        }

        private static DateTime parseDate(string value, DateTime dtDefault)
        {
            DateTime dt;
            // Only the exact eight-digit yyyyMMdd form parses; anything else returns the default
            // passed in.
            return DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) ? dt : dtDefault;
        }

        /// <summary>
        /// "10 mg" gives 10 and "mg"; text without a leading number is all unit.
        /// </summary>
        private static void splitAmount(string text, out double amount, out string unit)
        {
            // Set first because the out value must be assigned even when no number is found.
            amount = 0;
            text = text.Trim();
            int n = 0;
            while (n < text.Length && (char.IsDigit(text[n]) || text[n] == '.')) n++;
            // The text is cut only when the parse succeeds: ".5mg" gives 0.5 and "mg". An empty
            // text gives 0 and an empty unit.
            if (n > 0 && double.TryParse(text.Substring(0, n), NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
                text = text.Substring(n);
            unit = text.Trim();
        }

        private void Fill()
        {
            CMedicationId = addField(new HL7Field(FIELDS.CMedicationId, FIELDS_DESCRIPTION.CMedicationId, nCMedicationId));
            PatientId = addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, nPatientId));
            LongTerm = addField(new HL7Field(FIELDS.LongTerm, FIELDS_DESCRIPTION.LongTerm, nLongTerm));
            EntryDate = addField(new HL7Field(FIELDS.EntryDate, FIELDS_DESCRIPTION.EntryDate, dtEntryDate));
            ExpirationDate = addField(new HL7Field(FIELDS.ExpirationDate, FIELDS_DESCRIPTION.ExpirationDate, dtExpirationDate));
            MedName = addField(new HL7Field(FIELDS.MedName, FIELDS_DESCRIPTION.MedName, strMedName));
            Strength = addField(new HL7Field(FIELDS.Strength, FIELDS_DESCRIPTION.Strength, dStrength));
            StrengthUnit = addField(new HL7Field(FIELDS.StrengthUnit, FIELDS_DESCRIPTION.StrengthUnit, strStrengthUnit));
            Dose = addField(new HL7Field(FIELDS.Dose, FIELDS_DESCRIPTION.Dose, dDose));
            DoseUnit = addField(new HL7Field(FIELDS.DoseUnit, FIELDS_DESCRIPTION.DoseUnit, strDoseUnit));
            RouteId = addField(new HL7Field(FIELDS.RouteId, FIELDS_DESCRIPTION.RouteId, nRouteId));
            FrequencyId = addField(new HL7Field(FIELDS.FrequencyId, FIELDS_DESCRIPTION.FrequencyId, nFrequencyId));
            Prescriber = addField(new HL7Field(FIELDS.Prescriber, FIELDS_DESCRIPTION.Prescriber, strPrescriber));
            ExternalId = addField(new HL7Field(FIELDS.ExternalId, FIELDS_DESCRIPTION.ExternalId, nExternalId));
            DrugId = addField(new HL7Field(FIELDS.DrugId, FIELDS_DESCRIPTION.DrugId, nDrugId));
            DrugDBTypeId = addField(new HL7Field(FIELDS.DrugDBTypeId, FIELDS_DESCRIPTION.DrugDBTypeId, strDrugDBTypeId));
            // The text forms the MED line carries; they are written out, never saved.
            StrengthText = addField(new HL7Field("StrengthText", FIELDS_DESCRIPTION.Strength, (dStrength.ToString(CultureInfo.InvariantCulture) + " " + strStrengthUnit).Trim(), true));
            DoseText = addField(new HL7Field("DoseText", FIELDS_DESCRIPTION.Dose, (dDose.ToString(CultureInfo.InvariantCulture) + " " + strDoseUnit).Trim(), true));
            // The route and frequency texts are the ones read from the line or looked up from the
            // ids, and they are empty when neither gave one.
            RouteText = addField(new HL7Field("RouteText", FIELDS_DESCRIPTION.RouteId, strRouteText, true));
            FrequencyText = addField(new HL7Field("FrequencyText", FIELDS_DESCRIPTION.FrequencyId, strFrequencyText, true));
        }

        /// <summary>
        /// Copies the key back after the base save, so a newly inserted row is known by its id.
        /// </summary>
        public override void Save()
        {
            base.Save();
            // Keeps the private key and the CMedicationId field equal to id after the base save.
            nCMedicationId = id;
            CMedicationId.Value = id;
        }
    }
}
