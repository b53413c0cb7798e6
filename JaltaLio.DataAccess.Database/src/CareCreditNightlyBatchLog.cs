/*
 * Writes entries to the CareCreditNightlyBatchLog table but skips an entry when the same patient
 * already has the same message on the current database date. As a result, repeated runs on one day
 * log each message at most once per patient. Insert returns the count from Client.Execute, or 0
 * when the entry is skipped.
 */
namespace JaltaLio.DataAccess.Database
{
    using System.Data;

    public class CareCreditNightlyBatchLog : DataAccessObject
    {
        public int Insert(int PatientId, string Message, bool IsError)
        {
            int nResult = 0;
            if (!Exist(PatientId, Message))
            {
                string strSQL = "INSERT INTO CareCreditNightlyBatchLog (EntryDate, PatientId, Message, IsError) VALUES (NOW(), ?PatientId, ?Message, ?IsError)";
                nResult = Client.Execute(strSQL, new System.Collections.Generic.Dictionary<string, object>() { { "?PatientId", PatientId }, { "?Message", Message }, { "?IsError", IsError } });
            }
            return nResult;
        }

        private bool Exist(int PatientId, string Message)
        {
            // Both sides are cast to DATE, so an entry from earlier today counts as a duplicate
            // and one from yesterday does not.
            string strSQL = "SELECT COUNT(*) FROM CareCreditNightlyBatchLog WHERE CAST(EntryDate AS DATE) = CAST(NOW() AS DATE) AND PatientId = ?PatientId AND Message = ?Message";
            int Exists = Client.GetValue<int>(strSQL, new System.Collections.Generic.Dictionary<string, object>() { { "?PatientId", PatientId }, { "?Message", Message } });
            return Exists > 0;
        }
    }
}
