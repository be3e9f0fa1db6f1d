namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// One item's outcome in a bulk response.
    /// </summary>
    public interface IBulkMessage
    {
        ApiError Result { get; set; }

        string ItemName { get; set; }

        string Id { get; set; }

        string Message { get; set; }
    }
}
