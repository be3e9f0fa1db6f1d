using System.Text.RegularExpressions;
using Intel.Alrovel.Common.PlatformCheck;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public static class PlatformCheckHelper
    {
        /// <summary>
        /// The character classes also match '|', so for example "i5-3" or "m7-6" matches. The regex
        /// only looks at the first digit of the model number.
        /// </summary>
        private const string CpuRegexGen7OrLess = @"[i|m][5|7]-[3|4|5|6|7]";
        
        /// <summary>
        /// A null cpuString makes Regex.Match throw. Any text that does not match counts as
        /// Gen8OrNewer, including text that is not a CPU name at all.
        /// </summary>
        public static CpuGeneration GetProcessorGeneration(string cpuString)
        {
            var result7OrLess = Regex.Match(cpuString, CpuRegexGen7OrLess);
            if (result7OrLess.Success)
            {
                return CpuGeneration.Gen7OrLess;
            }

            return CpuGeneration.Gen8OrNewer;
        }
    }
}
