using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public static class PlatformCheckHelper
    {
        /// <summary>
        /// The character classes also match '|', so for example "i5-3" or "m7-6" matches. The
        /// generation 3 to 7 patterns only look at the first digit of the model number; from
        /// generation 10 the generation is the first two digits.
        /// </summary>
        private static readonly List<ProcessorGenerationInformation> ProcessorGenerations = new List<ProcessorGenerationInformation>
        {
            new ProcessorGenerationInformation { Regex = @"[i|m][5|7]-3", Description = "3rd generation Core", Generation = 3 },
            new ProcessorGenerationInformation { Regex = @"[i|m][5|7]-4", Description = "4th generation Core", Generation = 4 },
            new ProcessorGenerationInformation { Regex = @"[i|m][5|7]-5", Description = "5th generation Core", Generation = 5 },
            new ProcessorGenerationInformation { Regex = @"[i|m][5|7]-6", Description = "6th generation Core", Generation = 6 },
            new ProcessorGenerationInformation { Regex = @"[i|m][5|7]-7", Description = "7th generation Core", Generation = 7 },
            new ProcessorGenerationInformation { Regex = @"i[3|5|7|9]-8\d{3}", Description = "8th generation Core", Generation = 8 },
            new ProcessorGenerationInformation { Regex = @"i[3|5|7|9]-9\d{3}", Description = "9th generation Core", Generation = 9 },
            new ProcessorGenerationInformation { Regex = @"i[3|5|7|9]-10\d{2,3}", Description = "10th generation Core", Generation = 10 },
            new ProcessorGenerationInformation { Regex = @"i[3|5|7|9]-11\d{2,3}", Description = "11th generation Core", Generation = 11 },
            new ProcessorGenerationInformation { Regex = @"i[3|5|7|9]-12\d{2,3}", Description = "12th generation Core", Generation = 12 },
            new ProcessorGenerationInformation { Regex = @"i[3|5|7|9]-13\d{2,3}", Description = "13th generation Core", Generation = 13 },
            new ProcessorGenerationInformation { Regex = @"i[3|5|7|9]-14\d{2,3}", Description = "14th generation Core", Generation = 14 }
        };

        /// <summary>
        /// A null cpuString makes Regex.IsMatch throw. Text that matches no pattern, including
        /// text that is not a CPU name at all, gives Success false; the caller then assumes
        /// generation 8 or newer.
        /// </summary>
        public static ProcessorGenerationCheckResult GetProcessorGeneration(string cpuString)
        {
            var result = new ProcessorGenerationCheckResult();
            foreach (var processorGeneration in ProcessorGenerations)
            {
                if (Regex.IsMatch(cpuString, processorGeneration.Regex))
                {
                    result.Generation = processorGeneration.Generation;
                    result.Success = true;
                    break;
                }
            }

            return result;
        }
    }
}
