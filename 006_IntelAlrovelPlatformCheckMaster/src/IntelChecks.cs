/*
 * Builds the Intel NUC platform definitions, grouped by element shape. Six NUC7i5DN boards check
 * manufacturer at table 2 offset 4, product and Model at Any offset, and the table 11 string. Four
 * boards are identified by manufacturer and board product alone. Three NUC7i7DN boards add a Model
 * Name element and the table 11 string. One NUC7i5DNKE entry reads table 1. Four Provo Canyon
 * boards use three table 2 elements without table 11. Every element in this file uses
 * IgnoreCaseContains.
 */
using System.Collections.Generic;
using Intel.Alrovel.Common.PlatformCheck;

namespace Intel.Alrovel.PlatformCheck.Master
{
    /// <summary>
    /// Static class with no fields; GetPlatforms is its only member, so every caller gets the data
    /// through a fresh list.
    /// </summary>
    public static class IntelChecks
    {
        /// <summary>
        /// Each call builds every object with new, so Result values set on one returned list never
        /// leak into the list from a later call.
        /// </summary>
        public static List<Platform> GetPlatforms()
        {
            // The list holds 18 entries. Eleven are tagged Generation7OrLess and seven
            // Generation8OrGreater; no Intel entry sets both flags.
            return new List<Platform>
            {
                new Platform
                {
                    // The first six entries are identical apart from Name and the Model value.
                    // They share board product NUC7i5DN and the table 11 IntelAlrovel string. To add
                    // a sibling, copy one and change only those two values, keeping Name and Model
                    // in step.
                    Name = "Intel NUC J57626",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Table 2 is the SMBIOS Baseboard Information structure, and its
                            // offset 4 is the board Manufacturer string field. The six NUC7i5DN
                            // entries pin the manufacturer to that field, while product and Model
                            // use 255. These six are the only entries that use offset 4 in table
                            // 2; the later table 2 entries use 255 for the manufacturer as well.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 4,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC7i5DN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "J57626",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },
                new Platform
                {
                    Name = "Intel NUC J72865",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Product Name and Model are separate elements on the same table with
                            // offset 255. What sets J72865 apart from its five siblings is only
                            // the Model value, with the product NUC7i5DN shared by all six.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 4,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC7i5DN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "J72865",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },
                new Platform
                {
                    Name = "Intel NUC J57828",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Table 11 is the SMBIOS OEM Strings structure, which has no fixed
                            // named string fields. That is why the IntelAlrovel element in every
                            // entry uses offset 255 rather than a field offset.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 4,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC7i5DN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "J57828",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },
                new Platform
                {
                    Name = "Intel NUC J63721",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // The table 11 element carries the label Product Name, the same as the
                            // board product element. PlatformSet therefore prints Check: Product
                            // Name twice for this entry, and the Table line tells them apart: 0x02
                            // for the board element and 0x0B for table 11, since the table is
                            // formatted as two hex digits.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 4,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC7i5DN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "J63721",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },
                new Platform
                {
                    Name = "Intel NUC J63106",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // J63106 and the next entry, J63107, differ only in the final digit of
                            // the Model value and in the Name that repeats it. Both are
                            // Generation7OrLess with the same four elements.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 4,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC7i5DN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "J63106",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },
                new Platform
                {
                    Name = "Intel NUC J63107",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // In PlatformSet's output, this entry shows Offset = 0x04 for
                            // Manufacturer and Offset = Any for the other three elements, because
                            // 255 is printed as Any and other offsets as two hex digits.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 4,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC7i5DN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "J63107",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },
                
                new Platform
                {
                    Name = "Intel NUC NUC5I5MYBE",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Only two elements, with no Model string and no table 11 IntelAlrovel
                            // element. This platform is identified by manufacturer and board
                            // product name alone.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC5I5MYBE",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },

                new Platform
                {
                    Name = "Intel NUC NUC5I5MYHE",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Same two-element shape as NUC5I5MYBE above. Here the manufacturer
                            // element also uses offset 255, unlike the NUC7i5DN group, so it is
                            // not tied to the Baseboard Manufacturer field at offset 4.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC5I5MYHE",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },

                new Platform
                {
                    Name = "Intel NUC D53427RKE",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Another two-element entry: Intel Corporation and D53427RKE, both in
                            // table 2 at offset 255, tagged Generation7OrLess. As in the NUC5
                            // entries, the Name string repeats the board product value.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "D53427RKE",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },

                new Platform
                {
                    Name = "Intel NUC STK2MV64CC",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Last of the four two-element entries. With no Model and no table 11
                            // element, this entry has nothing to compare beyond manufacturer and
                            // board product, so any two boards sharing those strings look the same
                            // to it.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "STK2MV64CC",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },

                new Platform
                {
                    Name = "Intel NUC J83500",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // First of three NUC7i7DN entries, all Generation8OrGreater. They have
                            // the same four-element layout as the NUC7i5DN group, except that
                            // Manufacturer uses offset 255 instead of 4 and the model element is
                            // labelled Model Name, which is the text PlatformSet prints on its
                            // Check line.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC7i7DN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "J83500",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },

                new Platform
                {
                    Name = "Intel NUC J85069",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Differs from J83500 and J85489 only in Name and the Model Name value
                            // J85069; the product NUC7i7DN and the table 11 element are identical.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC7i7DN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "J85069",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },

                new Platform
                {
                    Name = "Intel NUC J85489",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Last NUC7i7DN entry. All three share the product value, so the Model
                            // Name value J85489 is the only element that separates this entry from
                            // the other two.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC7i7DN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "J85489",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },

                new Platform
                {
                    Name = "Intel NUC J57826",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // The only Intel entry that reads table 1 (System Information) instead
                            // of table 2. Manufacturer is pinned to that table's offset 4 field,
                            // product NUC7i5DNKE and Model J57826 use offset 255, and the table 11
                            // element is kept. It is Generation7OrLess like the table 2 NUC7i5DN
                            // group.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 255,
                            ExpectedValue = "NUC7i5DNKE",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model",
                            TableNumber = 1,
                            Offset = 255,
                            ExpectedValue = "J57826",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },
                new Platform
                {
                    Name = "Intel Provo Canyon NUC8V5PN K59997",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Provo Canyon entries have no table 11 IntelAlrovel element. They are
                            // identified by manufacturer, board product and Model Name only. The
                            // trailing comma after the last element is accepted by C# collection
                            // initializer syntax.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC8V5PN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "K59997",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                    },
                },
                new Platform
                {
                    Name = "Intel Provo Canyon NUC8V5PN K66242",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Second of two NUC8V5PN entries; only the Model Name value K66242
                            // separates it from K59997 above. Like every Provo Canyon entry, it
                            // has three table 2 elements and no table 11 element.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC8V5PN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "K66242",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },
                new Platform
                {
                    Name = "Intel Provo Canyon NUC8V7PN K59971",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // The NUC8V7PN entries use the same three-element layout with product
                            // NUC8V7PN. All four Provo Canyon entries are tagged
                            // Generation8OrGreater.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC8V7PN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "K59971",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },
                new Platform
                {
                    Name = "Intel Provo Canyon NUC8V7PN K66222",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // Last entry of the list. Its Name embeds both the product and the
                            // Model Name value, so when either expected value changes, keep the
                            // Name in step.
                            Name = "Manufacturer",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "Intel Corporation",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "NUC8V7PN",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Model Name",
                            TableNumber = 2,
                            Offset = 255,
                            ExpectedValue = "K66222",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    },
                },
            };
        }
    }
}
