/*
 * Reads and updates SMS conversation data kept in two tables: individual messages in smsmessages
 * and one summary row per conversation in smsmessagethreads. A conversation is keyed by patient
 * id, patient phone number, practice phone number and a marketing flag. Queries are built as SQL
 * text. Some placeholders are swapped in by string replacement, and the rest are bound through a
 * parameter dictionary passed to Client.GetDataSet, Client.Execute, Client.GetList or
 * Client.GetValue. Methods that change read flags or patient ownership update smsmessages first
 * and then bring the thread row into line, either by setting its counters directly or by
 * recounting them from the messages. Message listings attach thumbnail URLs built through the
 * storage clients, and two send methods deliver a text through Client.Sms before recording it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using JaltaLio.Storage;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Data access for SMS messages and their threads. Every database, storage and messaging call
	/// goes through the inherited Client, and several methods reach sibling methods through
	/// Client.SmsMessages rather than calling them directly.
	/// </summary>
	public class SmsMessages : DataAccessObject, ISmsMessages
	{
		/// <summary>
		/// Returns one page of threads for the inbox view. Threads are filtered by a search text,
		/// archive state and marketing flag, and by whether the thread's lastupdate falls today,
		/// before today or either. The page count subquery and the main query share one WHERE text,
		/// so the count and the rows always use the same filter. With no matching rows the response
		/// is returned with Threads, Page, PageSize and PageCount left as constructed.
		/// </summary>
		public MessageThreadsResponse GetMessageThreads(string filter, int page, int pageSize, bool archived = false, bool marketingthreads = false, bool todaysThreads = true, bool previousDaysThreads = false)
		{

            // Callers pass a 1-based page, and it becomes 0-based here for the LIMIT offset. Page
            // 0 is left as 0, so pages 0 and 1 both return the first rows.
            if (page >  0)
            {
                page--;
            }

            // Splitting on single spaces means a text with exactly one space gives two words. A
            // double space gives three entries, one of them empty, and the general clause below is
            // used instead.
            string[] filterWords = filter.Split(' ');


            // General search: the filter is matched as a substring against the thread's patient
            // phone number, the assigned user's and the patient's first and last names, and the
            // patient email. The lastupdate placeholder at the front is rewritten or removed
            // further down.
            string SqlWhere = @"lastupdate ?lastupdate AND  
                                (SMThreads.patientphonenumber Like ?filter OR  Users.LastName Like ?filter OR P.LastName Like ?filter
                                 OR  Users.FirstName Like ?filter OR P.FirstName Like ?filter OR PPI.email like ?filter) AND archived=?archived AND marketingthread=?marketingthread";

            // A two-word search is read as a patient name in either order with prefix matching.
            // For words A and B, it matches a last name starting with A and a first name starting
            // with B, or the reverse. Phone numbers, user names and email are not searched in this
            // case.
            if(filterWords.Length==2)
            {
                SqlWhere = @"lastupdate ?lastupdate AND  
                                ((P.LastName Like ?filterWord0 AND P.FirstName like ?filterWord1) OR (P.LastName Like ?filterWord1 AND P.FirstName like ?filterWord0)) 
                                 AND archived=?archived AND marketingthread=?marketingthread";
            }


            // PageCount is the matching row count divided by the page size and rounded up, so 45
            // threads at 20 per page give 3; a partly filled last page is counted.
            string strSQL = @"SELECT 
	                            SMThreads.practicephonenumber,
	                            SMThreads.patientphonenumber,
	                            SMThreads.patientid,
                                    (
                                        SELECT (Count(*) + ?pageSize - 1) DIV ?pageSize
                                        FROM smsmessagethreads AS SMThreads
                                        LEFT JOIN patients AS P ON SMThreads.`patientid` = P.`patientid` 
                                        LEFT JOIN smsmessages AS SMMsgs ON SMThreads.lastmessageid = SMMsgs.id 
                                        LEFT JOIN PatientPresentAddress AS PPA ON P.PatientId = PPA.PatientId
                                        LEFT JOIN PatientPhotos ON PatientPhotos.PatientId = P.patientid
                                        LEFT JOIN Users ON Users.UserId=SMThreads.assigneduserid
  								        LEFT JOIN patientpersonalinfo AS PPI ON PPI.patientid = SMThreads.patientid
                                        WHERE ?Where 
                                    ) PageCount,
	                            SMThreads.nonreadcount,
	                            SMThreads.nonread,
	                            SMThreads.firstmessageid,
	                            SMThreads.lastmessageid,
	                            SMThreads.lastreadmessageid,
                                SMThreads.marketingthread,
                                SMThreads.archived,
                                SMMsgs.date as LastMessageDateTime,
                                SMMsgs.text as LastMessageText,
                                PatientPhotos.StorageId,
	                            IFNULL(CONCAT(P.LastName, ', ', P.FirstName), '') AS PatientName,
                                Users.UserId as AssignedUserId,
	                            IFNULL(CONCAT(Users.LastName, ', ', Users.FirstName), '') AS AssignedUserName
                            FROM smsmessagethreads AS SMThreads
                            LEFT JOIN patients AS P ON SMThreads.`patientid` = P.`patientid` 
                            LEFT JOIN smsmessages AS SMMsgs ON SMThreads.lastmessageid = SMMsgs.id 
                            LEFT JOIN PatientPresentAddress AS PPA ON P.PatientId = PPA.PatientId
                            LEFT JOIN PatientPhotos ON PatientPhotos.PatientId = P.patientid
                            LEFT JOIN Users ON Users.UserId=SMThreads.assigneduserid
                            LEFT JOIN patientpersonalinfo AS PPI ON PPI.patientid = SMThreads.patientid
                            WHERE ?Where
                            ORDER BY SMThreads.lastmessageid DESC
                            LIMIT ?limitOffset, ?limitCount";

            // Only the filter strings are bound through sqlParameters. The LIMIT values and the
            // archived and marketing flags are spliced into the text as literals.
            Dictionary<string, Object> sqlParameters = new Dictionary<string, object>();
            // Example: page 3 arrives and becomes 2 above. With pageSize 20 the offset is 40, so
            // rows 41 to 60 of the ordered result are returned.
            int limitOffset = page * pageSize;
            int limitCount = pageSize;

            // The WHERE text is inserted first because ?Where appears twice in strSQL. Every later
            // Replace then rewrites the placeholders in both copies, which keeps the count
            // subquery and the row query identical.
            strSQL = strSQL.Replace("?Where", SqlWhere);
            // Wrapped in % on both sides for a contains match. It is added even in the two-word
            // case, where the clause no longer refers to it.
            sqlParameters.Add("?filter", "%" + filter + "%");
            if (filterWords.Length == 2)
            {
                // Each word gets only a trailing %, so it matches from the start of the name. Trim
                // removes any whitespace left over from the split.
                sqlParameters.Add("?filterWord0", filterWords[0].Trim() + "%");
                sqlParameters.Add("?filterWord1", filterWords[1].Trim() + "%");
            }
            strSQL = strSQL.Replace("?pageSize", pageSize.ToString());
            // Offset and count are plain integers, so their text forms LIMIT offset, count
            // directly in the SQL.
            strSQL = strSQL.Replace("?limitOffset", limitOffset.ToString());
            strSQL = strSQL.Replace("?limitCount", limitCount.ToString());

            // The marketing and archived flags become a literal 1 or 0. As a result, one call only
            // lists threads of one kind and one archive state.
            if (marketingthreads)
            {
                strSQL = strSQL.Replace("?marketingthread", "1");
            }
            else
            {
                strSQL = strSQL.Replace("?marketingthread", "0");
            }

            if (archived)
            {
                strSQL = strSQL.Replace("?archived", "1");
            }
            else
            {
                strSQL = strSQL.Replace("?archived", "0");
            }

            // With both flags true, the date condition is dropped together with its trailing AND,
            // so the search clause starts the WHERE. Today only, the default, keeps threads
            // updated since midnight by the database's CURDATE(). Previous days only keeps those
            // updated before it. When neither flag is set, the method throws before any query
            // runs.
            if (todaysThreads && previousDaysThreads!=false)
            {
                strSQL = strSQL.Replace("lastupdate ?lastupdate AND","");
            }
            else if (todaysThreads)
            {
                strSQL = strSQL.Replace("?lastupdate", ">= CURDATE()");
            }
            else if(previousDaysThreads)
            {
                strSQL = strSQL.Replace("?lastupdate", "< CURDATE()");
            }
            else
            {
                throw new Exception("Invalid request.  Either todaysThreads or previousDaysThreads have to be true.");
            }


			// Every LEFT JOIN keeps threads that have no patient, last message, photo, assigned
			// user or personal info row; those columns come back as NULL.
			DataSet dataSet = Client.GetDataSet(strSQL, sqlParameters);
            MessageThreadsResponse response = new MessageThreadsResponse();
            // A page past the end, or a filter with no match, yields no rows and leaves the
            // response unfilled.
            if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                response.Threads = new List<MessageThreadResponse>();
                // Reports the 1-based page actually served, so a request for page 0 comes back as
                // page 1.
                response.Page = page + 1;
                response.PageSize = pageSize;
                // The subquery value is the same on every row, so reading it from the first row is
                // enough. Example: 45 matches at 20 per page give 3.
                response.PageCount = Convert.ToInt32(dataSet.Tables[0].Rows[0]["PageCount"]);
                foreach (DataRow dr in dataSet.Tables[0].Rows)
                {
                    // NULL nonreadcount and a NULL assigned user id map to 0 here. Patient and
                    // user names go through IFNULL in the SQL, so a missing patient or user gives
                    // an empty string because CONCAT with a NULL part is NULL.
                    response.Threads.Add(
                        new MessageThreadResponse
                            {
                                PracticePhoneNumber = Convert.ToString(dr["practicephonenumber"]),
                                PatientPhoneNumber = Convert.ToString(dr["patientphonenumber"]),
                                FirstMessageId = Convert.ToInt32(dr["firstmessageid"]),
                                LastMessageId = Convert.ToInt32(dr["lastmessageid"]),
                                LastReadMessageId = Convert.ToInt32(dr["lastreadmessageid"]),
                                LastMessageDateTime = Convert.ToDateTime(dr["LastMessageDateTime"]),
                                LastMessageText = Convert.ToString(dr["LastMessageText"]),
                                NonRead = Convert.ToBoolean(dr["nonread"]),
                                MarketingThread = Convert.ToBoolean(dr["marketingthread"]),
                                Archived= Convert.ToBoolean(dr["archived"]),
                                NonReadCount  = Convert.ToInt32(dr["nonreadcount"]==DBNull.Value ? 0 :dr["nonreadcount"]),
                                Patient = new MessageThreadPatient
                                            {
                                                Id = Convert.ToInt32(dr["patientid"]),
                                                Name = Convert.ToString(dr["PatientName"]),
                                                PhoneNumber = Convert.ToString(dr["patientphonenumber"]),
                                                PhotoUrl = ""
                                            },
                                AssignedUser = new MessageThreadAssignedUser
                                {
                                    Id = Convert.ToInt32(dr["AssignedUserId"] == DBNull.Value ? 0 : dr["AssignedUserId"]),
                                    Name = Convert.ToString(dr["AssignedUserName"] == DBNull.Value ? 0 : dr["AssignedUserName"]),
                                }
                            }
                        );
                }
            }

            return response;                            
		}

		/// <summary>
		/// Returns up to pageSize messages of one conversation whose ids lie strictly between
		/// messageIDNewerThan and messageOlderThan, so a caller can page backwards or forwards from
		/// a known message id. Direction 1 sorts ascending and keeps that order. Direction 2 sorts
		/// descending, taking the newest rows in range, and then reverses them. Any other direction
		/// returns newest first. A negative patientId or an empty phone number removes that
		/// condition and widens the match.
		/// </summary>
		public List<MessageResponse> GetMessages(int patientId, string patientPhoneNumber, string practicePhoneNumber, int messageIDNewerThan, int messageOlderThan, int direction, int pageSize, bool marketing = false)
		{


            string strSQL = "";
            DataSet dataSet = null;

            // A zero or negative page size falls back to 10 rows.
            if(pageSize<=0)
            {
                pageSize = 10;
            }

            strSQL = @"SELECT
                        SMMsgs.id,
	                    SMMsgs.patientid,
                        SMMsgs.date,
                        SMMsgs.text,
                        SMMsgs.sent,
                        SMMsgs.read,
                        SMMsgs.practicephonenumber,
                        SMMsgs.patientphonenumber,
                        PatientPhotos.StorageId,
	                    IFNULL(CONCAT(P.FirstName, ' ' , P.LastName), '') AS PatientName,
                        Users.UserId as sentuserid,
	                    IFNULL(CONCAT(Users.FirstName, ' ', Users.LastName ), '') AS SentUserName,
                        PCom.patientcommunicationid as PComID,
                        RcvImg.ContentStorageId as rcvImgId
                    FROM smsmessages AS SMMsgs
                    LEFT JOIN patients AS P ON SMMsgs.`patientid` = P.`patientid` 
                    LEFT JOIN PatientPresentAddress AS PPA ON P.PatientId = PPA.PatientId
                    LEFT JOIN PatientPhotos ON PatientPhotos.PatientId = P.patientid
                    LEFT JOIN Users ON Users.UserId=SMMsgs.sentuserid
                    LEFT JOIN PatientCommunications as PCom on PCom.smsmessageid = SMMsgs.id
                    LEFT JOIN smsreceivedimages as RcvImg on RcvImg.smsreceivedid = SMMsgs.id
                    WHERE SMMsgs.patientId = ?patientId AND 
                            SMMsgs.patientphonenumber = ?patientPhoneNumber AND
                            SMMsgs.practicephonenumber = ?practicePhoneNumber AND
                            SMMsgs.id < ?messageOlderThan  AND
                            SMMsgs.id > ?messageIDNewerThan AND
                            SMMsgs.marketing=?marketing
                    ORDER BY SMMsgs.id ?orderby
                    LIMIT 0, ?limitCount";

            // Only the marketing flag and the two phone numbers are bound as parameters. The id
            // bounds, sort order, patient id and row count are spliced in as text below.
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                {"?marketing", marketing },
            };
            // Both bounds are exclusive. Example: messageOlderThan 500 with messageIDNewerThan 0
            // selects from ids 1 to 499.
            strSQL = strSQL.Replace("?messageOlderThan", messageOlderThan.ToString());
            strSQL = strSQL.Replace("?messageIDNewerThan", messageIDNewerThan.ToString());

            // Descending order combined with the LIMIT picks the rows closest to messageOlderThan.
            // Ascending order picks those closest to messageIDNewerThan.
            if (direction == 1)
            {
                strSQL = strSQL.Replace("?orderby", "ASC");
            }
            else
            {
                strSQL = strSQL.Replace("?orderby", "DESC");
            }

            // A patient id of 0 is still filtered on. Only a negative id removes the clause,
            // together with its trailing AND.
            if (patientId>=0)
            {
                strSQL = strSQL.Replace("?patientId", patientId.ToString());
            }
            else
            {
                strSQL = strSQL.Replace("SMMsgs.patientId = ?patientId AND", "");
            }

            // An empty string removes the condition. The removal only takes effect because the
            // replaced text matches the SQL exactly, including spacing and case.
            if (patientPhoneNumber!="")
            {
                sqlParameters.Add("?patientPhoneNumber", patientPhoneNumber);
            }
            else
            {
                strSQL = strSQL.Replace("SMMsgs.patientphonenumber = ?patientPhoneNumber AND", "");
            }

            if (practicePhoneNumber != "")
            {
                sqlParameters.Add("?practicePhoneNumber", practicePhoneNumber);
            }
            else
            {
                strSQL = strSQL.Replace("SMMsgs.practicephonenumber = ?practicePhoneNumber AND", "");
            }

            strSQL = strSQL.Replace("?pageSize", pageSize.ToString());
            // The page size becomes n in LIMIT 0, n. The offset is always 0 because paging is done
            // through the id bounds.
            strSQL = strSQL.Replace("?limitCount", pageSize.ToString());

            dataSet = Client.GetDataSet(strSQL, sqlParameters);

            if(dataSet != null && dataSet.Tables.Count>0 && dataSet.Tables[0].Rows.Count>0)
            {
                pageSize -= dataSet.Tables[0].Rows.Count;
                messageIDNewerThan = Convert.ToInt32(dataSet.Tables[0].Rows[0]["id"]);
            }


            

            List<MessageResponse> list = new List<MessageResponse>();

            if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                // Example for direction 2 with pageSize 3 and messages 497 to 499 below a bound of
                // 500. The query returns 499, 498, 497, and the loop adds 497, 498, 499. The list
                // therefore reads oldest to newest while still holding the newest rows in range.
                if (direction==2)
                {
                    // from bottom up
                    for (int i = dataSet.Tables[0].Rows.Count - 1; i >= 0; i--)
                    {
                        DataRow dr = dataSet.Tables[0].Rows[i];

                        // messageEvent is "sent" or "received" depending on the sent flag. A
                        // message with a linked patient communication gets its images from that
                        // communication's documents; otherwise it uses its received image, both
                        // via GetThumbNailImages.
                        list.Add(
                            new MessageResponse
                            {
                                practicePhoneNumber = Convert.ToString(dr["practicephonenumber"]),
                                patientPhoneNumber = Convert.ToString(dr["patientphonenumber"]),
                                messageId = Convert.ToInt32(dr["id"]),
                                messageDateTime = Convert.ToDateTime(dr["date"]),
                                messageText = Convert.ToString(dr["text"]),
                                messageRead = Convert.ToBoolean(dr["read"]),
                                messageEvent = Convert.ToBoolean(dr["sent"]) ? "sent" : "received",
                                patientName = Convert.ToString(dr["PatientName"]),
                                sentUserId = Convert.ToInt32(dr["sentuserid"] == DBNull.Value ? 0 : dr["sentuserid"]),
                                sentUserName = Convert.ToString(dr["sentusername"] == DBNull.Value ? "" : dr["sentusername"]),
                                imageUrls = GetThumbNailImages(Convert.ToInt32(dr["PComID"] == DBNull.Value ? 0 : dr["PComID"]), Convert.ToInt32(dr["rcvImgId"] == DBNull.Value ? 0 : dr["rcvImgId"]))
                            }
                         );
                    }
                }
                else
                {
                    // from top down
                    foreach (DataRow dr in dataSet.Tables[0].Rows)
                    {
                        // Same mapping as the reversed branch, but rows are added in query order.
                        list.Add(
                            new MessageResponse
                            {
                                practicePhoneNumber = Convert.ToString(dr["practicephonenumber"]),
                                patientPhoneNumber = Convert.ToString(dr["patientphonenumber"]),
                                messageId = Convert.ToInt32(dr["id"]),
                                messageDateTime = Convert.ToDateTime(dr["date"]),
                                messageText = Convert.ToString(dr["text"]),
                                messageRead = Convert.ToBoolean(dr["read"]),
                                messageEvent = Convert.ToBoolean(dr["sent"]) ? "sent" : "received",
                                patientName = Convert.ToString(dr["PatientName"]),
                                sentUserId = Convert.ToInt32(dr["sentuserid"] == DBNull.Value ? 0 : dr["sentuserid"]),
                                sentUserName = Convert.ToString(dr["sentusername"] == DBNull.Value ? "" : dr["sentusername"]),
                                imageUrls = GetThumbNailImages(Convert.ToInt32(dr["PComID"] == DBNull.Value ? 0 : dr["PComID"]), Convert.ToInt32(dr["rcvImgId"] == DBNull.Value ? 0 : dr["rcvImgId"]))
                            }
                         );
                    }
                }

                

             }

            return list;
		}

        /// <summary>
        /// Lists the ids of every message in one conversation for a given patient. There is no
        /// marketing filter, so marketing and non-marketing messages on the same numbers are both
        /// returned. UpdatePatientId calls this before the messages are moved, because the query
        /// matches on the old patient id.
        /// </summary>
        public List<int> GetAssociatedMessages(int patientId, string patientPhoneNumber, string practicePhoneNumber)
        {
            List<int> list = new List<int>();

            string strSQL = @"SELECT id FROM SmsMessages as SMMsgs WHERE SMMsgs.patientId = ?patientId AND 
                            SMMsgs.patientphonenumber = ?patientPhoneNumber AND
                            SMMsgs.practicephonenumber = ?practicePhoneNumber";

            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                { "?patientId", patientId },
                { "?patientPhoneNumber", patientPhoneNumber },
                { "?practicePhoneNumber", practicePhoneNumber },
            };

            // Client.GetList maps the single id column of each row to an int, in the order the
            // database returns them.
            return Client.GetList<int>(strSQL, sqlParameters);
        }

        /// <summary>
        /// Loads the core fields of a single message by id. Sender, image and read fields are not
        /// filled.
        /// </summary>
        public MessageResponse GetMessage(int messageId)
        {
            DataSet dataSet = null;

            string strSQL = @"SELECT
                            SMMsgs.id,
                            SMMsgs.patientid,
                            SMMsgs.marketing,
                            SMMsgs.practicephonenumber,
                            SMMsgs.patientphonenumber,
                            SMMsgs.date,
                            SMMsgs.sent,
                            SMMsgs.text
                        FROM smsmessages AS SMMsgs
                        WHERE Id=?messageId";

            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                { "?messageId", messageId },
            };

            dataSet = Client.GetDataSet(strSQL, sqlParameters);

            MessageResponse retItem = new MessageResponse();

            if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                DataRow dr = dataSet.Tables[0].Rows[0];

                retItem.practicePhoneNumber = Convert.ToString(dr["practicephonenumber"]);
                retItem.patientPhoneNumber = Convert.ToString(dr["patientphonenumber"]);
                retItem.messageText = Convert.ToString(dr["text"]);
                retItem.patientId = Convert.ToInt32(dr["patientid"]);
                retItem.messageId = Convert.ToInt32(dr["id"]);
                retItem.messageSent = Convert.ToBoolean(dr["sent"]);
                retItem.marketing = Convert.ToBoolean(dr["marketing"]);
                retItem.messageDateTime = Convert.ToDateTime(dr["date"]);
             }
             else
            {
                // Callers get null rather than an empty object when no message has that id.
                retItem = null;
            }

            return retItem;
        }

        /// <summary>
        /// Loads the summary row for one thread, identified by patient id, both phone numbers and
        /// the marketing flag. Unlike the inbox listing it reads lastassignedmessageid, uses no
        /// joins and fills only the assigned user's id, with no names.
        /// </summary>
        public MessageThreadResponse GetMessageThread(int patientId, string practicePhoneNumber, string patientPhoneNumber, bool bMarketing)
        {


            string strSQL = @"SELECT 
	                            SMThreads.practicephonenumber,
	                            SMThreads.patientphonenumber,
	                            SMThreads.patientid,
	                            SMThreads.nonreadcount,
	                            SMThreads.nonread,
	                            SMThreads.firstmessageid,
	                            SMThreads.lastmessageid,
	                            SMThreads.lastreadmessageid,
                                SMThreads.marketingthread,
                                SMThreads.archived,
                                SMThreads.assigneduserid,
                                SMThreads.lastassignedmessageid
                            FROM smsmessagethreads AS SMThreads
                            WHERE SMThreads.patientid = ?patientId
                                  AND SMThreads.patientphonenumber = ?patientphonenumber AND SMThreads.practicephonenumber=?practicephonenumber
                                  AND marketingthread=?marketingthread";

            Dictionary<string, Object> sqlParameters = new Dictionary<string, object>
            {
                {"?patientId", patientId},
                {"?patientphonenumber", patientPhoneNumber},
                {"?practicephonenumber", practicePhoneNumber}
            };

            if (bMarketing)
            {
                strSQL = strSQL.Replace("?marketingthread", "1");
            }
            else
            {
                strSQL = strSQL.Replace("?marketingthread", "0");
            }

            DataSet dataSet = Client.GetDataSet(strSQL, sqlParameters);


            MessageThreadResponse response = new MessageThreadResponse();
            if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                DataRow dr = dataSet.Tables[0].Rows[0];

                response.PracticePhoneNumber = Convert.ToString(dr["practicephonenumber"]);
                response.PatientPhoneNumber = Convert.ToString(dr["patientphonenumber"]);
                response.FirstMessageId = Convert.ToInt32(dr["firstmessageid"]);
                response.LastMessageId = Convert.ToInt32(dr["lastmessageid"]);
                response.LastAssignedMessageId = Convert.ToInt32(dr["lastassignedmessageid"]);
                response.LastReadMessageId = Convert.ToInt32(dr["lastreadmessageid"]);
                response.NonRead = Convert.ToBoolean(dr["nonread"]);
                response.MarketingThread = Convert.ToBoolean(dr["marketingthread"]);
                response.Archived = Convert.ToBoolean(dr["archived"]);
                response.NonReadCount = Convert.ToInt32(dr["nonreadcount"] == DBNull.Value ? 0 : dr["nonreadcount"]);
                response.AssignedUser = new MessageThreadAssignedUser
                    {
                        Id = Convert.ToInt32(dr["AssignedUserId"] == DBNull.Value ? 0 : dr["AssignedUserId"])
                    };

            }
            else
            {
                // Null signals that the thread does not exist, which Assign relies on before
                // reading LastMessageId.
                response = null;
            }

            return response;
        }

        /// <summary>
        /// Marks as read every message in the conversation whose id is up to and including
        /// messageId, then recounts the thread's unread messages. The message update must run first
        /// so the recount sees the new flags. Example: unread ids 10, 11 and 12 with messageId 11
        /// leave only 12 unread, and NonReadCount becomes 1. The thread's NonRead flag is not
        /// changed here.
        /// </summary>
        public void SetRead(int patientId,string patientPhoneNumber, string practicePhoneNumber, int messageId, bool marketing)
		{
			string strSQL = @"UPDATE SmsMessages SET `Read` = 1 WHERE Id<=?Id
                            AND patientId=?patientID AND patientPhoneNumber=?patientPhoneNumber 
                            AND practicePhoneNumber=?practicePhoneNumber
                            AND marketing=?marketing";
			Dictionary<string, object> sqlParameters = new Dictionary<string, object>
			{
				{"?Id", messageId},
				{"?patientID", patientId},
                { "?marketing", marketing },
                { "?patientPhoneNumber", patientPhoneNumber },
                { "?practicePhoneNumber", practicePhoneNumber },
            };

            Client.Execute(strSQL, sqlParameters);

            // Now update the nonread threads
            string strSQL1 = @"UPDATE SmsMessageThreads SET NonReadCount = (SELECT COUNT(id) 
                                                                FROM smsmessages 
                                                                WHERE patientphonenumber = ?patientPhoneNumber
                                                                AND practicephonenumber = ?practicePhoneNumber
                                                                AND `read`=0
                                                                AND patientid = ?patientId
                                                                AND marketing=?marketingthread)
                            WHERE SmsMessageThreads.patientId = ?patientId AND
                                SmsMessageThreads.patientphonenumber = ?patientPhoneNumber AND
                                SmsMessageThreads.practicephonenumber = ?practicePhoneNumber AND
                                SmsMessageThreads.marketingthread=?marketingthread AND
                                NonReadCount > 0";

            // The recount only updates threads whose NonReadCount is above 0, so a thread already
            // at 0 is left alone. The same patient id, numbers and marketing value key both the
            // counting subquery and the outer WHERE.
            Dictionary<string, Object> sqlParameters1 = new Dictionary<string, object>
            {
                {"?patientId", patientId},
				{"?marketingthread", marketing },
                {"?patientPhoneNumber", patientPhoneNumber },
                {"?practicePhoneNumber", practicePhoneNumber },
			};

            Client.Execute(strSQL1, sqlParameters1);
        }



        /// <summary>
        /// Marks every message in the conversation as read. It then sets the thread's NonRead flag
        /// and NonReadCount to 0 directly instead of recounting, since after the first update no
        /// message in the conversation is unread.
        /// </summary>
        public void MarkThreadAsRead(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing = false)
		{
			string strSQL = @"UPDATE SmsMessages SET `Read` = 1 
                            WHERE SmsMessages.patientId = ?patientId AND
                                SmsMessages.patientphonenumber = ?patientPhoneNumber AND
                                SmsMessages.practicephonenumber = ?practicePhoneNumber AND
                                SmsMessages.marketing=?marketing";
			Dictionary<string, object> sqlParameters = new Dictionary<string, object>
			{
				{"?patientId", patientId},
                { "?marketing", marketing },
                { "?patientPhoneNumber", patientPhoneNumber },
                { "?practicePhoneNumber", practicePhoneNumber },
            };

            Client.Execute(strSQL, sqlParameters);

            // Uses the same four-part key as the message update, so only this conversation's
            // thread row changes.
            string strSQL1 = @"UPDATE SMSMessageThreads SET `NonRead` = 0, NonReadCount=0
                            WHERE SMSMessageThreads.patientId = ?patientId AND
                             SMSMessageThreads.patientphonenumber = ?patientPhoneNumber AND
                             SMSMessageThreads.practicephonenumber = ?practicePhoneNumber AND
                             SMSMessageThreads.marketingthread=?marketing";

            Dictionary<string, Object> sqlParameters1 = new Dictionary<string, object>
            {
                {"?patientId", patientId},
				{"?marketing", marketing },
                {"?patientPhoneNumber", patientPhoneNumber },
                {"?practicePhoneNumber", practicePhoneNumber },
			};

            Client.Execute(strSQL1, sqlParameters1);
		}

        /// <summary>
        /// Marks every message in the conversation as unread, then raises the thread's NonRead flag
        /// with a count taken from the messages.
        /// </summary>
        public void MarkThreadAsUnRead(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing = false)
		{
			string strSQL = @"UPDATE SmsMessages SET `Read` = 0 
                            WHERE SmsMessages.patientId = ?patientId AND
                                SmsMessages.patientphonenumber = ?patientPhoneNumber AND
                                SmsMessages.practicephonenumber = ?practicePhoneNumber AND
                                SmsMessages.marketing=?marketing";
			Dictionary<string, object> sqlParameters = new Dictionary<string, object>
			{
				{"?patientId", patientId},
                { "?marketing", marketing },
                { "?patientPhoneNumber", patientPhoneNumber },
                { "?practicePhoneNumber", practicePhoneNumber },
            };

            // This must run before the thread update, whose subquery counts the unread messages.
            // Example: a conversation of 7 messages ends with NonReadCount 7.
            Client.Execute(strSQL, sqlParameters);

            // NonRead is set to 1 while the count is taken from this patient's messages just reset
            // to unread on the same numbers.
            string strSQL1 = @"UPDATE SMSMessageThreads SET `NonRead` = 1, NonReadCount = (SELECT COUNT(id) 
                                                                FROM smsmessages 
                                                                WHERE patientphonenumber = ?patientPhoneNumber
                                                                AND practicephonenumber = ?practicePhoneNumber
                                                                AND `read`=0 
                                                                AND
                                                                SmsMessages.marketing=?marketing
                                                                AND SmsMessages.patientid = ?patientId)
                            WHERE SMSMessageThreads.patientId = ?patientId AND
                                SMSMessageThreads.patientphonenumber = ?patientPhoneNumber AND
                                SMSMessageThreads.practicephonenumber = ?practicePhoneNumber AND
                                SMSMessageThreads.marketingthread=?marketing";

            Dictionary<string, Object> sqlParameters1 = new Dictionary<string, object>
            {
                {"?patientId", patientId},
				{"?marketing", marketing },
                {"?patientPhoneNumber", patientPhoneNumber },
                {"?practicePhoneNumber", practicePhoneNumber },
			};

            Client.Execute(strSQL1, sqlParameters1);
        }

        /// <summary>
        /// Sets only the thread's archived flag; the messages are unchanged. GetMessageThreads
        /// lists the thread only when its archived argument is true.
        /// </summary>
        public void MarkThreadAsArchived(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing = false)
        {
            string strSQL = @"UPDATE SMSMessageThreads SET `archived` = 1
                            WHERE SMSMessageThreads.patientId = ?patientId AND
                                SMSMessageThreads.patientphonenumber = ?patientPhoneNumber AND
                                SMSMessageThreads.practicephonenumber = ?practicePhoneNumber AND
                                SMSMessageThreads.marketingthread=?marketing";
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                {"?patientId", patientId},
                { "?marketing", marketing },
                { "?patientPhoneNumber", patientPhoneNumber },
                { "?practicePhoneNumber", practicePhoneNumber },
            };

            Client.Execute(strSQL, sqlParameters);
        }

        /// <summary>
        /// Clears the archived flag, so the thread shows up again in listings requested with
        /// archived false.
        /// </summary>
        public void MarkThreadAsUnArchived(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing = false)
        {
            string strSQL = @"UPDATE SMSMessageThreads SET `archived` = 0
                            WHERE SMSMessageThreads.patientId = ?patientId AND
                                SMSMessageThreads.patientphonenumber = ?patientPhoneNumber AND
                                SMSMessageThreads.practicephonenumber = ?practicePhoneNumber AND
                                SMSMessageThreads.marketingthread=?marketing";
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                {"?patientId", patientId},
                { "?marketing", marketing },
                { "?patientPhoneNumber", patientPhoneNumber },
                { "?practicePhoneNumber", practicePhoneNumber },
            };

            Client.Execute(strSQL, sqlParameters);
        }

        /// <summary>
        /// Moves a conversation from one patient id to another. Each received message of that
        /// conversation is then passed to SmsReceived.MarkIncomingTextAsCompleted under the new
        /// patient, together with its received image ids. Nothing happens when toPatientId is 0 or
        /// negative.
        /// </summary>
        public void UpdatePatientId(int fromPatientId, int toPatientId, string patientPhoneNumber, string practicePhoneNumber, bool marketingThread)
        {
            if (toPatientId > 0)
            {
                // The ids are gathered before the move because this lookup matches on
                // fromPatientId. After AssociateThreadToPatient the messages carry toPatientId and
                // would no longer be found. The list covers both marketing and non-marketing
                // messages.
                List<int> messageIds = Client.SmsMessages.GetAssociatedMessages(fromPatientId, patientPhoneNumber, practicePhoneNumber);
                Client.SmsMessages.AssociateThreadToPatient(fromPatientId, toPatientId, patientPhoneNumber, practicePhoneNumber, marketingThread);

                foreach (int messageId in messageIds)
                {
                    MessageResponse message = Client.SmsMessages.GetMessage(messageId);
                    // Skips sent messages and any message whose marketing flag differs from the
                    // moved thread, since the id list included both kinds.
                    if (!message.messageSent && message.marketing == marketingThread)
                    {
                        // Image ids are looked up per message so each completed text carries its
                        // own received images.
                        List<int> imageIds = Client.SmsReceivedImages.GetAllImageIds(messageId);
                        Client.SmsReceived.MarkIncomingTextAsCompleted(messageId, toPatientId, message.messageDateTime, 0, message.messageText, imageIds);
                    }
                }
            }
        }

        /// <summary>
        /// Reassigns every message of one conversation, matched by old patient id, both numbers and
        /// marketing flag, to toPatientId, then makes the thread table agree. The messages move
        /// first so the subqueries below, which match on toPatientId, already see them. If the
        /// target patient has no such thread, the old thread row is renamed in place. Otherwise the
        /// old row is deleted and the existing target row is recomputed.
        /// </summary>
        public void AssociateThreadToPatient(int fromPatientId, int toPatientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing = false)
		{
			string strSQL = @"UPDATE SMSMessages SET PatientId = ?toPatientId
                            WHERE SMSMessages.patientId = ?fromPatientId AND
                                SMSMessages.patientphonenumber = ?patientPhoneNumber AND
                                SMSMessages.practicephonenumber = ?practicePhoneNumber AND
                                SMSMessages.marketing=?marketing";
			Dictionary<string, object> sqlParameters = new Dictionary<string, object>
			{
				{"?toPatientId", toPatientId},
				{"?fromPatientId", fromPatientId},
				{"?marketing", marketing },
				{"?patientPhoneNumber", patientPhoneNumber },
				{"?practicePhoneNumber", practicePhoneNumber },
			};

            Client.Execute(strSQL, sqlParameters);

            // The check reads only the thread table, so the message update above does not change
            // its answer.
            if (!SmsMessageThreadsExists(toPatientId, practicePhoneNumber, patientPhoneNumber, marketing))
            {
                // easy UPDATE if no target thread exists
                string strSQL1 = @"UPDATE SMSMessageThreads SET patientid=?toPatientId,
                                                        firstmessageid = 
                                                        (SELECT MIN(id) 
                                                            FROM smsmessages 
                                                            WHERE 
                                                            patientphonenumber = ?patientPhoneNumber AND
                                                            practicephonenumber = ?practicePhoneNumber AND Marketing = ?marketing
                                                            AND patientid = ?toPatientId),
                                                        lastmessageid = 
                                                            (SELECT MAX(id) 
                                                                FROM smsmessages 
                                                                WHERE patientphonenumber = ?patientPhoneNumber 
                                                                AND practicephonenumber = ?practicePhoneNumber AND Marketing = ?marketing
                                                                AND patientid = ?toPatientId),
                                                        nonreadcount = 
                                                            (SELECT COUNT(id) 
                                                                FROM smsmessages 
                                                                WHERE patientphonenumber = ?patientPhoneNumber
                                                                AND practicephonenumber = ?practicePhoneNumber 
                                                                AND patientid = ?toPatientId
                                                                AND Marketing = ?marketing
                                                                AND `read`=0)
                            WHERE patientid=?fromPatientId AND
                                SMSMessageThreads.patientphonenumber = ?patientPhoneNumber AND
                                SMSMessageThreads.practicephonenumber = ?practicePhoneNumber AND
                                SMSMessageThreads.marketingthread=?marketing";

                // Recomputes the first and last message ids with MIN and MAX and counts the unread
                // messages under the new patient id. NonRead and lastupdate keep their old values
                // in this branch.
                Dictionary<string, Object> sqlParameters1 = new Dictionary<string, object>
                {
                    {"?toPatientId", toPatientId},
                    {"?fromPatientId", fromPatientId},
                    {"?marketing", marketing },
                    {"?patientPhoneNumber", patientPhoneNumber },
                    {"?practicePhoneNumber", practicePhoneNumber },
                };

                Client.Execute(strSQL1, sqlParameters1);
            }
            else
            {
                // need to DELETE then UPDATE because the PRIMARY KEY (patientid, practicephonenumber, patientphonenumber, marketingthread) 
                // if duplicates exist
                string strSQL1 = @"DELETE FROM SMSMessageThreads 
                                WHERE SMSMessageThreads.patientId = ?fromPatientId AND
                                SMSMessageThreads.patientphonenumber = ?patientPhoneNumber AND
                                SMSMessageThreads.practicephonenumber = ?practicePhoneNumber AND
                                SMSMessageThreads.marketingthread=?marketing";
                Dictionary<string, Object> sqlParameters1 = new Dictionary<string, object>
                {
                    {"?fromPatientId", fromPatientId},
                    {"?marketing", marketing },
                    {"?patientPhoneNumber", patientPhoneNumber },
                    {"?practicePhoneNumber", practicePhoneNumber },
                };

                // The old thread row is removed because the messages it summarized now belong to
                // the target patient and are counted in the target thread below.
                Client.Execute(strSQL1, sqlParameters1);

                // The target row is recomputed over both patients' messages, which now share
                // toPatientId. It also gets lastupdate = Now() and nonread = 1, which puts it
                // among today's threads in GetMessageThreads. Example: target messages 5 to 9 plus
                // moved messages 12 to 15 give firstmessageid 5 and lastmessageid 15.
                string strSQL2= @"UPDATE SMSMessageThreads SET 
                                                        firstmessageid = 
                                                        (SELECT MIN(id) 
                                                            FROM smsmessages 
                                                            WHERE 
                                                            patientphonenumber = ?patientPhoneNumber AND
                                                            practicephonenumber = ?practicePhoneNumber AND Marketing = ?marketing
                                                            AND patientid = ?toPatientId),
                                                        lastmessageid = 
                                                            (SELECT MAX(id) 
                                                                FROM smsmessages 
                                                                WHERE patientphonenumber = ?patientPhoneNumber 
                                                                AND practicephonenumber = ?practicePhoneNumber AND Marketing = ?marketing
                                                            AND patientid = ?toPatientId),
                                                        nonreadcount = 
                                                            (SELECT COUNT(id) 
                                                                FROM smsmessages 
                                                                WHERE patientphonenumber = ?patientPhoneNumber
                                                                AND practicephonenumber = ?practicePhoneNumber AND Marketing = ?marketing
                                                                AND patientid = ?toPatientId
                                                                AND `read`=0),
                                                        lastupdate=Now(),
                                                        nonread=1
                            WHERE patientid=?toPatientId AND
                                SMSMessageThreads.patientphonenumber = ?patientPhoneNumber AND
                                SMSMessageThreads.practicephonenumber = ?practicePhoneNumber AND
                                SMSMessageThreads.marketingthread=?marketing";

                Dictionary<string, Object> sqlParameters2 = new Dictionary<string, object>
                {
                    {"?toPatientId", toPatientId},
                    {"?marketing", marketing },
                    {"?patientPhoneNumber", patientPhoneNumber },
                    {"?practicePhoneNumber", practicePhoneNumber },
                };

                Client.Execute(strSQL2, sqlParameters2);
            }
        }

        /// <summary>
        /// Sends a text from the practice's correspondence number and records it twice: once as a
        /// sent message through SmsReceived.AddSentMessage, and once as a patient communication
        /// that receives the new message id. The send comes first, so if it throws, nothing is
        /// recorded.
        /// </summary>
        public void SendCorrespondenceMessage(int patientId, string patientPhoneNumber, string messageText)
        {
            int messageType = Client.ListCommunicationMethods.GetIdByDescription("Text");
            string fromNumber = Client.Sms.GetCorrespondencePhoneNumber(false);


            Client.Sms.SendCorrespondenceMessage(patientPhoneNumber, messageText);


            int comTypeId = Client.SystemList.GetCommunicationTypeIdInformation();
            int smsMessageId = Client.SmsReceived.AddSentMessage(patientId, DateTime.Now, messageText, fromNumber, patientPhoneNumber, false, false, true, false, 0);
            // The communication row takes its time from JaltaLioClock.GetDateTimeFromUniversalTime
            // with the logged practice time zone, while the sent message above receives
            // DateTime.Now unchanged.
            Client.PatientCommunications.Insert(patientId, Client.JaltaLioClock.GetDateTimeFromUniversalTime(DateTime.Now, Client.LoggedPracticeTimeZone), messageText, messageType, "Text", comTypeId, "", 0, 0, PatientCommunicationsRelatedToObjectType.PatientRegistration, 0, smsMessageId);
        }

        /// <summary>
        /// Marketing counterpart of SendCorrespondenceMessage. It sends from the marketing number
        /// through Client.Sms.SendMarketingMessage and records the message the same way.
        /// </summary>
        public void SendMarketingMessage(int patientId, string patientPhoneNumber, string messageText)
        {
            int messageType = Client.ListCommunicationMethods.GetIdByDescription("Text");
            string fromNumber = Client.Sms.GetMarketingPhoneNumber(false);


            Client.Sms.SendMarketingMessage(patientPhoneNumber, messageText);


            int comTypeId = Client.SystemList.GetCommunicationTypeIdInformation();
            // Differs from the correspondence call only in fromNumber and the ninth argument,
            // which is true here.
            int smsMessageId = Client.SmsReceived.AddSentMessage(patientId, DateTime.Now, messageText, fromNumber, patientPhoneNumber, false, false, true, true, 0);
            Client.PatientCommunications.Insert(patientId, Client.JaltaLioClock.GetDateTimeFromUniversalTime(DateTime.Now, Client.LoggedPracticeTimeZone), messageText, messageType, "Text", comTypeId, "", 0, 0, PatientCommunicationsRelatedToObjectType.PatientRegistration, 0, smsMessageId);
        }
 
        /// <summary>
        /// Assigns a thread to a user, stamps the assignment time with the database Now(), and
        /// records the message id the assignment refers to. With messageid 0, the thread's current
        /// last message is used. If the thread does not exist, the id stays 0 and the UPDATE
        /// matches no row.
        /// </summary>
        public void Assign(int patientId, string patientPhoneNumber, string practicePhoneNumber, int assignedUserId, bool marketing = false, int messageid = 0)
        {

            if (messageid == 0)
            {
                MessageThreadResponse item = GetMessageThread(patientId, practicePhoneNumber, patientPhoneNumber, marketing);

                if (item != null)
                {
                    messageid = item.LastMessageId;
                }
            }


            string strSQL = @"UPDATE SMSMessageThreads SET assigneduserid = ?assigneduserid,
                                        assigneddatetime=Now(),
                                        lastassignedmessageid=?lastassignedmessageid
                            WHERE SMSMessageThreads.patientId = ?patientid AND
                                SMSMessageThreads.patientphonenumber = ?patientPhoneNumber AND
                                SMSMessageThreads.practicephonenumber = ?practicePhoneNumber AND
                                SMSMessageThreads.marketingthread=?marketing";
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                {"?patientId", patientId},
                {"?marketing", marketing },
                {"?assigneduserid", assignedUserId },
                {"?lastassignedmessageid", messageid },
                {"?patientPhoneNumber", patientPhoneNumber },
                {"?practicePhoneNumber", practicePhoneNumber },
            };

            Client.Execute(strSQL, sqlParameters);
        }


        /// <summary>
        /// Counts threads of one kind that have at least one unread message. Archived threads are
        /// included because the archived flag is not filtered. Returns 0 when the query yields no
        /// data set or no rows.
        /// </summary>
        public int GetUnreadThreadCount(bool marketingThread)
        {
            int count = 0;

            DataSet dataSet = null;

            string strSQL = @"SELECT
                            count(*) as unreadthreadCount
                        FROM smsmessagethreads AS SMMsgs
                        WHERE SMMsgs.nonreadcount > 0 AND
                              SMMsgs.marketingthread=?marketingthread";

            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                { "?marketingthread", marketingThread },
 
            };

            dataSet = Client.GetDataSet(strSQL, sqlParameters);

            if(dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                count = Convert.ToInt32(dataSet.Tables[0].Rows[0]["unreadthreadCount"]);
            }

            return count;
        }


        /// <summary>
        /// Reports whether a thread row exists for the four-part key. Only a returned patient id
        /// above zero counts, so a thread stored under patient id 0 reads as absent.
        /// </summary>
        public bool SmsMessageThreadsExists(int patientId, string practicePhoneNumber, string patientPhoneNumber, bool marketingThread)
        {
            bool retVal = false;

            string strSQL = @"SELECT patientid FROM smsmessagethreads WHERE patientid=?patientid AND practicephonenumber=?practicephonenumber AND patientphonenumber=?patientphonenumber AND marketingthread=?marketingthread";

            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                { "?patientid", patientId },
                { "?marketingthread", marketingThread },
                { "?patientphonenumber", patientPhoneNumber },
                { "?practicephonenumber", practicePhoneNumber },
            };

            int tmp = Client.GetValue<int>(strSQL, sqlParameters);

            if (tmp>0)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Builds thumbnail URLs for one message. A linked patient communication takes precedence:
        /// its document pages with a storage id above zero are used, and the received image id is
        /// ignored even if the communication has no pages. Without a communication, a positive
        /// received image id is used alone.
        /// </summary>
        public string [] GetThumbNailImages(int patientCommunicationsID, int receivedImageId)
        {
            List<string> retUrls = new List<string>();
            List<int> imageIds = new List<int>();

            if (patientCommunicationsID > 0)
            {
                DataSet ds = Client.PatientCommunicationClinicalDocuments.GetByPatientCommunication(patientCommunicationsID);
                
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int storageId = System.Convert.ToInt32(dr["PageStorageId"]);
                    
                    if (storageId > 0)
                    {
                        imageIds.Add(storageId);
                    }
                }
            }
            else
            {
                if (receivedImageId>0)
                {
                    imageIds.Add(receivedImageId);
                }
            }

            // When no id was collected, the URL step is skipped and an empty array is returned.
            if (imageIds.Count > 0)
            {
                retUrls = GetPresignedThumbNailUrls(imageIds);
            }



            return retUrls.ToArray();
        }

        /// <summary>
        /// Creates a 256 by 256 thumbnail of a stored file and returns a presigned URL for it. A
        /// storage id of 0 or less gives an empty string. Any exception along the way gives the
        /// text "Bad Image" instead of an error.
        /// </summary>
        public string GetPresignedThumbNailUrl(int nStorageId)
        {
            try
            {
                if (nStorageId <= 0)
                    return ("");

                string path = Client.Storage.GetPathById(nStorageId);
                string folder = "";

                // A storage client without a practice path throws NotImplementedException. The
                // folder then stays empty and the stored path is used alone.
                try
                {
                    folder = Client.StorageClient.GetPracticePath();
                }
                catch (NotImplementedException)
                {
                }

                // The thumbnail is written through Client.Storage, but its URL is signed by
                // DeploymentStorageClient. Both paths carry the same leading ">".
                string thumbPath = Client.Storage.CreateThumbnail(">" + folder + path, 256, 256);

                GetPresignedUrlRequest path1 = new GetPresignedUrlRequest { Path = ">" + thumbPath };

                return Client.DeploymentStorageClient.GetPresignedUrl(path1)
                    .Url;
            }
            catch
            {
                return "Bad Image";
            }
        }

        /// <summary>
        /// 	Pass in a list of storage ids. Returns a presigned thumbnail url for each storage id.
        /// </summary>
        /// <returns></returns>
        private List<string> GetPresignedThumbNailUrls(List<int> imageIds)
        {
            // URLs come back in the order of imageIds. A failing id yields "Bad Image" in its slot
            // and an id of 0 or less yields an empty string, so the list length matches the input.
            List<string> presignedUrl = new List<string>(); 

            try
            {
                if (imageIds.Count>0)
                {
                    foreach(int nImageId in imageIds)
                    {
                        presignedUrl.Add(GetPresignedThumbNailUrl(nImageId));
                    }
                }
            }
            catch
            {
                presignedUrl.Add("Bad Image");
            }

            return presignedUrl;
        }

        /// <summary>
        /// Moves every conversation of one patient to another. Each phone number found in that
        /// patient's threads is processed twice: with the correspondence number as a non-marketing
        /// thread, and with the marketing number as a marketing thread. A pair with no messages
        /// still runs AssociateThreadToPatient. If the target already has that thread, it is
        /// recomputed with nonread set and lastupdate set to now.
        /// </summary>
        public void MergePatientMessages(int fromPatientId, int toPatientId)
        {
            // A number used in both a marketing and a non-marketing thread appears twice, because
            // the query has no DISTINCT. On the second pass, no messages are left under
            // fromPatientId.
            string[] phoneNumbers = GetPatientThreadPhoneNumbers(fromPatientId);

            string correspondencePhoneNumber = Client.Sms.GetCorrespondencePhoneNumber(false);
            string marketingPhoneNumber = Client.Sms.GetMarketingPhoneNumber(false);

            foreach (string phone in phoneNumbers)
            {
                Client.SmsMessages.AssociateThreadToPatient(fromPatientId, toPatientId, phone, correspondencePhoneNumber, marketing: false);
                Client.SmsMessages.AssociateThreadToPatient(fromPatientId, toPatientId, phone, marketingPhoneNumber, marketing: true);
            }
        }

        /// <summary>
        /// Returns the patient phone number of every thread the patient has, marketing or not,
        /// regardless of practice number.
        /// </summary>
        private string[]GetPatientThreadPhoneNumbers(int patientId)
        {
            List<string> list = new List<string>();

            string strSQL = "SELECT patientPhoneNumber from SmsMessageThreads where patientid=?patientid";

            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                { "?patientid", patientId },
            };

            return Client.GetList<string>(strSQL, sqlParameters).ToArray();
        }
    }
}
