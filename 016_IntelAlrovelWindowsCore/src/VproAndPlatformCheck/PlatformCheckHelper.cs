using System.Text.RegularExpressions;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public static class PlatformCheckHelper
    {
        /// <summary>
        /// The character classes also match '|', so for example "i5-3" or "m7-6" matches. The regex
        /// only looks at the first digit of the model number.
        /// </summary>
        private static readonly ProcessorGenerationInformation CpuGen7OrLess = new ProcessorGenerationInformation { Regex = @"[i|m][5|7]-[3|4|5|6|7]", Generation = 7 };
        
        /// <summary>
        /// A null cpuString makes Regex.Match throw. Any text that does not match gives Success false,
        /// which the caller counts as generation 8 or newer, including text that is not a CPU name at all.
        /// </summary>
        public static ProcessorGenerationCheckResult GetProcessorGeneration(string cpuString)
        {
            var result7OrLess = Regex.Match(cpuString, CpuGen7OrLess.Regex);
            if (result7OrLess.Success)
            {
                return new ProcessorGenerationCheckResult { Generation = CpuGen7OrLess.Generation, Success = true };
            }

            return new ProcessorGenerationCheckResult();
        }
    }
}
