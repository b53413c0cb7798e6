namespace JaltaLio.DataAccess.Database
{
    using System.Collections.Generic;
    using System.Data;

    public class PatientsCareCredit : DataAccessObject, IPatientsCareCredit
    {
        /// <summary>
        /// Get patient's CareCredit information with its PatientId
        /// </summary>
        /// <param name="nPatientId">PatientId as integer that is used to get patient's information</param>
        /// <returns>DataSet that contains patient's care credit information</returns>
        public DataSet GetByPatientId(int nPatientId)
        {
            // Returns every column and row the table holds for this patient; the DataSet is empty
            // when the patient has none.
            string strSql = "SELECT * FROM PatientsCareCredit WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataSet(strSql, dictParams);
        }

        /// <summary>
        /// Inserts patient's CareCredit information into PatientsCareCredit table.
        /// The PatientId has to be matched with existing ones to keep the referential integrity.
        /// </summary>
        /// <param name="patientId">The patient's id as integer</param>
        /// <param name="accountNumber">The credit account number as string</param>
        /// <param name="creditLimit">Credit limit as double</param>
        /// <param name="currentBalance">Current balance as double</param>
        /// <param name="openTuBuy">The amount to buy as double</param>
        public void Insert(int patientId, string accountNumber, double creditLimit, double currentBalance, double openTuBuy)
        {
            // MySQL REPLACE deletes any row that shares a primary or unique key with the new
            // values and then inserts, so a repeat call overwrites that row. LastCompletedDate
            // comes from the database server clock, not the caller.
            string strSql = "REPLACE INTO PatientsCareCredit (PatientId, AccountNumber, CreditLimit, CurrentBalance, OpenTuBuy, LastCompletedDate) " +
                "VALUES(?patientId, ?accountNumber, ?creditLimit, ?currentBalance, ?openTuBuy, NOW())";
            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?patientId", patientId },
                { "?accountNumber", accountNumber },
                { "?creditLimit", creditLimit },
                { "?currentBalance", currentBalance },
                { "?openTuBuy", openTuBuy }
            };

            Client.Execute(strSql, dictParams);
        }
    }
}
