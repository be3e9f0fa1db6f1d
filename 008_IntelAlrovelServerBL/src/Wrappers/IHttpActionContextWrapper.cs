using System.Net.Http.Headers;
using System.Web.Http.Controllers;

namespace Intel.Alrovel.Server.BL.Wrappers
{
   public interface IHttpActionContextWrapper
   {
      HttpActionContext ActionContext { get; }

      HttpRequestHeaders GetHeaders();
   }
}
