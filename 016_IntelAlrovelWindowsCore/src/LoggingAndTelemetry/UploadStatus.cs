/*
 * Upload state passed with inserted records; values start at one.
 */
namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
    public enum UploadStatus
    {
        NotUploaded = 1, Uploaded = 2
    }
}
