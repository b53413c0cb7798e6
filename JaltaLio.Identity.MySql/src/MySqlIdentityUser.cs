/*
 * Identity user type shared by the context and the user manager; it builds its claims identity by
 * handing itself to the manager's CreateIdentityAsync.
 */
namespace JaltaLio.Identity.MySql
{
    using Microsoft.AspNet.Identity;
    using Microsoft.AspNet.Identity.EntityFramework;
    using System.Security.Claims;
    using System.Threading.Tasks;

    public class MySqlIdentityUser : IdentityUser
    {
        public async Task<ClaimsIdentity> GenerateUserIdentityAsync(UserManager<MySqlIdentityUser> manager, string authenticationType)
        {
            var userIdentity = await manager.CreateIdentityAsync(this, authenticationType);
            return userIdentity;
        }
    }
}
