// Stands for the remote sign-in services: the Cognito user pool (CognitoInterface) and the
// authentication service (AuthenticationServiceInterface). They can't be had here, so these are
// plain in-process stand-ins: users, practices and tokens live in this process only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class CognitoInterface
    {
        private class PoolUser
        {
            public string Password;
            public List<string> Groups;
            public bool Enabled;
        }

        private static readonly Dictionary<string, PoolUser> users = new Dictionary<string, PoolUser>(StringComparer.OrdinalIgnoreCase);
        private static readonly string token = Guid.NewGuid().ToString("N");

        public DataAccessClient Client { get; set; }

        /// <summary>
        /// The pool name of a practice user is "practice:user".
        /// </summary>
        private static string poolName(string practice, string user) => practice + ":" + user;

        /// <summary>
        /// The bearer token the integration APIs accept from this process.
        /// </summary>
        public string GetToken() => token;

        public void CreateUser(string practice, string user, string password, List<string> groups, bool enabled)
        {
            lock (users)
            {
                if (users.ContainsKey(poolName(practice, user))) throw new InvalidOperationException("User already exists: " + poolName(practice, user));
                users[poolName(practice, user)] = new PoolUser { Password = password, Groups = groups ?? new List<string>(), Enabled = enabled };
            }
        }

        public void UpdateUser(string practice, string user, string password, List<string> groups, bool enabled)
        {
            lock (users)
            {
                PoolUser poolUser;
                if (!users.TryGetValue(poolName(practice, user), out poolUser)) throw new InvalidOperationException("User not found: " + poolName(practice, user));
                poolUser.Password = password;
                poolUser.Groups = groups ?? new List<string>();
                poolUser.Enabled = enabled;
            }
        }

        public void EnableUser(string practice, string user, bool enabled)
        {
            lock (users)
            {
                PoolUser poolUser;
                if (!users.TryGetValue(poolName(practice, user), out poolUser)) throw new InvalidOperationException("User not found: " + poolName(practice, user));
                poolUser.Enabled = enabled;
            }
        }

        /// <summary>
        /// The pool names of the given practice users, in the given order.
        /// </summary>
        public List<string> GetUsernames(string practice, List<string> practiceUsers)
        {
            return practiceUsers.Select(u => poolName(practice, u)).ToList();
        }
    }

    public class AuthenticationServiceInterface
    {
        public class PracticeUserInfo
        {
            public DateTime? LastLogin { get; set; }
        }

        public class User
        {
            public string UserId { get; set; }
            public string LastName { get; set; }
            public string FirstName { get; set; }
            public string PhoneNumber { get; set; }
            public string LoginName { get; set; }
            public string Password { get; set; }
            public string MembershipUserName { get; set; }
            public bool Disabled { get; set; }
            public PracticeUserInfo PracticeUser { get; set; }
        }

        private static readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, int> practices = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private static readonly string token = Guid.NewGuid().ToString("N");

        public DataAccessClient Client { get; set; }

        public string GetBearerToken() => token;

        /// <summary>
        /// Adds the user, or replaces the one with the same UserId ("practice:userId"); the
        /// practice is registered on first sight.
        /// </summary>
        public void AddUser(User user)
        {
            lock (users)
            {
                User old;
                if (users.TryGetValue(user.UserId, out old) && user.PracticeUser == null) user.PracticeUser = old.PracticeUser;
                users[user.UserId] = user;
                if (!practices.ContainsKey(user.MembershipUserName)) practices[user.MembershipUserName] = practices.Count + 1;
            }
        }

        /// <summary>
        /// Null for a user the service does not know.
        /// </summary>
        public User GetLastLoginUser(string userId)
        {
            lock (users)
            {
                User user;
                return users.TryGetValue(userId, out user) ? user : null;
            }
        }

        /// <summary>
        /// 0 when the practice is not registered.
        /// </summary>
        public int GetPracticeIdByByMembershipUserName(string membershipUserName)
        {
            lock (users)
            {
                int id;
                return practices.TryGetValue(membershipUserName, out id) ? id : 0;
            }
        }

        /// <summary>
        /// Removes the practice and its users.
        /// </summary>
        public void DeletePractice(int practiceId)
        {
            lock (users)
            {
                var name = practices.FirstOrDefault(p => p.Value == practiceId).Key;
                if (name == null) return;
                practices.Remove(name);
                foreach (var key in users.Where(u => string.Equals(u.Value.MembershipUserName, name, StringComparison.OrdinalIgnoreCase)).Select(u => u.Key).ToList())
                    users.Remove(key);
            }
        }
    }
}
