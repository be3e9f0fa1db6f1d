/*
 * Checks whether the running machine matches a described platform: an expected CPU generation plus
 * a list of SMBIOS string checks. IsValidPlatform first compares generations, then runs each
 * SmBiosElement against the tables of its type fetched from ISmBiosManager, stopping at the first
 * failure. ElementMatches writes Pass or Fail into the element's Result and returns the same
 * outcome, using StringsMatch for the chosen ComparisonType. Failure reasons are appended to Log,
 * which nothing here resets, so text from repeated calls builds up.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Intel.Alrovel.Common.PlatformCheck;
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;

namespace Intel.Alrovel.PlatformCheck.Master
{
    public class Platform
    {
        public string Log { get; private set; } = string.Empty;

        public string Name { get; set; }

        public CpuGeneration CpuGeneration { get; set; }

        public List<SmBiosElement> SmBiosElements { get; set; }

        public void PrintToConsole()
        {
        }

        public bool IsValidPlatform(ISmBiosManager smBiosManager, CpuGeneration currentGen)
        {
            // An unset generation rejects the platform at once and adds nothing to Log.
            if (CpuGeneration == CpuGeneration.None)
            {
                return false;
            }

            // The values are combined bitwise, so any shared flag passes; for example, expected
            // 0b0110 and current 0b0010 give 0b0010, which is not None.
            if ((CpuGeneration & currentGen) == CpuGeneration.None)
            {
                Log += $"{System.Environment.NewLine}No match in CPU gen. Expected {CpuGeneration} vs {currentGen}";
                return false;
            }

            // A null or empty element list means the CPU match alone makes the platform valid.
            if (SmBiosElements != null)
            {
                foreach (SmBiosElement element in SmBiosElements)
                {
                    // Elements after the first failing one are not evaluated and keep whatever
                    // Result they had before.
                    if (!ElementMatches(smBiosManager.GetTablesByType(element.TableNumber), element))
                    {
                        Log = Log + Environment.NewLine + "Failed checking element... " + element.Name;
                        return false;
                    }
                }
            }

            return true;
        }
            
        private bool ElementMatches(List<ISmBiosTable> tables, SmBiosElement element)
        {
            try
            {
                // Fail is set first so that every path except a string match leaves Fail recorded.
                element.Result = SmBiosElement.ElementTestResult.Fail;

                // With no tables of this type, control falls through to the final return false.
                if (tables.Count > 0)
                {
                    foreach (var table in tables)
                    {
                        // The ANYSTRING marker searches every string of every table of the type
                        // instead of one indexed string.
                        if (element.Offset == SmBiosElement.ANYSTRING)
                        {
                            foreach (var smString in table.strings)
                            {
                                if (StringsMatch(smString, element.ExpectedValue, element.CompareType))
                                {
                                    element.Result = SmBiosElement.ElementTestResult.Pass;
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // The byte at Offset is a 1-based string number, so 1 selects
                            // strings[0]; a zero byte or out-of-range index throws and is caught
                            // here, so the next table is still checked.
                            try
                            {
                                var smString = table.strings[(table.FormattedData[element.Offset] - 1)];
                                if (StringsMatch(smString, element.ExpectedValue, element.CompareType))
                                {
                                    element.Result = SmBiosElement.ElementTestResult.Pass;
                                    return true;
                                }
                            }
                            catch (ArgumentOutOfRangeException) { }
                        }
                    }

                    return false;
                }
            }
            catch { }
            return false;
        }

        private bool StringsMatch(string input, string compare, ComparisonType cType)
        {
            switch (cType)
            {
                case ComparisonType.Exact:
                    return input == compare;
                case ComparisonType.ExactContains:
                    return input.Contains(compare);
                case ComparisonType.IgnoreCase:
                    return String.Compare(input, compare, StringComparison.OrdinalIgnoreCase) == 0;
                case ComparisonType.IgnoreCaseContains:
                    // ToUpper uses the current culture, unlike the ordinal comparison used for
                    // IgnoreCase.
                    return input.ToUpper().Contains(compare.ToUpper());
                case ComparisonType.Regex:
                    // The expected value is used as the pattern and is not anchored, so a match
                    // anywhere in the string counts.
                    return Regex.IsMatch(input, compare);
                default:
                    return false;
            }
        }
    }

    public class SmBiosElement
    {
        /// <summary>
        /// An Offset equal to this value selects the any-string search rather than a byte position.
        /// </summary>
        public const byte ANYSTRING = 0xFF;

        public ElementTestResult Result { get; set; }

        public string Name { get; set; }

        public byte TableNumber { get; set; }

        public byte Offset { get; set; }

        public string ExpectedValue { get; set; }

        public ComparisonType CompareType { get; set; }

        public enum ElementTestResult
        {
            /// <summary>
            /// NotTested is the default value of Result until ElementMatches runs for the element.
            /// </summary>
            NotTested = 0,
            Pass,
            Fail
        }
    }

    public enum ComparisonType
    {
        Exact,
        IgnoreCase,
        ExactContains,
        IgnoreCaseContains,
        Regex
    }
}
