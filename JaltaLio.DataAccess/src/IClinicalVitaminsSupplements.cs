/*
 * Defines the data access for a patient's vitamin and supplement entries. The per-patient read
 * takes active-only and none-indicated filters, and the none-indicated and up-to-date cases have
 * their own insert and update calls. No member carries a tracing attribute. Delete takes the
 * record id before the patient id, which is the reverse of UpdateNoneIndicated and UpdateUpToDate.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalVitaminsSupplements : IDataAccessObject
    {

        DataRow GetById(int nId);

        DataSet GetByPatientIdForListView(int nPatientId);

        DataSet GetByPatientId(int nPatientId, bool bActiveOnly, bool bIncludeNoneIndicated);

        int Insert(int nPatientId, System.DateTime dtEntryDate, bool bActive, string strDescription, string strBrand, string strInstructions, string strFullscriptClinicId, string strFullscriptTreatmentPlanId, string strFullscriptVariantId, Nullable<int> nFullscriptQuantityRecommended);

        int InsertNoneIndicated(int nPatientId);
        int InsertUpToDate(int nPatientId);

        void Update(int nId, int nPatientId, System.DateTime dtEntryDate, bool bActive, string strDescription, string strBrand, string strInstructions, Nullable<int> nFullscriptQuantityRecommended);

        void UpdateNoneIndicated(int nPatientId, int nId, System.DateTime dtEntryDate);
        void UpdateUpToDate(int nPatientId, int nId, System.DateTime dtEntryDate);

        void Delete(int nId, int nPatientId);
    }
}
