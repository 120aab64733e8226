/*
 * Resolves serialized type names against the executing assembly alone, and packs that assembly's
 * version into one integer, one byte per component.
 */
using System;
using System.Runtime.Serialization.Formatters;
using System.Reflection;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            return executingAssembly.GetType(typeName);
        }

        public static int GetSoftwareVersion()
        {
            var ev = Assembly.GetExecutingAssembly().GetName().Version;
            return (ev.Major << 24) | (ev.Minor << 16) | (ev.Build << 8) | ev.Revision;
        }
    }
}
