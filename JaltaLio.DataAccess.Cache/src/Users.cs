/*
 * Answers user queries from an in-memory cached user table rather than the database: every method
 * reaches the cache through DataAccessCacheObject, either as a row sequence from GetCacheDataRows
 * or as the whole table from GetCacheDataTable. List methods filter that sequence, sort it,
 * project each row into an anonymous object and turn the result into a DataSet or DataTable for
 * list views, grids and combo boxes. Per-user getters go through GetById, which looks the user up
 * by primary key, and return a default value when no row is found. Two methods read a storage id
 * and download bytes, and one compares a cached value before asking obj to update it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Holds the extension methods only; the class keeps no fields of its own, so every call reads
    /// the current contents of the cache.
    /// </summary>
    public static class Users
    {  


        /// <summary>
        /// A null list disables its filter: include null and exclude [5] returns every cached user
        /// except id 5, while include [1, 2] and exclude [2] returns only user 1. Disabled users
        /// are not filtered out. The sort uses "username" and the projection uses "UserName";
        /// DataRow column lookup ignores case, so both refer to the same column.
        /// </summary>
        public static DataSet GetForListViewByIds(this IUsers obj, List<int> nIdsToInclude, List<int> nIdsToExclude)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).
                   Where(row => (nIdsToInclude == null || nIdsToInclude.Contains(System.Convert.ToInt32(row["userid"]))) 
                                     && (nIdsToExclude == null || !nIdsToExclude.Contains(System.Convert.ToInt32(row["userid"])))).
                   OrderBy(row => row["username"]).
                   Select(row => new {UserId = System.Convert.ToInt32(row["UserId"]), UserName = System.Convert.ToString(row["UserName"])}).
                   ToDataSet();
        }
        /// <summary>
        /// Lists only users whose disabled flag is false, sorted by first name and then by last
        /// name, and copies the flags as booleans for the list view.
        /// </summary>
        public static DataSet GetForListView(this IUsers obj)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => System.Convert.ToBoolean(row["disabled"]) == false).
                   OrderBy(row => row["FirstName"]).
                   ThenBy(row => row["LastName"]).
                   Select(row => new
                        {
                            UserId = System.Convert.ToInt32(row["UserId"]),
                            UserName = System.Convert.ToString(row["UserName"]),
                            firstname = System.Convert.ToString(row["firstname"]),
                            lastname = System.Convert.ToString(row["lastname"]),
                            email = System.Convert.ToString(row["email"]),
                            Disabled = System.Convert.ToBoolean(row["Disabled"]),
                            showofficeappointments = System.Convert.ToBoolean(row["showofficeappointments"])
                        }).ToDataSet();
        }
        /// <summary>
        /// With bShowDisabled false only active users appear; with true the Where clause passes
        /// every row. Disabled is turned into the text "yes" or "no" for display, so grid consumers
        /// get a string column rather than a boolean.
        /// </summary>
        public static DataSet GetForUltraGrid(this IUsers obj, bool bShowDisabled = false)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).
                Where(row => bShowDisabled || System.Convert.ToBoolean(row["disabled"]) == false).
                OrderBy(row => row["UserName"]).
                Select(row => new
                {
                    UserId = System.Convert.ToInt32(row["UserId"]),
                    UserName = System.Convert.ToString(row["UserName"]),
                    firstname = System.Convert.ToString(row["firstname"]),
                    lastname = System.Convert.ToString(row["lastname"]),
                    email = System.Convert.ToString(row["email"]),
                    Disabled = System.Convert.ToBoolean(row["Disabled"]) ? "yes" : "no"
                }).ToDataSet();
            }
        /// <summary>
        /// The display name is FirstName + " " + LastName, and it falls back to UserName only when
        /// that joined string is exactly " ", meaning both parts are empty; DBNull becomes ""
        /// through Convert.ToString. Example: First "Ann", Last "" gives "Ann " with a trailing
        /// space, not the login name. The same expression serves as both the sort key and the
        /// UserName column.
        /// </summary>
        public static DataSet GetTimeClockForListView(this IUsers obj)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => System.Convert.ToBoolean(row["disabled"]) == false).
                   OrderBy(row => (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"]) : System.Convert.ToString(row["UserName"])).
                   Select(row => new
                        {
                            UserId = System.Convert.ToInt32(row["UserId"]),
                            UserName = (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"]) : System.Convert.ToString(row["UserName"]),
                            TimeClock = System.Convert.ToBoolean(row["TimeClock"])
                        }).ToDataSet();
        }
        /// <summary>
        /// Keeps active users who also have TimeClock set. Rows are sorted by the display-name rule
        /// used above, but the output column carries the login UserName, so the visible text need
        /// not follow the sort order.
        /// </summary>
        public static DataSet GetUserNamesTimeClockForListView(this IUsers obj)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => System.Convert.ToBoolean(row["disabled"]) == false && System.Convert.ToBoolean(row["TimeClock"]) == true).
                   OrderBy(row => (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"]) : System.Convert.ToString(row["UserName"])).
                   Select(row => new
                   {
                       UserId = System.Convert.ToInt32(row["UserId"]),
                       UserName = System.Convert.ToString(row["UserName"])
                   }).ToDataSet();
        }
        /// <summary>
        /// Here TimeClock is tested with ToInt32(...) == 1 rather than ToBoolean, so the row is
        /// kept only when the stored value converts to exactly 1. The rows are then sorted and
        /// labelled with the first-and-last-name display rule.
        /// </summary>
        public static DataSet GetTimeClockForComboBox(this IUsers obj)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => System.Convert.ToBoolean(row["disabled"]) == false && System.Convert.ToInt32(row["TimeClock"]) == 1).
                   OrderBy(row => (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"]) : System.Convert.ToString(row["UserName"])).
                   Select(row => new
                   {
                       UserId = System.Convert.ToInt32(row["UserId"]),
                       UserName = (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"]) : System.Convert.ToString(row["UserName"]),
                   }).ToDataSet();
        }

        /// <summary>
        /// A row passes when disabled users are requested, when the row is active, or when its
        /// UserId equals nUserId. That last case keeps a given user, even a disabled one, in the
        /// list. With the default nUserId of 0 this adds only a row whose id is 0. Both branches of
        /// the UserId conditional yield the same id.
        /// </summary>
        public static DataSet GetForComboBox(this IUsers obj, bool bShowDisabled = false, int nUserId = 0)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).
                Where(row => bShowDisabled == true || System.Convert.ToBoolean(row["disabled"]) == false || System.Convert.ToInt32(row["UserId"]) == nUserId).
                OrderBy(row => row["FirstName"]).
                ThenBy(row => row["LastName"]).
                Select(row => new
                {
                    UserId = (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToInt32(row["UserId"]) : System.Convert.ToInt32(row["UserId"]),
                    UserName = (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"]) : System.Convert.ToString(row["UserName"])
            }).ToDataSet();
        }


        /// <summary>
        /// Requires a non-empty DirectMessageEmail and a non-empty FirstName. Because FirstName is
        /// never "", the joined name can never equal " ", so UserName is always first plus last
        /// name here and the UserName fallback never applies. Sorting is by last name, then first
        /// name.
        /// </summary>
        public static DataSet GetForComboBoxDirectEmail(this IUsers obj)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).
                Where(row => System.Convert.ToString(row["DirectMessageEmail"]) != "" && System.Convert.ToBoolean(row["disabled"]) == false && System.Convert.ToString(row["FirstName"]) != "").
                OrderBy(row => row["LastName"]).
                ThenBy(row => row["FirstName"]).
                Select(row => new
                {
                    UserId = (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToInt32(row["UserId"]) : System.Convert.ToInt32(row["UserId"]),
                    UserName = (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"]) : System.Convert.ToString(row["UserName"])
                }).ToDataSet();
        }

        /// <summary>
        /// With nSelectedUserId &gt; 0 the result holds at most that one user, ignoring both the
        /// disabled flag and nIds. Otherwise it holds active users whose id is not in nIds. nIds is
        /// only read in that second branch and must be non-null there.
        /// </summary>
        public static DataSet GetPatientAccessRightsForComboBox(this IUsers obj, int nSelectedUserId, List<int> nIds)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).
                Where(row => nSelectedUserId > 0 ? Convert.ToInt32(row["UserId"]) == nSelectedUserId : (Convert.ToBoolean(row["disabled"]) == false && !nIds.Contains(Convert.ToInt32(row["UserId"])))).
                OrderBy(row => row["FirstName"]).
                ThenBy(row => row["LastName"]).
                Select(row => new
                {
                    UserId = System.Convert.ToInt32(row["UserId"]),
                    UserName = (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"]) : System.Convert.ToString(row["UserName"])
                }).ToDataSet();
        }

        /// <summary>
        /// Builds three placeholder rows with ids 0, -1 and -2, then appends the active-user combo
        /// list, which also keeps nUserId even if it is disabled.
        /// </summary>
        public static DataSet GetForComboBoxTS(this IUsers obj, int nUserId = 0)
        {
            DataSet objSet =  new[] { new { UserId = 0, UserName = "<Treatment Pathway Coordinator>" },
                           new { UserId = -1, UserName = "<Treatment Pathway Assistant>" },
                           new { UserId = -2, UserName = "<Treatment Pathway Provider>" } }.
                           ToDataSet();

            // Reuses GetForComboBox so the user rows follow the same filter, sort and display-name
            // rules as the plain combo box.
            DataSet objSet2 = GetForComboBox(obj, false, nUserId);

            // Merge is skipped when the user query yields no DataSet or no tables, leaving just
            // the three placeholders.
            if (objSet2 != null && objSet2.Tables.Count > 0)
            {
                // DataSet.Merge matches tables by name. The user rows join the placeholder table
                // only when ToDataSet gives both sets the same table name; otherwise they arrive
                // as a separate table. The placeholders stay first in either case.
                objSet.Merge(objSet2);
            }

            return objSet;
        }

        /// <summary>
        /// Produces the same filter, order and columns as GetForComboBox(obj) with its defaults,
        /// but without the option to include disabled users or a chosen user.
        /// </summary>
        public static DataSet GetNamesForComboBox(this IUsers obj)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => System.Convert.ToBoolean(row["disabled"]) == false).
                   OrderBy(row => row["FirstName"]).
                   ThenBy(row => row["LastName"]).
                   Select(row => new
                   {
                       UserId = (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToInt32(row["UserId"]) : System.Convert.ToInt32(row["UserId"]),
                       UserName = (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"]) : System.Convert.ToString(row["UserName"])
                   }).ToDataSet();
        }
        /// <summary>
        /// Keeps active users with a non-empty GoogleAddress, ordered by login name, and passes
        /// their calendar fields and isEnrolled flag through.
        /// </summary>
        public static DataSet GetForCalendarServiceCache(this IUsers obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).
                   Where(row => System.Convert.ToBoolean(row["Disabled"]) == false && Convert.ToString(row["GoogleAddress"]) != "").
                   OrderBy(row => row["username"]).
                   Select(row => new
                   {
                       UserId = System.Convert.ToInt32(row["userid"]),
                       UserName = System.Convert.ToString(row["username"]),
                       CalendarName = System.Convert.ToString(row["CalendarName"]),
                       GoogleAddress = System.Convert.ToString(row["GoogleAddress"]),                       
                       isEnrolled = System.Convert.ToBoolean(row["isEnrolled"])
                   }).ToDataSet();
        }
        /// <summary>
        /// A user qualifies when active, when not named "admin" in any letter case, and when the id
        /// appears in either list. Both lists are read for each row whose first two tests pass. No
        /// OrderBy is applied, so rows keep the cache's order.
        /// </summary>
        public static DataSet GetForSecureMessages(this IUsers obj, List<int> nIdsFromAccessRight, List<int> nIdsFromUserRoles)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).
                   Where(row => System.Convert.ToBoolean(row["disabled"]) == false && System.Convert.ToString(row["username"]).ToLower() != "admin" && (nIdsFromAccessRight.Contains(System.Convert.ToInt32(row["userid"])) || nIdsFromUserRoles.Contains(System.Convert.ToInt32(row["userid"])))).
                   Select(row => new
                   {
                       UserId = (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToInt32(row["UserId"]) : System.Convert.ToInt32(row["UserId"]),
                       UserName = (System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"])) != " " ? System.Convert.ToString(row["FirstName"]) + " " + System.Convert.ToString(row["LastName"]) : System.Convert.ToString(row["UserName"])
                   }).ToDataSet();
        }
        /// <summary>
        /// Unlike the other list methods, this one returns the whole cached rows with all columns,
        /// not a projection. A row needs RampSync true and a non-empty RampUserId.
        /// </summary>
        public static DataTable GetForRamp(this IUsers obj)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).
                   Where(row => System.Convert.ToBoolean(row["Disabled"]) == false && System.Convert.ToBoolean(row["RampSync"]) == true && System.Convert.ToString(row["RampUserId"]) != "" && System.Convert.ToString(row["RampSync"]) != "").
                   OrderBy(row => row["UserName"]).ToDataTable();
        }
        /// <summary>
        /// Ids of zero or below return null at once, without touching the cache.
        /// </summary>
        public static DataRow GetById(this IUsers obj, int id)
        {
            if (id <= 0)
                return null;

            DataTable dtCached = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dtCached != null && dtCached.Rows.Count > 0)
            {
                // Rows.Find searches the table's primary key, so the cached table must have one
                // defined. With a key in place, Find returns null when no row matches.
                return dtCached.Rows.Find(id);
            }

            return null;
        }

        public static bool IsAdmin(this IUsers obj, int nUserId)
        {
            // True only when the row with this id also has the user name "admin" compared without
            // case; a different account with that name does not count.
            return (from x in DataAccessCacheObject.GetCacheDataRows(obj) where Convert.ToInt32(x["UserId"]) == nUserId && Convert.ToString(x["UserName"]).ToLower() == "admin"  select x).Count() > 0;
        }
        /// <summary>
        /// An unknown id or an id of zero or below yields false, through GetById returning null.
        /// </summary>
        public static bool HasCommunicationAccess(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                return Convert.ToBoolean(dr["communicationAdmin"]);                 
            }

            return false;
        }
        /// <summary>
        /// Reports false when GetById finds no user, so a missing user counts as not having
        /// dismissed the screen.
        /// </summary>
        public static bool IsLoginAnnouncementScreenDismissed(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                return Convert.ToBoolean(dr["LoginAnnouncementScreenDismissed"]);
            }
            return false;
        }
        /// <summary>
        /// Looks up the cached row and passes its SignatureStorageId to Storage.DownloadBytes using
        /// the client's storage; a missing user returns null before any download.
        /// </summary>
        public static byte[] GetSignatureById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);
            if (dr != null)
            {
                int nStorageId = Convert.ToInt32(dr["SignatureStorageId"]);
                return Storage.DownloadBytes(obj.Client.Storage, nStorageId);               
            }
            return null;
        }
        /// <summary>
        /// Both a missing user and a DBNull Timeclock value give false; the explicit DBNull test is
        /// needed because Convert.ToBoolean cannot convert DBNull.
        /// </summary>
        public static bool GetTimeClockById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                if (dr["Timeclock"] != DBNull.Value)
                {
                    return Convert.ToBoolean(dr["Timeclock"]);
                }
            }
            return false;
        }
        /// <summary>
        /// The fallback threshold is length 3, the shortest joined name with a letter on each side
        /// of the space. Example: "A B" is kept, while "A " (length 2) or " " switches to the login
        /// name, which is returned untrimmed.
        /// </summary>
        public static string GetNameById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                string strName = Convert.ToString(dr["firstname"]) + " " + Convert.ToString(dr["lastname"]);

                if (strName.Length < 3)
                {
                    strName = Convert.ToString(dr["username"]);
                }

                return strName;
            }
            return string.Empty;
        }
        /// <summary>
        /// Falls back to the trimmed login name only when the joined name is blank after trimming.
        /// A non-blank name is returned untrimmed, so First "Ann" with an empty last name gives
        /// "Ann ".
        /// </summary>
        public static string GetNameById2(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                string strName = Convert.ToString(dr["firstname"]) + " " + Convert.ToString(dr["lastname"]);

                if (strName.Trim() == string.Empty)
                {
                    strName = Convert.ToString(dr["username"]).Trim();
                }

                return strName;
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns the login name with surrounding spaces removed, or an empty string for an
        /// unknown id.
        /// </summary>
        public static string GetUserNameById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                return Convert.ToString(dr["username"]).Trim();
            }
            return string.Empty;
        }
        public static string GetEmailById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                return Convert.ToString(dr["email"]);
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns active financial admins' Email values in login-name order. Blank or DBNull
        /// emails become "" and remain in the list.
        /// </summary>
        public static List<string> GetEmailsByFinancialAdmin(this IUsers obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => System.Convert.ToBoolean(row["Disabled"]) == false && System.Convert.ToBoolean(row["FinancialAdmin"]) == true).
                   OrderBy(row => row["UserName"]).
                   Select(row => System.Convert.ToString(row["Email"])).ToList();
        }
        /// <summary>
        /// Gives an empty string for an unknown user; a DBNull DirectMessageEmail also becomes ""
        /// through Convert.ToString.
        /// </summary>
        public static string GetDirectMessageEmailById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                return Convert.ToString(dr["DirectMessageEmail"]);
            }
            return string.Empty;
        }
        public static string GetFirstNameById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                return Convert.ToString(dr["firstname"]);
            }
            return string.Empty;
        }
        public static string GetUserTitleById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                return Convert.ToString(dr["usertitle"]);
            }
            return string.Empty;
        }
        /// <summary>
        /// Reads isEnrolled from the cached row; an unknown id returns false.
        /// </summary>
        public static bool IsEnrolledById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                return Convert.ToBoolean(dr["isEnrolled"]);
            }
            return false;
        }
        /// <summary>
        /// The value is read through Convert.ToString, which turns DBNull into "".
        /// </summary>
        public static string GetDefaultSchedulerPrinterById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null && dr["defaultSchedulerPrinter"] != null)
            {
                return Convert.ToString(dr["defaultSchedulerPrinter"]);
            }
            return string.Empty;
        }
        /// <summary>
        /// DBNull and an unknown user both map to 0, so callers cannot tell "no default report"
        /// from "no such user".
        /// </summary>
        public static int GetDefaultSchedulerReportById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null && dr["defaultSchedulerReport"] != DBNull.Value)
            {
                return Convert.ToInt32(dr["defaultSchedulerReport"]);
            }
            return 0;
        }
        /// <summary>
        /// Same rule as the scheduler report: 0 for a DBNull DefaultFavoriteId or a missing user.
        /// </summary>
        public static int GetDefaultFavoriteIdById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null && dr["DefaultFavoriteId"] != DBNull.Value)
            {
                return Convert.ToInt32(dr["DefaultFavoriteId"]);
            }
            return 0;
        }
        /// <summary>
        /// Follows the same lookup-then-download path as GetSignatureById, but reads
        /// EmailNowSignatureStorageId.
        /// </summary>
        public static byte[] GetEmailNowSignatureById(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);
            if (dr != null)
            {
                int nStorageId = Convert.ToInt32(dr["EmailNowSignatureStorageId"]);
                return Storage.DownloadBytes(obj.Client.Storage, nStorageId);
            }
            return null;
        }
        /// <summary>
        /// Gives true only for a user who exists in the cache and is flagged disabled; an unknown
        /// id counts as not disabled.
        /// </summary>
        public static bool IsDisabledAssignedToId(this IUsers obj, int nAssignedToId)
        {
            DataRow dr = obj.GetById(nAssignedToId);

            if (dr != null && System.Convert.ToBoolean(dr["disabled"]))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The comparison ignores case. With nUserId ≤ 0 every row is checked. Otherwise that
        /// user's own row is skipped, so saving user 7 under its current name "Bob" is not a clash,
        /// while another user named "bob" is.
        /// </summary>
        public static bool ExistsUserName(this IUsers obj, string strName, int nUserId = 0)
        {

            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => System.Convert.ToString(row["UserName"]).ToLower() == strName.ToLower() && (nUserId <= 0 || !(System.Convert.ToInt32(row["UserId"]) == nUserId))).Count() > 0;

        }
        /// <summary>
        /// An unknown user returns culture id 0.
        /// </summary>
        public static int GetCultureIdById(this IUsers obj, int nUserId)
        {

            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                return Convert.ToInt32(dr["cultureid"]);
            }
            return 0;
        }
        /// <summary>
        /// The match ignores case. FirstOrDefault on an int sequence yields 0 when nothing matches,
        /// and with duplicate names the first row in cache order wins.
        /// </summary>
        public static int GetIdbyUsername(this IUsers obj, string strUsername)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => row["username"].ToString().ToLower() == strUsername.ToLower()).Select(row => Convert.ToInt32(row["userid"])).FirstOrDefault();
        }
        /// <summary>
        /// Only active users whose id is in nIds are returned. Both columns are strings named Id
        /// and Name, not the UserId and UserName used elsewhere.
        /// </summary>
        public static DataSet GetByIds(this IUsers obj, List<int> nIds)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).
                Where(row => System.Convert.ToBoolean(row["Disabled"]) == false && nIds.Contains(System.Convert.ToInt32(row["UserId"]))).
                OrderBy(row => row["UserName"]).
                Select(row => new { Id = row["UserId"].ToString(), Name = row["UserName"].ToString() }).ToDataSet();
        }
        /// <summary>
        /// The Select before Count does not change the result; this is the number of rows with
        /// disabled false.
        /// </summary>
        public static int CountActive(this IUsers obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => System.Convert.ToBoolean(row["disabled"]) == false).Select(row => System.Convert.ToInt32(row["userid"])).Count();
        }
        /// <summary>
        /// Counts active users whose AllowIphone flag is set.
        /// </summary>
        public static int CountActiveIphone(this IUsers obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => System.Convert.ToBoolean(row["disabled"]) == false && System.Convert.ToBoolean(row["AllowIphone"]) == true).Select(row => System.Convert.ToInt32(row["userid"])).Count();
        }
        /// <summary>
        /// Counts active users whose AllowIpad flag is set.
        /// </summary>
        public static int CountActiveIpad(this IUsers obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => System.Convert.ToBoolean(row["disabled"]) == false && System.Convert.ToBoolean(row["AllowIpad"]) == true).Select(row => System.Convert.ToInt32(row["userid"])).Count();
        }
        /// <summary>
        /// Unlike ExistsUserName, the email comparison is exact and case-sensitive. The row whose
        /// id equals nUserId is always skipped, even when nUserId is 0 or negative.
        /// </summary>
        public static bool ExistsEmail(this IUsers obj, string strEmail, int nUserId = 0)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => System.Convert.ToString(row["Email"]) == strEmail && !(Convert.ToInt32(row["UserId"]) == nUserId)).Count() > 0;            
        }
        /// <summary>
        /// An unknown user returns false.
        /// </summary>
        public static bool UseEmailAsOutgoingEmail(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                return Convert.ToBoolean(dr["UseEmailAsOutgoingEmail"]);
            }

            return false;
        }
        /// <summary>
        /// Reads the cached EmailServerId, not the database; an unknown user gives 0.
        /// </summary>
        public static int GetEmailServerIdCache(this IUsers obj, int nUserId)
        {
            DataRow dr = obj.GetById(nUserId);

            if (dr != null)
            {
                return Convert.ToInt32(dr["EmailServerId"]);
            }

            return 0;
        }
        /// <summary>
        /// Updates only when the cached id differs. An unknown user reads as 0, so the update runs
        /// for any nEmailServerId other than 0. Without refreshing the cache afterwards, a repeat
        /// call with the same id would find the old value and update again.
        /// </summary>
        public static void UpdateEmailServerIdIfNeeded(this IUsers obj, int nUserId, int nEmailServerId)
        {
            if (obj.GetEmailServerIdCache(nUserId) != nEmailServerId)
            {
                obj.UpdateEmailServerId(nUserId, nEmailServerId);
            }
        }
    }
}
