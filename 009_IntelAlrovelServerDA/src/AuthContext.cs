/*
 * Sets up an Entity Framework context for ASP.NET Identity and maps its store onto snake_case
 * tables and columns. The framework calls OnModelCreating when it builds the model. That method
 * first lets the Identity base class apply its default mapping, then renames each table and
 * column. Entities the method does not rename keep the base class's default names, as do
 * properties it does not rename. Examples include the claim Id, the login table's key parts and
 * any other fields on Permission or Role.
 */
using Microsoft.AspNet.Identity.EntityFramework;
using System.Data.Entity;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Generic over the stock IdentityUser, so the Identity sets this context exposes are typed to
    /// that class, not to ApplicationUser.
    /// </summary>
    public class AuthContext : IdentityDbContext<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>
    {
        /// <summary>
        /// The string goes to the Entity Framework base constructor, which reads it as a
        /// configuration name or as a full connection string.
        /// </summary>
        public AuthContext(string connectionStringName)
            : base(connectionStringName)
        { }       

        /// <summary>
        /// Entity Framework builds the model once per context type and caches it, so changes here
        /// take effect only after a restart.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Must run first: the Identity base mapping sets default table names, and the ToTable
            // calls below override them only because they come later.
            base.OnModelCreating(modelBuilder);

            //identity table rename
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().ToTable("user");
            // Both IdentityUser and ApplicationUser are mapped to the same "user" table, so their
            // columns share one table.
            modelBuilder.Entity<ApplicationUser>().ToTable("user");
            modelBuilder.Entity<IdentityRole>().ToTable("role");
            modelBuilder.Entity<Permission>().ToTable("permission");
            modelBuilder.Entity<IdentityUserRole>().ToTable("user_role");
            // Role is mapped to the same "role" table as IdentityRole.
            modelBuilder.Entity<Role>().ToTable("role");
            modelBuilder.Entity<RolePermission>().ToTable("role_permission");
            modelBuilder.Entity<IdentityUserClaim>().ToTable("user_claim");
            modelBuilder.Entity<IdentityUserLogin>().ToTable("user_logins");
            //column rename - for user
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.Id).HasColumnName("user_id");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.UserName).HasColumnName("user_name");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.Email).HasColumnName("email");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.EmailConfirmed).HasColumnName("email_confirmed");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.PhoneNumber).HasColumnName("phone_number");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.PhoneNumberConfirmed).HasColumnName("phone_number_confirmed");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.PasswordHash).HasColumnName("password_hash");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.SecurityStamp).HasColumnName("security_stamp");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.TwoFactorEnabled).HasColumnName("two_factor_enabled");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.LockoutEndDateUtc).HasColumnName("lockout_end_date_utc");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.LockoutEnabled).HasColumnName("lockout_enabled");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>().Property(x => x.AccessFailedCount).HasColumnName("access_failed_count");

            // ApplicationUser's own properties also live in the shared "user" table under these
            // names.
            modelBuilder.Entity<ApplicationUser>().Property(x => x.OrgId).HasColumnName("org_id");
            modelBuilder.Entity<ApplicationUser>().Property(x => x.NeedReset).HasColumnName("need_reset");
            modelBuilder.Entity<ApplicationUser>().Property(x => x.PasswordResetToken).HasColumnName("password_reset_token");
            modelBuilder.Entity<ApplicationUser>().Property(x => x.PasswordResetTokenLifespan).HasColumnName("password_token_lifespan");
            modelBuilder.Entity<ApplicationUser>().Property(x => x.ActualPasswordHash).HasColumnName("actual_password_hash");
            modelBuilder.Entity<ApplicationUser>().Property(x => x.LoginSuccess).HasColumnName("login_success");

            //column rename - for role
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityRole>().Property(x => x.Id).HasColumnName("role_id");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityRole>().Property(x => x.Name).HasColumnName("role_name");
            //column rename - for userrole
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUserRole>().Property(x => x.UserId).HasColumnName("user_Id");
            modelBuilder.Entity<Microsoft.AspNet.Identity.EntityFramework.IdentityUserRole>().Property(x => x.RoleId).HasColumnName("role_Id");
            //column rename - for permission
            modelBuilder.Entity<Permission>().Property(x => x.Id).HasColumnName("permission_id");
            modelBuilder.Entity<Permission>().Property(x => x.Name).HasColumnName("permission_key_name");
            //column rename - for rolepermission
            modelBuilder.Entity<RolePermission>().Property(x => x.RoleId).HasColumnName("role_id");
            modelBuilder.Entity<RolePermission>().Property(x => x.PermissionId).HasColumnName("permission_id");
            //column rename - for userclaim
            modelBuilder.Entity<IdentityUserClaim>().Property(x => x.UserId).HasColumnName("user_id");
            modelBuilder.Entity<IdentityUserClaim>().Property(x => x.ClaimType).HasColumnName("claim_type");
            modelBuilder.Entity<IdentityUserClaim>().Property(x => x.ClaimValue).HasColumnName("claim_value");
            //column rename - for userlogins
            modelBuilder.Entity<IdentityUserLogin>().Property(x => x.UserId).HasColumnName("user_id");
            modelBuilder.Entity<IdentityUserLogin>().Property(x => x.LoginProvider).HasColumnName("login_provider");

            // With LoginProvider and UserId above, this completes the login columns renamed here.
            modelBuilder.Entity<IdentityUserLogin>().Property(x => x.ProviderKey).HasColumnName("provider_key");
        }
    }
}
