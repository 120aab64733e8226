using System;
using System.Runtime.Serialization.Formatters;
using System.Reflection;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        /// <summary>
        /// Looks the type up in this assembly only and ignores assemblyName; a name not found here
        /// yields null.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            var reType = executingAssembly.GetType(typeName);
            return reType;
        }

        public static int GetSoftwareVersion()
        {
            var ev = Assembly.GetExecutingAssembly().GetName().Version;
            var version = (ev.Major << 24) | (ev.Minor << 16) | (ev.Build << 8) | ev.Revision;
            return version;
        }
    }
}
