/*
 * Implements IBulkMessage with an ApiError result, item name, id and message text.
 */
namespace Intel.Alrovel.Server.Model
{
    public class MessageModel : IBulkMessage
    {
        public ApiError Result { get; set; }

        public string ItemName { get; set; }

        public string Id { get; set; }

        public string Message { get; set; }
    }
}
