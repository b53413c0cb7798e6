/*
 * Keeps one row per practice and user holding the linked clinic's name and id, plus the access
 * token, its expiry and the refresh token. A row is written in two steps. Insert or Update sets
 * the identity and clinic columns, and UpdateTokens then fills the token columns, matching by
 * practice and user. Read methods look rows up by user, or by clinic id across practices.
 * Fullscript.AuthorizeByUserId uses the cross-practice queries to find rows to revoke before
 * linking a clinic to the logged practice.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;

#endregion

namespace JaltaLio.DataAccess.Database
{
    public class FullscriptTokens : DataAccessObject, IFullscriptTokens
    {
        /// <summary>
        /// DISTINCT collapses practices where several users are linked to the same clinic into one
        /// id each.
        /// </summary>
        public List<int> GetPracticeIdsByFullscriptClinicId(string strFullscriptClinicId)
        {
            const string strQuery =
                "SELECT DISTINCT PracticeId " +
                "FROM {PracticesPrefix}FullscriptTokens " +
                "WHERE FullscriptClinicId = ?FullscriptClinicId";

            var dctParams = new Dictionary<string, object>
            {
                { "?FullscriptClinicId", strFullscriptClinicId }
            };

            return Client.GetList<int>(strQuery, dctParams);
        }

        /// <summary>
        /// Limited to one practice, this returns every user there linked to the clinic.
        /// </summary>
        public List<int> GetUserIdsByFullscriptClinicId(int nPracticeId, string strFullscriptClinicId)
        {
            const string strQuery =
                "SELECT UserId " +
                "FROM {PracticesPrefix}FullscriptTokens " +
                "WHERE PracticeId = ?PracticeId " +
                    "AND FullscriptClinicId = ?FullscriptClinicId";

            var dctParams = new Dictionary<string, object>
            {
                { "?PracticeId", nPracticeId },
                { "?FullscriptClinicId", strFullscriptClinicId }
            };

            return Client.GetList<int>(strQuery, dctParams);
        }

        /// <summary>
        /// Callers treat a result of zero or less as "no row for this practice and user".
        /// </summary>
        public int GetIdByUserId(int nPracticeId, int nUserId)
        {
            const string strQuery =
                "SELECT Id " +
                "FROM {PracticesPrefix}FullscriptTokens " +
                "WHERE PracticeId = ?PracticeId " +
                    "AND UserId = ?UserId";

            var dctParams = new Dictionary<string, object>
            {
                { "?PracticeId", nPracticeId },
                { "?UserId", nUserId }
            };

            return Client.GetValue<int>(strQuery, dctParams);
        }

        public DataRow GetAccountByLoggedUserId()
        {
            return GetAccountByUserId(Client.LoggedUserId);
        }

        /// <summary>
        /// Always uses the logged practice, whatever user is passed. Only the name and clinic id
        /// are returned, never the tokens.
        /// </summary>
        public DataRow GetAccountByUserId(int nUserId)
        {
            const string strQuery =
                "SELECT Name, FullscriptClinicId " +
                "FROM {PracticesPrefix}FullscriptTokens " +
                "WHERE PracticeId = ?PracticeId " +
                    "AND UserId = ?UserId";

            var dctParams = new Dictionary<string, object>
            {
                { "?PracticeId", Client.LoggedPracticeId },
                { "?UserId", nUserId }
            };

            return Client.GetDataRow(strQuery, dctParams);
        }

        /// <summary>
        /// Returns every column. GetAccessToken reads AccessToken, AccessTokenExpiration,
        /// RefreshToken and FullscriptClinicId from it.
        /// </summary>
        public DataRow GetByUserId(int nPracticeId, int nUserId)
        {
            const string strQuery =
                "SELECT * " +
                "FROM {PracticesPrefix}FullscriptTokens " +
                "WHERE PracticeId = ?PracticeId " +
                    "AND UserId = ?UserId";

            var dctParams = new Dictionary<string, object>
            {
                { "?PracticeId", nPracticeId },
                { "?UserId", nUserId }
            };

            return Client.GetDataRow(strQuery, dctParams);
        }

        /// <summary>
        /// This is the count form of GetByFullscriptClinicIdAndNotInPractice, using the same
        /// filter.
        /// </summary>
        public int CountByFullscriptClinicIdAndNotInPractice(string strFullscriptClinicId, int nPracticeId)
        {
            const string strQuery =
                "SELECT COUNT(*) " +
                "FROM {PracticesPrefix}FullscriptTokens " +
                "WHERE FullscriptClinicId = ?FullscriptClinicId " +
                    "AND PracticeId != ?PracticeId";

            var dctParams = new Dictionary<string, object>
            {
                { "?FullscriptClinicId", strFullscriptClinicId },
                { "?PracticeId", nPracticeId }
            };

            return Client.GetValue<int>(strQuery, dctParams);
        }

        /// <summary>
        /// The != filter excludes only the given practice, so rows from every other practice linked
        /// to the clinic are returned. Id, PracticeId and UserId are enough for the caller to
        /// revoke and delete each row.
        /// </summary>
        public DataTable GetByFullscriptClinicIdAndNotInPractice(string strFullscriptClinicId, int nPracticeId)
        {
            const string strQuery =
                "SELECT Id, PracticeId, UserId " +
                "FROM {PracticesPrefix}FullscriptTokens " +
                "WHERE FullscriptClinicId = ?FullscriptClinicId " +
                    "AND PracticeId != ?PracticeId";

            var dctParams = new Dictionary<string, object>
            {
                { "?FullscriptClinicId", strFullscriptClinicId },
                { "?PracticeId", nPracticeId }
            };

            return Client.GetDataTable(strQuery, dctParams);
        }

        /// <summary>
        /// Leaves AccessToken, AccessTokenExpiration and RefreshToken unset. GetAccessToken cannot
        /// return a token for this row until UpdateTokens has run.
        /// </summary>
        public int Insert(int nPracticeId, int nUserId, string strName, string strFullscriptClinicId)
        {
            const string strQuery =
                "INSERT INTO {PracticesPrefix}FullscriptTokens (PracticeId, UserId, Name, FullscriptClinicId) " +
                "VALUES (?PracticeId, ?UserId, ?Name, ?FullscriptClinicId)";

            var dctParams = new Dictionary<string, object>
            {
                { "?PracticeId", nPracticeId },
                { "?UserId", nUserId },
                { "?Name", strName },
                { "?FullscriptClinicId", strFullscriptClinicId }
            };

            return Client.Execute(strQuery, dctParams, 30);
        }

        /// <summary>
        /// Matches by Id, so this can also move a row to a different practice or user. Token
        /// columns are left untouched.
        /// </summary>
        public int Update(int nId, int nPracticeId, int nUserId, string strName, string strFullscriptClinicId)
        {
            const string strQuery =
                "UPDATE {PracticesPrefix}FullscriptTokens " +
                "SET PracticeId = ?PracticeId, " +
                    "UserId = ?UserId, " +
                    "Name = ?Name, " +
                    "FullscriptClinicId = ?FullscriptClinicId " +
                    "WHERE Id = ?Id";

            var dctParams = new Dictionary<string, object>
            {
                { "?Id", nId },
                { "?PracticeId", nPracticeId },
                { "?UserId", nUserId },
                { "?Name", strName },
                { "?FullscriptClinicId", strFullscriptClinicId }
            };

            return Client.Execute(strQuery, dctParams, 30);
        }

        /// <summary>
        /// Matches by practice and user rather than Id, so every row for that pair receives the
        /// same tokens.
        /// </summary>
        public int UpdateTokens(int nPracticeId, int nUserId, string strAccessToken, DateTime dtAccessTokenExpiration, string strRefreshToken)
        {
            const string strQuery =
                "UPDATE {PracticesPrefix}FullscriptTokens " +
                "SET AccessToken = ?AccessToken, " +
                    "AccessTokenExpiration = ?AccessTokenExpiration, " +
                    "RefreshToken = ?RefreshToken " +
                    "WHERE PracticeId = ?PracticeId " +
                        "AND UserId = ?UserId";

            var dctParams = new Dictionary<string, object>
            {
                { "?PracticeId", nPracticeId },
                { "?UserId", nUserId },
                { "?AccessToken", strAccessToken },
                { "?AccessTokenExpiration", dtAccessTokenExpiration },
                { "?RefreshToken", strRefreshToken }
            };

            return Client.Execute(strQuery, dctParams, 30);
        }

        /// <summary>
        /// Removes the row by practice and user. Fullscript.RevokeByPracticeIdAndUserId calls it
        /// only after the remote revoke succeeds or fails with invalid_grant.
        /// </summary>
        public int Delete(int nPracticeId, int nUserId)
        {
            const string strQuery =
                "DELETE FROM {PracticesPrefix}FullscriptTokens " +
                "WHERE PracticeId = ?PracticeId " +
                    "AND UserId = ?UserId";

            var dctParams = new Dictionary<string, object>
            {
                { "?PracticeId", nPracticeId },
                { "?UserId", nUserId }
            };

            return Client.Execute(strQuery, dctParams, 30);
        }
    }
}
