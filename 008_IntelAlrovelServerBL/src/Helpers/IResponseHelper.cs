using System.Collections.Generic;
using System.Net.Http;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL.Helpers
{
   public interface IResponseHelper
   {
      HttpResponseMessage CreateFileResponse(HttpRequestMessage request, string content, string contentType, string fileName);

      HttpResponseMessage CreateMultipleMessageResponse(HttpRequestMessage request, ApiError message, IEnumerable<IBulkMessage> messageList, bool success);

      HttpResponseMessage CreateResponseWithMessage(HttpRequestMessage request, ApiError message, bool success = false);

      HttpResponseMessage CreateSuccessfulResponse(HttpRequestMessage request, object data);
   }
}
