using System.Net.Mail;
using System.Threading.Tasks;

namespace Intel.Alrovel.Server.BL
{
   public interface IEmailService
   {
      void SendEmail(string to, string subject, string htmlBody);

      Task SendEmailAsync(string to, string subject, string htmlBody);
   }

   /// <summary>
   /// Sends HTML e-mails through the given SMTP client (host and sender from system.net/mailSettings).
   /// </summary>
   public class EmailService : IEmailService
   {
      private readonly SmtpClient _client;

      public EmailService(SmtpClient client)
      {
         _client = client;
      }

      public void SendEmail(string to, string subject, string htmlBody)
      {
         using (var message = Message(to, subject, htmlBody))
            _client.Send(message);
      }

      public async Task SendEmailAsync(string to, string subject, string htmlBody)
      {
         using (var message = Message(to, subject, htmlBody))
            await _client.SendMailAsync(message);
      }

      private static MailMessage Message(string to, string subject, string htmlBody)
      {
         // The sender is the "from" of mailSettings, which MailMessage takes when none is given.
         var message = new MailMessage { Subject = subject, Body = htmlBody, IsBodyHtml = true };
         message.To.Add(to);
         return message;
      }
   }
}
