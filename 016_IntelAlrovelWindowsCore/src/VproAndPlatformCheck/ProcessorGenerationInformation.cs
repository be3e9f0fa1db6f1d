/*
 * Pairs a CPU-name pattern with the generation number reported when it matches.
 */
namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public class ProcessorGenerationInformation
    {
        public string Regex { get; set; }
        public string Description { get; set; }
        public int Generation { get; set; }
    }
}
