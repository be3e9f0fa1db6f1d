/*
 * Holds a detected CPU generation together with whitelist and blacklist Platform lists, and prints
 * them to the console with colour highlighting. PrintToConsole writes the generation line, then
 * each whitelist platform, then each blacklist platform, passing each to PrintPlatform, which
 * lists every SmBiosElement with its recorded Result. Printing only reads Result and runs no
 * comparison, so elements show whatever Result they carry at call time.
 */
using Intel.Alrovel.Common.PlatformCheck;
using System;
using System.Collections.Generic;

namespace Intel.Alrovel.PlatformCheck.Master
{
    public class PlatformSet
    {
        public CpuGeneration DetectedCpuGeneration { get; set; }
        /// <summary>
        /// Both lists start empty. With nothing added, PrintToConsole prints only the generation
        /// line, the three header lines and no platforms.
        /// </summary>
        public List<Platform> WhiteListPlatforms { get; set; } = new List<Platform>();
        public List<Platform> BlackListPlatforms { get; set; } = new List<Platform>();

        public void PrintToConsole()
        {
            // A red background flags a detected generation equal to NotApplicable; ResetColor runs
            // right after the line either way.
            if (DetectedCpuGeneration == CpuGeneration.NotApplicable)
            {
                Console.BackgroundColor = ConsoleColor.Red;
                Console.ForegroundColor = ConsoleColor.White;
            }
            Console.WriteLine($"Detected CPU: {DetectedCpuGeneration}");
            Console.ResetColor();

            Console.WriteLine("################ WHITELIST ####################");
            foreach (var platform in WhiteListPlatforms)
            {
                PrintPlatform(platform);
            }

            Console.WriteLine("################ BLACKLIST ####################");
            foreach (var platform in BlackListPlatforms)
            {
                PrintPlatform(platform);
            }

            Console.WriteLine("################ END ####################");


        }

        private void PrintPlatform(Platform p)
        {
            Console.BackgroundColor = ConsoleColor.Blue;
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine(" Platform Name: " + p.Name);
            Console.ResetColor();
            // When the bitwise AND of the platform's flags and the detected generation equals
            // NotApplicable, the CPU line is shown in red. For example, the HP entries carry both
            // generation flags combined with |, so they are tested against the detected value as a
            // combined flag.
            if ((p.CpuGeneration & DetectedCpuGeneration) == CpuGeneration.NotApplicable)
            {
                Console.BackgroundColor = ConsoleColor.Red;
                Console.ForegroundColor = ConsoleColor.White;
            }
            Console.WriteLine("           CPU: " + p.CpuGeneration);
            Console.ResetColor();
            foreach (var e in p.SmBiosElements)
            {
                Console.WriteLine("         Check: " + e.Name);
                Console.ResetColor();
                Console.WriteLine("               Table    = 0x" + e.TableNumber.ToString("X2"));
                // Offset 0xFF (255) prints as Any. Other offsets print as 0x plus two hex digits,
                // so 4 becomes 0x04; the Table line above prints 11 as 0x0B.
                Console.WriteLine("               Offset   = " + (e.Offset == 0xFF ? "Any" : "0x" + e.Offset.ToString("X2")));
                Console.WriteLine("               Value    = \"" + e.ExpectedValue + "\"");
                Console.WriteLine("               Cmp Type = " + e.CompareType.ToString());
                // Pass prints black on green, Fail white on red, and NotTested yellow text. Any
                // other Result value keeps the default colours, which ResetColor restores after
                // the line.
                switch (e.Result)
                {
                    case SmBiosElement.ElementTestResult.Pass:
                        Console.BackgroundColor = ConsoleColor.Green;
                        Console.ForegroundColor = ConsoleColor.Black;
                        break;
                    case SmBiosElement.ElementTestResult.Fail:
                        Console.BackgroundColor = ConsoleColor.Red;
                        Console.ForegroundColor = ConsoleColor.White;
                        break;
                    case SmBiosElement.ElementTestResult.NotTested:
                        Console.ForegroundColor = ConsoleColor.Yellow;
                        break;
                }
                Console.WriteLine("               Result = " + e.Result.ToString());
                Console.ResetColor();
                Console.WriteLine("");
            }
            Console.WriteLine("");
        }


    }
}
