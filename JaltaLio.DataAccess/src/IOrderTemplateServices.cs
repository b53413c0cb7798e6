/*
 * Declares order template services in two forms. Full services carry result time, LOINC, clinical
 * reminder, instruction and indication fields. Lab tests are tied to a profile row and carry only
 * name, detail and a disabled flag.
 */
namespace JaltaLio.DataAccess
{
    public interface IOrderTemplateServices : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nOrderTemplateId, string strServiceName, string strServiceDetail, bool bDisabled, int nResultTimeUnits, int nResultTimeType, int nLoincId, bool ClinicalReminder, int RemindedUserId, int RemindedTime, int RemindedInterval, string strInstructions, string strIndications);
        /// <summary>
        /// Lab tests use this separate InsertLabTest/UpdateLabTest pair rather than Insert and
        /// Update.
        /// </summary>
        int InsertLabTest(int nOrderTemplateId, int nProfileRowId, string strServiceName, string strServiceDetail, bool bDisabled);
        void UpdateLabTest(int nServiceId, string strServiceName, string strServiceDetail, bool bDisabled);
        void Update(int nServiceId, int nOrderTemplateId, string strServiceName, string strServiceDetail, bool bDisabled, int nResultTimeUnits, int nResultTimeType, int nLoincId, bool ClinicalReminder, int RemindedUserId, int RemindedTime, int RemindedInterval, string strInstructions, string strIndications);
        /// <summary>
        /// Returns a single DataRow rather than a DataSet.
        /// </summary>
        System.Data.DataRow GetByServiceId(int nServiceId);
    }
}
