/*
 * Console entry point that loads this machine's SMBIOS tables and runs the platform check. It
 * prints a green Pass or red Fail line, dumps the platform list, and waits for a key.
 */
namespace Intel.Alrovel.PlatformCheck.Master
{
    using System;
using Intel.Alrovel.Windows.Core;
using Intel.Alrovel.Windows.Core.SmBios;
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;

    public static class Program
    {
        private static void Main()
        {
            // A null runtime context is tolerated because logging goes through null-conditional
            // access.
            var masterPlatformCheck = new MasterPlatformCheck(null);
            var smBiosManager = new SmBiosManager();
            // Tables are loaded before the check, which queries this manager by structure type.
            smBiosManager.GetSmBiosTables();
            var result = false;

            try
            {
                result = masterPlatformCheck.IsValidSku(smBiosManager);
            }
            catch
            {
                // IsValidSku signals failure by throwing, so any exception is reported as Fail.
                result = false;
            }

            if (result)
            {
                Console.BackgroundColor = ConsoleColor.Green;
                Console.ForegroundColor = ConsoleColor.White;
            }
            else
            {
                Console.BackgroundColor = ConsoleColor.Red;
                Console.ForegroundColor = ConsoleColor.White;
            }

            Console.WriteLine("Platform Check Result: [" + (result ? "Pass": "Fail") + "]");

            // Colors are reset before the dump so that the list prints in default colors.
            Console.ResetColor();

            masterPlatformCheck.DumpToConsole();

            // Keeps the console window open until a key is pressed.
            Console.ReadKey();
        }
    }
}
