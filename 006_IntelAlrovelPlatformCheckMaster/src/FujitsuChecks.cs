/*
 * Supplies the Fujitsu platform definitions. Each entry checks the manufacturer string at table 1
 * offset 4 and a four-character code compared at offset 255. That code comes from table 3 (System
 * Enclosure or Chassis) in most entries and from table 1 in the APJ entry. Q957 and the entries
 * after it also carry the table 11 IntelAlrovel element, while Q920 and Q956 have two elements
 * each.
 */
using System.Collections.Generic;
using Intel.Alrovel.Common.PlatformCheck;

namespace Intel.Alrovel.PlatformCheck.Master
{
    /// <summary>
    /// Static class with no fields; data is reached only through GetPlatforms.
    /// </summary>
    public static class FujitsuChecks
    {
        /// <summary>
        /// Each call constructs every Platform and SmBiosElement again, so callers may set results
        /// on the returned objects without touching another call's list.
        /// </summary>
        public static List<Platform> GetPlatforms()
        {
            // Returns six entries: Q920, Q956, Q957, two named Q958/MRE, and Q956/MRE APJ. The two
            // Q958/MRE entries are the only ones tagged Generation8OrGreater.
            return new List<Platform>
            {
                new Platform
                {
                    // Q920 and Q956 check only Manufacturer and the chassis code. Later models add
                    // a third element for the IntelAlrovel string in table 11.
                    Name = "Fujitsu Q920",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // The YM9B code below uses offset 255, which PlatformSet prints as
                            // Any, so it is not bound to a particular field of the chassis
                            // structure the way the manufacturer check is bound to table 1 offset
                            // 4.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Fujitsu",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 3,
                            Offset = 255,
                            ExpectedValue = "YM9B",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },

                new Platform
                {
                    Name = "Fujitsu Q956",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Q956 keeps the Q920 shape exactly and differs only in Name and its
                            // table 3 value YMBB. Both are Generation7OrLess.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Fujitsu",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 3,
                            Offset = 255,
                            ExpectedValue = "YMBB",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },

                new Platform
                {
                    Name = "Fujitsu Q957",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Q957 is the first Fujitsu entry that also checks the table 11
                            // IntelAlrovel string.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Fujitsu",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 3,
                            Offset = 255,
                            ExpectedValue = "YMGN",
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
                },

                new Platform
                {
                    Name = "Fujitsu Q958/MRE",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Two entries carry the Name Fujitsu Q958/MRE: this one expects YMPG
                            // in table 3 and the next expects EIBC. Both are Generation8OrGreater,
                            // so in PlatformSet's output they are told apart by their Value lines.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Fujitsu",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 3,
                            Offset = 255,
                            ExpectedValue = "YMPG",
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
                },

                new Platform
                {
                    Name = "Fujitsu Q958/MRE",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Apart from the EIBC value, this entry repeats the previous one
                            // element for element, including the table 11 element. An edit to
                            // shared values in one should be mirrored in the other.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Fujitsu",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 3,
                            Offset = 255,
                            ExpectedValue = "EIBC",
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
                },

                new Platform
                {
                    Name = "Fujitsu Q956/MRE APJ",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Unlike the other Fujitsu entries, the FMVB code is read from table 1
                            // (System Information) at offset 255 rather than from table 3. The
                            // manufacturer check still uses table 1 offset 4. This entry is
                            // Generation7OrLess and carries the table 11 element.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Fujitsu",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 255,
                            ExpectedValue = "FMVB",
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
                },
            };
        }
    }
}
