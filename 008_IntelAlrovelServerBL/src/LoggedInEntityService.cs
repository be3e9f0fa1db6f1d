using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using Intel.Alrovel.Server.DA;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Tells who calls: the signed-in user of the bearer token, or else the device whose long token the "Token"
   /// header carries.
   /// </summary>
   public class LoggedInEntityService
   {
      private readonly IData _dataAccess;

      public LoggedInEntityService(IData dataAccess)
      {
         _dataAccess = dataAccess;
      }

      /// <summary>
      /// The name (e-mail) of the signed-in user, else the calling device's id, else null.
      /// </summary>
      public string GetLoggedInUserName(HttpRequestMessage request, HttpRequestContext requestContext)
      {
         var identity = requestContext?.Principal?.Identity;
         if (identity != null && identity.IsAuthenticated)
            return identity.Name;
         object orgId = null;
         return requestContext?.RouteData?.Values.TryGetValue("orgId", out orgId) == true ? GetDeviceIdByToken(orgId as string, request) : null;
      }

      public Task<string> GetLoggedInUserNameAsync(HttpRequestMessage request, HttpRequestContext requestContext)
      {
         return Task.Run(() => GetLoggedInUserName(request, requestContext));
      }

      /// <summary>
      /// The id of the org's device whose long token the "Token" header carries; null without one.
      /// </summary>
      public string GetDeviceIdByToken(string orgId, HttpRequestMessage request)
      {
         if (orgId == null || request == null || !request.Headers.TryGetValues("Token", out var tokens))
            return null;
         return _dataAccess.GetDeviceByLongToken(orgId, tokens.First())?.DeviceId;
      }
   }
}
