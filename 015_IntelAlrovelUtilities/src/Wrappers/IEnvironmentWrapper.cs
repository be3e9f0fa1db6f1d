/*
 * Declares reads of machine name, user domain and special folder paths chosen by
 * Environment.SpecialFolder.
 */
using System;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IEnvironmentWrapper
    {
        string MachineName { get; }
        string UserDomain { get; }
        string GetFolderPath(Environment.SpecialFolder specialFolder);
    }
}
