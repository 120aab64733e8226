/*
 * Resolves serialized type names against this assembly alone and ignores the requested assembly
 * name, so types defined elsewhere resolve to null.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            return thisAssembly.GetType(typeName);
        }
    }
}
