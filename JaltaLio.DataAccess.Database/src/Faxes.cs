using System.Data;
using System.Collections.Generic;
using System;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    public class Faxes : DataAccessObject, IFaxes
    {
        /// <summary>
        /// Insert new fax
        /// </summary>
        /// <param name="strTransactionId">Transaction Id</param>
        /// <param name="strTable">Table name where record belongs to</param>
        /// <param name="nRecordId">Record Id where record belongs to</param>
        /// <param name="strTo">To fax number</param>
        /// <returns>Number of rows affected</returns>
        public int Insert(string strTransactionId, string strTable, int nRecordId, string strTo, string strFax_Id)
        {
            string strSQL = "INSERT INTO faxes(TransactionId, `Table`, RecordId, CreatedDate, CreatedUserId, `To`, Fax_Id) VALUES(?TransactionId, ?Table, ?RecordId, NOW(), ?CreatedUserId, ?To, ?Fax_Id)";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?TransactionId", strTransactionId},
                {"?Table", strTable},
                {"?RecordId", nRecordId},
                {"?CreatedUserId", Client.LoggedUserId},
                {"?To", strTo},
                {"?Fax_Id", strFax_Id}
            };
            return Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Updates the transaction Id for the given fax record
        /// </summary>
        /// <param name="nFaxId">Fax ID</param>
        /// <param name="strTransactionId">Transaction ID</param>
        public void UpdateTransactionId(int nFaxId, string strTransactionId, string strFax_Id)
        {
            string strSQL = "UPDATE Faxes SET TransactionId = ?TransactionId, Status = 0, Fax_Id = ?Fax_Id WHERE FaxId=?FaxId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?TransactionId", strTransactionId},
                {"?Fax_Id", strFax_Id},
                {"?FaxId", nFaxId}
            };
            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Updates fax as sent (Status 1).
        /// </summary>
        /// <param name="nFaxId">FaxId</param>
        /// <param name="dtSentDate">Sent date</param>
        public void UpdateAsSent(int nFaxId, DateTime dtSentDate)
        {
            string strSQL = "UPDATE Faxes SET Status=1, SentDate=?SentDate WHERE FaxId=?FaxId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?FaxId", nFaxId},
                {"?SentDate", dtSentDate}
            };
            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Updates fax as error (Status 2). Also writes in the fax return message text.
        /// </summary>
        /// <param name="nFaxId">FaxId</param>
        /// <param name="strReturnMessage">Fax return message</param>
        public void UpdateAsError(int nFaxId, string strReturnMessage)
        {
            string strSQL = "UPDATE Faxes SET Status = 2, ErrorDate = NOW(), ReturnMessage = ?ReturnMessage WHERE FaxId = ?FaxId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?ReturnMessage", strReturnMessage},
                {"?FaxId", nFaxId}
            };
            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Updates fax as cancelled (Status 3). Also writes the current date in the cancelled date column.
        /// </summary>
        /// <param name="nFaxId">FaxId</param>
        public void UpdateAsCancelled(int nFaxId)
        {
            string strSQL = "UPDATE Faxes SET Status = 3, CanceledDate = NOW(), CanceledUserId = ?UserId WHERE FaxId = ?FaxId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?FaxId", nFaxId},
                {"?UserId", Client.LoggedUserId}
            };
            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Gets fax by ID
        /// </summary>
        /// <param name="nFaxId">ID</param>
        /// <returns>Datarecord</returns>
        public DataRow GetById(int nFaxId)
        {
            string strSQL = "SELECT faxes.*, tasks.deadline FROM faxes LEFT JOIN tasks ON faxes.faxid = tasks.faxid WHERE faxes.FaxId=?FaxId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?FaxId", nFaxId}
            };
            // The left join on tasks can return more than one row for a fax that has several
            // tasks; only the row Client.GetDataRow returns is used.
            return Client.GetDataRow(strSQL, parameters);
        }

        /// <summary>
        /// Gets all faxes with status Sent (0)
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetPendingFaxes()
        {
            string strSQL = @"
                SELECT 
                    Faxes.FaxId, 
                    Faxes.TransactionId,
                    Faxes.Fax_Id
                FROM Faxes 
                LEFT JOIN Tasks on Faxes.FaxId = Tasks.FaxId
                WHERE Faxes.Status = 0 
                  AND Tasks.DeadLine > DATE_ADD(NOW(), INTERVAL -7 DAY) LIMIT 100";
            return Client.GetDataSet(strSQL);
        }

        /// <summary>
        /// Gets Id by transaction Id
        /// </summary>
        /// <param name="strTransactionId">transaction Id</param>
        /// <returns>Fax Id</returns>
        public int GetIdByTransactionId(string strTransactionId)
        {
            string strSQL = "SELECT FaxId FROM faxes WHERE TransactionId=?TransactionId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?TransactionId", strTransactionId}
            };
            // Client.GetValue decides what is returned when no fax has this transaction id; if
            // several faxes share it, one of them is returned.
            return Client.GetValue<int>(strSQL, parameters);
        }


        /// <summary>
        /// Public function to return xml saved storage id.
        /// </summary>
        /// <param name="nFaxId"></param>
        /// <returns></returns>
        public int GetStorageIdById(int nFaxId)
        {
            return Client.Storage.GetStorageIdBy("Faxes", "FaxId", nFaxId, "StorageId", "Faxes", true, "xml", null);
        }

        /// <summary>
        /// Returns the Id for all the faxes with an Xml file assigned
        /// </summary>
        /// <returns>DataSet with Id</returns>
        public DataSet GetAllIdsWithXmlFileName()
        {
            string strSQL = "SELECT FaxId FROM Faxes WHERE XmlFileName != ''";
            return Client.GetDataSet(strSQL);
        }

        /// <summary>
        /// Returns the file contents based on the Id file name and storage location
        /// </summary>
        /// <param name="nFaxId">File Id</param>
        /// <returns>File as Array of bytes</returns>
        public byte[] GetXmlFileById(int nFaxId)
        {
            String strFileName = getFullXmlFileNameById(nFaxId);
            if (System.IO.File.Exists(strFileName))
            {
                return System.IO.File.ReadAllBytes(strFileName);
            }
            else return null;
        }


        /// <summary>
        /// Delete the Xml file
        /// </summary>
        /// <param name="nFaxId">File Id</param>
        public void DeleteXmlFileById(int nFaxId)
        {
            // Only the stored file name is cleared; the file on disk is left in place.
            string strSQL = "UPDATE Faxes SET XmlFileName = '' WHERE FaxId = ?FaxId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){ 
                {"?FaxId", nFaxId}
            };

            Client.Execute(strSQL, parameters);
        }


        /// <summary>
        /// Fetch the Id by the Fax Id
        /// </summary>
        /// <param name="strFax_Id">Fax Id</param>
        /// <returns>int</returns>
        public int GetIdByFax_Id(string strFax_Id)
        {
            string strSQL = "SELECT FaxId FROM faxes WHERE Fax_Id = ?Fax_Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){ 
                {"?Fax_Id", strFax_Id}
            };

            return Client.GetValue<int>(strSQL, parameters);
        }


        /// <summary>
        /// Returns the full path including the directory to locate the file
        /// </summary>
        /// <param name="nDocumentTemplateId"></param>
        /// <returns></returns>
        private string getFullXmlFileNameById(int nDocumentTemplateId)
        {
            // The path is built from the default document storage location, not from the location
            // the file was saved to. The name is appended without a separator, so the directory is
            // expected to end with one.
            int nStorageLocationId;
            String strFilename;
            nStorageLocationId = Client.StorageLocations.GetDefaultDocumentStorageLocationId();
            string strDirectory = Client.StorageLocations.GetServerDirectoryById(nStorageLocationId);
            strFilename = getXmlFileNameById(nDocumentTemplateId);

            string strFullFileName = strDirectory + strFilename;
            if (System.IO.File.Exists(strFullFileName))
            {
                if (Client.StorageClient.LastModifiedTimeEnabled)
                {
                    // When age checking is on, files last written more than LastModifiedTimeDays
                    // days before today are treated as missing. For example, with 30 days, a file
                    // written 31 days ago returns null.
                    if (System.IO.File.GetLastWriteTime(strFullFileName) > System.DateTime.Today.AddDays(-Client.StorageClient.LastModifiedTimeDays))
                    {
                        return strFullFileName;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return strFullFileName;
                }
            }
            else return null;
        }

        /// <summary>
        /// Returns the Xml file name of a previously saved file based on the Id
        /// </summary>
        /// <param name="nFaxId">File Id</param>
        /// <returns></returns>
        private string getXmlFileNameById(int nFaxId)
        {
            string strSQL = "SELECT XmlFileName FROM Faxes WHERE FaxId = ?FaxId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){ 
                {"?FaxId", nFaxId}
            };

            return Client.GetValue<string>(strSQL, parameters);
        }

        /// <summary>
        /// Updates faxes as error (Status 2). Also writes in the fax return message text.
        /// </summary>
        /// <param name="nFaxIds">FaxIds</param>
        /// <param name="strReturnMessage">Fax return message</param>
        public void UpdateAsErrorByIds(List<int> nFaxIds, string strReturnMessage)
        {
            // Returns early on an empty list so the IN clause never receives an empty set.
            if (nFaxIds.Count == 0)
            {
                return;
            }

            string strSQL = @"UPDATE Faxes SET Status = 2, ErrorDate = NOW(), ReturnMessage = ?ReturnMessage WHERE FaxId in (??FaxId)";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?ReturnMessage", strReturnMessage},
                {"??FaxId", nFaxIds}
            };
            Client.Execute(strSQL, parameters);
        }

    }
}
