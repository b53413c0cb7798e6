/*
 * Wraps the TestResults web resources for individual lab result rows. Each method packs its
 * arguments into a new dictionary keyed by parameter name and passes it, with a resource path and
 * an HTTP verb name, to the Client inherited from DataAccessObject. Reads go through GetDataSet or
 * GetDataRow, and writes go through Execute. Insert returns the int that Execute<int> yields. No
 * state is kept between calls, and none of these writes clears a CacheClient entry.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    ///
    /// </summary>
    /// <seealso cref="ITestResults" />
    public class TestResults : DataAccessObject, ITestResults
    {
        /// <summary>
        ///
        /// </summary>
        /// <param name="strLoincNumber"></param>
        /// <returns></returns>
        public new DataSet GetByLoincNumberForComboBox(string strLoincNumber)
        {
            // The LOINC number goes into the dictionary exactly as given, including null or an
            // empty string, because nothing here checks it first.
            var parameters = new Dictionary<string, object> {
                { "strLoincNumber", strLoincNumber }
            };

            // The GetByLoincNumberForComboBox sub-path with GET yields a whole DataSet rather than
            // one row, so a code with several matches comes back as several rows.
            return Client.GetDataSet("TestResults/GetByLoincNumberForComboBox", "GET", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTestResultId"></param>
        /// <returns></returns>
        public new DataRow GetById(int nTestResultId)
        {
            // The dictionary is built with collection-initializer syntax, which calls Add for each
            // pair. Adding the same key twice in any of these initializers would throw
            // ArgumentException at run time.
            var parameters = new Dictionary<string, object> {
                { "nTestResultId", nTestResultId }
            };
            // GetById uses the bare "TestResults" path that Insert, Update and Delete also use.
            // Only the verb (GET here) and the keys sent tell the four apart.
            return Client.GetDataRow("TestResults", "GET", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTestNameId"></param>
        /// <param name="strLoincNumber"></param>
        /// <param name="nSubTestNameId"></param>
        /// <param name="nPatientId"></param>
        /// <param name="dNumericalResult"></param>
        /// <param name="strUnit"></param>
        /// <param name="bInRange"></param>
        /// <param name="strTextResult"></param>
        /// <param name="strReferenceRange"></param>
        /// <param name="strComment"></param>
        /// <param name="nLabResultId"></param>
        /// <param name="dTestDate"></param>
        /// <param name="nTestNameId2"></param>
        /// <param name="nUnitOfMeasureId"></param>
        /// <param name="nAbnormalFlagId"></param>
        /// <param name="nResultStatusId"></param>
        /// <param name="strLoincDescription"></param>
        /// <param name="strPanelLoincNumber"></param>
        /// <param name="strPanelLoincCommonName"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public new int Insert(int nTestNameId, int nSubTestNameId, int nPatientId,
            double dNumericalResult, string strUnit, bool bInRange, string strTextResult, string strReferenceRange,
            string strComment, int nLabResultId, DateTime dTestDate, int nTestNameId2,
            int nUnitOfMeasureId, int nAbnormalFlagId, int nResultStatusId, string strLoincNumber, string strLoincDescription,
            string strPanelLoincNumber, string strPanelLoincCommonName, string order, string strAbnormalFlags = "")
        {
            // Entry order does not follow the signature, where strLoincNumber sits in the middle
            // and is sent like any other key. strAbnormalFlags is optional, so when a caller omits
            // it the key still goes out, holding an empty string.
            var parameters = new Dictionary<string, object> {
                { "nTestNameId", nTestNameId },
                { "nPatientId", nPatientId },
                { "nSubTestNameId", nSubTestNameId },
                { "dNumericalResult", dNumericalResult },
                { "strUnit", strUnit },
                { "bInRange", bInRange },
                { "strTextResult", strTextResult },
                { "strReferenceRange", strReferenceRange },
                { "strComment", strComment },
                { "nLabResultId", nLabResultId },
                { "dTestDate", dTestDate },
                { "nTestNameId2", nTestNameId2 },
                { "nUnitOfMeasureId", nUnitOfMeasureId },
                { "nAbnormalFlagId", nAbnormalFlagId },
                { "strAbnormalFlags", strAbnormalFlags },
                { "nResultStatusId", nResultStatusId },
                { "strLoincNumber", strLoincNumber },
                { "strLoincDescription", strLoincDescription },
                { "strPanelLoincNumber", strPanelLoincNumber },
                { "strPanelLoincCommonName", strPanelLoincCommonName },
                { "order", order }
            };

            // Execute<int> with POST yields the int kept in nId and handed back unchanged. No
            // argument is validated locally before the call.
            var nId = Client.Execute<int>("TestResults", "POST", parameters);
            return nId;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTestResultId"></param>
        /// <param name="nTestNameId"></param>
        /// <param name="nSubTestNameId"></param>
        /// <param name="nPatientId"></param>
        /// <param name="dNumericalResult"></param>
        /// <param name="strUnit"></param>
        /// <param name="bInRange"></param>
        /// <param name="strTextResult"></param>
        /// <param name="strReferenceRange"></param>
        /// <param name="strComment"></param>
        /// <param name="nLabResultId"></param>
        /// <param name="dTestDate"></param>
        /// <param name="nTestNameId2"></param>
        /// <param name="nUnitOfMeasureId"></param>
        /// <param name="nAbnormalFlagId"></param>
        /// <param name="nResultStatusId"></param>
        /// <param name="strLoincDescription"></param>
        /// <param name="strPanelLoincNumber"></param>
        /// <param name="strPanelLoincCommonName"></param>
        public new void Update(int nTestResultId, int nPatientId, int nTestNameId, int nSubTestNameId, double dNumericalResult,
            string strUnit, bool bInRange, string strTextResult, string strReferenceRange,
            string strComment, int nLabResultId, DateTime dTestDate, int nTestNameId2, int nUnitOfMeasureId, int nAbnormalFlagId, 
            int nResultStatusId, string strLoincDescription, string strPanelLoincNumber, string strPanelLoincCommonName)
        {
            // Update's signature puts nPatientId before nTestNameId, the reverse of Insert, so
            // positional callers must follow this order. The keys here leave out strLoincNumber,
            // strAbnormalFlags and order, which Insert sends, so this method does not carry those
            // three values.
            var parameters = new Dictionary<string, object> {
                { "nTestNameId", nTestNameId },
                { "nPatientId", nPatientId },
                { "nSubTestNameId", nSubTestNameId },
                { "dNumericalResult", dNumericalResult },
                { "strUnit", strUnit },
                { "bInRange", bInRange },
                { "strTextResult", strTextResult },
                { "strReferenceRange", strReferenceRange },
                { "strComment", strComment },
                { "nLabResultId", nLabResultId },
                { "nTestResultId", nTestResultId },
                { "dTestDate", dTestDate },
                { "nTestNameId2", nTestNameId2 },
                { "nUnitOfMeasureId", nUnitOfMeasureId },
                { "nAbnormalFlagId", nAbnormalFlagId },
                { "nResultStatusId", nResultStatusId },
                { "strLoincDescription", strLoincDescription },
                { "strPanelLoincNumber", strPanelLoincNumber },
                { "strPanelLoincCommonName", strPanelLoincCommonName }
            };
            // PUT on the same bare path; nTestResultId among the keys marks the row, and the void
            // Execute returns nothing to check.
            Client.Execute("TestResults", "PUT", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nTestResultId"></param>
        public new void Delete(int nPatientId, int nTestResultId)
        {
            // Delete sends the patient id together with the result id, so callers need both
            // values, not the result id alone.
            var parameters = new Dictionary<string, object> {
                { "nPatientId", nPatientId },
                { "nTestResultId",  nTestResultId }
            };

            // DELETE on the bare path with no return value and no cache clearing afterwards.
            Client.Execute("TestResults", "DELETE", parameters);
        }

    }

}
