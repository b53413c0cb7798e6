// Stands for the remote sign-in services: the Cognito user pool (CognitoInterface) and the
// authentication service (AuthenticationServiceInterface). They can't be had here, so these are
// plain stand-ins: their users and practices are JSON files in a folder of each (the setting
// "CognitoFolder" or "AuthenticationServiceFolder", app setting or environment variable, else
// <temp>/jaltalio-stubs/cognito and .../authenticationservice), so that a later run finds the users
// of an earlier one. Tokens live in this process only.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>The state files of the sign-in stand-ins: one JSON file a collection, read and written whole under a lock.</summary>
    internal static class StandInState
    {
        private static string file(string service, string name)
        {
            string folder = ConfigurationManager.AppSettings[service + "Folder"] ?? Environment.GetEnvironmentVariable(service + "Folder")
                ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", service.ToLowerInvariant());
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name + ".json");
        }

        public static Dictionary<string, T> Load<T>(string service, string name)
        {
            string path = file(service, name);
            var loaded = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, T>>(File.ReadAllText(path)) : null;
            return new Dictionary<string, T>(loaded ?? new Dictionary<string, T>(), StringComparer.OrdinalIgnoreCase);
        }

        public static void Save<T>(string service, string name, Dictionary<string, T> values)
        {
            File.WriteAllText(file(service, name), JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }

    public class CognitoInterface
    {
        public class PoolUser
        {
            public string Password;
            public List<string> Groups;
            public bool Enabled;
        }

        private static readonly object pool = new object();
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
            lock (pool)
            {
                var users = StandInState.Load<PoolUser>("Cognito", "users");
                if (users.ContainsKey(poolName(practice, user))) throw new InvalidOperationException("User already exists: " + poolName(practice, user));
                users[poolName(practice, user)] = new PoolUser { Password = password, Groups = groups ?? new List<string>(), Enabled = enabled };
                StandInState.Save("Cognito", "users", users);
            }
        }

        public void UpdateUser(string practice, string user, string password, List<string> groups, bool enabled)
        {
            lock (pool)
            {
                var users = StandInState.Load<PoolUser>("Cognito", "users");
                PoolUser poolUser;
                if (!users.TryGetValue(poolName(practice, user), out poolUser)) throw new InvalidOperationException("User not found: " + poolName(practice, user));
                poolUser.Password = password;
                poolUser.Groups = groups ?? new List<string>();
                poolUser.Enabled = enabled;
                StandInState.Save("Cognito", "users", users);
            }
        }

        public void EnableUser(string practice, string user, bool enabled)
        {
            lock (pool)
            {
                var users = StandInState.Load<PoolUser>("Cognito", "users");
                PoolUser poolUser;
                if (!users.TryGetValue(poolName(practice, user), out poolUser)) throw new InvalidOperationException("User not found: " + poolName(practice, user));
                poolUser.Enabled = enabled;
                StandInState.Save("Cognito", "users", users);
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

        private static readonly object service = new object();
        private static readonly string token = Guid.NewGuid().ToString("N");

        public DataAccessClient Client { get; set; }

        public string GetBearerToken() => token;

        /// <summary>
        /// Adds the user, or replaces the one with the same UserId ("practice:userId"); the
        /// practice is registered on first sight.
        /// </summary>
        public void AddUser(User user)
        {
            lock (service)
            {
                var users = StandInState.Load<User>("AuthenticationService", "users");
                var practices = StandInState.Load<int>("AuthenticationService", "practices");
                User old;
                if (users.TryGetValue(user.UserId, out old) && user.PracticeUser == null) user.PracticeUser = old.PracticeUser;
                users[user.UserId] = user;
                if (!practices.ContainsKey(user.MembershipUserName)) practices[user.MembershipUserName] = practices.Count == 0 ? 1 : practices.Values.Max() + 1;
                StandInState.Save("AuthenticationService", "users", users);
                StandInState.Save("AuthenticationService", "practices", practices);
            }
        }

        /// <summary>
        /// Null for a user the service does not know.
        /// </summary>
        public User GetLastLoginUser(string userId)
        {
            lock (service)
            {
                User user;
                return StandInState.Load<User>("AuthenticationService", "users").TryGetValue(userId, out user) ? user : null;
            }
        }

        /// <summary>
        /// 0 when the practice is not registered.
        /// </summary>
        public int GetPracticeIdByByMembershipUserName(string membershipUserName)
        {
            lock (service)
            {
                int id;
                return StandInState.Load<int>("AuthenticationService", "practices").TryGetValue(membershipUserName, out id) ? id : 0;
            }
        }

        /// <summary>
        /// Removes the practice and its users.
        /// </summary>
        public void DeletePractice(int practiceId)
        {
            lock (service)
            {
                var users = StandInState.Load<User>("AuthenticationService", "users");
                var practices = StandInState.Load<int>("AuthenticationService", "practices");
                var name = practices.FirstOrDefault(p => p.Value == practiceId).Key;
                if (name == null) return;
                practices.Remove(name);
                foreach (var key in users.Where(u => string.Equals(u.Value.MembershipUserName, name, StringComparison.OrdinalIgnoreCase)).Select(u => u.Key).ToList())
                    users.Remove(key);
                StandInState.Save("AuthenticationService", "users", users);
                StandInState.Save("AuthenticationService", "practices", practices);
            }
        }
    }
}
