/*
 * Keeps a local table of Direct messages received for a user and moves their raw mail from a
 * remote DirectMessageService into document storage. DownloadDirectMessagesList inserts one row
 * per message reported for an address and skips ExternalIds already stored. GetByUserForListView
 * lists rows that are not yet assigned. DownloadDirectMailMessage(id, externalId) fetches the
 * mail, uploads it under the row's storage id, marks the row downloaded and deletes the message
 * from the service. Each remote call builds a new client from the JaltaLioCloud settings row and
 * turns any failure into a plain Exception with a readable message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ServiceModel;
using JaltaLio.DataAccess.Database.DirectMessageService;

namespace JaltaLio.DataAccess.Database
{
    public class IncomingCareSummaries : DataAccessObject, IIncomingCareSummaries
    {
        public DataSet GetByUserForListView(int nDirectAccountUserId)
        {
            // The empty string literal in the second column shifts every later column's position
            // by one, which matters to callers that read columns by index. Only rows with
            // AssignedByUserId 0 are listed, newest MailDate first, with the id breaking ties.
            const string sql = @"SELECT IncomingCareSummaryId,
                                '',
                                ExternalId,
                                UserId,
                                IncomingCareSummaries.From,
                                IncomingCareSummaries.To,
                                MailDate,
                                IncomingCareSummaries.Subject,
                                Body,
                                AttachmentCount,
                                StorageId
                            FROM IncomingCareSummaries  
                            WHERE UserId = ?UserId 
                                AND AssignedByUserId = 0 
                            ORDER BY MailDate DESC, IncomingCareSummaryId DESC";
            var parms = new Dictionary<string, object> { { "?UserId", nDirectAccountUserId } };

            return Client.GetDataSet(sql, parms, 30);
        }

        public int GetStorageIdById(int nIncomingCareSummaryId)
        {
            // Resolves the storage id by passing Client.Storage the table, key column and id, the
            // StorageId column, a folder name and an "eml" extension.
            return Client.Storage.GetStorageIdBy("IncomingCareSummaries", "IncomingCareSummaryId", nIncomingCareSummaryId, "StorageId", "IncomingCareSummaries", true, "eml", null);
        }

        public int Insert(int nExternalId, string strFrom, string strTo, DateTime dtMailDate, string strSubject,
            string strBody, int nAttachmentCount, string strFileName, int nDirectAccountUserId, int nDownloadedUserId, int nAssignedByUserId)
        {
            // The INSERT ... SELECT FROM DUAL WHERE NOT EXISTS form inserts nothing when a row
            // with the same ExternalId already exists, so listing the same messages twice adds no
            // duplicate rows.
            const string sql = @"INSERT INTO IncomingCareSummaries (ExternalId, `From`, `To`, MailDate, `Subject`, `Body`, AttachmentCount, FileName, UserId, DownloadedUserId, AssignedByUserId)
                            SELECT ?ExternalId, ?From, ?To, ?MailDate, ?Subject, ?Body, ?AttachmentCount, ?FileName, ?UserId, ?DownloadedUserId, ?AssignedByUserId
                            FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM IncomingCareSummaries WHERE ExternalId = ?ExternalId LIMIT 1)";
            var parameters = new Dictionary<string, object>
            {
                {"?ExternalId", nExternalId},
                {"?From", strFrom},
                {"?To", strTo},
                {"?MailDate", dtMailDate},
                {"?Subject", strSubject},
                {"?Body", strBody},
                {"?AttachmentCount", nAttachmentCount},
                {"?FileName", strFileName},
                {"?UserId", nDirectAccountUserId},
                {"?DownloadedUserId", nDownloadedUserId},
                {"?AssignedByUserId", nAssignedByUserId}
            };

            // Returns whatever Client.Execute reports. For a skipped duplicate that result comes
            // from an INSERT that wrote no row.
            return Client.Execute(sql, parameters);
        }

        public void Update(int nIncomingCareSummaryId)
        {
            const string sql =
                "UPDATE IncomingCareSummaries SET DownloadedUserId=?DownloadedUserId WHERE IncomingCareSummaryId=?IncomingCareSummaryId";
            // The downloader comes from Client.LoggedUserId, not from a parameter, so the row
            // records whoever is logged in when the call runs.
            var parameters = new Dictionary<string, object>
            {
                {"?DownloadedUserId", Client.LoggedUserId},
                {"?IncomingCareSummaryId", nIncomingCareSummaryId}
            };

            Client.Execute(sql, parameters);
        }

        public void UpdateAssignedBy(int nIncomingCareSummaryId, int nAssignedByUserId)
        {
            const string sql = "UPDATE IncomingCareSummaries SET AssignedByUserId=?AssignedByUserId WHERE IncomingCareSummaryId=?IncomingCareSummaryId";
            var parameters = new Dictionary<string, object>
            {
                {"?AssignedByUserId", nAssignedByUserId},
                {"?IncomingCareSummaryId", nIncomingCareSummaryId}
            };

            Client.Execute(sql, parameters);
        }

        public DataSet GetAllIdsWithFileName()
        {
            // Only rows with a non-empty FileName are returned. DeleteFileById sets FileName to
            // '', which drops a row from this list.
            const string sql = "SELECT IncomingCareSummaryId FROM IncomingCareSummaries WHERE FileName != ''";

            return Client.GetDataSet(sql);
        }

        public byte[] GetFileById(int nIncomingCareSummaryId)
        {
            // getFullFileNameById can return null. File.Exists(null) is false, so that case also
            // ends in a null result.
            string strFcFileName = getFullFileNameById(nIncomingCareSummaryId);
            if (File.Exists(strFcFileName))
            {
                return File.ReadAllBytes(strFcFileName);
            }

            return null;
        }

        public void DeleteFileById(int nIncomingCareSummaryId)
        {
            // Only the FileName column is cleared here. No file on disk is removed.
            const string sql = "UPDATE IncomingCareSummaries SET FileName = '' WHERE IncomingCareSummaryId = ?IncomingCareSummaryId";
            var parameters = new Dictionary<string, object>
            {
                {"?IncomingCareSummaryId", nIncomingCareSummaryId}
            };

            Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Builds the path as the default document storage location's server directory, plus an
        /// IncomingCareSummaries subfolder, plus the stored FileName. If FileName is empty, the
        /// path names the folder, and File.Exists is false for a directory, so null comes back.
        /// </summary>
        private string getFullFileNameById(int nIncomingCareSummaryId)
        {
            int nStorageLocationId = Client.StorageLocations.GetDefaultDocumentStorageLocationId();
            string strServerDirectory = Client.StorageLocations.GetServerDirectoryById(nStorageLocationId);

            string strFileName = getFileNameById(nIncomingCareSummaryId);
            string strFullFileName = strServerDirectory + "\\IncomingCareSummaries\\" + strFileName;

            if (File.Exists(strFullFileName))
            {
                bool bDeleteFromWebServer = Client.StorageClient.LastModifiedTimeEnabled;
                // When LastModifiedTimeEnabled is on, an old file is treated as missing. With
                // LastModifiedTimeDays = 30, a file last written at or before midnight 30 days
                // before today yields null even though it exists.
                if (bDeleteFromWebServer && File.GetLastWriteTime(strFullFileName) <= DateTime.Today.AddDays(-Client.StorageClient.LastModifiedTimeDays))
                {
                    return null;
                }

                return strFullFileName;
            }

            return null;
        }

        private string getFileNameById(int nIncomingCareSummaryId)
        {
            const string sql = "SELECT FileName FROM IncomingCareSummaries WHERE IncomingCareSummaryId = ?IncomingCareSummaryId";
            var parameters = new Dictionary<string, object>
            {
                {"?IncomingCareSummaryId", nIncomingCareSummaryId}
            };

            return Client.GetValue<string>(sql, parameters);
        }

        /// <summary>
        /// Connection settings come from the JaltaLioCloud row with id 1. If that row is missing or
        /// its URL is empty, this throws EndpointNotFoundException before any client is created.
        /// </summary>
        public DirectMessageServiceClient GetDirectMessageServiceClient()
        {
            string url = "";
            string login = "";
            string password = "";

            // Settings always come from the row with id 1. If that row is missing, url stays empty
            // and the check below throws.
            DataRow rowJaltaLioCloud = Client.JaltaLioCloud.GetById(1);
            if (rowJaltaLioCloud != null)
            {
                url = Convert.ToString(rowJaltaLioCloud["directMessageServiceUrl"]);
                login = Convert.ToString(rowJaltaLioCloud["MembershipUserName"]);
                password = Convert.ToString(rowJaltaLioCloud["MembershipPassword"]);
            }

            if (string.IsNullOrEmpty(url))
            {
                throw new EndpointNotFoundException();
            }

            // The nested object initializers set the endpoint address and the user name and
            // password on the new client's existing Endpoint and ClientCredentials objects.
            return new DirectMessageServiceClient() {
                Endpoint = { Address = new EndpointAddress(new Uri(url))},
                ClientCredentials =
                {
                    UserName =
                    {
                        UserName = login,
                        Password = password
                    }
                }
            };
        }

        /// <summary>
        /// Each message is stored with an empty FileName, DownloadedUserId 0 and AssignedByUserId
        /// 0, so new rows show up in GetByUserForListView. If an exception is thrown partway
        /// through, rows inserted before it stay in the table.
        /// </summary>
        public void DownloadDirectMessagesList(int nDirectAccountUserId, string strTo)
        {
            string strError = "";
            try
            {
                using (DirectMessageServiceClient client = GetDirectMessageServiceClient())
                {
                    // The endpoint check inside GetDirectMessageServiceClient throws
                    // EndpointNotFoundException. This method has no catch for that type, so it
                    // lands in the generic catch and is reported as "Unexpected error:
                    // EndpointNotFoundException".
                    DirectMessage[] aMsgs = client.GetToAll(strTo);
                    foreach (DirectMessage msg in aMsgs)
                    {
                        Insert(msg.Id, msg.From, msg.To, msg.MailDate, msg.Subject, msg.Body, msg.AttachmentCount, "",
                            nDirectAccountUserId, 0, 0);
                    }
                }
            }
            catch (FaultException<ArgumentFault> e)
            {
                strError = string.Format("Direct Message Service call failed: {0}\nMessage: {1}", e.Reason,
                    e.Detail.Message);
            }
            catch (FaultException<UnexpectedFault> e)
            {
                strError = string.Format("Direct Message Service call failed: {0}\nMessage: {1}", e.Reason,
                    e.Detail.Message);
            }
            catch (System.ServiceModel.Security.MessageSecurityException e)
            {
                strError = string.Format(
                    "A security error happened. It is possible your computer's date and time is out of sync or the provided Username and Password for JaltaLio Cloud is incorrect. Please contact JaltaLio for assistance. \n\nMessage: {0}", e.Message);
            }
            catch (Exception e)
            {
                strError = string.Format("Unexpected error: {0}\nMessage: {1}", e.GetType().Name, e.Message);
            }

            // Rethrowing after the try lets the using block dispose the client first. Callers
            // always receive System.Exception, so the original exception type is lost.
            if (strError.Length > 0)
            {
                throw new Exception(strError);
            }
        }

        /// <summary>
        /// Returns the raw Mail bytes of one remote message. Every caught failure leaves a
        /// non-empty error string, so any failure ends in an Exception rather than a null result.
        /// </summary>
        public byte[] DownloadDirectMailMessage(int nExternalId)
        {
            string strError = "";
            try
            {
                using (DirectMessageServiceClient client = GetDirectMessageServiceClient())
                {
                    return client.Get(nExternalId).Mail;
                }
            }
            catch (EndpointNotFoundException e)
            {
                strError = string.Format("Direct Message Service call failed: {0}", e.Message);
            }
            catch (System.ServiceModel.Security.MessageSecurityException e)
            {
                strError = string.Format(
                    "A security error happened. It is possible your computer's date and time is out of sync or the provided Username and Password for JaltaLio Cloud is incorrect. Please contact JaltaLio for assistance. \n\nMessage: {0}", e.Message);
            }
            catch (Exception e)
            {
                strError = string.Format("Unexpected error: {0}\nMessage: {1}", e.GetType().Name, e.Message);
            }

            if (strError.Length > 0)
            {
                throw new Exception(strError);
            }

            return null;
        }

        /// <summary>
        /// Deletes the message from the remote service and leaves the local row unchanged. Failures
        /// are wrapped in the same way as DownloadDirectMailMessage.
        /// </summary>
        public void RemoveDirectMailMessage(int nExternalId)
        {
            string strError = "";
            try
            {
                using (DirectMessageServiceClient client = GetDirectMessageServiceClient())
                {
                    client.Remove(nExternalId);
                }
            }
            catch (EndpointNotFoundException e)
            {
                strError = string.Format("Direct Message Service call failed: {0}", e.Message);
            }
            catch (System.ServiceModel.Security.MessageSecurityException e)
            {
                strError = string.Format(
                    "A security error happened. It is possible your computer's date and time is out of sync or the provided Username and Password for JaltaLio Cloud is incorrect. Please contact JaltaLio for assistance. \n\nMessage: {0}", e.Message);
            }
            catch (Exception e)
            {
                strError = string.Format("Unexpected error: {0}\nMessage: {1}", e.GetType().Name, e.Message);
            }

            if (strError.Length > 0)
            {
                throw new Exception(strError);
            }
        }

        /// <summary>
        /// The steps run in this order: fetch the bytes, resolve the storage id, upload, mark the
        /// row downloaded, and remove the message remotely. Removal comes last, so if any earlier
        /// step throws, the message is still on the service and the download can be repeated. The
        /// row is marked through Client.IncomingCareSummaries, not through this instance.
        /// </summary>
        public int DownloadDirectMailMessage(int nIncomingCareSummaryId, int nExternalId)
        {
            byte[] message = DownloadDirectMailMessage(nExternalId);
            int nStorageId = GetStorageIdById(nIncomingCareSummaryId);
            Client.Storage.Upload(nStorageId, message);
            Client.IncomingCareSummaries.Update(nIncomingCareSummaryId);
            RemoveDirectMailMessage(nExternalId);
            return nStorageId;
        }
    }
}
