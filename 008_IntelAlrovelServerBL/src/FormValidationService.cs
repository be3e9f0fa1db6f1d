using System;
using System.Net.Mail;
using Intel.Alrovel.Server.DA;

namespace Intel.Alrovel.Server.BL
{
   public interface IFormValidationService
   {
      bool ValidateEmail(string email);
   }

   public class FormValidationService : IFormValidationService
   {
      private readonly IDataAccess _dataAccess;

      public FormValidationService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      /// <summary>
      /// Whether the text is one plain e-mail address.
      /// </summary>
      public bool ValidateEmail(string email)
      {
         try
         {
            return !string.IsNullOrWhiteSpace(email) && new MailAddress(email).Address == email;
         }
         catch (FormatException)
         {
            return false;
         }
      }
   }
}
