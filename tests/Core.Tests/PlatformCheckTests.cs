using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Intel.Alrovel.Common.PlatformCheck;
using Intel.Alrovel.PlatformCheck.Master;
using Intel.Alrovel.Windows.Core.SmBios;
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;
using Xunit;

namespace Core.Tests
{
    // 006's platform check on hand-built SMBIOS tables, read by 016's SmBiosManager through the firmware
    // stand-in (stubs/SystemFirmwareTable), which takes the table file from ALROVEL_SMBIOS_TABLE.
    public class PlatformCheckTests
    {
        private const string TableSetting = "ALROVEL_SMBIOS_TABLE";

        // One structure: header (type, length, handle), formatted bytes whose string fields number the strings, the strings.
        private static IEnumerable<byte> Structure(byte type, byte length, int[] stringFields, params string[] strings)
        {
            var formatted = new byte[length];
            formatted[0] = type;
            formatted[1] = length;
            formatted[2] = type;
            for (var i = 0; i < stringFields.Length; i++)
                formatted[stringFields[i]] = (byte)(i + 1);
            var text = strings.Length == 0 ? "\0" : string.Join("\0", strings) + "\0";
            return formatted.Concat(Encoding.ASCII.GetBytes(text + "\0"));
        }

        // System information (manufacturer, product, version), a processor (version string at 0x10), end of table.
        private static string TableFile(string manufacturer, string product, string cpu)
        {
            var table = Structure(1, 0x1B, new[] { 4, 5, 6 }, manufacturer, product, "ThinkCentre")
                .Concat(Structure(4, 0x2A, new[] { 0x10 }, cpu))
                .Concat(Structure(127, 4, new int[0]));
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, table.ToArray());
            return path;
        }

        private static bool IsValidSku(string tableFile, MasterPlatformCheck check)
        {
            Environment.SetEnvironmentVariable(TableSetting, tableFile);
            var smBiosManager = new SmBiosManager();
            smBiosManager.GetSmBiosTables();
            try
            {
                return check.IsValidSku(smBiosManager);
            }
            catch (SmBiosDataMissingException)
            {
                return false;
            }
        }

        private class CachedLists : IOnlineUpdate
        {
            public PlatformSet Cached;
            public PlatformSet GetCachedPlatforms() => Cached;
            public byte[] AesDecrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes) => throw new NotSupportedException();
            public bool IsValidFile(string filename) => false;
            public Task<bool> UpdateCachedPlatformsAsync() => Task.FromResult(false);
        }

        [Fact]
        public void ProgramPassesAListedLenovoBoardWithAn8thGenerationCpu()
        {
            var start = new ProcessStartInfo("mono", "\"" + typeof(MasterPlatformCheck).Assembly.Location + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables[TableSetting] = TableFile("LENOVO", "10S4S0B400", "Intel(R) Core(TM) i5-8500T CPU @ 2.10GHz");
            using (var program = Process.Start(start))
            {
                program.StandardInput.Close();
                var output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                Assert.StartsWith("Platform Check Result: [Pass]", output);
            }
        }

        [Fact]
        public void UnknownVendorFails()
        {
            Assert.False(IsValidSku(TableFile("Contoso", "10S4S0B400", "Intel(R) Core(TM) i5-8500T CPU @ 2.10GHz"), new MasterPlatformCheck(null)));
        }

        [Fact]
        public void SeventhGenerationCpuFailsOnABoardListedOnlyFor8thGenerationAndNewer()
        {
            var check = new MasterPlatformCheck(null);
            Assert.False(IsValidSku(TableFile("LENOVO", "10S4S0B400", "Intel(R) Core(TM) i5-7500T CPU @ 2.70GHz"), check));
            Assert.Contains("No match in CPU gen", check.Log);
        }

        [Fact]
        public void UndetectedCpuIsTakenAs8thGenerationOrNewer()
        {
            Assert.True(IsValidSku(TableFile("LENOVO", "10S4S0B400", "AMD Ryzen 5 PRO 4650GE"), new MasterPlatformCheck(null)));
        }

        [Fact]
        public void DenyListedBoardFailsThoughTheAllowListHasIt()
        {
            var denied = new Platform
            {
                Name = "Denied 10S4",
                CpuGeneration = CpuGeneration.Generation8OrGreater,
                SmBiosElements = new List<SmBiosElement>
                {
                    new SmBiosElement { Name = "Product Name", TableNumber = 1, Offset = 5, ExpectedValue = "10S4", CompareType = ComparisonType.IgnoreCaseContains }
                }
            };
            var check = new MasterPlatformCheck(null, new CachedLists { Cached = new PlatformSet { BlackListPlatforms = { denied } } });
            Assert.False(IsValidSku(TableFile("LENOVO", "10S4S0B400", "Intel(R) Core(TM) i5-8500T CPU @ 2.10GHz"), check));
            Assert.Contains("Platform is blacklisted", check.Log);
        }

        [Fact]
        public void ABoardTableWithoutTheStringDoesNotHideALaterBoardTableThatMatches()
        {
            var board = new SmBiosElement { Name = "Board", TableNumber = 2, Offset = 5, ExpectedValue = "CB-100", CompareType = ComparisonType.Exact };
            var listed = new Platform { Name = "CB-100", CpuGeneration = CpuGeneration.Generation8OrGreater, SmBiosElements = new List<SmBiosElement> { board } };
            // The first board table has no product string: its string number is 0.
            var table = Structure(2, 0x0F, new int[0])
                .Concat(Structure(2, 0x0F, new[] { 4, 5 }, "Contoso", "CB-100"))
                .Concat(Structure(127, 4, new int[0]));
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, table.ToArray());
            var check = new MasterPlatformCheck(null, new CachedLists { Cached = new PlatformSet { WhiteListPlatforms = { listed } } });
            Assert.True(IsValidSku(path, check));
        }
    }
}
