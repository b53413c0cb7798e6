/*
 * Serves team-management requests for users, their commission rules, providers and appointment
 * resources, using the database, caches and outside services reached through Client. Each public
 * method checks its input first and throws BadRequestException, then runs parameterized SQL. After
 * a write it refreshes the cached "Users", "Providers" or "ApptResources" data, and it pushes user
 * or provider changes to the authentication and booking services. The list methods share one
 * paging pattern: they rewrite the WHERE keyword to add filters, count the whole set, then fetch
 * one page. Commission writes all go through validateOldAndInsertCommission, which ends or splits
 * the rules current today before it adds the new one. Commission reads merge a rule query with
 * item queries and then page the grouped result.
 */
using JaltaLio.DataAccess.TeamManagement;
using JaltaLio.Log;
using JaltaLio.Storage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Web;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The class declares no fields of its own. Every query, cache refresh and service call goes
    /// through Client. The only state shared between calls is the commission type id cache, which
    /// lives in HttpRuntime.Cache.
    /// </summary>
    public class TeamManagement : DataAccessObject, ITeamManagement
    {
        #region GetUsers
        /// <summary>
        /// Returns one page of users, leaving out the login named 'Admin', together with totals for
        /// the whole filtered set. A null request field takes a default: page 1, page size 50,
        /// active users only, and no commission or exclusion filter.
        /// </summary>
        public GetUsersDto GetUsers(GetUsersInputDto request)
        {
            string filter = request.Filter ?? "";
            string filterEmail = request.FilterEmail ?? "";
            string filterUsername = request.FilterUsername ?? "";
            int page = request.Page ?? 1;
            int pageSize = request.PageSize ?? 50;
            bool includeInactive = request.IncludeInactive ?? false;
            bool includeActive = request.IncludeActive ?? true;
            bool includeCommission = request.IncludeCommission ?? false;
            int[] excludeId = request.ExcludeId;


            // Page 0 passes this check. Because of the Math.Max in the offset below, it returns
            // the same rows as page 1, while the response still reports Page 0.
            if (page < 0)
            {
                throw new BadRequestException("InvalidPage", "Page must be 0 or bigger");
            }
            // The page size must lie between 10 and 50, both ends included. A missing size becomes
            // 50 and so passes.
            if (pageSize < 10)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }
            if (pageSize > 50)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }
            // With both flags false no row could match. With both true, neither Disabled condition
            // below is added.
            if (!includeInactive && !includeActive)
            {
                throw new BadRequestException("IncludeActive", "'Include Active' should be true if 'Include Inactive' is false");
            }

            // The filter is split on single spaces and the empty pieces are dropped. For example,
            // "  jo   sm " becomes two words, "jo" and "sm". The number of words decides which
            // search shape is used below.
            string[] words = filter.Split(' ').Where(s => !String.IsNullOrEmpty(s)).ToArray();

            // The two sums split the total by the Disabled flag. SUM over zero rows gives NULL,
            // and IFNULL turns that into 0, so the Convert calls below never receive DBNull.
            string queryCount = @"
                SELECT COUNT(*) AS Total, IFNULL(SUM(IF(Disabled, 1, 0)), 0) AS Disabled, IFNULL(SUM(IF(Disabled, 0, 1)), 0) AS Enabled
                FROM users
                WHERE 0 = 0
                AND Username != 'Admin'";

            // Ordering by Disabled puts enabled users (0) ahead of disabled ones (1). Within each
            // group, users are sorted by last name and then first name, and ties go to the higher
            // UserId first.
            string queryRecords = @"
                SELECT UserId, UserName, FirstName, LastName, Disabled
                FROM users
                WHERE 0 = 0
                AND Username != 'Admin'
                ORDER BY Disabled, LastName, FirstName, UserId DESC
                LIMIT ?pageSize OFFSET ?pageStart
                ";

            // Each filter is added by rewriting the WHERE keyword into "WHERE <condition> AND".
            // Each new condition is therefore ANDed in front of the earlier ones, and the trailing
            // "0 = 0" keeps the clause valid. Both queries get the same rewrite, so the totals
            // describe exactly the set being paged. A single word is matched as a substring of any
            // of five columns.
            if (words.Length == 1)
            {
                queryRecords = queryRecords.Replace("WHERE", "WHERE (LastName LIKE ?word1 OR FirstName LIKE ?word1 OR Email LIKE ?word1 OR PhoneNumber LIKE ?word1 OR Username LIKE ?word1) AND");
                queryCount = queryCount.Replace("WHERE", "WHERE (LastName LIKE ?word1 OR FirstName LIKE ?word1 OR Email LIKE ?word1 OR PhoneNumber LIKE ?word1 OR Username LIKE ?word1) AND");
            }
            else if (words.Length == 2)
            {
                // Two words match a first name and a last name in either order. For "jo sm", a
                // user matches with FirstName like %jo% and LastName like %sm%, or with the names
                // the other way round.
                queryRecords = queryRecords.Replace("WHERE", "WHERE ((LastName LIKE ?word1 AND FirstName LIKE ?word2) OR (LastName LIKE ?word2 AND FirstName LIKE ?word1)) AND");
                queryCount = queryCount.Replace("WHERE", "WHERE ((LastName LIKE ?word1 AND FirstName LIKE ?word2) OR (LastName LIKE ?word2 AND FirstName LIKE ?word1)) AND");
            }
            else if (words.Length > 2)
            {
                throw new BadRequestException("TooManyParameters", "Too many wordSearch parameters");
            }

            // The email and username filters are exact matches, not LIKE. The null test always
            // passes, because the ?? operators above already replaced null with "".
            if (filterEmail != null && filterEmail.Length > 0)
            {
                queryRecords = queryRecords.Replace("WHERE", "WHERE Email = ?filterEmail AND");
                queryCount = queryCount.Replace("WHERE", "WHERE Email = ?filterEmail AND");
            }

            if (filterUsername != null && filterUsername.Length > 0)
            {
                queryRecords = queryRecords.Replace("WHERE", "WHERE Username = ?filterUsername AND");
                queryCount = queryCount.Replace("WHERE", "WHERE Username = ?filterUsername AND");
            }

            if (!includeInactive)
            {
                queryRecords = queryRecords.Replace("WHERE", "WHERE Disabled = 0 AND");
                queryCount = queryCount.Replace("WHERE", "WHERE Disabled = 0 AND");
            }

            if (!includeActive)
            {
                queryRecords = queryRecords.Replace("WHERE", "WHERE Disabled = 1 AND");
                queryCount = queryCount.Replace("WHERE", "WHERE Disabled = 1 AND");
            }

            // Keeps only users who have at least one commission rule that is version 1, not
            // deleted, and current on the database's own date (CURDATE).
            if (includeCommission)
            {
                queryRecords = queryRecords.Replace("WHERE", "WHERE UserId IN (SELECT DISTINCT UserCommissions.UserId FROM UserCommissions WHERE UserCommissions.Version = 1 AND UserCommissions.Deleted = 0 AND UserCommissions.DateStart <= CURDATE() AND UserCommissions.DateEnd >= CURDATE()) AND");
                queryCount = queryCount.Replace("WHERE", "WHERE UserId IN (SELECT DISTINCT UserCommissions.UserId FROM UserCommissions WHERE UserCommissions.Version = 1 AND UserCommissions.Deleted = 0 AND UserCommissions.DateStart <= CURDATE() AND UserCommissions.DateEnd >= CURDATE()) AND");
            }

            // The array is bound under a double-marked name inside the IN list. The condition is
            // added only when the array has at least one id.
            if (excludeId != null && excludeId.Length > 0)
            {
                queryRecords = queryRecords.Replace("WHERE", "WHERE UserId NOT IN (??excludeIds) AND");
                queryCount = queryCount.Replace("WHERE", "WHERE UserId NOT IN (??excludeIds) AND");
            }


            // The same dictionary is passed to both queries, including names a given query does
            // not use. With one word, FirstOrDefault and LastOrDefault pick the same element, so
            // word1 and word2 are both "%jo%". With no words, both are "%%". The offset is
            // pageSize × (page − 1), never below 0: page 3 with size 20 skips 40 rows.
            var parameters = new Dictionary<string, object>()
            {
                {"?word1", "%" + words.FirstOrDefault() + "%"},
                {"?word2", "%" + words.LastOrDefault() + "%"},
                {"?filterEmail", filterEmail},
                {"?filterUsername", filterUsername},
                {"?pageSize", pageSize},
                {"?pageStart", pageSize * Math.Max(page - 1, 0)},
                {"??excludeIds", excludeId }
            };

            // If no count row comes back, all three totals stay at 0 and the page still loads.
            DataRow dataRow = Client.GetDataRow(queryCount, parameters);
            int total = 0;
            int enabled = 0;
            int disabled = 0;
            if (dataRow != null)
            {
                total = Convert.ToInt32(dataRow["Total"]);
                enabled = Convert.ToInt32(dataRow["Enabled"]);
                disabled = Convert.ToInt32(dataRow["Disabled"]);
            }

            // TotalPages is an integer ceiling. For example, 101 users at size 50 give (101 + 49)
            // / 50 = 3 pages, and 0 users give 0 pages.
            var response = new GetUsersDto
            {
                Records = new List<GetUsersRecordDto>(),
                Page = page,
                PageSize = pageSize,
                TotalPages = (total + pageSize - 1) / pageSize,
                TotalRecordsActive = enabled,
                TotalRecordsInactive = disabled,
                TotalRecords = total,
            };

            // For each record on the page, the code makes one storage existence check and, when
            // the photo exists, one presign request.
            foreach (DataRow row in Client.GetDataTable(queryRecords, parameters).Rows)
            {
                var user = new GetUsersRecordDto()
                {
                    UserId = Convert.ToInt32(row["UserId"]),
                    UserName = Convert.ToString(row["UserName"]),
                    LastName = Convert.ToString(row["LastName"]),
                    FirstName = Convert.ToString(row["FirstName"]),
                    Active = !Convert.ToBoolean(row["Disabled"]),
                };
                // The photo key is built from the same membership-based pattern that GetUser uses,
                // so both calls resolve a user's photo to the same object.
                var key = getUserPhotoKey(user.UserId);
                user.PhotoUrl = getPresignedUrl(key);

                response.Records.Add(user);
            }

            return response;
        }
        #endregion GetUsers

        #region GetUser
        /// <summary>
        /// Most details come from the users row. The cell phone and last login come from the
        /// authentication service record, keyed "&lt;membership user name&gt;:&lt;user id&gt;";
        /// EditUser, CreateUser and the status methods write that same key. When the service has no
        /// record, CellPhone is "" and LastLogin is null.
        /// </summary>
        public GetUserDto GetUser(GetUserInputDto request)
        {
            // Zero and negative ids are rejected before any lookup. An unknown positive id is
            // rejected after the lookup returns null.
            if (request.UserId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            DataRow row = Client.Users.GetById(request.UserId);
            if (row == null)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", request.UserId));
            }
            string userName = $"{Client.LoggedPracticeMembershipUserName}:{request.UserId}";
            var user = Client.AuthenticationServiceInterface.GetLastLoginUser(userName);
            string cellPhone = user?.PhoneNumber ?? "";

            var response = new GetUserDto
            {
                UserId = Convert.ToInt32(row["UserId"]),
                UserName = Convert.ToString(row["UserName"]),
                LastName = Convert.ToString(row["LastName"]),
                FirstName = Convert.ToString(row["FirstName"]),
                Title = Convert.ToString(row["UserTitle"]),
                Email = Convert.ToString(row["Email"]),
                Active = !Convert.ToBoolean(row["Disabled"]),
                LastLogin = user?.PracticeUser?.LastLogin,
                Address = Convert.ToString(row["Address"]),
                City = Convert.ToString(row["City"]),
                State = Convert.ToString(row["State"]),
                Zip = Convert.ToString(row["Zip"]),
                Zip4 = Convert.ToString(row["Zip4"]),
                WorkPhone = Convert.ToString(row["WorkPhone"]),
                CellPhone = cellPhone,
                Fax = Convert.ToString(row["Fax"]),
                ProviderId = Convert.ToInt32(row["ProviderId"])
            };

            // The key comes from the UserId read back from the row, which equals the requested id.
            string key = getUserPhotoKey(response.UserId);
            response.PhotoUrl = getPresignedUrl(key);

            return response;
        }

        /// <summary>
        /// Returns a presigned URL for the user's stored photo, or "" when storage has no object at
        /// the path. Callers can therefore assign the result directly without checking for null.
        /// </summary>
        private string getPresignedUrl(string key)
        {
            string photoUrl = "";

            // The path is the key with a leading ">" character. The same Path value is used for
            // the existence check and for the presign request.
            var requestUrl = new GetPresignedUrlRequest()
            {
                Path = $">{key}",
            };
            // Checking existence first means no presign request is made for a user who has no
            // photo.
            if (Client.Storage.Exists(requestUrl.Path))
            {
                photoUrl = Client.DeploymentStorageClient.GetPresignedUrl(requestUrl).Url;
            }
            return photoUrl;
        }

        /// <summary>
        /// The key depends on the logged-in practice membership. The same user id under a different
        /// membership therefore maps to a different object.
        /// </summary>
        private string getUserPhotoKey(int userId)
        {
            var membershipUserName = Client.LoggedPracticeMembershipUserName.ToLower();
            // The membership name is lower-cased, so keys are the same whatever case the login
            // name has. Example: "Demo" and user 7 give jaltalio_demo/Users/Profile/7.
            string key = $"jaltalio_{membershipUserName}/Users/Profile/{userId}";
            return key;
        }
        #endregion GetUser

        #region EditUser
        /// <summary>
        /// Runs all checks before writing. It then makes three writes in this order: the users row
        /// (editUser), the provider link (UpdateUserProvider), and the authentication service
        /// record. The login name and disabled flag are taken from the stored row, not from the
        /// request, so this method never changes them.
        /// </summary>
        public EditUserDto EditUser(EditUserInputDto request)
        {
            if (request.UserId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            DataRow row = Client.Users.GetById(request.UserId);
            if (row == null)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", request.UserId));
            }
            // ProviderId 0 means "no provider" and passes. A positive id must name an existing
            // provider.
            if (request.ProviderId < 0)
            {
                throw new BadRequestException("InvalidId", string.Format("Provider Id must be equals or bigger than 0"));
            }
            // Providers.GetById returning null is read as "not found". That null test is the whole
            // existence check.
            if (request.ProviderId > 0 && Client.Providers.GetById(request.ProviderId) == null)
            {
                throw new BadRequestException("InvalidId", string.Format("Provider Id {0} does not exists", request.ProviderId));
            }

            // These lower-case column names still resolve: DataRow lookups fall back to a
            // case-insensitive match when no column has the exact case, so "disabled" finds a
            // column named Disabled.
            bool disabled = Convert.ToBoolean(row["disabled"]);
            string username = Convert.ToString(row["username"]);

            //Avoid a user that can't be login (username without spaces in between)
            if (username.Contains(" "))
            {
                throw new BadRequestException("InvalidUsername", "Username " + username + " has an empty space");
            }

            //Avoid a user that can't be login (email used can only be assigned to one user)
            if (Client.Users.ExistsEmailUser(request.UserId, request.Email))
            {
                throw new BadRequestException("InvalidEmail", "User Email " + request.Email + " is used by other user");
            }

            // The users row is written before the provider link. Both steps refresh their own
            // caches.
            editUser(request);

            UpdateUserProvider(request);
            // The request's CellPhone is sent as PhoneNumber, and editUser also stores it in
            // users.PhoneNumber. GetUser reads it back from the service record.
            var user = new AuthenticationServiceInterface.User()
            {
                UserId = Client.LoggedPracticeMembershipUserName + ":" + request.UserId.ToString(),
                LastName = request.LastName,
                FirstName = request.FirstName,
                PhoneNumber = request.CellPhone,
                LoginName = username,
                Password = "",
                MembershipUserName = Client.LoggedPracticeMembershipUserName,
                Disabled = disabled,
            };
            Client.AuthenticationServiceInterface.AddUser(user);

            return new EditUserDto()
            {
                UserId = request.UserId,
                FirstName = request.FirstName,
                LastName = request.LastName,
                Title = request.Title,
                Email = request.Email,
                Address = request.Address,
                City = request.City,
                State = request.State,
                Zip = request.Zip,
                Zip4 = request.Zip4,
                WorkPhone = request.WorkPhone,
                CellPhone = request.CellPhone,
                Fax = request.Fax,
                ProviderId = request.ProviderId
            };
        }

        /// <summary>
        /// Overwrites every editable users column from the request, including fields the request
        /// leaves null, and matches the row by userid. Only the users side of the provider link is
        /// set here; UpdateUserProvider sets the providers side.
        /// </summary>
        private void editUser(EditUserInputDto request)
        {
            string query =
                        @"UPDATE users 
                          SET 
                            FirstName = ?firstname, 
                            LastName = ?lastname, 
                            UserTitle = ?title, 
                            Email = ?email, 
                            Address = ?address, 
                            City =?city, 
                            State = ?state, 
                            Zip = ?zip, 
                            Zip4 = ?zip4, 
                            Workphone = ?workPhone, 
                            PhoneNumber = ?cellPhone, 
                            Fax = ?fax, 
                            ProviderId = ?providerid
                          WHERE userid = ?userid;";

            var parameters = new Dictionary<string, object>()
            {
                {"?userid", request.UserId},
                {"?firstname", request.FirstName},
                {"?lastname", request.LastName},
                {"?title", request.Title},
                {"?email", request.Email},
                {"?address", request.Address},
                {"?city", request.City},
                {"?state", request.State},
                {"?zip", request.Zip},
                {"?zip4", request.Zip4},
                {"?workPhone", request.WorkPhone},
                {"?cellPhone", request.CellPhone},
                {"?fax", request.Fax},
                {"?providerid", request.ProviderId}
            };
            Client.Execute(query, parameters);

            // Both the data-set cache and the cache client are refreshed for "Users". The ?.
            // operator skips the second refresh when CacheClient is null.
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }
        #endregion EditUser

        #region CreateUser
        /// <summary>
        /// Needs no UserId check, because the id comes from Users.Insert. Every check runs before
        /// the first write, so a rejected request writes nothing. A username containing a space is
        /// refused first, before the uniqueness checks.
        /// </summary>
        public CreateUserDto CreateUser(CreateUserInputDto request)
        {
            //Avoid a user that can't be login (username without spaces in between)
            if (request.UserName.Contains(" "))
            {
                throw new BadRequestException("InvalidUsername", "Username " + request.UserName + " has an empty space");
            }

            //Avoid a user that can't be login (username can only be assigned to one user)
            if (Client.Users.ExistsUserName(0, request.UserName))
            {
                throw new BadRequestException("InvalidEmail", "User Name " + request.UserName + " is used by other user");
            }



            //Avoid a user that can't be login (email used can only be assigned to one user)
            if (Client.Users.ExistsEmailUser(0, request.Email))
            {
                throw new BadRequestException("InvalidEmail", "User Email " + request.Email + " is used by other user");
            }


            // The new id returned by Users.Insert becomes part of the authentication key
            // "<membership>:<id>" below and is also returned to the caller.
            int userId = Client.Users.Insert(request.UserName, "", request.Email, request.FirstName, request.LastName);


            // The login is created enabled, with an empty phone. EditUser can later set the phone,
            // and that change reaches the same service record.
            var user = new AuthenticationServiceInterface.User()
            {
                UserId = Client.LoggedPracticeMembershipUserName + ":" + userId.ToString(),
                LastName = request.LastName,
                FirstName = request.FirstName,
                PhoneNumber = "",
                LoginName = request.UserName,
                Password = "",
                MembershipUserName = Client.LoggedPracticeMembershipUserName,
                Disabled = false
            };
            Client.AuthenticationServiceInterface.AddUser(user);


            return new CreateUserDto()
            {
                UserId = userId,
                UserName = request.UserName,
                FirstName = request.FirstName,
                LastName = request.LastName,
                Email = request.Email,
            };
        }
        #endregion CreateUser

        #region ActivateUser
        /// <summary>
        /// Sets the user's disabled flag to false. The Cognito call happens only when the row has
        /// the hascognito flag and the stored flag says disabled. The database is updated
        /// afterwards, and the authentication record is then rebuilt from the row read before the
        /// update, with Disabled set to false.
        /// </summary>
        public void ActivateUser(ActivateUserInputDto request)
        {
            if (request.UserId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            DataRow row = Client.Users.GetById(request.UserId);
            if (row == null)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", request.UserId));
            }

            bool hascognito = Convert.ToBoolean(row["hascognito"]);

            bool oldValue = Convert.ToBoolean(row["disabled"]);
            bool newValue = false;

            // newValue is fixed at false, so this test reduces to hascognito && oldValue. An
            // already-active user skips the Cognito call but still gets the database write and the
            // service push. EnableUser receives !newValue, which is true.
            if (hascognito && newValue == false && oldValue != newValue)
            {
                var cognito = new CognitoInterface();
                cognito.EnableUser(Client.LoggedPracticeMembershipUserName, Convert.ToString(row["UserName"]), !newValue);
            }

            UpdateStatusUser(request.UserId, newValue);

            var user = new AuthenticationServiceInterface.User()
            {
                UserId = Client.LoggedPracticeMembershipUserName + ":" + request.UserId.ToString(),
                LastName = Convert.ToString(row["LastName"]),
                FirstName = Convert.ToString(row["FirstName"]),
                PhoneNumber = Convert.ToString(row["PhoneNumber"]),
                LoginName = Convert.ToString(row["UserName"]),
                Password = "",
                MembershipUserName = Client.LoggedPracticeMembershipUserName,
                Disabled = newValue
            };
            Client.AuthenticationServiceInterface.AddUser(user);
        }
        #endregion ActivateUser

        #region InactivateUser
        /// <summary>
        /// Mirrors ActivateUser with newValue fixed at true. The Cognito call runs only for a
        /// flagged user who is currently enabled, and it passes false. The database write and the
        /// authentication push happen in every case.
        /// </summary>
        public void InactivateUser(InactivateUserInputDto request)
        {
            if (request.UserId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            DataRow row = Client.Users.GetById(request.UserId);
            if (row == null)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", request.UserId));
            }

            bool hascognito = Convert.ToBoolean(row["hascognito"]);

            bool oldValue = Convert.ToBoolean(row["disabled"]);
            bool newValue = true;

            // An already-inactive user skips the Cognito call. A flagged user who is still enabled
            // gets EnableUser(..., false).
            if (hascognito && oldValue != newValue)
            {
                var cognito = new CognitoInterface();
                cognito.EnableUser(Client.LoggedPracticeMembershipUserName, Convert.ToString(row["UserName"]), !newValue);
            }

            UpdateStatusUser(request.UserId, newValue);

            var user = new AuthenticationServiceInterface.User()
            {
                UserId = Client.LoggedPracticeMembershipUserName + ":" + request.UserId.ToString(),
                LastName = Convert.ToString(row["LastName"]),
                FirstName = Convert.ToString(row["FirstName"]),
                PhoneNumber = Convert.ToString(row["PhoneNumber"]),
                LoginName = Convert.ToString(row["UserName"]),
                Password = "",
                MembershipUserName = Client.LoggedPracticeMembershipUserName,
                Disabled = newValue
            };
            Client.AuthenticationServiceInterface.AddUser(user);
        }

        /// <summary>
        /// The status argument is the new value of the disabled column: true disables the user and
        /// false enables it. For example, UpdateStatusUser(7, true) disables user 7 and refreshes
        /// both "Users" caches.
        /// </summary>
        private void UpdateStatusUser(int userId, bool status)
        {
            string query = "UPDATE users SET disabled = ?status WHERE userid = ?userid;";
            var parameters = new Dictionary<string, object>
            {
                {"?userid", userId},
                {"?status", status}
            };
            Client.Execute(query, parameters);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");
        }
        #endregion

        /// <summary>
        /// Serves as the grouping key for commission rows. It is a struct, so GroupBy compares its
        /// four property values. Seller rows and provider rows for the same category and item
        /// therefore fall into one group.
        /// </summary>
        private struct CommissionItem
        {
            public int CategoryId { get; set; }
            public string CategoryName { get; set; }
            public int ItemId { get; set; }
            public string ItemName { get; set; }
        }

        #region Commission
        /// <summary>
        /// Checks the user id, then hands the whole request to insertCommission. The new commission
        /// id that insertCommission returns is not passed back to the caller.
        /// </summary>
        public void InsertCommission(InsertCommissionInputDto request)
        {
            int userId = request.UserId;

            if (userId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            if (!Client.Users.Exists(userId))
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", userId));
            }
            insertCommission(request);
        }

        /// <summary>
        /// A null Category means every category, and "GiftCards" maps to Gift_Cards. Any other
        /// unknown name is rejected. When DateStart is missing, the current server time is used;
        /// the queries keep only its date, so a past date returns the rules that were active on
        /// that day.
        /// </summary>
        public GetCommissionDto GetCommission(GetCommissionInputDto request)
        {
            int userId = request.UserId;
            string filter = request.Filter ?? "";
            bool includeEmpty = request.IncludeEmpty ?? false;
            int page = request.Page ?? 1;
            int pageSize = request.PageSize ?? 50;
            DateTime dateStart = request.DateStart ?? Client.JaltaLioClock.GetServerDateTime();

            if (userId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            if (page < 0)
            {
                throw new BadRequestException("InvalidPage", "Page must be 0 or bigger");
            }
            if (pageSize < 10)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }
            if (pageSize > 50)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }
            if (!Client.Users.Exists(userId))
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", userId));
            }

            CommissionCategory? category;
            switch (request.Category)
            {
                case "Services":
                    category = CommissionCategory.Services;
                    break;
                case "Products":
                    category = CommissionCategory.Products;
                    break;
                case "Memberships":
                    category = CommissionCategory.Memberships;
                    break;
                case "GiftCards":
                    category = CommissionCategory.Gift_Cards;
                    break;
                case null:
                    category = null;
                    break;
                default:
                    throw new BadRequestException("InvalidCategory", "Category " + request.Category + " is not valid");
            }
            return getCommission(userId, category, filter, includeEmpty, page, pageSize, dateStart);
        }

        /// <summary>
        /// Turns the request into column values. CostType "Net" maps From to 1 (item price);
        /// "Gross" or null maps it to 2 (invoice price). CommissionType picks the seller or
        /// provider type id. Flat sets Calc to 3 and Percentage sets Calc to 1.
        /// </summary>
        private int insertCommission(InsertCommissionInputDto request)
        {
            int userId = request.UserId;
            int[] invoiceTypes = null;
            CommissionCategory category;
            int calc = 0;
            const int commssionFromItemPrice = 1;
            const int commssionFromInvoicePrice = 2;
            int from;
            const int commssionByFlat = 3;
            const int commssionByPercentage = 1;

            double flat = 0d;
            double percentage = 0d;
            int commissionTypeId;

            IEnumerable<int> procedureIds = request.Procedures;
            IEnumerable<int> productIds = request.Products;

            category = getCategory(request.Category);
            invoiceTypes = getInvoiceTypes(category);

            switch (request.CostType)
            {
                case "Net":
                    from = commssionFromItemPrice;
                    break;
                case "Gross":
                    from = commssionFromInvoicePrice;
                    break;
                case null:
                    from = commssionFromInvoicePrice;
                    break;
                default:
                    throw new BadRequestException("InvalidCostType", "CostType " + request.CostType + " is not valid");
            }

            switch (request.CommissionType)
            {
                case "Seller":
                    commissionTypeId = getSellerCommissionTypeId();
                    break;
                case "Provider":
                    commissionTypeId = getProviderCommissionTypeId();
                    break;
                default:
                    throw new BadRequestException("InvalidCommissionType", "CommissionType " + request.CommissionType + " is not valid");
            }

            // When both amounts are given, Flat wins and Percentage is ignored. The unused amount
            // is stored as 0.
            if (request.Flat != null)
            {
                calc = commssionByFlat;
                flat = (double)request.Flat;
            }
            else if (request.Percentage != null)
            {
                calc = commssionByPercentage;
                percentage = (double)request.Percentage;
            }
            else
            {
                throw new BadRequestException("MissingFlatAndPercentage", "Missing Flat or Percentage");
            }

            // For Services, a missing or empty procedure list becomes every procedure, and
            // Products do the same with products. A list filled this way overlaps any existing
            // rule of the same type in that category, so validateOldAndInsertCommission ends that
            // rule.
            if (category == CommissionCategory.Services)
            {
                if (procedureIds == null || procedureIds.Count() == 0)
                {
                    procedureIds = Client.Procedures.GetAllIds();
                }
            }
            if (category == CommissionCategory.Products)
            {
                if (productIds == null || productIds.Count() == 0)
                {
                    productIds = Client.Products.GetAllIds();
                }
            }

            return validateOldAndInsertCommission(userId, commissionTypeId, from, calc, percentage, flat, category, invoiceTypes, procedureIds, productIds);
        }

        /// <summary>
        /// Inserts a new rule for the user while keeping the rules current today consistent. Among
        /// today's rules in the category, a rule of the same type is ended, or ended and split,
        /// through getOldCommissionActions. A rule of the other type with a different From is ended
        /// and re-created with the new From, keeping its own amounts and items, so Seller and
        /// Provider share one cost basis per category. InsertCommission and CopyCommission both use
        /// this path.
        /// </summary>
        private int validateOldAndInsertCommission(int userId, int commissionTypeId, int from, int calc, double percentage, double flat, CommissionCategory category, IEnumerable<int> invoiceTypes, IEnumerable<int> procedureIds, IEnumerable<int> productIds)
        {
            var commissionDataTable = getCommissionByUserId(userId).AsEnumerable()
                                         .Where(r => Convert.ToInt32(r["Category"]) == (int)category);

            // When the user has no current rule in this category, the method goes straight to the
            // insert.
            if (commissionDataTable.Any())
            {
                // Only the first matching row is examined for each side. The opposite row must
                // differ both in type and in From, so an other-type rule with the same From is
                // left untouched.
                var oldCommission = commissionDataTable.FirstOrDefault(r => Convert.ToInt32(r["CommissionTypeId"]) == commissionTypeId);
                var oldCommissionOpposite = commissionDataTable.FirstOrDefault(r => Convert.ToInt32(r["CommissionTypeId"]) != commissionTypeId && Convert.ToInt32(r["From"]) != from);

                getOldCommissionActions(oldCommission, userId, category, procedureIds, productIds, out bool endOldComm, out bool duplicateOldComm, out IEnumerable<int> duplicateOldCommProcedures, out IEnumerable<int> duplicateOldCommProducts);

                // The end-date update matches on user, category and type. It therefore ends every
                // current rule of this type in the category, not only the row examined above.
                if (endOldComm)
                {
                    updateDateEndCommissionByUserId(userId, category, commissionTypeId);
                }

                // The old rule is re-inserted with its own From and amounts, but only with the
                // items the new rule does not cover. For example, with old procedures {1,2,3} and
                // new {2,5}, the old rule ends, a copy covering {1,3} starts, and the new rule
                // covers {2,5}.
                if (duplicateOldComm)
                {
                    int oldFrom = Convert.ToInt32(oldCommission["From"]);

                    copyCommissionByUserId(userId, category, commissionTypeId, oldFrom, oldCommission, invoiceTypes, duplicateOldCommProcedures, duplicateOldCommProducts);
                }
                // Example: a new Seller rule with Net (From 1) meets a current Provider rule using
                // Gross (From 2) at 10% on {1,3}. The Provider rule ends and is re-inserted with
                // From 1, 10%, on {1,3}.
                if (oldCommissionOpposite != null)
                {
                    int oldCommissionTypeId = Convert.ToInt32(oldCommissionOpposite["CommissionTypeId"]);
                    // These ids are read before the update below, which sets DateEnd to yesterday
                    // so the current-date lookup no longer returns them, and only from the other
                    // type's rules in this category.
                    var procedureIdsOld = getCommissionProceduresByUserId(userId).AsEnumerable().Where(r => Convert.ToInt32(r["Category"]) == (int)category && Convert.ToInt32(r["CommissionTypeId"]) == oldCommissionTypeId).Select(r => Convert.ToInt32(r["ItemId"]));
                    var productIdsOld = getCommissionProductsByUserId(userId).AsEnumerable().Where(r => Convert.ToInt32(r["Category"]) == (int)category && Convert.ToInt32(r["CommissionTypeId"]) == oldCommissionTypeId).Select(r => Convert.ToInt32(r["ItemId"]));
                    updateDateEndCommissionByUserId(userId, category, oldCommissionTypeId);

                    copyCommissionByUserId(userId, category, oldCommissionTypeId, from, oldCommissionOpposite, invoiceTypes, procedureIdsOld, productIdsOld);
                }
            }
            // The new rule is written last, so none of the end-date updates above can touch it. It
            // starts on today's server date.
            return insertCommission(userId, commissionTypeId, from, calc, percentage, flat, category, invoiceTypes, procedureIds, productIds);
        }

        /// <summary>
        /// Dispatches on category. Services pass the procedure list and procedure lookup; Products
        /// pass the product list and product lookup, so only one of the two item outputs is ever
        /// set. Memberships and Gift Cards pass no items. A null row leaves every output false or
        /// null, so nothing is ended.
        /// </summary>
        private void getOldCommissionActions(DataRow dataRow, int userId, CommissionCategory category, IEnumerable<int> procedureIds, IEnumerable<int> productIds, out bool endOldComm, out bool duplicateOldComm, out IEnumerable<int> duplicateOldCommProcedures, out IEnumerable<int> duplicateOldCommProducts)
        {
            endOldComm = false;
            duplicateOldComm = false;
            duplicateOldCommProcedures = null;
            duplicateOldCommProducts = null;
            if (dataRow != null)
            {
                switch (category)
                {
                    case CommissionCategory.Services:
                        getOldCommissionAction(userId, category, Convert.ToInt32(dataRow["CommissionTypeId"]), procedureIds, getCommissionProceduresByUserId, out endOldComm, out duplicateOldComm, out duplicateOldCommProcedures);
                        break;
                    case CommissionCategory.Products:
                        getOldCommissionAction(userId, category, Convert.ToInt32(dataRow["CommissionTypeId"]), productIds, getCommissionProductsByUserId, out endOldComm, out duplicateOldComm, out duplicateOldCommProducts);
                        break;
                    case CommissionCategory.Memberships:
                    case CommissionCategory.Gift_Cards:
                        getOldCommissionAction(userId, category, Convert.ToInt32(dataRow["CommissionTypeId"]), null, null, out endOldComm, out duplicateOldComm, out IEnumerable<int> temp);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Memberships and Gift Cards have no item lists, so any current rule of the same type in
        /// that category is simply ended. For Services and Products, the old rule is ended only
        /// when its items overlap the new list. Without overlap, both rules stay current side by
        /// side.
        /// </summary>
        private void getOldCommissionAction(int userId, CommissionCategory category, int commissionTypeId, IEnumerable<int> itemIds, Func<int, DataTable> getDataTableItems, out bool endOldComm, out bool duplicateOldComm, out IEnumerable<int> duplicateOldCommItems)
        {

            endOldComm = false;
            duplicateOldComm = false;
            duplicateOldCommItems = null;

            if (category == CommissionCategory.Memberships || category == CommissionCategory.Gift_Cards)
            {
                endOldComm = true;
            }
            else
            {
                // Only the items of this type's rules in this category are compared and kept.
                var itemIdsOld = getDataTableItems(userId).AsEnumerable().Where(r => Convert.ToInt32(r["Category"]) == (int)category && Convert.ToInt32(r["CommissionTypeId"]) == commissionTypeId).Select(r => Convert.ToInt32(r["ItemId"]));
                if (itemIdsOld.Intersect(itemIds).Any())
                {
                    endOldComm = true;
                    duplicateOldComm = true;
                    // Except is evaluated lazily, during the re-insert, but over the rows read
                    // above, so ending the old rule first does not change it.
                    duplicateOldCommItems = itemIdsOld.Except(itemIds);
                }
            }
        }

        /// <summary>
        /// Writes the parent rule and then its invoice-type, procedure and product links, each
        /// keyed by the id the parent insert returned. A null or empty list writes no links of that
        /// kind.
        /// </summary>
        private int insertCommission(int userId, int commissionTypeId, int from, int calc, double percentage, double flat, CommissionCategory category, IEnumerable<int> invoiceTypes, IEnumerable<int> procedureIds, IEnumerable<int> productIds)
        {
            int userCommissionId = insertCommission(userId, commissionTypeId, from, calc, percentage, flat, category);
            insertCommissionInvoiceTypes(userCommissionId, invoiceTypes);
            insertCommissionProcedures(userCommissionId, procedureIds);
            insertCommissionProducts(userCommissionId, productIds);
            return userCommissionId;
        }

        /// <summary>
        /// Fixed values are used for every insert: the start is today's server date, the end is a
        /// far-future date that stands for open-ended, AllFacilities is true, and the other All*
        /// flags are false because explicit link lists follow. Version is 1, which every read here
        /// requires. Deleted is not in the column list, so its value comes from the table's
        /// default.
        /// </summary>
        private int insertCommission(int userId, int commissionTypeId, int from, int calc, double percentage, double flat, CommissionCategory category)
        {
            bool allInvoiceTypes = false;
            bool allFacilities = true;
            bool allProcedures = false;
            bool allProducts = false;
            // .Date drops the time of day, so the stored start compares correctly against the
            // date-only values used in the queries.
            DateTime dateStart = Client.JaltaLioClock.GetServerDateTime().Date;
            bool hasDateEnd = true;
            DateTime dateEnd = new DateTime(2999, 12, 31);
            bool disabled = false;
            int version = 1;

            string query = @"
                    INSERT INTO UserCommissions
                        (UserId, CommissionTypeId, AllInvoiceTypes, AllFacilities, AllProcedures, AllProducts, `From`, Calc, Percent, DateStart, 
                        HasDateEnd, DateEnd, CreateDateTime, CreateUserId, Disabled, Version, Category, Flat) 
                    VALUES 
                        (?UserId, ?CommissionTypeId, ?AllInvoiceTypes, ?AllFacilities, ?AllProcedures, ?AllProducts, ?From, ?Calc, ?Percent, ?DateStart, 
                        ?HasDateEnd, ?DateEnd, NOW(), ?CreateUserId, ?Disabled, ?Version, ?Category, ?Flat);";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?UserID", userId },
                { "?CommissionTypeId", commissionTypeId },
                { "?AllInvoiceTypes", allInvoiceTypes },
                { "?AllFacilities", allFacilities },
                { "?AllProcedures", allProcedures },
                { "?AllProducts", allProducts },
                { "?From", from },
                { "?Calc", calc },
                { "?Percent", percentage },
                { "?DateStart", dateStart },
                { "?HasDateEnd", hasDateEnd },
                { "?DateEnd", dateEnd },
                { "?CreateUserId", Client.LoggedUserId },
                { "?Disabled", disabled },
                { "?Version", version },
                { "?Category", category },
                { "?Flat", flat },
            };
            // The value returned by Client.Execute is used as the new UserCommissionId for the
            // link inserts.
            return Client.Execute(query, parameters);
        }

        /// <summary>
        /// Returns early for a null or empty list, so no statement is sent when there is nothing to
        /// link.
        /// </summary>
        private void insertCommissionInvoiceTypes(int nUserCommissionId, IEnumerable<int> invoiceTypes)
        {
            if (invoiceTypes == null)
            {
                return;
            }
            if (invoiceTypes.Any() == false)
            {
                return;
            }
            // The id list is passed under a name marked with three question marks, alongside the
            // single commission id, through ExecuteMany rather than Execute.
            string query = "INSERT INTO UserCommissionInvoiceTypes (UserCommissionId, InvoiceTypeId) VALUES (?UserCommissionId, ???InvoiceTypeId)";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?UserCommissionId", nUserCommissionId},
                {"???InvoiceTypeId", invoiceTypes},
            };
            Client.ExecuteMany(query, parameters);
        }

        private void insertCommissionProcedures(int nUserCommissionId, IEnumerable<int> procedureIds)
        {
            if (procedureIds == null)
            {
                return;
            }
            if (procedureIds.Any() == false)
            {
                return;
            }
            string query = "INSERT INTO UserCommissionProcedures (UserCommissionId, ProcedureId) VALUES (?UserCommissionId, ???procedureIds)";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?UserCommissionId", nUserCommissionId},
                {"???procedureIds", procedureIds},
            };
            Client.ExecuteMany(query, parameters);
        }

        private void insertCommissionProducts(int nUserCommissionId, IEnumerable<int> productIds)
        {
            if (productIds == null)
            {
                return;
            }
            if (productIds.Any() == false)
            {
                return;
            }
            string query = "INSERT INTO UserCommissionProducts (UserCommissionId, ProductId) VALUES (?UserCommissionId, ???productIds)";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?UserCommissionId", nUserCommissionId},
                {"???productIds", productIds},
            };
            Client.ExecuteMany(query, parameters);
        }

        /// <summary>
        /// Copies Calc, Percent and Flat from a stored rule row. The caller supplies From: a split
        /// keeps the old row's own From, while an opposite-type rule receives the new rule's From.
        /// </summary>
        private int copyCommissionByUserId(int userId, CommissionCategory category, int commissionTypeId, int from, DataRow dataRow, IEnumerable<int> invoiceTypes, IEnumerable<int> procedureIds, IEnumerable<int> productIds)
        {
            int calc = Convert.ToInt32(dataRow["Calc"]);
            double percent = Convert.ToDouble(dataRow["Percent"]);
            double flat = Convert.ToDouble(dataRow["Flat"]);

            return insertCommission(userId, commissionTypeId, from, calc, percent, flat, category, invoiceTypes, procedureIds, productIds);
        }

        /// <summary>
        /// Update the user commissions and set the end date to Yesterday.
        /// </summary>
        private void updateDateEndCommissionByUserId(int userId, CommissionCategory category, int commissionTypeId)
        {
            // Matches only rules current on the database date. Rules that have already ended and
            // rules dated to start later are untouched. Setting DateEnd to yesterday removes the
            // matched rules from any lookup made for today.
            string query = @"
                UPDATE UserCommissions SET
                  UserCommissions.DateEnd = DATE_ADD(CURDATE(), INTERVAL -1 DAY)
                WHERE UserCommissions.Version = 1
                  AND UserCommissions.Deleted = 0
                  AND UserCommissions.UserId = ?UserId
                  AND UserCommissions.DateStart <= CURDATE()
                  AND UserCommissions.DateEnd   >= CURDATE()
                  AND UserCommissions.Category = ?Category
                  AND UserCommissions.CommissionTypeId = ?CommissionTypeId
                ";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?UserId", userId},
                {"?Category", category},
                {"?CommissionTypeId", commissionTypeId},
            };
            Client.Execute(query, parameters);
        }

        /// <summary>
        /// Returns the rules current at the server time in all four categories, with no name
        /// filter.
        /// </summary>
        private DataTable getCommissionByUserId(int userId)
        {
            return getCommissionByUserId(userId, Client.JaltaLioClock.GetServerDateTime(), null,
                CommissionCategory.Services, CommissionCategory.Products, CommissionCategory.Memberships, CommissionCategory.Gift_Cards);
        }

        /// <summary>
        /// A filter narrows the categories by matching their labels "All Services", "All Products",
        /// "All Memberships" and "All Gift Cards" with a case-sensitive Contains. For example,
        /// "Gift" keeps only Gift_Cards, while "gift" keeps nothing and leads to the IN (-1)
        /// branch. A null or empty filter keeps every category passed in.
        /// </summary>
        private DataTable getCommissionByUserId(int userId, DateTime dateStart, string filter = null, params CommissionCategory[] categories)
        {
            CommissionCategory[] _categories = categories;
            if (filter != null && filter.Length > 0)
            {
                _categories = categories.Where(c => ("All " + c.ToString().Replace("_", " ")).Contains(filter)).ToArray();
            }

            string query = @"
                SELECT
                  UserCommissions.UserCommissionId,
                  UserCommissions.Category,
                  UserCommissions.`From`,
                  UserCommissions.CommissionTypeId,
                  UserCommissions.Calc, 
                  UserCommissions.Flat,
                  UserCommissions.Percent
                FROM UserCommissions
                WHERE UserCommissions.Version = 1
                  AND UserCommissions.Deleted = 0
                  AND UserCommissions.UserId = ?UserId
                  AND UserCommissions.DateStart <= ?DateStart
                  AND UserCommissions.DateEnd   >= ?DateStart
                ";
            // An IN clause needs at least one value. With no category left, the list becomes (-1)
            // in place of an empty list, since 0 is Services.
            if (_categories.Length > 0)
            {
                query += @"
                  AND UserCommissions.Category IN (??categories)
                ";
            }
            else
            {
                query += @"
                  AND UserCommissions.Category IN (-1)
                ";
            }
            // Only the date part is bound, so a rule counts as active when that day falls between
            // its start and end dates, both included.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?UserId", userId},
                {"?DateStart", dateStart.Date },
                {"??categories", _categories },
            };
            return Client.GetDataTable(query, parameters);
        }

        /// <summary>
        /// Returns the procedure links of the rules current at the server time, with no name
        /// filter.
        /// </summary>
        private DataTable getCommissionProceduresByUserId(int userId)
        {
            return getCommissionProceduresByUserId(userId, null, Client.JaltaLioClock.GetServerDateTime());
        }

        /// <summary>
        /// Returns one row per rule and linked procedure, carrying the rule's amounts and the
        /// procedure as ItemId and ItemName. The INNER JOIN drops links whose procedure row no
        /// longer exists. A filter matches a substring of the name; when no filter is given,
        /// ?filter is "%%" and the query does not use it.
        /// </summary>
        private DataTable getCommissionProceduresByUserId(int userId, string filter, DateTime dateStart)
        {
            string query = @"
                SELECT
                  UserCommissions.UserCommissionId,
                  UserCommissions.Category,
                  Procedures.ProcedureId AS ItemId,
                  Procedures.Name AS ItemName,
                  UserCommissions.`From`,
                  UserCommissions.CommissionTypeId,
                  UserCommissions.Calc, 
                  UserCommissions.Flat,
                  UserCommissions.Percent
                FROM UserCommissions
                  INNER JOIN UserCommissionProcedures ON (UserCommissions.UserCommissionId = UserCommissionProcedures.UserCommissionId)
                  INNER JOIN Procedures ON (UserCommissionProcedures.ProcedureId = Procedures.ProcedureId)
                WHERE UserCommissions.Version = 1
                  AND UserCommissions.Deleted = 0
                  AND UserCommissions.UserId = ?UserId
                  AND UserCommissions.DateStart <= ?DateStart
                  AND UserCommissions.DateEnd   >= ?DateStart
                ";
            if (filter != null && filter.Length > 0)
            {
                query += @"
                  AND Procedures.Name LIKE ?filter
                ";
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?UserId", userId},
                {"?DateStart", dateStart.Date },
                {"?filter", "%" + filter + "%" },
            };
            return Client.GetDataTable(query, parameters);
        }

        private DataTable getCommissionProductsByUserId(int userId)
        {
            return getCommissionProductsByUserId(userId, null, Client.JaltaLioClock.GetServerDateTime());
        }

        /// <summary>
        /// Same shape as the procedure query, but for products. The product id from
        /// GetIdForCoverWell is always left out, and that id is looked up on every call.
        /// </summary>
        private DataTable getCommissionProductsByUserId(int userId, string filter, DateTime dateStart)
        {
            string query = @"
                SELECT
                  UserCommissions.UserCommissionId,
                  UserCommissions.Category,
                  Products.ProductId AS ItemId,
                  Products.ProductName AS ItemName,
                  UserCommissions.`From`,
                  UserCommissions.CommissionTypeId,
                  UserCommissions.Calc, 
                  UserCommissions.Flat,
                  UserCommissions.Percent
                FROM UserCommissions
                  INNER JOIN UserCommissionProducts ON (UserCommissions.UserCommissionId = UserCommissionProducts.UserCommissionId)
                  INNER JOIN Products ON (UserCommissionProducts.ProductId = Products.ProductId)
                WHERE UserCommissions.Version = 1
                  AND UserCommissions.Deleted = 0
                  AND UserCommissions.UserId = ?UserId
                  AND UserCommissions.DateStart <= ?DateStart
                  AND UserCommissions.DateEnd   >= ?DateStart
                  AND Products.ProductId != ?productCoverWellId
                ";
            if (filter != null && filter.Length > 0)
            {
                query += @"
                  AND Products.ProductName LIKE ?filter
                ";
            }
            int productCoverWellId = Client.Products.GetIdForCoverWell();
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?UserId", userId},
                {"?DateStart", dateStart.Date },
                {"?filter", "%" + filter + "%" },
                {"?productCoverWellId", productCoverWellId },
            };
            return Client.GetDataTable(query, parameters);
        }

        /// <summary>
        /// Memberships and Gift Cards come from the rule query, while Services and Products come
        /// from the item queries. With a null category the rule query asks for Memberships and Gift
        /// Cards. For Services or Products alone the list is empty, which becomes IN (-1): no rows
        /// come back, but the table still supplies the columns that the Merge calls extend.
        /// </summary>
        private GetCommissionDto getCommission(int userId, CommissionCategory? category, string filter, bool includeEmpty, int page, int pageSize, DateTime dateStart)
        {
            CommissionCategory[] categories = new CommissionCategory[] { };
            if (category == null)
            {
                categories = new CommissionCategory[] { CommissionCategory.Memberships, CommissionCategory.Gift_Cards };
            }
            else if (category == CommissionCategory.Memberships || category == CommissionCategory.Gift_Cards)
            {
                categories = new CommissionCategory[] { category.Value };
            }
            DataTable dataTable = getCommissionByUserId(userId, dateStart, filter, categories);


            DataTable dataTableProcedures = null;
            DataTable dataTableProducts = null;
            if (category == null || category == CommissionCategory.Services)
            {
                dataTableProcedures = getCommissionProceduresByUserId(userId, filter, dateStart);
                // Merge appends the ItemId and ItemName columns, which the rule table lacks, so
                // rule rows hold DBNull there. The nine-value Rows.Add in includeEmptyRows relies
                // on these two columns following the seven rule columns.
                dataTable.Merge(dataTableProcedures);
            }
            if (category == null || category == CommissionCategory.Products)
            {
                dataTableProducts = getCommissionProductsByUserId(userId, filter, dateStart);
                dataTable.Merge(dataTableProducts);
            }

            // Placeholders are added before grouping, so items without rules count toward the
            // totals and the pages.
            includeEmptyRows(dataTable, dataTableProcedures, dataTableProducts, includeEmpty, category, Client.Procedures.GetAllNames, Client.Products.GetAllNames, filter);

            // Forms one group per item, with the seller and provider rows of that item together.
            // The number of groups is the record total.
            var commissionSummary = dataTable
                .AsEnumerable()
                .GroupBy(r => GetCommissionItem(r));

            int totalRecords = commissionSummary.Count();

            // Sorts by category id and then item name, takes one page, and regroups the page by
            // category name. A category that spans two pages appears on both. With page 0 the skip
            // count is negative, which Skip treats as 0. For example, size 25 and page 3 skip 50
            // groups.
            var response = commissionSummary
                .OrderBy(r => r.Key.CategoryId)
                .ThenBy(r => r.Key.ItemName)
                .Skip(pageSize * (page - 1))
                .Take(pageSize)
                .GroupBy(i => i.Key.CategoryName)
                .Select(i => new GetCommissionCategoryDto()
                {
                    Name = i.Key,
                    Items = i.Select(j => dataRowToGetCommissionDto(j))
                                .ToList()
                })
                .ToList();

            // TotalPages is an integer ceiling: 51 groups at size 25 give 3 pages.
            return new GetCommissionDto()
            {
                Categories = response,
                Page = page,
                PageSize = pageSize,
                TotalPages = (totalRecords + pageSize - 1) / pageSize,
                TotalRecords = totalRecords
            };
        }

        /// <summary>
        /// Adds rows only when includeEmpty is set, and only for the requested category, or for all
        /// four when category is null.
        /// </summary>
        private void includeEmptyRows(DataTable dataTable, DataTable dataTableProcedures, DataTable dataTableProducts, bool includeEmpty, CommissionCategory? category, Func<string, DataTable> getAllProcedureNames, Func<string, DataTable> getAllProductNames, string filter)
        {
            if (!includeEmpty)
            {
                return;
            }
            if (category == null || category == CommissionCategory.Services)
            {
                includeEmptyRows(dataTable, CommissionCategory.Services, dataTableProcedures, getAllProcedureNames, filter);
            }
            if (category == null || category == CommissionCategory.Products)
            {
                includeEmptyRows(dataTable, CommissionCategory.Products, dataTableProducts, getAllProductNames, filter);
            }
            if (category == null || category == CommissionCategory.Memberships)
            {
                includeEmptyRows(dataTable, CommissionCategory.Memberships, filter);
            }
            if (category == null || category == CommissionCategory.Gift_Cards)
            {
                includeEmptyRows(dataTable, CommissionCategory.Gift_Cards, filter);
            }
        }

        /// <summary>
        /// Adds one placeholder for a rule category when its label matches the filter and the table
        /// has no row for that category yet. The seven values follow the rule query's column order:
        /// id 0, the category, From 0, type 0, Calc 0, Flat 0, Percent 0. Calc 0 means no amount is
        /// shown, and From 0 is reported as "Gross".
        /// </summary>
        private void includeEmptyRows(DataTable dataTable, CommissionCategory category, string filter)
        {
            if (!("All " + category.ToString().Replace("_", " ")).Contains(filter))
            {
                return;
            }
            if (dataTable.AsEnumerable().FirstOrDefault(r => Convert.ToInt32(r["Category"]) == (int)category) == null)
            {
                dataTable.Rows.Add(0, (int)category, 0, 0, 0, 0, 0);
            }
        }
        /// <summary>
        /// Adds one placeholder per name that getAllNames returns for the filter, when the id in
        /// column 0 is not already covered by a rule. The name comes from column 1. The covered ids
        /// come from the item table fetched with the same filter and date.
        /// </summary>
        private void includeEmptyRows(DataTable dataTable, CommissionCategory category, DataTable dataTableItems, Func<string, DataTable> getAllNames, string filter)
        {
            var proceduresIds = dataTableItems.AsEnumerable().Select(r => Convert.ToInt32(r["ItemId"]));

            getAllNames(filter)
                .AsEnumerable()
                .Where(r => !proceduresIds.Contains(Convert.ToInt32(r[0])))
                .ToList()
                .ForEach(r => dataTable.Rows.Add(0, (int)category, 0, 0, 0, 0, 0, Convert.ToInt32(r[0]), Convert.ToString(r[1])));
        }

        /// <summary>
        /// Services and Products are keyed by item id and name, falling back to 0 and "Unknown"
        /// when these are null. Memberships and Gift Cards each collapse into a single "All ..."
        /// item. The category name replaces the underscore, so Gift_Cards becomes "Gift Cards". Any
        /// other category value throws.
        /// </summary>
        private CommissionItem GetCommissionItem(DataRow dataRow)
        {
            var category = (CommissionCategory)Convert.ToInt32(dataRow["Category"]);
            string categoryName = category.ToString().Replace("_", " ");
            int itemId;
            string itemName;

            switch (category)
            {
                case CommissionCategory.Services:
                    itemId = dataRow.IsNull("ItemId") ? 0 : Convert.ToInt32(dataRow["ItemId"]);
                    itemName = dataRow.IsNull("ItemName") ? "Unknown" : Convert.ToString(dataRow["ItemName"]);
                    break;
                case CommissionCategory.Products:
                    itemId = dataRow.IsNull("ItemId") ? 0 : Convert.ToInt32(dataRow["ItemId"]);
                    itemName = dataRow.IsNull("ItemName") ? "Unknown" : Convert.ToString(dataRow["ItemName"]);
                    break;
                case CommissionCategory.Memberships:
                    itemId = 0;
                    itemName = "All Memberships";
                    break;
                case CommissionCategory.Gift_Cards:
                    itemId = 0;
                    itemName = "All Gift Cards";
                    break;
                default:
                    throw new Exception("Unexpected category type");
            }

            return new CommissionItem()
            {
                CategoryId = (int)category,
                CategoryName = categoryName,
                ItemId = itemId,
                ItemName = itemName
            };
        }

        /// <summary>
        /// Finds the seller and provider rows through the cached type ids; a type with no row
        /// yields null. CostType comes from the first row's From: 1 gives "Net", and any other
        /// value, including a placeholder's 0, gives "Gross".
        /// </summary>
        private GetCommissionItemDto dataRowToGetCommissionDto(IGrouping<CommissionItem, DataRow> dataRows)
        {
            int commssionTypeSeller = getSellerCommissionTypeId();
            int commssionTypeProvider = getProviderCommissionTypeId();

            DataRow firstDataRow = dataRows.First();
            DataRow dataRowSeller = dataRows.FirstOrDefault(r => Convert.ToInt32(r["CommissionTypeId"]) == commssionTypeSeller);
            DataRow dataRowProvider = dataRows.FirstOrDefault(r => Convert.ToInt32(r["CommissionTypeId"]) == commssionTypeProvider);

            int category = Convert.ToInt32(firstDataRow["Category"]);
            int from = Convert.ToInt32(firstDataRow["From"]);

            return new GetCommissionItemDto()
            {
                Id = dataRows.Key.ItemId,
                Name = dataRows.Key.ItemName,
                CostType = from == 1 ? "Net" : "Gross",
                Seller = dataRowToGetCommissionDto(dataRowSeller),
                Provider = dataRowToGetCommissionDto(dataRowProvider),
            };
        }

        /// <summary>
        /// Calc 1 fills Percentage and Calc 3 fills Flat. Any other Calc, such as a placeholder's
        /// 0, leaves both unset.
        /// </summary>
        private GetCommissionTypeDto dataRowToGetCommissionDto(DataRow dataRow)
        {
            if (dataRow == null)
            {
                return null;
            }
            var commission = new GetCommissionTypeDto();


            int calc = Convert.ToInt32(dataRow["Calc"]);
            if (calc == 1)
            {
                commission.Percentage = Convert.ToDouble(dataRow["Percent"]);
            }
            else if (calc == 3)
            {
                commission.Flat = Convert.ToDouble(dataRow["Flat"]);
            }

            return commission;
        }

        /// <summary>
        /// Get the "Seller" commissionTypeId from the SystemList table.
        /// </summary>
        /// <returns>commissionTypeId</returns>
        private int getSellerCommissionTypeId()
        {
            return getCommissionTypeId("Seller");
        }

        /// <summary>
        /// Get the "Provider" commissionTypeId from the SystemList table.
        /// </summary>
        /// <returns>commissionTypeId</returns>
        private int getProviderCommissionTypeId()
        {
            return getCommissionTypeId("Provider");
        }
        /// <summary>
        /// Get the commissionTypeId of the given commission type from the SystemList table.
        /// </summary>
        /// <returns>commissionTypeId</returns>
        private int getCommissionTypeId(string commissionType)
        {
            // HttpRuntime.Cache is shared by the whole process, so the cached id is shared by
            // every instance and every request for each type name.
            string cacheKey = "TeamManagement.CommissionType." + commissionType;

            // The as int? cast gives null when the key is missing or holds a value of another
            // type, and either case triggers a fresh lookup.
            int? cacheTypeId = HttpRuntime.Cache.Get(cacheKey) as int?;
            if (cacheTypeId == null)
            {
                cacheTypeId = Client.SystemList.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommissionType, commissionType);
                // An unknown type throws before anything is cached, so the next call looks it up
                // again.
                if (cacheTypeId == null)
                {
                    throw new Exception("Commission type '" + commissionType + "' does not exists");
                }
                // The entry expires 24 hours after it is inserted, measured on the local clock,
                // whether or not it is read in that time.
                HttpRuntime.Cache.Insert(cacheKey, cacheTypeId, null, DateTime.Now.AddHours(24), System.Web.Caching.Cache.NoSlidingExpiration);
            }
            return cacheTypeId.Value;
        }
        #endregion Commission

        #region Provider
        /// <summary>
        /// Returns one page of providers, ordered by name. One filter word matches a substring of
        /// the provider name; more than one word throws. The LEFT JOIN gives a provider with no
        /// linked user UserId 0 and an empty Username. Paging follows the same rules as GetUsers.
        /// </summary>
        public GetProvidersDto GetProviders(GetProvidersInputDto request)
        {
            string filter = request.Filter ?? "";
            int page = request.Page ?? 1;
            int pageSize = request.PageSize ?? 50;

            if (page < 0)
            {
                throw new BadRequestException("InvalidPage", "Page must be 0 or bigger");
            }
            if (pageSize < 10)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }
            if (pageSize > 50)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }

            string[] words = filter.Split(' ').Where(s => !String.IsNullOrEmpty(s)).ToArray();

            string queryCount = "SELECT COUNT(*) AS Total FROM providers";
            string queryRecords = @"
                SELECT Providers.ProviderId, Providers.Provider, Providers.Gender, Providers.NPI, Providers.ProviderCredentialId, Providers.State, Providers.DEA, Providers.License, Providers.Disabled, IFNULL(Users.UserId, 0) AS UserId, IFNULL(Users.Username, '') AS Username
                FROM Providers
                LEFT JOIN Users ON Users.UserId = Providers.UserId
                WHERE 0 = 0
                ORDER BY Providers.Provider ASC
                LIMIT ?pageSize OFFSET ?pageStart
                ";

            if (words.Length == 1)
            {
                queryRecords = queryRecords.Replace("WHERE", "WHERE (Providers.Provider LIKE ?word1) AND");
            }
            else if (words.Length > 1)
            {
                throw new BadRequestException("TooManyParameters", "Too many wordSearch parameters");
            }
            var parameters = new Dictionary<string, object>()
            {
                {"?word1", "%" + words.FirstOrDefault() + "%"},
                {"?pageSize", pageSize},
                {"?pageStart", pageSize * Math.Max(page - 1, 0)},
            };
            DataRow dataRow = Client.GetDataRow(queryCount, parameters);
            int total = 0;
            if (dataRow != null)
            {
                total = Convert.ToInt32(dataRow["Total"]);
            }

            var response = new GetProvidersDto
            {
                Records = new List<GetProvidersRecordDto>(),
                Page = page,
                PageSize = pageSize,
                TotalPages = (total + pageSize - 1) / pageSize,
                TotalRecords = total
            };

            foreach (DataRow row in Client.GetDataTable(queryRecords, parameters).Rows)
            {
                var provider = new GetProvidersRecordDto()
                {
                    ProviderId = Convert.ToInt32(row["ProviderId"]),
                    Provider = Convert.ToString(row["Provider"]),
                    Active = !Convert.ToBoolean(row["Disabled"]),
                    UserId = Convert.ToInt32(row["UserId"]),
                    UserName = Convert.ToString(row["Username"])
                };
                response.Records.Add(provider);
            }
            return response;
        }
        /// <summary>
        /// Finds the provider whose UserId points at the requested user. When none matches, only
        /// UserId is filled in. IFNULL(ApptResources.Disabled, 1) makes a provider with no resource
        /// row read as ActiveResource false.
        /// </summary>
        public GetProviderDto GetProvider(GetProviderInputDto request)
        {
            if (request.UserId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            DataRow dataRow = Client.Users.GetById(request.UserId);
            if (dataRow == null)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", request.UserId));
            }
            string query = @"
                SELECT Providers.ProviderId, Providers.Provider, Providers.disabled, Providers.Gender, Providers.npi, Providers.ProviderCredentialId, Providers.State, Providers.DEA, Providers.License, 
                       Providers.ApptResourceId, Providers.SecondaryState, Providers.SecondaryDEA, Providers.SecondaryLicense, IFNULL(ApptResources.Disabled, 1) AS ActiveResource 
                FROM Users
                INNER JOIN Providers ON Users.UserId = Providers.UserId
                LEFT JOIN ApptResources ON ApptResources.apptresourceid = Providers.apptresourceid
                WHERE Users.Userid = ?userid;
                ";
            var parameters = new Dictionary<string, object>()
            {
                { "?userid", request.UserId }
            };
            var provider = new GetProviderDto { UserId = request.UserId };
            dataRow = Client.GetDataRow(query, parameters);
            if (dataRow != null)
            {
                provider.ProviderId = Convert.ToInt32(dataRow["ProviderId"]);
                provider.Provider = Convert.ToString(dataRow["Provider"]);
                provider.Active = !Convert.ToBoolean(dataRow["Disabled"]);
                provider.Gender = Convert.ToString(dataRow["Gender"]);
                provider.NPI = Convert.ToString(dataRow["NPI"]);
                provider.CredentialId = Convert.ToInt32(dataRow["ProviderCredentialId"]);
                provider.State = Convert.ToString(dataRow["State"]);
                provider.DEA = Convert.ToString(dataRow["DEA"]);
                provider.License = Convert.ToString(dataRow["License"]);
                provider.ResourceId = Convert.ToInt32(dataRow["ApptResourceId"]);
                provider.ActiveResource = !Convert.ToBoolean(dataRow["ActiveResource"]);

                provider.SecondaryState = Convert.ToString(dataRow["SecondaryState"]);
                provider.SecondaryDEA = Convert.ToString(dataRow["SecondaryDEA"]);
                provider.SecondaryLicense = Convert.ToString(dataRow["SecondaryLicense"]);
            }
            return provider;
        }

        /// <summary>
        /// Looks up a provider by its own id. Providers.* also brings in the address columns. The
        /// State column fills both State and AddressState, and the Phone column fills WorkPhone.
        /// </summary>
        public GetProviderDetailsDto GetProviderById(GetProviderByIdInputDto request)
        {
            if (request.ProviderId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("Provider Id must be bigger than 0"));
            }
            // Getting the Address,City,State,Zip,Zip4,Phone,CellPhone,Fax as well from providers table
            string query = @"
                SELECT Providers.*, IFNULL(ApptResources.Disabled, 1) AS ActiveResource
                FROM Providers
                LEFT JOIN ApptResources ON ApptResources.ApptResourceId = Providers.ApptResourceId
                WHERE Providers.ProviderId = ?providerid;
                ";
            var parameters = new Dictionary<string, object>()
            {
                { "?providerid", request.ProviderId }
            };
            var datarow = Client.GetDataRow(query, parameters);
            if (datarow == null)
            {
                throw new BadRequestException("InvalidId", string.Format("Provider Id {0} does not exists", request.ProviderId));
            }

            var provider = new GetProviderDetailsDto { ProviderId = request.ProviderId };
            if (datarow != null)
            {
                provider.UserId = Convert.ToInt32(datarow["UserId"]);
                provider.Provider = Convert.ToString(datarow["Provider"]);
                provider.Active = !Convert.ToBoolean(datarow["Disabled"]);
                provider.Gender = Convert.ToString(datarow["Gender"]);
                provider.NPI = Convert.ToString(datarow["NPI"]);
                provider.CredentialId = Convert.ToInt32(datarow["ProviderCredentialId"]);
                provider.State = Convert.ToString(datarow["State"]);
                provider.DEA = Convert.ToString(datarow["DEA"]);
                provider.License = Convert.ToString(datarow["License"]);
                provider.ResourceId = Convert.ToInt32(datarow["ApptResourceId"]);

                provider.SecondaryState = Convert.ToString(datarow["SecondaryState"]);
                provider.SecondaryDEA = Convert.ToString(datarow["SecondaryDEA"]);
                provider.SecondaryLicense = Convert.ToString(datarow["SecondaryLicense"]);
                provider.Address = Convert.ToString(datarow["Address"]);
                provider.City = Convert.ToString(datarow["City"]);
                provider.AddressState = Convert.ToString(datarow["State"]);
                provider.Zip = Convert.ToString(datarow["Zip"]);
                provider.Zip4 = Convert.ToString(datarow["Zip4"]);
                provider.WorkPhone = Convert.ToString(datarow["Phone"]);
                provider.CellPhone = Convert.ToString(datarow["CellPhone"]);
                provider.Fax = Convert.ToString(datarow["Fax"]);
                provider.ActiveResource = !Convert.ToBoolean(datarow["ActiveResource"]);
            }

            return provider;
        }

        /// <summary>
        /// The provider name must not match an existing provider, and the provider's email is
        /// copied from the user's row. The "Providers" caches are refreshed before the booking
        /// service is told about the new id.
        /// </summary>
        public GetProviderDto InsertProvider(InsertProviderInputDto request)
        {
            if (request.UserId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            DataRow dataRow = Client.Users.GetById(request.UserId);
            if (dataRow == null)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", request.UserId));
            }
            string email = Convert.ToString(dataRow["Email"]);

            // GetIdByName returning a positive id counts as "name in use".
            if (Client.Providers.GetIdByName(request.Provider) > 0)
            {
                throw new BadRequestException("InvalidId", "Provider Name " + request.Provider + " exists in the list of Providers");
            }

            string query = "INSERT INTO Providers (Provider, Email, CreatedSystemId) VALUES (?name, ?email, 1)";
            var parameters = new Dictionary<string, object>()
            {
                { "?name", request.Provider },
                { "?email", email }
            };
            int providerId = Client.Execute(query, parameters);
            Client.DataSetCaching.Update("Providers");
            Client.CacheClient?.ClearCache("Providers");
            Client.Providers.BookingServiceUpdate(providerId);
            return new GetProviderDto
            {
                UserId = request.UserId,
                ProviderId = providerId,
                Provider = request.Provider,
                Active = true
            };
        }

        /// <summary>
        /// Rejects a name held by another provider, while keeping the provider's own name passes.
        /// The user must not be linked to any provider other than this one. Credential and resource
        /// ids of 0 mean "none" and skip their checks.
        /// </summary>
        public GetProviderDto EditProvider(EditProviderInputDto request)
        {
            if (request.UserId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            DataRow row = Client.Users.GetById(request.UserId);
            if (row == null)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", request.UserId));
            }
            if (request.ProviderId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("Provider Id must be bigger than 0"));
            }
            if (Client.Providers.GetById(request.ProviderId) == null)
            {
                throw new BadRequestException("InvalidId", string.Format("Provider Id {0} does not exists", request.ProviderId));
            }
            int id = Client.Providers.GetIdByName(request.Provider);
            if (id > 0 && id != request.ProviderId)
            {
                throw new BadRequestException("InvalidId", "Provider Name " + request.Provider + " exists in the list of Providers");
            }

            var parameters = new Dictionary<string, object>()
            {
                { "?userid", request.UserId }, { "?providerid", request.ProviderId }
            };
            string query = "SELECT COUNT(*) AS AssignedToOtherProviders FROM Providers WHERE UserId = ?userid AND ProviderId != ?providerid;";
            // Counts the other providers that point at this user. Any count above 0 rejects the
            // edit.
            int assignedToOtherProviders = Client.GetValue<int>(query, parameters);

            if (assignedToOtherProviders > 0)
            {
                throw new BadRequestException("InvalidId", "The user must be unique for each provider");
            }
            if (request.CredentialId > 0 && Client.ProviderCredentials.GetById(request.CredentialId) == null)
            {
                throw new BadRequestException("InvalidId", string.Format("Credential Id {0} does not exists", request.CredentialId));
            }
            if (request.ResourceId > 0 && Client.ApptResources.GetNameAndServiceFacilityIdById(request.ResourceId) == null)
            {
                throw new BadRequestException("InvalidId", string.Format("Resource Id {0} does not exists", request.ResourceId));
            }

            // The provider's email is re-synced from the user's row on every edit, whatever the
            // request contains.
            string email = Convert.ToString(row["email"]);

            query = @"UPDATE providers SET Provider = ?provider, Disabled = ?disabled, Gender = ?gender, 
                            NPI = ?npi, ProviderCredentialId =?credentialid, State = ?state, DEA = ?dea, License = ?license, 
                            ApptResourceId = ?resourceid, SecondaryState = ?secondarystate, SecondaryDEA = ?secondarydea, SecondaryLicense = ?secondarylicense,
                            email = ?email, createdsystemId = ?createdsystemId
                            WHERE ProviderId = ?providerid;";

            parameters = new Dictionary<string, object>()
            {
                { "?userid", request.UserId }, { "?providerid", request.ProviderId },
                { "?provider", request.Provider },
                { "?disabled", !request.Active },
                { "?gender", request.Gender },
                { "?npi", request.NPI },
                { "?credentialid", request.CredentialId },
                { "?state", request.State },
                { "?dea", request.DEA },
                { "?license", request.License },
                { "?resourceid", request.ResourceId },

                { "?secondarystate", request.SecondaryState },
                { "?secondarydea", request.SecondaryDEA },
                { "?secondarylicense", request.SecondaryLicense },

                { "?email", email },
                { "?createdsystemId", 1 }
            };
            Client.Execute(query, parameters);
            Client.DataSetCaching.Update("Providers");
            Client.CacheClient?.ClearCache("Providers");

            // Sets the resource's disabled flag to the inverse of ActiveResource after the
            // provider row is saved. The booking service is then told about the change.
            Client.ApptResources.Update(request.ResourceId, !request.ActiveResource);
            Client.Providers.BookingServiceUpdate(request.ProviderId);
            return new GetProviderDto
            {
                UserId = request.UserId,
                ProviderId = request.ProviderId,
                Provider = request.Provider,
                Active = request.Active,
                Gender = request.Gender,
                NPI = request.NPI,
                CredentialId = request.CredentialId,
                State = request.State,
                DEA = request.DEA,
                License = request.License,
                ResourceId = request.ResourceId,

                SecondaryState = request.SecondaryState,
                SecondaryDEA = request.SecondaryDEA,
                SecondaryLicense = request.SecondaryLicense,

                ActiveResource = request.ActiveResource
            };
        }

        /// <summary>
        /// Removes the link in both directions: users.ProviderId becomes 0, and then every provider
        /// pointing at the user is unlinked. The provider rows themselves are kept.
        /// </summary>
        public void DeleteProvider(DeleteProviderInputDto request)
        {
            if (request.UserId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            DataRow dataRow = Client.Users.GetById(request.UserId);
            if (dataRow == null)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", request.UserId));
            }

            string query = "UPDATE users SET ProviderId = 0 WHERE userid = ?userid;";
            var parameters = new Dictionary<string, object>()
            {
                { "?userid", request.UserId }
            };
            Client.Execute(query, parameters);
            Client.DataSetCaching.Update("Users");
            Client.CacheClient?.ClearCache("Users");

            CleanUserInProviders(request.UserId);
        }

        /// <summary>
        /// Sets UserId to 0 on every provider linked to the user, then refreshes the "Providers"
        /// caches.
        /// </summary>
        private void CleanUserInProviders(int UserId)
        {
            string query = "UPDATE providers SET Providers.UserId = 0 WHERE userid = ?userid;";
            var parameters = new Dictionary<string, object>()
            {
                { "?userid", UserId }
            };
            Client.Execute(query, parameters);
            Client.DataSetCaching.Update("Providers");
            Client.CacheClient?.ClearCache("Providers");
        }

        /// <summary>
        /// Unlinks the user from all providers first and then links the requested one, copying the
        /// address and phone fields into it. Through this path a user ends up with at most one
        /// linked provider. ProviderId 0 leaves the user unlinked and skips the booking update.
        /// </summary>
        private void UpdateUserProvider(EditUserInputDto request)
        {
            CleanUserInProviders(request.UserId);
            if (request.ProviderId > 0)
            {
                string query =
                @"
                UPDATE providers 
                SET 
                    UserId = ?userid, 
                    Address = ?address, 
                    City = ?city, 
                    State = ?state, 
                    Zip = ?zip, 
                    Zip4 = ?zip4,
                    CellPhone=?CellPhone,
                    Phone=?WorkPhone,
                    fax=?Fax
                WHERE providerid = ?providerid;";


                var parameters = new Dictionary<string, object>()
                {
                    { "?userid", request.UserId }, { "?providerid", request.ProviderId },
                    { "?address", request.Address },
                    { "?city", request.City },
                    { "?state", request.State },
                    { "?zip", request.Zip },
                    { "?zip4", request.Zip4 },
                    { "?WorkPhone", request.WorkPhone },
                    { "?CellPhone", request.CellPhone },
                    { "?Fax", request.Fax }
                };

                Client.Execute(query, parameters);
                Client.DataSetCaching.Update("Providers");
                Client.CacheClient?.ClearCache("Providers");
                Client.Providers.BookingServiceUpdate(request.ProviderId);
            }
        }

        /// <summary>
        /// Reads only the first table of the result. A null result, no tables or no rows returns
        /// the response as it was constructed.
        /// </summary>
        public GetProviderCredentialsDto GetProviderCredentials(GetProviderCredentialsInputDto request)
        {
            var response = new GetProviderCredentialsDto();

            DataSet credentials = Client.ProviderCredentials.Get();
            if (credentials != null && credentials.Tables.Count > 0 && credentials.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dataRow in credentials.Tables[0].Rows)
                {
                    var credential = new GetProviderCredentialRecordDto()
                    {
                        ProviderCredentialId = Convert.ToInt32(dataRow["ProviderCredentialId"]),
                        Initials = Convert.ToString(dataRow["Initials"]),
                        Description = Convert.ToString(dataRow["Description"]),
                        CanPrescribe = Convert.ToBoolean(dataRow["CanPrescribe"]),
                        RequireSupervising = Convert.ToBoolean(dataRow["RequireSupervising"]),
                        IsSupervising = Convert.ToBoolean(dataRow["IsSupervising"])

                    };

                    response.Records.Add(credential);
                }
            }
            return response;

        }
        #endregion Provider

        #region Commission copy and history
        /// <summary>
        /// Checks the source user, then requires every target id to exist by comparing against all
        /// user ids. The message lists the distinct missing ids: targets 4, 9 and 12 with 12
        /// unknown give "[12]". A null TargetUserIds makes Except throw.
        /// </summary>
        public void CopyCommission(CopyCommissionInputDto request)
        {
            int userIdSource = request.UserId;

            if (userIdSource <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("Source User Id must be bigger than 0"));
            }
            if (!Client.Users.Exists(userIdSource))
            {
                throw new BadRequestException("InvalidId", string.Format("Source User Id {0} does not exists", userIdSource));
            }
            var idInSystem = Client.Users.GetAllIds();
            var idNotInSystem = request.TargetUserIds.Except(idInSystem);
            if (idNotInSystem.Any())
            {
                throw new BadRequestException("InvalidId", "The list of User Id [" + string.Join(", ", idNotInSystem) + "] do not exist");
            }
            copyCommission(request.UserId, request.TargetUserIds);
        }


        /// <summary>
        /// Reads the source's current rules and item links once and reuses them for every target. A
        /// source with no current rule throws, naming the user, even when the target list is empty.
        /// </summary>
        private void copyCommission(int userId, int[] TargetUserIds)
        {
            var commissionDataTable = getCommissionByUserId(userId);
            if (commissionDataTable.Rows.Count <= 0)
            {
                string userName = Client.Users.GetUserNameById(userId);
                throw new BadRequestException("InvalidData", "User " + userName + " does not have commissions");
            }
            var procedureDataTable = getCommissionProceduresByUserId(userId);
            var productDataTable = getCommissionProductsByUserId(userId);

            foreach (int targetUserId in TargetUserIds)
            {
                copyCommission(userId, targetUserId, commissionDataTable, procedureDataTable, productDataTable);
            }
        }

        /// <summary>
        /// Replays each source rule through the same path as a new insert, in source row order. A
        /// later replay can therefore end or split a rule copied earlier to the same target. Item
        /// lists are the ids linked to that source rule; unlike insertCommission, an empty list is
        /// not expanded to every item.
        /// </summary>
        private void copyCommission(int userId, int targetUserId, DataTable dataTableUserCommission, DataTable dataTableUserCommissionProcedures, DataTable dataTableUserCommissionProducts)
        {
            foreach (DataRow dataRowUserCommission in dataTableUserCommission.Rows)
            {
                int userCommissionId = Convert.ToInt32(dataRowUserCommission["UserCommissionId"]);
                int commissionTypeId = Convert.ToInt32(dataRowUserCommission["CommissionTypeId"]);
                int from = Convert.ToInt32(dataRowUserCommission["From"]);
                int calc = Convert.ToInt32(dataRowUserCommission["Calc"]);
                double percent = Convert.ToDouble(dataRowUserCommission["Percent"]);
                double flat = Convert.ToDouble(dataRowUserCommission["Flat"]);

                var category = (CommissionCategory)Convert.ToInt32(dataRowUserCommission["Category"]);
                // Invoice types are recomputed from the category rather than read from the source
                // rule.
                int[] invoiceTypes = getInvoiceTypes(category);

                IEnumerable<int> procedureIds = null;
                IEnumerable<int> productIds = null;
                if (category == CommissionCategory.Services)
                {
                    procedureIds = dataTableUserCommissionProcedures?.AsEnumerable()
                        .Where(r => Convert.ToInt32(r["UserCommissionId"]) == userCommissionId)
                        .Select(r => Convert.ToInt32(r["ItemId"]));
                }
                if (category == CommissionCategory.Products)
                {
                    productIds = dataTableUserCommissionProducts?.AsEnumerable()
                        .Where(r => Convert.ToInt32(r["UserCommissionId"]) == userCommissionId)
                        .Select(r => Convert.ToInt32(r["ItemId"]));
                }


                validateOldAndInsertCommission(targetUserId, commissionTypeId, from, calc, percent, flat, category, invoiceTypes, procedureIds, productIds);
            }
        }

        /// <summary>
        /// Uses the same name mapping as GetCommission, but a null name throws instead of meaning
        /// every category.
        /// </summary>
        private CommissionCategory getCategory(string strCategory)
        {
            CommissionCategory category;
            switch (strCategory)
            {
                case "Services":
                    category = CommissionCategory.Services;
                    break;
                case "Products":
                    category = CommissionCategory.Products;
                    break;
                case "Memberships":
                    category = CommissionCategory.Memberships;
                    break;
                case "GiftCards":
                    category = CommissionCategory.Gift_Cards;
                    break;
                default:
                    throw new BadRequestException("InvalidCategory", "Category " + strCategory + " is not valid");
            }
            return category;
        }

        /// <summary>
        /// Returns a fixed invoice-type list per category. Services and Products share the same
        /// list.
        /// </summary>
        private int[] getInvoiceTypes(CommissionCategory category)
        {
            int[] invoiceTypes;
            switch (category)
            {
                case CommissionCategory.Services:
                    invoiceTypes = new int[] { 0, 1, 2 };
                    break;
                case CommissionCategory.Products:
                    invoiceTypes = new int[] { 0, 1, 2 };
                    break;
                case CommissionCategory.Memberships:
                    invoiceTypes = new int[] { 5 };
                    break;
                case CommissionCategory.Gift_Cards:
                    invoiceTypes = new int[] { 3 };
                    break;
                default:
                    throw new BadRequestException("InvalidCategory", string.Format("Category {0} is not valid", category));
            }
            return invoiceTypes;
        }


        /// <summary>
        /// Lists distinct start dates, newest first, and turns them into ranges: the newest is
        /// open-ended and each older one ends the day before the next newer start. For example,
        /// starts D, D−10 and D−30 give D onward, D−10 to D−1, and D−30 to D−11. A rule replaced on
        /// its own start day gets an end before its start and is excluded by the query.
        /// </summary>
        public GetCommissionHistoryDto[] GetCommissionHistory(GetCommissionHistoryInputDto request)
        {
            if (request.UserId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            if (!Client.Users.Exists(request.UserId))
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", request.UserId));
            }

            string query = @"
                SELECT DISTINCT
                  UserCommissions.DateStart
                FROM UserCommissions
                WHERE UserCommissions.Version = 1
                  AND UserCommissions.Deleted = 0
                  AND UserCommissions.UserId = ?UserId
                  AND UserCommissions.DateStart <= UserCommissions.DateEnd
                ORDER BY DateStart DESC
                ";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?UserId", request.UserId},
            };
            var dataTable = Client.GetDataTable(query, parameters);
            var response = new List<GetCommissionHistoryDto>();

            DateTime? endDate = null;
            foreach (DataRow dataRow in dataTable.Rows)
            {
                var historyDate = new GetCommissionHistoryDto()
                {
                    StartDate = Convert.ToDateTime(dataRow["DateStart"]),
                    EndDate = endDate
                };

                // The far-future date here stands for an open end and matches the default end
                // written by insertCommission.
                DateTime currentEndDate = historyDate.EndDate ?? new DateTime(2999, 12, 31);
                if (currentEndDate >= historyDate.StartDate)
                {
                    response.Add(historyDate);
                    endDate = historyDate.StartDate.AddDays(-1);

                }
            }
            return response.ToArray();
        }

        #endregion Commission copy and history

        #region Resource
        /// <summary>
        /// Returns one page of appointment resources, ordered by name. It follows the same paging,
        /// single-word filter and page-size rules as GetProviders.
        /// </summary>
        public GetResourcesDto GetResources(GetResourcesInputDto request)
        {
            string filter = request.Filter ?? "";
            int page = request.Page ?? 1;
            int pageSize = request.PageSize ?? 50;

            if (page < 0)
            {
                throw new BadRequestException("InvalidPage", "Page must be 0 or bigger");
            }
            if (pageSize < 10)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }
            if (pageSize > 50)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }

            string[] words = filter.Split(' ').Where(s => !String.IsNullOrEmpty(s)).ToArray();

            string queryCount = "SELECT COUNT(*) AS Total FROM ApptResources";
            string queryRecords = @"
                SELECT ApptResourceId, ResourceName, Disabled
                FROM ApptResources
                WHERE 0 = 0
                ORDER BY ResourceName ASC
                LIMIT ?pageSize OFFSET ?pageStart
                ";

            if (words.Length == 1)
            {
                queryRecords = queryRecords.Replace("WHERE", "WHERE (ResourceName LIKE ?word1) AND");
            }
            else if (words.Length > 1)
            {
                throw new BadRequestException("TooManyParameters", "Too many wordSearch parameters");
            }
            var parameters = new Dictionary<string, object>()
            {
                {"?word1", "%" + words.FirstOrDefault() + "%"},
                {"?pageSize", pageSize},
                {"?pageStart", pageSize * Math.Max(page - 1, 0)},
            };
            DataRow dataRow = Client.GetDataRow(queryCount, parameters);
            int total = 0;
            if (dataRow != null)
            {
                total = Convert.ToInt32(dataRow["Total"]);
            }

            var response = new GetResourcesDto
            {
                Records = new List<GetResourcesRecordDto>(),
                Page = page,
                PageSize = pageSize,
                TotalPages = (total + pageSize - 1) / pageSize,
                TotalRecords = total
            };

            foreach (DataRow row in Client.GetDataTable(queryRecords, parameters).Rows)
            {
                var resource = new GetResourcesRecordDto()
                {
                    ResourceId = Convert.ToInt32(row["ApptResourceId"]),
                    Resource = Convert.ToString(row["ResourceName"]),
                    Active = !Convert.ToBoolean(row["Disabled"]),
                };
                response.Records.Add(resource);
            }
            return response;
        }
        /// <summary>
        /// Finds the resource through the user's ProviderId, so the user must be linked to an
        /// existing provider. The INNER JOIN means a provider with no resource returns only UserId
        /// and ProviderId.
        /// </summary>
        public GetResourceDto GetResource(GetResourceInputDto request)
        {
            if (request.UserId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            DataRow dataRowUser = Client.Users.GetById(request.UserId);
            if (dataRowUser == null)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", request.UserId));
            }
            int providerId = Convert.ToInt32(dataRowUser["ProviderId"]);

            if (providerId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("Provider Id must be bigger than 0"));
            }
            if (Client.Providers.GetById(providerId) == null)
            {
                throw new BadRequestException("InvalidId", string.Format("Provider Id {0} does not exists", providerId));
            }
            string query = @"
                SELECT ApptResources.ApptResourceId, ApptResources.ResourceName, ApptResources.Disabled
                FROM Providers
                INNER JOIN ApptResources ON ApptResources.ApptResourceId = Providers.ApptResourceId
                WHERE Providers.ProviderId = ?providerid;
                ";
            var parameters = new Dictionary<string, object>()
            {
                { "?providerid", providerId }
            };
            var resource = new GetResourceDto { UserId = request.UserId, ProviderId = providerId };
            DataRow dataRow = Client.GetDataRow(query, parameters);
            if (dataRow != null)
            {
                resource.ResourceId = Convert.ToInt32(dataRow["ApptResourceId"]);
                resource.Resource = Convert.ToString(dataRow["ResourceName"]);
                resource.Active = !Convert.ToBoolean(dataRow["Disabled"]);
            }
            return resource;
        }

        /// <summary>
        /// Requires a new resource name. The resource is created without being linked to a
        /// provider, so the result reports ProviderId 0 and simply echoes the request's UserId.
        /// </summary>
        public GetResourceDto InsertResource(InsertResourceInputDto request)
        {
            if (Client.ApptResources.GetIdByName(request.Resource) > 0)
            {
                throw new BadRequestException("InvalidId", "Resource Name " + request.Resource + " exists in the list of Resources");
            }


            int resourceId = Client.ApptResources.Insert(request.Resource);
            Client.DataSetCaching.Update("ApptResources");
            Client.CacheClient?.ClearCache("ApptResources");
            return new GetResourceDto
            {
                UserId = request.UserId,
                ProviderId = 0,
                ResourceId = resourceId,
                Resource = request.Resource,
                Active = true
            };
        }

        /// <summary>
        /// Detaches the resource from the user's provider by setting apptresourceid to 0. The
        /// resource row itself is kept, and the booking service is told about the provider change.
        /// </summary>
        public void DeleteResource(DeleteResourceInputDto request)
        {
            if (request.UserId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id must be bigger than 0"));
            }
            DataRow dataRowUser = Client.Users.GetById(request.UserId);
            if (dataRowUser == null)
            {
                throw new BadRequestException("InvalidId", string.Format("User Id {0} does not exists", request.UserId));
            }
            int providerId = Convert.ToInt32(dataRowUser["ProviderId"]);

            if (providerId <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("Provider Id must be bigger than 0"));
            }
            if (Client.Providers.GetById(providerId) == null)
            {
                throw new BadRequestException("InvalidId", string.Format("Provider Id {0} does not exists", providerId));
            }

            string query = "UPDATE providers SET apptresourceid = 0 WHERE providerid = ?providerid;";
            var parameters = new Dictionary<string, object>()
            {
                { "?providerid", providerId }
            };
            Client.Execute(query, parameters);
            Client.DataSetCaching.Update("Providers");
            Client.CacheClient?.ClearCache("Providers");
            Client.Providers.BookingServiceUpdate(providerId);
        }

        /// <summary>
        /// Looks up a resource directly by its id and rejects ids of 0 or less, or ids that are not
        /// found.
        /// </summary>
        public GetResourcesRecordDto GetResourceById(GetResourceByIdInputDto request)
        {
            if (request.Id <= 0)
            {
                throw new BadRequestException("InvalidId", string.Format("Resource Id must be bigger than 0"));
            }

            DataRow dataRow = Client.ApptResources.GetById(request.Id);
            if (dataRow == null)
            {
                throw new BadRequestException("InvalidId", string.Format("Resource Id {0} does not exists", request.Id));
            }

            return new GetResourcesRecordDto()
            {
                ResourceId = Convert.ToInt32(dataRow["ApptResourceId"]),
                Resource = Convert.ToString(dataRow["ResourceName"]),
                Active = !Convert.ToBoolean(dataRow["Disabled"]),
            };
        }
        #endregion Resource
    }
}
