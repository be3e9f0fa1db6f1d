/*
 * Outcome of GetProcessorGeneration; a default instance, with Generation 0 and Success false,
 * means no match.
 */
namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public class ProcessorGenerationCheckResult
    {
        public int Generation { get; set; }
        public bool Success { get; set; }
        public ProcessorGenerationCheckErrorCode ErrorMessage { get; set; }
    }
}
