/*
 * Supplies the Lenovo platform definitions. Every entry has exactly two elements from SMBIOS table
 * 1 (System Information): the manufacturer string at offset 4 and a model value at either offset 5
 * (Product Name field) or offset 6 (Version field). No Lenovo entry checks table 11, and all use
 * IgnoreCaseContains.
 */
using System.Collections.Generic;
using Intel.Alrovel.Common.PlatformCheck;

namespace Intel.Alrovel.PlatformCheck.Master
{
    /// <summary>
    /// Static class with no fields; GetPlatforms is its only member.
    /// </summary>
    public static class LenovoChecks
    {
        /// <summary>
        /// Builds new Platform and SmBiosElement objects on every call, so results recorded by one
        /// caller stay in that caller's list.
        /// </summary>
        public static List<Platform> GetPlatforms()
        {
            // Nine entries: five tagged Generation7OrLess and four tagged Generation8OrGreater. No
            // entry sets both flags.
            return new List<Platform>
            {
                new Platform
                {
                    // M93P and M900 compare the model text at offset 6, the Version field of table
                    // 1, rather than at offset 5, the Product Name field used by most later
                    // entries.
                    Name = "Lenovo M93P",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // The manufacturer element is identical in all nine entries; only the
                            // second element carries the model-specific value and offset.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Lenovo",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 6,
                            ExpectedValue = "M93P",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },
                new Platform
                {
                    Name = "Lenovo M900",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Same offsets and generation as M93P; only the expected model text
                            // M900 and the Name change.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Lenovo",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 6,
                            ExpectedValue = "M900",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },
                new Platform
                {
                    Name = "Lenovo 10V7",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // From this entry on, offset 5 (Product Name) is compared against a
                            // four-character value. For 10V7 and 10R4, the entry Name simply
                            // repeats that value.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Lenovo",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 5,
                            ExpectedValue = "10V7",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },
                new Platform
                {
                    Name = "Lenovo 10R4",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Another Generation7OrLess entry with a four-character value at
                            // offset 5. The same offset-5 shape continues through the first M910Q
                            // entry.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Lenovo",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 5,
                            ExpectedValue = "10R4",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },
                new Platform
                {
                    Name = "Lenovo M910X",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Generation8OrGreater from here through the first M910Q entry.
                            // PlatformSet prints the CPU line of these entries in red when the
                            // bitwise AND of their flag with the detected generation equals
                            // NotApplicable.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Lenovo",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 5,
                            ExpectedValue = "10R4",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },
                new Platform
                {
                    Name = "Lenovo M920X",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Expects 10S4 at the Product Name offset. The Name M920X itself is
                            // not among the compared values; it appears as the Platform Name line
                            // in PlatformSet's output.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Lenovo",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 5,
                            ExpectedValue = "10S4",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },
                new Platform
                {
                    Name = "Lenovo M920Z",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Expects 10Y6 at offset 5 and is Generation8OrGreater, following the
                            // same two-element pattern as M920X.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Lenovo",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 5,
                            ExpectedValue = "10Y6",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },
                new Platform
                {
                    Name = "Lenovo M910Q",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // First of two entries named M910Q. This one expects 10V8 at offset 5
                            // and is Generation8OrGreater. The next expects ThinkCentre M910q at
                            // offset 6 and is Generation7OrLess.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Lenovo",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 5,
                            ExpectedValue = "10V8",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },
                new Platform
                {
                    Name = "Lenovo M910Q",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Returns to offset 6, the Version field, as M93P and M900 do. The
                            // expected value here is longer and contains a space and mixed case:
                            // ThinkCentre M910q.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Lenovo",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 6,
                            ExpectedValue = "ThinkCentre M910q",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                }
            };
        }
    }
}
