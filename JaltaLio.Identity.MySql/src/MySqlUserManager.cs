/*
 * User manager that keys each account by practice name and user name joined with a slash. It adds
 * or updates accounts synchronously and turns each failed Identity result into a
 * MySqlIdentityException whose message joins the errors with newlines. Create sets lockout after
 * five failed attempts for five minutes. Passwords are checked before the old one is removed, and
 * edits clear the failed-access count and lockout.
 */
namespace JaltaLio.Identity.MySql
{
    using Microsoft.AspNet.Identity;
    using Microsoft.AspNet.Identity.EntityFramework;
    using Microsoft.AspNet.Identity.Owin;
    using Microsoft.Owin;
    using Microsoft.Owin.Security.DataProtection;
    using System;

    public class MySqlUserManager : UserManager<MySqlIdentityUser>
    {
        /// <summary>
        /// Non-alphanumeric names must be allowed because of the slash, and emails need not be
        /// unique because missing emails all share one fallback address.
        /// </summary>
        public MySqlUserManager(IUserStore<MySqlIdentityUser> store)
            : base(store)
        {
            // Configure validation logic for usernames
            UserValidator = new UserValidator<MySqlIdentityUser>(this)
            {
                AllowOnlyAlphanumericUserNames = false,
                RequireUniqueEmail = false
            };

            PasswordValidator = MySqlPasswordValidator.GetPasswordValidator();            
        }

        public static MySqlUserManager Create(IdentityFactoryOptions<MySqlUserManager> options, IOwinContext context)
        {
            // The data context must already be registered in this OWIN context for the store to
            // receive it.
            var manager = new MySqlUserManager(new UserStore<MySqlIdentityUser>(context.Get<MySqlIdentityDbContext>()));

            manager.UserLockoutEnabledByDefault = true;
            manager.DefaultAccountLockoutTimeSpan = TimeSpan.FromMinutes(5);
            manager.MaxFailedAccessAttemptsBeforeLockout = 5;

            var dataProtectionProvider = options.DataProtectionProvider;
            // Without a provider no token provider is set, and token operations such as password
            // reset are not supported.
            if (dataProtectionProvider != null)
            {
                manager.UserTokenProvider = new DataProtectorTokenProvider<MySqlIdentityUser>(dataProtectionProvider.Create("ASP.NET Identity"));
            }
            return manager;
        }

        public string GetIdentityUserName(string strPracticeName, string strUserName)
        {
            // Practice "North" and user "ann" give "North/ann", so the same user name under two
            // practices yields two accounts.
            return $"{strPracticeName}/{strUserName}";
        }

        public void AddOrEditIdentityUser(string strPracticeName, string strOldUserName, string strNewUserName, string strPassword, string strEmail = null)
        {
            string strOldIdentityUserName = GetIdentityUserName(strPracticeName, strOldUserName);
            string strNewIdentityUserName = GetIdentityUserName(strPracticeName, strNewUserName);

            // Lookup uses the old name; when nothing is found, a new account is created under the
            // new name, and Create throws if that name is taken.
            var user = this.FindByName(strOldIdentityUserName);
            if (user == null)
            {
                AddIdentityUser(strPracticeName, strNewUserName, strPassword, strEmail);
            }
            else
            {
                EditIdentityUser(user, strPracticeName, strNewUserName, strPassword, strEmail);
            }
        }

        public void AddIdentityUser(string strPracticeName, string strUserName, string strPassword, string strEmail)
        {
            string strIdentityUserName = GetIdentityUserName(strPracticeName, strUserName);
            // A null email falls back to a fixed help-desk address.
            var user = new MySqlIdentityUser()
            {
                UserName = strIdentityUserName,
                Email = strEmail ?? "support@helpdesk.example",
                PhoneNumber = ""
            };

            var result = this.Create(user);
            if (!result.Succeeded)
            {
                throw new MySqlIdentityException(string.Join("\n", result.Errors));
            }

            // The password is set after Create, so a rejected password throws while the new
            // account remains stored without one.
            EditIdentityPassword(user, strPassword);
        }

        public void EditIdentityUser(MySqlIdentityUser user, string strPracticeName, string strUserName, string strPassword, string strEmail)
        {
            string strIdentityUserName = GetIdentityUserName(strPracticeName, strUserName);

            user.UserName = strIdentityUserName;
            // A null email keeps the current address, while the phone number is always cleared.
            user.Email = strEmail ?? user.Email;
            user.PhoneNumber = "";

            var result = this.Update(user);
            if (!result.Succeeded)
            {
                throw new MySqlIdentityException(string.Join("\n", result.Errors));
            }

            // The rename and email are saved before this step, so a rejected password throws after
            // they have persisted.
            EditIdentityPassword(user, strPassword);

            this.ResetAccessFailedCount(user.Id);
            // DateTimeOffset.MinValue is an end date already in the past, so any current lockout
            // ends.
            this.SetLockoutEndDate(user.Id, DateTimeOffset.MinValue);
        }

        public void EditIdentityPassword(MySqlIdentityUser user, string strPassword)
        {
            // A null password leaves the stored password unchanged.
            if (strPassword != null)
            {
                // AddPassword fails while a password exists, so the old one is removed first. The
                // new password is validated before that, so a rejected one keeps the old password.
                var v_result = this.PasswordValidator.ValidateAsync(strPassword).GetAwaiter().GetResult();
                if (!v_result.Succeeded)
                {
                    throw new MySqlIdentityException(string.Join("\n", v_result.Errors));
                }

                // Accounts without a password, such as one just created, skip the removal.
                if (this.HasPassword(user.Id))
                {
                    var rp_result = this.RemovePassword(user.Id);
                    if (!rp_result.Succeeded)
                    {
                        throw new MySqlIdentityException(string.Join("\n", rp_result.Errors));
                    }
                }

                var ap_result = this.AddPassword(user.Id, strPassword);
                if (!ap_result.Succeeded)
                {
                    throw new MySqlIdentityException(string.Join("\n", ap_result.Errors));
                }
            }
        }
    }
}
