using System.Net.Http;
using System.Web.Http.Controllers;
using Intel.Alrovel.Server.DA;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Tells who calls: the signed-in user of the bearer token.
   /// </summary>
   public class LoggedInEntityService
   {
      private readonly IDataAccess _dataAccess;

      public LoggedInEntityService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      /// <summary>
      /// The name (e-mail) of the signed-in user, or null for an anonymous call.
      /// </summary>
      public string GetLoggedInUserName(HttpRequestMessage request, HttpRequestContext requestContext)
      {
         var identity = requestContext?.Principal?.Identity;
         return identity != null && identity.IsAuthenticated ? identity.Name : null;
      }
   }
}
