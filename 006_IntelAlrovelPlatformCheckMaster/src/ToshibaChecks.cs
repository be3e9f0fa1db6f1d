/*
 * Provides the single Toshiba platform definition: a Generation7OrLess entry with three elements
 * for manufacturer, product code and the table 11 IntelAlrovel string.
 */
using System.Collections.Generic;
using Intel.Alrovel.Common.PlatformCheck;

namespace Intel.Alrovel.PlatformCheck.Master
{
    public static class ToshibaChecks
    {
        /// <summary>
        /// Builds a fresh list with one Platform on every call, so a caller's recorded results stay
        /// with its own copy.
        /// </summary>
        public static List<Platform> GetPlatforms()
        {
            return new List<Platform>
            {
                new Platform
                {
                    // Table 1 is SMBIOS System Information, and offset 4 there is its Manufacturer
                    // field. The POC11U product value is read with offset 255 (Any), and the table
                    // 11 OEM string IntelAlrovel is checked as well.
                    Name = "Toshiba dynaEdge",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Like the Acer entries, this uses table 1 for both identity values.
                            // Unlike them, the product value is not pinned to offset 5, the
                            // Product Name field, and is compared at offset 255 instead.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Toshiba",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 255,
                            ExpectedValue = "POC11U",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Intel Alrovel",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                }
            };
        }
    }
}
