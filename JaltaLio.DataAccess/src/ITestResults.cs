/*
 * Declares test result access: a combo-box lookup by LOINC number, a single-row read, insert,
 * update, and a delete that also takes the patient id.
 */
namespace JaltaLio.DataAccess
{
    using System;
    using System.Data;

    public interface ITestResults : IDataAccessObject
    {
        DataSet GetByLoincNumberForComboBox(string strLoincNumber);
        DataRow GetById(int nTestResultId);
        /// <summary>
        /// Insert has twenty-one parameters, and strAbnormalFlags is optional with an empty-string
        /// default. nTestNameId comes before nPatientId here but after it in Update, so positional
        /// calls need care.
        /// </summary>
        int Insert(int nTestNameId, int nSubTestNameId, int nPatientId, double dNumericalResult, string strUnit,
             bool bInRange, string strTextResult, string strReferenceRange, string strComment,
             int nLabResultId, DateTime dTestDate, int nTestNameId2, int nUnitOfMeasureId, int nAbnormalFlagId, int nResultStatusId,
             string strLoincNumber, string strLoincDescription, string strPanelLoincNumber, string strPanelLoincCommonName, string order,
             string strAbnormalFlags = "");
        /// <summary>
        /// Update has no LOINC number, order or abnormal-flags parameter, so this interface cannot
        /// change those values after insert.
        /// </summary>
        void Update(int nTestResultId, int nPatientId, int nTestNameId, int nSubTestNameId, double dNumericalResult, string strUnit,
             bool bInRange, string strTextResult, string strReferenceRange, string strComment,
             int nLabResultId, DateTime dTestDate, int nTestNameId2, int nUnitOfMeasureId, int nAbnormalFlagId, int nResultStatusId
             , string strLoincDescription, string strPanelLoincNumber, string strPanelLoincCommonName);

        void Delete(int nPatientId, int nTestResultId);
    }
}
