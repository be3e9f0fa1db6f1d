/*
 * Declares fetching a current time from a URI given as a string.
 */
using System;

namespace Intel.Alrovel.Utilities.Helper
{
    public interface IServerTimeHelper
    {
        DateTime GetCurrentTime(string uri);
    }
}
