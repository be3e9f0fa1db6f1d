using System.Collections.Generic;
using System.Net.Http;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL.Wrappers
{
   /// <summary>
   /// Every method forwards to the static ResponseHelper unchanged, so response format and status
   /// codes are decided there; this class exists only so controllers can depend on IResponseHelper
   /// and be tested with a substitute.
   /// </summary>
   public class ResponseHelperWrapper : IResponseHelper
   {
      /// <summary>
      /// Creates the file response.
      /// </summary>
      /// <param name="request">The request.</param>
      /// <param name="content">The content.</param>
      /// <param name="contentType">Type of the content.</param>
      /// <param name="fileName">Name of the file.</param>
      /// <returns>HttpResponseMessage.</returns>
      public HttpResponseMessage CreateFileResponse(HttpRequestMessage request, string content, string contentType, string fileName)
      {
         return ResponseHelper.CreateFileResponse(request, content, contentType, fileName);
      }

      /// <summary>
      /// Creates a multiple message response.
      /// </summary>
      /// <param name="request">The request.</param>
      /// <param name="message">The original message.</param>
      /// <param name="messageList">The message list.</param>
      /// <param name="success">if set to <c>true</c> [success].</param>
      /// <returns>The HTTP response message</returns>
      public HttpResponseMessage CreateMultipleMessageResponse(HttpRequestMessage request, ApiError message, IEnumerable<IBulkMessage> messageList, bool success)
      {
         return ResponseHelper.CreateMultipleMessageResponse(request, message, messageList, success);
      }

      /// <summary>
      /// Create a response with a message response.
      /// </summary>
      /// <param name="request">The http request.</param>
      /// <param name="message">The response message.</param>
      /// <param name="success">if set to <c>true</c> [success].</param>
      /// <returns>The http response message</returns>
      public HttpResponseMessage CreateResponseWithMessage(HttpRequestMessage request, ApiError message, bool success)
      {
         return ResponseHelper.CreateResponseWithMessage(request, message, success);
      }


      /// <summary>
      /// Creates a successful response
      /// </summary>
      /// <param name="request">The request.</param>
      /// <param name="data">The data to be contained, should not be an ApiResult.</param>
      /// <returns></returns>
      public HttpResponseMessage CreateSuccessfulResponse(HttpRequestMessage request, object data)
      {
         return ResponseHelper.CreateSuccessfulResponse(request, data);
      }
   }
}
