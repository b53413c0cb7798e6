/*
 * Declares the data-access contract for a patient's immunization records. It has several
 * patient-scoped DataSet reads, shaped for a list view, for HL7 and PD1 output, and for a general
 * query, plus a single-row read, vaccine checks, inserts, updates and delete. Insert and Update
 * share one long list of order, administration, registry and vaccine-information-statement fields,
 * while InsertInfo takes a short subset. Write members carry tracing attributes tied to the
 * patient and immunization ids.
 */
using System;
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalImmunizations : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataSet GetByPatientForHl7(int nPatientId);
        DataSet GetByPatientForPD1(int nPatientId);
        /// <summary>
        /// Both flags default to false, and the defaults come from this interface at call sites
        /// typed by it, so a call with only nPatientId passes false for bOnlyActive and bOrderBy.
        /// </summary>
        DataSet GetByPatientId(int nPatientId, bool bOnlyActive = false, bool bOrderBy = false);
        /// <summary>
        /// Unlike the other GetById members in these interfaces, this lookup takes the patient id
        /// as well as the immunization id.
        /// </summary>
        DataRow GetById(int nImmunizationId, int nPatientId);

        bool HasVaccineIdByPatientId(Int32 nPatientId);
        /// <summary>
        /// Counts by patient and vaccine name, using a date of birth and a minimum and a maximum
        /// day count. iMinDays and iMaxDays are both int, so their order must be kept.
        /// </summary>
        int GetVaccineCount(int iPatientID, string strVaccineName, System.DateTime dtDOB, int iMinDays, int iMaxDays);

        /// <summary>
        /// After Active, the fields fall into groups: order data, administration data, registry
        /// status with three matching effective dates, then three triples, each an int statement
        /// with a published date and a presented date. Update repeats all of them in this order.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalImmunizationId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, System.DateTime dtExpirationDate, int nImmunization, int VaccineId, DateTime VaccineStartDate,
                            string AdministeredAmount, string AdministeredUnit, string VaccineLotNumber, string ManufacturerName, string ManufacturerCode,
                            bool Active, System.DateTime dtOrderDate, int nOrderProviderId, string strAdminStatus,
                                int nAdminRouteId, int nAdminSiteId, int nAdminProviderId, int nRegStatusId, int nRegPublicityCodeId,
                                bool bRegProtection, int nFundingProgramId, int nRefusalReasonId, int nEntereduserId, int nManufacturerId,
                                System.DateTime RegistryStatusEffectiveDate, System.DateTime RegistryPublicityCodeEffectiveDate, System.DateTime RegistryProtectionEffectiveDate,
                                int VaccineInfoStatement1, System.DateTime PublishedDate1, System.DateTime PresentedDate1,
                                int VaccineInfoStatement2, System.DateTime PublishedDate2, System.DateTime PresentedDate2,
                                int VaccineInfoStatement3, System.DateTime PublishedDate3, System.DateTime PresentedDate3);

        /// <summary>
        /// InsertInfo also returns an int under the same TracingParameterSet as Insert. It takes
        /// generic dates dtDate1 to dtDate3 instead of the expiration date, stops at the order
        /// date, and leaves out the provider, registry and statement fields.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalImmunizationId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int InsertInfo(int nPatientId, System.DateTime dtDate1, System.DateTime dtDate2, System.DateTime dtDate3, int nImmunization, int VaccineId, DateTime VaccineStartDate,
                            string AdministeredAmount, string AdministeredUnit, string VaccineLotNumber, string ManufacturerName, string ManufacturerCode,
                            bool Active, System.DateTime dtpOrderDate);

        /// <summary>
        /// In place of Insert's nImmunization, Update takes two ids: nCImmunizationId, which the
        /// tracing attribute names, and nImmunizationId. Both are int, so a positional mistake
        /// still compiles.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalImmunizationId, "nCImmunizationId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, System.DateTime dtExpirationDate, int nCImmunizationId, int nImmunizationId, int VaccineId, DateTime VaccineStartDate,
                            string AdministeredAmount, string AdministeredUnit, string VaccineLotNumber, string ManufacturerName, string ManufacturerCode,
                            bool Active, System.DateTime dtOrderDate, int nOrderProviderId, string strAdminStatus,
                                int nAdminRouteId, int nAdminSiteId, int nAdminProviderId, int nRegStatusId, int nRegPublicityCodeId,
                                bool bRegProtection, int nFundingProgramId, int nRefusalReasonId, int nEntereduserId, int nManufacturerId,
                                System.DateTime RegistryStatusEffectiveDate, System.DateTime RegistryPublicityCodeEffectiveDate, System.DateTime RegistryProtectionEffectiveDate,
                                int VaccineInfoStatement1, System.DateTime PublishedDate1, System.DateTime PresentedDate1,
                                int VaccineInfoStatement2, System.DateTime PublishedDate2, System.DateTime PresentedDate2,
                                int VaccineInfoStatement3, System.DateTime PublishedDate3, System.DateTime PresentedDate3);
        /// <summary>
        /// Changes only the start date, keyed by nCImmunizationId with no patient id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalImmunizationId, "nCImmunizationId")]
        void UpdateStartDate(int nCImmunizationId, System.DateTime dtDate);
        /// <summary>
        /// Here the record id argument is named nImmunizationId, not nCImmunizationId as in Update,
        /// and the tracing attribute uses that name.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalImmunizationId, "nImmunizationId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nImmunizationId);
    }
}
