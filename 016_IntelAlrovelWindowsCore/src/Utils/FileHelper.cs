/*
 * Declares FileHelper as a public, non-static class with no members.
 */
namespace Intel.Alrovel.Windows.Core.Utils
{
    public class FileHelper
    {
    }
}
