/*
 * Declares storage of email-server accounts and JSON tokens. Rows are keyed either by row id or by
 * user id together with EmailServerType, and there are reads for Gmail and Microsoft account data.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IEmailServers : IDataAccessObject, IDataAccessCacheObject
    {
        DataRow GetGmailAccountData();
        DataRow GetMicrosoftAccountData();
        /// <summary>
        /// Inserting and updating go through one call, which returns an int.
        /// </summary>
        int InsertOrUpdate(EmailServerType emailServerType, DateTime createdDateTime, string account, string jsonToken, int nUserId);
        string GetJsonTokenById(int id);
        void UpdateJsonTokenById(int id, string jsonToken);
        void UpdateAccountById(int id, string account);
        /// <summary>
        /// The updates keyed by user id return an int, while the updates keyed by row id return
        /// nothing.
        /// </summary>
        int UpdateAccountByUserId(int nUserId, EmailServerType emailServerType, string account);
        int UpdateJsonTokenByUserId(int nUserId, EmailServerType emailServerType, string jsonToken);
        void ClearByUserId(int nUserId);
        DataRow GetByUserId(int nUserId);
    }
}
