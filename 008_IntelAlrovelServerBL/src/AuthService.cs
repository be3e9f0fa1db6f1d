using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Resources;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Globalization;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The users of the orgs: sign-up with e-mail verification, profile, roles, passwords (hashed as PasswordHasher
   /// does) and password reset. Users returned to callers never carry the password hash.
   /// </summary>
   public class AuthService : IDisposable
   {
      private static readonly TimeSpan PasswordResetTokenLifespan = TimeSpan.FromDays(1);
      private readonly IDataAccess _dataAccess;

      public AuthService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
         Validator = new AuthValidator(dataAccess);
      }

      public AuthValidator Validator { get; }

      public void Dispose()
      {
      }

      public List<User> FindUsersByPattern(string pattern)
      {
         return ListUsers(CallerOrg(), pattern);
      }

      public User FindUserById(string orgId, string id)
      {
         return ListUsers(orgId, id).FirstOrDefault(u => string.Equals(u.Id, id, StringComparison.OrdinalIgnoreCase));
      }

      /// <summary>
      /// The user of the org with the e-mail.
      /// </summary>
      public async Task<User> FindUserByEmailAsync(string orgId, string email, bool throwIfNotFound)
      {
         var user = await Task.Run(() => Stored(email));
         if (user != null && user.OrgId == orgId)
            return WithoutPassword(user);
         if (throwIfNotFound)
            throw new ApiException(ApiError.UserDoesNotExists);
         return null;
      }

      /// <summary>
      /// Creates an unverified user of the org with the body's "email", "password", "roleId" and optional "username"
      /// and "phoneNumber".
      /// </summary>
      public async Task<User> RegisterUserAsync(string orgId, Dictionary<string, string> body)
      {
         body.TryGetValue("email", out var email);
         body.TryGetValue("password", out var password);
         body.TryGetValue("roleId", out var roleId);
         if (!Validator.ValidateUserEmail(email))
            throw new ApiException(ApiError.InvalidEmail);
         if (string.IsNullOrEmpty(password))
            throw new ApiException(ApiError.InvalidPassword);
         if (!Guid.TryParse(roleId, out _))
            throw new ApiException(ApiError.RoleIdInvalid);
         return await Task.Run(() => Create(orgId, email, body.TryGetValue("username", out var name) ? name : email,
            body.TryGetValue("phoneNumber", out var phone) ? phone : null, password, roleId, false));
      }

      /// <summary>
      /// Adds a user that the cloud has signed up ("username" is the e-mail) to the default org, verified, with a
      /// random password that only a reset replaces.
      /// </summary>
      public async Task<User> RegisterUserToCloud(string orgId, Dictionary<string, string> body)
      {
         var email = body["username"];
         if (!Validator.ValidateUserEmail(email))
            throw new ApiException(ApiError.InvalidEmail);
         var org = string.IsNullOrEmpty(orgId) ? _dataAccess.GetDefaultOrg().OrgId : orgId;
         return await Task.Run(() => Create(org, email, email, null, Convert.ToBase64String(RandomBytes(24)), null, true));
      }

      private User Create(string orgId, string email, string userName, string phone, string password, string roleId, bool verified)
      {
         if (_dataAccess.GetUser(email) != null)
            throw new ApiException(ApiError.UserAlreadyExists);
         var user = new User
         {
            Id = SecureIdentifier.CreateSecureGuid().ToString(), Email = email, UserName = userName, PhoneNumber = phone,
            EmailConfirmed = verified, Password = PasswordHasher.HashPassword(password), OrgId = orgId
         };
         if (!_dataAccess.UpdateUser(user))
            throw new ApiException(ApiError.UserNotCreated);
         if (roleId != null && !_dataAccess.AddUserToRole(orgId, user.Id, roleId))
         {
            _dataAccess.RemoveUser(Guid.Parse(user.Id));
            throw new ApiException(ApiError.RoleIdDoesNotExist);
         }
         return WithoutPassword(user);
      }

      /// <summary>
      /// An admin's change of a user: "username", "email" (a new one must be verified again), "phoneNumber",
      /// "lockStatus", "roleId". Null when the user is not in the org.
      /// </summary>
      public User UpdateUser(string orgId, string id, Dictionary<string, string> body)
      {
         var user = FindUserById(orgId, id);
         if (user == null)
            return null;
         if (body.TryGetValue("email", out var email) && !string.Equals(email, user.Email, StringComparison.OrdinalIgnoreCase))
         {
            if (!Validator.ValidateUserEmail(email))
               throw new ApiException(ApiError.InvalidEmail);
            if (_dataAccess.GetUser(email) != null)
               throw new ApiException(ApiError.UserAlreadyExists);
            user.Email = email;
            user.EmailConfirmed = false;
         }
         if (body.TryGetValue("lockStatus", out var lockStatus))
         {
            if (!bool.TryParse(lockStatus, out var locked))
               throw new ApiException(ApiError.UserInvalidLockStatus);
            user.LockStatus = locked;
         }
         ApplyProfile(user, body);
         if (!_dataAccess.UpdateUser(user))
            return null;
         if (body.TryGetValue("roleId", out var roleId) && (!Guid.TryParse(roleId, out var role) || !_dataAccess.UpdateUserRole(Guid.Parse(user.Id), role)))
            throw new ApiException(ApiError.UserAddRoleFailure);
         return user;
      }

      /// <summary>
      /// A user's change of their own profile: "username" and "phoneNumber".
      /// </summary>
      public bool SelfUpdateUser(string orgId, string userId, Dictionary<string, string> body)
      {
         var user = FindUserById(orgId, userId);
         if (user == null)
            return false;
         ApplyProfile(user, body);
         return _dataAccess.UpdateUser(user);
      }

      private static void ApplyProfile(User user, Dictionary<string, string> body)
      {
         if (body.TryGetValue("username", out var name))
         {
            if (string.IsNullOrWhiteSpace(name))
               throw new ApiException(ApiError.UserNameInvalid);
            user.UserName = name;
         }
         if (body.TryGetValue("phoneNumber", out var phone))
            user.PhoneNumber = phone;
      }

      /// <summary>Deletes the user of the signed-in caller's org.</summary>
      public bool DeleteUserSync(string id)
      {
         return FindUserById(CallerOrg(), id) != null && _dataAccess.RemoveUser(Guid.Parse(id));
      }

      /// <summary>
      /// Deletes the listed users of the org but the caller, adding a message for each one not deleted; true when
      /// all were deleted.
      /// </summary>
      public bool DeleteUserFromList(string orgId, List<User> users, List<MessageModel> messages, string currentUserId, ResourceManager resourceManager)
      {
         var others = users.Where(u => !string.Equals(u.Id, currentUserId, StringComparison.OrdinalIgnoreCase)).ToList();
         foreach (var self in users.Except(others))
            messages.Add(Message(self, ApiError.UserCantDeleteItself, resourceManager));
         if (others.Count > 0)
            foreach (var missing in _dataAccess.RemoveUserBulk(orgId, others))
               messages.Add(Message(missing, ApiError.UserDeleteFail, resourceManager));
         return messages.Count == 0;
      }

      /// <summary>
      /// Gives each listed user (but the caller) the org's role, adding a message for each one not changed; true
      /// when all were changed.
      /// </summary>
      public bool AddUserToRoleFromList(string orgId, string roleId, List<User> users, List<MessageModel> messages, string currentUserId)
      {
         var resourceManager = Localization.ResourceManager;
         if (!Guid.TryParse(roleId, out var role))
            throw new ApiException(ApiError.RoleIdInvalid);
         foreach (var user in users)
         {
            if (string.Equals(user.Id, currentUserId, StringComparison.OrdinalIgnoreCase))
               messages.Add(Message(user, ApiError.InsufficientPermissionsForRolechange, resourceManager));
            else if (!Guid.TryParse(user.Id, out var id) || FindUserById(orgId, user.Id) == null || !_dataAccess.UpdateUserRole(id, role))
               messages.Add(Message(user, ApiError.UserAddRoleFailure, resourceManager));
         }
         return messages.Count == 0;
      }

      private static MessageModel Message(User user, ApiError error, ResourceManager resourceManager)
      {
         return new MessageModel { Id = user.Id, ItemName = user.Email ?? user.Id, Result = error, Message = resourceManager.GetString(error.ToString()) };
      }

      /// <summary>
      /// Marks the user's e-mail as verified (the user of any org); null when there is no such user.
      /// </summary>
      public async Task<User> VerifyEmail(string id)
      {
         var user = OwnUser(id);
         if (user == null)
            return null;
         if (user.EmailConfirmed)
            throw new ApiException(ApiError.UserAlreadyVerified);
         user.EmailConfirmed = true;
         return await Task.Run(() => _dataAccess.UpdateUser(user)) ? user : null;
      }

      /// <summary>
      /// A token that resets the password within a day, as long as the password stays the one it was made for: the
      /// expiry and an HMAC of the user id and expiry keyed with the current password hash.
      /// </summary>
      public async Task<string> GeneratePasswordResetTokenAsync(string userId)
      {
         var stored = await Task.Run(() => Stored(OwnUser(userId)?.Email));
         if (stored == null)
            throw new ApiException(ApiError.UserDoesNotExists);
         var expires = DateTimeOffset.UtcNow.Add(PasswordResetTokenLifespan).ToUnixTimeSeconds();
         return expires + "." + ResetSignature(stored, expires);
      }

      public bool ResetUserPassword(User user, string token, string newPassword)
      {
         var stored = Stored(user.Email);
         var parts = (token ?? "").Split('.');
         if (stored == null || parts.Length != 2 || !long.TryParse(parts[0], out var expires))
            throw new ApiException(ApiError.UserPasswordTokenInvalid);
         if (!FixedTimeEquals(parts[1], ResetSignature(stored, expires)))
            throw new ApiException(ApiError.UserPasswordTokenInvalid);
         if (expires < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            throw new ApiException(ApiError.UserPasswordTokenExpired);
         return SetPassword(stored, newPassword, false);
      }

      private static string ResetSignature(User stored, long expires)
      {
         using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(stored.Password ?? "")))
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stored.Id + "|" + expires))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
      }

      private static bool FixedTimeEquals(string a, string b)
      {
         if (a.Length != b.Length)
            return false;
         var diff = 0;
         for (var i = 0; i < a.Length; i++)
            diff |= a[i] ^ b[i];
         return diff == 0;
      }

      /// <summary>
      /// A user's change of their own password, which needs the current one.
      /// </summary>
      public bool ChangeUserPassword(string userId, string currentPassword, string newPassword)
      {
         var stored = StoredById(userId);
         if (stored == null || !PasswordHasher.VerifyHashedPassword(stored.Password, currentPassword))
            return false;
         return SetPassword(stored, newPassword, false);
      }

      /// <summary>
      /// An admin's setting of a user's password; the user is to change it at the next sign-in.
      /// </summary>
      public bool ChangeUserPassword(string userId, string newPassword)
      {
         var stored = StoredById(userId);
         return stored != null && SetPassword(stored, newPassword, true);
      }

      private bool SetPassword(User stored, string newPassword, bool needReset)
      {
         if (string.IsNullOrEmpty(newPassword))
            throw new ApiException(ApiError.InvalidPassword);
         if (PasswordHasher.VerifyHashedPassword(stored.Password, newPassword))
            throw new ApiException(ApiError.UserPasswordIsTheSame);
         stored.Password = PasswordHasher.HashPassword(newPassword);
         stored.NeedReset = needReset;
         return _dataAccess.UpdateUser(stored);
      }

      /// <summary>
      /// Bearer tokens are not kept by the server: signing out is the client dropping its token, for a user that
      /// exists.
      /// </summary>
      public bool LogOut(string userId)
      {
         return StoredById(userId) != null;
      }

      /// <summary>
      /// What a user signed in through the cloud starts with: the org, the user (named by the "identity" header's
      /// e-mail) and its roles, and the directory groups the caller sent.
      /// </summary>
      public async Task<object> GetInitialConfAsync(string orgId, string userId, IEnumerable<string> adGroups, OrgsService orgsService)
      {
         var org = await orgsService.GetOrgAsync(orgId);
         var user = await FindUserByEmailAsync(orgId, userId, true);
         var roles = await _dataAccess.GetUserRolesAsync(Guid.Parse(user.Id));
         return new { Org = org, User = user, Roles = roles, AdGroups = adGroups ?? new string[0] };
      }

      public void SendUserNotificationEmail(string email, string userActivationUrl, string adminPortalPath)
      {
         new EmailService(new SmtpClient()).SendEmail(email, Text(ApiError.UserEmailSubject), Html(userActivationUrl));
      }

      public Task SendUserNotificationEmailAsync(string email, string userActivationUrl, string adminPortalPath)
      {
         return new EmailService(new SmtpClient()).SendEmailAsync(email, Text(ApiError.UserEmailSubject), Html(userActivationUrl));
      }

      public Task SendUserResetPasswordEmailAsync(string email, string passwordResetUrl, string adminPortalPath)
      {
         return new EmailService(new SmtpClient()).SendEmailAsync(email, Text(ApiError.UserPasswordRequestEmailSubject), Html(passwordResetUrl));
      }

      private static string Text(ApiError key) => Localization.ResourceManager.GetString(key.ToString());

      private static string Html(string url) => string.Format(Text(ApiError.EmailHtmlMessage), $"<a href=\"{url}\">{url}</a>");

      private List<User> ListUsers(string orgId, string query)
      {
         var users = _dataAccess.GetUsersList(orgId, HelperMethods.GetCurrentCultureString(), query: query).Records;
         users.ForEach(u => u.Password = null);
         return users;
      }

      /// <summary>The stored user with the password hash, by e-mail.</summary>
      private User Stored(string email) => string.IsNullOrEmpty(email) ? null : _dataAccess.GetUser(email);

      /// <summary>The stored user with the password hash, by id, of the signed-in caller's org.</summary>
      private User StoredById(string userId) => Stored(FindUserById(CallerOrg(), userId)?.Email);

      /// <summary>The user by id in their own org (among the orgs that the user sees), for an anonymous call.</summary>
      private User OwnUser(string id) => _dataAccess.GetOrgs(id).Records.Select(o => FindUserById(o.OrgId, id)).FirstOrDefault(u => u != null);

      /// <summary>The org that a call naming none is for: the signed-in caller's (null for a device or anonymous call).</summary>
      private static string CallerOrg() => ClaimsPrincipal.Current?.FindFirst("orgId")?.Value;

      private static User WithoutPassword(User user)
      {
         user.Password = null;
         return user;
      }

      private static byte[] RandomBytes(int count)
      {
         var bytes = new byte[count];
         using (var rng = RandomNumberGenerator.Create())
            rng.GetBytes(bytes);
         return bytes;
      }
   }

   /// <summary>
   /// Checks of the values that requests name.
   /// </summary>
   public class AuthValidator
   {
      private readonly IDataAccess _dataAccess;

      public AuthValidator(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      public bool ValidateOrgId(string orgId) => HelperMethods.ValidateOrgId(_dataAccess, orgId);

      public Task<bool> ValidateOrgIdAsync(string orgId) => Task.Run(() => ValidateOrgId(orgId));

      public bool ValidateUserEmail(string email)
      {
         if (string.IsNullOrWhiteSpace(email))
            return false;
         try
         {
            return new MailAddress(email).Address == email;
         }
         catch (FormatException)
         {
            return false;
         }
      }
   }
}
