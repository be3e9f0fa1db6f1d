/*
 * Builds the fixed list of Acer platform definitions. Each entry is a Platform with a display
 * name, a CPU generation flag and the SMBIOS elements to compare against firmware tables. Every
 * Acer entry pairs the manufacturer string at table 1 offset 4 with a model code at table 1 offset
 * 5, and adds the table 11 IntelAlrovel element.
 */
using System.Collections.Generic;
using Intel.Alrovel.Common.PlatformCheck;


namespace Intel.Alrovel.PlatformCheck.Master
{
    /// <summary>
    /// Static holder with no fields; GetPlatforms is its only member.
    /// </summary>
    public static class Acer_Checks
    {
        /// <summary>
        /// Allocates a new list and new element objects on every call, so a Result recorded on one
        /// returned list never appears in the list from another call.
        /// </summary>
        public static List<Platform> GetPlatforms()
        {
            return new List<Platform>
            {
                new Platform
                {
                    // In SMBIOS table 1 (System Information), offset 4 is the Manufacturer string
                    // field and offset 5 the Product Name field. That is why both identity
                    // elements use fixed offsets here instead of 255, which PlatformSet prints as
                    // Any.
                    Name = "Acer F6600G",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // F6600G and N6640G are both tagged Generation7OrLess. Between them,
                            // only the Product Name value and the label on the table 11 element
                            // differ.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Acer",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 5,
                            ExpectedValue = "F6600G",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Intel Alrovel Check",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },

                new Platform
                {
                    Name = "Acer N6640G",
                    CpuGeneration = CpuGeneration.Generation7OrLess,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // This table 11 element is labelled Intel AlroVel, while the sibling
                            // entries use Intel Alrovel Check and Intel Alrovel. Element Name is
                            // what PlatformSet prints after Check:, so these spellings show up in
                            // that output.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Acer",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 5,
                            ExpectedValue = "N6640G",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Intel AlroVel",
                            TableNumber = 11,
                            Offset = 255,
                            ExpectedValue = "IntelAlrovel",
                            CompareType = ComparisonType.IgnoreCaseContains
                        }
                    }
                },
                new Platform
                {
                    Name = "Acer N6660G",
                    CpuGeneration = CpuGeneration.Generation8OrGreater,
                    SmBiosElements = new List<SmBiosElement>
                    {
                        new SmBiosElement
                        {
                            // N6660G is the only Generation8OrGreater Acer entry. Its checks
                            // otherwise have the same shape as the two above, including the table
                            // 11 IntelAlrovel element.
                            Name = "Manufacturer",
                            TableNumber = 1,
                            Offset = 4,
                            ExpectedValue = "Acer",
                            CompareType = ComparisonType.IgnoreCaseContains
                        },
                        new SmBiosElement
                        {
                            Name = "Product Name",
                            TableNumber = 1,
                            Offset = 5,
                            ExpectedValue = "N6660G",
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
