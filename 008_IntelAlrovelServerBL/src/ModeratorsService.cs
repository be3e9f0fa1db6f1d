using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Globalization;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The org's moderators. A hub asks whether a user is one: with the user's e-mail, a nonce and the SHA-256 of one of
   /// the user's client tokens and the nonce (enhanced pairing), or with the moderator token that the legacy pairing
   /// mails to the moderator. A user asks the administrators to become one; an administrator adds and removes them.
   /// </summary>
   public class ModeratorsService
   {
      private readonly IDataAccess _dataAccess;
      private readonly IFormValidationService _validationService;

      public ModeratorsService(IDataAccess dataAccess, IFormValidationService validationService)
      {
         _dataAccess = dataAccess;
         _validationService = validationService;
      }

      public ValidModeratorResponseModel IsValidModerator(string orgId, Moderator moderator, string nonce, string token)
      {
         return new ValidModeratorResponseModel
         {
            IsModerator = _dataAccess.IsValidModeratorByEmail(orgId, moderator.Email) > 0
                          && new ValidClientsService(_dataAccess).IsValidClient(orgId, moderator.Email, nonce, token).IsVerifiedClient
         };
      }

      public bool IsValidModeratorLegacy(string orgId, string token)
      {
         return !string.IsNullOrEmpty(token) && _dataAccess.GetModeratorByToken(orgId, token).ModeratorId != null;
      }

      public PaginatedData<Moderator> GetModerators(string orgId, string sort, bool? ascend, string query, int? page, int? limit)
      {
         if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            throw new ApiException(ApiError.InvalidOrgID);
         return _dataAccess.GetModerators(orgId, sort, ascend, query, page, limit);
      }

      /// <summary>
      /// Adds the moderator and tells them by e-mail.
      /// </summary>
      public void CreateModerator(string orgId, ModeratorRequestModel request)
      {
         if (!_validationService.ValidateEmail(request?.Email))
            throw new ApiException(ApiError.InvalidEmail);
         if (_dataAccess.IsValidModeratorByEmail(orgId, request.Email) > 0)
            throw new ApiException(ApiError.ModeratorAlready);
         _dataAccess.CreateModerator(orgId, request);
         Send(request.Email, ApiError.ModeratorAcceptedSubject, Text(ApiError.ModeratorAcceptedMessage));
      }

      public void DeleteModerator(string orgId, Moderator moderator)
      {
         if (_dataAccess.DeleteModerator(orgId, moderator?.Email) <= 0)
            throw new ApiException(ApiError.UnknownModeratorEmail);
      }

      /// <summary>
      /// The rows of a moderator CSV: Action 0 removes the moderator, any other adds it. A failed row adds a message;
      /// true when none failed (with one Success message).
      /// </summary>
      public bool CreateModeratorFromList(string orgId, List<ModeratorCsv> moderators, List<MessageModel> messages)
      {
         foreach (var row in moderators)
         {
            try
            {
               if (row.Action == 0)
                  DeleteModerator(orgId, new Moderator { Email = row.Email });
               else
                  CreateModerator(orgId, new ModeratorRequestModel { Email = row.Email, Name = row.Name });
            }
            catch (ApiException ex)
            {
               messages.Add(new MessageModel { Result = ex.Error, Id = string.Empty, ItemName = row.Email, Message = Text(ex.Error) });
            }
         }
         if (messages.Count > 0)
            return false;
         messages.Add(new MessageModel { Result = ApiError.Success, Message = Text(ApiError.Success) });
         return true;
      }

      /// <summary>
      /// Mails the org's administrators the user's request to become a moderator, with the link to the admin portal.
      /// </summary>
      public void RequestModeratorAccess(string orgId, ModeratorRequestModel request, string linkUrl)
      {
         if (!_validationService.ValidateEmail(request.Email))
            throw new ApiException(ApiError.InvalidEmail);
         if (_dataAccess.IsValidModeratorByEmail(orgId, request.Email) > 0)
            throw new ApiException(ApiError.ModeratorAlready);
         var body = $"{Text(ApiError.ModeratorPromotionRequest)}<br/>{request.Name} &lt;{request.Email}&gt;<br/><a href=\"{linkUrl}\">{linkUrl}</a>";
         foreach (var admin in _dataAccess.GetAdminUserList(orgId).Where(u => !string.IsNullOrEmpty(u.Email)))
            Send(admin.Email, ApiError.ModeratorPromotionRequestSubject, body);
      }

      /// <summary>
      /// Gives the moderator a new moderator token and mails it to them (legacy pairing).
      /// </summary>
      public void RequestModeratorAccessLegacy(string orgId, string email)
      {
         var moderator = _dataAccess.GetModeratorByEmail(orgId, email);
         if (moderator.ModeratorId == null)
            throw new ApiException(ApiError.UnknownModeratorEmail);
         var token = SecureIdentifier.Instance.CreateToken();
         if (!_dataAccess.AsssignTokenToModerator(orgId, moderator.ModeratorId, token))
            throw new ApiException(ApiError.InvalidModeratorToken);
         Send(email, ApiError.ModeratorTokenAssignedSubject, $"{Text(ApiError.ModeratorTokenAssignedMessage)}<br/>{token}");
      }

      private static string Text(ApiError key) => Localization.ResourceManager.GetString(key.ToString());

      private static void Send(string to, ApiError subject, string body) => new EmailService(new SmtpClient()).SendEmail(to, Text(subject), body);
   }
}
