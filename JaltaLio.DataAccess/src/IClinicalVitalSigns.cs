/*
 * Defines the data access for a patient's vital sign entries. The list-view and info reads take a
 * culture code along with the patient, while the chart read and the plain per-patient read do not,
 * and GetById returns one DataRow. Insert and Update take the same long run of measurements, and
 * Update adds the record id right after the patient id. Many neighbouring parameters share the
 * type int or double, so the compiler will not catch swapped arguments and callers must keep the
 * order exact.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalVitalSigns : IDataAccessObject
    {

        DataSet GetByPatientForListView(int nPatientId, string strCultureCode);

        DataSet GetByPatientForChart(int nPatientId);

        DataRow GetById(int nCVitalSignID);

        /// <summary>
        /// This read takes a date as well as the patient and culture code, unlike the other
        /// per-patient reads.
        /// </summary>
        DataSet GetInfoByPatientId(int nPatientId, DateTime  dt, string strCultureCode);

        DataSet GetByPatientId(int nPatientId);

        [TracingParameterSet(TracingParameter.CurrentClinicalVitalSignId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, System.DateTime dtEntry, int nHeight, double dWeight, int nBPSystolic, int nBPDiastolic, int nPulse, int nRespiratory, double dTemp, string strTempMethod, double dBMI, double dBSA, double dHemoglobine, double dHeightCm, double dWeightKg, double dBFPercent, int ageYears, int ageInMonths, double head, double waist, double ph, int nSkinTypeId, double dOSPercent);

        /// <summary>
        /// Returns a yes/no answer for one patient and one date. The patient parameter here is
        /// named iPatientID rather than nPatientId.
        /// </summary>
        bool WasBloodPressureTaken(int iPatientID, DateTime dtCheck);

        [TracingParameterReplace(TracingParameter.CurrentClinicalVitalSignId, "nCVitalSignID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nCVitalSignID, System.DateTime dtEntry, int nHeight, double dWeight, int nBPSystolic, int nBPDiastolic, int nPulse, int nRespiratory, double dTemp, string strTempMethod, double dBMI, double dBSA, double dHemoglobine, double dHeightCm, double dWeightKg, double dBFPercent, int ageYears, int ageInMonths, double head, double waist, double ph, int nSkinTypeId, double dOSPercent);

        [TracingParameterReplace(TracingParameter.CurrentClinicalVitalSignId, "nCVitalSignID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCVitalSignID);
    }
}
