/*
 * Loads an assembly from a file path and either returns it or creates an instance of the first
 * type in it that can be assigned to a requested type.
 */
using System;
using System.Reflection;

namespace Intel.Alrovel.Utilities.Helper
{
    public class AssemblyHelper : IAssemblyHelper
    {
        public Assembly LoadFile(string path)
        {
            return Assembly.LoadFile(path);
        }

        public object LoadFile(string path, Type objectType)
        {
            var assembly = Assembly.LoadFile(path);
            // Types are checked in the order GetTypes returns them and the first match wins; when
            // none match, null is returned.
            foreach (var type in assembly.GetTypes())
            {
                if (objectType.IsAssignableFrom(type))
                {
                    return assembly.CreateInstance(type.ToString(), false, BindingFlags.CreateInstance, null, null, null, null);
                }
            }

            return null;
        }
    }
}
