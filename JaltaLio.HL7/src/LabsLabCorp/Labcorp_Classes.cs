/*
 * Classes that hold lab-order data, one per HL7 segment: SPM is a standard HL7 segment, and the
 * rest start with Z, the prefix HL7 reserves for site-defined segments. Each property is tagged
 * with HL7Data, which names its segment id followed by position numbers. Where a single field has
 * parts, the properties share the same first number and differ in the second; for example, SPM 4
 * is split into parts 1, 2, 3 and 9. Some properties also carry HL7Format, with either a .NET date
 * pattern as its first argument or other values in its later arguments. The classes have no
 * methods, so any code that fills or writes them works only through these attributes.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.LabsLabCorp
{
    /// <summary>
    /// Holds one SPM segment. Only fields 1, 2, 4, 8, 14, 17 and 18 to 29 have properties;
    /// positions such as 3, 5 to 7 and 9 to 13 have no slot here.
    /// </summary>
    public class Specimen
    {
        [HL7Data("SPM", 1, 0, 0)]
        public string SetID { get; set; }

        [HL7Data("SPM", 2, 0, 0)]
        public string SpecimenID { get; set; }

        /// <summary>
        /// Field 4 is split into four properties by its second number: 1, 2, 3 and 9. Parts 4 to 8
        /// have no property, so OriginalText lands on part 9, the original-text position of HL7's
        /// coded-with-exceptions type.
        /// </summary>
        [HL7Data("SPM", 4, 1, 0)][HL7Format(null, null, null, "Y")]
        public string SpecimenType { get; set; }

        [HL7Data("SPM", 4, 2, 0)][HL7Format(null, null, null, "Y")]
        public string SpecimenTypeText { get; set; }

        [HL7Data("SPM", 4, 3, 0)][HL7Format(null, null, null, "Y")]
        public string CodingSystem { get; set; }

        [HL7Data("SPM", 4, 9, 0)][HL7Format(null, null, null, "Y")]
        public string OriginalText { get; set; }

        /// <summary>
        /// Field 8 is split into parts 1 to 4. Parts 1 and 2 carry no format attribute, while part
        /// 3 carries "L" as the third format value.
        /// </summary>
        [HL7Data("SPM", 8, 1, 0)]
        public string SourceSiteId { get; set; }

        [HL7Data("SPM", 8, 2, 0)]
        public string SourceSiteText { get; set; }

        [HL7Data("SPM", 8, 3, 0)][HL7Format(null, null, "L", null)]
        public string SourceSiteCoding { get; set; }

        /// <summary>
        /// This is the only list-typed property in this file, so part 4 of field 8 maps to a
        /// collection of SPMModifiers instead of a single string.
        /// </summary>
        [HL7Data("SPM", 8, 4, 0)]
        public List<SPMModifiers> sSPMModifiers { get; set; }

        [HL7Data("SPM", 14, 0, 0)]
        public string SpecimenDescription { get; set; }

        /// <summary>
        /// The pattern yyyyMMddHHmm expects twelve digits, from year through minute, with no
        /// separators. The ZCY and ZSA dates use the eight-digit yyyyMMdd pattern instead.
        /// </summary>
        [HL7Data("SPM", 17, 0, 0)][HL7Format("yyyyMMddHHmm")]
        public DateTime CollectionDate { get; set; }

        /// <summary>
        /// Fields 18 to 29 each get a string property with the same format values, so every
        /// position from 18 up to 29 has a mapped slot.
        /// </summary>
        [HL7Data("SPM", 18, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused18 { get; set; }

        [HL7Data("SPM", 19, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused19 { get; set; }

        [HL7Data("SPM", 20, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused20 { get; set; }

        [HL7Data("SPM", 21, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused21 { get; set; }

        [HL7Data("SPM", 22, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused22 { get; set; }

        [HL7Data("SPM", 23, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused23 { get; set; }

        [HL7Data("SPM", 24, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused24 { get; set; }

        [HL7Data("SPM", 25, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused25 { get; set; }

        [HL7Data("SPM", 26, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused26 { get; set; }

        [HL7Data("SPM", 27, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused27 { get; set; }

        [HL7Data("SPM", 28, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused28 { get; set; }

        [HL7Data("SPM", 29, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused29 { get; set; }
    }

    /// <summary>
    /// Holds one ZCI segment, covering fields 1 to 10. Every value, including height, weight, pulse
    /// and blood pressure, is stored as a string, so no number is parsed or checked in this class.
    /// </summary>
    public class ClinicalInfoZCI
    {
        [HL7Data("ZCI", 1, 0, 0)]
        public string Height { get; set; }

        /// <summary>
        /// Field 2 has three parts: the weight itself, a unit part whose third format value is
        /// "LBS", and an ounces part whose third format value is an empty string.
        /// </summary>
        [HL7Data("ZCI", 2, 1, 0)]
        public string Weight { get; set; }

        [HL7Data("ZCI", 2, 2, 0)][HL7Format(null, null, "LBS", "Y")]
        public string WeightOfMeasure { get; set; }

        [HL7Data("ZCI", 2, 3, 0)][HL7Format(null, null, "", "Y")]
        public string Ounces { get; set; }

        /// <summary>
        /// Field 3 is split into parts 1 and 2. Only part 1 has a named meaning here; part 2 is
        /// declared so that the field's second position also has a slot.
        /// </summary>
        [HL7Data("ZCI", 3, 1, 0)][HL7Format(null, null, null, "Y")]
        public string UrineVolume { get; set; }

        [HL7Data("ZCI", 3, 2, 0)][HL7Format(null, null, null, "Y")]
        public string Unused_3_2 { get; set; }

        [HL7Data("ZCI", 4, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Fasting { get; set; }

        [HL7Data("ZCI", 5, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Waist { get; set; }

        /// <summary>
        /// Field 6 holds both blood-pressure readings as parts 1 and 2 of one field, not as two
        /// separate fields.
        /// </summary>
        [HL7Data("ZCI", 6, 1, 0)][HL7Format(null, null, null, "Y")]
        public string BloodPressureSystolic { get; set; }

        [HL7Data("ZCI", 6, 2, 0)][HL7Format(null, null, null, "Y")]
        public string BloodPressureDiastolic { get; set; }

        [HL7Data("ZCI", 7, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Pulse { get; set; }

        [HL7Data("ZCI", 8, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Email { get; set; }

        /// <summary>
        /// DueDate is a plain string with no date pattern, unlike the DateTime properties in the
        /// ZCY and ZSA classes, so its text is kept exactly as received.
        /// </summary>
        [HL7Data("ZCI", 9, 0, 0)][HL7Format(null, null, null, "Y")]
        public string DueDate { get; set; }

        /// <summary>
        /// Field 10 splits the weight into pounds and ounces as parts 1 and 2. This mirrors how
        /// field 2 splits weight and ounces, but here there is no unit part.
        /// </summary>
        [HL7Data("ZCI", 10, 1, 0)][HL7Format(null, null, null, "Y")]
        public string PregWeightPounds { get; set; }

        [HL7Data("ZCI", 10, 2, 0)][HL7Format(null, null, null, "Y")]
        public string PregWeightOunces { get; set; }
    }

    /// <summary>
    /// Holds one ZAP segment: a set id, a question given as key and text in field 2, a case type in
    /// field 3, and a response given as code and value in field 4. None of these properties has a
    /// format attribute.
    /// </summary>
    public class AOEZAP
    {
        [HL7Data("ZAP", 1, 0, 0)]
        public string SetID { get; set; }

        [HL7Data("ZAP", 2, 1, 0)]
        public string QuestionKey { get; set; }

        [HL7Data("ZAP", 2, 2, 0)]
        public string QuestionText { get; set; }

        [HL7Data("ZAP", 3, 0, 0)]
        public string CaseType { get; set; }

        [HL7Data("ZAP", 4, 1, 0)]
        public string ResponseCode { get; set; }

        [HL7Data("ZAP", 4, 2, 0)]
        public string ResponseValue { get; set; }
    }

    /// <summary>
    /// Maps only field 1 of ZCC, split into three parts: type, text and attention line.
    /// </summary>
    public class CourtesyCopyZCC
    {
        [HL7Data("ZCC", 1, 1, 0)]
        public string Type { get; set; }

        [HL7Data("ZCC", 1, 2, 0)]
        public string Text { get; set; }

        [HL7Data("ZCC", 1, 3, 0)]
        public string AttentionLine { get; set; }
    }

    /// <summary>
    /// Holds one ZBL segment with one property for each of fields 1 to 5. Only field 5 has a format
    /// attribute.
    /// </summary>
    public class BloodLeadZBL
    {
        [HL7Data("ZBL", 1, 0, 0)]
        public string Race { get; set; }

        [HL7Data("ZBL", 2, 0, 0)]
        public string Hispanic { get; set; }

        [HL7Data("ZBL", 3, 0, 0)]
        public string BloodLeadType { get; set; }

        [HL7Data("ZBL", 4, 0, 0)]
        public string BloodLeadPurpose { get; set; }

        [HL7Data("ZBL", 5, 0, 0)][HL7Format(null, null, null, "Y")]
        public string Unused_5 { get; set; }
    }

    /// <summary>
    /// Maps fields 1 to 43 of ZCY with one property per field and no gaps. Field 12 is the only
    /// date, and the only property that is not a string.
    /// </summary>
    public class CytologyZCY
    {
        /// <summary>
        /// Most fields here carry "XDefault" as the third format value. Fields 21 to 29 carry an
        /// empty string in that position instead, and field 20 has no format attribute at all.
        /// </summary>
        [HL7Data("ZCY", 1, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Cervix { get; set; }

        [HL7Data("ZCY", 2, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Endocervix { get; set; }

        [HL7Data("ZCY", 3, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string LabiaVulva { get; set; }

        [HL7Data("ZCY", 4, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Vagina { get; set; }

        [HL7Data("ZCY", 5, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Endometrium { get; set; }

        [HL7Data("ZCY", 6, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string SwabSpatula { get; set; }

        [HL7Data("ZCY", 7, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string BrushSpatula { get; set; }

        [HL7Data("ZCY", 8, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string SpatulaAlone { get; set; }

        [HL7Data("ZCY", 9, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string BrushAlone { get; set; }

        [HL7Data("ZCY", 10, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string BroomAlone { get; set; }

        [HL7Data("ZCY", 11, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Other { get; set; }

        /// <summary>
        /// The pattern yyyyMMdd expects eight digits, year, month and day, with no time part, so
        /// this field holds a date only.
        /// </summary>
        [HL7Data("ZCY", 12, 0, 0)][HL7Format("yyyyMMdd")]
        public DateTime LMPDemoDate { get; set; }

        [HL7Data("ZCY", 13, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string None { get; set; }

        [HL7Data("ZCY", 14, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Hyst { get; set; }

        [HL7Data("ZCY", 15, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Coniza { get; set; }

        [HL7Data("ZCY", 16, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string ColpBX { get; set; }

        [HL7Data("ZCY", 17, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string LazerVap { get; set; }

        [HL7Data("ZCY", 18, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Cryo { get; set; }

        [HL7Data("ZCY", 19, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Radiation { get; set; }

        /// <summary>
        /// DatesResults is the only field in this segment with no HL7Format, so it is read without
        /// any of the format values its neighbors carry.
        /// </summary>
        [HL7Data("ZCY", 20, 0, 0)]
        public string DatesResults { get; set; }

        /// <summary>
        /// Fields 21 through 29 form a run that carries an empty string as the third format value
        /// instead of "XDefault".
        /// </summary>
        [HL7Data("ZCY", 21, 0, 0)][HL7Format(null, null, "", null)]
        public string Pregnant { get; set; }

        [HL7Data("ZCY", 22, 0, 0)][HL7Format(null, null, "", null)]
        public string Lactating { get; set; }

        [HL7Data("ZCY", 23, 0, 0)][HL7Format(null, null, "", null)]
        public string OralContraceptives { get; set; }

        [HL7Data("ZCY", 24, 0, 0)][HL7Format(null, null, "", null)]
        public string Menopausal { get; set; }

        [HL7Data("ZCY", 25, 0, 0)][HL7Format(null, null, "", null)]
        public string EstroRX { get; set; }

        [HL7Data("ZCY", 26, 0, 0)][HL7Format(null, null, "", null)]
        public string PMPBleeding { get; set; }

        [HL7Data("ZCY", 27, 0, 0)][HL7Format(null, null, "", null)]
        public string PostPart { get; set; }

        [HL7Data("ZCY", 28, 0, 0)][HL7Format(null, null, "", null)]
        public string IUD { get; set; }

        [HL7Data("ZCY", 29, 0, 0)][HL7Format(null, null, "", null)]
        public string AllOtherPat { get; set; }

        /// <summary>
        /// From field 30 through 43 the third format value returns to "XDefault", matching fields 1
        /// to 19.
        /// </summary>
        [HL7Data("ZCY", 30, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Negative { get; set; }

        [HL7Data("ZCY", 31, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Atypical { get; set; }

        [HL7Data("ZCY", 32, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Dysplasia { get; set; }

        [HL7Data("ZCY", 33, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string CaInSitu { get; set; }

        [HL7Data("ZCY", 34, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Invasive { get; set; }

        [HL7Data("ZCY", 35, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string OtherPrviosInfo { get; set; }

        [HL7Data("ZCY", 36, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Hysterectomy { get; set; }

        [HL7Data("ZCY", 37, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string LabiumMajus { get; set; }

        [HL7Data("ZCY", 38, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string LabiumMinus { get; set; }

        [HL7Data("ZCY", 39, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string Vulva { get; set; }

        [HL7Data("ZCY", 40, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string HysterctomyTotal { get; set; }

        [HL7Data("ZCY", 41, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string HysterctomyPartial { get; set; }

        [HL7Data("ZCY", 42, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string DysplasiaLow { get; set; }

        [HL7Data("ZCY", 43, 0, 0)][HL7Format(null, null, "XDefault", null)]
        public string DysplasiaHigh { get; set; }
    }

    /// <summary>
    /// Holds one ZSA segment, covering fields 1 to 36. Its five DateTime properties all use
    /// yyyyMMdd and each sits inside a field that has several parts, never alone in a field of its
    /// own.
    /// </summary>
    public class MaternalSerumZSA
    {
        [HL7Data("ZSA", 1, 0, 0)]
        public string InsulinDependent { get; set; }

        /// <summary>
        /// Field 2 has four parts: weeks, days, a decimal value, and a date in part 4.
        /// </summary>
        [HL7Data("ZSA", 2, 1, 0)]
        public string GestationalAgeWeeks { get; set; }

        [HL7Data("ZSA", 2, 2, 0)]
        public string GestationalAgeDays { get; set; }

        [HL7Data("ZSA", 2, 3, 0)]
        public string GestationalAgeDecimal { get; set; }

        [HL7Data("ZSA", 2, 4, 0)][HL7Format("yyyyMMdd")]
        public DateTime GestationalAgeDate { get; set; }

        /// <summary>
        /// Fields 3, 4 and 5 share one shape: part 1 is a method string and part 2 is the date that
        /// goes with it.
        /// </summary>
        [HL7Data("ZSA", 3, 1, 0)]
        public string GACalculationMethodLMP { get; set; }

        [HL7Data("ZSA", 3, 2, 0)][HL7Format("yyyyMMdd")]
        public DateTime LMPDate { get; set; }

        [HL7Data("ZSA", 4, 1, 0)]
        public string GACalculationMethodUltraSound { get; set; }

        [HL7Data("ZSA", 4, 2, 0)][HL7Format("yyyyMMdd")]
        public DateTime UltraSoundDate { get; set; }

        [HL7Data("ZSA", 5, 1, 0)]
        public string GACalculationMethodEddEcc { get; set; }

        [HL7Data("ZSA", 5, 2, 0)][HL7Format("yyyyMMdd")]
        public DateTime EddEccDate { get; set; }

        /// <summary>
        /// Fields 6 to 16 are plain strings, each filling a whole field, with no format attribute.
        /// </summary>
        [HL7Data("ZSA", 6, 0, 0)]
        public string NumberOfFetuses { get; set; }

        [HL7Data("ZSA", 7, 0, 0)]
        public string RoutineScreening { get; set; }

        [HL7Data("ZSA", 8, 0, 0)]
        public string PreviousNerualTubeDefects { get; set; }

        [HL7Data("ZSA", 9, 0, 0)]
        public string AdvancedMaternalAge { get; set; }

        [HL7Data("ZSA", 10, 0, 0)]
        public string HistoryDownSyndrome { get; set; }

        [HL7Data("ZSA", 11, 0, 0)]
        public string HistoryCysticFibrosis { get; set; }

        [HL7Data("ZSA", 12, 0, 0)]
        public string OtherIndications { get; set; }

        [HL7Data("ZSA", 13, 0, 0)]
        public string AdditionalInfo { get; set; }

        [HL7Data("ZSA", 14, 0, 0)]
        public string PreviouslyElevatedAFP { get; set; }

        [HL7Data("ZSA", 15, 0, 0)]
        public string ReasonforRepeatEarlyGA { get; set; }

        [HL7Data("ZSA", 16, 0, 0)]
        public string ReasonforRepeatHemolyzed { get; set; }

        /// <summary>
        /// From field 17 onward, every string property carries "Y" as the fourth format value. The
        /// one exception is the date in part 2 of field 17, which has only its date pattern.
        /// </summary>
        [HL7Data("ZSA", 17, 1, 0)][HL7Format(null, null, null, "Y")]
        public string UltraSoundMeasumentCrownRumpLength { get; set; }

        /// <summary>
        /// This is the only date after field 5. It sits between two string parts of field 17, so
        /// its position comes from its second number, 2.
        /// </summary>
        [HL7Data("ZSA", 17, 2, 0)][HL7Format("yyyyMMdd")]
        public DateTime UltraSoundMeasumentCrownRumpDate { get; set; }

        [HL7Data("ZSA", 17, 3, 0)][HL7Format(null, null, null, "Y")]
        public string UltraSoundMeasumentCrownRumpLengthTwinB { get; set; }

        [HL7Data("ZSA", 18, 1, 0)][HL7Format(null, null, null, "Y")]
        public string NuchalTranslucency { get; set; }

        [HL7Data("ZSA", 18, 2, 0)][HL7Format(null, null, null, "Y")]
        public string NuchalTranslucencyTwinB { get; set; }

        [HL7Data("ZSA", 19, 1, 0)][HL7Format(null, null, null, "Y")]
        public string DonorEgg { get; set; }

        [HL7Data("ZSA", 19, 2, 0)][HL7Format(null, null, null, "Y")]
        public string AgeofEggDonor { get; set; }

        [HL7Data("ZSA", 19, 3, 0)][HL7Format(null, null, null, "Y")]
        public string TypeofEggDonor { get; set; }

        [HL7Data("ZSA", 20, 0, 0)][HL7Format(null, null, null, "Y")]
        public string PriorDownSyndromeONTD { get; set; }

        [HL7Data("ZSA", 21, 0, 0)][HL7Format(null, null, null, "Y")]
        public string PriorFirstTrimesterTesting { get; set; }

        [HL7Data("ZSA", 22, 0, 0)][HL7Format(null, null, null, "Y")]
        public string PriorSecondTrimesterTesting { get; set; }

        [HL7Data("ZSA", 23, 0, 0)][HL7Format(null, null, null, "Y")]
        public string FHXNTD { get; set; }

        [HL7Data("ZSA", 24, 0, 0)][HL7Format(null, null, null, "Y")]
        public string PriorPregwithDownSyndrome { get; set; }

        /// <summary>
        /// Field 25 holds three separate parts, one for each chorionicity choice, instead of one
        /// coded value.
        /// </summary>
        [HL7Data("ZSA", 25, 1, 0)][HL7Format(null, null, null, "Y")]
        public string ChorionicityMonochorionic { get; set; }

        [HL7Data("ZSA", 25, 2, 0)][HL7Format(null, null, null, "Y")]
        public string ChorionicityDichorionic { get; set; }

        [HL7Data("ZSA", 25, 3, 0)][HL7Format(null, null, null, "Y")]
        public string ChorionicityUnknown { get; set; }

        /// <summary>
        /// Field 26 has six parts, all describing the sonographer: last name, first name, id and
        /// three further values.
        /// </summary>
        [HL7Data("ZSA", 26, 1, 0)][HL7Format(null, null, null, "Y")]
        public string SonographerLName { get; set; }

        [HL7Data("ZSA", 26, 2, 0)][HL7Format(null, null, null, "Y")]
        public string SonographerFName { get; set; }

        [HL7Data("ZSA", 26, 3, 0)][HL7Format(null, null, null, "Y")]
        public string SonographerID { get; set; }

        [HL7Data("ZSA", 26, 4, 0)][HL7Format(null, null, null, "Y")]
        public string SonographerNTQR { get; set; }

        [HL7Data("ZSA", 26, 5, 0)][HL7Format(null, null, null, "Y")]
        public string SonographerFMF { get; set; }

        [HL7Data("ZSA", 26, 6, 0)][HL7Format(null, null, null, "Y")]
        public string SonographerOrg { get; set; }

        [HL7Data("ZSA", 27, 0, 0)][HL7Format(null, null, null, "Y")]
        public string SiteNumber { get; set; }

        [HL7Data("ZSA", 28, 0, 0)][HL7Format(null, null, null, "Y")]
        public string ReadingPhysID { get; set; }

        [HL7Data("ZSA", 29, 0, 0)][HL7Format(null, null, null, "Y")]
        public string AdvancedMaternalAgeAdjusted { get; set; }

        [HL7Data("ZSA", 30, 0, 0)][HL7Format(null, null, null, "Y")]
        public string PositiveMaternalSerum { get; set; }

        [HL7Data("ZSA", 31, 0, 0)][HL7Format(null, null, null, "Y")]
        public string PrevPregnancyAneuploidy { get; set; }

        [HL7Data("ZSA", 32, 0, 0)][HL7Format(null, null, null, "Y")]
        public string FamHistofChromAbn { get; set; }

        [HL7Data("ZSA", 33, 0, 0)][HL7Format(null, null, null, "Y")]
        public string UltraSoundFindings { get; set; }

        [HL7Data("ZSA", 34, 0, 0)][HL7Format(null, null, null, "Y")]
        public string ParentalBalanceRT { get; set; }

        [HL7Data("ZSA", 35, 0, 0)][HL7Format(null, null, null, "Y")]
        public string PretestCounseling { get; set; }

        [HL7Data("ZSA", 36, 0, 0)][HL7Format(null, null, null, "Y")]
        public string CellFreeDNATest { get; set; }
    }

    /// <summary>
    /// Holds one ZPM segment, covering fields 1 to 10. Field 6 is split into nine parts; all other
    /// fields are plain strings.
    /// </summary>
    public class Medication
    {
        [HL7Data("ZPM", 1, 0, 0)]
        public string SetID { get; set; }

        [HL7Data("ZPM", 2, 0, 0)]
        public string Component { get; set; }

        [HL7Data("ZPM", 3, 0, 0)]
        public string Brand { get; set; }

        [HL7Data("ZPM", 4, 0, 0)]
        public string Dosage { get; set; }

        [HL7Data("ZPM", 5, 0, 0)]
        public string Frequency { get; set; }

        /// <summary>
        /// Parts 1 to 3 of field 6 hold a code, its description and its source, following the order
        /// of HL7's coded types.
        /// </summary>
        [HL7Data("ZPM", 6, 1, 0)]
        public string CodeIdentifier { get; set; }

        [HL7Data("ZPM", 6, 2, 0)]
        public string Description { get; set; }

        [HL7Data("ZPM", 6, 3, 0)]
        public string Source { get; set; }

        /// <summary>
        /// Parts 4 to 8 of field 6 are declared only to fill those positions, so that DrugName
        /// lands on part 9, the original-text slot of HL7's coded-with-exceptions type.
        /// </summary>
        [HL7Data("ZPM", 6, 4, 0)][HL7Format(null, null, null, "Y")]
        public string Unused_6_4 { get; set; }

        [HL7Data("ZPM", 6, 5, 0)][HL7Format(null, null, null, "Y")]
        public string Unused_6_5 { get; set; }

        [HL7Data("ZPM", 6, 6, 0)][HL7Format(null, null, null, "Y")]
        public string Unused_6_6 { get; set; }

        [HL7Data("ZPM", 6, 7, 0)][HL7Format(null, null, null, "Y")]
        public string Unused_6_7 { get; set; }

        [HL7Data("ZPM", 6, 8, 0)][HL7Format(null, null, null, "Y")]
        public string Unused_6_8 { get; set; }

        [HL7Data("ZPM", 6, 9, 0)]
        public string DrugName { get; set; }

        /// <summary>
        /// Fields 7 to 10 are four separate medication-list indicators, each stored as its own
        /// string field.
        /// </summary>
        [HL7Data("ZPM", 7, 0, 0)]
        public string NoMedicationUse { get; set; }

        [HL7Data("ZPM", 8, 0, 0)]
        public string MedicationListNotProvided { get; set; }

        [HL7Data("ZPM", 9, 0, 0)]
        public string MedicationListProvided { get; set; }

        [HL7Data("ZPM", 10, 0, 0)]
        public string MedicationListAttached { get; set; }
    }
}
