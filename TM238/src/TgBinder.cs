/*
 * Resolves serialized type names against the executing assembly alone, ignoring the recorded
 * assembly name, and packs that assembly's version into one integer.
 */
using System;
using System.Reflection;
using System.Windows;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            return assembly.GetType(typeName);
        }

        public static int GetSoftwareVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return (version.Major << 24) | (version.Minor << 16) | (version.Build << 8) | version.Revision;
        }
    }
}
