// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity.Core), which NuGet does not serve here:
// the user manager, its validators, password hasher and result type, with the members this suite calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public interface IUser<out TKey>
    {
        TKey Id { get; }
        string UserName { get; set; }
    }

    public interface IUser : IUser<string> { }

    /// <summary>The store the manager works on; users are found, created and saved whole.</summary>
    public interface IUserStore<TUser> : IDisposable where TUser : class, IUser<string>
    {
        /// <summary>
        /// The library's store interface also has DeleteAsync; this stub has none.
        /// </summary>
        Task CreateAsync(TUser user);
        Task UpdateAsync(TUser user);
        Task<TUser> FindByIdAsync(string userId);
        Task<TUser> FindByNameAsync(string userName);
    }

    public interface IIdentityValidator<in T>
    {
        Task<IdentityResult> ValidateAsync(T item);
    }

    public interface IUserTokenProvider<TUser, in TKey> where TUser : class, IUser<TKey> { }

    public class IdentityResult
    {
        public IdentityResult(params string[] errors) : this((IEnumerable<string>)errors) { }

        /// <summary>
        /// Unlike the library, where this constructor always gives a failure and null errors become
        /// a default error, here null or an empty list gives Succeeded true, so Failed() with no
        /// messages counts as success.
        /// </summary>
        public IdentityResult(IEnumerable<string> errors)
        {
            Errors = errors ?? new string[0];
            Succeeded = !Errors.Any();
        }

        public bool Succeeded { get; private set; }
        public IEnumerable<string> Errors { get; private set; }
        public static IdentityResult Success => new IdentityResult();
        public static IdentityResult Failed(params string[] errors) => new IdentityResult(errors);
    }

    /// <summary>
    /// The library also has SuccessRehashNeeded; this stub never asks for a rehash.
    /// </summary>
    public enum PasswordVerificationResult { Failed = 0, Success = 1 }

    /// <summary>
    /// PBKDF2 (HMAC-SHA1, 1000 rounds, 16-byte salt, 32-byte key), stored as base64 of 0x00, salt, key.
    /// </summary>
    public class PasswordHasher
    {
        public virtual string HashPassword(string password)
        {
            using (var kdf = new Rfc2898DeriveBytes(password, 16, 1000))
            {
                var output = new byte[49];
                Buffer.BlockCopy(kdf.Salt, 0, output, 1, 16);
                Buffer.BlockCopy(kdf.GetBytes(32), 0, output, 17, 32);
                return Convert.ToBase64String(output);
            }
        }

        public virtual PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword)
        {
            if (hashedPassword == null || providedPassword == null) return PasswordVerificationResult.Failed;
            var stored = Convert.FromBase64String(hashedPassword);
            if (stored.Length != 49 || stored[0] != 0) return PasswordVerificationResult.Failed;
            var salt = new byte[16];
            Buffer.BlockCopy(stored, 1, salt, 0, 16);
            using (var kdf = new Rfc2898DeriveBytes(providedPassword, salt, 1000))
            {
                var key = kdf.GetBytes(32);
                int diff = 0;
                for (int i = 0; i < 32; i++) diff |= key[i] ^ stored[17 + i];
                return diff == 0 ? PasswordVerificationResult.Success : PasswordVerificationResult.Failed;
            }
        }
    }

    public class PasswordValidator : IIdentityValidator<string>
    {
        public int RequiredLength { get; set; }
        public bool RequireNonLetterOrDigit { get; set; }
        public bool RequireDigit { get; set; }
        public bool RequireLowercase { get; set; }
        public bool RequireUppercase { get; set; }

        /// <summary>All broken rules are joined into one error, as one message for the user.</summary>
        public virtual Task<IdentityResult> ValidateAsync(string item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            var errors = new List<string>();
            if (item.Length < RequiredLength)
                errors.Add(string.Format("Passwords must be at least {0} characters.", RequiredLength));
            // char.IsLetterOrDigit counts any Unicode letter or digit, so a password like
            // "pässwort" fails this rule here; the library counts only ASCII letters and digits,
            // so there the ä meets it.
            if (RequireNonLetterOrDigit && item.All(char.IsLetterOrDigit))
                errors.Add("Passwords must have at least one non letter or digit character.");
            if (RequireDigit && !item.Any(c => c >= '0' && c <= '9'))
                errors.Add("Passwords must have at least one digit ('0'-'9').");
            if (RequireLowercase && !item.Any(c => c >= 'a' && c <= 'z'))
                errors.Add("Passwords must have at least one lowercase ('a'-'z').");
            if (RequireUppercase && !item.Any(c => c >= 'A' && c <= 'Z'))
                errors.Add("Passwords must have at least one uppercase ('A'-'Z').");
            return Task.FromResult(errors.Count == 0 ? IdentityResult.Success : IdentityResult.Failed(string.Join(" ", errors)));
        }
    }

    public class UserValidator<TUser> : IIdentityValidator<TUser> where TUser : class, IUser<string>
    {
        private readonly UserManager<TUser> manager;

        public UserValidator(UserManager<TUser> manager)
        {
            this.manager = manager;
            AllowOnlyAlphanumericUserNames = true;
        }

        public bool AllowOnlyAlphanumericUserNames { get; set; }
        public bool RequireUniqueEmail { get; set; }

        public virtual async Task<IdentityResult> ValidateAsync(TUser item)
        {
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(item.UserName))
                errors.Add("Name cannot be null or empty.");
            else if (AllowOnlyAlphanumericUserNames && !System.Text.RegularExpressions.Regex.IsMatch(item.UserName, @"^[A-Za-z0-9@_\.]+$"))
                errors.Add(string.Format("User name {0} is invalid, can only contain letters or digits.", item.UserName));
            else
            {
                var owner = await manager.FindByNameAsync(item.UserName);
                if (owner != null && owner.Id != item.Id)
                    errors.Add(string.Format("Name {0} is already taken.", item.UserName));
            }
            // Only a blank Email is rejected; the library also checks the address's format and
            // that no other user has it.
            if (RequireUniqueEmail && string.IsNullOrWhiteSpace((item as EntityFramework.IdentityUser)?.Email))
                errors.Add("Email cannot be null or empty.");
            return errors.Count == 0 ? IdentityResult.Success : IdentityResult.Failed(errors.ToArray());
        }
    }

    /// <summary>
    /// Works on users of the entity store (IdentityUser): passwords are hashed into PasswordHash,
    /// lockout and failed counts kept on the user, every change saved through the store.
    /// </summary>
    public class UserManager<TUser> : IDisposable where TUser : class, IUser<string>
    {
        /// <summary>
        /// The library's constructor also sets PasswordValidator to a minimum length of six; here
        /// it stays null, so SetPassword skips password checks until the caller sets one.
        /// </summary>
        public UserManager(IUserStore<TUser> store)
        {
            Store = store ?? throw new ArgumentNullException(nameof(store));
            UserValidator = new UserValidator<TUser>(this);
            PasswordHasher = new PasswordHasher();
        }

        protected internal IUserStore<TUser> Store { get; set; }
        public IIdentityValidator<TUser> UserValidator { get; set; }
        public IIdentityValidator<string> PasswordValidator { get; set; }
        public PasswordHasher PasswordHasher { get; set; }
        public IUserTokenProvider<TUser, string> UserTokenProvider { get; set; }
        public bool UserLockoutEnabledByDefault { get; set; }
        public TimeSpan DefaultAccountLockoutTimeSpan { get; set; } = TimeSpan.Zero;
        /// <summary>
        /// Nothing in this stub reads this; the library's AccessFailedAsync, absent here, locks a
        /// user out after this many failures.
        /// </summary>
        public int MaxFailedAccessAttemptsBeforeLockout { get; set; }

        private static EntityFramework.IdentityUser Entity(TUser user) => (EntityFramework.IdentityUser)(object)user;

        private async Task<TUser> Get(string userId)
        {
            var user = await Store.FindByIdAsync(userId);
            if (user == null) throw new InvalidOperationException(string.Format("UserId not found."));
            return user;
        }

        private async Task<IdentityResult> Save(TUser user)
        {
            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        public virtual Task<TUser> FindByIdAsync(string userId) => Store.FindByIdAsync(userId);
        public virtual Task<TUser> FindByNameAsync(string userName) => Store.FindByNameAsync(userName);

        public virtual async Task<IdentityResult> CreateAsync(TUser user)
        {
            var result = await UserValidator.ValidateAsync(user);
            if (!result.Succeeded) return result;
            Entity(user).SecurityStamp = Guid.NewGuid().ToString();
            Entity(user).LockoutEnabled = UserLockoutEnabledByDefault;
            await Store.CreateAsync(user);
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> UpdateAsync(TUser user)
        {
            var result = await UserValidator.ValidateAsync(user);
            if (!result.Succeeded) return result;
            return await Save(user);
        }

        public virtual async Task<bool> HasPasswordAsync(string userId) => Entity(await Get(userId)).PasswordHash != null;

        public virtual async Task<IdentityResult> AddPasswordAsync(string userId, string password)
        {
            var user = await Get(userId);
            if (Entity(user).PasswordHash != null) return IdentityResult.Failed("User already has a password set.");
            return await SetPassword(user, password);
        }

        public virtual async Task<IdentityResult> RemovePasswordAsync(string userId)
        {
            var user = await Get(userId);
            Entity(user).PasswordHash = null;
            Entity(user).SecurityStamp = Guid.NewGuid().ToString();
            return await Save(user);
        }

        public virtual async Task<IdentityResult> ChangePasswordAsync(string userId, string currentPassword, string newPassword)
        {
            var user = await Get(userId);
            if (!await CheckPasswordAsync(user, currentPassword)) return IdentityResult.Failed("Incorrect password.");
            return await SetPassword(user, newPassword);
        }

        private async Task<IdentityResult> SetPassword(TUser user, string password)
        {
            if (PasswordValidator != null)
            {
                var result = await PasswordValidator.ValidateAsync(password);
                if (!result.Succeeded) return result;
            }
            Entity(user).PasswordHash = PasswordHasher.HashPassword(password);
            Entity(user).SecurityStamp = Guid.NewGuid().ToString();
            return await Save(user);
        }

        public virtual Task<bool> CheckPasswordAsync(TUser user, string password) =>
            Task.FromResult(user != null && PasswordHasher.VerifyHashedPassword(Entity(user).PasswordHash, password) == PasswordVerificationResult.Success);

        public virtual async Task<IdentityResult> ResetAccessFailedCountAsync(string userId)
        {
            var user = await Get(userId);
            Entity(user).AccessFailedCount = 0;
            return await Save(user);
        }

        /// <summary>DateTimeOffset.MinValue clears the lockout end.</summary>
        public virtual async Task<IdentityResult> SetLockoutEndDateAsync(string userId, DateTimeOffset lockoutEnd)
        {
            var user = await Get(userId);
            if (!Entity(user).LockoutEnabled) return IdentityResult.Failed("Lockout is not enabled for this user.");
            Entity(user).LockoutEndDateUtc = lockoutEnd == DateTimeOffset.MinValue ? (DateTime?)null : lockoutEnd.UtcDateTime;
            return await Save(user);
        }

        public virtual Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            // The library's claims factory also adds the identity-provider and security-stamp
            // claims and the user's roles and claims; this stub adds only the id and name.
            var identity = new ClaimsIdentity(authenticationType, ClaimTypes.Name, ClaimTypes.Role);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, user.Id));
            identity.AddClaim(new Claim(ClaimTypes.Name, user.UserName));
            return Task.FromResult(identity);
        }

        public void Dispose() => Store.Dispose();
    }

    /// <summary>The synchronous forms of the manager's calls.</summary>
    public static class UserManagerExtensions
    {
        private static T Run<T>(Func<Task<T>> call) => Task.Run(call).GetAwaiter().GetResult();

        public static TUser FindByName<TUser>(this UserManager<TUser> manager, string userName) where TUser : class, IUser<string> => Run(() => manager.FindByNameAsync(userName));
        public static IdentityResult Create<TUser>(this UserManager<TUser> manager, TUser user) where TUser : class, IUser<string> => Run(() => manager.CreateAsync(user));
        public static IdentityResult Update<TUser>(this UserManager<TUser> manager, TUser user) where TUser : class, IUser<string> => Run(() => manager.UpdateAsync(user));
        public static bool HasPassword<TUser>(this UserManager<TUser> manager, string userId) where TUser : class, IUser<string> => Run(() => manager.HasPasswordAsync(userId));
        public static IdentityResult AddPassword<TUser>(this UserManager<TUser> manager, string userId, string password) where TUser : class, IUser<string> => Run(() => manager.AddPasswordAsync(userId, password));
        public static IdentityResult RemovePassword<TUser>(this UserManager<TUser> manager, string userId) where TUser : class, IUser<string> => Run(() => manager.RemovePasswordAsync(userId));
        public static IdentityResult ChangePassword<TUser>(this UserManager<TUser> manager, string userId, string currentPassword, string newPassword) where TUser : class, IUser<string> => Run(() => manager.ChangePasswordAsync(userId, currentPassword, newPassword));
        public static bool CheckPassword<TUser>(this UserManager<TUser> manager, TUser user, string password) where TUser : class, IUser<string> => Run(() => manager.CheckPasswordAsync(user, password));
        public static IdentityResult ResetAccessFailedCount<TUser>(this UserManager<TUser> manager, string userId) where TUser : class, IUser<string> => Run(() => manager.ResetAccessFailedCountAsync(userId));
        public static IdentityResult SetLockoutEndDate<TUser>(this UserManager<TUser> manager, string userId, DateTimeOffset lockoutEnd) where TUser : class, IUser<string> => Run(() => manager.SetLockoutEndDateAsync(userId, lockoutEnd));
    }
}
