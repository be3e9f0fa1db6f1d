using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Intel.Alrovel.Server.Globalization;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL.Helpers
{
   /// <summary>
   /// Builds every controller response: a ResponseModel whose Code is 200 on success or the ApiError's number,
   /// with the data, the localized message or the per-item messages. A failure answers 401, 403 or 500 for
   /// Unauthorized, Forbidden and InternalError, and 400 for any other error.
   /// </summary>
   public static class ResponseHelper
   {
      public static HttpResponseMessage CreateSuccessfulResponse(HttpRequestMessage request, object data)
      {
         return request.CreateResponse(HttpStatusCode.OK, new ResponseModel { Code = (short)ApiError.Success, Success = true, Data = data });
      }

      /// <summary>
      /// The data is the error's localized message, or additionalData when given.
      /// </summary>
      public static HttpResponseMessage CreateResponseWithMessage(HttpRequestMessage request, ApiError message, bool success = false, object additionalData = null)
      {
         return request.CreateResponse(StatusFor(message, success),
            new ResponseModel { Code = (short)message, Success = success, Data = additionalData ?? Localization.ResourceManager.GetString(message.ToString()) });
      }

      public static HttpResponseMessage CreateMultipleMessageResponse(HttpRequestMessage request, ApiError message, IEnumerable<IBulkMessage> messageList, bool success)
      {
         return request.CreateResponse(StatusFor(message, success), new ResponseModel { Code = (short)message, Success = success, Data = messageList });
      }

      public static HttpResponseMessage CreateFileResponse(HttpRequestMessage request, string content, string contentType, string fileName)
      {
         var response = request.CreateResponse(HttpStatusCode.OK);
         response.Content = new StringContent(content ?? "", Encoding.UTF8, contentType);
         response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = fileName };
         return response;
      }

      private static HttpStatusCode StatusFor(ApiError error, bool success)
      {
         if (success)
            return HttpStatusCode.OK;
         switch (error)
         {
            case ApiError.Unauthorized:
               return HttpStatusCode.Unauthorized;
            case ApiError.Forbidden:
               return HttpStatusCode.Forbidden;
            case ApiError.InternalError:
               return HttpStatusCode.InternalServerError;
            default:
               return HttpStatusCode.BadRequest;
         }
      }
   }
}
