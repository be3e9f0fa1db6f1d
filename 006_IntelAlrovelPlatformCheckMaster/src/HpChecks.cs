/*
 * Defines two HP platform entries that share the Name HP FBYTE Check and the same table 11
 * regular-expression element. They differ only in the manufacturer text expected at table 1 offset
 * 4: HP in one and Hewlett-Packard in the other. Both set the two CPU generation flags combined
 * with |.
 */
using System.Collections.Generic;
using Intel.Alrovel.Common.PlatformCheck;

namespace Intel.Alrovel.PlatformCheck.Master
{
    public static class HpChecks
    {
        public static List<Platform> GetPlatforms()
        {
            return new List<Platform>
            {
                new Platform
                {
                    // The FByte pattern needs the OEM string to start with FBYTE#, then zero or
                    // more two-character pairs, then e7, so e7 must begin an even number of
                    // characters after the #. For example, FBYTE#3Ae7 matches with the single pair
                    // 3A. FBYTE#3e7 does not match, because no whole number of pairs ends right
                    // before e7.
                    Name = "HP FBYTE Check",
                    CpuGeneration = CpuGeneration.Generation7OrLess | CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            Name = "Manufacturer Name",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "HP",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "FByte Test",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "^FBYTE#(.{2})*(e7)",
                            CompareType = ComparisonType.Regex
                        }
                    }
                },
                new Platform
                {
                    Name = "HP FBYTE Check",
                    CpuGeneration = CpuGeneration.Generation7OrLess | CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Same regex element as the entry above, with only the manufacturer
                            // value changed, so any change to the pattern has to be made in both
                            // entries.
                            Name = "Manufacturer Name",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Hewlett-Packard",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "FByte Test",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "^FBYTE#(.{2})*(e7)",
                            CompareType = ComparisonType.Regex
                        }
                    }
                }
            };
        }
    }
}
