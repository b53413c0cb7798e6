/*
 * Tracks which practice and user a client database session belongs to, and builds the MySQL
 * connection strings that point the session at each practice's database. Identity is set by one of
 * the login methods. It is either copied from a ClaimsPrincipal or looked up through Practices and
 * Users with an optional password check. Each login first closes the current connection, drops the
 * cached logger, sets TimeZone and ends with InitConnectionsIfOpen. ChangeTo swaps the practice
 * connection strings and moves the storage client before logging in again. Further helpers list,
 * probe and drop practice databases, and a closing block forwards each explicit IDataAccessClient
 * property to the same-named member of this class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Claims;
using System.ServiceModel;
using System.Web;

using Amazon.SimpleNotificationService;
using MySql.Data.MySqlClient;
using TimeZoneConverter;

using NLog;

using JaltaLio.Cryptography;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database.Common;
using JaltaLio.Log;
using JaltaLio.DataAccess.Database;
using JaltaLio.Storage;



namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Class for accessing to client databases
    /// </summary>
    public partial class DataAccessClient : DataAccessBaseClient, IDataAccessClient, IDisposable
    {
        /// <summary>
        /// Cached logger behind the logger property. Every login sets it to null, so the next use
        /// builds a new one tagged with the practice, user and version of that login.
        /// </summary>
        private NLog.Logger _logger;

        /// <summary>
        /// PasswordHashes
        /// </summary>
        public bool PasswordHashes { get; set; }

        /// <summary>
        /// Practice Connection string base. Simple.
        /// </summary>
        public string ConnectionStringBase { get; set; }

        /// <summary>
        /// Practice Read-Only Connection string base. Simple.
        /// </summary>
        public string ConnectionStringReadOnlyBase { get; set; }

        /// <summary>
        /// Practice Connection string base. Complete.
        /// </summary>
        public string ConnectionStringBaseMain { get; set; }

        /// <summary>
        /// Practice Read-Only Connection string base. Complete.
        /// </summary>
        public string ConnectionStringReadOnlyBaseMain { get; set; }

        /// <summary>
        /// Logged Practice Id
        /// </summary>
        public int LoggedPracticeId { get; private set; }

        /// <summary>
        /// Logged Practice Name
        /// </summary>
        public string LoggedPracticeName { get; private set; }

        /// <summary>
        /// Logged Practice Membership User Name
        /// </summary>
        public string LoggedPracticeMembershipUserName { get; private set; }

        /// <summary>
        /// Logged Practice Version
        /// </summary>
        public string LoggedPracticeVersion { get; private set; }

        /// <summary>
        /// Logged Practice Time Zone
        /// </summary>
        public string LoggedPracticeTimeZone { get; private set; }

        /// <summary>
        /// Logged Practice Cloud
        /// </summary>
        public bool LoggedPracticeCloud { get; private set; }


        /// <summary>
        /// Logged User Id
        /// </summary>
        public int LoggedUserId { get; private set; }

        /// <summary>
        /// Logged User Name
        /// </summary>
        public string LoggedUserName { get; private set; }

        /// <summary>
        /// Logged User Has User Registration
        /// </summary>
        public bool LoggedUserHasUserRegistration { get; private set; }

        /// <summary>
        /// Logged User Time Zone
        /// </summary>
        public string LoggedUserTimeZone { get; private set; }

        /// <summary>
        /// Logged user token
        /// </summary>
        public string LoggedToken { get; private set; }

        /// <summary>
        /// Login Id for logged user
        /// </summary>
        public int LoginId { get; private set; }

        /// <summary>
        /// Logged practice Group Id.
        /// </summary>
        public int LoggedGroupId { get; private set; }

        /// <summary>
        /// Logged Connection String Param
        /// </summary>
        public string LoggedConnectionStringParam { get; private set; }

        /// <summary>
        /// Logged Connection String ReadOnly Param
        /// </summary>
        public string LoggedConnectionStringReadOnlyParam { get; private set; }

        /// <summary>
        /// Login to the active practice
        /// </summary>
        /// <param name="claimsPrincipal">claimsPrincipal</param>
        /// <param name="token">login token</param>
        /// <param name="bCheckConcurrences">bCheckConcurrences</param>
        public void Login(ClaimsPrincipal claimsPrincipal, string token, bool bCheckConcurrences = true)
        {
            // Closes and disposes the current connection before any identity field is replaced.
            // InitConnectionsIfOpen at the end runs only after the new identity is fully assigned.
            CloseAndDisposeConnection();

            // Required claims are read as FindFirst(...).Value. A missing claim makes FindFirst
            // return null, and the .Value access then throws NullReferenceException; a non-numeric
            // value makes Convert.ToInt32 throw FormatException. This method has no catch, so
            // fields assigned before the failing claim keep their new values.
            LoginId = Convert.ToInt32(claimsPrincipal.FindFirst("LoginId").Value);

            // User and practice names, version and time zones are copied from the claims as they
            // are, with no lookup in the practices or users tables.
            LoggedUserName = claimsPrincipal.FindFirst("UserName").Value;
            LoggedPracticeId = Convert.ToInt32(claimsPrincipal.FindFirst("PracticeId").Value);
            LoggedPracticeName = claimsPrincipal.FindFirst("PracticeName").Value;
            LoggedPracticeMembershipUserName = claimsPrincipal.FindFirst("PracticeMembershipUserName").Value;
            LoggedPracticeVersion = claimsPrincipal.FindFirst("PracticeVersion").Value;
            LoggedPracticeTimeZone = claimsPrincipal.FindFirst("PracticeTimeZone").Value;
            // A claims-based login sets the practice as cloud in every case; no claim is read for
            // this flag.
            LoggedPracticeCloud = true;

            LoggedUserId = Convert.ToInt32(claimsPrincipal.FindFirst("UserId").Value);
            // UserHasUserRegistration is optional. When the claim is absent, the property is not
            // assigned and keeps whatever value it held before.
            if (claimsPrincipal.FindFirst("UserHasUserRegistration") != null)
            {
                LoggedUserHasUserRegistration = Convert.ToBoolean(claimsPrincipal.FindFirst("UserHasUserRegistration").Value);
            }
            LoggedUserTimeZone = claimsPrincipal.FindFirst("UserTimeZone").Value;
            // The token is stored exactly as passed; it is not compared with any claim here.
            LoggedToken = token;
            // GroupId is optional and falls back to 0 when the claim is absent. FindFirst is
            // called twice, once to test for the claim and once to read it.
            LoggedGroupId = claimsPrincipal.FindFirst("GroupId") != null ? Convert.ToInt32(claimsPrincipal.FindFirst("GroupId").Value) : 0;

            // Dropping the cached logger makes the logger property rebuild it on next access with
            // the names just read from the claims.
            _logger = null;

            // Reads the last clock synchronization offset from JaltaLioClock. ClockOffsetEnabled
            // is true only for a non-zero offset: an offset of 00:00:02 enables it, and
            // TimeSpan.Zero disables it.
            ClockOffset = JaltaLioClock.GetLastSyncOffset();
            ClockOffsetEnabled = ClockOffset != TimeSpan.Zero;

            // This path uses the user's time zone claim. The practice-name logins instead set
            // TimeZone from the practice's time zone.
            TimeZone = LoggedUserTimeZone;

            // Runs last, after every identity field and TimeZone have been assigned.
            InitConnectionsIfOpen();
        }

        /// <summary>
        /// Login to the active practice without password
        /// </summary>
        /// <param name="practice"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool Login(string practice, string user)
        {
            // A null password makes Login skip the hash check, so this overload signs in by
            // practice and user name alone. The user must still exist and must not be disabled.
            return Login(practice, user, null);
        }


        /// <summary>
        /// Login to the active practice
        /// </summary>
        /// <param name="practice"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool Login(string practice, string user, string password)
        {
            // The return value stays false when no user name is given. Otherwise it is decided by
            // the hascognito rule further down.
            bool tryCognito = false;
            try
            {
                // The connection is closed before the practice lookup, matching the order used by
                // the claims login.
                CloseAndDisposeConnection();

                // The practice is matched by its membership user name, and a null row becomes
                // DataAccessLoginException("Practice not found"). That exception, like any other
                // non-MySQL exception thrown inside this try, lands in the bare catch below, which
                // clears the identity and rethrows it unchanged.
                DataRow practiceDR = Practices.GetByMembershipUserName(practice);
                if (practiceDR == null)
                {
                    throw new DataAccessLoginException("Practice not found");
                }
                // Each field is converted from the practice row. A missing column or an
                // incompatible value throws, and the catch blocks then reset everything assigned
                // so far.
                LoggedPracticeId = Convert.ToInt32(practiceDR["PracticeId"]);
                LoggedPracticeName = Convert.ToString(practiceDR["Name"]);
                LoggedPracticeMembershipUserName = Convert.ToString(practiceDR["MembershipUserName"]);
                // The version is looked up by program name, not read from the practice row.
                LoggedPracticeVersion = Practices.GetVersionByProgram("JaltaLio");
                LoggedPracticeTimeZone = Convert.ToString(practiceDR["TimeZone"]);
                LoggedPracticeCloud = Convert.ToBoolean(practiceDR["Cloud"]);
                LoggedGroupId = Convert.ToInt32(practiceDR["GroupId"]);
                // Both connection string parameters are recorded from the practice row; this
                // method does not use them further.
                LoggedConnectionStringParam = Convert.ToString(practiceDR["ConnectionStringParam"]);
                LoggedConnectionStringReadOnlyParam = Convert.ToString(practiceDR["ReadOnlyConnectionStringParam"]);

                // With no user name, the session is practice-only: user id 0, no name, no
                // registration, and no query on the users table.
                if (user == null)
                {
                    LoggedUserId = 0;
                    LoggedUserName = null;
                    LoggedUserHasUserRegistration = false;
                    LoggedUserTimeZone = null;
                }
                else
                {
                    // Users.GetByUsername returning null ends the login with "User not found".
                    DataRow userDR = Users.GetByUsername(user);
                    if (userDR == null)
                    {
                        throw new DataAccessLoginException("User not found");
                    }
                    LoggedUserId = Convert.ToInt32(userDR["UserId"]);
                    LoggedUserName = Convert.ToString(userDR["UserName"]);
                    LoggedUserHasUserRegistration = Convert.ToBoolean(userDR["HasUserRegistration"]);
                    // Password logins never load a user time zone; only the claims login fills it.
                    LoggedUserTimeZone = null;
                    // The disabled check runs after the user fields are assigned. Its exception
                    // reaches the bare catch, which resets those fields to their empty values.
                    if (Convert.ToBoolean(userDR["Disabled"]))
                    {
                        throw new DataAccessLoginException("User disabled");
                    }
                    // A null password means no check at all. A non-null password is validated
                    // against the row's stored hash with PasswordHash.ValidatePassword.
                    if (password != null)
                    {
                        string passwordHash = Convert.ToString(userDR["PasswordHash"]);
                        if (!PasswordHash.ValidatePassword(password, passwordHash))
                        {
                            throw new DataAccessLoginException("Incorrect password");
                        }
                    }

                    // If the user query returns a hascognito column, its value becomes the result;
                    // if the column is absent, the result is true. For example, a row with
                    // hascognito = 0 gives false, and a row from a result without that column
                    // gives true.
                    if (userDR.Table.Columns.Contains("hascognito"))
                        tryCognito = Convert.ToBoolean(userDR["hascognito"]);
                    else
                        tryCognito = true;

                }

                _logger = null;

                // The practice time zone is used here because LoggedUserTimeZone was just set to
                // null.
                TimeZone = LoggedPracticeTimeZone;

                InitConnectionsIfOpen();

                // The flag is returned only after InitConnectionsIfOpen succeeds; any exception
                // before this point skips the return.
                return tryCognito;
            }
            catch (MySqlException mySqlEx)
            {
                // Clears the identity so a failed login does not leave an earlier practice or user
                // in place. LoggedToken, LoginId and the two connection string parameters are not
                // part of this reset.
                LoggedPracticeId = 0;
                LoggedPracticeName = null;
                LoggedPracticeMembershipUserName = null;
                LoggedPracticeVersion = null;
                LoggedPracticeTimeZone = null;
                LoggedPracticeCloud = false;
                LoggedUserId = 0;
                LoggedUserName = null;
                LoggedUserHasUserRegistration = false;
                LoggedUserTimeZone = null;
                LoggedGroupId = 0;

                // An "Unknown database" error, detected by a substring of the MySQL message, is
                // reported as a missing practice. Any other MySQL error is rethrown with throw,
                // keeping its original stack.
                if (mySqlEx.Message.Contains("Unknown database"))
                {
                    throw (new DataAccessLoginException("Practice not found"));
                }
                else
                {
                    throw;
                }
            }
            catch
            {
                // Handles every non-MySQL failure, including the DataAccessLoginException
                // instances thrown above. It clears the same fields as the MySQL branch and
                // rethrows the exception unchanged.
                LoggedPracticeId = 0;
                LoggedPracticeName = null;
                LoggedPracticeMembershipUserName = null;
                LoggedPracticeVersion = null;
                LoggedPracticeTimeZone = null;
                LoggedPracticeCloud = false;
                LoggedUserId = 0;
                LoggedUserName = null;
                LoggedUserHasUserRegistration = false;
                LoggedUserTimeZone = null;
                LoggedGroupId = 0;

                throw;
            }
        }

        /// <summary>
        /// Looks up a practice row. When MySQL reports an unknown database, it closes the
        /// connection, points both connection strings at the "practices" database and retries the
        /// lookup once. A failure on that retry reaches the caller, and other MySQL errors are
        /// rethrown unchanged.
        /// </summary>
        private DataRow getSafePracticeByMembershipUserName(string practice)
        {
            try
            {
                return Practices.GetByMembershipUserName(practice);
            }
            catch (MySqlException mySqlEx)
            {
                if (mySqlEx.Message.Contains("Unknown database"))
                {
                    // Order matters here: the connection is closed first, then both strings are
                    // replaced, and only then is the lookup repeated.
                    CloseAndDisposeConnection();
                    ConnectionString = GetConnectionStringForPractices();
                    ConnectionStringReadOnly = GetConnectionStringReadOnlyForPractices();
                    return Practices.GetByMembershipUserName(practice);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Login to the active practice
        /// </summary>
        /// <param name="practice"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        public void Login2(string practice, string user, string password)
        {
            try
            {
                // Unlike Login, this method reads the practice through the retrying lookup and
                // returns nothing.
                CloseAndDisposeConnection();

                // Because of the retrying lookup, an unknown database while reading the practice
                // switches to the practices database instead of failing at once.
                DataRow practiceDR = getSafePracticeByMembershipUserName(practice);
                if (practiceDR == null)
                {
                    throw new DataAccessLoginException("Practice not found");
                }
                // The practice fields are filled exactly as in Login, including the version lookup
                // by program name.
                LoggedPracticeId = Convert.ToInt32(practiceDR["PracticeId"]);
                LoggedPracticeName = Convert.ToString(practiceDR["Name"]);
                LoggedPracticeMembershipUserName = Convert.ToString(practiceDR["MembershipUserName"]);
                LoggedPracticeVersion = Practices.GetVersionByProgram("JaltaLio");
                LoggedPracticeTimeZone = Convert.ToString(practiceDR["TimeZone"]);
                LoggedPracticeCloud = Convert.ToBoolean(practiceDR["Cloud"]);
                LoggedGroupId = Convert.ToInt32(practiceDR["GroupId"]);
                LoggedConnectionStringParam = Convert.ToString(practiceDR["ConnectionStringParam"]);
                LoggedConnectionStringReadOnlyParam = Convert.ToString(practiceDR["ReadOnlyConnectionStringParam"]);

                // The user is looked up only for cloud practices. When the row's Cloud is false,
                // or no user name is given, the user fields are cleared and the user and password
                // arguments are ignored. For example, with Cloud = false, any user name and
                // password logs in as user id 0.
                if (user == null || !LoggedPracticeCloud)
                {
                    LoggedUserId = 0;
                    LoggedUserName = null;
                    LoggedUserHasUserRegistration = false;
                    LoggedUserTimeZone = null;
                }
                else
                {
                    // For cloud practices, the user checks match Login in order: existence, then
                    // disabled, then password.
                    DataRow userDR = Users.GetByUsername(user);
                    if (userDR == null)
                    {
                        throw new DataAccessLoginException("User not found");
                    }
                    LoggedUserId = Convert.ToInt32(userDR["UserId"]);
                    LoggedUserName = Convert.ToString(userDR["UserName"]);
                    LoggedUserHasUserRegistration = Convert.ToBoolean(userDR["HasUserRegistration"]);
                    LoggedUserTimeZone = null;
                    if (Convert.ToBoolean(userDR["Disabled"]))
                    {
                        throw new DataAccessLoginException("User disabled");
                    }
                    if (password != null)
                    {
                        string passwordHash = Convert.ToString(userDR["PasswordHash"]);
                        // This is the same hash check as in Login, and it is skipped when the
                        // password is null.
                        if (!PasswordHash.ValidatePassword(password, passwordHash))
                        {
                            throw new DataAccessLoginException("Incorrect password");
                        }
                    }
                }

                _logger = null;

                // As in Login, the session takes the practice time zone.
                TimeZone = LoggedPracticeTimeZone;

                InitConnectionsIfOpen();

            }
            catch (MySqlException mySqlEx)
            {
                // Same reset and "Unknown database" translation as in Login. This branch is
                // reached when the retry inside getSafePracticeByMembershipUserName, or a later
                // query, fails with a MySQL error.
                LoggedPracticeId = 0;
                LoggedPracticeName = null;
                LoggedPracticeMembershipUserName = null;
                LoggedPracticeVersion = null;
                LoggedPracticeTimeZone = null;
                LoggedPracticeCloud = false;
                LoggedUserId = 0;
                LoggedUserName = null;
                LoggedUserHasUserRegistration = false;
                LoggedUserTimeZone = null;
                LoggedGroupId = 0;

                if (mySqlEx.Message.Contains("Unknown database"))
                {
                    throw (new DataAccessLoginException("Practice not found"));
                }
                else
                {
                    throw;
                }
            }
            catch
            {
                // Non-MySQL failures, including the login exceptions thrown above, clear the same
                // fields and are rethrown unchanged.
                LoggedPracticeId = 0;
                LoggedPracticeName = null;
                LoggedPracticeMembershipUserName = null;
                LoggedPracticeVersion = null;
                LoggedPracticeTimeZone = null;
                LoggedPracticeCloud = false;
                LoggedUserId = 0;
                LoggedUserName = null;
                LoggedUserHasUserRegistration = false;
                LoggedUserTimeZone = null;
                LoggedGroupId = 0;

                throw;
            }
        }

        /// <summary>
        /// Lazily built logger. It is created on the first access after construction or after any
        /// login (each login sets _logger to null), and it is reused until the next login.
        /// </summary>
        internal NLog.Logger logger
        {
            get
            {
                if (_logger == null)
                {
                    string loggerPracticeName = string.IsNullOrEmpty(LoggedPracticeName) ? "_GenericPractice" : LoggedPracticeName;
                    string loggerUserName = string.IsNullOrEmpty(LoggedUserName) ? "_GenericUser" : LoggedUserName;
                    string loggerProgramVersion = string.IsNullOrEmpty(LoggedPracticeVersion) ? "0.0.0.0" : LoggedPracticeVersion;
                    _logger = JaltaLio.Log.NLogger.GetLogger(loggerPracticeName, loggerUserName, loggerProgramVersion);
                }
                return _logger;
            }
        }

        /// <summary>
        /// Change to another active practice
        /// </summary>
        /// <param name="practice"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool ChangeTo(string practice, string user = "admin")
        {
            // Both connection strings are pointed at the target practice's database before Login
            // runs. StorageClient.ChangeTo is also called first, so storage already follows the
            // new practice even if Login then throws.
            ConnectionString = GetConnectionStringForPractice(practice);
            ConnectionStringReadOnly = GetConnectionStringReadOnlyForPractice(practice);

            StorageClient.ChangeTo(practice);
            // Logs in without a password, as "admin" unless another user is given, and passes on
            // Login's result from the hascognito rule.
            return Login(practice, user, null);
        }

        /// <summary>
        /// Change to another active practice
        /// </summary>
        /// <param name="strConnectionStringPractice"></param>
        /// <param name="strConnectionStringPracticeReadOnly"></param>
        /// <param name="practice"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool ChangeTo(string strConnectionStringPractice, string strConnectionStringPracticeReadOnly, string practice, string user = "admin")
        {
            // This overload first replaces both connection string templates, so the practice
            // strings built next, and any later GetConnectionString calls, come from the new
            // templates.
            ConnectionStringBase = strConnectionStringPractice;
            ConnectionStringReadOnlyBase = strConnectionStringPracticeReadOnly;

            ConnectionString = GetConnectionStringForPractice(practice);
            ConnectionStringReadOnly = GetConnectionStringReadOnlyForPractice(practice);

            // StorageClient must be set before ChangeTo is called, because it is used without a
            // null check.
            StorageClient.ChangeTo(practice);
            return Login(practice, user, null);
        }

        /// <summary>
        /// Get connection string for the practices database
        /// </summary>
        /// <returns></returns>
        public string GetConnectionStringForPractices()
        {
            // Replaces every "{practice}" in the template with "practices". A template without
            // that placeholder is returned unchanged, and a null template throws
            // NullReferenceException.
            return ConnectionStringBase.Replace("{practice}", "practices");
        }

        /// <summary>
        /// Get connection string for the specified practice
        /// </summary>
        /// <param name="practice"></param>
        /// <returns></returns>
        public string GetConnectionStringForPractice(string practice)
        {
            // The practice name is lowercased before substitution. For example, the template
            // "Database=pr_{practice}" with practice "Acme" gives "Database=pr_acme". A null
            // practice throws from ToLower.
            return ConnectionStringBase.Replace("{practice}", practice.ToLower());
        }

        /// <summary>
        /// Get database for the specified practice
        /// </summary>
        /// <param name="practice"></param>
        /// <returns></returns>
        public string GetDatabaseForPractice(string practice)
        {
            // Parses the substituted connection string and returns its Database setting. For
            // example, "Server=db;Database=pr_{practice}" with "Acme" yields "pr_acme".
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(GetConnectionStringForPractice(practice));
            return builder.Database;
        }

        /// <summary>
        /// Get read-only connection string for the practices database
        /// </summary>
        /// <returns></returns>
        public string GetConnectionStringReadOnlyForPractices()
        {
            // Read-only counterpart of GetConnectionStringForPractices, built from
            // ConnectionStringReadOnlyBase.
            return ConnectionStringReadOnlyBase.Replace("{practice}", "practices");
        }

        /// <summary>
        /// Get read-only connection string for the specified practice
        /// </summary>
        /// <param name="practice"></param>
        /// <returns></returns>
        public string GetConnectionStringReadOnlyForPractice(string practice)
        {
            // Read-only counterpart of GetConnectionStringForPractice, with the same lowercasing
            // of the practice name.
            return ConnectionStringReadOnlyBase.Replace("{practice}", practice.ToLower());
        }

        /// <summary>
        /// Get a list of database names
        /// </summary>
        /// <returns></returns>
        public List<string> GetDatabases()
        {
            string sql = "SHOW DATABASES";

            // MySQL's SHOW DATABASES lists only the databases the connected account has some
            // privilege on, so the result depends on the current ConnectionString.
            return GetList<string>(sql, null);
        }

        /// <summary>
        /// Checks if the given table exists in the specified database
        /// </summary>
        ///
        /// <param name="database">Name of the database to check</param>
        /// <param name="tablename">Name of the table to check</param>
        ///
        /// <returns>True if exists, false if not</returns>
        public bool ExistsTableInDatabase(string database, string tablename)
        {
            // The database name is spliced in as a quoted identifier because identifiers cannot be
            // bound as parameters; the table name is bound through ?tablename instead. The match
            // uses LIKE, so % and _ in the table name act as wildcards.
            string sql = "SHOW TABLES FROM " + QuoteIdentifier(database) + " like ?tablename";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?tablename", tablename }
            };

            // Any non-null first value counts as "the table exists".
            return GetValue<string>(sql, parameters) != null;
        }

        /// <summary>
        /// Check if the database for the specified practice exists in the server
        /// </summary>
        /// <param name="practice"></param>
        /// <returns></returns>
        public bool ExistsDatabaseForPractice(string practice)
        {
            // The database name is derived through the connection string template, not taken from
            // the practice name directly. This way the check follows any prefix or suffix the
            // template adds.
            string databasePractice = GetDatabaseForPractice(practice);

            // Matched with LIKE, so an _ in the derived name matches any single character.
            string sql = "SHOW DATABASES LIKE ?database";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?database", databasePractice }
            };

            return GetValue<string>(sql, parameters) != null;
        }

        /// <summary>
        /// Check if the database for the specified practice exists in the list of databases
        /// </summary>
        /// <param name="practice"></param>
        /// <param name="databases"></param>
        /// <returns></returns>
        public bool ExistsDatabaseForPractice(string practice, List<string> databases)
        {
            // Checks against a list fetched earlier, such as the result of GetDatabases, instead
            // of querying once per practice. List.Contains compares strings case-sensitively
            // against the derived, lowercased name.
            string databasePractice = GetDatabaseForPractice(practice);

            return databases.Contains(databasePractice);
        }

        /// <summary>
        /// Drop the database for the specified practice
        /// </summary>
        /// <param name="practice"></param>
        public void DropDatabase(string practice)
        {
            // The name comes from the template just as in the existence checks, so dropping and
            // checking target the same database.
            string databasePractice = GetDatabaseForPractice(practice);

            // IF EXISTS makes dropping a practice that has no database a no-op instead of an
            // error.
            string sql = "DROP DATABASE IF EXISTS " + QuoteIdentifier(databasePractice);

            Execute(sql, null, 30);
        }

        /// <summary>
        /// Wraps a name in backticks and doubles any backtick inside it. For example, a`b becomes
        /// `a``b` and is still read as one identifier.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
        }

        /// <summary>
        /// Amazon SNS Topic Resource Name
        /// </summary>
        public string AmazonSNSTopic { get; set; }

        /// <summary>
        /// Storage Client
        /// </summary>
        public IStorageClient StorageClient { get; set; }

        /// <summary>
        /// Storage deployment Client. Storage client is moved to practice directory in the server. Deployment client is not
        /// moved and allows to access to the same directory in the server even if the user is changed.
        /// </summary>
        public IStorageClient DeploymentStorageClient { get; set; }

        /// <summary>
        /// Cache Client
        /// </summary>
        public ICacheClient CacheClient { get; set; }

        /// <summary>
        /// Explicit IDataAccessClient members: each one simply evaluates the same-named member of
        /// this class, so code using the interface reaches the same accessor as code using the
        /// class.
        /// </summary>
        IClinicalAuditTrail IDataAccessClient.ClinicalAuditTrail { get { return ClinicalAuditTrail; } }
        IClinicalOtherProviders IDataAccessClient.ClinicalOtherProviders { get { return ClinicalOtherProviders; } }

        IReferringDoctors IDataAccessClient.ReferringDoctors { get { return ReferringDoctors; } }
        IPatientHandouts IDataAccessClient.PatientHandouts { get { return PatientHandouts; } }
        IPatientNotes IDataAccessClient.PatientNotes { get { return PatientNotes; } }
        IPatientCommunications IDataAccessClient.PatientCommunications { get { return PatientCommunications; } }
        IPatientProceduresOfInterest2 IDataAccessClient.PatientProceduresOfInterest2 { get { return PatientProceduresOfInterest2; } }
        IPatientSecureMessages IDataAccessClient.PatientSecureMessages { get { return PatientSecureMessages; } }
        IPatientPrintOuts IDataAccessClient.PatientPrintOuts { get { return PatientPrintOuts; } }
        ITasks IDataAccessClient.Tasks { get { return Tasks; } }



        /// <summary>
        /// Clinical history, vitals, providers and caching accessors use the same one-line
        /// forwarding.
        /// </summary>
        IClinicalFamilyHistory IDataAccessClient.ClinicalFamilyHistory { get { return ClinicalFamilyHistory; } }
        IClinicalHospitalizations IDataAccessClient.ClinicalHospitalizations { get { return ClinicalHospitalizations; } }
        IClinicalPastSurgeries IDataAccessClient.ClinicalPastSurgeries { get { return ClinicalPastSurgeries; } }
        IClinicalSocialHistory IDataAccessClient.ClinicalSocialHistory { get { return ClinicalSocialHistory; } }
        IClinicalVitalSigns IDataAccessClient.ClinicalVitalSigns { get { return ClinicalVitalSigns; } }
        IProviders IDataAccessClient.Providers { get { return Providers; } }
        IDataSetCaching IDataAccessClient.DataSetCaching { get { return DataSetCaching; } }
        IClinicalProblems IDataAccessClient.ClinicalProblems { get { return ClinicalProblems; } }
        IClinicalChiefComplaints IDataAccessClient.ClinicalChiefComplaints { get { return ClinicalChiefComplaints; } }
        IClinicalImplants IDataAccessClient.ClinicalImplants { get { return ClinicalImplants; } }
        IClinicalMassages IDataAccessClient.ClinicalMassages { get { return ClinicalMassages; } }
        IClinicalTEFillVolumeRecords IDataAccessClient.ClinicalTEFillVolumeRecords { get { return ClinicalTEFillVolumeRecords; } }
        IClinicalTissueExpanders IDataAccessClient.ClinicalTissueExpanders { get { return ClinicalTissueExpanders; } }

        /// <summary>
        /// Lookup-list and reference-data accessors follow the same pattern; each adds an interface
        /// name without any logic of its own.
        /// </summary>
        IAnesthesiologists IDataAccessClient.Anesthesiologists { get { return Anesthesiologists; } }
        IApptFlowStatuses IDataAccessClient.ApptFlowStatuses { get { return ApptFlowStatuses; } }
        IBestTimeToCall IDataAccessClient.BestTimeToCall { get { return BestTimeToCall; } }
        ICarriers IDataAccessClient.Carriers { get { return Carriers; } }
        ICities IDataAccessClient.Cities { get { return Cities; } }
        ICountries IDataAccessClient.Countries { get { return Countries; } }
        IDocumentStatuses IDataAccessClient.DocumentStatuses { get { return DocumentStatuses; } }
        IPatientPreCertifications IDataAccessClient.PatientPreCertifications { get { return PatientPreCertifications; } }
        IPatientFamily IDataAccessClient.PatientFamily { get { return PatientFamily; } }
        IPatientInsuranceBenefits IDataAccessClient.PatientInsuranceBenefits { get { return PatientInsuranceBenefits; } }
        IRecipients IDataAccessClient.Recipients { get { return Recipients; } }
        IReleaseHistory IDataAccessClient.ReleaseHistory { get { return ReleaseHistory; } }
        IReleaseDocuments IDataAccessClient.ReleaseDocuments { get { return ReleaseDocuments; } }
        IEnsAccounts IDataAccessClient.EnsAccounts { get { return EnsAccounts; } }
        IEthnics IDataAccessClient.Ethnics { get { return Ethnics; } }
        IListClaimAdjustmentReasons IDataAccessClient.ListClaimAdjustmentReasons { get { return ListClaimAdjustmentReasons; } }
        IListClaimFrequencies IDataAccessClient.ListClaimFrequencies { get { return ListClaimFrequencies; } }
        IListClaimNoteReferenceCodes IDataAccessClient.ListClaimNoteReferenceCodes { get { return ListClaimNoteReferenceCodes; } }
        IListCommunicationMethods IDataAccessClient.ListCommunicationMethods { get { return ListCommunicationMethods; } }
        IListDelayReasonCodes IDataAccessClient.ListDelayReasonCodes { get { return ListDelayReasonCodes; } }
        IListImmPublicityCode IDataAccessClient.ListImmPublicityCode { get { return ListImmPublicityCode; } }
        IClinicalCognitiveFunctioningStatus IDataAccessClient.ClinicalCognitiveFunctioningStatus { get { return ClinicalCognitiveFunctioningStatus; } }
        IClinicalCarePlans IDataAccessClient.ClinicalCarePlans { get { return ClinicalCarePlans; } }
        IClinicalCareTeam IDataAccessClient.ClinicalCareTeam { get { return ClinicalCareTeam; } }
        IClinicalInstructions IDataAccessClient.ClinicalInstructions { get { return ClinicalInstructions; } }
        IClinicalDiagTestsPending IDataAccessClient.ClinicalDiagTestsPending { get { return ClinicalDiagTestsPending; } }
        IClinicalFutureScheduledTests IDataAccessClient.ClinicalFutureScheduledTests { get { return ClinicalFutureScheduledTests; } }
        IClinicalReferralsOtherProviders IDataAccessClient.ClinicalReferralsOtherProviders { get { return ClinicalReferralsOtherProviders; } }
        IListImmRegistryStatus IDataAccessClient.ListImmRegistryStatus { get { return ListImmRegistryStatus; } }
        IListImmRoutes IDataAccessClient.ListImmRoutes { get { return ListImmRoutes; } }
        IListImmSites IDataAccessClient.ListImmSites { get { return ListImmSites; } }
        IListImmSubstanceRefusal IDataAccessClient.ListImmSubstanceRefusal { get { return ListImmSubstanceRefusal; } }
        IListImmVaccineFundingProgram IDataAccessClient.ListImmVaccineFundingProgram { get { return ListImmVaccineFundingProgram; } }
        IListInjuryTypes IDataAccessClient.ListInjuryTypes { get { return ListInjuryTypes; } }
        IListInsurancePlanClassifications IDataAccessClient.ListInsurancePlanClassifications { get { return ListInsurancePlanClassifications; } }
        IListInsuredAssignBenefits IDataAccessClient.ListInsuredAssignBenefits { get { return ListInsuredAssignBenefits; } }
        IListLabResultAbnormalFlags IDataAccessClient.ListLabResultAbnormalFlags { get { return ListLabResultAbnormalFlags; } }
        IListLabResultStatusCodes IDataAccessClient.ListLabResultStatusCodes { get { return ListLabResultStatusCodes; } }
        IClinicalFacials IDataAccessClient.ClinicalFacials { get { return ClinicalFacials; } }
        IClinicalMicroderms IDataAccessClient.ClinicalMicroderms { get { return ClinicalMicroderms; } }
        IClinicalPeels IDataAccessClient.ClinicalPeels { get { return ClinicalPeels; } }
        IClinicalWaxings IDataAccessClient.ClinicalWaxings { get { return ClinicalWaxings; } }
        IClinicalSurgeries IDataAccessClient.ClinicalSurgeries { get { return ClinicalSurgeries; } }
        IListLabUnitOfMeasure IDataAccessClient.ListLabUnitOfMeasure { get { return ListLabUnitOfMeasure; } }
        IListMedicareSecondaryIndicators IDataAccessClient.ListMedicareSecondaryIndicators { get { return ListMedicareSecondaryIndicators; } }
        IListPatientInsuranceType IDataAccessClient.ListPatientInsuranceType { get { return ListPatientInsuranceType; } }
        IListPatientInsuranceTypes IDataAccessClient.ListPatientInsuranceTypes { get { return ListPatientInsuranceTypes; } }
        IListPatientReleaseInformation IDataAccessClient.ListPatientReleaseInformation { get { return ListPatientReleaseInformation; } }
        IListPatientReleaseInformations IDataAccessClient.ListPatientReleaseInformations { get { return ListPatientReleaseInformations; } }
        IListPlaceOfServices IDataAccessClient.ListPlaceOfServices { get { return ListPlaceOfServices; } }
        IListProviderAcceptAssigns IDataAccessClient.ListProviderAcceptAssigns { get { return ListProviderAcceptAssigns; } }
        IListRelationships IDataAccessClient.ListRelationships { get { return ListRelationships; } }
        IListSpecimenCondition IDataAccessClient.ListSpecimenCondition { get { return ListSpecimenCondition; } }
        IListSpecimenRejectReasons IDataAccessClient.ListSpecimenRejectReasons { get { return ListSpecimenRejectReasons; } }
        IListSpecimenTypes IDataAccessClient.ListSpecimenTypes { get { return ListSpecimenTypes; } }
        IListVaccineInfoStatements IDataAccessClient.ListVaccineInfoStatements { get { return ListVaccineInfoStatements; } }
        IListVaccineManufacturers IDataAccessClient.ListVaccineManufacturers { get { return ListVaccineManufacturers; } }
        IMedicareSecondaryIndicator IDataAccessClient.MedicareSecondaryIndicator { get { return MedicareSecondaryIndicator; } }
        INurses IDataAccessClient.Nurses { get { return Nurses; } }
        /// <summary>
        /// JaltaLioClock is also the source of the clock offset read by the claims login.
        /// </summary>
        IJaltaLioClock IDataAccessClient.JaltaLioClock { get { return JaltaLioClock; } }
        IPatientSignatureSourceType IDataAccessClient.PatientSignatureSourceType { get { return PatientSignatureSourceType; } }
        IPatientTypes IDataAccessClient.PatientTypes { get { return PatientTypes; } }
        IClinicalInjectables IDataAccessClient.ClinicalInjectables { get { return ClinicalInjectables; } }
        IClinicalInjectableLots IDataAccessClient.ClinicalInjectableLots { get { return ClinicalInjectableLots; } }
        IClinicalInjectionSites IDataAccessClient.ClinicalInjectionSites { get { return ClinicalInjectionSites; } }
        IClinicalLaserTreatments IDataAccessClient.ClinicalLaserTreatments { get { return ClinicalLaserTreatments; } }
        IClinicalLaserTreatmentAreas IDataAccessClient.ClinicalLaserTreatmentAreas { get { return ClinicalLaserTreatmentAreas; } }
        IProviderCredentials IDataAccessClient.ProviderCredentials { get { return ProviderCredentials; } }
        IProviderRelationships IDataAccessClient.ProviderRelationships { get { return ProviderRelationships; } }
        IReasonApptCancel IDataAccessClient.ReasonApptCancel { get { return ReasonApptCancel; } }
        IReasonApptConfirms IDataAccessClient.ReasonApptConfirms { get { return ReasonApptConfirms; } }
        ISecondaryIDType IDataAccessClient.SecondaryIDType { get { return SecondaryIDType; } }
        IStates IDataAccessClient.States { get { return States; } }
        ISystemCodeType IDataAccessClient.SystemCodeType { get { return SystemCodeType; } }
        ITaskCategories IDataAccessClient.TaskCategories { get { return TaskCategories; } }
        IClinicalLipoMeasurements IDataAccessClient.ClinicalLipoMeasurements { get { return ClinicalLipoMeasurements; } }
        IClinicalProducts IDataAccessClient.ClinicalProducts { get { return ClinicalProducts; } }
        IClinicalProcedures IDataAccessClient.ClinicalProcedures { get { return ClinicalProcedures; } }
        IClinicalDiagnoses IDataAccessClient.ClinicalDiagnoses { get { return ClinicalDiagnoses; } }
        IClinicalAllergies IDataAccessClient.ClinicalAllergies { get { return ClinicalAllergies; } }
        IClinicalMedications IDataAccessClient.ClinicalMedications { get { return ClinicalMedications; } }
        IClinicalImmunizations IDataAccessClient.ClinicalImmunizations { get { return ClinicalImmunizations; } }
        IApptResources IDataAccessClient.ApptResources { get { return ApptResources; } }
        IEventType IDataAccessClient.EventType { get { return EventType; } }
        IOccupation IDataAccessClient.Occupation { get { return Occupation; } }
        IPharmacies IDataAccessClient.Pharmacies { get { return Pharmacies; } }
        IProcedureCategories IDataAccessClient.ProcedureCategories { get { return ProcedureCategories; } }
        IProcedures IDataAccessClient.Procedures { get { return Procedures; } }
        IRefSource IDataAccessClient.RefSource { get { return RefSource; } }
        IServiceFacilities IDataAccessClient.ServiceFacilities { get { return ServiceFacilities; } }
        ISystemList IDataAccessClient.SystemList { get { return SystemList; } }
        ITreatmentPlans IDataAccessClient.TreatmentPlans { get { return TreatmentPlans; } }
        IUserFacilities IDataAccessClient.UserFacilities { get { return UserFacilities; } }

        /// <summary>
        /// Billing, birthday email and allergy accessors are forwarded in the same way.
        /// </summary>
        IAdjOnHandReasons IDataAccessClient.AdjOnHandReasons { get { return AdjOnHandReasons; } }
        IBillingPriceMode IDataAccessClient.BillingPriceMode { get { return BillingPriceMode; } }
        IBirthdayEmails IDataAccessClient.BirthdayEmails { get { return BirthdayEmails; } }
        IBirthdayEmailsSent IDataAccessClient.BirthdayEmailsSent { get { return BirthdayEmailsSent; } }
        ICDSRulesAuditTrail IDataAccessClient.CDSRulesAuditTrail { get { return CDSRulesAuditTrail; } }
        IClaimBatch IDataAccessClient.ClaimBatch { get { return ClaimBatch; } }
        IClinicalDocumentAmendments IDataAccessClient.ClinicalDocumentAmendments { get { return ClinicalDocumentAmendments; } }
        IAllergyReactions IDataAccessClient.AllergyReactions { get { return AllergyReactions; } }
        IAllergySeverities IDataAccessClient.AllergySeverities { get { return AllergySeverities; } }
        IAllergyTypes IDataAccessClient.AllergyTypes { get { return AllergyTypes; } }
    }
}
