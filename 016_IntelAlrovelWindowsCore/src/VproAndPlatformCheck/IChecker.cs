/*
 * Checker contract with three boolean tests: a corporation string, a product list and an
 * additional item list.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    /// <summary>
    /// Interface for checker classes
    /// </summary>
    public interface IChecker
    {
        bool CheckCorporation(string corp);
        bool CheckProduct(List<string> products);
        bool AdditionalCheck(List<string> items);
    }
}
