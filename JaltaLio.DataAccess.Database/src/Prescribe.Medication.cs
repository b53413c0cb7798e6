/*
 * Carries one drug record of the prescribe service as settable properties with no logic of its
 * own. DrugID is the one required number. The other ids are nullable, so an absent value stays
 * null, and dates and type ids are held as text.
 */
namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// A row of prescribeservice.medications; its properties are the columns of the returned table.
    /// </summary>
    public class Medication
    {
        /// <summary>
        /// Non-nullable, unlike the other ids, so an unset value reads as 0.
        /// </summary>
        public int DrugID { get; set; }
        public int? DrugSubID1 { get; set; }
        public int? DrugNameID { get; set; }
        public string DrugName { get; set; }
        public string DrugNameActive { get; set; }
        public int? DrugRouteID { get; set; }
        public int? DrugDosageFormID { get; set; }
        public string Strength { get; set; }
        public string StrengthUOM { get; set; }
        public string Route { get; set; }
        public string DosageForm { get; set; }
        public string GenericName { get; set; }
        public string DosageFormOverride { get; set; }
        public string DeaClassCode { get; set; }
        public string DeaClassDescription { get; set; }
        public string DeaMultiSourceCode { get; set; }
        public string DeaMultiSourceDescription { get; set; }
        public string DeaGenericNamedCode { get; set; }
        public string DeaGenericNamedDescription { get; set; }
        public string DeaLegendCode { get; set; }
        public string DeaLegendDescription { get; set; }
        public string GenericDeaGenericNamedCode { get; set; }
        public string TheraputicCategory { get; set; }
        public string DrugInfo { get; set; }
        public string GenericDrugNameOverride { get; set; }
        /// <summary>
        /// Nullable; null means no formulary drug id is set.
        /// </summary>
        public int? FormularyDrugID { get; set; }
        public string Manufacturer { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// A string here, while Pharmacy and Allergy keep TouchDate as a nullable DateTime.
        /// </summary>
        public string TouchDate { get; set; }
        public string DrugTypeID { get; set; }
        public string NDC { get; set; }
    }
}
