/*
 * Declares loading an assembly, or an object for a given Type, from a file path.
 */
using System;
using System.Reflection;

namespace Intel.Alrovel.Utilities.Helper
{
    public interface IAssemblyHelper
    {
        Assembly LoadFile(String path);
        Object LoadFile(String path, Type objectType);
    }
}
