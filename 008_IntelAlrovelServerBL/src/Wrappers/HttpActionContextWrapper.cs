/*
 * Holds a Web API action context behind an interface and returns the headers of that context's
 * request.
 */
using System.Net.Http.Headers;
using System.Web.Http.Controllers;

namespace Intel.Alrovel.Server.BL.Wrappers
{
   public class HttpActionContextWrapper : IHttpActionContextWrapper
   {
      public HttpActionContext ActionContext { get; }

      public HttpActionContextWrapper(HttpActionContext httpActionContext)
      {
         ActionContext = httpActionContext;
      }

      public HttpRequestHeaders GetHeaders()
      {
         return ActionContext.Request.Headers;
      }
   }
}
