/*
 * Reads and writes rows of the MySQL Users table for the practice database that Client is
 * connected to. Queries use named ?-parameters, except where a practice database name is spliced
 * into the SQL as a backtick-quoted identifier. Most writes refresh the "Users" entry in
 * Client.DataSetCaching and clear the CacheClient's "Users" entry, so reads such as Get see the
 * change. Several methods also call other data objects, the identity user manager and remote
 * account interfaces. The group-practice methods switch Client to each other practice with
 * ChangeTo. Data read from the starting practice must therefore be gathered before that loop
 * begins.
 */
using Microsoft.AspNet.Identity.EntityFramework;
using MySql.Data.MySqlClient;
using JaltaLio.Cryptography;
using JaltaLio.Identity.MySql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Every member works through the inherited Client, which runs the SQL and gives access to the
    /// other data objects, storage and the caches. Methods that take no user id act on
    /// Client.LoggedUserId.
    /// </summary>
    public class Users : DataAccessObject, IUsers
    {
        /// <summary>
        /// Goes through the named data-set lookup rather than a SQL query, so its result comes from
        /// whatever Client.GetDataSetByName keeps for "Users", not from a fresh SELECT here.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("Users");
        }

        public DataSet GetNotDisabled()
        {
            // Name falls back to UserName when both name parts are empty, because the
            // concatenation is then a single space. In MySQL, CONCAT returns NULL if either part
            // is NULL, and IF treats a NULL condition as false, so a NULL first or last name also
            // gives UserName. Example: 'Ann','Lee' gives 'Ann Lee'; '','' gives the user name.
            string strQuery = 
                @"SELECT
                          UserId,
                          IF(CONCAT(FirstName, ' ', LastName) != ' ', CONCAT(FirstName, ' ', LastName), UserName) AS Name,
                          FirstName,
                          LastName
                        FROM Users
                        WHERE Disabled = 0
                        ORDER BY Name";
            // Rows come back sorted by the computed Name alias, so users who fall back to their
            // user name are sorted together with the full names.
            return Client.GetDataSet(strQuery, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        public bool IsDisabledAssignedToId(int nAssignedToId)
        {
            // Reads the single Disabled flag for one user id; the id is the user a record is
            // assigned to, not necessarily the logged user.
            string strQuery =
                @"SELECT disabled 
                            FROM Users
                            WHERE UserId = ?Id";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?Id" , nAssignedToId }
            };
            // GetValue<bool> converts the first column of the first row; what it yields for an id
            // with no row is decided by Client.GetValue.
            return Client.GetValue<bool>(strQuery, dParams);
        }

        public DataTable GetUsernames()
        {
            // Returns only users whose HasCognito and HasEmailSending flags are both non-zero,
            // that is users set up by both UpdateHasCognito and SetupEmailSending or their
            // equivalents.
            string strQuery = @"SELECT userId, username FROM Users WHERE HasCognito AND HasEmailSending";
            return Client.GetDataTable(strQuery);
        }

        public DataTable GetNonDisabled()
        {
            // There is no WHERE clause, so every user row is returned, disabled ones included. The
            // Disabled column is part of the result.
            string strQuery = "SELECT UserId, Username, LastName, FirstName, PhoneNumber, Disabled FROM Users";
            return Client.GetDataTable(strQuery);
        }

        public string GetFullNameById(int id)
        {
            // Builds the display name in SQL: the user name when the concatenated first and last
            // name compares equal to the empty string, otherwise "first last".
            string strQuery =
                @"SELECT IF(concat(firstname, ' ', lastname) = '', username, concat(firstname, ' ', lastname))
                            FROM Users
                            WHERE UserId = ?Id";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?Id" , id }
            };
            return Client.GetValue<string>(strQuery, dParams);
        }


        /// <summary>
        /// Returns the user email by the user id.
        /// </summary>
        /// <param name="nUserId">User id</param>
        /// <returns>User email</returns>
        public string GetEmailById(int nUserId)
        {
            string strQuery = "SELECT email FROM Users WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", nUserId}
            };
            // A null from GetValue is turned into an empty string, so callers of GetEmailById can
            // compare or concatenate the result without a null check.
            string strEmail = Client.GetValue<string>(strQuery, dParams);

            if (strEmail == null)
                strEmail = "";

            return strEmail;
        }

        public string GetUserTitleById(int nUserId)
        {
            // Reuses the full SELECT * row from GetById. A missing user gives an empty title
            // instead of an exception, and a DBNull title converts to an empty string.
            DataRow drUser = GetById(nUserId);
            if (drUser != null)
            {
                return Convert.ToString(drUser["usertitle"]);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns all id users with signature
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetAllIdsWithSignature()
        {
            // Only users whose inline Signature column is not NULL are listed; signatures held in
            // storage through SignatureStorageId are not considered here.
            string strQuery = "SELECT UserId FROM Users WHERE !ISNULL(Signature)";

            return Client.GetDataSet(strQuery, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Returns all id users with email now signature
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetAllIdsWithEmailNowSignature()
        {
            // Same as GetAllIdsWithSignature but for the inline EmailNowSignature column;
            // storage-held copies are not checked.
            string strQuery = "SELECT UserId FROM Users WHERE !ISNULL(EmailNowSignature)";

            return Client.GetDataSet(strQuery, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        public DataRow GetById(int id)
        {
            // Full-row lookup used by GetUserTitleById, GetDictionaryStorageIdById,
            // TelehealthUpdate, GetEmailServerId, Exists, CopyToAllGroupPractices and
            // UpdatePasswordInAllGroupPractices; those callers read columns by name from it.
            string strQuery = "SELECT * FROM Users WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", id}
            };
            return Client.GetDataRow(strQuery, dParams);
        }

        public DataRow GetLimitFieldsById(int id)
        {
            // Selects the limit flags that GetPatientAccesses reads for the logged user. Any
            // column GetPatientAccesses indexes must stay in this list, or the lookup by column
            // name fails.
            string strQuery = "SELECT limitbymyproviders, limitbymyfacilities, limitproviderclinical, limitfacilityclinical, limitproviderfinancial, limitfacilityfinancial, limitprovideraccessrights, limitfacilityaccessrights FROM Users WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", id}
            };
            return Client.GetDataRow(strQuery, dParams);
        }

        public DataRow GetByUsername(string username)
        {
            // The first query asks for HasUserRegistration. If it throws for any reason, the catch
            // reruns the lookup with a constant 0 in that column. Either way the returned row has
            // the same six columns, and callers such as GetIdByUsernameAndPassword can index it
            // the same way.
            try
            {
                string strQuery = "SELECT UserId, Disabled, PasswordHash, Username, hascognito, HasUserRegistration FROM Users WHERE Username = ?username";
                Dictionary<string, object> dParams = new Dictionary<string, object>()
                {
                    {"?username", username}
                };

                return Client.GetDataRow(strQuery, dParams);
            }
            catch
            {
                // Second attempt: identical except HasUserRegistration is the literal 0. An
                // exception here is not caught and reaches the caller.
                string strQuery = "SELECT UserId, Disabled, PasswordHash, Username, hascognito, 0 AS HasUserRegistration FROM Users WHERE Username = ?username";
                Dictionary<string, object> dParams = new Dictionary<string, object>()
                {
                    {"?username", username}
                };

                return Client.GetDataRow(strQuery, dParams);
            }
        }

        public DataRow GetByUsername2(string username)
        {
            // Returns the whole row by user name. The group-practice loops call it after ChangeTo,
            // so it reads from whichever practice Client is connected to at that moment.
            string strQuery = "SELECT * FROM Users WHERE Username = ?username";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?username", username}
            };

            return Client.GetDataRow(strQuery, dParams);
        }

        public DataRow GetiOsInfoByUsername(string username)
        {
            // Reads only the two device flags that UpdateUserTab writes as allowIphone and
            // allowIpad.
            string strQuery = "SELECT allowiPhone, allowiPad FROM Users WHERE Username = ?username";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?username", username}
            };

            return Client.GetDataRow(strQuery, dParams);
        }

        /// <summary>
        /// Get all users except admin who have non-empty emails for a single practice, and are not disabled.
        /// This returns more than we need for most processes, but a fair amount of the email sending processes use this (as of 5/5/20),
        /// and can probably reduce their workload somewhat by using this information
        /// </summary>
        public DataSet GetByPractice(string strPracticeDatabase)
        {
            // The database name is wrapped in backticks and any backtick inside it is doubled, so
            // the name stays one quoted identifier; for example a`b becomes `a``b`. The admin
            // account, users with an empty email and disabled users are filtered out, and rows are
            // sorted by user name.
            string strQuery = 
                "select userid, username, email from `" + strPracticeDatabase?.Replace("`", "``") + "`.users " + 
                "where username != 'admin' and email !='' and disabled = 0 " +
                "order by username";

            return Client.GetDataSet(strQuery, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        ///<summary>
        /// Gets a Practice datarow and User datarow by name from DB
        /// </summary>
        /// <param name="strPracticeName"></param>
        /// <param name="strUserName"></param>
        /// <returns></returns>
        public DataSet GetPracticesAndUserByName(string strPracticeName, string strUserName)
        {
            // Two statements are sent in one batch with one parameter dictionary. The first yields
            // the practice row and the second the user rows, so the DataSet has two tables in that
            // order.
            string strQuery = "SELECT PracticeId, Name, MembershipUserName, TimeZone, Cloud, GroupId FROM {PracticesPrefix}Practices WHERE MembershipUserName = ?PracticeName; ";
            strQuery += "SELECT * FROM Users WHERE Username = ?Username; ";

            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?PracticeName", strPracticeName},
                {"?Username", strUserName}
            };
            DataSet dsResult = Client.GetDataSet(strQuery.ToString(), dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            // Tables are named by position, so the statement order above must match these indexes;
            // reordering the SQL would swap the names.
            dsResult.Tables[0].TableName = "Practices";
            dsResult.Tables[1].TableName = "Users";

            return dsResult;
        }

        public string GetUserNameById(int id)
        {
            string strQuery = "SELECT UserName, FirstName, LastName FROM Users WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", id}
            };
            DataRow drUser = Client.GetDataRow(strQuery, dParams);
            if (drUser != null)
            {
                // Joins first and last name with a space. The result is shorter than 3 characters
                // only when both parts together hold at most one character, and then the user name
                // is used. Example: '' and '' gives " " (length 1), so the user name is returned;
                // "Al" and "" gives "Al " (length 3), which is kept.
                string strName = Convert.ToString(drUser["firstname"]) + " " + Convert.ToString(drUser["lastname"]);
                if (strName.Length < 3)
                    strName = Convert.ToString(drUser["username"]);
                return strName;
            }
            return string.Empty;
        }

        public int GetSignatureStorageIdById(int nUserId)
        {
            // Delegates to the storage layer with the Users table, the UserId key and value, the
            // SignatureStorageId column, the Users/Signature path and a png extension; how the id
            // is found or made is up to Client.Storage.GetStorageIdBy.
            return Client.Storage.GetStorageIdBy("Users", "UserId", nUserId, "SignatureStorageId", "Users/Signature", false, "png");
        }



        public int GetEmailNowSignatureStorageIdById(int nUserId)
        {
            // Same storage lookup as for the signature, but with the EmailNowSignatureStorageId
            // column, the Users/EmailNowSignature path and an rtf extension.
            return Client.Storage.GetStorageIdBy("Users", "UserId", nUserId, "EmailNowSignatureStorageId", "Users/EmailNowSignature", false, "rtf");
        }

        public DataRow GetDictionaryStorageIdById(int nUserId)
        {
            // ExistsFlagDb starts true and turns false only when the user row holds no positive
            // DictionaryStorageId, so callers can tell a stored id from one obtained through the
            // storage layer.
            int nStorageId = 0;
            bool bExistsFlagDb = true;
            // Convert.ToInt32 turns a DBNull column into 0, which takes the branch below.
            nStorageId = Convert.ToInt32(GetById(nUserId)["DictionaryStorageId"]);
            if (nStorageId <= 0)
            {
                bExistsFlagDb = false;
                // Only reached for a stored id of zero or less; the id then comes from
                // Client.Storage.GetStorageIdBy with the Users/Dictionary path and a dict
                // extension.
                nStorageId = Client.Storage.GetStorageIdBy("Users", "UserId", nUserId, "DictionaryStorageId", "Users/Dictionary", false, "dict");
            }

            // Packs both values into a one-row DataRow with Result and ExistsFlagDb columns.
            return new { Result = nStorageId, ExistsFlagDb = bExistsFlagDb }.ToDataRow("Result");
        }

        public DataSet GetAdditionalDataToLoadUser(int nUserId)
        {
            // Builds a DataSet for user loading from two other data objects, each added under a
            // fixed table name that callers look up.
            var objDataSet = new DataSet();

            objDataSet.AddDataTables(Client.UsersGoToMeeting.GetByUserId(nUserId), "UsersGoToMeeting");
            objDataSet.AddDataTables(Client.FullscriptTokens.GetAccountByUserId(nUserId), "FullscriptTokens");

            return objDataSet;
        }

        public byte[] GetSignatureById(int nUserId)
        {
            string strQuery = "SELECT Signature FROM Users WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", nUserId}
            };
            // Returns the raw bytes of the inline Signature column, not the copy in storage.
            return Client.GetValue<byte[]>(strQuery, dParams);
        }

        public byte[] GetSignatureByIdFromStorage(int nUserId)
        {
            string strQuery = "SELECT SignatureStorageId FROM Users WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", nUserId}
            };
            byte[] imageBlog = null;

            // A storage id of zero or less means nothing is stored, and the method returns null
            // instead of calling Download.
            int nStorageId = Client.GetValue<int>(strQuery, dParams);
            if (nStorageId > 0)
                imageBlog = Client.Storage.Download(nStorageId);

            return imageBlog;
        }

        public byte[] GetEmailNowSignatureById(int nUserId)
        {
            string strQuery = "SELECT EmailNowSignature FROM Users WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", nUserId}
            };

            // The text column is turned into bytes with Encoding.ASCII, so any character outside
            // ASCII becomes '?'. A null column value is passed on as null.
            string strEmailNowSignature = Client.GetValue<string>(strQuery, dParams);
            return strEmailNowSignature == null ? null : Encoding.ASCII.GetBytes(strEmailNowSignature);
        }

        public byte[] GetEmailNowSignatureByIdFromStorage(int nUserId)
        {
            // Same pattern as GetSignatureByIdFromStorage, but reading EmailNowSignatureStorageId.
            string strQuery = "SELECT EmailNowSignatureStorageId FROM Users WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", nUserId}
            };
            byte[] imageBlog = null;

            int nStorageId = Client.GetValue<int>(strQuery, dParams);
            if (nStorageId > 0)
                imageBlog = Client.Storage.Download(nStorageId);

            return imageBlog;
        }

        public void DeleteSignatureById(int nUserId)
        {
            // Clears only the inline Signature column; SignatureStorageId and the stored file are
            // left as they are.
            string strQuery = "UPDATE Users SET Signature = NULL WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", nUserId}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        public void DeleteEmailNowSignatureById(int nUserId)
        {
            // Clears only the inline EmailNowSignature column; the storage copy is removed by
            // DeleteEmailNowSignature instead.
            string strQuery = "UPDATE Users SET EmailNowSignature = NULL WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", nUserId}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        public int GetIdByUsername(string username)
        {
            // GetIdFor treats a result of zero or less as "no such user", and
            // CopyToAllGroupPractices treats 0 the same way, so a missing user must convert to 0
            // here.
            string strQuery = "SELECT UserId FROM Users WHERE Username = ?username";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?username", username}
            };
            return Client.GetValue<int>(strQuery, dParams);
        }

        public int GetIdForDravaRen()
        {
            // Both fixed-account helpers share GetIdFor; each returns the id of a named service
            // account, creating it on first use.
            return GetIdFor("DravaRen Admin", "DravaRen", "Admin");
        }

        public int GetIdForTouchMD()
        {
            return GetIdFor("TouchMD Admin", "TouchMD", "Admin");
        }

        private int GetIdFor(string strName, string strFirstName, string strLastName)
        {
            // Looks the account up first and inserts only when no id above zero is found, so
            // repeated calls return the same id. The insert uses an empty password and an empty
            // email.
            int nId = GetIdByUsername(strName);
            if (nId <= 0)
                nId = Insert(strName, "", "", strFirstName, strLastName);
            return nId;
        }

        public int Insert(string strUserName, string strPassword, string strEmail)
        {
            // Convenience overload; first and last name are stored as empty strings.
            return Insert(strUserName, strPassword, strEmail, "", "");
        }

        public int Insert(string strUserName, string strPassword, string strEmail, string strFirstName, string strLastName)
        {
            // Creates one user row and returns its id. The same id is then used to seed the
            // appointment-view configuration.
            string strQuery = "INSERT INTO Users (UserName, PasswordHash, Email, FirstName, LastName) VALUES (?name, ?passwordHash, ?email, ?FirstName, ?LastName)";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?name", strUserName},
                { "?passwordHash", Client.PasswordHashes ? PasswordHash.CreateHash(strPassword) : ""},
                {"?email", strEmail},
                {"?FirstName", strFirstName},
                {"?LastName", strLastName}
            };

            // The value returned by Client.Execute is taken as the new user's id and used for the
            // steps below.
            int nUserId = Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            // Inserts and updates refresh the "Users" data set and clear the CacheClient entry;
            // the null-conditional call skips the second step when no CacheClient is set.
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");

            // Must follow the insert, because it needs the id the insert produced.
            Client.UserApptViewConfiguration.insert(nUserId);

            return nUserId;
        }

        public void Update(int nUserId, string strName, string strFirstName, string strLastName, string strEmail, string strMobileAddress, bool bDisabled, int nDefaultPatientView, int nDefaultWorkflowView, bool bLimitByProvider, bool bLimitByFacility, int nAutoTimeout, string strLanguageCode, int nPathwayScheduleView, int nAutoDrugCheck, bool bLimitProviderFinancial, bool bLimitProviderClinical, bool bLimitProviderAccessRights, bool bLimitProviderReportData, bool bLimitFacilityFinancial, bool bLimitFacilityClinical, bool bLimitFacilityAccessRights, bool bLimitFacilityReportData, string strUserTitle, int nDefaultDocumentTab, string strTOPSUserId, string strTOPSPassword, string strTOPSPracticeCode, int nCultureId, string strDravaRenUsername, string strDravaRenPassword, string strModernizingMedicineUser, string strModernizingMedicinePassword, string strRampUserId, string strRampPassword, string strDirectMessageEmail, string strCalendarName, string strGoogleAddress, bool bAllSyncAppointmentResources, bool bCommunicationAdmin, bool bSyncAdditionalFields, string strSMTPUser, string strSMTPPassword, bool bUseEmailAsOutgoingEmail)
        {
            // Overwrites every listed profile, limit, integration and mail column of one user in
            // one statement. A caller must pass current values for fields it does not mean to
            // change, since nothing here keeps the old ones.
            string strQuery = @"UPDATE Users SET UserName=?name, FirstName=?firstname, LastName=?lastname, Email=?email, 
                                MobileAddress=?mobileaddress, Disabled=?disabled, 
                                DefaultPatientView=?defaultpatientview, DefaultWorkflowView=?defaultworkflowview, 
                                LimitByMyProviders=?limitbyprovider, LimitByMyFacilities=?limitbyfacility, AutoTimeout=?autotimeout, 
                                UserLanguage=?userlanguage, PathwayScheduleView=?pathwayscheduleview,
                                AutoDrugCheck=?autodrugcheck, LimitProviderFinancial=?limitproviderfinancial, LimitProviderClinical=?limitproviderclinical, 
                                LimitProviderAccessRights=?limitprovideraccessrights, LimitProviderReportData=?limitproviderreportdata, LimitFacilityFinancial=?limitfacilityfinancial, 
                                LimitFacilityClinical=?limitfacilityclinical, LimitFacilityAccessRights=?limitfacilityaccessrights, LimitFacilityReportData=?limitfacilityreportdata, UserTitle=?usertitle,
                                DefaultDocumentTab = ?DefaultDocumentTab, TopsUserId=?topsuserid, TopsPassword=?topspassword, TopsPracticeCode=?topspracticecode, 
                                CultureId = ?CultureId, DravaRenUsername = ?DravaRenUsername, DravaRenPassword = ?DravaRenPassword,
                                ModernizingMedicineUser = ?ModernizingMedicineUser, ModernizingMedicinePassword = ?ModernizingMedicinePassword,
                                RampUserId =?RampUserId, RampPassword = ?RampPassword, DirectMessageEmail = ?DirectMessageEmail, CalendarName=?CalendarName,
                                GoogleAddress=?GoogleAddress, AllSyncAppointmentResources=?AllSyncAppointmentResources, communicationAdmin=?communicationAdmin,
                                SyncAdditionalFields = ?SyncAdditionalFields, SMTPUser = ?SMTPUser, SMTPPassword = ?SMTPPassword,
                                UseEmailAsOutgoingEmail = ?UseEmailAsOutgoingEmail
                            WHERE UserId=?id";

            // Parameters are matched by name, so their order in this dictionary does not have to
            // follow the order in the SQL.
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?name", strName},
                {"?firstname", strFirstName},
                {"?lastname", strLastName},
                {"?email", strEmail},
                {"?mobileaddress", strMobileAddress},
                {"?disabled", bDisabled},
                {"?defaultpatientview", nDefaultPatientView},
                {"?defaultworkflowview", nDefaultWorkflowView},
                {"?limitbyprovider", bLimitByProvider},
                {"?limitbyfacility", bLimitByFacility},
                {"?autotimeout", nAutoTimeout},
                {"?userlanguage", strLanguageCode},
                {"?id", nUserId},
                {"?pathwayscheduleview", nPathwayScheduleView},
                {"?autodrugcheck", nAutoDrugCheck},
                {"?limitproviderfinancial", bLimitProviderFinancial},
                {"?limitproviderclinical", bLimitProviderClinical},
                {"?limitprovideraccessrights", bLimitProviderAccessRights},
                {"?limitproviderreportdata", bLimitProviderReportData},
                {"?limitfacilityfinancial", bLimitFacilityFinancial},
                {"?limitfacilityclinical", bLimitFacilityClinical},
                {"?limitfacilityaccessrights", bLimitFacilityAccessRights},
                {"?limitfacilityreportdata", bLimitFacilityReportData},
                {"?usertitle", strUserTitle},
                {"?DefaultDocumentTab", nDefaultDocumentTab},
                {"?topsuserid", strTOPSUserId},
                {"?topspassword", strTOPSPassword},
                {"?topspracticecode", strTOPSPracticeCode},
                {"?CultureId", nCultureId},
                {"?DravaRenUsername", strDravaRenUsername},
                {"?DravaRenPassword", strDravaRenPassword},
                {"?ModernizingMedicineUser", strModernizingMedicineUser},
                {"?ModernizingMedicinePassword", strModernizingMedicinePassword},
                {"?RampUserId", strRampUserId},
                {"?RampPassword", strRampPassword},
                {"?DirectMessageEmail", strDirectMessageEmail},
                {"?CalendarName", strCalendarName},
                {"?GoogleAddress", strGoogleAddress},
                {"?AllSyncAppointmentResources", bAllSyncAppointmentResources},
                {"?communicationAdmin", bCommunicationAdmin},
                {"?SyncAdditionalFields", bSyncAdditionalFields},
                {"?SMTPUser", strSMTPUser},
                {"?SMTPPassword", strSMTPPassword},
                {"?UseEmailAsOutgoingEmail", bUseEmailAsOutgoingEmail}
            };
            // After the write, the two user caches are refreshed as in Insert.
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        /// <summary>
        /// Update the user table fields for the Users Tab
        /// </summary>
        /// <param name="nUserId"></param>
        public void UpdateUserTab(int nUserId, string strName, string strFirstName, string strLastName, string strEmail, 
            bool bUseEmailAsOutgoingEmail, string strUserTitle, string strSMTPUser, int nCultureId, string strSMTPPassword, bool bDisabled, string strMobileAddress, 
            int nDefaultWorkflowView, int nDefaultPatientView, int nDefaultDocumentTab, int nPathwayScheduleView, int nAutoDrugCheck, string strLanguageCode, int nAutoTimeout, 
            bool bCommunicationAdmin, bool bFinancialAdmin, bool bAllowIphone, bool bAllowIpad, string strNewPassword)
        {
            // Writes the subset of columns edited on the users tab, including the device flags,
            // financialAdmin and communicationAdmin. The limit and integration columns written by
            // Update are left untouched.
            string strQuery = @"UPDATE Users SET UserName=?name, FirstName=?firstname, LastName=?lastname, Email=?email, UseEmailAsOutgoingEmail = ?UseEmailAsOutgoingEmail, UserTitle=?usertitle,
                            SMTPUser = ?SMTPUser, CultureId = ?CultureId, SMTPPassword = ?SMTPPassword, Disabled=?disabled, MobileAddress=?mobileaddress, DefaultWorkflowView=?defaultworkflowview,  
                            DefaultPatientView=?defaultpatientview, DefaultDocumentTab = ?DefaultDocumentTab, PathwayScheduleView=?pathwayscheduleview, AutoDrugCheck=?autodrugcheck, UserLanguage=?userlanguage, 
                            AutoTimeout=?autotimeout, communicationAdmin=?communicationAdmin, financialAdmin=?financialAdmin, allowIphone=?allowIphone, allowIpad=?allowIpad
                          WHERE UserId=?id";

            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", nUserId},
                {"?name", strName},
                {"?firstname", strFirstName},
                {"?lastname", strLastName},
                {"?email", strEmail},
                {"?UseEmailAsOutgoingEmail", bUseEmailAsOutgoingEmail},
                {"?usertitle", strUserTitle},
                {"?SMTPUser", strSMTPUser},
                {"?CultureId", nCultureId},
                {"?SMTPPassword", strSMTPPassword},
                {"?disabled", bDisabled},
                {"?mobileaddress", strMobileAddress},
                {"?defaultworkflowview", nDefaultWorkflowView},
                {"?defaultpatientview", nDefaultPatientView},
                {"?DefaultDocumentTab", nDefaultDocumentTab},
                {"?pathwayscheduleview", nPathwayScheduleView},
                {"?autodrugcheck", nAutoDrugCheck},
                {"?userlanguage", strLanguageCode},
                {"?autotimeout", nAutoTimeout},
                {"?communicationAdmin", bCommunicationAdmin},
                {"?financialAdmin", bFinancialAdmin},
                {"?allowIphone", bAllowIphone},
                {"?allowIpad", bAllowIpad}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        /// <summary>
        /// Update the user table fields for the Providers Tab
        /// </summary>
        /// <param name="nUserId"></param>
        public void UpdateProvidersTab(int nUserId, bool bLimitByProvider, bool bLimitProviderFinancial, bool bLimitProviderClinical, bool bLimitProviderAccessRights, bool bLimitProviderReportData)
        {
            // Writes only the provider-based limit flags; GetPatientAccesses reads
            // limitbymyproviders, limitproviderclinical, limitproviderfinancial and
            // limitprovideraccessrights from these columns.
            string strQuery = @"UPDATE Users SET LimitByMyProviders=?limitbyprovider, LimitProviderFinancial=?limitproviderfinancial, LimitProviderClinical=?limitproviderclinical, 
                            LimitProviderAccessRights=?limitprovideraccessrights, LimitProviderReportData=?limitproviderreportdata
                          WHERE UserId=?id";

            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", nUserId},
                {"?limitbyprovider", bLimitByProvider},
                {"?limitproviderfinancial", bLimitProviderFinancial},
                {"?limitproviderclinical", bLimitProviderClinical},
                {"?limitprovideraccessrights", bLimitProviderAccessRights},
                {"?limitproviderreportdata", bLimitProviderReportData}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        /// <summary>
        /// Update the user table fields for the Facilities Tab
        /// </summary>
        /// <param name="nUserId"></param>
        public void UpdateFacilitiesTab(int nUserId, bool bLimitByFacility, bool bLimitFacilityFinancial, bool bLimitFacilityClinical, bool bLimitFacilityAccessRights, bool bLimitFacilityReportData)
        {
            // Facility counterpart of UpdateProvidersTab; the same limit flags feed the facility
            // branch of GetPatientAccesses.
            string strQuery = @"UPDATE Users SET LimitByMyFacilities=?limitbyfacility, LimitFacilityFinancial=?limitfacilityfinancial, LimitFacilityClinical=?limitfacilityclinical, 
                            LimitFacilityAccessRights=?limitfacilityaccessrights, LimitFacilityReportData=?limitfacilityreportdata
                          WHERE UserId=?id";

            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", nUserId},
                {"?limitbyfacility", bLimitByFacility},
                {"?limitfacilityfinancial", bLimitFacilityFinancial},
                {"?limitfacilityclinical", bLimitFacilityClinical},
                {"?limitfacilityaccessrights", bLimitFacilityAccessRights},
                {"?limitfacilityreportdata", bLimitFacilityReportData}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        /// <summary>
        /// Update the user table fields for the TopsLogin Tab
        /// </summary>
        /// <param name="nUserId"></param>
        public void UpdateTOPSLoginTab(int nUserId, string strTOPSUserId, string strTOPSPassword, string strTOPSPracticeCode, string strDravaRenUsername, string strDravaRenPassword, string strModernizingMedicineUser, string strModernizingMedicinePassword, string strDirectMessageEmail, string strCalendarName, bool bSyncAdditionalFields, string strGoogleAddress, bool bAllSyncAppointmentResources, string strTelehealthFirstName, string strTelehealthLastName, string strTelehealthEmailAddress)
        {
            // Writes the external-account credentials, calendar sync fields and telehealth name
            // and email in one statement.
            string strQuery = @"UPDATE Users SET TopsUserId=?topsuserid, TopsPassword=?topspassword, TopsPracticeCode=?topspracticecode, DravaRenUsername = ?DravaRenUsername, DravaRenPassword = ?DravaRenPassword,
                                ModernizingMedicineUser = ?ModernizingMedicineUser, ModernizingMedicinePassword = ?ModernizingMedicinePassword, DirectMessageEmail = ?DirectMessageEmail,
                                CalendarName=?CalendarName, SyncAdditionalFields = ?SyncAdditionalFields, GoogleAddress=?GoogleAddress, AllSyncAppointmentResources=?AllSyncAppointmentResources,
                                TelehealthFirstName =?TelehealthFirstName, TelehealthLastName=?TelehealthLastName, TelehealthEmailAddress=?TelehealthEmailAddress
                            WHERE UserId=?id";

            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", nUserId},
                {"?topsuserid", strTOPSUserId},
                {"?topspassword", strTOPSPassword},
                {"?topspracticecode", strTOPSPracticeCode},
                {"?DravaRenUsername", strDravaRenUsername},
                {"?DravaRenPassword", strDravaRenPassword},
                {"?ModernizingMedicineUser", strModernizingMedicineUser},
                {"?ModernizingMedicinePassword", strModernizingMedicinePassword},
                {"?DirectMessageEmail", strDirectMessageEmail},
                {"?CalendarName", strCalendarName},
                {"?SyncAdditionalFields", bSyncAdditionalFields},
                {"?GoogleAddress", strGoogleAddress},
                {"?AllSyncAppointmentResources", bAllSyncAppointmentResources},
                {"?TelehealthFirstName", strTelehealthFirstName},
                {"?TelehealthLastName", strTelehealthLastName},
                {"?TelehealthEmailAddress", strTelehealthEmailAddress}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        // ********************** new code for account locking ***************************
        public void UpdatePasswordInAllGroupPractices(int nUserId, string strPassword, Dictionary<string, string> dbClusters = null)
        {
            // The password is changed in the current practice before any connection switch, so the
            // starting practice is updated even when there are no other practices.
            UpdatePassword(nUserId, strPassword);

            // A LoggedGroupId of zero or less means the practice is in no group, and only the
            // local update above happens.
            if (Client.LoggedGroupId > 0)
            {
                DataTable dtGroupPractices = Client.Practices.GetByGroupId();
                if (dtGroupPractices != null && dtGroupPractices.Rows.Count > 0)
                {
                    // Both values are read before the loop. The membership name marks the starting
                    // practice to skip, and the user name comes from the starting practice's row,
                    // since user ids differ between practice databases.
                    string strLoggedMembershipUserName = Client.LoggedPracticeMembershipUserName;
                    string strUserName = Convert.ToString(Client.Users.GetById(nUserId)["UserName"]);
                    // One identity user manager is created for the whole loop and reused for every
                    // practice.
                    var sqlDatabaseManager = new MySqlUserManager(new UserStore<MySqlIdentityUser>(new MySqlIdentityDbContext()));

                    foreach (DataRow drPractice in dtGroupPractices.Rows)
                    {
                        string strPracticeMembershipUserName = Convert.ToString(drPractice["MembershipUserName"]);
                        // The starting practice is skipped. With no dbClusters map, every other
                        // practice is skipped too, so only the local change above takes effect.
                        if (strPracticeMembershipUserName != strLoggedMembershipUserName && dbClusters != null)
                        {

                            string strPracticeConnectionStringParam = Convert.ToString(drPractice["ConnectionStringParam"]);
                            string strROPracticeConnectionStringParam = Convert.ToString(drPractice["ReadOnlyConnectionStringParam"]);
                            // The practice row names the keys under which its read-write and
                            // read-only connection strings are found in dbClusters; the Dictionary
                            // indexer throws KeyNotFoundException if a key is absent.
                            string strPracticeConnectionString = dbClusters[strPracticeConnectionStringParam];
                            string strROPracticeConnectionString = dbClusters[strROPracticeConnectionStringParam];

                            // Change the the connection to this practice
                            Client.ChangeTo(strPracticeConnectionString, strROPracticeConnectionString, strPracticeMembershipUserName, "admin");

                            // After ChangeTo, this lookup and the writes below run against the
                            // practice just switched to. A practice without a user of that name is
                            // passed over.
                            DataRow drUserInPractice = Client.Users.GetByUsername2(strUserName);
                            if (drUserInPractice != null)
                            {
                                // The practice's own id for the user is needed, because
                                // UpdatePassword and UpdateHasCognito act by id in the current
                                // database.
                                int nUserIdInPractice = Convert.ToInt32(drUserInPractice["userid"]);

                                //  Update the practice identity user of the current user
                                sqlDatabaseManager.AddOrEditIdentityUser(strPracticeMembershipUserName, strUserName, strUserName, strPassword, null);

                                // The hascognito flag is checked only when the row has that
                                // column. When the flag is false, the remote account is created
                                // and then the flag is set, so the next run takes the update path
                                // instead.
                                if (drUserInPractice.Table.Columns.Contains("hascognito"))
                                {
                                    bool bHasCognito = Convert.ToBoolean(drUserInPractice["hascognito"]);
                                    var cInterface = new CognitoInterface();
                                    if (bHasCognito)
                                    {
                                        cInterface.UpdateUser(Client.LoggedPracticeMembershipUserName, strUserName, strPassword, new List<string> { "jaltalio" }, true);
                                    }
                                    else
                                    {
                                        cInterface.CreateUser(Client.LoggedPracticeMembershipUserName, strUserName, strPassword, new List<string> { "jaltalio" }, true);
                                        UpdateHasCognito(nUserIdInPractice, true);
                                    }
                                }

                                //  Update the current user password in the current practice
                                UpdatePassword(nUserIdInPractice, strPassword);
                            }
                        }
                    }
                }
            }
        }

        public void UpdatePassword(int nUserId, string strPassword)
        {
            // Stores the new hash, or an empty string when Client.PasswordHashes is off, for one
            // user in the current database, then refreshes the user caches.
            string strQuery = "UPDATE Users SET PasswordHash=?passwordHash WHERE UserId=?id";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", nUserId},
                { "?passwordHash", Client.PasswordHashes ? PasswordHash.CreateHash(strPassword) : ""}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void UpdatePasswordByPractice(int nUserId, string strPassword, string strPracticeDatabase)
        {
            // Addresses the Users table of a named practice database directly, quoting it as
            // GetByPractice does. This write does not refresh the user caches.
            string strQuery = "UPDATE `" + strPracticeDatabase?.Replace("`", "``") + "`.Users SET PasswordHash=?passwordHash WHERE UserId=?id";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", nUserId},
                { "?passwordHash", Client.PasswordHashes ? PasswordHash.CreateHash(strPassword) : ""}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Gives every active user of the practice that has an email (admin aside, as GetByPractice
        /// lists them) a new generated password, and returns one "username,email,password" line per user.
        /// </summary>
        public List<string> UpdatePasswordsByPractice(string strPracticeId)
        {
            // Resolves the practice id to its database name, then walks the same list that
            // GetByPractice returns, so admin, users with an empty email and disabled users are
            // not given new passwords.
            string strPracticeDatabase = Client.GetDatabaseForPractice(strPracticeId);
            List<string> lstResults = new List<string>();
            foreach (DataRow drUser in GetByPractice(strPracticeDatabase).Tables[0].Rows)
            {
                // Each user gets an independently generated password, written by user id into that
                // practice's database before the result line is built.
                string strPassword = MySqlPasswordGenerator.GeneratePassword();
                UpdatePasswordByPractice(Convert.ToInt32(drUser["userid"]), strPassword, strPracticeDatabase);
                // The line joins the username, email and plain password with commas; for example a
                // user "bob" with "b@x" and password P gives "bob,b@x,P".
                lstResults.Add(drUser["username"] + "," + drUser["email"] + "," + strPassword);
            }
            return lstResults;
        }

        public void UpdateSchedulerPrinter(string strDefaultSchedulerPrinter)
        {
            // Saves the printer for Client.LoggedUserId only; there is no user id parameter.
            string strQuery = "UPDATE Users SET defaultSchedulerPrinter=?defaultSchedulerPrinter WHERE UserId=?id";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", Client.LoggedUserId},
                {"?defaultSchedulerPrinter", strDefaultSchedulerPrinter}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void UpdateDefaultSchedulerReport(int nReportId)
        {
            // Stores the report id for the logged user, as UpdateSchedulerPrinter does for the
            // printer.
            string strQuery = "UPDATE Users SET defaultSchedulerReport=?defaultSchedulerReport WHERE UserId=?id";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", Client.LoggedUserId},
                {"?defaultSchedulerReport", nReportId}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void UpdateDefaultFavorite(int nDefaultFavoriteId)
        {
            // Stores the default favorite id for the logged user and refreshes the caches.
            string strQuery = "UPDATE Users SET DefaultFavoriteId=?defaultfavoriteid WHERE UserId=?id";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", Client.LoggedUserId},
                {"?defaultfavoriteid", nDefaultFavoriteId}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void UpdateIsEnrolled(int nUserID, bool isEnrolled)
        {
            // Sets the IsEnrolled flag that GetForCalendarService returns for each user.
            string strQuery = "UPDATE Users SET isEnrolled = ?isEnrolled WHERE UserId=?userid";
            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                {"?userid", nUserID},
                {"?isEnrolled", isEnrolled }
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void UpdateTimeClock(int nUserId, bool bEnableTimeClock)
        {
            // Sets the Timeclock flag for the given user, not the logged one.
            string strQuery = "UPDATE Users SET Timeclock = ?bEnableTimeClock WHERE UserId=?id";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", nUserId},
                {"?bEnableTimeClock", bEnableTimeClock }
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void DeleteEmailNowSignature(int nUserId)
        {
            // Delete from storage
            int nStorageId = Client.Users.GetEmailNowSignatureStorageIdById(nUserId);
            Client.Storage.Remove(nStorageId);

            // Update user
            string strQuery = "UPDATE Users SET EmailNowSignatureStorageId = ?EmailNowSignatureStorageId WHERE UserId = ?UserId";
            // A storage id of 0 is what GetEmailNowSignatureByIdFromStorage reads as "nothing
            // stored".
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", nUserId},
                {"?EmailNowSignatureStorageId", 0}
            };

            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        /// <summary>
        /// Reset in DB the SignatureStorageId
        /// </summary>
        /// <param name="nUserId"></param>
        public void DeleteSignatureStorageId(int nUserId)
        {
            // Zeros SignatureStorageId only; unlike DeleteEmailNowSignature, nothing is removed
            // from storage here.
            string strQuery = "UPDATE Users SET SignatureStorageId = ?SignatureStorageId WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", nUserId},
                {"?SignatureStorageId", 0}
            };

            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public DataSet GetForPracticesApp(string strPracticeName)
        {
            // Identity user names carry the practice name and a slash in front of the local user
            // name. Example: practice "clinic" and user "Bob" are matched against "clinic/bob"
            // after both sides are lower-cased.
            var objIdentityUserStore = new UserStore<MySqlIdentityUser>(new MySqlIdentityDbContext());
            string strIdentityUsersPrefix = $"{strPracticeName}/";

            string strQuery = "SELECT * FROM Users";
            // A left outer join done in memory: all Users rows and all identity users are
            // enumerated, and DefaultIfEmpty keeps local users who have no identity match.
            // Disabled users are dropped.
            var joinResult = (from jaltaLioUsers in Client.GetDataTable(strQuery).AsEnumerable()
                              join identityUsers in objIdentityUserStore.Users.AsEnumerable()
                                  on $"{strIdentityUsersPrefix}{Convert.ToString(jaltaLioUsers["UserName"])}".ToLower() equals
                                  identityUsers.UserName.ToLower()
                                  into identityUsersJoin
                              from identityUsers in identityUsersJoin.DefaultIfEmpty()
                              where !Convert.ToBoolean(jaltaLioUsers["Disabled"])
                              orderby identityUsers == null
                              select new {
                                  // For users without an identity match, the identity fields
                                  // become empty strings, "no" for the lockout flag and 0 for the
                                  // failure count. ?? binds tighter than ?:, so the lockout flag
                                  // is (LockoutEnabled ?? false) ? "yes" : "no".
                                  Id = identityUsers?.Id ?? "",
                                  UserName = identityUsers?.UserName ?? "",
                                  JaltaLioUserName = Convert.ToString(jaltaLioUsers["UserName"]),
                                  JaltaLioUserId = Convert.ToInt32(jaltaLioUsers["UserId"]),
                                  JaltaLioFirstName = Convert.ToString(jaltaLioUsers["FirstName"]),
                                  JaltaLioLastName = Convert.ToString(jaltaLioUsers["LastName"]),
                                  JaltaLioEmail = Convert.ToString(jaltaLioUsers["Email"]),
                                  Email = identityUsers?.Email ?? "",
                                  LockoutEnd = identityUsers?.LockoutEndDateUtc.ToString() ?? "",
                                  LockoutEabled = identityUsers?.LockoutEnabled ?? false ? "yes" : "no",
                                  AccessFailedCount = identityUsers?.AccessFailedCount ?? 0
                              });

            return joinResult.ToDataSet();
        }

        /// <summary>
        /// This is called by every user from the notification bar icons
        /// if possible try to do only one query and only for the user the don't need other users information
        /// </summary>
        public DataRow GetAllValuesForNotificationBarIcons(DateTime dtPatientTreatmentPlanStepRangeEndDate, DateTime dtPatientClinicalRemindersStart, DateTime dtPatientClinicalRemindersEnd, bool bShowAllSecureMessages, bool bRetrieveReceivedCounts)
        {
            // Read once and passed to both the task count and the communication count, so both
            // icons follow the same setting.
            bool bTaskShowIconForOnlyNewAlerts = Client.GlobalSettings.GetTaskShowIconForOnlyNewAlerts();

            // With no pending upgrade, the id stays 0 and the schedule date stays DateTime.Now.
            int nUpgradePendingId = 0;
            DateTime dtScheduleDate = DateTime.Now;
            DataRow drPendingUpgrade = Client.UpgradeActions.GetPendingByMembershipUserName();
            if (drPendingUpgrade != null)
            {
                nUpgradePendingId = Convert.ToInt32(drPendingUpgrade["Id"]);
                dtScheduleDate = Convert.ToDateTime(drPendingUpgrade["ScheduleDate"]);
            }

            int nReceivedCountProcessed = 0;
            int nReceivedCountErrors = 0;
            // Received-message counts are queried only on request; otherwise both stay 0 and that
            // query is not run.
            if (bRetrieveReceivedCounts)
            {
                DataRow drMessageCounts = Client.Received.GetMessagesCount();
                if (drMessageCounts != null)
                {
                    nReceivedCountProcessed = Convert.ToInt32(drMessageCounts["processed"]);
                    nReceivedCountErrors = Convert.ToInt32(drMessageCounts["errors"]);
                }
            }

            // Each property becomes one column of the single returned row. PatientPROMS and
            // PatientProblems are the constant 0, and the other counts come from their own data
            // objects.
            return new
            {
                PatientPendingPrescriptions = Client.PendingPrescriptionMessages.CountByUserId(),
                PatientClinicalDocuments = Client.ClinicalDocuments.GetCountNotViewedByAssignedUserId(),
                PatientTasks = Client.Tasks.CountTasksPendingByAssignedTo(bTaskShowIconForOnlyNewAlerts),
                PatientEncounterNotes = Client.PatientEncounterNotes.CountByUserOwnerId(),
                PatientComs = Client.PatientCommunications.CountNotViewedByAssignedToUser(bTaskShowIconForOnlyNewAlerts),
                PatientTreatmentPlans = Client.PatientTreatmentPlans.GetCountPendingPastDueStepsByAssignedToUserId(dtPatientTreatmentPlanStepRangeEndDate),
                PatientClinicalReminders = Client.PatientClinicalReminders.CountPastDueWorkflow(dtPatientClinicalRemindersStart, dtPatientClinicalRemindersEnd),
                PatientSecureMessages = Client.PatientSecureMessages.CountNotViewedByAssignedUser(bShowAllSecureMessages),
                PatientTextMessages = Client.SmsReceived.GetCountIncomingTextMessagesNotViewed(),
                PatientMyJaltaLio = Client.HL7MessageServerQueueMessages.CountMyJaltaLioDownloadedPatients(),
                PatientPROMS = 0,
                PatientProblems = 0,
                PendingLabResults = Client.LabResults.GetCount(),
                UpgradePendingId = nUpgradePendingId,
                UpgradePendingScheduleDate = dtScheduleDate,
                ReceivedCountProcessed = nReceivedCountProcessed,
                ReceivedCountErrors = nReceivedCountErrors
            }.ToDataRow();
        }

        public DataRow GetTasksPtComValuesForNotificationBarIcons()
        {
            // A smaller form of GetAllValuesForNotificationBarIcons that fills only the task and
            // communication counts, using the same global setting.
            bool bTaskShowIconForOnlyNewAlerts = Client.GlobalSettings.GetTaskShowIconForOnlyNewAlerts();

            return new
            {
                PatientTasks = Client.Tasks.CountTasksPendingByAssignedTo(bTaskShowIconForOnlyNewAlerts),
                PatientComs = Client.PatientCommunications.CountNotViewedByAssignedToUser(bTaskShowIconForOnlyNewAlerts),
            }.ToDataRow();
        }

        public bool IsPasswordValid(string strPassword)
        {
            // Checks the password against the logged user name through GetIdByUsernameAndPassword;
            // any id above zero counts as valid.
            return GetIdByUsernameAndPassword(Client.LoggedUserName, strPassword) > 0;
        }

        public int GetIdByUsernameAndPassword(string strUser, string strPassword)
        {
            // Returns 0 for an unknown user name, a disabled user or a wrong password, and the
            // user id otherwise. A disabled user is rejected before the hash is checked.
            DataRow drUser = GetByUsername(strUser);
            if (drUser != null)
            {
                if (!Convert.ToBoolean(drUser["Disabled"]))
                {
                    string strDbPasswordHash = Convert.ToString(drUser["PasswordHash"]);
                    // Validation compares the given password with the stored hash through
                    // PasswordHash.ValidatePassword.
                    if (PasswordHash.ValidatePassword(strPassword, strDbPasswordHash))
                        return Convert.ToInt32(drUser["UserId"]);
                }
            }
            return 0;
        }

        public DataRow GetPatientAccesses(int nPatientId, DataRow drPatientPersonalInfo, DataRow drGlobalSettings)
        {
            // Boolean values
            bool bLocked = false;
            // All four rights start as allowed and each is switched off only by a lock or by a
            // limit that applies. With no lock and no limits, the row reports full access and
            // empty messages.
            bool bHasRightsAccess = true;
            bool bHasRightsClinical = true;
            bool bHasRightsFinancial = true;
            bool bHasAccessRights = true;

            // String values
            string strLockMessage = "";
            string strNoRights = "";
            string strNoRightsClinical = "";
            string strNoRightsFinancial = "";
            string strNoRightsAccessRights = "";

            // The patient lock is checked first and, when set, overrides every limit: the four
            // rights are false and all four messages are the lock message.
            DataRow drLockedValues = IsLockedToPatientById(nPatientId);
            bool bIsLockedToPatient = Convert.ToBoolean(drLockedValues["Locked"]);
            if (bIsLockedToPatient)
            {
                // Check if the patient is locked, if yes ignore user login rights
                bLocked = true;
                strLockMessage = Convert.ToString(drLockedValues["Message"]);

                // Overwrite the possible falses to blocked = true
                bHasRightsAccess = false;
                bHasRightsClinical = false;
                bHasRightsFinancial = false;
                bHasAccessRights = false;

                // Set the strings of no rights the same as locked strings
                strNoRights = strLockMessage;
                strNoRightsClinical = strLockMessage;
                strNoRightsFinancial = strLockMessage;
                strNoRightsAccessRights = strLockMessage;
            }
            else
            {
                // These two checks decide whether any limit can apply. When the user is both a
                // patient provider and in the patient's facility, the limit fields are not even
                // read.
                bool bIsUserProvider = Client.UserProviders.IsUserPatientProvider(drPatientPersonalInfo, drGlobalSettings);
                bool bIsUserInFacility = Client.UserFacilities.IsUserInPatientFacility(drPatientPersonalInfo, drGlobalSettings);

                // Do not get any rights info if the user has been granted access to the patient's
                // main provider and facility.
                if (!bIsUserProvider || !bIsUserInFacility)
                {
                    // Get the user rights info in case the use is not a provider for the patient.
                    DataRow drUser = Client.Users.GetLimitFieldsById(Client.LoggedUserId);
                    // The provider check runs before the facility check in every category, and the
                    // facility check runs only if the right is still allowed. So when both limits
                    // fail, the provider message is the one reported.
                    string strProviderMessage = "This patient's main provider is not in your list of providers.";
                    string strFacilityMessage = "This patient's main facility is not in your list of facilities.";
                    bool bLimitAccessByProvider = Convert.ToBoolean(drUser["limitbymyproviders"]);
                    bool bLimitAccessByFacility = Convert.ToBoolean(drUser["limitbymyfacilities"]);

                    // Example: both access limits on, the user is not the provider and not in the
                    // facility. Access becomes false with the provider message, the facility check
                    // is skipped, and the general "You do not have the proper rights" line is put
                    // in front.
                    if (bLimitAccessByProvider || bLimitAccessByFacility)
                    {
                        if (bLimitAccessByProvider && !bIsUserProvider)
                        {
                            bHasRightsAccess = false;
                            strNoRights = strProviderMessage;
                        }
                        if (bHasRightsAccess && bLimitAccessByFacility && !bIsUserInFacility)
                        {
                            bHasRightsAccess = false;
                            strNoRights = strFacilityMessage;
                        }

                        // Only the general access message gets this prefix; the clinical,
                        // financial and access-rights messages stay as the bare provider or
                        // facility text.
                        if (!bHasRightsAccess)
                            strNoRights = "You do not have the proper rights to access this patient!\n" + strNoRights;
                    }



                    // Same two-step rule as for access, applied to clinical rights with their own
                    // provider and facility limit flags.
                    bool bLimitClinicalByProvider = Convert.ToBoolean(drUser["limitproviderclinical"]);
                    bool bLimitClinicalByFacility = Convert.ToBoolean(drUser["limitfacilityclinical"]);

                    if (bLimitClinicalByProvider || bLimitClinicalByFacility)
                    {
                        if (bLimitClinicalByProvider && !bIsUserProvider)
                        {
                            bHasRightsClinical = false;
                            strNoRightsClinical = strProviderMessage;
                        }
                        if (bHasRightsClinical && bLimitClinicalByFacility && !bIsUserInFacility)
                        {
                            bHasRightsClinical = false;
                            strNoRightsClinical = strFacilityMessage;
                        }
                    }

                    // Same rule again for financial rights.
                    bool bLimitFinancialByProvider = Convert.ToBoolean(drUser["limitproviderfinancial"]);
                    bool bLimitFinancialByFacility = Convert.ToBoolean(drUser["limitfacilityfinancial"]);

                    if (bLimitFinancialByProvider || bLimitFinancialByFacility)
                    {
                        if (bLimitFinancialByProvider && !bIsUserProvider)
                        {
                            bHasRightsFinancial = false;
                            strNoRightsFinancial = strProviderMessage;
                        }
                        if (bHasRightsFinancial && bLimitFinancialByFacility && !bIsUserInFacility)
                        {
                            bHasRightsFinancial = false;
                            strNoRightsFinancial = strFacilityMessage;
                        }
                    }

                    // Same rule for the access-rights category; its result is returned as
                    // AccessRightsAllowed and AccessRightsDenied.
                    bool bLimitAccessByProviderAccessRights = Convert.ToBoolean(drUser["limitprovideraccessrights"]);
                    bool bLimitAccessByFacilityAccessRights = Convert.ToBoolean(drUser["limitfacilityaccessrights"]);

                    if (bLimitAccessByProviderAccessRights || bLimitAccessByFacilityAccessRights)
                    {
                        if (bLimitAccessByProviderAccessRights && !bIsUserProvider)
                        {
                            bHasAccessRights = false;
                            strNoRightsAccessRights = strProviderMessage;
                        }
                        if (bHasAccessRights && bLimitAccessByFacilityAccessRights && !bIsUserInFacility)
                        {
                            bHasAccessRights = false;
                            strNoRightsAccessRights = strFacilityMessage;
                        }
                    }
                }
            }

            // Column names in this row are what callers read, so renaming a property here changes
            // the row's schema.
            return new { Locked = bLocked, Message = strLockMessage, AccessAllowed = bHasRightsAccess, AccessDenied = strNoRights, ClinicalAllowed = bHasRightsClinical, ClinicalDenied = strNoRightsClinical, FinancialAllowed = bHasRightsFinancial, FinancialDenied = strNoRightsFinancial, AccessRightsAllowed = bHasAccessRights, AccessRightsDenied = strNoRightsAccessRights }.ToDataRow();
        }

        private DataRow IsLockedToPatientById(int nPatientId)
        {
            bool bLocked = false;
            string strMessage = "";

            // Lock types 1 and 3 lock the user out, with a different message for 3; every other
            // value leaves the patient unlocked with an empty message.
            int nLockedType = Client.PatientAccessRights.GetLockTypeByPatientIdAndUserId(nPatientId);
            if (nLockedType == 1 || nLockedType == 3) // User right || User role and user right
            {
                bLocked = true;
                strMessage = "Your user rights limit you from accessing this patient.";
                if (nLockedType == 3)
                    strMessage = "Your user/role rights limit you from accessing this patient.";
            }

            return new { Locked = bLocked, Message = strMessage }.ToDataRow();
        }

        /// <summary>
        /// Encrypt all sensible fields that are unencrypted.
        /// </summary>
        public void EncryptFields()
        {
            // Walks every user with a non-blank SMTP password and rewrites it as
            // Crypto.EncryptString of Crypto.DecryptString of the stored text.
            DataTable dtFieldsToEncrypt = getFieldsToEncrypt();
            if (dtFieldsToEncrypt != null && dtFieldsToEncrypt.Rows.Count > 0)
            {
                foreach (DataRow drUser in dtFieldsToEncrypt.Rows)
                {
                    int nUserId = Convert.ToInt32(drUser["userid"]);
                    string strSMTPPassword = Crypto.EncryptString(Crypto.DecryptString(Convert.ToString(drUser["smtppassword"])));

                    // The write goes through updateEncryptedFields, which does not refresh the
                    // user caches.
                    updateEncryptedFields(nUserId, strSMTPPassword);

                }
            }
        }

        /// <summary>
        /// Fields that are not encrypted.
        /// </summary>
        private DataTable getFieldsToEncrypt()
        {
            // LENGTH(TRIM(...)) > 0 skips NULL, empty and all-space passwords, so only users with
            // real text are processed.
            string strQuery = "SELECT UserId, SMTPPassword FROM Users WHERE LENGTH(TRIM(SMTPPassword)) > 0;";

            return Client.GetDataTable(strQuery);
        }

        /// <summary>
        /// Update the record in the DB with encrypted fields.
        /// </summary>
        private void updateEncryptedFields(int nUserId, string strSMTPPassword)
        {
            // Writes one encrypted value by user id, without touching the caches.
            string strQuery = "UPDATE users SET smtppassword = ?smtppassword WHERE userId = ?userId;";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                { "?smtppassword", strSMTPPassword},
                { "?userId", nUserId }
            };

            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        public void UpdateReleaseNotesNoShow(bool bReleaseNotesNoShow)
        {
            // Sets the flag for Client.LoggedUserId only and leaves the caches alone.
            string strQuery = "UPDATE users SET releasenotesnoshow = ?releasenotesnoshow WHERE userid = ?userid;";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?releasenotesnoshow" , bReleaseNotesNoShow},
                {"?userid" , Client.LoggedUserId}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        public void UpdateTermsAndConditionsAgree(bool bTermsAndConditionsAgree)
        {
            // Records the logged user's answer and then resets that user's upgrade info.
            string strQuery = "UPDATE users SET termsandconditionsagree = ?termsandconditionsagree WHERE userid = ?userid;";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?termsandconditionsagree" , bTermsAndConditionsAgree},
                {"?userid" , Client.LoggedUserId}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);

            // Writes a fixed early DateTime as upgradelastcheck and false as releasenotesnoshow
            // for the logged user, through UpdateUpgradeInfo.
            UpdateUpgradeInfo(new DateTime(1900, 1, 1), false);
        }

        public void DismissLoginAnnouncementScreen()
        {
            // Marks the announcement dismissed for the logged user only;
            // cleanDismissedAnnouncement sets the flag back for every user.
            string strQuery = "UPDATE users SET LoginAnnouncementScreenDismissed = 1 WHERE userid = ?userid;";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?userid" , Client.LoggedUserId}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public DataRow GetUpgradeInfo()
        {
            // Returns the three per-user columns that UpdateUpgradeInfo, UpdateReleaseNotesNoShow
            // and UpdateTermsAndConditionsAgree write.
            string strQuery = "SELECT upgradelastcheck, releasenotesnoshow, termsandconditionsagree FROM users WHERE userid = ?userid;";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?userid" , Client.LoggedUserId}
            };
            return Client.GetDataRow(strQuery, dParams);
        }

        public void UpdateUpgradeInfo(DateTime dtUpgradeLastCheck, bool bReleaseNotesNoShow)
        {
            // Both values are written together for the logged user; the caches are not refreshed.
            string strQuery = "UPDATE users SET upgradelastcheck = ?upgradelastcheck, releasenotesnoshow = ?releasenotesnoshow WHERE userid = ?userid;";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?upgradelastcheck", dtUpgradeLastCheck},
                {"?releasenotesnoshow" , bReleaseNotesNoShow},
                {"?userid" , Client.LoggedUserId}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        public void UpdateTermsAndConditionsAgreeMajorUpgrade(string strOldVersion, string strNewVersion)
        {
            // System.Version parsing throws for strings that are not dotted numbers, before any
            // database work is done.
            Version objOldVersion = new Version(strOldVersion);
            Version objNewVersion = new Version(strNewVersion);

            // Compares major, minor and build one by one, and any larger part triggers the reset.
            // Example: old "2.5.0" and new "3.0.0" trigger it because the major part is larger;
            // equal versions do not.
            if (objNewVersion.Major > objOldVersion.Major || objNewVersion.Minor > objOldVersion.Minor || objNewVersion.Build > objOldVersion.Build)
            {
                try
                {
                    // Adding new columns could cause an error, but only for the first upgrade of the user
                    string strQuery = "UPDATE users SET termsandconditionsagree = 0;";
                    // The statement has no WHERE clause, so every user must accept the terms
                    // again. Errors are discarded by the empty catch.
                    Client.Execute(strQuery, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
                }
                catch { }
            }
        }

        public DataSet GetForCalendarService(int nUserId = 0)
        {
            // Lists enabled users with a non-empty calendar address, sorted by user name, with the
            // sync flags the calendar service reads.
            string strQuery =
                @"SELECT UserId,
                                 UserName,
                                 CalendarName,
                                 GoogleAddress,
                                 IsEnrolled,
                                 SyncAdditionalFields,
                                 AllSyncAppointmentResources
                          FROM Users
                          WHERE 0=0 AND !Disabled AND GoogleAddress != ''
                          ORDER BY UserName";


            Dictionary<string, object> dParams = new Dictionary<string, object>();
            // The always-true 0=0 term is the hook for the optional filter. A non-zero id replaces
            // it with a UserId test and adds the parameter; 0 keeps every qualifying user.
            if (nUserId != 0)
            {
                strQuery = strQuery.Replace("0=0", "UserId = ?UserId");
                dParams.Add("?UserId", nUserId);
            }

            return Client.GetDataSet(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Closes the records this user left open on the given computer, delegating to the invoice
        /// and lead data objects.
        /// </summary>
        public void CloseOpenedRecords(string strComputerName)
        {
            // Close dangling invoices for this user/computer
            Client.PatientBills.CloseAllOpenInvoicesOnComputer(strComputerName);

            // Close dangling leads for this user/computer
            Client.RampLeads.UpdateAsNotOpenedAllByLoggedUserAndComputer(strComputerName);
        }

        public bool Disable(int nUserId)
        {
            // Sets the disabled flag first and then reports whether the user still owns open work,
            // so the caller can decide whether to move it with Replace.
            string strQuery = "UPDATE users SET disabled = 1 WHERE userid = ?userid;";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?userid" , nUserId}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);

            return HasAssignments(nUserId);
        }

        public bool HasAssignments(int nUserId)
        {
            // Runs four COUNT queries in one batch over open tasks, active treatment-plan steps,
            // clinical documents and encounter notes, each limited to rows whose patient (and
            // plan) is not deleted.
            string strQuery =
                @"
                SELECT COUNT(*)
                FROM Tasks
                    INNER JOIN Patients ON (Tasks.PatientId = Patients.PatientId)
                WHERE Tasks.AssignedTo = ?nUserId
                    AND Tasks.Status = 0
                    AND Tasks.DeletedUserId = 0
                    AND Patients.DeletedUserId = 0;

                SELECT COUNT(*)
                FROM PatientTPSteps
                    INNER JOIN PatientTreatmentPlans ON (PatientTPSteps.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId)
                    INNER JOIN Patients ON (PatientTreatmentPlans.PatientId = Patients.PatientId)
                WHERE PatientTPSteps.AssignedToUserId = ?nUserId
                    AND PatientTPSteps.Status IN(1, 4)
                    AND PatientTreatmentPlans.DeletedUserId = 0
                    AND Patients.DeletedUserId = 0;

                SELECT COUNT(*)
                FROM ClinicalDocuments
                    INNER JOIN Patients ON (ClinicalDocuments.PatientId = Patients.PatientId)
                WHERE ClinicalDocuments.AssignedUserId = ?nUserId
                    AND ClinicalDocuments.DeletedUserId = 0
                    AND Patients.DeletedUserId = 0;

                SELECT COUNT(*)
                FROM PatientEncounterNotes
                    INNER JOIN Patients ON (PatientEncounterNotes.PatientId = Patients.PatientId)
                WHERE PatientEncounterNotes.UserOwnerId = ?nUserId
                    AND Patients.DeletedUserId = 0;
                ";


            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?nUserId", nUserId}
            };

            int nCount = 0;

            // Every result table is walked and the first column of each row is added, so the four
            // counts are summed. Example: 2, 0, 1 and 0 give 3, so the result is true.
            foreach (DataTable dtData in Client.GetDataSet(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT).Tables)
            {
                foreach (DataRow drData in dtData.Rows)
                {
                    nCount += Convert.ToInt32(drData[0]);
                }
            }


            return nCount > 0;
        }

        public void Replace(int nOldUserId, int nNewUserId)
        {
            // Uses the same joins and filters as HasAssignments, so the rows moved to the new user
            // are the ones HasAssignments counts for the old user.
            string strQuery =
                @"
                UPDATE Tasks
                    INNER JOIN Patients ON (Tasks.PatientId = Patients.PatientId)
                SET Tasks.AssignedTo = ?nNewUserId
                WHERE Tasks.AssignedTo = ?nOldUserId
                    AND Tasks.Status = 0
                    AND Tasks.DeletedUserId = 0
                    AND Patients.DeletedUserId = 0;

                UPDATE PatientTPSteps
                    INNER JOIN PatientTreatmentPlans ON (PatientTPSteps.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId)
                    INNER JOIN Patients ON (PatientTreatmentPlans.PatientId = Patients.PatientId)
                SET PatientTPSteps.AssignedToUserId = ?nNewUserId
                WHERE PatientTPSteps.AssignedToUserId = ?nOldUserId
                    AND PatientTPSteps.Status IN(1, 4)
                    AND PatientTreatmentPlans.DeletedUserId = 0
                    AND Patients.DeletedUserId = 0;

                UPDATE ClinicalDocuments
                    INNER JOIN Patients ON (ClinicalDocuments.PatientId = Patients.PatientId)
                SET ClinicalDocuments.AssignedUserId = ?nNewUserId
                WHERE ClinicalDocuments.AssignedUserId = ?nOldUserId
                    AND ClinicalDocuments.DeletedUserId = 0
                    AND Patients.DeletedUserId = 0;

                UPDATE PatientEncounterNotes
                    INNER JOIN Patients ON (PatientEncounterNotes.PatientId = Patients.PatientId)
                SET PatientEncounterNotes.UserOwnerId = ?nNewUserId
                WHERE PatientEncounterNotes.UserOwnerId = ?nOldUserId
                    AND Patients.DeletedUserId = 0;
                ";


            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?nOldUserId", nOldUserId},
                {"?nNewUserId", nNewUserId}
            };

            // All four UPDATE statements are sent in one Execute call with the same two
            // parameters.
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        public void TelehealthEnroll(int nUserId, string strEmail, string strFirstName, string strLastName)
        {
            // The remote account is created before anything is written locally. If CreateUser
            // throws, neither the key nor the Users row is changed.
            var goToMeetingInterface = new GoToMeetingInterface(Client);
            string strGoToMeetingKey = Client.PracticeThirdParties.GetGoToMeetingKey();
            string strKey = goToMeetingInterface.CreateUser(strEmail, strFirstName, strLastName, strGoToMeetingKey);
            string strQuery = "UPDATE Users SET TelehealthFirstName = ?TelehealthFirstName, TelehealthLastName = ?TelehealthLastName, TelehealthEmailAddress = ?TelehealthEmailAddress WHERE UserId=?userid";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?TelehealthFirstName", strFirstName},
                {"?TelehealthLastName", strLastName},
                {"?TelehealthEmailAddress", strEmail},
                {"?userid", nUserId}
            };

            // The key returned for the new remote user is stored first, then the telehealth name
            // and email columns are written and the caches refreshed.
            Client.UsersGoToMeeting.UpdateKey(nUserId, strKey);
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void TelehealthUpdate(int nUserId, string strEmail, string strFirstName, string strLastName)
        {
            // The meeting row supplies both the current status and the remote key used for the
            // update and any reinvite.
            DataRow drUsersGoToMeetingRow = Client.UsersGoToMeeting.GetByUserId(nUserId);
            var userGoToMeetingStatus = (GoToMeetingUserStatus)Convert.ToInt32(drUsersGoToMeetingRow["Status"]);
            string strKey = Convert.ToString(drUsersGoToMeetingRow["Key"]);

            var goToMeetingInterface = new GoToMeetingInterface(Client);
            goToMeetingInterface.UpdateUser(strEmail, strFirstName, strLastName, strKey);
            // Compares the new email with the one still stored in Users. This has to happen before
            // the UPDATE below, which would overwrite it. Only users still in the Invited status
            // with a changed email are reinvited.
            if (userGoToMeetingStatus == GoToMeetingUserStatus.Invited && Convert.ToString(GetById(nUserId)["TelehealthEmailAddress"]) != strEmail)
                goToMeetingInterface.Reinvite(strKey);

            string strQuery = "UPDATE Users SET TelehealthFirstName = ?TelehealthFirstName, TelehealthLastName = ?TelehealthLastName, TelehealthEmailAddress = ?TelehealthEmailAddress WHERE UserId=?userid";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?TelehealthFirstName", strFirstName},
                {"?TelehealthLastName", strLastName},
                {"?TelehealthEmailAddress", strEmail},
                {"?userid", nUserId}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void TelehealthEnable(int nUserId)
        {
            var goToMeetingInterface = new GoToMeetingInterface(Client);
            DataRow drUsersGoToMeetingRow = Client.UsersGoToMeeting.GetByUserId(nUserId);
            // Enabling requires an existing meeting row; without one an exception with "User not
            // enrolled." is thrown.
            if (drUsersGoToMeetingRow == null)
                throw new Exception("User not enrolled.");
            string strKey = Convert.ToString(drUsersGoToMeetingRow["Key"]);
            // A non-empty Token means the user finished enrolment and becomes Enrolled; otherwise
            // the status goes back to Invited.
            var status = !String.IsNullOrEmpty(Convert.ToString(drUsersGoToMeetingRow["Token"])) ? GoToMeetingUserStatus.Enrolled : GoToMeetingUserStatus.Invited;
            // The license is added remotely before the local status is changed, so a failing call
            // leaves the stored status as it was.
            goToMeetingInterface.AddLicenseByUser(strKey);
            Client.UsersGoToMeeting.UpdateStatus(nUserId, status);
        }

        public void TelehealthDisable(int nUserId, bool disabledPractice)
        {
            // Removes the license and then records Disabled, or DisabledPractice when the whole
            // practice is being disabled.
            var goToMeetingInterface = new GoToMeetingInterface(Client);
            string strKey = Client.UsersGoToMeeting.GetKeyByUserId(nUserId);
            goToMeetingInterface.RemoveLicenseByUser(strKey);
            var status = disabledPractice ? GoToMeetingUserStatus.DisabledPractice : GoToMeetingUserStatus.Disabled;
            Client.UsersGoToMeeting.UpdateStatus(nUserId, status);
        }

        public string TelehealthAuthorizeURL()
        {
            // This interface is built without Client, and the method only returns the
            // authorization link it produces.
            var goToMeetingInterface = new GoToMeetingInterface();
            return goToMeetingInterface.GetAuthLink();
        }

        /// <summary>
        /// Update the email server reference
        /// </summary>
        /// <param name="nUserId">User id to update</param>
        /// <param name="nEmailServerId">New email server reference</param>
        public void UpdateEmailServerId(int nUserId, int nEmailServerId)
        {
            // Writes the user's EmailServerId and refreshes the caches so GetEmailServerId sees
            // the new value.
            string strQuery = "UPDATE users SET EmailServerId = ?EmailServerId WHERE userid = ?userid;";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?EmailServerId", nEmailServerId},
                {"?userid" , nUserId}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public int GetEmailServerId(int nUserId)
        {
            // Reads EmailServerId from the full user row; an unknown user gives 0.
            DataRow drRow = GetById(nUserId);
            if (drRow != null)
            {
                return Convert.ToInt32(drRow["EmailServerId"]);
            }

            return 0;
        }

        public void CopyToAllGroupPractices(string strUserName, string strPassword, Dictionary<string, string> dbClusters = null)
        {
            // The logged practice name and every value copied below are read from the starting
            // practice before the loop. After ChangeTo, Client and these lookups would refer to
            // another database.
            string strLoggedMembershipUserName = Client.LoggedPracticeMembershipUserName;
            var userId = Client.Users.GetIdByUsername(strUserName);
            DataRow user = Client.Users.GetById(userId);
            string firstName = Convert.ToString(user["FirstName"]);
            string lastName = Convert.ToString(user["LastName"]);
            string userTitle = Convert.ToString(user["UserTitle"]);
            int cultureId = Convert.ToInt32(user["CultureId"]);
            bool disabled = Convert.ToBoolean(user["Disabled"]);
            int defaultWorkflowView = Convert.ToInt32(user["DefaultWorkflowView"]);
            int defaultPatientView = Convert.ToInt32(user["DefaultPatientView"]);
            int defaultDocumentTab = Convert.ToInt32(user["DefaultDocumentTab"]);
            int pathwayScheduleView = Convert.ToInt32(user["PathwayScheduleView"]);
            string userLanguage = Convert.ToString(user["UserLanguage"]);
            int autoTimeout = Convert.ToInt32(user["AutoTimeout"]);
            bool communicationAdmin = Convert.ToBoolean(user["communicationAdmin"]);

            // Rights, role rows and role rights are also captured up front. Roles need both their
            // names and descriptions, and userRights is later filtered by role name.
            var rigths = Client.AccessRights.GetByUserId(userId);
            var roles = Client.UserRoles.GetRolesByUserId(userId);
            var roleNames = roles.Rows.Cast<DataRow>().Select(row => row["rolename"].ToString()).ToArray();
            var userRights = Client.AccessRights.GetRolesAccessRightsByUserId(userId);

            
            // One identity user manager is reused for every target practice.
            var sqlDatabaseManager = new MySqlUserManager(new UserStore<MySqlIdentityUser>(new MySqlIdentityDbContext()));
            DataTable dtGroupPractices = Client.Practices.GetByGroupId();
            // Each other practice in the group gets the same user. When dbClusters is null, every
            // practice is skipped and nothing is copied.
            foreach (DataRow drPractice in dtGroupPractices.Rows)
            {
                string strPracticeMembershipUserName = Convert.ToString(drPractice["MembershipUserName"]);
                if (strPracticeMembershipUserName == strLoggedMembershipUserName)
                    continue;

                if (dbClusters == null)
                    continue;

                string strPracticeConnectionStringParam = Convert.ToString(drPractice["ConnectionStringParam"]);
                string strROPracticeConnectionStringParam = Convert.ToString(drPractice["ReadOnlyConnectionStringParam"]);
                // Connection strings are looked up by the names stored in the practice row; a
                // missing key throws KeyNotFoundException from the Dictionary indexer.
                string strPracticeConnectionString = dbClusters[strPracticeConnectionStringParam];
                string strROPracticeConnectionString = dbClusters[strROPracticeConnectionStringParam];

                // Change the the connection to this practice
                Client.ChangeTo(strPracticeConnectionString, strROPracticeConnectionString, strPracticeMembershipUserName, "admin");

                // The user is found by name in the target practice, because its id there may
                // differ from the id in the starting practice.
                int newUserId = Client.Users.GetIdByUsername(strUserName);

                // An existing user gets the copied profile fields. Otherwise Insert creates the
                // row with an empty password and email, and the same profile fields are written
                // right after.
                if (newUserId != 0)
                {
                    UpdateUserTabFromCopy(newUserId, strUserName, firstName, lastName,
                        userTitle, cultureId, disabled, defaultWorkflowView, defaultPatientView,
                        defaultDocumentTab, pathwayScheduleView, userLanguage, autoTimeout, communicationAdmin);
                }
                else
                {
                    newUserId = Insert(strUserName, "", "", firstName, lastName);
                    UpdateUserTabFromCopy(newUserId, strUserName, firstName, lastName,
                        userTitle, cultureId, disabled, defaultWorkflowView, defaultPatientView,
                        defaultDocumentTab, pathwayScheduleView, userLanguage, autoTimeout, communicationAdmin);
                }

                //  Update the practice identity user of the current user
                sqlDatabaseManager.AddOrEditIdentityUser(strPracticeMembershipUserName, strUserName, strUserName, strPassword, null);

                // The row is read again so the hascognito flag of the target practice decides
                // between updating and creating the remote account.
                var userPractice = Client.Users.GetByUsername2(strUserName);
                if (userPractice != null)
                {
                    if (userPractice.Table.Columns.Contains("hascognito"))
                    {
                        bool bHasCognito = Convert.ToBoolean(userPractice["hascognito"]);
                        
                        var cInterface = new CognitoInterface();
                        if (bHasCognito)
                        {
                            cInterface.UpdateUser(strPracticeMembershipUserName, strUserName, strPassword, new List<string> { "jaltalio" }, true);
                        }
                        else
                        {
                            // After creating the remote account, the flag is set on the target
                            // practice's user id, so a later copy takes the update branch.
                            cInterface.CreateUser(strPracticeMembershipUserName, strUserName, strPassword, new List<string> { "jaltalio" }, true);
                            UpdateHasCognito(newUserId, true);
                        }
                    }
                }
                // The password is written last among the user fields, after the identity and
                // remote accounts are set.
                UpdatePassword(newUserId, strPassword);

                // All of the user's right values are reset before the source rights are applied,
                // so rights the user lacks in the starting practice do not survive in the target.
                Client.AccessRights.UpdateAllRightValuesByObjectId(0, newUserId, 0);
                Client.AccessRights.updateArray(0, newUserId, rigths, 1);

                if (roleNames.Length > 0)
                {
                    // Only role names missing in the target are created; existing roles keep their
                    // own rights and are only assigned below.
                    string[] existing = Client.Roles.GetRolesByNames(roleNames);
                    foreach (DataRow row in roles.Rows)
                    {
                        string role = Convert.ToString(row["rolename"]);
                        if (!existing.Contains(role))
                        {
                            string roleDescription = Convert.ToString(row["description"]);
                            int roleId = Client.Roles.Insert(role, roleDescription);
                            
                            string[] roleRights = null;
                            // Single quotes in the role name are doubled, so the DataTable.Select
                            // filter string stays valid for names such as O'Neil.
                            var result = userRights.Select("RoleName='" + role.Replace("'", "''") + "'");
                            if (result != null)
                            {
                                // The rights are read straight from the matched rows, so a new
                                // role whose source rights list is empty gets an empty list.
                                roleRights = result.Select(row1 => row1["rightname"].ToString()).ToArray();
                            }
                            // A new role's rights are reset and then set from the source role's
                            // rights, the same two steps used for the user.
                            Client.AccessRights.UpdateAllRightValuesByObjectId(1, roleId, 0);
                            Client.AccessRights.updateArray(1, roleId, roleRights, 1);
                        }
                    }
                    // Assigns the captured role names to the user in the target practice, after
                    // any missing roles were created above.
                    Client.UserRoles.updateArray(newUserId, roleNames);
                }

            }
        }

        private void UpdateUserTabFromCopy(int nUserId, string strUserName, string strFirstName, string strLastName, 
            string strUserTitle, int nCultureId, bool bDisabled, int nDefaultWorkflowView, int nDefaultPatientView, int nDefaultDocumentTab,
            int nPathwayScheduleView, string strLanguageCode, int nAutoTimeout, bool bCommunicationAdmin)
        {
            // Writes only the profile fields that CopyToAllGroupPractices carries between
            // practices; email, mail settings and limit flags in the target are not touched.
            string strQuery = @"UPDATE Users SET UserName=?username, FirstName=?firstname, LastName=?lastname, UserTitle=?usertitle, CultureId = ?CultureId, Disabled=?disabled,
                          DefaultWorkflowView=?defaultworkflowview, DefaultPatientView=?defaultpatientview, DefaultDocumentTab = ?DefaultDocumentTab, PathwayScheduleView=?pathwayscheduleview, UserLanguage=?userlanguage, AutoTimeout=?autotimeout, communicationAdmin=?communicationAdmin 
                          WHERE UserId=?id";

            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", nUserId},
                {"?username", strUserName},
                {"?firstname", strFirstName},
                {"?lastname", strLastName},
                {"?usertitle", strUserTitle},
                {"?CultureId", nCultureId},
                {"?disabled", bDisabled},
                {"?defaultworkflowview", nDefaultWorkflowView},
                {"?defaultpatientview", nDefaultPatientView},
                {"?DefaultDocumentTab", nDefaultDocumentTab},
                {"?pathwayscheduleview", nPathwayScheduleView},
                {"?userlanguage", strLanguageCode},
                {"?autotimeout", nAutoTimeout},
                {"?communicationAdmin", bCommunicationAdmin}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void UpdateHasCognito(int nUserId, bool bHasCognito)
        {
            // Sets the hascognito flag for one user in the database Client is connected to at the
            // time of the call.
            string strQuery = "UPDATE Users SET hascognito=?HasCognito WHERE UserId=?id";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?id", nUserId},
                {"?HasCognito", bHasCognito}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void ResetHasCognitoFlag()
        {
            // Clears the flag for every user, because the statement has no WHERE clause.
            string strQuery = "UPDATE Users SET hascognito = 0";
            Client.Execute(strQuery, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void ResetHasEmailSendingFlag()
        {
            // Clears HasEmailSending for every user, so SetupEmailSending runs its full setup
            // again for each user on their next call.
            string strQuery = "UPDATE Users SET hasemailsending = 0";
            Client.Execute(strQuery, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void ResetHasUserRegistration()
        {
            // Clears HasUserRegistration for all users.
            string strQuery = "UPDATE Users SET HasUserRegistration = 0";
            Client.Execute(strQuery, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void UpdateCognito(string strUserName, string strPassword)
        {
            // Updates the remote account for the logged practice; nothing in the database is
            // changed.
            var cInterface = new CognitoInterface();
            cInterface.UpdateUser(Client.LoggedPracticeMembershipUserName, strUserName, strPassword, new List<string> { "jaltalio" }, true);
        }

        public void cleanDismissedAnnouncement()
        {
            // Sets the dismissed flag back to 0 for every user, so DismissLoginAnnouncementScreen
            // has to be called again per user.
            string strQuery = "UPDATE Users SET LoginAnnouncementScreenDismissed=0";
            Client.Execute(strQuery, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void SetupEmailSending()
        {
            // Runs for the logged user only. It does nothing when the user row is missing or
            // HasEmailSending is already set.
            int userId = Client.LoggedUserId;
            DataRow drUser = GetHasEmailSending(userId);
            if (drUser != null)
            {
                string strUserName = Convert.ToString(drUser["UserName"]);
                bool bHasEmailSending = Convert.ToBoolean(drUser["HasEmailSending"]);

                if (!bHasEmailSending)
                {
                    // The user needs the base design-studio right; without it the method returns
                    // before any remote account is created.
                    List<string> strAccessRights = Client.AccessRights.GetByUserId(userId, "Back Office - Design Studio");

                    if (strAccessRights.Contains("Back Office - Design Studio") == false)
                        return;

                    // The account is created for the practice, then the user is attached, then the
                    // Add, Edit and Delete template rights are granted one by one, each only if
                    // the user holds the matching local right.
                    int nAccountId = Client.EmailSendingInterface.PostAccount(Client.LoggedPracticeMembershipUserName);

                    Client.EmailSendingInterface.PutAccountUser(nAccountId, Client.LoggedPracticeMembershipUserName, strUserName, false);

                    if (strAccessRights.Contains("Back Office - Design Studio - Email Template Builder - Add"))
                        Client.EmailSendingInterface.PutAccountUserRight(nAccountId, "Add", Client.LoggedPracticeMembershipUserName, strUserName, false);
                    if (strAccessRights.Contains("Back Office - Design Studio - Email Template Builder - Edit"))
                        Client.EmailSendingInterface.PutAccountUserRight(nAccountId, "Edit", Client.LoggedPracticeMembershipUserName, strUserName, false);
                    if (strAccessRights.Contains("Back Office - Design Studio - Email Template Builder - Delete"))
                        Client.EmailSendingInterface.PutAccountUserRight(nAccountId, "Delete", Client.LoggedPracticeMembershipUserName, strUserName, false);

                    // The SMTP values come from the practice's global settings; SMTPEnableSsl is
                    // passed on as an int.
                    DataRow drGlobalSettings = Client.GlobalSettings.GetById();
                    string smtpServer = Convert.ToString(drGlobalSettings["SMTPServer"]);
                    int smtpPort = Convert.ToInt32(drGlobalSettings["SMTPPort"]);
                    int enableSSL = Convert.ToInt32(drGlobalSettings["SMTPEnableSsl"]);
                    string smtpUsername = Convert.ToString(drGlobalSettings["SMTPUserName"]);
                    string smtpPassword = Convert.ToString(drGlobalSettings["SMTPPassword"]);

                    // get email server information
                    int serverType = (int)EmailServerType.SMTP;
                    string strRefreshToken = "";
                    string strCredentials = "";

                    // User id 0 reads the practice-wide email server. When there is none, the type
                    // stays SMTP and both token strings stay empty.
                    DataRow drEmailServers = Client.EmailServers.GetByUserId(0);
                    if (drEmailServers != null)
                    {
                        serverType = Convert.ToInt32(drEmailServers["EmailServerType"]);

                        // The stored JsonToken goes to the refresh-token argument for the Gmail
                        // type and to the credentials argument for the Microsoft type. Other types
                        // leave both empty.
                        if (serverType == (int)EmailServerType.Gmail)
                        {
                            strRefreshToken = drEmailServers["JsonToken"].ToString();
                        }
                        else if (serverType == (int)EmailServerType.Microsoft)
                        {
                            strCredentials = drEmailServers["JsonToken"].ToString();
                        }
                    }
                    Client.EmailSendingInterface.PutAccountEmailSettings(nAccountId, smtpServer, smtpPort, enableSSL, smtpUsername, smtpPassword, serverType, strRefreshToken, strCredentials);

                    // The flag is set only after every remote call succeeds. If any call throws,
                    // HasEmailSending stays false and the next call tries the whole setup again.
                    UpdateHasEmailSending(userId, true);
                }
            }
        }

        private DataRow GetHasEmailSending(int nUserId)
        {
            // Returns only the two columns SetupEmailSending needs for its check.
            string strQuery = "SELECT UserName, HasEmailSending FROM Users WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", nUserId}
            };
            return Client.GetDataRow(strQuery, dParams);
        }

        public void UpdateHasEmailSending(int nUserId, bool bHasEmailSending)
        {
            // Sets HasEmailSending for one user and refreshes the caches; GetUsernames reads this
            // flag.
            string strQuery = "UPDATE Users SET HasEmailSending = ?HasEmailSending WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", nUserId},
                {"?HasEmailSending", bHasEmailSending}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void UpdateHasUserRegistration(string membershipUserName, int userId, bool value)
        {
            // Sets HasUserRegistration by user id in the current database; GetByUsername returns
            // this column.
            string strQuery = "UPDATE Users SET HasUserRegistration = ?HasUserRegistration WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", userId},
                {"?HasUserRegistration", value}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        public void UpdatePhoneNumber(string membershipUserName, int userId, string phoneNumber)
        {
            // Writes the phone number by user id; GetNonDisabled returns this column.
            string strQuery = "UPDATE Users SET PhoneNumber = ?PhoneNumber WHERE UserId = ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserId", userId},
                {"?PhoneNumber", phoneNumber}
            };
            Client.Execute(strQuery, dParams, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }

        /// <summary>
        /// Checks if a user exists using the id.
        /// </summary>
        /// <param name="nUserId">Id to check</param>
        /// <returns>True if exist, false if not</returns>
        public bool Exists(int nUserId)
        {
            // True when the full-row lookup returns any row for the id.
            if (GetById(nUserId) != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Checks if another user has the given email
        /// </summary>
        /// <param name="nUserId"></param>
        /// <param name="strEmail"></param>
        /// <returns></returns>
        public bool ExistsEmailUser(int nUserId, string strEmail)
        {
            // The query already excludes nUserId, so any row it returns belongs to a different
            // user with the same email. The id comparison below therefore holds for every returned
            // row.
            string strQuery = "SELECT UserId, Email FROM Users WHERE Email = ?Email AND UserId != ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?Email" , strEmail },
                { "?UserId", nUserId}
            };

            var drRow = Client.GetDataRow(strQuery, dParams);
            if (drRow != null)
            {
                if(nUserId != Convert.ToInt32(drRow["UserId"]))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if another user has the given user name
        /// </summary>
        /// <param name="nUserId"></param>
        /// <param name="strUserName"></param>
        /// <returns></returns>
        public bool ExistsUserName(int nUserId, string strUserName)
        {
            // Same pattern as ExistsEmailUser, applied to the user name instead of the email.
            string strQuery = "SELECT UserId, UserName FROM Users WHERE UserName = ?UserName AND UserId != ?UserId";
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            {
                {"?UserName" , strUserName },
                { "?UserId", nUserId}
            };

            var drRow = Client.GetDataRow(strQuery, dParams);
            if (drRow != null)
            {
                if (nUserId != Convert.ToInt32(drRow["UserId"]))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public List<int> GetAllIds()
        {
            // Returns every user id, disabled users included, with no sort order given.
            string strQuery = "SELECT UserId FROM Users";

            return Client.GetList<int>(strQuery);
        }
    }
}
